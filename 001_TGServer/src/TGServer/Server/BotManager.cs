/*
 * Keeps the room populated. On its first update it brings back the bots saved in "/bc" (or a fresh
 * random roster when there is none) in the places the room still lacks up to MAX_BOT, so the
 * population does not grow from one session to the next; after that, while players and bots
 * number fewer than MAX_BOT, it adds one random bot per ADD_INTERVAL seconds.
 */
using Lidgren.Network;

namespace TGServer.Server
{
    public class BotManager
    {
        public double ADD_INTERVAL = 1;

        private GameRoom room;
        private bool isRosterLoaded;
        private double lastAddTime;

        public BotManager(GameRoom _room)
        {
            room = _room;
        }

        public void Update()
        {
            if (!isRosterLoaded)
            {
                isRosterLoaded = true;
                room.LoadBotData();
                // The roster's tanks are built on the next tick; counting before then would add more.
                return;
            }

            if (lastAddTime + ADD_INTERVAL > NetTime.Now)
                return;
            lastAddTime = NetTime.Now;

            int player, bot, maxPlayer;
            room.GetEntityCountAll(out player, out bot, out maxPlayer);
            if (player + bot < maxPlayer)
                room.AddBot();
        }
    }
}
