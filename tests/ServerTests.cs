/*
 * A harness for the game server and the tests that use it. Srv runs a GameServer on its own
 * background thread over a fresh data folder, and Player is a Lidgren client that logs in and
 * buffers the server's messages for Wait, Take and State to consume. The job tests drive a running
 * server end to end through Player messages, reaching into the room thread only through Srv.Do.
 * The rule tests build a GameRoom that never runs and step its private Run method through
 * reflection. UseData points the process-wide TG_DATA_PATH at each new folder, so whichever call
 * ran last decides the folder used. Dispose order matters: the room stops sending before the
 * players leave, and the server shuts down last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Serialization;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using TGDataCommon;
using TGServer;
using TGServer.Library;
using TGServer.Server;
using TGServer.Server.Commands;
using TGServer.Server.Managers;
using Xunit;

namespace Tests
{
	// A GameServer on a free loopback port over a fresh data folder (TG_DATA_PATH), run as ServerManager runs it.
	sealed class Srv : IDisposable
	{
		public readonly GameServer Server;
		public readonly string Data;
		readonly List<Player> players = new List<Player>();
		public GameRoom Room => Server.Room;

		/// <summary>
		/// The tune callback runs before Init, so it can replace the game data before the room is
		/// built (S5 uses this).
		/// </summary>
		public Srv(string data = null, Action<GameServer> tune = null)
		{
			Data = UseData(data);
			Server = new GameServer(ManagerLogger.getInstance(), null, 0, 500, 200f, "test");
			tune?.Invoke(Server);
			Server.Init();
			// Run happens on a background thread, so a server that never stops does not keep the
			// test process alive.
			new Thread(Server.Run) { IsBackground = true }.Start();
		}

		public static string UseData(string data = null)
		{
			// A given folder is reused, as S9 does to restart over the same saved data. Otherwise
			// a new GUID folder under tg-tests is used.
			data = data ?? Path.Combine(Path.GetTempPath(), "tg-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			// This environment variable is process-wide, so the folder set by the latest call is
			// the one a server reads.
			Environment.SetEnvironmentVariable("TG_DATA_PATH", data);
			TankClient3.DATAPATH = UnityEngine.Application.persistentDataPath;
			return data;
		}

		public Player Join(string nick, bool levelUp = false, TankResurrectionData res = null)
		{
			// The Player constructor returns only after the login reply has arrived.
			players.Add(new Player(Server, nick, levelUp, res));
			return players.Last();
		}
		/// <summary>
		/// EntityArray is indexed by uid. The result is null when that slot holds no Tank.
		/// </summary>
		public Tank Tank(uint uid) => Room.EntityArray[uid] as Tank;
		public Tank[] Bots() => Room.EntityArray.OfType<Tank>().Where(t => t.isBot).ToArray();

		/// <summary>
		/// Polls f every 10 ms until it returns a non-default value (true, non-null or non-zero)
		/// and returns that value, failing with "timed out" after the given number of seconds.
		/// </summary>
		public static T Until<T>(Func<T> f, double seconds = 5)
		{
			var clock = Stopwatch.StartNew();
			for (T v = f(); ; v = f())
			{
				if (!EqualityComparer<T>.Default.Equals(v, default(T)))
					return v;
				Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
				Thread.Sleep(10);
			}
		}

		// Runs code on the room's thread between ticks, through its command queue (DeadCommand is the queue's public door).
		sealed class OnRoom : DeadCommand
		{
			readonly Action act;
			public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
			public Exception Error;
			public OnRoom(GameRoom room, Action act) : base(null, room) { this.act = act; }
			/// <summary>
			/// Any exception is stored rather than thrown, and Done is always set, so Do never
			/// waits on a failed action.
			/// </summary>
			public override void Run() { try { act(); } catch (Exception e) { Error = e; } Done.Set(); }
		}
		/// <summary>
		/// Queues the action, waits up to 5 seconds for the room thread to run it, and rethrows its
		/// exception on the test thread.
		/// </summary>
		public void Do(Action act)
		{
			var c = new OnRoom(Room, act);
			Room.AddDeadCommand(c);
			Assert.True(c.Done.Wait(5000), "room thread");
			if (c.Error != null) throw c.Error;
		}

		// Holds both tanks still and unprotected, turns the shooter's turret to a spot in range that no other tank is near
		// and puts the target there, at 1 hp and with no booster to dash away.
		public void Aim(Tank shooter, Tank target) => Do(() =>
		{
			shooter.speed = target.speed = 0;
			shooter.tankbody.LinearVelocity = target.tankbody.LinearVelocity = FVector2.Zero;
			shooter.invincibilityTime = target.invincibilityTime = 0;
			float angle = 0;
			FVector2 spot = FVector2.Zero;
			// Tries eight directions 45 degrees apart and keeps the first one that fits. If none
			// fits, the last direction tried is used.
			for (int k = 0; k < 8; k++)
			{
				angle = k * (float)Math.PI / 4;
				// The spot lies at a tenth of the projectile's distance; with a distance of 300,
				// for example, it is 30 units away.
				spot = shooter.tankbody.Position + new FVector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * shooter.curProjectileData.distance * 0.1f;
				FVector2 at = spot;
				// A spot is accepted only if it is within 170 of the centre and no third tank is
				// within 5 units of it.
				if (at.Length() < 170 && !Room.EntityArray.OfType<Tank>().Any(t => t != shooter && t != target && t.tankbody != null && FVector2.Distance(t.tankbody.Position, at) < 5))
					break;
			}
			shooter.curAngle = shooter.curTurretAngle = shooter.curTargetAngle = angle;
			// The reload is cleared so that the next Fire shoots at once.
			shooter.reloadTime = 0;
			target.tankbody.SetTransform(spot, 0);
			// With 1 hp the target dies from a single hit.
			target.hp = 1;
			target.booster = 0;
		});

		// Lidgren throws on its network thread when a connection closes with acknowledgements still queued for it, so the
		// room stops sending first and the players leave before the server closes.
		public void Dispose()
		{
			Server.CancelRoom();
			// This pause gives the room time to stop sending before the players disconnect.
			Thread.Sleep(100);
			players.ForEach(p => p.Dispose());
			Until(() => Server.NetServer.ConnectionsCount == 0);
			Server.NetServer.Shutdown("dead");
			// Waiting for NotRunning means the port is free before the next server starts.
			Until(() => Server.NetServer.Status == NetPeerStatus.NotRunning);
		}
	}

	// One record of AllPlayers (msg 2), as Tank.NetWrite writes it.
	struct Rec { public uint Uid; public int Tank, Skin, Level; public float Angle, Target, Boost; public bool Dead, Dash; }

	// A player speaking TankClient3's protocol on loopback: the hail, login (msg 0), then the server's messages by type.
	sealed class Player : IDisposable
	{
		/// <summary>
		/// The app identifier must match the server's for the connection to be accepted.
		/// </summary>
		public readonly NetClient Net = new NetClient(new NetPeerConfiguration("TankGame"));
		public readonly NetIncomingMessage Login;
		public readonly uint Uid;
		readonly List<NetIncomingMessage> got = new List<NetIncomingMessage>();

		public Player(GameServer server, string nick, bool levelUp, TankResurrectionData res)
		{
			Net.Start();
			NetOutgoingMessage hail = Net.CreateMessage();
			hail.Write("YOUR_ACCESS_KEY");
			// The hail carries the access key and then the client version.
			hail.Write(8); // the client's version
			Net.Connect(GameServer.singleServerAddress, server.NetServer.Port, hail);
			// The lambda pumps while polling, so anything that arrives during the connect is
			// buffered.
			Srv.Until(() => { Pump(10); return Net.ConnectionStatus == NetConnectionStatus.Connected; });
			Send(PacketType.Login, m =>
			{
				// The login body holds the nick, the tank index, the level-up flag, the flag and
				// the skin, then an optional resurrection block, and finally the version.
				m.Write(nick); m.Write((byte)0); m.Write(levelUp); m.Write((byte)7); m.Write((byte)1); // tank 0, flag 7, skin 1
				m.Write(res != null);
				if (res != null)
					m.WriteAllFields(res);
				m.Write(8);
			});
			Login = Wait(PacketType.Login);
			// The uid is read as 9 bits, so uids are expected to fit in the range 0 to 511.
			Uid = Login.ReadUInt32(9);
		}

		public void Send(PacketType type, Action<NetOutgoingMessage> write = null, NetDeliveryMethod method = NetDeliveryMethod.ReliableOrdered, int channel = 0)
		{
			NetOutgoingMessage m = Net.CreateMessage();
			// The type byte always comes first; Wait and Take rely on it being at Data[0].
			m.Write((byte)type);
			write?.Invoke(m);
			Net.SendMessage(m, method, channel);
		}

		void Pump(int ms)
		{
			// Waits up to ms for the first message, then drains the rest without waiting. Only
			// data messages are kept; status and debug messages are dropped.
			for (NetIncomingMessage m = Net.WaitMessage(ms); m != null; m = Net.ReadMessage())
				if (m.MessageType == NetIncomingMessageType.Data)
					got.Add(m);
		}

		// The next message of the type that pred accepts, read from just after its type byte; the earlier ones of that
		// type are dropped.
		public NetIncomingMessage Wait(PacketType type, Func<NetIncomingMessage, bool> pred = null, double seconds = 5)
		{
			var clock = Stopwatch.StartNew();
			while (true)
			{
				for (int i = 0; i < got.Count; i++)
				{
					NetIncomingMessage m = got[i];
					// Lidgren positions are counted in bits, so position 8 is just after the type
					// byte.
					m.Position = 8;
					if (m.Data[0] != (byte)type)
						continue;
					// A message of this type is removed even when pred rejects it, so it can never
					// be returned later.
					got.RemoveAt(i--);
					if (pred == null || pred(m))
					{
						// The position is reset because pred may have read from the message.
						m.Position = 8;
						return m;
					}
				}
				Assert.True(clock.Elapsed.TotalSeconds < seconds, "no message " + type);
				Pump(20);
			}
		}

		// Every message of the type received so far, taken out.
		public List<NetIncomingMessage> Take(PacketType type)
		{
			// A zero-millisecond pump takes in whatever has already arrived, without waiting.
			Pump(0);
			List<NetIncomingMessage> taken = got.FindAll(m => m.Data[0] == (byte)type);
			got.RemoveAll(taken.Contains);
			taken.ForEach(m => m.Position = 8);
			return taken;
		}

		// The record of tank uid in the next AllPlayers where pred holds for it.
		public Rec State(uint uid, Func<Rec, bool> pred = null)
		{
			var hit = new List<Rec>();
			// The predicate stores the matching records, so hit holds those of the message that
			// was accepted.
			Wait(PacketType.AllPlayers, m => (hit = Tanks(m).FindAll(r => r.Uid == uid && (pred == null || pred(r)))).Count > 0);
			return hit[0];
		}

		public static List<Rec> Tanks(NetIncomingMessage m)
		{
			var list = new List<Rec>();
			for (int n = m.ReadInt32(); n > 0; n--)
			{
				// The field widths and order must match Tank.NetWrite exactly, or every field
				// after a mismatch is misread.
				var r = new Rec { Uid = m.ReadUInt32(9), Tank = m.ReadInt32(8), Skin = m.ReadInt32(8), Angle = m.ReadSignedSingle(8) };
				// The second angle is read only to skip it.
				m.ReadSignedSingle(8);
				r.Target = m.ReadSignedSingle(8);
				m.Position += 32 + 32 + 8 + 8; // x, y, hp and exp ratios
				r.Dead = m.ReadBoolean();
				m.Position += 5; // the four item effects, invincibility
				r.Dash = m.ReadBoolean();
				r.Boost = m.ReadUnitSingle(8);
				r.Level = m.ReadInt32(8);
				m.Position += 8; // flag
				list.Add(r);
			}
			return list;
		}

		// Item records of msgs 11 (adds, then the removed uids) and 13: uid, grid id, type, x, y, value (11 bits).
		public static List<(uint uid, byte type, float x, float y, uint value)> Items(NetIncomingMessage m, List<uint> removed = null)
		{
			var list = new List<(uint, byte, float, float, uint)>();
			for (int n = m.ReadInt32(); n > 0; n--)
			{
				uint uid = m.ReadUInt32();
				m.ReadUInt32();
				// The value takes 11 bits, so it ranges from 0 to 2047.
				list.Add((uid, m.ReadByte(), m.ReadFloat(), m.ReadFloat(), m.ReadUInt32(11)));
			}
			for (int n = removed == null ? 0 : m.ReadInt32(); n > 0; n--)
				removed.Add(m.ReadUInt32());
			return list;
		}

		// level, DMG, RELOAD and HP upgrades after a uid in msgs 16 and 27
		public static int[] Upgrades(NetIncomingMessage m) => new[] { m.ReadInt32(8), m.ReadInt32(8), m.ReadInt32(8), m.ReadInt32(8) };

		// closed first, as GameServer.CancelRoom does: Lidgren 1.0.2's Shutdown of a live connection can throw on its thread
		public void Dispose()
		{
			// Waits until the connection is gone before shutting the client down.
			Net.Disconnect("bye");
			Srv.Until(() => Net.ConnectionsCount == 0);
			Net.Shutdown("bye");
		}
	}

	// One test a job (S1-S9 in shared/JOBS.md).
	public class ServerJobTests
	{
		[Fact]
		public void S1_ServerManagerStartsPausesAndStopsTheServer()
		{
			ServerManager.ServerStop();
			string data = Srv.UseData();
			// The real port is saved so the finally block can restore it for other tests.
			int port = GameServer.singleServerPort;
			GameServer.singleServerPort = 0; // any free port; the player asks the server which
			try
			{
				ServerManager.ServerStart();
				GameServer server = ServerManager.currentServer;
				using (var p = new Player(server, "s1", false, null))
				{
					// An AllPlayers that carries the player's own record shows that the room is
					// streaming.
					p.State(p.Uid);
					ServerManager.ServerPause(true);
					// Pausing writes the bc save file into the data folder.
					Assert.True(File.Exists(data + "/bc"));
					// The first sleep lets in-flight messages arrive and be drained. The 300 ms
					// after it must then bring no AllPlayers at all while paused.
					Thread.Sleep(200);
					p.Take(PacketType.AllPlayers);
					Thread.Sleep(300);
					Assert.Empty(p.Take(PacketType.AllPlayers));
					ServerManager.ServerPause(false);
					p.State(p.Uid);
					ServerManager.ServerPause(true); // the player leaves while nothing is sent (see Srv.Dispose)
					Thread.Sleep(100);
				}
				// The file is deleted so that its return proves ServerStop saved it again.
				File.Delete(data + "/bc");
				ServerManager.ServerStop();
				Assert.Null(ServerManager.currentServer);
				Assert.True(File.Exists(data + "/bc"));
				Srv.Until(() => server.NetServer.Status == NetPeerStatus.NotRunning);
			}
			finally
			{
				GameServer.singleServerPort = port;
				ServerManager.ServerStop();
			}
		}

		[Fact]
		public void S2_JoinAnswersUidAndDataAndAResurrectionCarriesOver()
		{
			using var srv = new Srv();
			Player p = srv.Join("rookie");
			NetIncomingMessage login = p.Login;
			// Each block is a count followed by that many rows read field by field. The calls must
			// follow the server's write order: settings, levels, projectiles, then tanks.
			List<T> Rows<T>() where T : new()
			{
				var rows = new List<T>();
				for (int n = login.ReadInt32(); n > 0; n--)
				{
					var row = new T();
					login.ReadAllFields(row);
					rows.Add(row);
				}
				return rows;
			}
			Assert.Equal((byte)PacketType.LoginData, login.ReadByte());
			var settings = new Dictionary<string, int>();
			for (int n = login.ReadInt32(); n > 0; n--)
				settings[login.ReadString()] = login.ReadInt32();
			List<LevelData2> levels = Rows<LevelData2>();
			Rows<ProjectileData>();
			// Expects 65 levels, with level 1 firing p_single.
			Assert.Equal((srv.Room.MAX_BOT, 65, "p_single"), (settings["MAX_BOT"], levels.Count, levels[0].projectileID));
			Assert.Equal(srv.Server.GameDataContainer.tankData.Select(t => t.id), Rows<TankData>().Select(t => t.id));
			NetIncomingMessage best = p.Wait(PacketType.BEST_PLAYER);
			Assert.NotEmpty(best.ReadString());
			Assert.True(best.ReadInt32() >= 10);
			Rec me = p.State(p.Uid);
			// A new player starts alive in tank 0 at level 1.
			Assert.Equal((0, 1, false), (me.Tank, me.Level, me.Dead));
			var res = new TankResurrectionData { curLEVEL = 5, curUpgradLevel_DMG = 1, curUpgradLevel_HP = 2, curUpgradLevel_RELOAD = 1, tankDataIdx = 2, skinIdx = 3 };
			Player q = srv.Join("phoenix", res: res);
			Rec back = q.State(q.Uid);
			Assert.Equal((2, 3, 5), (back.Tank, back.Skin, back.Level));
			NetIncomingMessage list = q.Wait(PacketType.SC_UPGRADE_LIST);
			var upgrades = new Dictionary<uint, int[]>();
			for (int n = list.ReadInt32(); n > 0; n--)
				upgrades[list.ReadUInt32(9)] = Player.Upgrades(list);
			// The list is ordered level, DMG, RELOAD, HP, so the resurrection's 5, 1, 1 and 2 come
			// back as 5, 1, 1, 2.
			Assert.Equal(new[] { 5, 1, 1, 2 }, upgrades[q.Uid]);
		}

		[Fact]
		public void S3_SteerFireKillAndDash()
		{
			using var srv = new Srv();
			Player a = srv.Join("shooter"), b = srv.Join("target");
			Tank ta = Srv.Until(() => srv.Tank(a.Uid)), tb = Srv.Until(() => srv.Tank(b.Uid));
			// The turn request is the uid followed by the target angle 0.5, sent
			// reliable-sequenced on channel 3.
			a.Send(PacketType.Move, m => { m.Write(a.Uid, 9); m.WriteSignedSingle(0.5f, 8); }, NetDeliveryMethod.ReliableSequenced, 3);
			// The tolerances allow for the 8-bit packing of both angles.
			a.State(a.Uid, r => Math.Abs(r.Target - 0.5f) < 0.02f && Math.Abs(r.Angle - 0.5f) < 0.03f);
			srv.Aim(ta, tb);
			// The target's position is taken before the shot, to match the damage popup and the
			// drops against it.
			FVector2 at = tb.tankbody.Position;
			a.Send(PacketType.Fire, m => m.Write(a.Uid, 9));
			// The target's client must also see the shot.
			b.Wait(PacketType.Fire, m => m.ReadUInt32(9) == a.Uid);
			// The predicate skips the critical flag and the damage (1 and 32 bits) to reach the
			// popup's position. Because Wait resets the position, the assertion then reads those
			// two fields in order.
			NetIncomingMessage popup = a.Wait(PacketType.SC_GAMEWORLD_PLAYERDAMAGE, m => { m.Position += 1 + 32; return FVector2.Distance(new FVector2(m.ReadFloat(), m.ReadFloat()), at) < 3; }); // after critical and damage
			// The damage is 38 on a critical and 25 otherwise.
			Assert.Equal(popup.ReadBoolean() ? 38u : 25u, popup.ReadUInt32());
			NetIncomingMessage dead = b.Wait((PacketType)GameProtocol.YouAreDead);
			Assert.Equal((0u, 1, "shooter"), (dead.ReadUInt32(), dead.ReadInt32(), dead.ReadString()));
			NetIncomingMessage kill = a.Wait((PacketType)GameProtocol.AddKill);
			// The kill reply ends with false here and with true for the boss kill in S7.
			Assert.Equal((1u, 1u, false), (kill.ReadUInt32(), kill.ReadUInt32(), kill.ReadBoolean()));
			Assert.True(ta.curEXP >= 10);
			a.Wait(PacketType.D_ITEM_ADD_REMOVE, m => Player.Items(m).Any(i => i.type == (byte)ItemType.EXP_TANK && FVector2.Distance(new FVector2(i.x, i.y), at) < 6));
			a.Send(PacketType.Dash, m => m.Write(a.Uid, 9));
			a.State(a.Uid, r => r.Dash);
			// The boost left after the dash has ended is below 0.9.
			Assert.True(a.State(a.Uid, r => !r.Dash).Boost < 0.9f);
		}

		[Fact]
		public void S4_UpgradeRequestsSpendPointsUpToTheCap()
		{
			using var srv = new Srv();
			Player p = srv.Join("tuner", levelUp: true);
			// Waits until the start level-up has reached level 11.
			p.Wait(PacketType.SC_UPGRADE_UPDATE, m => m.ReadUInt32(9) == p.Uid && m.ReadInt32(8) == 11);
			Tank me = srv.Tank(p.Uid);
			srv.Room.MAX_UPGRADE_DMG = 3;
			int[] last = null;
			// Sends twelve requests: four DMG, one RELOAD and seven HP.
			foreach (PacketType type in Enumerable.Repeat(PacketType.UPGRADE_DMG, 4).Append(PacketType.UPGRADE_RELOAD).Concat(Enumerable.Repeat(PacketType.UPGRADE_HP, 7)))
			{
				p.Send(type, m => m.Write(p.Uid), NetDeliveryMethod.ReliableUnordered);
				NetIncomingMessage answer = p.Wait(PacketType.SC_UPGRADE_UPDATE, m => m.ReadUInt32(9) == p.Uid);
				// Skips the uid that pred read before the position was reset.
				answer.Position += 9;
				last = Player.Upgrades(answer);
			}
			// level, DMG (capped at 3), RELOAD, HP (the ten points of the start level-up ran out)
			Assert.Equal(new[] { 11, 3, 1, 6 }, last);
			Assert.Equal(0, me.GetUpgradePoint());
			// Level 11 reads row 10 of the zero-based level table.
			float reload = srv.Server.GameDataContainer.levelNewData[10].upgrade_reload;
			Assert.Equal((100 - reload) / 100 * me.curTankData.reloadSpeed, me.reloadTime, 3);
		}

		[Fact]
		public void S5_BotsFillTheRoomAndTheirTreeSteersBoostsAndFires()
		{
			string data = Srv.UseData();
			GameRoom.SaveDataBotPlayerList Roster(params string[] names) => new GameRoom.SaveDataBotPlayerList { total = names.Length, botPlayerList = names.Select(n => new GameRoom.SaveDataBotPlayer { nickname = n, startLevel = 3 }).ToList() };
#pragma warning disable SYSLIB0011
			using (FileStream fs = File.Create(data + "/ld"))
				new BinaryFormatter().Serialize(fs, Roster("snapA", "snapB"));
#pragma warning restore SYSLIB0011
			using (FileStream fs = File.Create(data + "/bc"))
				new XmlSerializer(typeof(GameRoom.SaveDataBotPlayerList)).Serialize(fs, Roster("rosterA", "rosterB"));
			// Bots that never ignore or flee from a tank in reach, always attack and boost, and idle by turning at random.
			Action<GameServer> aggressive = s =>
			{
				// A JSON round trip makes a copy, so the edited AI values land on the copy, which
				// then replaces the server's container.
				TGDatacontainer c = JsonConvert.DeserializeObject<TGDatacontainer>(JsonConvert.SerializeObject(s.GameDataContainer));
				foreach (AIData ai in c.aiData)
				{
					ai.f_ignore = ai.f_run = ai.c_ignore = ai.d_run = 0;
					ai.c_attack = ai.d_attack = ai.c_booster = ai.t_ignore = 100;
				}
				s.GameDataContainer = c;
			};
			using var srv = new Srv(data, aggressive);
			Player p = srv.Join("watcher");
			Tank[] bots = Srv.Until(() => srv.Bots().Length > 82 ? srv.Bots() : null); // 80 from the snapshot and names, 2 saved, 1 added
			var named = new[] { "snapA", "snapB", "rosterA", "rosterB" };
			List<string> names = bots.Select(b => srv.Room.PlayerNameArray[b.uid]).ToList();
			// Asserts that all four saved names are among the bots' names.
			Assert.Subset(new HashSet<string>(names), new HashSet<string>(named));
			Assert.All(names.Except(named), n => Assert.Contains(n, srv.Server.DummyNames));
			// Bot 1 is placed 4 units beside bot 0, within reach of it.
			srv.Do(() => bots[1].tankbody.SetTransform(bots[0].tankbody.Position + new FVector2(4, 0), 0));
			// A baseline for the turning check below.
			List<Rec> before = Player.Tanks(p.Wait(PacketType.AllPlayers));
			p.Wait(PacketType.Fire, m => m.ReadUInt32(9) != p.Uid, 8);
			p.Wait(PacketType.AllPlayers, m => Player.Tanks(m).Any(r => r.Dash && r.Uid != p.Uid), 8);
			// Passes once some other tank's target angle has moved more than 0.05 from the
			// baseline.
			p.Wait(PacketType.AllPlayers, m => Player.Tanks(m).Any(r => r.Uid != p.Uid && before.Any(o => o.Uid == r.Uid && Math.Abs(o.Target - r.Target) > 0.05f)));
		}

		[Fact]
		public void S6_ItemsArePickedUpAndStreamedPerGridCell()
		{
			using var srv = new Srv();
			Player p = srv.Join("collector");
			Tank me = Srv.Until(() => srv.Tank(p.Uid));
			ItemManager items = srv.Room._itemManager;
			// The player is in the item grid once its event data holds a cell id.
			Srv.Until(() => items.itemEventData.Any(d => d.player == me && d.lastGridID != -1));
			srv.Do(() =>
			{
				me.speed = 0;
				me.tankbody.LinearVelocity = FVector2.Zero;
				me.hp = 10;
				items.AddNewItem(new Item { uid = 1999, itemType = ItemType.EXP, value = 7, position = me.tankbody.Position });
				items.AddNewItem(new Item { uid = 1998, itemType = ItemType.REPAIR, value = 100, position = me.tankbody.Position });
			});
			NetIncomingMessage added = p.Wait(PacketType.D_ITEM_ADD_REMOVE, m => Player.Items(m).Any(i => i.uid == 1999));
			// Both new items arrive in the same add message.
			Assert.Contains(Player.Items(added), i => i.uid == 1998 && i.type == (byte)ItemType.REPAIR && i.value == 100);
			var removed = new List<uint>();
			// Items appends to removed, so the list is cleared for each message the predicate
			// tries.
			p.Wait(PacketType.D_ITEM_ADD_REMOVE, m => { removed.Clear(); Player.Items(m, removed); return removed.Contains(1999); });
			Assert.Contains(1998u, removed);
			Assert.True(me.curEXP >= 7);
			// The REPAIR item restores full hp.
			Assert.Equal(me.GetMaxHP(), me.hp);
			// One cell along x: the column behind is cleared (12), the one ahead is sent in full (13).
			int cell = 0, step = 0;
			srv.Do(() =>
			{
				cell = srv.Room.grid.GetGridID(me.tankbody.Position);
				// The step moves right unless the tank is in column 18 or beyond, so the move
				// stays inside the 20 columns. Ids are x plus 20 times y, so cell minus step is
				// the neighbour in x.
				step = srv.Room.grid.GetGridX(cell) <= 17 ? 1 : -1;
				me.tankbody.SetTransform(me.tankbody.Position + new FVector2(20 * step, 0), 0);
				items.AddNewItem(new Item { uid = 1997, itemType = ItemType.EXP, value = 9, position = me.tankbody.Position + new FVector2(20 * step, 0) });
			});
			p.Wait(PacketType.D_ITEM_REMOVE_ALL, m => Enumerable.Range(0, m.ReadInt32()).Select(i => m.ReadInt32()).Contains(cell - step));
			p.Wait(PacketType.D_ITEM_INFO, m => Player.Items(m).Any(i => i.uid == 1997 && i.value == 9));
			// Into the edge column 0: column 2 is still cleared; a drop beyond the grid frees its slot.
			float r = srv.Room.grid.mapRadius;
			srv.Do(() => me.tankbody.SetTransform(new FVector2(-r + 30, 10), 0));
			// At y 10 the row is r/20, so with r 200 the awaited id is 1 + 200, which is 201.
			Srv.Until(() => items.itemEventData.Any(d => d.player == me && d.lastGridID == 1 + (int)(r / 20) * 20));
			srv.Do(() =>
			{
				me.tankbody.SetTransform(new FVector2(-r + 10, 10), 0);
				// This drop lies beyond the grid, at x of r plus 30.
				items.AddNewItem(new Item { uid = 1996, itemType = ItemType.EXP, value = 5, position = new FVector2(r + 30, 0) });
			});
			p.Wait(PacketType.D_ITEM_REMOVE_ALL, m => Enumerable.Range(0, m.ReadInt32()).Select(i => m.ReadInt32()).Contains(2 + (int)(r / 20) * 20));
			Srv.Until(() => items.itemArray[1996] == null);
		}

		[Fact]
		public void S7_BossComesAnnouncedAndItsKillIsCredited()
		{
			using var srv = new Srv();
			Player p = srv.Join("hunter");
			Tank me = Srv.Until(() => srv.Tank(p.Uid));
			// Setting the time to 0 makes a boss due at once.
			srv.Room._bossManager.nextBossTime = 0;
			p.Wait(PacketType.BOSS_WARNING);
			Tank boss = Srv.Until(() => srv.Room.EntityArray.OfType<Tank>().FirstOrDefault(t => t.isBoss));
			float hp = 0, full = -1;
			// The hp values are read on the room thread, so they are consistent with each other.
			srv.Do(() => { hp = boss.hp; full = boss.GetMaxHP(); });
			Assert.Equal(full, hp);
			Assert.Equal(srv.Room.currentBestPlayer.PlayerName, Srv.Until(() => srv.Room.PlayerNameArray[boss.uid]));
			NetIncomingMessage at = p.Wait(PacketType.BOSS_POSITION);
			Assert.True(FVector2.Distance(new FVector2(at.ReadFloat(), at.ReadFloat()), boss.tankbody.Position) < 30);
			// Aim sets the boss to 1 hp, so a single shot ends it.
			srv.Aim(me, boss);
			p.Send(PacketType.Fire, m => m.Write(p.Uid, 9));
			p.Wait(PacketType.BOSS_END);
			NetIncomingMessage kill = p.Wait((PacketType)GameProtocol.AddKill);
			Assert.Equal((1u, 1u, true), (kill.ReadUInt32(), kill.ReadUInt32(), kill.ReadBoolean()));
		}

		[Fact]
		public void S8_RankingNamesRemovalsAndBestPlayer()
		{
			(List<(uint uid, string nick, uint kills)> rows, int me) Ranking(NetIncomingMessage m)
			{
				var rows = new List<(uint, string, uint)>();
				// Each row is a 9-bit uid, a name and a kill count, followed by 24 skipped bits.
				// The player's own index comes after the rows.
				for (int n = m.ReadInt32(); n > 0; n--, m.Position += 8 + 8 + 8) // flag, minimap x and y
					rows.Add((m.ReadUInt32(9), m.ReadString(), m.ReadUInt32()));
				return (rows, m.ReadInt32());
			}
			using var srv = new Srv();
			Player p = srv.Join("leader");
			Tank me = Srv.Until(() => srv.Tank(p.Uid));
			p.Send(PacketType.TOPRANK);
			// A request with no uid gets -1 as its own index.
			Assert.Equal(-1, Ranking(p.Wait(PacketType.TOPRANK)).me);
			srv.Do(() => me.killCount = 100000);
			var top = Srv.Until(() =>
			{
				// The sleep gives the ranking time to refresh before each request.
				Thread.Sleep(200);
				p.Send(PacketType.TOPRANK, m => m.Write(p.Uid, 9));
				var r = Ranking(p.Wait(PacketType.TOPRANK));
				return r.me == 0 ? r.rows : null;
			}, 8);
			Assert.Equal((10, (p.Uid, "leader", 100000u)), (top.Count, top[0]));
			// Kill counts never rise down the list.
			Assert.True(top.Zip(top.Skip(1), (x, y) => x.kills >= y.kills).All(ok => ok));
			NetIncomingMessage best = p.Wait(PacketType.BEST_PLAYER, m => m.ReadString() == "leader");
			Assert.Equal(("leader", 100000, p.Uid), (best.ReadString(), best.ReadInt32(), best.ReadUInt32()));
			// Picks a bot that is alive and not the boss.
			Tank bot = srv.Bots().First(b => !b.isBoss && b.lastDeadTime == 0);
			// A name request is a count followed by that many 9-bit uids. The reply echoes the
			// count and gives each uid with its name.
			p.Send(PacketType.PLAYERNAME, m => { m.Write(2u); m.Write(p.Uid, 9); m.Write(bot.uid, 9); });
			NetIncomingMessage names = p.Wait(PacketType.PLAYERNAME);
			Assert.Equal((2u, p.Uid, "leader", bot.uid, srv.Room.PlayerNameArray[bot.uid]), (names.ReadUInt32(), names.ReadUInt32(9), names.ReadString(), names.ReadUInt32(9), names.ReadString()));
			Func<NetIncomingMessage, bool> listsBot = m => Enumerable.Range(0, m.ReadInt32()).Select(i => m.ReadUInt32(9)).Contains(bot.uid);
			srv.Do(() =>
			{
				srv.Room.SetDead((int)bot.uid);
				bot.lastDeadTime -= 10; // removable now rather than five seconds after its death
			});
			p.Wait(PacketType.SC_GAMEWORLD_PLAYERS_DEAD, listsBot);
			Thread.Sleep(300);
			// Once it has been listed, the dead bot is not listed again in later dead lists.
			Assert.DoesNotContain(p.Take(PacketType.SC_GAMEWORLD_PLAYERS_DEAD), m => listsBot(m));
		}

		[Fact]
		public void S9_RosterAndBestPlayerOutliveARestartAndADisconnectKillsTheTank()
		{
			string data;
			GameRoom.SaveDataBotPlayerList saved;
			using (var a = new Srv())
			{
				data = a.Data;
				Player p = a.Join("keeper"), w = a.Join("witness");
				Tank me = Srv.Until(() => a.Tank(p.Uid));
				a.Do(() => me.killCount = 100000);
				w.Wait(PacketType.BEST_PLAYER, m => m.ReadString() == "keeper");
				Thread.Sleep(200);
				// The keeper drops its connection, and the witness must then see the keeper's tank
				// marked dead.
				p.Net.Disconnect("DEAD");
				w.State(p.Uid, r => r.Dead);
				a.Server.SaveBotData();
				using (FileStream fs = File.OpenRead(data + "/bc"))
					saved = (GameRoom.SaveDataBotPlayerList)new XmlSerializer(typeof(GameRoom.SaveDataBotPlayerList)).Deserialize(fs);
				Assert.Equal(saved.total, saved.botPlayerList.Count);
				// Every saved AI index must be a valid row of aiData.
				Assert.All(saved.botPlayerList, e => Assert.InRange(e.aiIdx, 0, a.Server.GameDataContainer.aiData.Length - 1));
			}
			// The second server starts over the same folder and reads back the first one's save.
			using var b = new Srv(data);
			Assert.Equal(("keeper", 100000u), (b.Room.currentBestPlayer.PlayerName, b.Room.currentBestPlayer.killcount));
			GameRoom.SaveDataBotPlayer e = saved.botPlayerList[0];
			Tank[] bots = Srv.Until(() => b.Bots().Length >= b.Room.MAX_BOT ? b.Bots() : null);
			// The first saved entry returns with its name, start level and kill count.
			Assert.Contains(bots, t => b.Room.PlayerNameArray[t.uid] == e.nickname && t.curLEVEL == e.startLevel && t.killCount == e.startKillCount);
			Thread.Sleep(1200);
			Assert.Equal(b.Room.MAX_BOT, b.Bots().Length); // the saved roster took only the places the room lacked
		}
	}

	// The rules the jobs rest on, on a room that is built but not running; Tick runs one of its 0.05 s steps here.
	public class ServerRuleTests
	{
		/// <summary>
		/// The room's step method is private, so it is reached through reflection.
		/// </summary>
		static readonly MethodInfo run = typeof(GameRoom).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic);

		static GameRoom Room()
		{
			// The room is built on a GameServer that is never initialised or run.
			Srv.UseData();
			return new GameRoom("rules", new GameServer(ManagerLogger.getInstance(), null, 0, 500, 200f, "rules"), ManagerLogger.getInstance());
		}

		static void Tick(GameRoom room) => run.Invoke(room, new object[] { 0.05 });

		// A bot (bots need no connection) of tank 0 at (x, y), unprotected and unable to fire.
		static Tank Bot(GameRoom room, uint uid, float x, float y, int level = 1)
		{
			// Tank 0 with a huge reloadTime, so it never fires by itself.
			var t = new Tank(0, 0, room.world, new FVector2(x, y), 0, "", uid, true, room, room._server.GameDataContainer.aiData[0], level, 0, -1, 0, 0, 0, true) { reloadTime = 1e6 };
			room.SetEntity(uid, t);
			room.PlayerNameArray[uid] = "bot" + uid;
			return t;
		}

		static void Shell(GameRoom room, Tank owner, FVector2 pos, bool mine = false) =>
			room.fireList.Add(new ProjectileEvent { owner = owner, uid = owner.uid, radius = 2, damage = mine ? 34 : 25, pos = pos, isMine = mine });

		[Fact]
		public void ServerGridCellsAndQueries()
		{
			var grid = new Grid(200);
			// Grid(200) spans -200 to 200 in twenty 20-unit columns and rows, with id = x + 20y.
			// The corner is 0, the origin is 10 + 200 = 210, the far corner is 399, and points
			// outside give -1.
			Assert.Equal((0, 210, 399), (grid.GetGridID(new FVector2(-200, -200)), grid.GetGridID(FVector2.Zero), grid.GetGridID(new FVector2(199.9f, 199.9f))));
			Assert.Equal((-1, -1), (grid.GetGridID(new FVector2(200, 0)), grid.GetGridID(new FVector2(0, -230))));
			Assert.Equal((7, 12), (grid.GetGridX(247), grid.GetGridY(247)));
			Item Put(float x, float y)
			{
				var item = new Item { position = new FVector2(x, y) };
				item.unit = new Unit(grid, x, y, 200, item);
				grid.Add(item.unit);
				return item;
			}
			Item[] near = { Put(0, 0), Put(9, 9), Put(-9.5f, 3), Put(5, -10) }; // within 10 of the origin on both axes, in four cells
			Put(11, 0);
			Put(0, -10.5f);
			// The buffer size of 256 caps the number of results.
			var buf = new Item[256];
			FVector2 origin = FVector2.Zero;
			Assert.Equal(new HashSet<Item>(near), new HashSet<Item>(buf.Take(grid.FastFindUnitByRect(ref origin, buf))));
			// The unit at (9, 9) moves to (-21, 9), out of the query rectangle. It lands in cell
			// column 8, row 10, which the cell query below finds.
			near[1].unit.Move(-30, 0);
			grid.Remove(near[0].unit);
			Assert.Equal(new HashSet<Item>(near.Skip(2)), new HashSet<Item>(buf.Take(grid.FastFindUnitByRect(ref origin, buf))));
			Assert.Equal(1, grid.FastFindUnitByRect(8, 10, buf));
			Assert.Same(near[1], buf[0]);
			// Three hundred units in cell (19, 19) exceed the 256-slot buffer.
			for (int i = 0; i < 300; i++)
				Put(190, 190);
			FVector2 corner = new FVector2(199, 199), outside = new FVector2(260, -260);
			Assert.Equal((256, 256, 0), (grid.FastFindUnitByRect(19, 19, buf), grid.FastFindUnitByRect(ref corner, buf), grid.FastFindUnitByRect(ref outside, buf)));
			// Cell coordinates outside 0 to 19 return no units.
			Assert.Equal(0, grid.FastFindUnitByRect(-1, 5, buf) + grid.FastFindUnitByRect(20, 0, buf) + grid.FastFindUnitByRect(3, 20, buf));
		}

		[Fact]
		public void ServerDamageFallsOffBeyondTheBlastCriticalsAddInsideAndMinesHitTheirOwner()
		{
			GameRoom room = Room();
			Tank shooter = Bot(room, 500, -100, 0);
			float[] offset = { 0, 2.75f, 3.4f, 3.6f, 0, 2.75f };
			// The victims stand 30 apart, with each shell placed to the left of its victim by the
			// matching offset.
			Tank[] victims = offset.Select((d, i) => Bot(room, 501 + (uint)i, i * 30f, 50)).ToArray();
			for (int i = 0; i < 6; i++)
			{
				// The first four shots cannot be criticals; the last two always are.
				room.CRITICAL_CHANCE = i < 4 ? 0 : 1;
				Shell(room, shooter, victims[i].tankbody.Position - new FVector2(offset[i], 0));
				if (i == 3 || i == 5)
					Tick(room);
			}
			// 25 inside the 2-unit blast, then falling off over the target's 1.5-unit radius; a critical adds half, inside only
			float[] hp = { 75, 87.5f, 100 - 25 * (1 - 1.4f / 1.5f), 100, 62.5f, 87.5f };
			for (int i = 0; i < 6; i++)
				Assert.Equal(hp[i], victims[i].hp, 2);
			// two mines in one tick, laid where another tank stands: both hit their owner only
			Shell(room, victims[3], victims[2].tankbody.Position, true);
			Shell(room, victims[3], victims[2].tankbody.Position, true);
			Tick(room);
			// The owner loses 2 × 34 hp, dropping from 100 to 32.
			Assert.Equal(32, victims[3].hp, 2);
			Assert.Equal(hp[2], victims[2].hp, 2);
		}

		[Fact]
		public void ServerKillsAndExpClimbTheLevelTable()
		{
			GameRoom room = Room();
			LevelData2[] levels = room._server.GameDataContainer.levelNewData;
			Tank killer = Bot(room, 500, -50, 0), victim = Bot(room, 501, 50, 0, level: 5);
			victim.hp = 1;
			room.CRITICAL_CHANCE = 0;
			Shell(room, killer, victim.tankbody.Position);
			Tick(room);
			// the kill: half the victim's row (60) is exactly what level 2 needs
			Assert.True(victim.lastDeadTime > 0);
			// The exp from the kill is used up exactly by the climb to level 2, leaving 0.
			Assert.Equal((1u, 2, 0), (killer.killCount, killer.curLEVEL, killer.curEXP));
			// the drops: a third of half the row, as one pickup and five
			room._itemManager.AddItemFlush();
			List<Item> drops = room._itemManager.itemArray.Where(i => i != null).ToList();
			// Six pickups worth 20 in total, a third of 60.
			Assert.Equal((6, 20), (drops.Count, drops.Sum(i => i.value)));
			Assert.All(drops, i => Assert.Equal(ItemType.EXP_TANK, i.itemType));
			killer.hp = 1;
			killer.GetEXP(40 + 50 + 5);
			// The 95 exp lifts the killer from level 2 to level 4 with 5 left over. Its hp is
			// reset to 100 plus row 3's upgrade_hp, and it holds 3 upgrade points.
			Assert.Equal((4, 5, 100 + levels[3].upgrade_hp, 3), (killer.curLEVEL, killer.curEXP, (int)killer.hp, killer.GetUpgradePoint()));
			killer.DoUpgradeRELOAD();
			// The reload upgrade spends one of the three points.
			Assert.Equal(2, killer.GetUpgradePoint());
			Assert.Equal((100 - levels[3].upgrade_reload) / 100.0, killer.reloadTime, 3);
			// a jump over several levels still brings the weapon of the last level passed that names one
			killer.GetEXP(9 * 100);
			Assert.InRange(killer.curLEVEL, 11, 19);
			Assert.Equal("p_double", killer.curProjectileData.id);
			killer.GetEXP(1000000);
			// A huge grant stops at the cap of level 65, with p_quad and a next-level ratio of 1.
			Assert.Equal((65, "p_quad", 1f), (killer.curLEVEL, killer.curProjectileData.id, killer.GetExpNextRatio()));
		}

		[Fact]
		public void ServerTankChangeDrawsAnotherNormalTank()
		{
			GameRoom room = Room();
			// The weights are snapshotted to show that drawing leaves them unchanged.
			int[] weights = room.tankChangeWeightedList.Select(w => w.Weight).ToArray();
			for (int current = 0; current < 3; current++)
				for (int i = 0; i < 100; i++)
				{
					// Three hundred draws: a draw never returns the current tank and always
					// returns a normal-type tank.
					int drawn = room.GetChangeTankData(current);
					Assert.NotEqual(current, drawn);
					Assert.Equal("normal", room._server.GameDataContainer.tankData[drawn].t_type);
				}
			Assert.Equal(weights, room.tankChangeWeightedList.Select(w => w.Weight));
			Tank tank = Bot(room, 500, 20, 20);
			room._itemManager.AddNewItem(new Item { uid = 1500, itemType = ItemType.TANK_CHANGE, position = tank.tankbody.Position });
			// The flush places the item before the tick, so the bot standing on it picks it up
			// during that tick.
			room._itemManager.AddItemFlush();
			Tick(room);
			Assert.NotEqual(0, tank.tankDataIdx);
			// The tank's data must follow its new index.
			Assert.Same(room._server.GameDataContainer.tankData[tank.tankDataIdx], tank.curTankData);
		}
	}
}
