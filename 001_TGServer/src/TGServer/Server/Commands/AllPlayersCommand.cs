using Lidgren.Network;
using TGServer.Library;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// Run by the room at the end of every tick, with no payload or sender. Each tank is written
    /// once into its slot's two record buffers (the old-version record first, because NetWrite
    /// clears the item effects it reports), and every player gets AllPlayers: count, then each
    /// record in the form its client version reads. A player's first state is followed, on the same
    /// channel, by everyone's upgrade levels.
    /// </summary>
    public class AllPlayersCommand : Command
    {
        public const int START_LEVELUP = 10;

        public override void Run()
        {
            int count = 0;
            for (int i = 0; i < _room.MAXENTITY; i++)
            {
                Tank tank = _room.EntityArray[i] as Tank;
                if (tank == null)
                    continue;
                if (tank.isStartLevelUP)
                {
                    tank.isStartLevelUP = false;
                    int exp = 0;
                    for (int l = tank.curLEVEL; l < tank.curLEVEL + START_LEVELUP && l < _server.GameDataContainer.levelNewData.Length; l++)
                        exp += _server.GameDataContainer.levelNewData[l].needEXP;
                    tank.GetEXP(exp);
                }
                _room.EntityNetBuffer_old[i].LengthBits = 0;
                _room.EntityNetBuffer[i].LengthBits = 0;
                tank.NetWrite_old(ref _room.EntityNetBuffer_old[i]);
                tank.NetWrite(ref _room.EntityNetBuffer[i]);
                count++;
            }

            for (int a = 0; a < _room.MAXENTITY; a++)
            {
                Tank player = _room.EntityArray[a] as Tank;
                if (player == null || player.isBot || player.peerConnection == null)
                    continue;
                NetOutgoingMessage[] records = player.ver < SERVERSETTING.SERVER_VER ? _room.EntityNetBuffer_old : _room.EntityNetBuffer;
                NetOutgoingMessage omsg = _server.NetServer.CreateMessage();
                omsg.Write((byte)PacketType.AllPlayers);
                omsg.Write(count);
                for (int i = 0; i < _room.MAXENTITY; i++)
                {
                    if (_room.EntityArray[i] is Tank)
                        omsg.Write(records[i]);
                }
                _server.NetServer.SendMessage(omsg, player.peerConnection, NetDeliveryMethod.ReliableOrdered, (int)PacketType.AllPlayers);

                if (!player.firstUpgradeInfo)
                {
                    player.firstUpgradeInfo = true;
                    NetOutgoingMessage upgrades = _server.NetServer.CreateMessage();
                    upgrades.Write((byte)PacketType.SC_UPGRADE_LIST);
                    upgrades.Write(count);
                    for (int i = 0; i < _room.MAXENTITY; i++)
                    {
                        if (_room.EntityArray[i] is Tank)
                            _room.NetWriteUpgradeInfo((Tank)_room.EntityArray[i], ref upgrades);
                    }
                    _server.NetServer.SendMessage(upgrades, player.peerConnection, NetDeliveryMethod.ReliableOrdered, (int)PacketType.AllPlayers);
                }
            }
        }
    }
}
