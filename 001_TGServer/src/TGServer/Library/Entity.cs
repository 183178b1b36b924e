/*
 * Base for game objects: it holds a position, a numeric uid and a network connection, with a
 * per-tick Update and serialisation hooks that do nothing unless overridden.
 */
using Lidgren.Network;
using TGServer.Server;

namespace TGServer.Library
{
    public class Entity
    {
        public Position Position { get; set; }
        public uint uid;
        public NetConnection peerConnection;
        public Entity(Position position)
        {
            Position = position;            
        }

        /// <summary>
        /// Leaves Position null; Player and Enemy assign a fresh one in their own parameterless
        /// constructors.
        /// </summary>
        public Entity()
        {            
        }

        public virtual void Update(double gameTime, GameRoom room)
        {
        }
        public virtual void NetWrite(ref NetOutgoingMessage outmsg) {
        }
        public virtual void NetWrite_old(ref NetOutgoingMessage outmsg) {
        }
        public virtual void NetSetWrite(ref NetOutgoingMessage outmsg) {
        }
    }
}
