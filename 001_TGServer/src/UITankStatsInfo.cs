/*
 * Fills five stat gauges for the selected tank. HP, damage, move speed and turret speed are each
 * divided by a fixed maximum. Reload is computed inversely, as the minimum reload time divided by
 * the tank's reloadSpeed. SetData clears every gauge, reads the record and logs the fill amounts
 * it set.
 */
using UnityEngine;
using UnityEngine.UI;

using TGDataCommon;

public class UITankStatsInfo : MonoBehaviour
{
    [SerializeField]
    public Image hpGuage;
    [SerializeField]
    public Image damageGuage;
    [SerializeField]
    public Image reloadGuage;
    [SerializeField]
    public Image moveGuage;
    [SerializeField]
    public Image turretGuage;

    [SerializeField]
    public Text textHp;
    [SerializeField]
    public Text textDamage;
    [SerializeField]
    public Text textReload;
    [SerializeField]
    public Text textMoveSpeed;
    [SerializeField]
    public Text textTurretSpeed;

    public readonly int maxHP = 200;
    public readonly int maxDamage = 100;
    public readonly float minReloadTime = 1f;
    public readonly int maxMovespeed = 200;
    public readonly int maxTurretspeed = 200;

    /// <summary>
    /// Unity also runs this when the component is reset in the editor. Here SetData calls it to
    /// zero the gauges before refilling them.
    /// </summary>
    private void Reset()
    {
        hpGuage.fillAmount = 0;
        damageGuage.fillAmount = 0;
        reloadGuage.fillAmount = 0;
        moveGuage.fillAmount = 0;
        turretGuage.fillAmount = 0;
    }

    public void SetData()
    {
        Reset();

        TankData tankData = GameData.instance.GetTankRecord(GameData.instance.userData.selectedTankID);

        hpGuage.fillAmount = tankData.hp / maxHP;
        damageGuage.fillAmount = tankData.damage / maxDamage;
        // A larger reloadSpeed gives a shorter bar: a reloadSpeed of 2 gives 1 / 2 = 0.5.
        reloadGuage.fillAmount = minReloadTime / tankData.reloadSpeed;
        moveGuage.fillAmount = tankData.moveSpeed / maxMovespeed;
        turretGuage.fillAmount = tankData.turretSpeed / maxTurretspeed;

        Debug.Log(string.Format("hp{0}, damage{1}, reloadTime{2}, moveSpeed{3}, turretSpeed{4}, ", hpGuage.fillAmount, damageGuage.fillAmount, reloadGuage.fillAmount, moveGuage.fillAmount, turretGuage.fillAmount));
    }
}
