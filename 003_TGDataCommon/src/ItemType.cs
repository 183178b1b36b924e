using TGDataCommon;

namespace TGDataCommon
{
    public enum ItemType
    {
        EXP,
        ITEM_POTION_HP = EXP,
        EXP_TANK,
        EXP_DROP = EXP_TANK, EXP_BIG = EXP_TANK, ITEM_POTION_CR = EXP_TANK,
        REPAIR,
        ITEM_HP = REPAIR, HP = REPAIR, ITEM_POTION_SH = REPAIR,
        TANK_CHANGE,
        SPEED = TANK_CHANGE, ITEM_POTION_MS = TANK_CHANGE,
        LEVELUP,
        UPGRADE = LEVELUP,
        MINE,
        MAX
    }
}
