/*
 * The room's boss and best player. Every BOSS_INTERVAL seconds without a boss, a boss tank (the
 * first "boss" row of tankData) joins as a bot named after the best player. While it lives its
 * position goes out every second (BOSS_POSITION); its arrival is announced with BOSS_WARNING and
 * its death with BOSS_END. The best player is the highest kill count ever seen in the room, kept
 * in the "/bp" file and announced with BEST_PLAYER when beaten.
 */
using System;
using Lidgren.Network;
using TGServer.Library;

namespace TGServer.Server
{
    public class BossManager
    {
        public double BOSS_INTERVAL = 120;
        public double UPDATE_INTERVAL = 1;

        private GameRoom room;
        private Tank bossTank;
        private bool isBossTime;
        public double nextBossTime;
        private double lastUpdateTime;
        private uint bestPlayerUid = uint.MaxValue;

        public BossManager(GameRoom _room)
        {
            room = _room;
            room.LoadBestPlayer();
            nextBossTime = NetTime.Now + BOSS_INTERVAL;
        }

        public void Update()
        {
            if (lastUpdateTime + UPDATE_INTERVAL > NetTime.Now)
                return;
            lastUpdateTime = NetTime.Now;

            UpdateBestPlayer();

            if (!isBossTime && nextBossTime <= NetTime.Now)
            {
                int bossIdx = room._server.GameDataContainer.GetBossTankIDX();
                int slot = room.FindEmptyEntitySlot();
                if (bossIdx >= 0 && slot >= 0)
                {
                    isBossTime = true;
                    room.AddNewPlayer((uint)slot, bossIdx, 0, string.Empty, room.currentBestPlayer.PlayerName, room.currentBestPlayer.flagidx, null, true, false, room._server.GameDataContainer.aiData[0]);
                }
            }
            else if (bossTank != null && bossTank.tankbody != null)
            {
                NetOutgoingMessage omsg = room._server.NetServer.CreateMessage();
                omsg.Write((byte)PacketType.BOSS_POSITION);
                omsg.Write(bossTank.tankbody.Position.X);
                omsg.Write(bossTank.tankbody.Position.Y);
                room._server.NetServer.SendToAll(omsg, null, NetDeliveryMethod.ReliableOrdered, (int)PacketType.BOSS_POSITION);
            }
        }

        /// <summary>
        /// Called from the boss tank's SetTankData, before its body exists.
        /// </summary>
        public void OnBossCreate(Tank boss)
        {
            bossTank = boss;
            isBossTime = true;
            Send(PacketType.BOSS_WARNING);
        }

        /// <summary>
        /// killer is null for a boss that died without one; kill credit goes through AddKill.
        /// </summary>
        public void OnBossDead(Tank killer)
        {
            bossTank = null;
            isBossTime = false;
            nextBossTime = NetTime.Now + BOSS_INTERVAL;
            Send(PacketType.BOSS_END);
        }

        private void UpdateBestPlayer()
        {
            Tank best = null;
            for (int i = 0; i < room.MAXENTITY; i++)
            {
                Tank tank = room.EntityArray[i] as Tank;
                if (tank != null && !tank.isBoss && (best == null || tank.killCount > best.killCount))
                    best = tank;
            }
            if (best == null || best.killCount <= room.currentBestPlayer.killcount)
                return;
            room.currentBestPlayer = new GameRoom.BestPlayer { flagidx = best.flagidx, PlayerName = room.PlayerNameArray[best.uid], killcount = best.killCount, createdate = DateTime.Now };
            bestPlayerUid = best.uid;
            room.SaveBestPlayer();
            room._server.NetServer.SendToAll(BestPlayerMessage(), null, NetDeliveryMethod.ReliableOrdered, (int)PacketType.BEST_PLAYER);
        }

        /// <summary>
        /// BEST_PLAYER: nickname, kills (int32), uid (uint32; uint.MaxValue when not in this room).
        /// </summary>
        public NetOutgoingMessage BestPlayerMessage()
        {
            NetOutgoingMessage omsg = room._server.NetServer.CreateMessage();
            omsg.Write((byte)PacketType.BEST_PLAYER);
            omsg.Write(room.currentBestPlayer.PlayerName);
            omsg.Write((int)room.currentBestPlayer.killcount);
            omsg.Write(bestPlayerUid);
            return omsg;
        }

        private void Send(PacketType type)
        {
            NetOutgoingMessage omsg = room._server.NetServer.CreateMessage();
            omsg.Write((byte)type);
            room._server.NetServer.SendToAll(omsg, null, NetDeliveryMethod.ReliableOrdered, (int)type);
        }
    }
}
