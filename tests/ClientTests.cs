using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using TGDataCommon;
using TGServer.Libary;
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
		static TankClient3 TC => TankClient3.instance;
		static TankPlayer2 Me => TC.myTank;
		static LoginInfo Login => UserData.LastLoginInfo;
		static GameServer Server => ServerManager.currentServer;
		static string Lang(string key) => GameData.instance.GetLanguage(key);
		readonly int singlePort = GameServer.singleServerPort;

		public void Dispose()
		{
			ServerManager.ServerStop();
			MasterServer.Stop();
			GameServer.singleServerPort = singlePort;
			Environment.SetEnvironmentVariable("TG_ADS_FAIL", null);
		}

		static void Menu(string channel = "zw001", Action<JObject> edit = null)
		{
			UICommonNotification.AllNotify.Clear();
			PrefabPreloader.isPreloading = false;
			Game.Start(channel, edit);
			Game.RunUntil(() => Game.Find<MainUI>() != null && Game.Find<UILoadingPopup>() == null && AccountManager.isLoginStatus == 0 && PrefabPreloader.isPreloading, 60, "main menu");
			GameServer.singleServerPort = FreePort();
		}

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

		// Waits, in real time, until the client has logged in and shows the own tank.
		static void Connected()
		{
			EngineLoop.FixedDelta = 0;
			Game.RunUntil(() => Me != null && !TC.isConnecting && TC.clientStat == ClientStat.LOGIN_SUCCESS, 20, "own tank");
			EngineLoop.FixedDelta = 1 / 30f;
		}

		static void PlaySingle()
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
			public override void Run() { try { act(); } finally { done.Set(); } }
			public static void Do(Action act)
			{
				var c = new OnRoom(act);
				Server.Room.AddDeadCommand(c);
				Assert.True(c.done.Wait(5000), "room thread");
			}
		}

		static Tank ServerTank(uint uid) => (Tank)Server.Room.EntityArray[uid];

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

		static void Type(InputField field, string text)
		{
			ExecuteEvents.Execute(field.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			field.text = "";
			field.AppendText(text);
		}

		static void Submit(InputField field) => ExecuteEvents.Execute(field.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);

		// Raises the own tank to the level through the server's EXP rule and waits for the client to show it.
		static void LevelUp(int level)
		{
			var rows = TC.GameDataContainer.levelNewData;
			OnRoom.Do(() => { var t = ServerTank(TC.readyMyUID); t.GetEXP(Enumerable.Range(t.curLEVEL, level - t.curLEVEL).Sum(l => rows[l].needEXP)); });
			Game.RunUntil(() => Me.curLEVEL == level, 10, "level " + level);
		}

		static void Die() => OnRoom.Do(() => ServerTank(TC.readyMyUID).OnDead("Tester"));

		[Fact]
		public void ClientSinglePlayerMatchStartsFromTheMainMenu()
		{
			Menu();
			MainUI.instance.uiGamePlayInfo.btnPlaySingle.onClick.Invoke();
			Assert.Equal(Lang("LOADING_01"), Popup<UILoadingPopup>().textMessageBox.text);
			Assert.NotNull(Server);
			Connected();

			Assert.Null(Game.Find<UILoadingPopup>());
			Assert.Equal(Login.lastNickName, Me.NickName);
			Assert.Equal(GameData.instance.GetSelectedTankIndex(), Me.tankDataIdx);
			var others = TC.GameStatePlayer.Values.Where(t => t != Me).ToList();
			Assert.NotEmpty(others);
			Assert.All(others, t => Assert.True(ServerTank(t.uid).isBot && t.gameObject.activeInHierarchy));
			Game.RunUntil(() => others.Any(t => t.NickName == Server.Room.PlayerNameArray[t.uid]), 10, "bot names");
			Game.RunUntil(() => !MainUI.instance.gameObject.activeSelf, 10, "main menu hidden");
			Assert.True(TC.Ingame.activeInHierarchy && TC.gameCam.activeSelf);
			var sound = SoundManager.Instance;
			Assert.Same(sound.AudioDatas[6], sound.AudioSourceInst.clip);
			Assert.True(sound.AudioSourceInst.isPlaying);
		}
	}
}
