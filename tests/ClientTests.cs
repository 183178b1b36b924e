/*
 * Drives the example end to end from its own main menu: Menu starts the game on a channel and
 * waits for the menu, PlaySingle or the Play button opens a match, and Connected spins real-time
 * frames until the client shows the own tank. The tests then act as a player through button
 * clicks, key and mouse input and UI events, and reach into the server through OnRoom, which
 * queues an action on the room thread and blocks until it has run. Client, server and login data
 * are read through static singletons, so a retry or revive is followed without passing objects
 * around. Dispose stops both servers and resets the port and the ad variable after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using TGServer.Library;
using TGServer.Server;
using TGServer.Server.Commands;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// Jobs G1-G8 from the example's main menu the way a player plays them, then the rules they rest on.
	// The game server runs in real time, so connecting runs real-time frames (the client gives up after 8 s of game time);
	// the server's state is set through its own fields on its room thread where a short run would not reach it.
	public class ClientTests : IDisposable
	{
		/// <summary>
		/// These are expression-bodied, so each access reads the singleton again and follows a new
		/// tank or server after a retry or revive instead of keeping the first one.
		/// </summary>
		static TankClient3 TC => TankClient3.instance;
		static TankPlayer2 Me => TC.myTank;
		static LoginInfo Login => UserData.LastLoginInfo;
		static GameServer Server => ServerManager.currentServer;
		static string Lang(string key) => GameData.instance.GetLanguage(key);
		/// <summary>
		/// Captured when the test class is built, because Menu overwrites the static port with a
		/// free one; Dispose puts it back.
		/// </summary>
		readonly int singlePort = GameServer.singleServerPort;
		/// <summary>
		/// Set by the Play test when a master server lists the game, so Dispose gives that setup an
		/// extra half second before stopping.
		/// </summary>
		bool master;

		// The client leaves first (TankClient3.OnDestroy disconnects): Lidgren's network thread can fault when a peer
		// shuts down under a live connection.
		public void Dispose()
		{
			var server = Server?.NetServer;
			EngineLoop.Reset();
			// Polls up to 50 times at 20 ms, about one second, for the server to see the client's
			// connection go before the server itself is stopped.
			for (int i = 0; i < 50 && server != null && server.ConnectionsCount > 0; i++)
				Thread.Sleep(20);
			if (master)
				Thread.Sleep(500);
			ServerManager.ServerStop();
			MasterServer.Stop();
			GameServer.singleServerPort = singlePort;
			// The ad stub reads TG_ADS_FAIL on every load request, so a value left set would make
			// later tests' ads fail.
			Environment.SetEnvironmentVariable("TG_ADS_FAIL", null);
		}

		internal static void Menu(string channel = "zw001", Action<JObject> edit = null)
		{
			// Cleared first so the wait below only passes once this start has set the flag again,
			// not on a value left from an earlier test.
			PrefabPreloader.isPreloading = false;
			Game.Start(channel, edit);
			Game.RunUntil(() => Game.Find<MainUI>() != null && Game.Find<UILoadingPopup>() == null && AccountManager.isLoginStatus == 0 && PrefabPreloader.isPreloading, 60, "main menu");
			// Picked after the menu is up and before any play button, so the local server of this
			// test binds a port no other run holds.
			GameServer.singleServerPort = FreePort();
		}

		/// <summary>
		/// Binding port 0 lets the OS pick a free UDP port; for count above 1 the following ports
		/// are bound and released too, and a taken one starts a new probe. With count 2 and a probe
		/// on 50000, 50001 is tried; if it binds, 50000 is returned and the caller may use 50000
		/// and 50001. The probe is disposed before the caller binds the port.
		/// </summary>
		static int FreePort(int count = 1)
		{
			for (;;)
			{
				using (var probe = new UdpClient(0))
				{
					int port = ((System.Net.IPEndPoint)probe.Client.LocalEndPoint).Port;
					try { for (int i = 1; i < count; i++) new UdpClient(port + i).Dispose(); return port; }
					catch (SocketException) { }
				}
			}
		}

		// Runs frames in real time (the server's pace; the client gives up connecting after 8 s of game time).
		static void RealUntil(Func<bool> done, double seconds, string what)
		{
			// The finally puts back the 1/30 s step that the other waits use, also when RunUntil
			// times out and throws.
			EngineLoop.FixedDelta = 0;
			try { Game.RunUntil(() => { Thread.Sleep(2); return done(); }, seconds, what); }
			finally { EngineLoop.FixedDelta = 1 / 30f; }
		}

		static void Wait(double seconds)
		{
			// The stopwatch measures wall time; RunUntil gets ten seconds more than that, so the
			// stopwatch ends the wait and the timeout only catches a stalled loop.
			var clock = System.Diagnostics.Stopwatch.StartNew();
			RealUntil(() => clock.Elapsed.TotalSeconds > seconds, seconds + 10, "time");
		}

		// Until the client has logged in and shows the own tank.
		static void Connected() => RealUntil(() => !TC.isConnecting && TC.clientStat == ClientStat.LOGIN_SUCCESS && TC.GameStatePlayer.TryGetValue(TC.readyMyUID, out var t) && t == Me, 20, "own tank");

		/// <summary>
		/// Shared with MainControlTests; needs Menu first, since it presses a button of the main
		/// menu.
		/// </summary>
		internal static void PlaySingle()
		{
			MainUI.instance.uiGamePlayInfo.btnPlaySingle.onClick.Invoke();
			Connected();
		}

		// Runs act on the game room's thread between two ticks.
		sealed class OnRoom : DeadCommand
		{
			readonly Action act;
			readonly ManualResetEventSlim done = new ManualResetEventSlim();
			OnRoom(Action act) : base(null, Server.Room) { this.act = act; }
			/// <summary>
			/// done is set in finally, so Do returns as soon as the action has run on the room
			/// thread, also when it throws there.
			/// </summary>
			public override void Run() { try { act(); } finally { done.Set(); } }
			public static void Do(Action act)
			{
				var c = new OnRoom(act);
				Server.Room.AddDeadCommand(c);
				// Blocks the test thread for at most five seconds and fails the test when the room
				// has not run the command by then.
				Assert.True(c.done.Wait(5000), "room thread");
			}
		}

		/// <summary>
		/// The client's uid indexes the server room's entity array directly, which holds one shared
		/// object per entity.
		/// </summary>
		internal static Tank ServerTank(uint uid) => (Tank)Server.Room.EntityArray[uid];

		/// <summary>
		/// Waits in fixed-step frames, up to 20 s by default, then looks the component up once more
		/// to return it.
		/// </summary>
		static T Popup<T>(double seconds = 20) where T : Component
		{
			Game.RunUntil(() => Game.Find<T>() != null, seconds, typeof(T).Name);
			return Game.Find<T>();
		}

		static void Esc()
		{
			Input.SetKey(KeyCode.Escape, true);
			Input.SetKey(KeyCode.Escape, false);
			Game.Frames(1);
		}

		/// <summary>
		/// The click gives the field focus, and AppendText feeds the text through the field's input
		/// validation as typing would, unlike setting text.
		/// </summary>
		static void Type(InputField field, string text)
		{
			ExecuteEvents.Execute(field.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			field.text = "";
			field.AppendText(text);
		}

		static void Submit(InputField field) => ExecuteEvents.Execute(field.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);

		// Raises the own tank to the level through the server's EXP rule and waits for the client to show it.
		internal static void LevelUp(int level)
		{
			var rows = TC.GameDataContainer.levelNewData;
			// Sums needEXP of each level from the current one up to level - 1: from level 1 to 5
			// that is rows 1, 2, 3 and 4. A target below the current level gives Range a negative
			// count, which throws.
			OnRoom.Do(() => { var t = ServerTank(TC.readyMyUID); t.GetEXP(Enumerable.Range(t.curLEVEL, level - t.curLEVEL).Sum(l => rows[l].needEXP)); });
			Game.RunUntil(() => Me.curLEVEL == level, 10, "level " + level);
		}

		/// <summary>
		/// Kills the own tank on the server, with "Tester" passed as the killer.
		/// </summary>
		static void Die() => OnRoom.Do(() => ServerTank(TC.readyMyUID).OnDead("Tester"));

		[Fact]
		public void ClientSinglePlayerMatchStartsFromTheMainMenu()
		{
			Menu();
			MainUI.instance.uiGamePlayInfo.btnPlaySingle.onClick.Invoke();
			Assert.Equal(Lang("LOADING_01"), Popup<UILoadingPopup>().textMessageBox.text);
			// The single-player button has already started a local server while the loading popup
			// still shows.
			Assert.NotNull(Server);
			Connected();

			Assert.Null(Game.Find<UILoadingPopup>());
			Assert.Equal(Login.lastNickName, Me.NickName);
			Assert.Equal(GameData.instance.GetSelectedTankIndex(), Me.tankDataIdx);
			var others = TC.GameStatePlayer.Values.Where(t => t != Me).ToList();
			Assert.NotEmpty(others);
			// Every other tank in the match is a bot on the server and is active in the client's
			// scene.
			Assert.All(others, t => Assert.True(ServerTank(t.uid).isBot && t.gameObject.activeInHierarchy));
			// Names reach the client after the tanks, so this waits until at least one bot shows
			// the name the server holds for its uid.
			Game.RunUntil(() => others.Any(t => t.NickName == Server.Room.PlayerNameArray[t.uid]), 10, "bot names");
			Game.RunUntil(() => !MainUI.instance.gameObject.activeSelf, 10, "main menu hidden");
			Assert.True(TC.Ingame.activeInHierarchy && TC.gameCam.activeSelf);
			var sound = SoundManager.Instance;
			Assert.Same(sound.AudioDatas[6], sound.AudioSourceInst.clip);
			Assert.True(sound.AudioSourceInst.isPlaying);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ClientPlayJoinsTheServerTheMasterListsOrPlaysAlone(bool listed)
		{
			// Two adjacent free ports: the master server is set to the first, and the listed game
			// server is expected on the next, as its name shows.
			int port = FreePort(2);
			Menu("zw001", o => o["iMASTERSERVER_PORT"] = port);
			// The assignment also records for Dispose whether the listed setup ran.
			MasterServer.Start(master = listed);
			MainUI.instance.uiGamePlayInfo.btnPlay.onClick.Invoke();
			var loading = Popup<UILoadingPopup>();
			if (listed)
				RealUntil(() => loading.textServerName.text == "Connecting to 'TankGame " + (port + 1) + "'", 10, "server name");
			Connected();
			// Only the unlisted case hosts a local server; the listed case joins the server the
			// master lists.
			Assert.Equal(!listed, Server != null);
			Assert.Contains(TC.GameStatePlayer.Values, t => t != Me);
			string cache = System.IO.Path.Combine(Game.DataPath, "lgd");
			// The lgd game data file is written only after joining the listed server; playing
			// alone writes none.
			if (listed)
				Game.RunUntil(() => System.IO.File.Exists(cache), 10, "online game data cached");
			else
				Assert.False(System.IO.File.Exists(cache));
		}

		[Fact]
		public void ClientNicknameIsCappedAtWeight14SavedOnEndOfEditAndBlockedWordsRevert()
		{
			Menu();
			var field = MainUI.instance.uiGamePlayInfo.inputFieldNickname;
			string saved = Login.lastNickName;
			// Each Hangul syllable weighs 2 against a cap of 14, so the eighth one (weight 16) is
			// refused and seven remain; typing alone does not save the name.
			Type(field, "가나다라마바사아");
			Assert.Equal("가나다라마바사", field.text);
			Assert.Equal(saved, Login.lastNickName);
			Submit(field);
			Assert.Equal("가나다라마바사", Login.lastNickName);
			Assert.Equal("가나다라마바사", AccountManager.instance.userName.text);
			// A name with a blocked word is refused on submit: the field goes back to the saved
			// name and the saved name stays.
			Type(field, "xAdminx");
			Submit(field);
			Assert.Equal("가나다라마바사", field.text);
			Assert.Equal("가나다라마바사", Login.lastNickName);
		}

		[Fact]
		public void ClientControlsSteerFireAndDashOnTheSettingsSide()
		{
			Menu();
			// This setting puts the stick on the left half, which the drags below rely on.
			Assert.True(GameData.instance.userData.LastControllerSetting);
			PlaySingle();
			Assert.Equal(1f, TC.JoystickTransform.localScale.x);
			// a press during the spawn protection, when the server refuses shots, leaves the button ready
			Assert.True(Me.isInvincible);
			TC.reloadBtn.onClick.Invoke();
			Game.Frames(2);
			// Ends spawn protection on the server; the one-second real-time wait gives the client
			// time to see it end.
			OnRoom.Do(() => ServerTank(TC.readyMyUID).invincibilityTime = 0);
			Wait(1.1);
			Assert.True(!Me.isInvincible && TC.reloadBtn.interactable);

			// a drag on the right half does nothing with the stick on the left
			float before = Me.clientTargetAngle;
			Drag(new Vector3(900, 300), new Vector3(1000, 400));
			Assert.Equal(before, Me.clientTargetAngle);
			// up and right of the press: 45 degrees, held as 225; the server turns the tank there
			Drag(new Vector3(300, 300), new Vector3(400, 400));
			Assert.Equal(225f, Me.clientTargetAngle, 3);
			// Turn gives the shortest difference, so a heading of -135 or 225 both count as
			// reached.
			Game.RunUntil(() => Turn(Me.curTargetAngle, 225f) < 2f, 10, "server heading");

			TC.reloadBtn.onClick.Invoke();
			Game.Frames(1);
			// The button stays disabled while the reload gauge fills and is ready again with the
			// gauge back at 0.
			Assert.False(TC.reloadBtn.interactable);
			Game.RunUntil(() => TC.reloadSlider.fillAmount > 0f, 10, "reload gauge");
			Assert.InRange(TC.reloadSlider.fillAmount, 0.5f, 1f);
			Game.RunUntil(() => TC.reloadBtn.interactable, 10, "reloaded");
			Assert.Equal(0f, TC.reloadSlider.fillAmount);

			// Holding shift for a single frame is enough to start a dash, which then spends the
			// booster gauge.
			Input.SetKey(KeyCode.LeftShift, true);
			Game.Frames(1);
			Input.SetKey(KeyCode.LeftShift, false);
			Game.RunUntil(() => Me.isDash, 10, "dash");
			Game.RunUntil(() => Me.boosterGauge.fillAmount < 0.9f, 10, "booster spent");
		}

		/// <summary>
		/// Shortest angle between two headings in degrees, 0 to 180: for 350 and 10, 350 - 10 + 180
		/// = 520 wraps to 160, minus 180 is -20, so 20.
		/// </summary>
		static float Turn(float a, float b) => Math.Abs(Mathf.Repeat(a - b + 180f, 360f) - 180f);

		/// <summary>
		/// Press, move and release take one frame each, so the control sees the press point first
		/// and the moved point on the next frame.
		/// </summary>
		static void Drag(Vector3 from, Vector3 to)
		{
			Input.SetMouse(0, true, from);
			Game.Frames(1);
			Input.mousePosition = to;
			Game.Frames(1);
			Input.SetMouse(0, false);
			Game.Frames(1);
		}

		[Fact]
		public void ClientWorldShowsTanksItemsHitsKillsRanksMinimapAndBoss()
		{
			Menu();
			PlaySingle();
			var pool = PrefabPreloader.preload_pooler["item"];
			Game.RunUntil(() => TC.ItemArray.Count > 0, 10, "items");
			// Each item shown in the world takes one object out of the item pool, so the shown
			// count equals pooled objects in use.
			Assert.Equal(TC.ItemArray.Count, pool.Total - pool.Cached);

			// every bot stops, then two are held beside the own shell's landing point with 1 hp: a double kill
			OnRoom.Do(() =>
			{
				foreach (var bot in Server.Room.EntityArray.OfType<Tank>().Where(t => t.isBot))
				{
					// A null tree and zero speed stop the bot's own movement.
					bot.tree = null;
					bot.speed = 0;
				}
			});
			Wait(1.1);
			OnRoom.Do(() =>
			{
				var me = ServerTank(TC.readyMyUID);
				me.invincibilityTime = me.speed = 0;
				me.tankbody.LinearVelocity = FVector2.Zero;
				// The bots sit at a tenth of the shell's range ahead, at least one unit, one to
				// each side of the aim line: side flips to -1 for the first bot and +1 for the
				// second, offset along the aim turned by 90 degrees.
				float reach = Math.Max(me.curProjectileData.distance * 0.1f, 1f), side = 1;
				var aim = new FVector2((float)Math.Cos(me.curTurretAngle), (float)Math.Sin(me.curTurretAngle));
				foreach (var bot in Server.Room.EntityArray.OfType<Tank>().Where(t => t.isBot && !t.isBoss && t.tankbody.Enabled && TC.GameStatePlayer.ContainsKey(t.uid)).Take(2))
				{
					bot.invincibilityTime = 0;
					bot.hp = 1;
					bot.tankbody.SetTransform(me.tankbody.Position + aim * reach + new FVector2(-aim.Y, aim.X) * (side = -side), 0);
					bot.tankbody.LinearVelocity = FVector2.Zero;
				}
			});
			Game.RunUntil(() => !Me.isInvincible, 10, "spawn protection over");
			TC.reloadBtn.onClick.Invoke();
			// both popups show the shot's full damage (a third tank in the blast may add a smaller one)
			float damage = TC.GameDataContainer.tankData[Me.tankDataIdx].damage + TC.GameDataContainer.levelNewData[0].upgrade_dmg;
			// A red popup reads 1.5 times the damage as a whole number, others the plain damage;
			// Convert.ToUInt32 rounds to even, so 15 gives 22.5 and then 22.
			Game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIDamageText>().Count(hit => hit.damageText.text == (hit.damageText.color == Color.red ? Convert.ToUInt32(damage * 1.5f) : damage).ToString()) == 2, 10, "damage numbers");
			Game.RunUntil(() => Me.killcount >= 2, 10, "kills");
			Assert.Equal(Me.killcount.ToString(), TC.KillCountText.text);
			Assert.True(TC.multikillAnim.GetCurrentAnimatorStateInfo(0).IsName("action"));

			// ranking: ten rows by kills, the own rank, best player, minimap
			UITopRank Mine() => TC.TotalPlayerRankList.FirstOrDefault(r => r.PlayerName.enabled && r.PlayerName.text == Me.nickname) ?? (TC.myRank.PlayerName.enabled ? TC.myRank : null);
			Game.RunUntil(() => Mine()?.KillCount.text == TC.KillCountText.text, 10, "own rank");
			var rows = TC.TotalPlayerRankList.Where(r => r.PlayerName.enabled).ToList();
			Assert.Equal(10, rows.Count);
			Assert.Equal(rows.Select(r => int.Parse(r.KillCount.text)).OrderByDescending(k => k), rows.Select(r => int.Parse(r.KillCount.text)));
			Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString()), rows.Select(r => r.RankText.text));
			// MyLastRank counts from 0, as the rank text shows it one higher.
			Assert.Equal((TankClient3.MyLastRank + 1).ToString(), Mine().RankText.text);
			Assert.Equal(int.Parse(rows[0].KillCount.text), int.Parse(TC.BestPlayer_KillCount.text));
			Assert.All(TC.MiniMapTopPlayerDot, d => Assert.True(d.gameObject.activeSelf));
			// The own position divided by shapeRadius lies in -1..1 and is mapped to anchors in
			// 0..1: a tank at half the radius to the right gives 0.75, 0.5.
			Vector2 dot = Me.targetPosition / TC.shapeRadius * 0.5f + new Vector2(0.5f, 0.5f);
			Assert.Equal(dot.x, TC.MiniMapPlayerDot.anchorMin.x, 2);
			Assert.Equal(dot.y, TC.MiniMapPlayerDot.anchorMin.y, 2);

			// boss time, brought forward
			OnRoom.Do(() => Server.Room._bossManager.nextBossTime = 0);
			Game.RunUntil(() => TC.NoticeAnim.GetCurrentAnimatorStateInfo(0).IsName("action"), 10, "boss notice");
			Game.RunUntil(() => TC.MiniMapBossDot.gameObject.activeSelf, 10, "boss dot");
			// The server's boss has a client tank with the same uid that is flagged as boss too.
			var boss = Server.Room.EntityArray.OfType<Tank>().First(t => t.isBoss);
			Assert.Contains(TC.GameStatePlayer.Values, t => t.uid == boss.uid && t.isBoss);
		}

		/// <summary>
		/// From level 5 a revive is offered: zw001 by ad, cn for 10 gems, with 9 gems leading to
		/// the shop; at level 1 the result shows instead.
		/// </summary>
		[Theory]
		[InlineData("zw001", 5, 0, "ad")]
		[InlineData("cn", 5, 10, "gems")]
		[InlineData("cn", 5, 9, "shop")]
		[InlineData("zw001", 1, 0, "home")]
		[InlineData("cn", 1, 0, "retry")]
		public void ClientDeathOffersReviveOrShowsTheResult(string channel, int level, int gems, string outcome)
		{
			Menu(channel);
			PlaySingle();
			if (level > 1)
				LevelUp(level);
			Login.Gem = gems;
			var tank = (Me.tankDataIdx, Me.curSkin);
			Die();
			if (level >= 5)
			{
				var offer = Popup<UICommonPopup>();
				// The cn offer is PLAY_06 filled with 10, the price the accepted revive below
				// takes from the gems.
				Assert.StartsWith(channel == "zw001" ? Lang("PLAY_04") : string.Format(Lang("PLAY_06"), 10), offer.textMessageBox.text);
				offer.btnYES.onClick.Invoke();
				if (outcome == "shop")
				{
					Assert.NotNull(Popup<UIShopDlg>());
					Assert.Equal(9, Login.Gem);
					return;
				}
				Connected();
				// Only a gem revive takes gems; the revived tank keeps its level, tank type and
				// skin.
				Assert.Equal(outcome == "gems" ? 0 : gems, Login.Gem);
				Game.RunUntil(() => Me.curLEVEL == level, 10, "level carried over");
				Assert.Equal(tank, (Me.tankDataIdx, Me.curSkin));
				return;
			}
			var result = Popup<UIResultPopup>();
			Assert.Equal(string.Format(Lang("RESULT_ADD_05"), Login.LastKill), result.txtKillCount.text);
			if (outcome == "retry")
			{
				result.btnShare.onClick.Invoke();
				var zhShare = Popup<UIZhShareMain>();
				Assert.Equal(Login.LastKill.ToString("D5"), zhShare.BestKillCountText.text);
				string photo = Application.persistentDataPath + UIZhShareMain.kPhotoFilename;
				RealUntil(() => System.IO.File.Exists(photo), 5, "share photo");
				System.IO.File.Delete(photo);
				zhShare.ShareBtn.onClick.Invoke();
				RealUntil(() => MenuTests.Toast("分享失败"), 5, "share failed");
				zhShare.btnClose.onClick.Invoke();
				// A retry reconnects to the same local server and starts again at level 1.
				var server = Server;
				result.btnRetry.onClick.Invoke();
				Connected();
				Assert.Same(server, Server);
				Assert.Equal(1, Me.curLEVEL);
				return;
			}
			Game.RunUntil(() => AlvaraHandler.isInitShare, 10, "share ready");
			result.btnShare.onClick.Invoke();
			var share = Popup<UISharePopup>();
			share.CopyLinkBtn.onClick.Invoke();
			Assert.Equal("IMG_TXT_SHARE_COPYCOMPLETE", UICommonNotification.AllNotify.Last().LocImage.lang_Key);
			share.btnClose.onClick.Invoke();
			// Home returns to the main menu and stops the local server.
			result.btnHome.onClick.Invoke();
			Game.RunUntil(() => MainUI.instance.gameObject.activeSelf, 10, "main menu");
			Assert.Null(Server);
			Assert.False(TC.Ingame.activeSelf);
		}

		[Fact]
		public void ClientQuitPopupEndsTheMatchAndAppPauseAndQuitHold()
		{
			Menu();
			PlaySingle();
			// paused: the match's packets are dropped
			EngineLoop.Pause(true);
			Vector2 pos = Me.targetPosition;
			Wait(0.5);
			Assert.Equal(pos, Me.targetPosition);
			EngineLoop.Pause(false);
			Game.RunUntil(() => Me.targetPosition != pos, 10, "moving again");

			TC.btnClose.onClick.Invoke();
			var quit = Popup<UICommonPopup>();
			Assert.Equal(Lang("MAIN_01"), quit.textMessageBox.text);
			quit.btnNO.onClick.Invoke();
			Game.RunUntil(() => Game.Find<UICommonPopup>() == null, 10, "quit popup closed");
			// ESC opens the quit popup during a match; a second ESC closes it again without
			// leaving the match.
			Esc();
			Assert.NotNull(Popup<UICommonPopup>());
			Esc();
			Game.RunUntil(() => Game.Find<UICommonPopup>() == null, 10, "ESC closes the popup");
			Assert.Equal(ClientStat.LOGIN_SUCCESS, TC.clientStat);
			Esc();
			Popup<UICommonPopup>().btnYES.onClick.Invoke();
			var result = Popup<UIResultPopup>();
			Assert.Equal(string.Format(Lang("RESULT_ADD_05"), 0), result.txtKillCount.text);

			// a death while paused ends the match at once rather than 5 s later
			result.btnRetry.onClick.Invoke();
			Connected();
			EngineLoop.Pause(true);
			float died = Time.time;
			Die();
			Popup<UIResultPopup>();
			// Measured in game time, so the result came well before the delay a death would
			// otherwise take.
			Assert.True(Time.time - died < 5f);
			EngineLoop.Pause(false);

			// the close button in the seconds between death and the result does not count the match twice
			Popup<UIResultPopup>().btnRetry.onClick.Invoke();
			Connected();
			OnRoom.Do(() => ServerTank(TC.readyMyUID).AddKill(2));
			Game.RunUntil(() => Me.killcount == 2, 10, "kills");
			int total = Login.TotalKill;
			Die();
			Game.RunUntil(() => TC.clientStat == ClientStat.DISCONNECT_READY, 10, "dead");
			TC.btnClose.onClick.Invoke();
			Game.Frames(1);
			// The quit popup may or may not appear here, so YES is pressed only when it does.
			Game.Find<UICommonPopup>()?.btnYES.onClick.Invoke();
			Popup<UIResultPopup>();
			// The two kills are added to the total only once, though close and death both end the
			// match.
			Assert.Equal(total + 2, Login.TotalKill);

			var server = Server;
			// Quitting clears the current server at once; its network peer stops a little later.
			EngineLoop.Quit();
			Assert.Null(ServerManager.currentServer);
			Game.RunUntil(() => server.NetServer.Status == NetPeerStatus.NotRunning, 10, "server stopped");
		}

		[Fact]
		public void ClientToastsStackAndClose()
		{
			Menu();
			// A KEYISTEXT toast shows its key as text, a LOCTEXT toast the localized string, and a
			// LOCIMAGE toast hides its text and shows the sprite named after the localized path's
			// file.
			TC.ShowNotifyMessage("plain words", Color.white, 1.5f, NotificationType.KEYISTEXT);
			TC.ShowNotifyMessage("MAIN_12", Color.white, 1.5f, NotificationType.LOCTEXT);
			TC.ShowNotifyMessage("IMG_TXT_SHARE_COPYCOMPLETE", Color.white, 1.5f, NotificationType.LOCIMAGE);
			var toasts = UICommonNotification.AllNotify.ToArray();
			Assert.Equal(3, toasts.Length);
			Assert.Equal("plain words", toasts[0].LocText.ThisText.text);
			Assert.Equal(Lang("MAIN_12"), toasts[1].LocText.ThisText.text);
			Assert.False(toasts[2].LocText.gameObject.activeSelf);
			Assert.Equal(System.IO.Path.GetFileName(Lang("IMG_TXT_SHARE_COPYCOMPLETE")), toasts[2].LocImage.GetComponent<Image>().sprite.name);
			Game.Frames(30);
			// older ones rise toward one and two toast heights, the newest stays
			float[] y = toasts.Select(n => n.RTTrans.anchoredPosition.y).ToArray();
			// After 30 frames the middle toast has risen at least half its height and at most one,
			// and the oldest is twice as high.
			Assert.InRange(y[1], toasts[1].RegionTrans.sizeDelta.y / 2, toasts[1].RegionTrans.sizeDelta.y);
			Assert.Equal(2 * y[1], y[0], 3);
			Assert.Equal(0, y[2]);

			// Adding as many toasts as the pool holds neither grows the pool nor the queue: the
			// three earlier toasts are dropped, so the oldest left is "more 0".
			int total = TC.CommonNotificationPool.Total;
			for (int i = 0; i < total; i++)
				TC.ShowNotifyMessage("more " + i, Color.white, 1.5f, NotificationType.KEYISTEXT);
			Assert.Equal(total, UICommonNotification.AllNotify.Count);
			Assert.Equal(total, TC.CommonNotificationPool.Total);
			Assert.Equal("more 0", UICommonNotification.AllNotify.Peek().LocText.ThisText.text);
			Game.RunUntil(() => UICommonNotification.AllNotify.Count == 0, 10, "all closed");
			Assert.All(TC.CommonNotificationPool.GetComponentsInChildren<UICommonNotification>(true), n => Assert.False(n.gameObject.activeSelf));
		}

		// Rules the jobs rest on.

		[Fact]
		public void ClientTankRecordReadsBackWhatTankNetWriteWrote()
		{
			Menu();
			PlaySingle();
			var msg = Server.NetServer.CreateMessage();
			// Angles are kept in degrees plus 180, the form the client's view shows them in.
			var sent = new List<(uint uid, int tank, int skin, int flag, int level, FVector2 pos, float hp, bool safe, bool boost, bool dead, float[] angles)>();
			OnRoom.Do(() =>
			{
				// a flag above 127, the top level, half HP, an empty booster and angles at the wrap; a plain record; a dead tank
				var t = Server.Room.EntityArray.OfType<Tank>().Where(x => x.isBot && !x.isBoss && x.tankbody.Enabled).Take(3).ToArray();
				foreach (var x in t)
					x.booster = float.MaxValue;
				t[0].flagidx = 141;
				t[0].curLEVEL = 65;
				t[0].hp = t[0].GetMaxHP() / 2;
				t[0].booster = 0;
				t[0].isInvincibility = true;
				t[0].curAngle = MathHelper.Pi - 0.01f;
				t[0].curTurretAngle = -MathHelper.Pi / 2;
				t[0].curTargetAngle = MathHelper.Pi / 2;
				t[1].flagidx = 0;
				t[1].isInvincibility = false;
				t[2].OnDead("Tester");
				foreach (var x in t)
				{
					x.NetWrite(ref msg);
					sent.Add((x.uid, x.tankDataIdx, x.skinIdx, x.flagidx, x.curLEVEL, x.tankbody.Position, x.hp, x.isInvincibility, x.booster > 0, !x.tankbody.Enabled,
						new[] { x.curAngle, x.curTurretAngle, x.curTargetAngle }.Select(r => MathHelper.ToDegrees(r) + 180f).ToArray()));
				}
			});
			// A read buffer over the message's data, so the records are read back in the order
			// they were written.
			var buf = new NetBuffer { Data = msg.Data, LengthBits = msg.LengthBits };
			var wrecks = PrefabPreloader.preload_pooler["destroy"];
			int wrecked = wrecks.Total - wrecks.Cached;
			for (int i = 0; i < sent.Count; i++)
			{
				var e = sent[i];
				var view = TC.SpawnPlayer(0);
				view.SetMyTank(false);
				view.NetRead(ref buf, false);
				// Each record takes 160 bits, so after the third one the read position is 480.
				Assert.Equal(160 * (i + 1), (int)buf.Position);
				Assert.Equal((e.uid, e.tank, e.skin, e.flag, e.level, e.safe, e.dead), (view.uid, view.tankDataIdx, view.curSkin, view.curFlag, view.curLEVEL, view.isInvincible, view.isDead));
				Assert.Equal((e.pos.X, e.pos.Y), (view.targetPosition.x, view.targetPosition.y));
				// HP may differ by 1% of its value plus one.
				Assert.Equal(e.hp, view.hp, e.hp / 100 + 1);
				Assert.Equal(e.boost ? 1f : 0f, view.boosterGauge.fillAmount, 2);
				Assert.Equal(e.flag > 0, view.flagIcon.enabled);
				Assert.Equal(!e.dead, view.body.gameObject.activeSelf);
				// Each dead record takes one more wreck out of the destroy pool.
				Assert.Equal(wrecked += e.dead ? 1 : 0, wrecks.Total - wrecks.Cached);
				Assert.All(new[] { view.curAngle, view.curTurretAngle, view.curTargetAngle }.Select((a, k) => Turn(a, e.angles[k])), d => Assert.InRange(d, 0, 1.5f));
				PrefabPreloader.preload_pooler["player"].FastDespawn(view.gameObject);
			}
		}

		[Fact]
		public void ClientNicknameWeightsHangulAndCjkAsTwo()
		{
			Menu();
			var field = MainUI.instance.uiGamePlayInfo.inputFieldNickname;
			// Letters weigh 1, Hangul and CJK 2, capped at 14: ab plus six Hangul is 14; thirteen
			// letters plus one Hangul would be 15, so the Hangul is refused; abc한글def漢字 is 3 + 4 +
			// 3 + 4 = 14 and gh is refused.
			foreach (var (typed, kept) in new[] {
				("abcdefghijklmnopq", "abcdefghijklmn"),
				("ab가나다라마바사", "ab가나다라마바"),
				("一二三四五六七八", "一二三四五六七"),
				("abcdefghijklm가", "abcdefghijklm"),
				("abc한글def漢字gh", "abc한글def漢字") })
			{
				Type(field, typed);
				Assert.Equal(kept, field.text);
			}
			// Setting text at once is cut too, here to its first 14 characters.
			field.text = "pasted all at once, far too long";
			Assert.Equal("pasted all at ", field.text);
		}

		// zw001: a rewarded ad is offered from level 5, once per run, only with an ad loaded; a countdown declines it.
		[Fact]
		public void ClientReviveIsOfferedFromLevel5OncePerRunWithAnAdLoaded()
		{
			Menu();
			PlaySingle();
			// One frame after the result shows, no offer popup may be open, so only deaths with no
			// offer pass through this helper.
			UIResultPopup Result()
			{
				var r = Popup<UIResultPopup>();
				Game.Frames(1);
				Assert.Null(Game.Find<UICommonPopup>());
				return r;
			}
			void Retry(UIResultPopup r) { r.btnRetry.onClick.Invoke(); Connected(); }
			void DieAt(int level) { LevelUp(level); Die(); }

			// Level 4 gives no offer; at level 5 the offer's text ends with the countdown's 5, and
			// left alone it runs out into the result.
			DieAt(4);
			Retry(Result());
			DieAt(5);
			var offer = Popup<UICommonPopup>();
			Assert.EndsWith("\n5", offer.textMessageBox.text);
			Retry(Result());
			DieAt(5);
			Popup<UICommonPopup>().btnYES.onClick.Invoke();
			Connected();
			Assert.Equal(5, Me.curLEVEL);
			// A second death in the same run gets no second offer.
			Die();
			Retry(Result());
			DieAt(5);
			Popup<UICommonPopup>().btnNO.onClick.Invoke();
			var result = Result();
			// From here the ad stub's load requests fail, so the next level-5 death goes straight
			// to the result.
			Environment.SetEnvironmentVariable("TG_ADS_FAIL", "1");
			Retry(result);
			DieAt(5);
			Result();
		}
	}
}
