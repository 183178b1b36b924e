/*
 * Draws the selected tank's attack-range markers. SetData reads the tank record from GameData,
 * then its projectile record. It moves targetRoot up by the projectile distance and lays out up to
 * four target circles according to the projectile type, sizing each one from the radius. Every
 * game value is multiplied by 0.1 and then by MeterPerPixel. The inspector arrays must be filled:
 * targetRendererList needs four entries in every case, and targetList needs as many as the type
 * places, which is four for quad.
 */
using UnityEngine;
using UnityEngine.UI;

using TGDataCommon;

public class UITankAttackRangeInfo : MonoBehaviour
{
    [SerializeField]
    public int rangeIndex;

    [SerializeField]
    public GameObject[] iconRangeType;

    [SerializeField]
    public RectTransform targetRoot;
    [SerializeField]
    public RectTransform[] targetList; // 0 center target 1+ multiple target
    [SerializeField]
    public Image[] targetRendererList;

    /// <summary>
    /// Scale applied to every distance. With the default 35, a projectile distance of 100 gives 100
    /// * 0.1 * 35 = 350 pixels.
    /// </summary>
    public float MeterPerPixel = 35;


    /// <summary>
    /// Unity calls this when the component is added or reset in the editor, so the range-type icons
    /// start hidden.
    /// </summary>
    private void Reset()
    {
        // Set RangeType Invisible
        foreach(GameObject targetIcon in iconRangeType)
        {
            targetIcon.SetActive(false);
        }
    }

    public void SetData()
    {
        SetTargetControl();
    }


    public void SetTargetControl()
    {
        // Set Target Control
        TankData tankData = GameData.instance.GetTankRecord(GameData.instance.userData.selectedTankID);
        ProjectileData projectileData = GameData.instance.GetProjectileRecord(tankData.projectileID);
        // Shifts the whole marker group, so every target below is positioned relative to the
        // projectile's reach.
        targetRoot.anchoredPosition = new Vector2(0, projectileData.distance * 0.1f * MeterPerPixel);

        // Types are matched as exact, case-sensitive strings. Each branch shows only the renderers
        // it uses and hides the rest.
        if (projectileData.type == "single")
        {
            targetList[0].anchoredPosition = Vector2.zero;
            SetParticleStartSize(targetList[0], projectileData.radius * 0.1f * MeterPerPixel);

            targetRendererList[0].gameObject.SetActive(true);
            targetRendererList[1].gameObject.SetActive(false);
            targetRendererList[2].gameObject.SetActive(false);
            targetRendererList[3].gameObject.SetActive(false);
        }
        else if (projectileData.type == "double")
        {
            // Example: with an extraValue of 10, target 0 lands at +35 on x, because Vector2.left
            // times a negative factor points right. Target 1 mirrors it at -35.
            targetList[0].anchoredPosition = Vector2.left * projectileData.extraValue * -0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[0], projectileData.radius * 0.1f * MeterPerPixel);

            targetList[1].localPosition = Vector2.left * projectileData.extraValue * 0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[1], projectileData.radius * 0.1f * MeterPerPixel);

            targetRendererList[0].gameObject.SetActive(true);
            targetRendererList[1].gameObject.SetActive(true);
            targetRendererList[2].gameObject.SetActive(false);
            targetRendererList[3].gameObject.SetActive(false);
        }
        else if (projectileData.type == "triple")
        {
            // Triple keeps target 0 at the center and puts one target on each side at the scaled
            // extraValue.
            targetList[0].anchoredPosition = Vector2.zero;
            SetParticleStartSize(targetList[0], projectileData.radius * 0.1f * MeterPerPixel);

            targetList[1].anchoredPosition = Vector2.left * projectileData.extraValue * -0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[1], projectileData.radius * 0.1f * MeterPerPixel);

            targetList[2].anchoredPosition = Vector2.left * projectileData.extraValue * 0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[2], projectileData.radius * 0.1f * MeterPerPixel);

            targetRendererList[0].gameObject.SetActive(true);
            targetRendererList[1].gameObject.SetActive(true);
            targetRendererList[2].gameObject.SetActive(true);
            targetRendererList[3].gameObject.SetActive(false);
        }
        else if (projectileData.type == "line2")
        {
            targetList[0].anchoredPosition = Vector2.zero;
            SetParticleStartSize(targetList[0], projectileData.radius * 0.1f * MeterPerPixel);

            // Line2 places the second target straight above the center one, at the scaled
            // extraValue.
            targetList[1].anchoredPosition = Vector2.up * projectileData.extraValue* 0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[1], projectileData.radius * 0.1f * MeterPerPixel);

            targetRendererList[0].gameObject.SetActive(true);
            targetRendererList[1].gameObject.SetActive(true);
            targetRendererList[2].gameObject.SetActive(false);
            targetRendererList[3].gameObject.SetActive(false);
        }
        else if (projectileData.type == "quad")
        {
            // Quad places four targets to the left, right, above and below, each at the scaled
            // extraValue, with none at the center.
            targetList[0].anchoredPosition = Vector2.left * projectileData.extraValue * 0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[0], projectileData.radius * 0.1f * MeterPerPixel);

            targetList[1].anchoredPosition = Vector2.left * projectileData.extraValue * -0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[1], projectileData.radius * 0.1f * MeterPerPixel);

            targetList[2].anchoredPosition = Vector2.up * projectileData.extraValue * 0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[2], projectileData.radius * 0.1f * MeterPerPixel);

            targetList[3].anchoredPosition = Vector2.up * projectileData.extraValue * -0.1f * MeterPerPixel;
            SetParticleStartSize(targetList[3], projectileData.radius * 0.1f * MeterPerPixel);

            targetRendererList[0].gameObject.SetActive(true);
            targetRendererList[1].gameObject.SetActive(true);
            targetRendererList[2].gameObject.SetActive(true);
            targetRendererList[3].gameObject.SetActive(true);
        }
        else
        {
            // An unknown type only logs an error. The targets and renderers keep the positions and
            // visibility they had before.
            Debug.LogError("No Projectile Type");
        }
    }

    /// <summary>
    /// Takes the radius and makes the rect a square of twice that side. A radius of 5 gives 5 *
    /// 0.1 * 35 = 17.5, so a 35 by 35 rect. Only sizeDelta changes.
    /// </summary>
    private void SetParticleStartSize(RectTransform rectTransform, float radius)
    {
        rectTransform.sizeDelta = Vector2.one * radius * 2;
    }
}
