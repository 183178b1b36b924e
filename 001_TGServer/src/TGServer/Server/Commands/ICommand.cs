/*
 * A queued request: GameRoom.Data calls Init on the network thread with a private copy of the
 * payload (read position just past the type byte), and the room thread calls Run.
 */
using Lidgren.Network;
using TGServer.Library;
using TGServer.Server.Managers;

namespace TGServer.Server.Commands
{
    public interface ICommand
    {
        void Init(ManagerLogger logger, GameServer server, NetBuffer inc, NetConnection conn, GameRoom room);
        void Run();
    }

    /// <summary>
    /// Keeps the Init arguments for Run.
    /// </summary>
    public abstract class Command : ICommand
    {
        protected ManagerLogger _logger;
        protected GameServer _server;
        protected NetBuffer _inc;
        protected NetConnection _conn;
        protected GameRoom _room;

        public void Init(ManagerLogger logger, GameServer server, NetBuffer inc, NetConnection conn, GameRoom room)
        {
            _logger = logger;
            _server = server;
            _inc = inc;
            _conn = conn;
            _room = room;
        }

        public abstract void Run();

        /// <summary>
        /// The live tank in slot uid if the sender owns it, else null.
        /// </summary>
        protected Tank SenderTank(uint uid)
        {
            Tank tank = uid < _room.MAXENTITY ? _room.GetEntity((int)uid) as Tank : null;
            if (tank == null || tank.isDead || tank.peerConnection != _conn)
                return null;
            return tank;
        }
    }
}
