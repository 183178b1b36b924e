/*
 * Answers a name lookup. Each 9-bit uid read from the request is echoed back in request order with
 * the name the room holds in that slot of PlayerNameArray.
 */
using Lidgren.Network;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// Request: count, then each uid (9 bits). Answer: the same count, then uid (9 bits) and name.
    /// </summary>
    public class PlayerNameCommand : Command
    {
        /// <summary>
        /// Used as the answer's first byte and as its sequence channel.
        /// </summary>
        private PacketType _packetType;

        public PlayerNameCommand(PacketType packetType)
        {
            _packetType = packetType;
        }

        public override void Run()
        {
            uint count = _inc.ReadUInt32();
            NetOutgoingMessage omsg = _server.NetServer.CreateMessage();
            omsg.Write((byte)_packetType);
            omsg.Write(count);
            for (uint i = 0; i < count; i++)
            {
                // Read and written in 9 bits, so the index into PlayerNameArray is 0..511.
                uint uid = _inc.ReadUInt32(9);
                omsg.Write(uid, 9);
                omsg.Write(_room.PlayerNameArray[uid]);
            }
            _server.NetServer.SendMessage(omsg, _conn, NetDeliveryMethod.ReliableOrdered, (int)_packetType);
        }
    }
}
