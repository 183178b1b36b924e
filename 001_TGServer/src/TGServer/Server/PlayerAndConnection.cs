/*
 * Pairs a game Player with a Lidgren NetConnection. Both properties stay settable after
 * construction.
 */
using Lidgren.Network;
using TGServer.Library;

namespace TGServer.Server
{
    class PlayerAndConnection
    {
        public PlayerAndConnection(Player player, NetConnection connection)
        {
            Player = player;
            Connection = connection;
        }
        public Player Player
        {
            get;
            set;
        }
        public NetConnection Connection
        {
            get;
            set;
        }
    }
}
