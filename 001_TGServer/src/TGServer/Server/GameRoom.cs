/*
 * Runs one battle room around a fixed table of 512 entity slots, in which a slot index doubles as
 * the tank's uid. Data and AddDeadCommand only enqueue commands under a lock. The thread that
 * calls Update drains that queue on every loop pass and, on each fixed 0.05-second tick, steps the
 * physics world, updates every tank, resolves due projectile events into damage, kills, experience
 * and item drops, and broadcasts the results. Joins are two-phase: a slot is first claimed with
 * the shared reservedObj and a NewPlayer is queued, and Update later builds the Tank at a random
 * spot. Bot rosters and the best player persist as XML under TankClient3.DATAPATH.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Ether.WeightedSelector;
using FluentBehaviourTree;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Common.PhysicsLogic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TGDataCommon;
using TGServer.Library;
using TGServer.Library.Utils;
using TGServer.Server.Commands;
using TGServer.Server.Managers;
using Tree = FluentBehaviourTree.BehaviourTreeBuilder;

namespace TGServer.Server
{
    /// <summary>
    /// Owns the slot table, the physics world, the pending joins, the command queue and the
    /// projectile list; all per-tick mutation happens inside Update, Run and the commands they
    /// execute.
    /// </summary>
    public class GameRoom
    {
        // 타입 정의
        #region types

        #region test
        [Serializable]
        public class SaveDataBotPlayerList
        {
            /// <summary>
            /// Number of roster entries LoadBotData reads; it loops up to this value rather than
            /// the list length, so it must not exceed botPlayerList.Count.
            /// </summary>
            public int total;
            /// <summary>
            /// Roster entries in save order; SaveBotData and MakeRandomBotData keep total equal to
            /// this list's length.
            /// </summary>
            public List<SaveDataBotPlayer> botPlayerList;
        }
        /// <summary>
        /// One saved computer opponent, written to the "/bc" file by SaveBotData and
        /// MakeRandomBotData and replayed through AddLoadBotPlayer.
        /// </summary>
        [Serializable]
        public class SaveDataBotPlayer
        {
            public string nickname;
            public int tankid;
            public int skinid;
            /// <summary>
            /// Index into GameDataContainer.aiData; AddLoadBotPlayer dereferences it directly, so
            /// it must be a valid index.
            /// </summary>
            public int aiIdx;
            public int flagidx;
            public int startLevel;
            public int startKillCount;
            /// <summary>
            /// -1 is passed for fresh bots; SaveBotData stores the bot's live hp here.
            /// </summary>
            public float startHP;
            public DateTime updatetime;
        }
        /// <summary>
        /// Top player record serialized to the "/bp" file; LoadBestPlayer substitutes a fixed
        /// default when the file can't be read.
        /// </summary>
        [Serializable]
        public class BestPlayer
        {
            public int flagidx;
            public string PlayerName;
            public uint killcount;
            public DateTime createdate;
        }
        #endregion

        // 킬 데이터
        private class KillCountData
        {
            /// <summary>
            /// Tank credited with the kills gathered during the current Run tick.
            /// </summary>
            public Tank owner;
            /// <summary>
            /// Kills accumulated across every projectile this owner resolved in one tick; applied
            /// once through AddKill and then the slot is cleared.
            /// </summary>
            public uint killcount;
            /// <summary>
            /// OR-ed from each shot that kills, so it is set when any of this owner's killing shots
            /// in the tick killed a boss.
            /// </summary>
            public bool isBoosKill;
        }

        /// <summary>
        /// One row of the live ranking, rebuilt roughly every three seconds in Update from tanks
        /// sorted by kill count.
        /// </summary>
        public class TopRankData
        {
           public Tank owner;
           public uint uid;
           /// <summary>
           /// Copied from the tank's muid; bots added by AddBot carry an empty string here.
           /// </summary>
           public string muid;
           public string nickname;
           public uint killCount;
           public int flagidx;
           /// <summary>
           /// Body position captured at the moment the ranking was rebuilt, not kept in sync
           /// afterwards.
           /// </summary>
           public FVector2 position;
        }

        // 뉴 플레이어
        private class NewPlayer
        {
            /// <summary>
            /// Null for every bot; for humans it becomes the tank's peerConnection and so decides
            /// who receives damage messages.
            /// </summary>
            public NetConnection incConnection;
            /// <summary>
            /// Slot index already claimed with reservedObj; Update fills exactly this slot and uses
            /// it as the tank's uid.
            /// </summary>
            public uint reserved_uid;
            public string nickname;
            public bool isBot;
            public bool isLvlUp;
            public int tankid;
            public int skinid;
            /// <summary>
            /// Behaviour settings handed to the Tank constructor; AddNewPlayer passes null unless a
            /// caller supplies one.
            /// </summary>
            public AIData aiData;
            public int flagidx;

            /// <summary>
            /// Level the tank starts at; 1 for normal joins, taken from resurrection data or the
            /// saved roster otherwise.
            /// </summary>
            public int startLevel;
            public int startKillCount;
            public int startUpgradLevel_DMG;
            public int startUpgradLevel_HP;
            public int startUpgradLevel_RELOAD;

            public float startHP; // 초기값 -1 일경우 Reset으로 처리 

            public string muid;

            /// <summary>
            /// Copied onto the created tank's ver field; AddNewPlayer defaults it to 7.
            /// </summary>
            public int ver;

            /// <summary>
            /// True only for entries queued by AddLoadBotPlayer; forwarded to the Tank constructor.
            /// </summary>
            public bool isLoadBot;
        }

        // 게임 방 상태
        private enum RoomState
        {
            /// <summary>
            /// Idle state; WaitForPlayer leaves it only when HasPlayer finds a human.
            /// </summary>
            WaitForPlayer,
            /// <summary>
            /// Only state in which the world is stepped, tanks update and the ranking is rebuilt.
            /// </summary>
            Run,
            /// <summary>
            /// No branch in Update handles this state; it falls to the default case, which only
            /// prints to the console.
            /// </summary>
            Pause
        }

        #endregion

        // 고정된 값
        public int MAXENTITY = 512;

        /// <summary>
        /// Filled by LoadBestPlayer and written out as-is by SaveBestPlayer.
        /// </summary>
        public BestPlayer currentBestPlayer;
        private RoomState _roomState;

        public ManagerLogger _logger;
        public GameServer _server;
        public ItemManager _itemManager;
        public BossManager _bossManager;

        /// <summary>
        /// Joins waiting for the next tick; Update copies and clears it before creating tanks.
        /// </summary>
        private List<NewPlayer> newPlayers;
        /// <summary>
        /// Reused every Run tick, cleared at its start; 500 is only the initial capacity.
        /// </summary>
        private List<DamageEvent> damageEventList = new List<DamageEvent>(500);

        /// <summary>
        /// Shared between network callers and the update loop, so every access goes through
        /// lock(commandQueue).
        /// </summary>
        private Queue<ICommand> commandQueue = new Queue<ICommand>();
        /// <summary>
        /// Output buffer for FireExplosion.Activate; entries are reset to null after every resolved
        /// shot so none carries over to the next.
        /// </summary>
        private Body[] fireCollisionBuffer = new Body[40];

        /// <summary>
        /// Percentage of a victim's needEXP dropped as items on death, before the per-level
        /// reduction by EXP_DOWN.
        /// </summary>
        public float EXP_DROP;
        /// <summary>
        /// Points subtracted from EXP_DROP per victim level; the constructor clamps a negative
        /// setting to 0.
        /// </summary>
        public float EXP_DOWN;
        /// <summary>
        /// Fraction of the victim's needEXP given to the killer; stored already divided by 100.
        /// </summary>
        public float EXP_KILL;
        /// <summary>
        /// Uids of tanks removed this tick, sent in one batch and then cleared.
        /// </summary>
        private List<uint> deadPlayerList = new List<uint>();

        /// <summary>
        /// Probability from 0 to 1 that a hit in the inner blast radius is critical.
        /// </summary>
        public float CRITICAL_CHANCE;
        /// <summary>
        /// Extra fraction of base damage added on a critical hit.
        /// </summary>
        public float CRITICAL_DAMAGE;

        /// <summary>
        /// All three upgrade caps read the same UPGRADE_MAX setting.
        /// </summary>
        public int MAX_UPGRADE_HP;
        public int MAX_UPGRADE_RLD;
        public int MAX_UPGRADE_DMG;

        /// <summary>
        /// Pending shots and mines; Run resolves entries whose createTime plus delay has passed and
        /// removes them.
        /// </summary>
        public List<ProjectileEvent> fireList;
        /// <summary>
        /// Item values are tankData indexes weighted by change_ratio; GetChangeTankData draws from
        /// it.
        /// </summary>
        public List<WeightedItem<int>> tankChangeWeightedList;
        /// <summary>
        /// Tank indexes weighted by bot_create_ratio, used when picking a bot's tank.
        /// </summary>
        public List<WeightedItem<int>> tankBotWeightedList;
        /// <summary>
        /// aiData indexes weighted by each entry's create value, used by AddBot.
        /// </summary>
        public List<WeightedItem<int>> tankBotAIDataList;

        /// <summary>
        /// Read at the top of each Update loop pass; once true the loop exits and the room stops
        /// ticking.
        /// </summary>
        public bool isCancelRoom;
        
        /// <summary>
        /// Indexed by the shooter's uid; only non-null for owners who killed something in the
        /// current tick.
        /// </summary>
        KillCountData[] killCountArray;
        
        /// <summary>
        /// Reused list of ranked tanks; holds every non-boss tank plus player bosses, not just the
        /// top few.
        /// </summary>
        public List<Tank> TopPlayers;
        /// <summary>
        /// Ranking rows for all tanks in TopPlayers; the capacity of 10 is only an initial size.
        /// </summary>
        public List<TopRankData> topRankData;
        
        /// <summary>
        /// Physics world created with a zero gravity vector.
        /// </summary>
        public World world;

        public Grid grid;

        /// <summary>
        /// Snapshot loaded by TankClient3.LoadSnapData; LoadBotDataNew spawns one bot per value and
        /// seeds unusedPlayerData from its keys.
        /// </summary>
        Dictionary<string , SaveDataBotPlayer > latestPlayerData;
        /// <summary>
        /// Bot names currently in the room; UseBot adds and UnuseBot removes.
        /// </summary>
        List<string> usedPlayerData;
        /// <summary>
        /// Saved names not yet in play; UseBot prefers these before falling back to dummy names.
        /// </summary>
        List<string> unusedPlayerData;

        private BotManager _botManager;

        /// <summary>
        /// Reported as the room capacity by GetEntityCountAll.
        /// </summary>
        public int MAX_BOT;
        public int UPGRADE_DAMAGE;
        public int DASH_TOTAL;
        public int DASH_TOTAL_DOWN;
        public int DASH_TIME;
        public int DASH_RECOVER;
        public int DASH_SPEED;
        public float DASH_SPEED_DOWN;
        public int UPGRADE_RELOAD;
        public int LEVELUP_REPAIR;
        public int UPGRADE_HP;

        /// <summary>
        /// Number of tanks removed in the current tick; also the count written into the death
        /// message.
        /// </summary>
        private int currentDeadPlayerCount;

        /// <summary>
        /// The order matters: EntityArray, the weighted lists and newPlayers must exist before
        /// LoadBotDataNew runs last, because it claims slots and queues bots.
        /// </summary>
        public GameRoom(string gameRoomId, GameServer server, ManagerLogger logger)
        {
            // Loads the saved bot snapshot before anything else, because LoadBotDataNew at the end
            // of the constructor reads it.
            latestPlayerData = TankClient3.LoadSnapData();
            unusedPlayerData = new List<string>();
            usedPlayerData = new List<string>();

            _roomState = RoomState.Run;

            world = new World(FVector2.Zero);
            // Grid sized from the server's map radius.
            grid = new Grid(server._mapRadius);
            _server = server;
            _logger = logger;
            logger.AddLogDebug("GameRoom Create");

            // Every slot gets two pre-created 20-byte outgoing messages so per-entity buffers
            // exist before any tank spawns.
            EntityArray = new Entity[MAXENTITY];
            EntityNetBuffer = new NetOutgoingMessage[MAXENTITY];
            EntityNetBuffer_old = new NetOutgoingMessage[MAXENTITY];
            for (int i = 0; i < MAXENTITY; i++)
            {
                EntityNetBuffer[i] = server.NetServer.CreateMessage(20);
                EntityNetBuffer_old[i] = server.NetServer.CreateMessage(20);
            }

            // Holds per-tick kill totals keyed by shooter uid; every slot starts null.
            killCountArray = new KillCountData[MAXENTITY];

            TopPlayers = new List<Tank>(MAXENTITY);

            topRankData = new List<TopRankData>(10);

            PlayerNameArray = new string[MAXENTITY];

            fireList = new List<ProjectileEvent>();

            // EXP_RANDOM is cast to uint for the item manager; the random range bounds are set
            // right after.
            _itemManager = new ItemManager(this, (uint)server.GameDataContainer.gameSetting.GetData("EXP_RANDOM"));
            _itemManager.EXP_RANDOM_MIN = server.GameDataContainer.gameSetting.GetData("EXP_RANDOM_MIN");
            _itemManager.EXP_RANDOM_MAX = server.GameDataContainer.gameSetting.GetData("EXP_RANDOM_MAX");
            // Item drops are broadcast through OnItemDropped.
            _itemManager.OnItemDropped = OnItemDropped;

            _bossManager = new BossManager(this);
            _botManager = new BotManager(this);

            EXP_DROP = server.GameDataContainer.gameSetting.GetData("EXP_DROP");
            EXP_DOWN = server.GameDataContainer.gameSetting.GetData("EXP_DOWN");
            // Percent to fraction: a setting of 50 becomes 0.5, so a kill gives half the victim's
            // needEXP.
            EXP_KILL = server.GameDataContainer.gameSetting.GetData("EXP_KILL") / 100.0f;
            if(EXP_DOWN < 0)
            {
                EXP_DOWN = 0;
            }
            
            // A CRITICAL_CHANCE of 10 becomes 0.10, a 10 percent chance; CRITICAL_DAMAGE is
            // converted the same way.
            CRITICAL_CHANCE = server.GameDataContainer.gameSetting.GetData("CRITICAL_CHANCE") / 100.0f;
            CRITICAL_DAMAGE = server.GameDataContainer.gameSetting.GetData("CRITICAL_DAMAGE") / 100.0f;

            MAX_UPGRADE_HP = server.GameDataContainer.gameSetting.GetData("UPGRADE_MAX");
            MAX_UPGRADE_RLD = server.GameDataContainer.gameSetting.GetData("UPGRADE_MAX");
            MAX_UPGRADE_DMG = server.GameDataContainer.gameSetting.GetData("UPGRADE_MAX");

            MAX_BOT = _server.GameDataContainer.gameSetting.GetData("MAX_BOT");
            UPGRADE_DAMAGE = _server.GameDataContainer.gameSetting.GetData("UPGRADE_DAMAGE");
            DASH_TOTAL = _server.GameDataContainer.gameSetting.GetData("DASH_TOTAL");
            DASH_TOTAL_DOWN = _server.GameDataContainer.gameSetting.GetData("DASH_TOTAL_DOWN");
            DASH_TIME = _server.GameDataContainer.gameSetting.GetData("DASH_TIME");
            DASH_RECOVER = _server.GameDataContainer.gameSetting.GetData("DASH_RECOVER");
            DASH_SPEED = _server.GameDataContainer.gameSetting.GetData("DASH_SPEED");
            DASH_SPEED_DOWN = _server.GameDataContainer.gameSetting.GetData("DASH_SPEED_DOWN");
            UPGRADE_RELOAD = _server.GameDataContainer.gameSetting.GetData("UPGRADE_RELOAD");
            LEVELUP_REPAIR = _server.GameDataContainer.gameSetting.GetData("LEVELUP_REPAIR");
            UPGRADE_HP = _server.GameDataContainer.gameSetting.GetData("UPGRADE_HP");


            GameRoomId = gameRoomId;
            Enemies = new List<Enemy>();
            newPlayers = new List<NewPlayer>();
            tankChangeWeightedList = new List<WeightedItem<int>>();
            tankBotWeightedList = new List<WeightedItem<int>>();
            tankBotAIDataList = new List<WeightedItem<int>>();
            // Each WeightedItem's value is the tankData index, so Select returns an index usable
            // directly as a tank id.
            for (int a = 0; a < server.GameDataContainer.tankData.Length; a++)
            {
                tankChangeWeightedList.Add(new WeightedItem<int>(a, server.GameDataContainer.tankData[a].change_ratio));
                tankBotWeightedList.Add(new WeightedItem<int>(a, server.GameDataContainer.tankData[a].bot_create_ratio));
            }
            for (int a = 0; a < server.GameDataContainer.aiData.Length; a++)
            {
                // The create value is cast to int to serve as the selector weight for that aiData
                // index.
                tankBotAIDataList.Add(new WeightedItem<int>(a, (int)server.GameDataContainer.aiData[a].create));
            }
            // Queues the saved and filler bots; they become tanks on the first tick of Update.
            LoadBotDataNew();
        }

        public string GameRoomId { get; set; }

        public List<Enemy> Enemies { get; set; }

        public int CurrentPlayerCount { get; set; }

        public Entity[] EntityArray { get; set; }

        public NetOutgoingMessage[] EntityNetBuffer { get; set; }

        public NetOutgoingMessage[] EntityNetBuffer_old { get; set; }

        public string[] PlayerNameArray { get; set; }

        /// <summary>
        /// Private alias for newPlayers, used by Update when draining joins.
        /// </summary>
        private List<NewPlayer> NewPlayers
        {
            get
            {
                return newPlayers;
            }
            set
            {
                newPlayers = value;
            }
        }

        /// <summary>
        /// Queued like network commands, so the death is processed on the update loop rather than
        /// on the caller's thread.
        /// </summary>
        public void AddDeadCommand(DeadCommand command)
        {
            lock (commandQueue)
            {
                commandQueue.Enqueue(command);
            }
        }


        // 데이터가 들어오면 호출 
        // 해당 데이터를 패킷팩토리에서 읽어 처리후 Command에 해당 내용 적용 
        public void Data(NetIncomingMessage inc)
        {
            // Any failure, such as an unmapped packet type or an Init error, is caught and logged,
            // and the packet is dropped.
            try
            {
                // The first byte selects the command; the rest is read later by the command
                // itself.
                PacketType packetType = (PacketType)inc.ReadByte();
                ICommand command = PacketFactory.GetCommand(packetType);
                // The bytes go into a fresh NetBuffer that the queued command owns, because the
                // command runs later on the update loop, after this call has returned.
                NetBuffer payload = new NetBuffer();
                payload.Data = new byte[inc.Data.Length];
                Buffer.BlockCopy(inc.Data, 0, payload.Data, 0, inc.Data.Length);
                // Keeps the read position just past the type byte so the command starts reading at
                // its own fields.
                payload.Position = inc.Position;
                payload.LengthBytes = inc.LengthBytes;

                command.Init(_logger, _server, payload, inc.SenderConnection, this);
                lock (commandQueue)
                {
                    commandQueue.Enqueue(command);
                }
            }
            catch (Exception ex)
            {
                // Messages without a sender connection log only the exception.
                if (inc.SenderConnection != null)
                {
                    ManagerLogger.getInstance().AddLogError("Sender " + inc.SenderConnection.RemoteEndPoint);
                }
                ManagerLogger.getInstance().AddLogError("Exception " + ex.Message);
                ManagerLogger.getInstance().AddLogError(ex.StackTrace);
            }
        }

        /// <summary>
        /// Spawns one random computer opponent mid-game; the slot check comes first so a full room
        /// does not consume a roster name.
        /// </summary>
        public void AddBot()
        {
            int slot = FindEmptyEntitySlot();
            if (slot < 0)
            {
                _logger.AddLogDebug("BOT ADD FAIL(SERVER FULL)");
                return;
            }

            // Picks the AI level first, weighted by each aiData create value.
            WeightedSelector<int> weightedSelector = new WeightedSelector<int>();
            weightedSelector.Add(tankBotAIDataList);
            AIData aiLevelData = _server.GameDataContainer.aiData[weightedSelector.Select()];

            weightedSelector = new WeightedSelector<int>();
            weightedSelector.Add(tankBotWeightedList);

            // Takes a saved name if one is unused, otherwise a random dummy name.
            string botName = UseBot();
            _logger.AddLogDebug("[BOT ADD] " + botName + " : " + aiLevelData.id);
            int randomFlag = GeneralFunctions.GetRandomInt(1, 119);

            // Skin 0 has weight 8 and skins 1 to 7 have weight 3 each, a total of 29, so skin 0
            // comes up about 8/29 (28%) of the time and each other skin about 3/29 (10%).
            WeightedSelector<int> skinSelector = new WeightedSelector<int>();
            skinSelector.Add(new List<WeightedItem<int>>
            {
                new WeightedItem<int>(0, 8), new WeightedItem<int>(1, 3) , new WeightedItem<int>(2, 3) , new WeightedItem<int>(3, 3) ,new WeightedItem<int>(4, 3) , new WeightedItem<int>(5, 3), new WeightedItem<int>(6, 3) , new WeightedItem<int>(7, 3) });

            // Empty muid, null connection and isBot true; the tank itself is created on the next
            // tick.
            AddNewPlayer(
                (uint)slot,
                weightedSelector.Select(),
                skinSelector.Select(),
                string.Empty,
                botName,
                randomFlag, null, true, false, aiLevelData);
        }

        /// <summary>
        /// currentTank must be a valid tankData index; its weight is zeroed around the Add call and
        /// restored before Select, so tankChangeWeightedList is unchanged for later callers.
        /// </summary>
        public int GetChangeTankData(int currentTank)
        {
            var weight = tankChangeWeightedList[currentTank].Weight;
            tankChangeWeightedList[currentTank].Weight = 0;
            var weightedSelector = new WeightedSelector<int>();
            weightedSelector.Add(tankChangeWeightedList);
            tankChangeWeightedList[currentTank].Weight = weight;
            return weightedSelector.Select();
        }

        /// <summary>
        /// Draws a tank index weighted by bot_create_ratio, with a fresh selector on each call.
        /// </summary>
        public int GetBotTankData()
        {
            var weightedSelector = new WeightedSelector<int>();
            weightedSelector.Add(tankBotWeightedList);
            return weightedSelector.Select();
        }

        /// <summary>
        /// Message layout: type byte, int32 count, then per item its uid, X and Y floats and the
        /// value packed into 8 bits; the packet type number doubles as the ordered channel.
        /// </summary>
        private void OnItemDropped(List<Item> items)
        {
            NetOutgoingMessage omsg = _server.NetServer.CreateMessage();
            int count = items.Count;
            omsg.Write((byte)PacketType.SC_ITEM_DROPPED);
            omsg.Write(count);
            for (int a = 0; a < count; a++)
            {
                omsg.Write(items[a].uid);
                omsg.Write(items[a].position.X);
                omsg.Write(items[a].position.Y);
                omsg.Write(items[a].value, 8);
            }
            _server.NetServer.SendToAll(omsg, null, NetDeliveryMethod.ReliableOrdered, (int)PacketType.SC_ITEM_DROPPED);
        }

        /// <summary>
        /// Broadcasts one tank's level and three upgrade levels; the 9-bit uid covers slots 0 to
        /// 511, matching MAXENTITY.
        /// </summary>
        public void OnUpgradeInfo(Tank player)
        {
            NetOutgoingMessage omsg = _server.NetServer.CreateMessage();
            omsg.Write((byte)PacketType.SC_UPGRADE_UPDATE);
            omsg.Write(player.uid , 9);
            omsg.Write(player.curLEVEL, 8);
            omsg.Write(player.curUpgradLevel_DMG, 8);
            omsg.Write(player.curUpgradLevel_RELOAD, 8);
            omsg.Write(player.curUpgradLevel_HP, 8);
            _server.NetServer.SendToAll(omsg, null, NetDeliveryMethod.ReliableOrdered, (int)PacketType.SC_UPGRADE_UPDATE);
        }

        /// <summary>
        /// Same field layout as OnUpgradeInfo, appended to a caller's message so several tanks can
        /// share one packet.
        /// </summary>
        public void NetWriteUpgradeInfo(Tank player, ref NetOutgoingMessage omsg)
        {
            omsg.Write(player.uid, 9);
            omsg.Write(player.curLEVEL, 8);
            omsg.Write(player.curUpgradLevel_DMG, 8);
            omsg.Write(player.curUpgradLevel_RELOAD, 8);
            omsg.Write(player.curUpgradLevel_HP, 8);
        }

        // 뉴 플레이어를 추가하면 해당 정보와 현 위치에 집어 넣음  
        internal void AddNewPlayer(uint slot, int tankID, int skinID , string usermuid, string nickname, int flag_idx, NetConnection inconn, bool isBot = false, bool isLvlUp = false, AIData aiLevelData = null, bool isResurrectionData = false, TankResurrectionData tankResurrectionData = null , int ver = 7)
        {
            // Defaults for a fresh join: level 1 with all upgrades at 0.
            int startUpgradLevel_DMG = 0;
            int startUpgradLevel_HP = 0;
            int startUpgradLevel_RELOAD = 0;
            int startLevel = 1;

            // tankResurrectionData must be non-null when isResurrectionData is true; it also
            // overrides the requested tank and skin.
            if (isResurrectionData)
            {
                startLevel = tankResurrectionData.curLEVEL;
                startUpgradLevel_DMG = tankResurrectionData.curUpgradLevel_DMG;
                startUpgradLevel_HP = tankResurrectionData.curUpgradLevel_HP;
                startUpgradLevel_RELOAD = tankResurrectionData.curUpgradLevel_RELOAD;
                tankID = tankResurrectionData.tankDataIdx;
                skinID = tankResurrectionData.skinIdx;
            }

            // Claiming the slot now stops FindEmptyEntitySlot from handing it out again before
            // Update replaces reservedObj with the real tank.
            EntityArray[slot] = reservedObj; // 예약 슬롯 공간 차지
            // Kill count always starts at 0 and startHP at -1, even for resurrections; only level,
            // upgrades, tank and skin carry over.
            newPlayers.Add(new NewPlayer { incConnection = inconn, reserved_uid = slot, nickname = nickname, muid = usermuid , flagidx = flag_idx , isBot = isBot , isLvlUp = isLvlUp , tankid = tankID , skinid = skinID , aiData = aiLevelData , startLevel = startLevel , startKillCount = 0 , startHP = -1 , startUpgradLevel_DMG = startUpgradLevel_DMG , startUpgradLevel_HP = startUpgradLevel_HP , startUpgradLevel_RELOAD = startUpgradLevel_RELOAD , ver = ver});
        }

        /// <summary>
        /// AIIndex must index aiData; its default of -1 is out of range, so every caller passes a
        /// saved index.
        /// </summary>
        internal void AddLoadBotPlayer(uint slot, int tankID , int skinID , string nickname ,  int flag_idx, NetConnection inconn, bool isBot = false, bool isLvlUp = false, int AIIndex = -1 ,int startLevel = 1 , int startKillCount = 0 , float startHp = -1)
        {
           
            // Looked up before the slot is claimed, so a bad index throws before the slot is
            // reserved.
            AIData aiLevelData = _server.GameDataContainer.aiData[AIIndex];
            EntityArray[slot] = reservedObj; // 예약 슬롯 공간 차지
            newPlayers.Add(new NewPlayer { incConnection = inconn, reserved_uid = slot, nickname = nickname , flagidx = flag_idx , isBot = isBot , isLvlUp = isLvlUp , tankid = tankID , skinid = skinID , aiData = aiLevelData , startLevel = startLevel , startKillCount = startKillCount , startHP = startHp , isLoadBot = true});
        }

        /// <summary>
        /// Walks from the end and swaps each element with one at a random index drawn from the
        /// unshrunk count; for a length of 3, k comes from GetRandomInt(3), n drops to 2, and
        /// array[2] swaps with array[k].
        /// </summary>
        public static void Shuffle<T>(T[] array)
        {
            var n = array.Length;
            while (n > 1)
            {
                var k = GeneralFunctions.GetRandomInt(n--);
                var temp = array[n];
                array[n] = array[k];
                array[k] = temp;
            }
        }

        /// <summary>
        /// Brings back every saved bot, then tops the room up to 80 bots with generated ones;
        /// returns early as soon as the slot table is full.
        /// </summary>
        public void LoadBotDataNew()
        {
            
            // 모든 데이터의 이름을 미사용 목록으로 등록
            unusedPlayerData = latestPlayerData.Keys.ToList();

            // 봇 플레이어 데이터에 있는 데이터 
            List<SaveDataBotPlayer> data = latestPlayerData.Values.ToList();
            // Counts bots queued from the snapshot so that filler generation starts at that index.
            int total = 0;
            // 추가할 수있을때까지 추가를 시도
            for ( int a = 0; a < data.Count; a++)
            {
                int slot = FindEmptyEntitySlot();
                if (slot < 0)
                {
                    _logger.AddLogDebug("BOT ADD FAIL(SERVER FULL)");
                    return;
                }

                // SaveDataBotPlayer is a class, so the level changes below also alter the entries
                // held in latestPlayerData.
                SaveDataBotPlayer curData = data[a];
                total++;

                // The first ten snapshot entries get raised stats: a kill count from
                // GetRandomInt(60), then a level drawn from kill count / 2 up to 40, plus 1; a
                // kill count of 30 draws the level from GetRandomInt(15, 40) + 1.
                if ( a <  10)
                {
                    // LEVEL UP!!!
                    curData.startKillCount = GeneralFunctions.GetRandomInt(60);
                    curData.startLevel = GeneralFunctions.GetRandomInt(curData.startKillCount / 2 , 40) + 1;
                }

                AddLoadBotPlayer(
                (uint)slot,
                    curData.tankid,
                    curData.skinid,
                    curData.nickname,
                    curData.flagidx,
                    null, 
                    true,
                    false, 
                    curData.aiIdx,
                    curData.startLevel,
                    curData.startKillCount,
                    -1);
                // Moves the name from the unused pool to the used pool so UseBot will not hand it
                // out again.
                unusedPlayerData.Remove(curData.nickname);
                usedPlayerData.Add(curData.nickname);
            }

            // Logged at error level so the count shows in error output.
            _logger.AddLogError("totalbot " + total);
            // Filler bots take names from the shuffled dummy list starting at index total, so that
            // list needs at least 80 names.
            if(total < 80)
            {
                string[] newNameList = _server.DummyNames.ToArray();
                Shuffle(newNameList);
                TankData curTankData = _server.GameDataContainer.tankData[0];
                for (int i = total; i < 80; i++)
                {
                    SaveDataBotPlayer curData = new SaveDataBotPlayer();
                    curData.nickname = newNameList[i];
                    curData.flagidx = GeneralFunctions.GetRandomInt(142);
                    curData.tankid = 0;
                    curData.skinid = GeneralFunctions.GetRandomInt(12);
                    // Only filler indexes 71 to 79 get raised stats; the rest get a level from
                    // GetRandomInt(10) + 1 and a kill count from GetRandomInt(2).
                    if (i > 70)
                    {
                        // LEVEL UP!!!
                        curData.startKillCount = GeneralFunctions.GetRandomInt(60);
                        curData.startLevel = GeneralFunctions.GetRandomInt(curData.startKillCount / 2, 35) + 1;
                    }
                    else
                    {
                        curData.startLevel = GeneralFunctions.GetRandomInt(10) + 1;
                        curData.startKillCount = GeneralFunctions.GetRandomInt(2);
                    }
                    curData.aiIdx = GeneralFunctions.GetRandomInt(_server.GameDataContainer.aiData.Length);

                    int slot = FindEmptyEntitySlot();
                    if (slot < 0)
                    {
                        _logger.AddLogDebug("BOT ADD FAIL(SERVER FULL)");
                        return;
                    }

                    AddLoadBotPlayer(
                    (uint)slot,
                        curData.tankid,
                        curData.skinid,
                        curData.nickname,
                        curData.flagidx,
                        null,
                        true,
                        false,
                        curData.aiIdx,
                        curData.startLevel,
                        curData.startKillCount,
                        -1);

                    // Filler names go only to the used pool; they are never entered into
                    // latestPlayerData.
                    usedPlayerData.Add(curData.nickname);
                }
            }
        }

        /// <summary>
        /// Prefers a random saved name and removes it from the unused pool; once that pool is empty
        /// a dummy name is drawn, which can repeat a name already in play.
        /// </summary>
        public string UseBot()
        {
            string name = string.Empty;
            if (unusedPlayerData.Count > 0)
            {
                int idx = GeneralFunctions.GetRandomInt(unusedPlayerData.Count);
                name = unusedPlayerData[idx];
                unusedPlayerData.RemoveAt(idx);
            }
            else
            {
                name = _server.DummyNames[GeneralFunctions.GetRandomInt(_server.DummyNames.Count)]; 
            }
            // Every returned name is recorded as used, including repeated dummy names.
            usedPlayerData.Add(name);
            return name;
        }

        /// <summary>
        /// Removes the first matching entry from the used pool and puts the name back for reuse;
        /// the name is added even if it was never marked used.
        /// </summary>
        public void UnuseBot(string bot)
        {
            usedPlayerData.Remove(bot);
            unusedPlayerData.Add(bot);
        }


        /// <summary>
        /// Writes a fresh 40-bot roster to "/bc", replacing any existing file, so LoadBotData has
        /// something to read; needs at least 40 dummy names.
        /// </summary>
        public void MakeRandomBotData()
        {
            string[] newNameList =  _server.DummyNames.ToArray();
            Shuffle(newNameList);

            SaveDataBotPlayerList botplayerList = new SaveDataBotPlayerList();
            botplayerList.botPlayerList = new List<SaveDataBotPlayer>();
            botplayerList.total = 40;
            TankData curTankData = _server.GameDataContainer.tankData[0];
            for (int i =0; i < 40; i++)
            {
                SaveDataBotPlayer curData = new SaveDataBotPlayer();
                curData.nickname = newNameList[i];
                curData.flagidx = GeneralFunctions.GetRandomInt(142);
                curData.tankid = 0;
                curData.skinid = GeneralFunctions.GetRandomInt(12);
                // Ranges grow with the index: bot 5 gets GetRandomInt(50) + GetRandomInt(10) + 1 as
                // its level, capped at 65, so later entries trend stronger.
                curData.startLevel = Math.Min(GeneralFunctions.GetRandomInt(i * 10) + GeneralFunctions.GetRandomInt(i + i), 64) + 1;
                // Kill count is a random value below i*10 multiplied by GetRandomInt(3, 5).
                curData.startKillCount = GeneralFunctions.GetRandomInt(i * 10) * GeneralFunctions.GetRandomInt(3, 5);
                curData.startHP = -1;
                curData.aiIdx = GeneralFunctions.GetRandomInt(_server.GameDataContainer.aiData.Length);
                botplayerList.botPlayerList.Add(curData);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(SaveDataBotPlayerList));
            using (FileStream fs = new FileStream(TankClient3.DATAPATH + "/bc", FileMode.Create))
            {
                serializer.Serialize(fs, botplayerList);
            }
        }

        /// <summary>
        /// Saves every live, non-boss bot's current state to "/bc"; every occupied slot that isn't
        /// reservedObj is assumed to hold a Tank.
        /// </summary>
        public void SaveBotData()
        {
            SaveDataBotPlayerList botplayerList = new SaveDataBotPlayerList();
            botplayerList.botPlayerList = new List<SaveDataBotPlayer>();
            botplayerList.total = 0;
            for (int a = 0; a < MAXENTITY; a++)
            {
                if (EntityArray[a] != null && EntityArray[a] != reservedObj && ((Tank)EntityArray[a]).isBot)
                {
                    Tank curBot = (Tank)EntityArray[a];
                    if (curBot.isDead || curBot.isBoss)
                        continue;

                    SaveDataBotPlayer curData = new SaveDataBotPlayer();
                    // Uses the tank's uid as a slot index into PlayerNameArray, as the rest of the
                    // class does.
                    curData.nickname = PlayerNameArray[curBot.uid];
                    curData.flagidx = curBot.flagidx;
                    curData.tankid = curBot.tankDataIdx;
                    curData.skinid = curBot.skinIdx;
                    curData.startLevel = curBot.curLEVEL;
                    curData.startKillCount = Convert.ToInt32(curBot.killCount);
                    curData.startHP = curBot.hp;
                    curData.aiIdx = -1;
                    // Recovers the AI index by reference equality against the aiData entries; a
                    // bot whose aiData isn't one of them keeps -1 and is left out.
                    for (int b = 0; b < _server.GameDataContainer.aiData.Length; b++)
                    {
                        if (_server.GameDataContainer.aiData[b] == curBot.aiData)
                        {
                            curData.aiIdx = b;
                            break;
                        }
                    }
                    if (curData.aiIdx == -1)
                        continue;
                    botplayerList.botPlayerList.Add(curData);
                    botplayerList.total++;
                }
            }

            // With no qualifying bots nothing is written, so the previous "/bc" file stays in
            // place.
            if(botplayerList.total > 0)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SaveDataBotPlayerList));
                using (FileStream fs = new FileStream(TankClient3.DATAPATH + "/bc", FileMode.Create))
                {
                    serializer.Serialize(fs, botplayerList);
                }
                _logger.AddLogDebug("Server Saved");
            }
        }

        // 최고 플레이어 정보를 파일에 저장
        public void SaveBestPlayer()
        {
            // Overwrites "/bp" with currentBestPlayer.
            XmlSerializer serializer = new XmlSerializer(typeof(BestPlayer));
            using (FileStream fs = new FileStream(TankClient3.DATAPATH + "/bp", FileMode.Create))
            {
                serializer.Serialize(fs, currentBestPlayer);
            }
        }

        // 파일에서 최고 플레이어 정보를 불러옴
        public void LoadBestPlayer()
        {
            // Any failure, whether a missing file or XML that can't be parsed, falls back to a
            // default holder named FINALBOSS with 10 kills and flag 0.
            try
            {
                BestPlayer bestPlayer;
                XmlSerializer serializer = new XmlSerializer(typeof(BestPlayer));
                using (FileStream fs = new FileStream(TankClient3.DATAPATH + "/bp", FileMode.Open))
                {
                    bestPlayer = ( BestPlayer)serializer.Deserialize(fs);
                }
                currentBestPlayer = bestPlayer;
            }
            catch (Exception)
            {
                currentBestPlayer = new BestPlayer { PlayerName = "FINALBOSS" , flagidx = 0, killcount = 10};
            }
            
        }

        /// <summary>
        /// Queues the bots listed in "/bc" until the room holds MAX_BOT; on any exception it logs,
        /// writes a new random roster and calls itself again to load that roster.
        /// </summary>
        public void LoadBotData()
        {
            try
            {
                SaveDataBotPlayerList botplayerList;
                XmlSerializer serializer = new XmlSerializer(typeof(SaveDataBotPlayerList));
                using (FileStream fs = new FileStream(TankClient3.DATAPATH + "/bc", FileMode.Open))
                {
                    botplayerList = (SaveDataBotPlayerList)serializer.Deserialize(fs);
                }
                // Iterates up to the stored total, so total must match the list length.
                for (int i = 0; i < botplayerList.total; i++)
                {
                    SaveDataBotPlayer curData = botplayerList.botPlayerList[i];

                    // Stops once the table is full or the room holds MAX_BOT tanks, so the roster
                    // only takes the places the room still lacks; the remaining entries are not
                    // loaded.
                    int slot = FindEmptyEntitySlot();
                    if (slot < 0 || EntityArray.Count(e => e != null) >= MAX_BOT)
                    {
                        _logger.AddLogDebug("BOT ADD FAIL(SERVER FULL)");
                        return;
                    }

                    AddLoadBotPlayer(
                    (uint)slot,
                        curData.tankid,
                        curData.skinid,
                        curData.nickname,
                        curData.flagidx,
                        null,
                        true,
                        false,
                        curData.aiIdx,
                        curData.startLevel,
                        curData.startKillCount,
                        curData.startHP);
                }
            }
            catch (Exception e)
            {
                _logger.AddLogDebug(e.Message);
                _logger.AddLogDebug("NO BOTFILE");
                MakeRandomBotData();
                LoadBotData();
            }
        }

        // 방 내부 플레이어 카운트  
        internal int GetEntityCount()
        {
            // Counts live entities only; slots holding reservedObj for pending joins are not
            // included.
            var count = 0;

            for (int i = 0; i < MAXENTITY; i++)
            {
                if (EntityArray[i] != null && EntityArray[i] != reservedObj)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Splits live entities into bots and humans in one pass; maxPlayer reports MAX_BOT rather
        /// than MAXENTITY.
        /// </summary>
        internal void GetEntityCountAll(out int player , out int bot , out int maxPlayer )
        {
            player = 0;
            bot = 0;
            maxPlayer = MAX_BOT;
            for (int i = 0; i < MAXENTITY; i++)
            {
                if (EntityArray[i] != null && EntityArray[i] != reservedObj)
                {
                    if ( ((Tank)EntityArray[i]).isBot)
                    {
                        bot++;
                    }
                    else
                    {
                        player++;
                    }
                }
            }
        }

        // 현재 방에 봇 수를 카운트
        internal int GetEntityBotCount()
        {
            // Same scan as GetEntityCount, counting only tanks flagged isBot.
            var count = 0;

            for (int i = 0; i < MAXENTITY; i++)
            {
                if (EntityArray[i] != null && EntityArray[i] != reservedObj && ((Tank)EntityArray[i]).isBot)
                {
                    count++;
                }
            }
            return count;
        }

        // 현재 방에 플레이어 수를 카운트
        internal int GetEntityPlayerCount()
        {
            var count = 0;

            for (int i = 0; i < MAXENTITY; i++)
            {
                if (EntityArray[i] != null && EntityArray[i] != reservedObj && ((Tank)EntityArray[i]).isBot == false)
                {
                    count++;
                }
            }
            return count;
        }

        // 현재 방에 플레이어가 있는지 확인 
        internal bool HasPlayer()
        {
            // Returns at the first human tank found; reserved slots never count.
            for (int i = 0; i < MAXENTITY; i++)
            {
                if (EntityArray[i] != null && EntityArray[i] != reservedObj && ((Tank)EntityArray[i]).isBot == false)
                {
                    return true;
                }
            }
            return false;
        }

        // 메인 업데이트 루프
        public void Update()
        {
            // Fixed-step loop: each pass adds real elapsed time, capped at 0.04 s, to accumulatedTime
            // and runs a 0.05 s tick once enough has built up.
            double updateLastTime = NetTime.Now;
            // Holds the timestamp of the previous pass; the first pass measures from Now.
            double previousTime = NetTime.Now;
            double maxTimeStep = 0.05;
            double maxFrameTime = 0.04;
            double accumulatedTime = 0;
            double time = 0;
            double gameTime = maxTimeStep;
            
            while (true)
            {
                try
                {
                    if (isCancelRoom)
                    {
                        break;
                    }
                    double newTime = NetTime.Now;
					// Because of the cap, a 1-second stall adds only 0.04 s, so the simulation
					// falls behind rather than running catch-up ticks.
					double frameTime = (newTime - previousTime);
					if (frameTime > maxFrameTime)
						frameTime = maxFrameTime;
					previousTime = newTime;
					accumulatedTime += frameTime;

					// With passes about 0.03 s apart, accumulatedTime reaches 0.03 and then 0.06, a
					// tick runs, and 0.01 s carries over.
					if (accumulatedTime >= gameTime)
					{
						time += gameTime;
						accumulatedTime -= gameTime;

						switch (_roomState)
						{
							case RoomState.WaitForPlayer:
								WaitForPlayer(gameTime);
								break;
							case RoomState.Run:
                                double subGameTime = Math.Min(gameTime, maxTimeStep);

                                // Physics steps first, so Run sees post-step positions and
                                // contacts; the step size is always the fixed 0.05 s.
                                world.Step((float)gameTime);
                                Run(gameTime);
								break;
							default:
								Console.WriteLine("????");
								break;
						}

                        // About every three seconds, and only while running with at least one
                        // network connection, rebuilds the ranking.
                        if (updateLastTime + 3.0 < NetTime.Now)
                        {
                            if (_roomState == RoomState.Run && _server.NetServer.ConnectionsCount > 0 )
                            {
                                TopPlayers.Clear();

                                int cnt = 0;
                                for (int i = 0; i < MAXENTITY; i++)
                                {
                                    if (EntityArray[i] != null && EntityArray[i] != reservedObj)
                                    {
                                        // Server-controlled bosses are left out of the ranking;
                                        // bosses flagged isPlayerBoss stay in.
                                        if (((Tank)EntityArray[i]).isBoss && !((Tank)EntityArray[i]).isPlayerBoss ) 
                                        {
                                            continue;
                                        }
                                        
                                        cnt++;
                                        TopPlayers.Add((Tank)EntityArray[i]);
                                    }
                                }

                                topRankData.Clear();
                                
                                // Sorts by kill count, highest first; ties go to the tank with the
                                // earlier lastSpawnTime, so of two tanks with 5 kills the one that
                                // spawned earlier ranks higher.
                                TopPlayers.Sort((Tank t1 , Tank t2) =>
                                {
                                    if(t2.killCount == t1.killCount)
                                    {
                                        return t1.lastSpawnTime.CompareTo(t2.lastSpawnTime);
                                    }
                                    return t2.killCount.CompareTo(t1.killCount);
                                });

                                for (int a = 0; a < cnt; a++)
                                {
                                    topRankData.Add(new TopRankData { uid = TopPlayers[a].uid , nickname = PlayerNameArray[TopPlayers[a].uid] , flagidx = TopPlayers[a].flagidx ,  owner = TopPlayers[a] , position = TopPlayers[a].tankbody.Position , killCount = TopPlayers[a].killCount , muid = TopPlayers[a].muid});

                                }
                            }
                            // The timer resets even when the ranking was skipped, so the next
                            // attempt is three seconds later.
                            updateLastTime = NetTime.Now;
                        }

                        if (NewPlayers.Count > 0)
						{
							// Takes a snapshot and clears the shared list before building tanks.
							List<NewPlayer> pendingPlayers = new List<NewPlayer>(NewPlayers);
                            NewPlayers.Clear();

							foreach (var newPlayer in pendingPlayers)
							{
                                // Spawn point: the GetRandomCircle() vector scaled by 0.8 of the
                                // map radius and by (1 - random float).
                                FVector2 rndPosition = GeneralFunctions.GetRandomCircle() * _server._mapRadius * 0.8f * (1-GeneralFunctions.GetRandomFloat());
                                // With a random float from 0 to 1, the heading spans -180 to 180.
                                float angle = (180.0f - GeneralFunctions.GetRandomFloat() * 360.0f);

                                Tank tank = new Tank(newPlayer.tankid, newPlayer.skinid, world, rndPosition, angle, newPlayer.muid, newPlayer.reserved_uid, newPlayer.isBot, this,newPlayer.aiData , newPlayer.startLevel , newPlayer.startKillCount ,newPlayer.startHP , newPlayer.startUpgradLevel_DMG , newPlayer.startUpgradLevel_HP , newPlayer.startUpgradLevel_RELOAD , newPlayer.isLoadBot ) { ver = newPlayer.ver };
							    tank.peerConnection = newPlayer.incConnection;
							    tank.flagidx = newPlayer.flagidx;
							    // Replaces the reservation; SetEntity leaves the slot unchanged if
							    // it holds anything other than null or reservedObj.
							    SetEntity(newPlayer.reserved_uid, tank);
                                PlayerNameArray[newPlayer.reserved_uid] = newPlayer.nickname;
                                if (newPlayer.isLvlUp)
                                {
                                    _logger.AddLogDebug("Level UP + 10");
                                    tank.isStartLevelUP = true;
                                }

                                // Only human tanks are registered with the item manager.
                                if(!newPlayer.isBot)
                                {
                                    _itemManager.AddPlayer(tank);
                                }

                                _logger.AddLogDebug("New Player Added : " + newPlayer.reserved_uid);
							}
						}
						
                        // Removes tanks that Run flagged with willbedestroy and collects their
                        // uids for one broadcast.
                        currentDeadPlayerCount = 0;
						for (int a = 0; a < MAXENTITY; a++)
						{
							if (EntityArray[a] != null && EntityArray[a] != reservedObj && ((Tank)EntityArray[a]).willbedestroy)
							{
                                if (!RemoveTank(a))
                                    continue;
                                currentDeadPlayerCount++;
                                deadPlayerList.Add((uint)a);
							}
						}

                        // Death message layout: int32 count, then each uid in 9 bits.
                        if (currentDeadPlayerCount > 0 )
                        {
                            NetOutgoingMessage deathMsg = _server.NetServer.CreateMessage();
                            deathMsg.Write((byte)PacketType.SC_GAMEWORLD_PLAYERS_DEAD);
                            deathMsg.Write(currentDeadPlayerCount);
                            for( int a = 0; a < currentDeadPlayerCount;a++)
                            {
                                deathMsg.Write(deadPlayerList[a] , 9);
                            }
                            _server.NetServer.SendToAll(deathMsg, null, NetDeliveryMethod.ReliableOrdered, (int)PacketType.SC_GAMEWORLD_PLAYERS_DEAD);
                            deadPlayerList.Clear();
                        }

                        // The managers run after joins and removals, so they see this tick's final
                        // roster.
                        _itemManager.UpdateItem(this);
                        _bossManager.Update();
                        _botManager.Update();
                    }
                    else
                    {
                        // Yields for 1 ms when no tick is due, so the loop doesn't spin at full
                        // speed.
                        Thread.Sleep(1);
                    }
                    // Commands run on every pass, whether or not a tick ran this pass.
                    ProcessCommand();
                }
                catch (Exception ex)
                {
                    // An exception ends the current pass early, skipping the rest of that tick's
                    // work; the loop then continues after a 1 ms pause.
                    ManagerLogger.getInstance().AddLogError("Exception " + ex.Message);
                    ManagerLogger.getInstance().AddLogError(ex.StackTrace);
                    Thread.Sleep(1);
                }
            }
            _logger.AddLogDebug("Server ShutDown Room");
        }

        /// <summary>
        /// The lock is held while every command runs, so callers of Data and AddDeadCommand block
        /// until the queue is empty; the lock is re-entrant, so a command that enqueues on this
        /// thread is run in the same drain.
        /// </summary>
        private void ProcessCommand()
        {
            lock(commandQueue)
            {
                while (0 < commandQueue.Count)
                {
                    ICommand command = commandQueue.Dequeue();
                    if (command != null)
                    {
                        try
                        {
                            // Each command is isolated: one that throws is logged and the
                            // remaining commands still run.
                            command.Run();

                        }
                        catch (Exception ex)
                        {
                            ManagerLogger.getInstance().AddLogError("Exception " + ex.Message);
                            ManagerLogger.getInstance().AddLogError(ex.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A mine fires on the next Run tick (delay 0) and damages its own owner; pos is used only
        /// to place the damage number.
        /// </summary>
        internal void AddFireMine(Tank tankOwner, float damage, FVector2 pos)
        {
            ProjectileEvent pe = new ProjectileEvent();
            pe.owner = tankOwner;
            pe.createTime = NetTime.Now;
            pe.delay = 0;
            pe.uid = tankOwner.uid;
            pe.radius = 1.0f;
            pe.damage = damage;
            pe.isMine = true;
            pe.pos = pos;
            fireList.Add(pe);
        }

        /// <summary>
        /// Builds one to four blast events in front of the turret; the uid argument is the shooter
        /// id that blasts skip when hitting tanks.
        /// </summary>
        internal void AddFire(uint uid , ProjectileData projectile , TankData curTankData ,  Tank tankOwner)
        {
            // angle
            FVector2 left = new FVector2(0, 1);
            // left and right are perpendicular to the firing direction after rotation; front and
            // back lie along it.
            FVector2 right = new FVector2(0, -1);
            FVector2 front = new FVector2(1, 0);
            FVector2 back = new FVector2(-1 , 0);
            FVector2 direction = FVector2.UnitX;
            FMatrix mat = FMatrix.CreateRotationZ(tankOwner.curTurretAngle);
            // Unit X rotated by the turret angle gives the firing direction.
            direction = FVector2.Transform(direction, mat);
            // Side and depth offsets are extraValue times 0.1; an extraValue of 20 spaces the
            // shells 2 units from the centre point.
            left = FVector2.Transform(left, mat) * projectile.extraValue * 0.1f;
            right = FVector2.Transform(right, mat) * projectile.extraValue * 0.1f;
            front = direction * projectile.extraValue * 0.1f;
            back = direction * -projectile.extraValue * 0.1f;
            // Data distances are scaled by 0.1 with a floor of 1: a distance of 30 gives 3 units
            // and a distance of 5 gives 1.
            float distance = projectile.distance * 0.1f;
            if (distance < 1.0f)
                distance = 1.0f;
            ProjectileEvent pe = new ProjectileEvent();
            pe.owner = tankOwner;
            pe.createTime = NetTime.Now;
            pe.delay = projectile.delay;
            pe.uid = uid;
            pe.radius = projectile.radius * 0.1f;
            // Damage comes from the tank data plus upgrades; the projectile data contributes none.
            pe.damage = tankOwner.curTankData.damage + tankOwner.GetUpgradeDMG();
            // An unmatched type string adds no events, so that shot does nothing.
            if (projectile.type == "single")
            {
                pe.pos = tankOwner.tankbody.Position + direction * distance;
                fireList.Add(pe);
            }
            else if (projectile.type == "double")
            {
                // Copies share every field of pe and differ only in position.
                ProjectileEvent peCopy1 = new ProjectileEvent(pe);
                peCopy1.pos = tankOwner.tankbody.Position + direction * distance + left;
                fireList.Add(peCopy1);
                ProjectileEvent peCopy2 = new ProjectileEvent(pe);
                peCopy2.pos = tankOwner.tankbody.Position + direction * distance + right;
                fireList.Add(peCopy2);
            }
            else if (projectile.type == "triple")
            {
                ProjectileEvent peCopy1 = new ProjectileEvent(pe);
                peCopy1.pos = tankOwner.tankbody.Position + direction * distance + left;
                fireList.Add(peCopy1);
                ProjectileEvent peCopy2 = new ProjectileEvent(pe);
                peCopy2.pos = tankOwner.tankbody.Position + direction * distance + right;
                fireList.Add(peCopy2);
                ProjectileEvent peCopy3 = new ProjectileEvent(pe);
                peCopy3.pos = tankOwner.tankbody.Position + direction * distance;
                fireList.Add(peCopy3);
            }
            else if (projectile.type == "line2")
            {
                ProjectileEvent peCopy1 = new ProjectileEvent(pe);
                peCopy1.pos = tankOwner.tankbody.Position + direction * distance;
                fireList.Add(peCopy1);
                ProjectileEvent peCopy2 = new ProjectileEvent(pe);
                peCopy2.pos = tankOwner.tankbody.Position + direction * distance + front;
                fireList.Add(peCopy2);
            }
            else if (projectile.type == "quad")
            {
                ProjectileEvent peCopy1 = new ProjectileEvent(pe);
                peCopy1.pos = tankOwner.tankbody.Position + direction * distance + front;
                fireList.Add(peCopy1);
                ProjectileEvent peCopy2 = new ProjectileEvent(pe);
                peCopy2.pos = tankOwner.tankbody.Position + direction * distance + back;
                fireList.Add(peCopy2);

                ProjectileEvent peCopy3 = new ProjectileEvent(pe);
                peCopy3.pos = tankOwner.tankbody.Position + direction * distance + left;
                fireList.Add(peCopy3);
                ProjectileEvent peCopy4 = new ProjectileEvent(pe);
                peCopy4.pos = tankOwner.tankbody.Position + direction * distance + right;
                fireList.Add(peCopy4);
            }
        }

        // 방에 속한 모든 Entity를 업데이트 
        private void Run(double gameTime)
		{
			// Updates every live entity, then its bot logic; every occupied, non-reserved slot is
			// cast to Tank.
			for (int i = 0; i < MAXENTITY; i++)
			{
				if (EntityArray[i] != null && EntityArray[i] != reservedObj)
				{
                    EntityArray[i].Update(gameTime, this);
                    Tank curTank = (Tank)EntityArray[i];
                    curTank.BotUpdate(gameTime, this);
                    if (curTank.isDead)
                    {
                        // Only flags the tank; Update removes it after Run returns.
                        SetDestroy(i);
                    }
				}
			}
			double currentTime = NetTime.Now;
            // A new explosion helper is built over the world on every tick.
            FireExplosion fireExplosion = new FireExplosion(world);

			damageEventList.Clear();

			int currentFireCount = fireList.Count;
			// Walks backwards so RemoveAt(i) never shifts an entry not yet visited; events not yet
			// due stay for a later tick.
			for (int i = currentFireCount - 1; i >= 0; i--)
			{
				ProjectileEvent curFire = fireList[i];
				if (curFire.createTime + curFire.delay <= currentTime)
				{
                    if (curFire.isMine)
                    {
                        // Only human owners get a damage popup, and it is always shown as
                        // critical.
                        if(!curFire.owner.isBot)
                        {
                            DamageEvent dmgMine = new DamageEvent();
                            dmgMine.isCritical = true;
                            dmgMine.damage = Convert.ToUInt32(curFire.damage);
                            dmgMine.x = curFire.pos.X;
                            dmgMine.y = curFire.pos.Y;
                            dmgMine.targetConnList.Add(curFire.owner.peerConnection);
                            damageEventList.Add(dmgMine);
                        }

                        curFire.owner.HitFromMine(curFire.damage);
                        if (curFire.owner.hp <= 0)
                        {
                            curFire.owner.hp = 0;
                            // A mine death passes no killer, so it grants no experience and no
                            // kill credit.
                            curFire.owner.OnDead("Mine", null);
                        }
                        fireList.RemoveAt(i);
                    }
                    else
                    {
                        uint deathCnt = 0;
                        bool isBosKill = false;

                        // Collected bodies land in fireCollisionBuffer, and count says how many
                        // slots to read.
                        int count = fireExplosion.Activate(fireCollisionBuffer, curFire.owner, curFire.pos, curFire.radius, 8.0f, 10.0f);
                        for (int a = 0; a < count; a++)
                        {
                            if (fireCollisionBuffer[a] == null)
                                continue;
                            // Bodies whose UserData was cleared by RemoveTank are skipped.
                            Tank other = (Tank)fireCollisionBuffer[a].UserData;
                            if (other == null)
                                continue;
                            if (other.isInvincibility)
                                continue;
                            // The other one is not the owner of this weapon
                            if (other.uid == curFire.uid)
                                continue;
                            if(other.isDead)
                                continue;
                            float damage = 0.0f;
                            bool isCritical = false;
                            float damageRatio = 0;
                            FVector2 otherPos = fireCollisionBuffer[a].Position;
                            float distance = FVector2.Distance(curFire.pos, otherPos);
                            // Inside the blast radius a hit gets full damage and may be critical;
                            // beyond it, damage falls off linearly across the target's own radius
                            // and then stops.
                            if (distance <= curFire.radius)
                            {
                                if ( GeneralFunctions.GetRandomFloat() <= CRITICAL_CHANCE)
                                {
                                    isCritical = true;
                                }
                                damageRatio = 1;
                            }
                            else if (curFire.radius + other.curTankData.radius >= distance)
                            {
                                // Blast radius 1.0, target radius 2.0 and distance 2.0 give 1 -
                                // (1.0 / 2.0) = 0.5, so 40 base damage deals 20.
                                damageRatio = 1 - ((distance - curFire.radius) / other.curTankData.radius);
                            }
                            else
                            {
                                continue;
                            }

                            // A critical adds base damage times CRITICAL_DAMAGE on top: 40 base
                            // with 0.5 deals 60.
                            damage = damageRatio * curFire.damage + (isCritical ? (curFire.damage * CRITICAL_DAMAGE) : 0);

                            DamageEvent dmgEvent = new DamageEvent();
                            dmgEvent.isCritical = isCritical;
                            // Convert.ToUInt32 rounds to the nearest integer, so 19.6 displays as
                            // 20.
                            dmgEvent.damage = Convert.ToUInt32(damage);
                            dmgEvent.x = otherPos.X;
                            dmgEvent.y = otherPos.Y;
                            // The popup goes to the shooter if connected and to the target if it
                            // is a connected human; bot-versus-bot hits have no recipient.
                            if (curFire.owner.peerConnection != null)
                                dmgEvent.targetConnList.Add(curFire.owner.peerConnection);
                            if (!other.isBot && other.peerConnection != null)
                                dmgEvent.targetConnList.Add(other.peerConnection);

                            // The popup is queued only when HitFromPlayer reports true; the death
                            // check below runs either way.
                            if (other.HitFromPlayer(curFire.owner, damage))
                            {
                                damageEventList.Add(dmgEvent);
                            }

                            if (other.hp <= 0)
                            {
                                deathCnt++;
                                other.hp = 0;
                                if (other.isBoss)
                                    isBosKill = true;

                                // Read before OnDead; levelNewData is indexed by level - 1, so the
                                // level must be at least 1. A needEXP of 200 with EXP_KILL 0.5
                                // gives 100.
                                int exp = (int)(_server.GameDataContainer.levelNewData[other.curLEVEL - 1].needEXP * EXP_KILL);
                                curFire.owner.GetEXP(exp);
                                
                                other.OnDead(PlayerNameArray[curFire.uid], curFire.owner);

                                // Drop = needEXP × (EXP_DROP − level × EXP_DOWN) / 100: needEXP
                                // 200, EXP_DROP 50, EXP_DOWN 2 at level 5 gives 200 × 0.4 = 80;
                                // the result goes negative once level × EXP_DOWN exceeds EXP_DROP.
                                int dropEXP = (int)(_server.GameDataContainer.levelNewData[other.curLEVEL - 1].needEXP * ((EXP_DROP - (other.curLEVEL * EXP_DOWN)) / 100));
                                _itemManager.ItemMakeOnDead(other.tankbody.Position, dropEXP, other.curLEVEL);
                            }
                        }
                        for(int a = 0; a <40;a++)
                        {
                            fireCollisionBuffer[a] = null;
                        }
                        // Kills from several shots by the same owner in one tick add up into one
                        // entry.
                        if (curFire.owner != null && deathCnt > 0)
                        {
                            if(killCountArray[curFire.owner.uid] == null)
                            {
                                killCountArray[curFire.owner.uid] = new KillCountData();
                                killCountArray[curFire.owner.uid].owner = curFire.owner;
                            }
                            killCountArray[curFire.owner.uid].killcount += deathCnt;
                            killCountArray[curFire.owner.uid].isBoosKill |= isBosKill;
                        }

                        // Clean UP FireList
                        fireList.RemoveAt(i);
                    }
				}
			}


            // Applies each owner's tick total with a single AddKill, then clears every slot for
            // the next tick.
            for(int a = 0; a < MAXENTITY;a++)
            {
                if(killCountArray[a] != null)
                {
                    killCountArray[a].owner.AddKill(killCountArray[a].killcount , killCountArray[a].isBoosKill);
                }
                killCountArray[a] = null;
            }


			foreach (DamageEvent dmgEvent in damageEventList)
			{
				// Popup layout: critical bool, uint damage, then x and y floats, sent only to the
				// event's listed connections.
				if (dmgEvent.targetConnList.Count > 0)
				{
                    NetOutgoingMessage dmgMsg = _server.NetServer.CreateMessage();
					dmgMsg.Write((byte)PacketType.SC_GAMEWORLD_PLAYERDAMAGE);
					dmgMsg.Write(dmgEvent.isCritical);
					dmgMsg.Write(dmgEvent.damage);
					dmgMsg.Write(dmgEvent.x);
					dmgMsg.Write(dmgEvent.y);
					_server.NetServer.SendMessage(dmgMsg, dmgEvent.targetConnList, NetDeliveryMethod.ReliableOrdered, (int)PacketType.SC_GAMEWORLD_PLAYERDAMAGE);
				}
			}

            // Runs the all-players command directly at the end of every tick, with no buffer or
            // connection.
            AllPlayersCommand allPlayerCommand = new AllPlayersCommand();
            allPlayerCommand.Init(_logger, _server, null, null, this);
            allPlayerCommand.Run();
        }
		
		// 현재 방에 플레이어가 로그인 하였는지 미리 체크 
		private void WaitForPlayer(double gameTime)
		{
			// Any human tank moves the room to Run; bots alone keep it waiting.
			if (HasPlayer())
			{
				_roomState = RoomState.Run;
			}
			else
			{
				_roomState = RoomState.WaitForPlayer;
			}
		}

		public void AddEnemy()
		{
		}

		// 방의 업데이트 루프를 중지함
		public void CancelRoom()
		{
			// Takes effect at the top of the next loop pass in Update.
			isCancelRoom = true;
		}
#region utils

		/// <summary>
		/// Static marker shared by all rooms; occupancy checks compare by reference, and it is a
		/// plain Entity, so casting it to Tank fails.
		/// </summary>
		public static Entity reservedObj = new Entity();

		/// <summary>
		/// May return null or reservedObj, not only tanks.
		/// </summary>
		public Entity GetEntity(int uid)
		{
			return EntityArray[uid];
		}

		/// <summary>
		/// The slot must hold a Tank; this only marks it, and removal happens later in Update.
		/// </summary>
		public void SetDestroy(int uid)
		{
            ((Tank)EntityArray[uid]).willbedestroy = true;
		}

        /// <summary>
        /// Reports the death with the cause "Disconnected" and no killer, so no one gets credit.
        /// </summary>
        public void SetDead(int uid)
        {
            ((Tank)EntityArray[uid]).OnDead("Disconnected", null);
        }

		// 비어있는 포인터의 값을 확인 
		public int FindEmptyEntitySlot()
		{
			// Returns the lowest null slot or -1; reserved slots count as taken.
			for (int i = 0; i < MAXENTITY; i++)
			{
				if (EntityArray[i] == null)
				{
					return i;
				}
			}
			return -1;
		}

		public int FindEntityByConnection(NetConnection connection)
		{
			for (int i = 0; i < MAXENTITY; i++)
			{
                // Bots are added with a null connection, so a null argument matches the first bot.
                if (EntityArray[i] != null && EntityArray[i] != reservedObj && ((Tank)EntityArray[i]).peerConnection == connection)
				{
					return i;
				}
			}
			return -1;
		}

		public void SetEntityReserved(uint uid)
		{
			EntityArray[uid] = reservedObj;
		}
        
		/// <summary>
		/// Fills an empty or reserved slot and returns false, leaving the slot untouched, if a live
		/// entity already holds it.
		/// </summary>
		public bool SetEntity(uint uid, Entity entity)
		{
			if (EntityArray[uid] == null || EntityArray[uid] == reservedObj)
			{
				EntityArray[uid] = entity;
				return true;
			}
			return false;
		}
        

        /// <summary>
        /// Counts human tanks, excluding reserved slots; gives the same result as
        /// GetEntityPlayerCount.
        /// </summary>
        public int GetCurrentPlayerCount()
        {
            int cnt = 0;
            for (int i = 0; i < MAXENTITY; i++)
            {
                if (EntityArray[i] != null && EntityArray[i] != reservedObj && ((Tank)EntityArray[i]).isBot == false)
                {
                    cnt++;
                }
            }
            return cnt;
        }
        // 플레이어 객체를 삭제 
        public bool RemoveTank(int uid)
        {
            // The slot must hold a Tank, because reservedObj fails the cast; a tank that died
            // within the last 5 seconds is kept, and false is returned.
            if (EntityArray[uid] != null)
            {
                if (((Tank)EntityArray[uid]).lastDeadTime + 5.0 > NetTime.Now)
                {
                    return false;
                }
                _itemManager.RemovePlayer((Tank)EntityArray[uid]);
                _logger.AddLogDebug("Remove Tank");
                ((Tank)EntityArray[uid]).tankbody.UserData = null;
                world.RemoveBody(((Tank)EntityArray[uid]).tankbody);
                if (((Tank)EntityArray[uid]).tankbody != null)
                {
                    ((Tank)EntityArray[uid]).tankbody = null;
                }
                ((Tank)EntityArray[uid]).tree = null;
                ((Tank)EntityArray[uid]).AITargetTank = null;
                ((Tank)EntityArray[uid]).AILastHitPlayer = null;
                ((Tank)EntityArray[uid]).AITargetItem = null;
                // Frees the slot for FindEmptyEntitySlot and clears the name kept for this uid.
                EntityArray[uid] = null;
                PlayerNameArray[uid] = null;
                return true;
            }
            return false;
        }
#endregion

    }
}
