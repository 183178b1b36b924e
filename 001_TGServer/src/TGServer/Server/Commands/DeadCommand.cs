using Lidgren.Network;
using TGServer.Library;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// A player's connection closed: the tank it drove dies, unless it is gone or dead already.
    /// </summary>
    public class DeadCommand : Command
    {
        public DeadCommand(NetConnection conn, GameRoom room)
        {
            _conn = conn;
            _room = room;
        }

        public override void Run()
        {
            if (_conn == null)
                return;
            int idx = _room.FindEntityByConnection(_conn);
            if (idx >= 0 && !((Tank)_room.EntityArray[idx]).isDead)
                _room.SetDead(idx);
        }
    }
}
