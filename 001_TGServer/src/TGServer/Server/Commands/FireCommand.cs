using Lidgren.Network;
using TGServer.Library;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// uid (9 bits). ProcFire is shared with the bots' AI.
    /// </summary>
    public class FireCommand : Command
    {
        public override void Run()
        {
            ProcFire(_inc.ReadUInt32(9), _server, _room, false, _conn);
        }

        /// <summary>
        /// Sets the tank's fire request when it may fire and tells everyone it fired (uid in 9 bits).
        /// A player's request counts only from the tank's own connection.
        /// </summary>
        public static void ProcFire(uint uid, GameServer server, GameRoom room, bool isBot, NetConnection conn)
        {
            Tank tank = uid < room.MAXENTITY ? room.GetEntity((int)uid) as Tank : null;
            if (tank == null || tank.isDead || (!isBot && tank.peerConnection != conn) || !tank.canFire())
                return;
            tank.isFire = true;
            NetOutgoingMessage omsg = server.NetServer.CreateMessage();
            omsg.Write((byte)PacketType.Fire);
            omsg.Write(uid, 9);
            server.NetServer.SendToAll(omsg, null, NetDeliveryMethod.ReliableOrdered, (int)PacketType.Fire);
        }
    }
}
