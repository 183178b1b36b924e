using System.Collections.Generic;
using Lidgren.Network;

namespace TGServer.Server
{
    /// <summary>
    /// One damage number, sent as SC_GAMEWORLD_PLAYERDAMAGE to the connections listed.
    /// </summary>
    public class DamageEvent
    {
        public bool isCritical;
        public uint damage;
        public float x;
        public float y;
        public List<NetConnection> targetConnList = new List<NetConnection>();
    }
}
