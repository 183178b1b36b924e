using Lidgren.Network;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// Request: [uid (9 bits)], present only once the client has its tank. Answer: count, then per
    /// row uid (9), nickname, kills, flag (8) and the position scaled to -0.5..0.5 of the map for
    /// the minimap, then the sender's index in the ranking (-1 when not ranked).
    /// </summary>
    public class TopRankCommand : Command
    {
        public const int MAX_ROWS = 10;
        private PacketType _packetType;

        public TopRankCommand(PacketType packetType)
        {
            _packetType = packetType;
        }

        public override void Run()
        {
            int uid = _inc.LengthBits - _inc.Position >= 9 ? (int)_inc.ReadUInt32(9) : -1;
            int count = System.Math.Min(MAX_ROWS, _room.topRankData.Count);
            int myIndex = -1;
            NetOutgoingMessage omsg = _server.NetServer.CreateMessage();
            omsg.Write((byte)_packetType);
            omsg.Write(count);
            for (int i = 0; i < _room.topRankData.Count; i++)
            {
                GameRoom.TopRankData row = _room.topRankData[i];
                if (row.uid == uid && row.owner.peerConnection == _conn)
                    myIndex = i;
                if (i >= count)
                    continue;
                omsg.Write(row.uid, 9);
                omsg.Write(row.nickname);
                omsg.Write(row.killCount);
                omsg.Write((uint)row.flagidx, 8);
                omsg.WriteSignedSingle(row.position.X / _server._mapRadius * 0.5f, 8);
                omsg.WriteSignedSingle(row.position.Y / _server._mapRadius * 0.5f, 8);
            }
            omsg.Write(myIndex);
            _server.NetServer.SendMessage(omsg, _conn, NetDeliveryMethod.ReliableOrdered, (int)_packetType);
        }
    }
}
