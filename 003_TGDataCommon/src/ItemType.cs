/*
 * Enum of item kinds; MAX is last, so its value (6) equals the number of kinds before it.
 */
using TGDataCommon;

namespace TGDataCommon
{
    public enum ItemType
    {
        EXP,
        EXP_TANK,
        REPAIR,
        TANK_CHANGE,
        LEVELUP,
        MINE,
        MAX
    }
}
