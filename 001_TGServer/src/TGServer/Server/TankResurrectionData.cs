/*
 * What a revived player carries into the new game; sent with WriteAllFields, so plain int fields.
 */
namespace TGServer.Server
{
    public class TankResurrectionData
    {
        public int curLEVEL;
        public int curUpgradLevel_DMG;
        public int curUpgradLevel_HP;
        public int curUpgradLevel_RELOAD;
        public int tankDataIdx;
        public int skinIdx;
    }
}
