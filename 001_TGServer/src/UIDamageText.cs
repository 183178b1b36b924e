/*
 * Floating damage number pooled through LeanPool. Init parents it to a canvas, sets colour and
 * scale from the critical flag, fires its animation and schedules a despawn after despawnTimer
 * seconds. LateUpdate keeps it over a fixed world point by projecting that point through the game
 * camera every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean;

public class UIDamageText : MonoBehaviour
{
    public Text damageText;
    private Vector2 setPos;
    public Animator anim;
    private Camera mainCam;
    public float despawnTimer = 1f;
    public RectTransform thisRectTransform;
    private RectTransform parentRectTransform;
    void Awake()
    {
        mainCam = TankClient3.instance.gameCam.GetComponentInChildren<Camera>(true);
    }
    public void Init(bool isCritical, string dText, RectTransform parent, Vector2 pos)
    {
        setPos = pos;
        parentRectTransform = parent;
        thisRectTransform.SetParent(parent);
        // Called once here so the text is placed before its first rendered frame instead of a
        // frame late.
        LateUpdate();
        if (isCritical)
        {
            damageText.color = Color.red;
            thisRectTransform.localScale = Vector3.one * 1.5f;
        }
        else
        {
            damageText.color = Color.yellow;
            thisRectTransform.localScale = Vector3.one * 1f;
        }
        damageText.text = dText;
        anim.SetTrigger("fire");
        LeanTween.delayedCall(despawnTimer, () =>
        {
            LeanPool.Despawn(this.gameObject);
        });
    }

    void LateUpdate()
    {
        thisRectTransform.anchoredPosition3D = WorldToCanvasPosition(parentRectTransform, mainCam, setPos);
    }

    /// <summary>
    /// Viewport coordinates run from 0 to 1 starting at the bottom-left; scaling by canvas size and
    /// subtracting the pivot offset gives a position relative to the pivot, so on an 800x600 canvas
    /// with pivot 0.5, viewport (0.5, 0.5) maps to (0, 0).
    /// </summary>
    Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
    {
        Vector2 temp = camera.WorldToViewportPoint(position);
        temp.x *= canvas.sizeDelta.x;
        temp.y *= canvas.sizeDelta.y;
        temp.x -= canvas.sizeDelta.x * canvas.pivot.x;
        temp.y -= canvas.sizeDelta.y * canvas.pivot.y;
        return temp;
    }

}
