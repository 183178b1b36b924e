/*
 * Models one arena tank on the server: a Farseer body plus level, upgrade, HP, booster,
 * invincibility and item-effect state, advanced once per tick by Update and serialised by
 * NetWrite. Commands or the AI only set request flags (isFire, isDashBtn) and a steering target
 * (curTargetAngle), and Update consumes them: it turns toward the target, fires, picks up items,
 * spends or refills the booster, regenerates HP and pushes the body. For bots, the constructor
 * builds a behaviour tree that BotUpdate ticks. Its first node throttles itself and picks an
 * AISTATE. A selector then runs the matching subtree, which sets the heading, AICoolTime and
 * AIBoostTime and may fire. Item effect flags raised in Update stay set until NetWrite clears
 * them, so each effect is reported in one state message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Lidgren.Network;
using TGServer.Server.Commands;
using TGServer.Library;
using TGServer.Library.Utils;
using TGDataCommon;
using FluentBehaviourTree;
namespace TGServer.Library
{
    /// <summary>
    /// Takes uid and peerConnection from Entity; the physics body's UserData points back to this
    /// instance, which the bot's area query relies on to recognise tanks.
    /// </summary>
    public class Tank : Entity
    {
        /// <summary>
        /// Source of server game data, item manager, boss manager and the DASH_* tuning values; it
        /// must be assigned before InitData runs.
        /// </summary>
        public TGServer.Server.GameRoom currentRoom;
        /// <summary>
        /// Both are filled by SetTankData; curTankData holds base stats and curProjectileData the
        /// shot type fired by AddFire.
        /// </summary>
        public TankData curTankData;
        public ProjectileData curProjectileData;

        public string muid;
        /// <summary>
        /// Index into GameDataContainer.tankData.
        /// </summary>
        public int tankDataIdx;
        public int skinIdx;
        /// <summary>
        /// One-based level from 1 to MAXLEVEL; levelNewData[curLEVEL - 1] is the row for the
        /// current level and levelNewData[curLEVEL] holds the EXP needed to reach the next one.
        /// </summary>
        public int curLEVEL;
        /// <summary>
        /// Upgrade counters; GetUpgradePoint subtracts their sum from the points earned by
        /// levelling.
        /// </summary>
        public int curUpgradLevel_DMG;
        public int curUpgradLevel_HP;
        public int curUpgradLevel_RELOAD;
        /// <summary>
        /// Sent in 8 bits by NetWrite, so only values up to 255 survive the trip.
        /// </summary>
        public int flagidx;
        public int ver;
        public uint killCount;
        /// <summary>
        /// EXP carried toward the next level; CheckLevelUP subtracts each level's needEXP and keeps
        /// the remainder.
        /// </summary>
        public int curEXP;

        /// <summary>
        /// Angles are in radians. Body and turret both turn toward curTargetAngle, and Update wraps
        /// all three into [-π, π] every tick.
        /// </summary>
        public float curAngle;
        public float curTurretAngle;
        public float curTargetAngle;
        /// <summary>
        /// speed is the base forward speed. rotSpeed and turretRotSpeed are per-second factors that
        /// Update multiplies by dt to get the AngleLerp fraction.
        /// </summary>
        public float speed;
        public float rotSpeed;
        public float turretRotSpeed;
        /// <summary>
        /// Dash energy, capped at DASH_TOTAL - (curLEVEL - 1) * DASH_TOTAL_DOWN, so higher levels
        /// carry less.
        /// </summary>
        public float booster;
        public float radius;

        /// <summary>
        /// Seconds that must pass after lastFireTime before the next shot.
        /// </summary>
        public double reloadTime;


        /// <summary>
        /// Hit methods clamp it at 0 and AddHP caps it at GetMaxHP.
        /// </summary>
        public float hp;

        /// <summary>
        /// Timestamps in NetTime seconds; lastHitTime feeds the bot's 0.1 s "just hit" check.
        /// </summary>
        private double lastFireTime;
        private double lastHpRegenTime;
        private double lastDashTime;
        private double lastHitTime; // AI 전용

        private World world;
        /// <summary>
        /// Uids of attackers that have already damaged this tank since the last HitSetReset. Update
        /// clears it first thing, so each attacker lands at most one hit per tick.
        /// </summary>
        public HashSet<uint> HitSet = new HashSet<uint>();
        public Body tankbody;

        /// <summary>
        /// isDashBtn is a latched request that Update consumes, isDash marks an active dash, and
        /// isFire is a one-tick fire request.
        /// </summary>
        internal bool isDashBtn;
        internal bool isDash;
        internal bool isFire;
        internal bool isDead;

        public double lastDeadTime;

        public double lastBotCommandTime;
        public DateTime lastSpawnTime;

        /// <summary>
        /// isBoss is recomputed from the tank data type in SetTankData; isPlayerBoss only changes
        /// the body shape and projectile choice.
        /// </summary>
        public bool isBot;
        public bool isBoss;
        public bool isPlayerBoss;
        public bool isStartLevelUP;
        /// <summary>
        /// Bots drop any target tank carrying this flag.
        /// </summary>
        public bool willbedestroy;

        /// <summary>
        /// Bot memory. AILastHitPlayer is recorded by HitFromPlayer, and AITargetTank /
        /// AITargetItem are chosen by the decision node.
        /// </summary>
        public Tank AITargetTank;
        public Item AITargetItem;
        public Tank AILastHitPlayer;
        /// <summary>
        /// Absolute NetTime before which the decision node returns Failure, so no subtree runs.
        /// </summary>
        public double AICoolTime;
        /// <summary>
        /// Remaining seconds of forced dashing; while it is positive the decision node presses
        /// isDashBtn on each accepted run.
        /// </summary>
        public double AIBoostTime;
        public double lastAIRunTime;
        /// <summary>
        /// A new boost may start only while this is below zero; it counts down inside the decision
        /// node.
        /// </summary>
        public float AIBoostCoolTime { get; private set; }
        /// <summary>
        /// Six flags, of which NetWrite sends and clears 0 (EXP pickup), 2 (full repair), 3 (tank
        /// change) and 5 (mine dropped).
        /// </summary>
        private bool[] itemEffect;

        /// <summary>
        /// Seconds spent in the outer 10% ring of the map, reset whenever the tank leaves it.
        /// </summary>
        private double mineRangeTime;

        public AIData aiData;
        private AISTATE aiState;
        public IBehaviourTreeNode tree;

        /// <summary>
        /// Counts down in Update; while positive, canFire refuses to fire and the boundary ring
        /// drops no mines.
        /// </summary>
        public double invincibilityTime; // 무적 시간

        public bool isInvincibility;

        public bool firstUpgradeInfo; // 처음 정보 보낸 상태인가

        /// <summary>
        /// Decremented by dt each Update and floored at 0.
        /// </summary>
        internal double hitTime;

        /// <summary>
        /// Because levels are one-based, levelNewData must hold at least MAXLEVEL rows.
        /// </summary>
        private readonly int MAXLEVEL = 65;
        /// <summary>
        /// Builds the tank and its body and, for bots, the behaviour tree; room and world are
        /// stored before InitData because InitData and SetTankData read currentRoom.
        /// </summary>
        public Tank(int tankID, int skinID, World w, FVector2 newposition, float startAngle, string usermuid, uint uid, bool isbot, TGServer.Server.GameRoom room, AIData aiLevelData = null, int startLevel = 1, int startkillCount = 0, float startHP = -1f, int startUpgradLevel_DMG = 0, int startUpgradLevel_HP = 0, int startUpgradLevel_RELOAD = 0, bool isLoadBot = false)
        {
            this.muid = usermuid;
            this.firstUpgradeInfo = false;

            // Bots loaded with isLoadBot start without spawn protection; every other tank gets 5
            // seconds.
            if (isLoadBot)
                this.invincibilityTime = 0;
            else
                this.invincibilityTime = 5; // 무적 5초 
            
            this.uid = uid;
            this.isBot = isbot;
            this.tankDataIdx = tankID;
            this.skinIdx = skinID;
            this.aiData = aiLevelData;
            this.itemEffect = new bool[6];

            this.currentRoom = room;
            this.world = w;

            // Runs before the body is created because SetTankData sets radius and isBoss, which
            // pick the body shape below.
            InitData(startLevel, startkillCount, startUpgradLevel_DMG, startUpgradLevel_HP, startUpgradLevel_RELOAD);


            // Only a positive startHP overrides the hp set by InitData; the default -1 keeps it,
            // and the override is not capped at GetMaxHP.
            if (startHP > 0f)
            {
                this.hp = startHP;
            }

            // A boss gets a 3 × 4.6 rectangle and every other tank a circle of the data radius.
            // Unlike SetBodyChange, this check ignores isPlayerBoss.
            if (!isBoss)
                this.tankbody = BodyFactory.CreateCircle(this.world, this.radius, 1f, newposition, BodyType.Dynamic, this);
            else
                this.tankbody = BodyFactory.CreateRectangle(this.world, 3, 4.6f, 1, newposition, 0, BodyType.Dynamic, this);

            // These settings match SetBodyChange and must be kept in step with it. Tanks sit in
            // Cat1 and collide only with Cat1, which is also the category the bot query filters
            // on.
            this.tankbody.Mass = 1f;
            this.tankbody.LinearDamping = 2f;
            this.tankbody.Restitution = 0.1f;
            this.tankbody.Friction = 0.0f;
            this.tankbody.CollisionCategories = FarseerPhysics.Dynamics.Category.Cat1;
            this.tankbody.CollidesWith = FarseerPhysics.Dynamics.Category.Cat1;

            this.curAngle = this.curTurretAngle = this.curTargetAngle = startAngle;
            this.tankbody.LinearVelocity = FVector2.Zero;


            // The decision lambda captures this buffer and reuses it on every query; it holds at
            // most 40 fixtures.
            Fixture[] fixtureBuffer = new Fixture[40];
			// Player tanks stop here, leaving tree null, so BotUpdate does nothing for them.
			if (!isBot)
			{
				return;
			}
            // The root sequence runs the decision node and then the selector. When the decision
            // node returns Failure the selector is skipped, and when it returns Success the
            // selector runs the branch whose condition matches aiState.
            tree = new BehaviourTreeBuilder()
                .Sequence("seq")
                    .Do("상태검사", t =>
                    {
                        // Throttle: a run is accepted only after 1 / AI_check seconds, so AI_check
                        // 5 means at most one run every 0.2 s. Each accepted run takes one tick's
                        // deltaTime off AIBoostCoolTime, not the time since the last run.
                        if (1.0f / aiData.AI_check <= NetTime.Now - lastAIRunTime)
                        {
                            lastAIRunTime = NetTime.Now;
                            if (AIBoostCoolTime >= 0f)
                            {
                                AIBoostCoolTime -= t.deltaTime;
                            }
                        }
                        else
                        {
                            return BehaviourTreeStatus.Failure;
                        }

                        // 2. 부스터 상태 업데이트
                        if (AIBoostTime > 0)
                        {
                            isDashBtn = true;
                            AIBoostTime -= t.deltaTime;
                            if (AIBoostTime <= 0)
                            {
                                AIBoostTime = 0;
                                AIBoostCoolTime = GeneralFunctions.GetRandomFloat() * 6f + GeneralFunctions.GetRandomFloat() * 3f + 1f;
                            }
                        }

                        // Subtrees push AICoolTime 0.1 to 1 s ahead, which pauses decisions but
                        // not the boost handling above.
                        if (AICoolTime > NetTime.Now)
                        {
                            return BehaviourTreeStatus.Failure;
                        }

                        // 4. AI 스탯 검사
                        if (AICoolTime <= NetTime.Now && lastHitTime + 0.1 >= NetTime.Now && aiData.d_check / 100.0f >= GeneralFunctions.GetRandomFloat())
                        {
                            this.aiState = AISTATE.HIT;
                            return BehaviourTreeStatus.Success;
                        }

                        // Any non-NORMAL state persists, so the same subtree reruns until it sets
                        // NORMAL again.
                        if (aiState != AISTATE.NORMAL)
                        {
                            return BehaviourTreeStatus.Success;
                        }

                        // 6. 경계검사
                        float myDist = tankbody.Position.Length();
                        // The boundary check comes before enemy search, so a bot in the outer ring
                        // always tries to head inward first.
                        if (myDist > this.currentRoom._server._mapRadius * 0.9f)
                        {
                            this.aiState = AISTATE.MINE_FIND;
                            return BehaviourTreeStatus.Success;

                        }

                        // 7. 적 검사
                        AABB _findRange = new AABB(tankbody.Position, 16f, 16f);
                        int count = 0;
                        this.world.QueryAABB(fixtureBuffer, 40, ref _findRange, out count);
                        for (int i = 0; i < count; i++)
                        {
                            if (fixtureBuffer[i] != null && fixtureBuffer[i].CollisionCategories == Category.Cat1)
                            {
                                Tank enemy = fixtureBuffer[i].Body.UserData as Tank;
                                if (enemy != null && !enemy.isDead && enemy.uid != this.uid && enemy.willbedestroy == false)
                                {
                                    AITargetTank = enemy;
                                    break;
                                }
                            }
                        }

                        if (AITargetTank != null)
                        {
                            this.aiState = AISTATE.ENEMY_FIND;
                            return BehaviourTreeStatus.Success;
                        }

                        // 마. 아이템 검사
                        AITargetItem = this.currentRoom._itemManager.FindNearItem(tankbody.Position, 8f, 4f);
                        if (AITargetItem != null)
                        {
                            if (AITargetItem.willBeDestroy == false)
                            {
                                this.aiState = AISTATE.ITEM_FIND;
                                return BehaviourTreeStatus.Success;
                            }
                            AITargetItem = null;
                        }

                        // 바. 무시각도 검사
                        if (aiData.t_ignore / 100f >= GeneralFunctions.GetRandomFloat())
                        {
                            this.curTargetAngle = MathHelper.TwoPi * GeneralFunctions.GetRandomFloat();
                            AICoolTime = NetTime.Now + 0.5;
                            return BehaviourTreeStatus.Failure;
                        }
                        return BehaviourTreeStatus.Failure;
                    })
                    .Selector("sel")
		                // MINE_FIND
		                .Sequence("seq")
		                    .Condition("상태검사", t => aiState == AISTATE.MINE_FIND)
				            .Splice(CreateSubTree_AIMine())
		                .End()
		                // FIND TANK
		                .Sequence("seq")
       	                    .Condition("상태검사", t => aiState == AISTATE.ENEMY_FIND)
				            .Splice(CreateSubTree_AIEnemyFind())
		                .End()
		                // FIND ITEM
		                .Sequence("seq")
       		                .Condition("상태검사", t => aiState == AISTATE.ITEM_FIND)
				            .Splice(CreateSubTree_AIItemFind())
		                .End()
		                // ATTACKED
		                .Sequence("seq")
       	                    .Condition("상태검사", t => aiState == AISTATE.HIT)
				            .Splice(CreateSubTree_AIEnemyAttacked())
		                .End()
			            .Sequence("seq")
		                    .Condition("상태검사", t => aiState == AISTATE.ATTACK)
				            .Splice(CreateSubTree_AIEnemyAttack(aiData.d_attack))
		                .End()
			            .Sequence("seq")
		                    .Condition("상태검사", t => aiState == AISTATE.ATTACK_HIT)
				            .Splice(CreateSubTree_AIEnemyAttack(aiData.c_attack))
		                .End()
		            .End()
                .End()
            .Build();
        }



		/// <summary>
		/// Replaces the body at the same position with the shape matching the current boss flags.
		/// Call it after isBoss, isPlayerBoss or radius change, because those do not reshape an
		/// existing body. The new body starts at rotation 0 with no velocity.
		/// </summary>
		internal void SetBodyChange()
        {
            var pos = tankbody.Position;
            // UserData is cleared first so the discarded body no longer refers to this tank.
            tankbody.UserData = null;
            world.RemoveBody(tankbody);

			if (isBoss || isPlayerBoss)
				tankbody = BodyFactory.CreateRectangle(this.world, 3, 4.6f, 1, pos, 0, BodyType.Dynamic, this);
			else
				tankbody = BodyFactory.CreateCircle(this.world, this.radius, 1, pos, BodyType.Dynamic, this); // 탱크

			// Same physics settings as the constructor.
			tankbody.Mass = 1.0f;
            tankbody.LinearDamping = 2.0f;
            tankbody.Restitution = 0.1f;
            tankbody.Friction = 0.0f;
            tankbody.CollisionCategories = Category.Cat1;
            tankbody.CollidesWith = Category.Cat1;
        }

        /// <summary>
        /// Boundary escape: with m_ignore percent chance the bot stays put. Returning Running ends
        /// the sequence for this tick, and the NORMAL state makes the next decision start fresh.
        /// </summary>
        private IBehaviourTreeNode CreateSubTree_AIMine()
        {
            return new BehaviourTreeBuilder()
                .Sequence("지뢰탐색")
                    .Do("지뢰무시확률", t =>
                    {
                        if ((aiData.m_ignore / 100.0f) >= GeneralFunctions.GetRandomFloat())
                        {
                            AICoolTime = NetTime.Now + 0.5f;
                            aiState = AISTATE.NORMAL;
                            return BehaviourTreeStatus.Running;
                        }
                        return BehaviourTreeStatus.Success;
                    })
                    .Do("지뢰회피", t =>
                    {
                        var myposition = tankbody.Position;
                        // For a vector v, atan2(v.X, -v.Y) - 1.5π gives the heading opposite to v.
                        // Here v is the position, so the bot turns toward the map centre: at (10,
                        // 0) the result is π/2 - 1.5π = -π, a heading of (-1, 0).
                        float target_angle = (float)Math.Atan2(myposition.X, -myposition.Y) - (MathHelper.Pi * 1.5f);
                        curTargetAngle = target_angle;
                        AICoolTime = NetTime.Now + 0.5f;
                        aiState = AISTATE.NORMAL;
                        return BehaviourTreeStatus.Success;
                    })
                .End()
            .Build();
        }

        /// <summary>
        /// Enemy handling: the first node may drop the target or flee, the second confirms the
        /// target is alive and within 8 units, and the attack subtree then steers at it and fires
        /// with c_attack percent chance.
        /// </summary>
        private IBehaviourTreeNode CreateSubTree_AIEnemyFind()
        {
            return new BehaviourTreeBuilder()
                .Sequence("적탐색")
                    .Do("적무시", t =>
                    {
                        if (AITargetTank == null)
                        {
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;

                            return BehaviourTreeStatus.Running;
                        }
                        else if (AITargetTank.willbedestroy == true)
                        {
                            AITargetTank = null;
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;

                            return BehaviourTreeStatus.Running;
                        }
                        else if (aiData.f_ignore / 100.0f >= GeneralFunctions.GetRandomFloat()) // 무시 확률 체크
                        {
                            AICoolTime = NetTime.Now + 1f;
                            AITargetTank = null;
                            aiState = AISTATE.NORMAL;

                            return BehaviourTreeStatus.Running;
                        }
                        else if (aiData.f_run / 100.0f >= GeneralFunctions.GetRandomFloat()) // 도망치기 확률 체크
                        {
                            FVector2 vec = AITargetTank.tankbody.Position - tankbody.Position;
                            float target_angle = (float)Math.Atan2(vec.X, -vec.Y) - (MathHelper.Pi * 1.5f);

                            this.curTargetAngle = target_angle;
                            AICoolTime = NetTime.Now + 1f;
                            AITargetTank = null;
                            aiState = AISTATE.NORMAL;
                            if (AIBoostCoolTime < 0f && (aiData.f_booster / 100.0f >= GeneralFunctions.GetRandomFloat()))
                            {
                                this.AIBoostTime = GeneralFunctions.GetRandomFloat() * 2.5f + 0.5f;
                            }
                            return BehaviourTreeStatus.Running;
                        }
                        return BehaviourTreeStatus.Success;
                    })
                    .Do("타겟검사", t =>
                    {
                        FVector2 myposition = tankbody.Position;
                        if (AITargetTank != null)
                        {
                            if (AITargetTank.willbedestroy == true)
                            {
                                AITargetTank = null;
                                aiState = AISTATE.NORMAL;
                                AICoolTime = NetTime.Now + 1f;

                                return BehaviourTreeStatus.Running;
                            }
                            else if (AITargetTank.isDead == false && AITargetTank.uid != this.uid && FVector2.Distance(AITargetTank.tankbody.Position, myposition) < 8f)
                            {
                                return BehaviourTreeStatus.Success;
                            }
                            else
                            {
                                AICoolTime = NetTime.Now + 1f;
                                AITargetTank = null;
                                aiState = AISTATE.NORMAL;
                                return BehaviourTreeStatus.Running;
                            }
                        }
                        this.aiState = AISTATE.ATTACK;
                        return BehaviourTreeStatus.Success;
                    })
                    .Splice(CreateSubTree_AIEnemyAttack(aiData.c_attack))
                .End()
            .Build();
        }

        /// <summary>
        /// Reaction to being hit: with d_run percent chance the bot flees from the last attacker.
        /// Otherwise the attacker becomes AITargetTank and the state becomes ATTACK_HIT. On later
        /// decisions the selector's ATTACK_HIT branch runs the attack subtree built with c_attack.
        /// </summary>
        private IBehaviourTreeNode CreateSubTree_AIEnemyAttacked()
        {
            return new BehaviourTreeBuilder()
                .Sequence("적공격")
                    .Do("적무시", t =>
                    {
                        if (AILastHitPlayer == null)
                        {
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;

                            return BehaviourTreeStatus.Running;
                        }
                        else if (AILastHitPlayer.willbedestroy == true)
                        {
                            AILastHitPlayer = null;
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;

                            return BehaviourTreeStatus.Running;
                        }
                        else if (aiData.d_run / 100.0f >= GeneralFunctions.GetRandomFloat()) // 도망치기 확률 체크
                        {
                            FVector2 vec = AILastHitPlayer.tankbody.Position - tankbody.Position;
                            float target_angle = (float)Math.Atan2(vec.X, -vec.Y) - (MathHelper.Pi * 1.5f);

                            this.curTargetAngle = target_angle;
                            AILastHitPlayer = null;
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;
                            if (AIBoostCoolTime < 0f && (aiData.d_booster / 100.0f >= GeneralFunctions.GetRandomFloat()))
                            {
                                this.AIBoostTime = GeneralFunctions.GetRandomFloat() * 2.5f + 0.5f;
                            }
                            return BehaviourTreeStatus.Running;
                        }

                        AITargetTank = AILastHitPlayer;
                        aiState = AISTATE.ATTACK_HIT;
                        return BehaviourTreeStatus.Success;
                    })
                    .Splice(CreateSubTree_AIEnemyAttack(aiData.d_attack))
                .End()
            .Build();
        }

        /// <summary>
        /// Chase and fire. _attack is a float copied when the tree is built, so the fire chance is
        /// fixed at construction. The final Running keeps aiState unchanged, so each accepted run
        /// chases and rolls to fire again until a drop condition sets NORMAL.
        /// </summary>
        private IBehaviourTreeNode CreateSubTree_AIEnemyAttack(float _attack)
        {
            return new BehaviourTreeBuilder()
                .Sequence("적추격")
                    .Do("적추격", t =>
                    {
                        if (AITargetTank == null)
                        {
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;

                            return BehaviourTreeStatus.Running;
                        }
                        else if (AITargetTank.willbedestroy == true)
                        {
                            AITargetTank = null;
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;

                            return BehaviourTreeStatus.Running;
                        }
                        else if (aiData.c_ignore / 100.0f >= GeneralFunctions.GetRandomFloat()) // 무시 확률 체크
                        {
                            // When fleeing from an attacker, vec points at the target and the
                            // formula aims away from it; in ATTACK state the heading is left
                            // unchanged.
                            if (aiState == AISTATE.ATTACK_HIT)
                            {
                                FVector2 vec = AITargetTank.tankbody.Position - tankbody.Position;
                                float target_angle = (float)Math.Atan2(vec.X, -vec.Y) - (MathHelper.Pi * 1.5f);
                                this.curTargetAngle = target_angle;
                            }
                            AITargetTank = null;
                            aiState = AISTATE.NORMAL;
                            AICoolTime = NetTime.Now + 1f;
                            if (AIBoostCoolTime < 0f && (aiData.f_booster / 100.0f >= GeneralFunctions.GetRandomFloat()))
                            {
                                this.AIBoostTime = GeneralFunctions.GetRandomFloat() * 2.5f + 0.5f;
                            }

                            return BehaviourTreeStatus.Running;
                        }

                        // vec2 points from the target to the bot, so the formula yields the
                        // heading toward the target.
                        FVector2 vec2 = tankbody.Position - AITargetTank.tankbody.Position;
                        float target_angle2 = (float)Math.Atan2(vec2.X, -vec2.Y) - (MathHelper.Pi * 1.5f);
                        this.curTargetAngle = target_angle2;
                        if (AIBoostCoolTime < 0f && (aiData.c_booster / 100.0f >= GeneralFunctions.GetRandomFloat()))
                        {
                            this.AIBoostTime = GeneralFunctions.GetRandomFloat() * 2.5f + 0.5f;
                        }
                        return BehaviourTreeStatus.Success;

                    })
                    .Do("적공격", t =>
                    {
                        // AIFire still goes through canFire, so a successful roll during reload or
                        // invincibility fires nothing.
                        if ((_attack / 100.0f) >= GeneralFunctions.GetRandomFloat())
                        {
                            AIFire(this.currentRoom);
                        }
                        return BehaviourTreeStatus.Running;
                    })
                .End()
            .Build();
        }

        /// <summary>
        /// Item pursuit: the item may be ignored with e_ignore percent chance, is kept only while
        /// it exists and is within 8 units, and sets a 0.1 s cooldown so the heading is refreshed
        /// often.
        /// </summary>
        private IBehaviourTreeNode CreateSubTree_AIItemFind()
        {
            return new BehaviourTreeBuilder()
                .Sequence("아이템탐색")
                    .Do("아이템무시", t =>
                    {
                        if ((aiData.e_ignore / 100.0f) >= GeneralFunctions.GetRandomFloat())
                        {
                            AICoolTime = NetTime.Now + 1f;
                            aiState = AISTATE.NORMAL;
                            return BehaviourTreeStatus.Running;
                        }
                        return BehaviourTreeStatus.Success;
                    })
                    .Do("아이템탐색", t =>

                    {
                        FVector2 myposition = tankbody.Position;
                        if (AITargetItem != null)
                        {
                            if (AITargetItem.willBeDestroy == false && FVector2.Distance(AITargetItem.position, myposition) < 8f)
                            {
                                return BehaviourTreeStatus.Success;
                            }
                            else
                            {
                                AICoolTime = NetTime.Now + 1f;
                                AITargetItem = null;
                                aiState = AISTATE.NORMAL;
                                return BehaviourTreeStatus.Running;
                            }
                        }
                        aiState = AISTATE.NORMAL;
                        return BehaviourTreeStatus.Running;
                    })
                    .Do("아이템추적", t =>
            {
                // vec points from the item to the bot, so the formula turns the bot toward the
                // item.
                FVector2 vec = tankbody.Position - AITargetItem.position;
                float target_angle = (float)Math.Atan2(vec.X, -vec.Y) - (MathHelper.Pi * 1.5f);
                AICoolTime = NetTime.Now + 0.1;
                this.curTargetAngle = target_angle;
                return BehaviourTreeStatus.Success;
            })
                .End()
            .Build();
        }

        /// <summary>
        /// Loads stats for a tank row and works out the projectile. Bosses and player bosses take
        /// the tank's own projectile; other tanks take the current level's projectile or, failing
        /// that, the nearest lower level row that names one. The body is not reshaped here.
        /// </summary>
        public void SetTankData(int tankIdx)
        {
            this.tankDataIdx = tankIdx;
            this.curTankData = this.currentRoom._server.GameDataContainer.tankData[tankDataIdx];
            if (this.curTankData.t_type == "boss")
            {
                this.isBoss = true;
            }
            else
            {
                this.isBoss = false;
            }

            if (this.isBoss || this.isPlayerBoss)
            {
                this.curProjectileData = this.currentRoom._server.GameDataContainer.GetProjectileByTank(this.tankDataIdx);
            }
            else
            {
                var data = this.currentRoom._server.GameDataContainer.GetProjectileByLevel(curLEVEL);
                if (data != null)
                {
                    this.curProjectileData = data;
                }
                else
                {
                    // The search starts at index curLEVEL - 1, which is the current level's own
                    // row, and walks down to row 0. If no row names a projectile,
                    // curProjectileData keeps its previous value.
                    for (int i = curLEVEL - 1; i >= 0; i--)
                    {
                        string projectileid = this.currentRoom._server.GameDataContainer.levelNewData[i].projectileID;
                        if (!String.IsNullOrEmpty(projectileid))
                        {
                            this.curProjectileData = this.currentRoom._server.GameDataContainer.GetProjectileByID(projectileid);
                            break;
                        }
                    }
                }
            }

            this.radius = this.curTankData.radius;
            speed = this.curTankData.moveSpeed;
            turretRotSpeed = MathHelper.ToRadians(this.curTankData.turretSpeed);
            // Hull turning speed is the turret speed in radians scaled by turrningSpeed.
            rotSpeed = turretRotSpeed * this.curTankData.turrningSpeed;
            reloadTime = this.curTankData.reloadSpeed;

            // hp is capped to the base tank hp, not GetMaxHP; switching to a tank with base 100
            // while holding 150 leaves 100.
            if (hp > (int)this.curTankData.hp)
            {
                hp = (int)this.curTankData.hp;
            }
            // A boss is forced to level 65, fully healed, then announced through OnUpgradeInfo and
            // the boss manager.
            if (isBoss)
            {
                curLEVEL = 65;
                AddHP(GetMaxHP());
                this.currentRoom.OnUpgradeInfo(this);
                this.currentRoom._bossManager.OnBossCreate(this);
            }
        }

        /// <summary>
        /// Resets a tank to its starting state. AI memory is cleared, level and kill count are set,
        /// tank data is reloaded for that level, hp is set to the base tank hp (a boss keeps the full
        /// heal of SetTankData), EXP is zeroed, and
        /// the booster is filled to the level's cap.
        /// </summary>
        private void InitData(int startLevel = 1, int startKillCount = 0, int startUpgradLevel_DMG = 0, int startUpgradLevel_HP = 0, int startUpgradLevel_RELOAD = 0)
        {
            this.aiState = AISTATE.NORMAL;
            AITargetItem = null;
            AITargetTank = null;

            this.killCount = Convert.ToUInt32(startKillCount);

            this.curLEVEL = startLevel;

            this.SetTankData(tankDataIdx); // <== 스폰 datas 
            if (!isBoss) hp = (int)curTankData.hp;
            curUpgradLevel_DMG = startUpgradLevel_DMG;
            curUpgradLevel_HP = startUpgradLevel_HP;
            curUpgradLevel_RELOAD = startUpgradLevel_RELOAD;
            curEXP = 0;

            lastDeadTime = 0;

            // Setting lastFireTime to now means the first shot must wait a full reloadTime.
            lastFireTime = NetTime.Now;
            lastSpawnTime = DateTime.Now;
            isFire = false;
            isDead = false;

            // For example, DASH_TOTAL 100 and DASH_TOTAL_DOWN 1 at level 5 give a full booster of
            // 96.
            booster = currentRoom.DASH_TOTAL - (curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN;
        }

        /// <summary>
        /// Puts a dead tank back in play at a random point in the square from -90 to 90 on each
        /// axis with a random heading. InitData runs with defaults, so the tank restarts at level 1
        /// with no kills or upgrades. The body disabled by OnDead is re-enabled here, and
        /// invincibilityTime is left as it was.
        /// </summary>
        public void ReSpawn()
        {
            FVector2 spawnpos = new FVector2(90 - GeneralFunctions.GetRandomFloat() * 180, 90 - GeneralFunctions.GetRandomFloat() * 180);

            tankbody.SetTransform(spawnpos, 0);

            curAngle = curTurretAngle = curTargetAngle = MathHelper.WrapAngle(GeneralFunctions.GetRandomFloat() * MathHelper.TwoPi);
            this.InitData();
            tankbody.Enabled = true;
            tankbody.LinearVelocity = FVector2.Zero;
        }


        /// <summary>
        /// No firing while invincible; otherwise strictly more than reloadTime must have passed.
        /// Update's own isFire path uses &lt;= and does not test invincibility.
        /// </summary>
        internal bool canFire()
        {
            if (invincibilityTime > 0)
            {
                return false;
            }
            else
            {
                return lastFireTime + reloadTime < NetTime.Now;
            }
        }

        /// <summary>
        /// gameTime is passed to the tree as the tick's deltaTime and becomes t.deltaTime in the
        /// nodes.
        /// </summary>
        public void BotUpdate(double gameTime, TGServer.Server.GameRoom room)
        {
            if (!isBot || isDead)
                return;
            if (tree == null)
                return;
            tree.Tick(new TimeData((float)gameTime));
            return;
        }

        void AIFire(TGServer.Server.GameRoom room)
        {
            if (canFire())
            {
                FireCommand.ProcFire(this.uid, room._server, room, true, null);
            }
        }

        /// <summary>
        /// One simulation step with dt = gameTime seconds. The order matters: the boundary check
        /// can kill the tank before anything else runs, angles are updated before the heading
        /// vector is built, and the fire, item, booster and regeneration steps all run before force
        /// is applied.
        /// </summary>
        public override void Update(double gameTime, TGServer.Server.GameRoom room)
        {
            if (isDead)
                return;

            HitSetReset();

            double dt = gameTime;

            var length = tankbody.Position.Length();
            // Leaving the map radius kills the tank immediately.
            if (length > room._server._mapRadius)
            {
                OnDead("OUT OF RANGE");
                return;
            }
            else if (length > room._server._mapRadius * 0.9f && invincibilityTime <= 0)
            {
                // In the outer ring, each full second of accumulated time has a 50% chance of
                // dropping a fire mine worth 34% of max HP, so a tank with 300 max HP drops one
                // worth 102.
                mineRangeTime += dt;
                if (mineRangeTime > 1.0f)
                {
                    if (GeneralFunctions.GetRandomFloat() < 0.5f)
                    {
                        room.AddFireMine(this, GetMaxHP() * 0.34f, tankbody.Position);
                        this.itemEffect[5] = true;
                    }
                    mineRangeTime = 0;
                }
            }
            else
            {
                this.mineRangeTime = 0;
            }

            // isInvincibility is set from the value before the decrement, so it still reads true
            // on the tick the timer runs out.
            if (this.invincibilityTime > 0)
            {
                this.invincibilityTime -= dt;
                isInvincibility = true;
            }
            else
            {
                isInvincibility = false;
            }

            curTargetAngle = MathHelper.WrapAngle(curTargetAngle);
            // Each tick closes dt * rotSpeed of the remaining shortest arc; with dt 0.05 and
            // rotSpeed 4 that is 20%, an eased approach rather than a fixed turn rate.
            curAngle = AngleLerp(curAngle, curTargetAngle, (float)dt * rotSpeed); // 몸체 타켓팅
            curTurretAngle = AngleLerp(curTurretAngle, curTargetAngle, (float)dt * turretRotSpeed); // 포신 타켓팅

            curAngle = MathHelper.WrapAngle(curAngle);
            curTurretAngle = MathHelper.WrapAngle(curTurretAngle);

            // Movement follows the hull angle, not the turret: dir is (cos curAngle, sin
            // curAngle).
            FVector2 dir = FVector2.UnitX;
            FMatrix rotmat = FMatrix.CreateRotationZ(curAngle);
            dir = FVector2.Transform(dir, rotmat);

            if (this.lastFireTime + this.reloadTime <= NetTime.Now && isFire)
            {
                room.AddFire(this.uid, curProjectileData, curTankData, this);
                this.lastFireTime = NetTime.Now;
            }

            // The request is cleared even when the reload blocked the shot, so an unmet fire
            // request is dropped rather than queued.
            this.isFire = false;

            if (!isDead)
            {
                int getEXP;
                int getFullRepair;
                bool change;
                FVector2 pos = tankbody.Position;
                room._itemManager.CheckItemCollision(ref pos, radius, out getEXP, out getFullRepair, out change);
                if (getEXP > 0)
                {
                    this.GetEXP(getEXP);
                    itemEffect[0] = true;
                }

                // Only a repair value of 100 or more triggers the full heal.
                if (getFullRepair >= 100)
                {
                    this.GetFullRepair();
                    itemEffect[2] = true;
                }
                if (change)
                {
                    itemEffect[3] = true;
                    // The tank data changes but the body keeps its old shape until SetBodyChange
                    // is called.
                    this.SetTankData(currentRoom.GetChangeTankData(tankDataIdx));
                }

                // A dash lasts 0.2 s from the press. A press is consumed only when no dash is
                // active, and it starts a dash only if the booster holds at least DASH_RECOVER.
                if (lastDashTime <= NetTime.Now)
                {
                    this.isDash = false;
                }

                if (this.isDashBtn && !this.isDash)
                {
                    this.isDashBtn = false;
                    if (this.booster >= currentRoom.DASH_RECOVER)
                    {
                        this.lastDashTime = NetTime.Now + 0.2f;
                        this.isDash = true;
                    }
                }

                // While not dashing, the booster refills at DASH_RECOVER per second up to the
                // level cap; while dashing it drains at DASH_TIME per second and stops at 0.
                if (!this.isDash) // 충전
                {
                    if (booster < currentRoom.DASH_TOTAL - (curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN)
                    {
                        booster += (float)(dt * currentRoom.DASH_RECOVER);
                        booster = MathHelper.Min(booster, currentRoom.DASH_TOTAL - (curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN);
                    }

                }
                else // 소진
                {
                    booster -= (float)(dt * currentRoom.DASH_TIME);
                    booster = MathHelper.Max(booster, 0);
                }
            }


            // Regeneration adds hpRegenSpeed once per second of NetTime, capped by AddHP.
            if (lastHpRegenTime + 1 < NetTime.Now)
            {
                lastHpRegenTime = NetTime.Now;

                AddHP(curTankData.hpRegenSpeed);
            }

            // Dash speed drops by a tenth of DASH_SPEED_DOWN per level. For example, speed 10,
            // DASH_SPEED 20, DASH_SPEED_DOWN 5 and level 10 give 10 + 20 - 5 = 25.
            float nowspeed = isDash ? speed + currentRoom.DASH_SPEED - curLEVEL * (currentRoom.DASH_SPEED_DOWN * 0.1f) : speed;

            FVector2 dashForce = (dir) * nowspeed * (float)dt * 1.452f;

            hitTime -= dt;
            if (hitTime < 0)
            {
                hitTime = 0;
            }

            // Velocity is turned onto the heading while its magnitude is kept, which removes any
            // sideways drift, including drift from collisions, every tick.
            tankbody.LinearVelocity = dir * tankbody.LinearVelocity.Length();
            if (isDash)
            {
                // The extra dash impulse is applied only while the body moves less than 0.2 units
                // in this tick.
                if (tankbody.LinearVelocity.Length() * dt < 0.2f)
                {
                    tankbody.ApplyLinearImpulse(dashForce * (float)dt);
                }
            }
            // The force along the heading is applied every tick, whether or not the tank is
            // dashing.
            tankbody.ApplyForce(dashForce);
        }





        /// <summary>
        /// Bit layout, which the reader must follow in the same order: uid in 9 bits, tank and skin
        /// in 8 each, three angles as signed 8-bit fractions of 180°, position as full floats, HP
        /// and EXP ratios as 8-bit units, then the flags, booster ratio, level and flag index. The
        /// four effect flags are cleared after writing, so each effect is sent once.
        /// </summary>
        public override void NetWrite(ref NetOutgoingMessage outmsg)
        {
            outmsg.Write(this.uid, 9); // up to 511 players (기존 8비트, 사용량 256)

            outmsg.Write(this.tankDataIdx, 8);

            outmsg.Write(this.skinIdx, 8);

            // An angle is encoded as degrees over 180, so π/2 becomes 90° and is sent as 0.5.
            outmsg.WriteSignedSingle((MathHelper.ToDegrees(MathHelper.WrapAngle(this.curAngle)) / 180f), 8);

            outmsg.WriteSignedSingle((MathHelper.ToDegrees(MathHelper.WrapAngle(this.curTurretAngle)) / 180f), 8);

            outmsg.WriteSignedSingle((MathHelper.ToDegrees(MathHelper.WrapAngle(this.curTargetAngle)) / 180f), 8);

            outmsg.Write(tankbody.Position.X);
            outmsg.Write(tankbody.Position.Y);

            outmsg.WriteUnitSingle(GetHpMaxRatio(), 8);
            outmsg.WriteUnitSingle(GetExpNextRatio(), 8);

            outmsg.Write(isDead);

            outmsg.Write(itemEffect[0]);
            outmsg.Write(itemEffect[2]);
            outmsg.Write(itemEffect[3]);
            outmsg.Write(itemEffect[5]);
            outmsg.Write(isInvincibility);
            outmsg.Write(isDash);

            // The booster is sent as a fraction of the level's cap, clamped to 0..1.
            outmsg.WriteUnitSingle(MathHelper.Clamp(booster / (currentRoom.DASH_TOTAL - (curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN), 0, 1), 8);
            outmsg.Write(curLEVEL, 8);

            outmsg.Write((uint)flagidx, 8);

            itemEffect[0] = false;
            itemEffect[2] = false;
            itemEffect[3] = false;
            itemEffect[5] = false;
        }

        /// <summary>
        /// Writes the same fields in the same order as NetWrite, except that a flag index above 118
        /// is sent as 0; this method does not clear the effect flags.
        /// </summary>
        public override void NetWrite_old(ref NetOutgoingMessage outmsg)
        {
            outmsg.Write(this.uid, 9); // up to 511 players (기존 8비트, 사용량 256)

            outmsg.Write(this.tankDataIdx, 8);

            outmsg.Write(this.skinIdx, 8);

            outmsg.WriteSignedSingle((MathHelper.ToDegrees(MathHelper.WrapAngle(this.curAngle)) / 180f), 8);

            outmsg.WriteSignedSingle((MathHelper.ToDegrees(MathHelper.WrapAngle(this.curTurretAngle)) / 180f), 8);

            outmsg.WriteSignedSingle((MathHelper.ToDegrees(MathHelper.WrapAngle(this.curTargetAngle)) / 180f), 8);

            outmsg.Write(tankbody.Position.X);
            outmsg.Write(tankbody.Position.Y);

            outmsg.WriteUnitSingle(GetHpMaxRatio(), 8);
            outmsg.WriteUnitSingle(GetExpNextRatio(), 8);

            outmsg.Write(isDead);

            outmsg.Write(itemEffect[0]);
            outmsg.Write(itemEffect[2]);
            outmsg.Write(itemEffect[3]);
            outmsg.Write(itemEffect[5]);
            outmsg.Write(isInvincibility);
            outmsg.Write(isDash);

            outmsg.WriteUnitSingle(MathHelper.Clamp(booster / (currentRoom.DASH_TOTAL - (curLEVEL - 1) * currentRoom.DASH_TOTAL_DOWN), 0, 1), 8);
            outmsg.Write(curLEVEL, 8);

            if (flagidx > 118)
                outmsg.Write(0, 8);
            else
                outmsg.Write(flagidx, 8);


        }

        /// <summary>
        /// Works in degrees and corrects by a single turn only: 270 becomes -90, but 600 becomes
        /// 240.
        /// </summary>
        public static float ClampAngle(float angle)
        {
            if (angle > 180)
            {
                angle -= 360;
            }
            else if (angle < -180)
            {
                angle += 360;
            }

            return angle;
        }

        /// <summary>
        /// Interpolates from current toward target the short way round the circle, where amount is the
        /// fraction to move (MathHelper.Lerp does not clamp it). For example, from 3.0 toward -3.0
        /// the target becomes 3.283, only 0.283 away instead of 6.0, so the angle moves past π and
        /// is wrapped. Equal angles return current.
        /// </summary>
        float AngleLerp(float current, float target, float amount)
        {
            float shiftedTarget = 0;
            if (target < current)
            {
                shiftedTarget = target + MathHelper.TwoPi;
                if (shiftedTarget - current > current - target)
                    return MathHelper.WrapAngle(MathHelper.Lerp(current, target, amount));
                else
                    return MathHelper.WrapAngle(MathHelper.Lerp(current, shiftedTarget, amount));
            }
            else if (target > current)
            {
                shiftedTarget = target - MathHelper.TwoPi;
                if (target - current > current - shiftedTarget)
                    return MathHelper.WrapAngle(MathHelper.Lerp(current, shiftedTarget, amount));
                else
                    return MathHelper.WrapAngle(MathHelper.Lerp(current, target, amount));
            }
            return current;
        }

        /// <summary>
        /// Marks the tank dead and disables its body. A boss first reports its killer to the boss
        /// manager, or null for a player boss. A player is sent YouAreDead with kills, level and
        /// killer name on reliable ordered channel 20, and a bot is handed back through UnuseBot
        /// using its name looked up by uid.
        /// </summary>
        public void OnDead(string killerName, Tank killerTank = null)
        {
            if (isBoss)
            {
                if (isPlayerBoss)
                {
                    currentRoom._bossManager.OnBossDead(null);
                }
                else
                {
                    currentRoom._bossManager.OnBossDead(killerTank);
                }
            }

            this.tankbody.Enabled = false;
            isDead = true;
            lastDeadTime = NetTime.Now;

            if (!isBot)
            {
                NetOutgoingMessage outmsg = currentRoom._server.NetServer.CreateMessage();
                outmsg.Write((byte)GameProtocol.YouAreDead);
                outmsg.Write(killCount);
                outmsg.Write(curLEVEL);
                outmsg.Write(killerName);
                currentRoom._server.NetServer.SendMessage(outmsg, this.peerConnection, NetDeliveryMethod.ReliableOrdered, 20);
            }
            else
            {
                currentRoom.UnuseBot(currentRoom.PlayerNameArray[this.uid]);
            }
        }

        /// <summary>
        /// Players receive their new total, the amount added and the boss flag on reliable ordered
        /// channel 26; bots only update their count.
        /// </summary>
        public void AddKill(uint addKillCount, bool isBosskill = false)
        {
            killCount += addKillCount;
            if (!isBot)
            {
                NetOutgoingMessage outmsg = currentRoom._server.NetServer.CreateMessage();
                outmsg.Write((byte)GameProtocol.AddKill);
                outmsg.Write(killCount);
                outmsg.Write(addKillCount);
                outmsg.Write(isBosskill);
                currentRoom._server.NetServer.SendMessage(outmsg, this.peerConnection, NetDeliveryMethod.ReliableOrdered, 26);
            }
        }

        /// <summary>
        /// Caps at GetMaxHP, with no lower bound here.
        /// </summary>
        public void AddHP(float addHP)
        {
            hp = MathHelper.Min(hp + addHP, GetMaxHP());
        }

        /// <summary>
        /// Heals by however much GetMaxHP changes across the increment. GetMaxHP reads the level
        /// row rather than curUpgradLevel_HP.
        /// </summary>
        public bool DoUpgradeHP()
        {
            var preHP = this.GetMaxHP();

            this.curUpgradLevel_HP += 1;

            var postHP = this.GetMaxHP();
            float diff = postHP - preHP;
            AddHP(diff);

            return true;
        }

        public bool DoUpgradeDMG()
        {
            this.curUpgradLevel_DMG += 1;
            return true;
        }

        /// <summary>
        /// Reload is recomputed from the base reloadSpeed and the current level row each time, not
        /// compounded: with upgrade_reload 20 and a base of 1.0 s the result is 0.8 s.
        /// </summary>
        public bool DoUpgradeRELOAD()
        {
            curUpgradLevel_RELOAD += 1;
            this.reloadTime = ((100f - currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_reload) / 100f) * curTankData.reloadSpeed;

            return true;
        }

        /// <summary>
        /// Damage bonus comes from the current level row, not from curUpgradLevel_DMG.
        /// </summary>
        public int GetUpgradeDMG()
        {
            return this.currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_dmg;
        }
        /// <summary>
        /// Adds EXP and, if at least one level was gained, switches normal tanks to the projectile of
        /// the highest level gained that defines one, fully heals, and announces the upgrade info.
        /// </summary>
        public void GetEXP(int addExp)
        {
            curEXP += addExp;

            int count = CheckLevelUP();

            if (count > 0)
            {
                if (!isBoss && !isPlayerBoss)
                {
                    // The highest level gained that names a projectile, so a jump over several
                    // levels keeps the weapon of a level passed on the way.
                    ProjectileData data = null;
                    for (int l = curLEVEL; data == null && l > curLEVEL - count; l--)
                        data = currentRoom._server.GameDataContainer.GetProjectileByLevel(l);
                    if (data != null)
                    {
                        curProjectileData = data;
                    }
                }


                AddHP(GetMaxHP());
                this.currentRoom.OnUpgradeInfo(this);
            }
        }

        public void HitSetReset()
        {
            HitSet.Clear();
        }

        /// <summary>
        /// Returns false and does nothing when this attacker already hit since the last
        /// HitSetReset. Otherwise it records the attacker and hit time for the bot AI and subtracts
        /// damage, clamping at 0; it does not call OnDead itself.
        /// </summary>
        public bool HitFromPlayer(Tank attacker, float damage)
        {
            if (HitSet.Contains(attacker.uid))
            {
                return false;
            }

            HitSet.Add(attacker.uid);

            AILastHitPlayer = attacker;

            lastHitTime = NetTime.Now;

            hp -= damage;

            if (hp < 0)
            {
                hp = 0;
            }

            return true;
        }
        /// <summary>
        /// Mine damage skips the per-attacker check and leaves the AI hit memory untouched.
        /// </summary>
        public void HitFromMine(float damage)
        {
            hp -= damage;

            if (hp < 0)
            {
                hp = 0;
            }
        }

        /// <summary>
        /// Points earned are level - 1, minus upgrades already taken; level 5 with 2 upgrades
        /// leaves 2.
        /// </summary>
        public int GetUpgradePoint()
        {
            return curLEVEL - (curUpgradLevel_DMG + curUpgradLevel_HP + curUpgradLevel_RELOAD) - 1;
        }

        public float GetHpMaxRatio()
        {
            return MathHelper.Clamp(hp / GetMaxHP(), 0, 1);
        }

        /// <summary>
        /// Base tank hp plus the current level row's HP bonus.
        /// </summary>
        public float GetMaxHP()
        {
            return this.curTankData.hp + this.currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].upgrade_hp;
        }

        public void GetFullRepair()
        {
            AddHP(GetMaxHP());
        }

        /// <summary>
        /// Progress toward the next level's needEXP; at MAXLEVEL the current row is used instead,
        /// and the result is clamped to 0..1.
        /// </summary>
        public float GetExpNextRatio()
        {
            float ratio;
            if (curLEVEL != MAXLEVEL)
                ratio = (float)curEXP / (float)currentRoom._server.GameDataContainer.levelNewData[curLEVEL].needEXP;
            else
                ratio = (float)curEXP / (float)currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1].needEXP;

            return MathHelper.Clamp(ratio, 0, 1);
        }

        /// <summary>
        /// Levels up while EXP covers the next level's needEXP, applying each new level row's
        /// upgrade mask and returning the number of levels gained. For example, at level 3 with 250
        /// EXP, where row 3 needs 100 and row 4 needs 120, the tank reaches level 5 with 30 EXP
        /// left and the method returns 2.
        /// </summary>
        public int CheckLevelUP()
        {
            int ret = 0;
            if (curLEVEL != MAXLEVEL)
            {
                int reEXP = curEXP - currentRoom._server.GameDataContainer.levelNewData[curLEVEL].needEXP;
                if (reEXP >= 0)
                {
                    curEXP = reEXP;

                    curLEVEL = curLEVEL + 1;

                    ret += 1;
                    var ldata = currentRoom._server.GameDataContainer.levelNewData[curLEVEL - 1];
                    var mask = ldata.upgrade_mask;

                    if ((mask & (int)EUpgradeType.HP) != 0)
                    {
                        DoUpgradeHP();
                    }
                    if ((mask & (int)EUpgradeType.DMG) != 0)
                    {
                        DoUpgradeDMG();
                    }
                    if ((mask & (int)EUpgradeType.RELOAD) != 0)
                    {
                        DoUpgradeRELOAD();
                    }

                    // Recursion continues only with EXP left over, so a remainder of exactly 0
                    // stops it; MAXLEVEL ends the chain.
                    if (curEXP > 0)
                    {
                        ret += this.CheckLevelUP();
                    }
                }
            }

            return ret;
        }
    }
}
