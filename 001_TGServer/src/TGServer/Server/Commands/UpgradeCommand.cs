using TGServer.Library;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// UPGRADE_DMG, UPGRADE_RELOAD or UPGRADE_HP with the uid in 32 bits. Spends one upgrade point
    /// when the tank has one and the upgrade is below UPGRADE_MAX, then answers SC_UPGRADE_UPDATE
    /// either way so the client's counters follow the server.
    /// </summary>
    public class UpgradeCommand : Command
    {
        private PacketType _packetType;

        public UpgradeCommand(PacketType packetType)
        {
            _packetType = packetType;
        }

        public override void Run()
        {
            Tank tank = SenderTank(_inc.ReadUInt32());
            if (tank == null)
                return;
            if (tank.GetUpgradePoint() > 0)
            {
                if (_packetType == PacketType.UPGRADE_DMG && tank.curUpgradLevel_DMG < _room.MAX_UPGRADE_DMG)
                    tank.DoUpgradeDMG();
                else if (_packetType == PacketType.UPGRADE_RELOAD && tank.curUpgradLevel_RELOAD < _room.MAX_UPGRADE_RLD)
                    tank.DoUpgradeRELOAD();
                else if (_packetType == PacketType.UPGRADE_HP && tank.curUpgradLevel_HP < _room.MAX_UPGRADE_HP)
                    tank.DoUpgradeHP();
            }
            _room.OnUpgradeInfo(tank);
        }
    }
}
