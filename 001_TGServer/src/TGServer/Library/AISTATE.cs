/*
 * Bot behaviour states, plus upgrade flags that combine by OR: HP|RELOAD is 5.
 */
namespace TGServer.Library
{
    public enum AISTATE
    {
        NORMAL,
        HIT,
        MINE_FIND,
        ENEMY_FIND,
        ITEM_FIND,
        ATTACK,
        ATTACK_HIT
    }

    /// <summary>
    /// Bits of LevelData2.upgrade_mask.
    /// </summary>
    public enum EUpgradeType
    {
        HP = 1,
        DMG = 2,
        RELOAD = 4
    }
}
