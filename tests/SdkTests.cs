/*
 * Tests that drive the game's SDK integrations (ads, sign-in, Google Play Games, analytics and the
 * plug-in demo screens) through a running game loop, and check what reaches the fakes:
 * AndroidDevice.Calls, the console log, GoogleAnalyticsV4.Hits and the event lists. SdkAdTests
 * also holds helpers that the other classes reuse. ToMenu boots a channel to a usable main menu,
 * PlayAndDie plays one single-player match through to its result popup, Log captures what was
 * written while an action ran, and GemCell opens the shop's gem popup. The ad tests call
 * SpendLoadedAds first because ad state survives an engine reset. StopServer waits until the
 * embedded server's port is free before the next match starts a new server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using TGServer.Server.Commands;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// A1: interstitials after AD_TIME plays and the rewarded video, from the example's start; the rules they rest on
	public class SdkAdTests
	{
		/// <summary>
		/// Shortcut to the GameData singleton, also used by the login, social and analytics tests.
		/// </summary>
		internal static GameData Data => MonoSingletonBase<GameData>.instance;
		/// <summary>
		/// A captured log that contains this line is how the tests know an interstitial was shown
		/// and closed.
		/// </summary>
		const string Closed = "HandleInterstitialClosed event received";

		/// <summary>
		/// With keepData true, Game.Start keeps the user's saved data across the restart, which the
		/// across-restarts test needs so its play count survives.
		/// </summary>
		internal static void ToMenu(string channel, bool keepData = false)
		{
			Game.Start(channel, null, keepData);
			// All three conditions must hold, because the menu object exists before the loading
			// popup closes and before sign-in settles; the wait gives up after 60 seconds.
			Game.RunUntil(() => Game.Find<MainUI>() != null && Game.Find<UILoadingPopup>() == null && AccountManager.isLoginStatus == 0, 60, "main menu");
		}

		// the embedded server outlives EngineLoop.Reset and frees its port a little after it is stopped
		internal static void StopServer(Action stop)
		{
			// With no server running there is nothing to wait on, and stop is not called at all.
			if (ServerManager.currentServer == null) return;
			// The NetServer is captured before stop runs, because ServerManager.ServerStop sets
			// currentServer to null.
			var server = ServerManager.currentServer.NetServer;
			stop();
			Game.RunUntil(() => server.Status == Lidgren.Network.NetPeerStatus.NotRunning, 5, "server stop");
		}

		// a single-player match from the play button; the server then kills the own tank as for a closed connection
		internal static void PlayAndDie()
		{
			// A server left over from an earlier match is shut down first, so the play button
			// starts a fresh one on a free port.
			StopServer(ServerManager.ServerStop);
			MainUI.instance.uiGamePlayInfo.btnPlaySingle.onClick.Invoke();
			Game.RunUntil(() => TankClient3.instance.myTank != null, 60, "own tank");
			var room = ServerManager.currentServer.Room;
			// Connections[0] is taken to be this single player's own connection, so the queued
			// death hits the player's tank.
			room.AddDeadCommand(new DeadCommand(ServerManager.currentServer.NetServer.Connections[0], room));
			Game.RunUntil(() => Game.Find<UIResultPopup>() != null, 60, "result popup");
		}

		// what Debug.Log wrote (stdout) while the action ran
		internal static string Log(Action action)
		{
			// The real writer is saved so that the finally block can put it back even when the
			// action throws, for example on a RunUntil timeout.
			TextWriter stdout = Console.Out;
			var log = new StringWriter();
			// The capture buffer is wrapped in a synchronized writer so that writes from more than
			// one thread do not interleave inside the StringWriter.
			Console.SetOut(TextWriter.Synchronized(log));
			try { action(); }
			finally { Console.SetOut(stdout); }
			return log.ToString();
		}

		// AdMob's ad objects and the Yumi ready flag outlive EngineLoop.Reset: spend what an earlier test loaded
		static void SpendLoadedAds()
		{
			// Showing an ad that is already loaded uses it up, so the next test starts with
			// nothing loaded. The null callback discards the reward.
			if (ADRewardManager.isLoadedAD()) ADRewardManager.ShowRewardAD(null);
			if (AdInterstitialManager.isLoadedAD()) AdInterstitialManager.ShowInterstitialAD();
			// The Yumi flag is a private static field, so it is cleared through reflection.
			typeof(AdYumiInterstitialManager).GetField("isLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		}

		// a cell of the shop's gem popup (the popup a skin bought without enough gems opens)
		internal static UIShopGemCellItem GemCell(Func<UIShopGemCellItem, bool> which)
		{
			MainUI.instance.btnShop.onClick.Invoke();
			// Thirty frames let the shop dialog open before the gem popup is asked for.
			Game.Frames(30);
			Game.Find<UIShopDlg>().ShowGetGemPopup(true);
			// First throws if no cell matches, so a wrong selector fails here rather than later.
			return UnityEngine.Object.FindObjectsOfType<UIShopGemCellItem>().First(which);
		}

		[Theory]
		[InlineData("zw001", false)]
		[InlineData("cn", false)]
		[InlineData("zw001", true)]
		public void SdkInterstitialAfterAdTimePlaysAndFreeGemsOnce(string channel, bool adsFail)
		{
			SpendLoadedAds();
			// The test expects no closed interstitial and no reward when TG_ADS_FAIL is "1".
			// Setting the variable to null removes it, and the finally block always does that.
			Environment.SetEnvironmentVariable("TG_ADS_FAIL", adsFail ? "1" : null);
			try
			{
				ToMenu(channel);
				// The count is set one short of AD_TIME so that this single match reaches it. For
				// example, with AD_TIME 3 the count is 2 and the match makes it 3.
				Data.userData.PlayTimeForAD = Data.gameData.data.gameSetting.GetData("AD_TIME") - 1;
				// The five extra frames give the close event time to be logged.
				Assert.Equal(!adsFail, Log(() => { PlayAndDie(); Game.Frames(5); }).Contains(Closed));
				// Only zw001 offers the free-gem cell, so the cn case stops after the interstitial
				// check.
				if (channel != "zw001") return;
				string freeGem = Data.GetLanguage("SHOP_FREEGEM_ITEMNAME");
				var cell = GemCell(c => c.PriceTxt.text == freeGem);
				long gems = UserData.LastLoginInfo.Gem;
				cell.ItemBuyBtn.onClick.Invoke();
				Game.Frames(60);
				// The balance must rise by exactly the rwdQuantity of the single RWDADS shop row,
				// or by nothing when ads fail.
				Assert.Equal(gems + (adsFail ? 0 : Data.alvaraShopData.dataArray.Single(d => d.type == AlvaRaShopData.Type.RWDADS).rwdQuantity), UserData.LastLoginInfo.Gem);
			}
			finally { Environment.SetEnvironmentVariable("TG_ADS_FAIL", null); }
		}

		[Fact]
		public void SdkRewardCallbackOnceWithRewardOrNull()
		{
			SpendLoadedAds();
			ToMenu("zw001");
			var first = new List<Reward>();
			ADRewardManager.ShowRewardAD(first.Add);        // nothing loaded: null at once
			// A list holding one null shows that the callback ran exactly once, with no reward.
			Assert.Equal(new Reward[] { null }, first);
			ADRewardManager.RequestRewardAD();
			Game.RunUntil(ADRewardManager.isLoadedAD, 5, "rewarded video");
			// The first list is emptied so that only the next show is counted against it.
			first.Clear();
			var second = new List<Reward>();
			ADRewardManager.ShowRewardAD(first.Add);
			ADRewardManager.ShowRewardAD(second.Add);       // while the first plays: null at once
			Game.Frames(5);
			// The first caller got exactly one reward, worth 1.
			Assert.Equal(1, Assert.Single(first).Amount);
			Assert.Equal(new Reward[] { null }, second);
			ADRewardManager.RequestRewardAD();             // a later video rewards its own caller only
			Game.RunUntil(ADRewardManager.isLoadedAD, 5, "rewarded video");
			ADRewardManager.ShowRewardAD(second.Add);
			Game.Frames(5);
			// The first callback is not called again by a later video.
			Assert.Single(first);
			// Second holds the null from its refused show, then a real reward.
			Assert.Equal(2, second.Count);
			Assert.NotNull(second[1]);
		}

		[Fact]
		public void SdkInterstitialEveryAdTimePlaysAcrossRestarts()
		{
			SpendLoadedAds();
			ToMenu("zw001");
			int adTime = Data.gameData.data.gameSetting.GetData("AD_TIME");
			var shown = new List<bool>();
			// Plays run from 1 to AD_TIME + 1, which is one play beyond the point where the ad is
			// due.
			for (int play = 1; play <= adTime + 1; play++)
			{
				if (play == adTime) ToMenu("zw001", true);    // the count is kept over a restart
				shown.Add(Log(() => { PlayAndDie(); Game.Frames(5); }).Contains(Closed));
				// The result popup's home button ends the match, and StopServer waits until that
				// match's server is down.
				StopServer(Game.Find<UIResultPopup>().btnHome.onClick.Invoke);
			}
			// Only the AD_TIME-th play shows an ad, so the count resets after a showing. With
			// AD_TIME 3 the expected sequence is false, false, true, false.
			Assert.Equal(Enumerable.Range(1, adTime + 1).Select(play => play == adTime), shown);
		}
	}

	// the sign-in reply "<LoginInfo JSON>;<platform>" as AccountManager splits it
	public class SdkLoginTests
	{
		[Fact]
		public void SdkLoginReplySplitsIntoLoginInfoAndPlatform()
		{
			SdkAdTests.ToMenu("zw001");
			foreach (var (reply, platform, name) in new[] {
				("{\"userid\":\"701\",\"username\":\"Tom;Jerry\",\"user_sgkey\":\"k701\"};3", AlvaraPlatformType.AlvaraWeChatPlatform, "Tom;Jerry"),
				("{\"userid\":\"702\",\"username\":\"Ann\",\"user_sgkey\":\"k702\"};0", AlvaraPlatformType.AlvaraVisitor, "Player702"),
				("{\"userid\":\"703\",\"username\":\"Bo\",\"user_sgkey\":\"k703\"};x", AlvaraPlatformType.AlvaraChennelPlatform, "Bo") })
			{
				// Characters 11 to 13 of each reply are the userid digits, for example "701".
				string id = reply.Substring(11, 3);
				// The reply is delivered the way the device delivers it, as a message to the
				// _AndroidCallback object.
				AndroidDevice.SendMessage("_AndroidCallback", "_cbAlvaraOnlineLoginCallbackResult", reply);
				Game.RunUntil(() => UserData.LastLoginInfo.userid == id && AccountManager.isLoginStatus == 0, 30, reply);
				// The expected tuples show three rules: a semicolon inside the username is kept, a
				// visitor (platform 0) is renamed Player plus its id, and a platform that is not a
				// number maps to AlvaraChennelPlatform.
				Assert.Equal((platform, name, "k" + id), (UserData.LastLoginInfo.platform, UserData.LastLoginInfo.username, UserData.LastLoginInfo.user_sgkey));
			}
		}
	}

	// A2: Google Play Games behind SocialManager
	public class SdkSocialTests
	{
		[Fact]
		public void SdkPlayGamesSignsInReportsAndLoads()
		{
			// Signing out first makes the game start perform the sign-in.
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			SdkAdTests.ToMenu("zw001");
			Game.RunUntil(() => Social.localUser.authenticated, 5, "sign-in");
			SdkAdTests.Data.userData.SetLastScore(4, 4321, "", 3);     // the end of a game: both boards, the 50-kill achievement
			SPLeaderboardScoreData board = null;
			IAchievement[] achievements = null;
			// The scores are loaded straight from the GPGS wrapper for leaderboard 2, as the
			// global all-time top 10.
			new SocialPlayformGPGS().LoadScore(SocialManager.GetLeaderBoardID(2), SPStartPosition.TopScores, 10, UserScope.Global, TimeScope.AllTime, d => board = d);
			SocialManager.Instance.LoadAchievements(a => achievements = a);
			Game.RunUntil(() => board != null && achievements != null, 5, "scores and achievements");
			SPScore best = Assert.Single(board.Scores);
			// The single entry carries the reported score, the player's name and the metadata "3".
			Assert.Equal((4321L, "Player", "3"), (best.value, best.userName, best.metadata));
			Assert.Contains(achievements, a => a.id == "achievement_destroy_50" && a.completed);
		}
	}

	// A3: analytics calls of the start, the shop and a match
	public class SdkAnalyticsTests
	{
		[Theory]
		[InlineData("zw001")]
		[InlineData("cn")]
		public void SdkAnalyticsReachTheirServices(string channel)
		{
			// The three fake sinks are static, so they are cleared before each case.
			GoogleAnalyticsV4.Hits.Clear();
			TalkingDataPlugin.Events.Clear();
			Partytrack.Events.Clear();
			bool zw = channel == "zw001";
			SdkAdTests.ToMenu(channel);
			// Partytrack gets the start event only on zw001, and TalkingData gets its session and
			// exception events only on cn.
			Assert.Equal(zw ? new[] { "start 0" } : new string[0], Partytrack.Events);
			Assert.Equal(zw ? new string[0] : new[] { "session zy005", "exceptions True" }, TalkingDataPlugin.Events);
			var pack = SdkAdTests.GemCell(c => c.QuantityTxt.text.StartsWith("60"));
			// While PayAnswersPaid is set, the fake device reports the purchase as paid. The
			// finally block clears the flag even if the purchase throws.
			AndroidDevice.PayAnswersPaid = true;
			try
			{
				pack.ItemBuyBtn.onClick.Invoke();
				// On cn, the purchase also needs the Alipay choice.
				if (!zw) Game.Find<UIShopDlg>().btnAlipay.onClick.Invoke();
				Game.Frames(10);
			}
			finally { AndroidDevice.PayAnswersPaid = false; }
			if (zw) Assert.StartsWith("payment com.lorvoro.clashtank.gem60 x1 ", Partytrack.Events.Last());
			else Assert.StartsWith("event ProductBuy/productId = gem60 ", TalkingDataPlugin.Events.Last());
			SdkAdTests.PlayAndDie();
			SdkAdTests.StopServer(Game.Find<UIResultPopup>().btnHome.onClick.Invoke);
			// The expected screens and events follow the order of start, shop, match, death and
			// home. The Select cuts the last path segment off the 01.INGAME/03 play-time hit,
			// because that value varies from run to run.
			Assert.Equal(new[] { "screen MAINMENU", "screen SHOP", "screen GAMEPLAY_SINGLE", "event GamePlay/Offline/" + SdkAdTests.Data.userData.selectedTankID + "/0",
				"event 01.INGAME/01.DEAD_LEVEL/AVERAGE/1", "event 01.INGAME/03.PLAY_TIME/COUNT", "event 02.RESULT/02.BTN_MAIN/COUNT/0", "screen MAINMENU" },
				GoogleAnalyticsV4.Hits.Select(h => h.StartsWith("event 01.INGAME/03") ? h.Substring(0, h.LastIndexOf('/')) : h));
		}
	}

	// A4: the plug-in demo and test screens on their own scene, and the local push plug-in
	public class SdkDemoTests
	{
		/// <summary>
		/// A scene that holds only the plug-in managers, listeners and demo objects.
		/// TestAlvaRaAndroidTest gets its button template and popup wired by path.
		/// </summary>
		const string Scene = @"[
			{ ""name"": ""AlvaraHandlerManager"", ""components"": [ { ""type"": ""AlvaraHandlerManager"" } ] },
			{ ""name"": ""Receivers"", ""components"": [ { ""type"": ""WelsaLiaBannerManager"" } ] },
			{ ""name"": ""AdYuMiManager"", ""components"": [ { ""type"": ""AdYuMiManager"" } ] },
			{ ""name"": ""AlvaraPromoManager"", ""components"": [ { ""type"": ""AlvaraPromoManager"" } ] },
			{ ""name"": ""Listeners"", ""components"": [ { ""type"": ""WelsaLiaBannerEventListener"" }, { ""type"": ""AdYuMiEventListener"" }, { ""type"": ""AlvaraPromoEventListener"" } ] },
			{ ""name"": ""BannerDemo"", ""components"": [ { ""type"": ""WelsaLiaBannerUnity3dPluginsDemo"" } ] },
			{ ""name"": ""VideoDemo"", ""components"": [ { ""type"": ""WelsaLiaUnity3dPluginsDemo"" } ] },
			{ ""name"": ""PromoDemo"", ""components"": [ { ""type"": ""AlvaraPromoUnity3dPluginsDemo"" } ] },
			{ ""name"": ""_AndroidCallback"", ""components"": [ { ""type"": ""_AndroidCallback"" },
				{ ""type"": ""TestAlvaRaAndroidTest"", ""fields"": { ""BtnItemGO"": { ""path"": ""BtnItem"" }, ""Popup"": { ""path"": ""Popup"" } } } ],
			  ""children"": [
				{ ""name"": ""BtnItem"", ""active"": false, ""components"": [ { ""type"": ""Button"" } ], ""children"": [ { ""name"": ""Text"", ""components"": [ { ""type"": ""Text"" } ] } ] },
				{ ""name"": ""Popup"", ""active"": false, ""components"": [ { ""type"": ""TestAlvaRaPopup"", ""fields"": { ""ArgItemGO"": { ""path"": ""Popup/ArgItem"" } } } ],
				  ""children"": [ { ""name"": ""Scroll View"", ""components"": [ { ""type"": ""ScrollRect"" } ] },
					{ ""name"": ""ArgItem"", ""active"": false, ""children"": [ { ""name"": ""ArgName"", ""components"": [ { ""type"": ""Text"" } ] },
						{ ""name"": ""InputField"", ""components"": [ { ""type"": ""InputField"" } ] } ] } ] } ] } ]";

		static void Press(string demo, string label)
		{
			// The label is marked as clicked, and then the demo's OnGUI is run once so that this
			// pass handles the press. Two frames let any replies arrive.
			GUI.Click(label);
			GameObject.Find(demo).SendMessage("OnGUI");
			Game.Frames(2);
		}

		[Fact]
		public void SdkDemoScreensReachTheirPlugins()
		{
			// The engine is reset so that the demo scene is loaded on its own.
			EngineLoop.Reset();
			string file = Path.Combine(Path.GetTempPath(), "tg-sdk-demos.scene.json");
			File.WriteAllText(file, Scene);
			// The scene file is registered under index 90 and then loaded by that index.
			SceneManager.RegisterScene(90, "sdk-demos", file);
			SceneManager.LoadScene(90);
			Game.Frames(2);
			// The call list is cleared so that only this test's device calls are checked.
			AndroidDevice.Calls.Clear();
			string log = SdkAdTests.Log(() =>
			{
				Press("BannerDemo", "init interstital");
				Press("BannerDemo", "present interstital");
				Press("VideoDemo", "play video");
				Press("PromoDemo", "device init");
				Press("PromoDemo", "get TaskList");
			});
			foreach (string reply in new[] { "interstital, DidReceive", "interstital, DismissScreen", "video, reward", "push plat init success", "push plat TaskList success" })
				Assert.Contains(reply, log);

			var test = UnityEngine.Object.FindObjectOfType<TestAlvaRaAndroidTest>();
			var buttons = test.Grid.GetComponentsInChildren<Button>();
			// Nineteen buttons are expected on the test screen's grid.
			Assert.Equal(19, buttons.Length);
			foreach (Button button in buttons)      // each field typed as its parameter's type
			{
				button.onClick.Invoke();
				Game.Frames(1);
				// Each parameter's input is filled according to its type: "2" for int, "True" for
				// bool, and otherwise the first letter of the parameter's name. This is why the
				// checks below expect calls such as AlvaraOnlineUnifiedLogin(2) and
				// AlvaraOnlineOnAlvaraUserFeedback(t, c).
				foreach (var p in typeof(_AndroidCallback).GetMethod(button.name).GetParameters())
					test.Popup.Grid.transform.Find(p.Name + "/InputField").GetComponent<InputField>().text = p.ParameterType == typeof(int) ? "2" : p.ParameterType == typeof(bool) ? "True" : p.Name.Substring(0, 1);
				test.Popup.CloseBtn.onClick.Invoke();
				Game.Frames(2);
			}
			LocalPushPlugin.SetLocalPush(7, "fuel", TimeSpan.FromMinutes(1));
			// Each button must have produced a MainActivity call named after the button without
			// its first character.
			Assert.All(buttons, b => Assert.Contains(AndroidDevice.Calls, c => c.StartsWith("com.alvara.ClashTank.main.MainActivity." + b.name.Substring(1) + "(")));
			foreach (string call in new[] { "AlvaraOnlineOnAlvaraUserFeedback(t, c)", "AlvaraOnlineUnifiedLogin(2)", "AlvaraShareSDKsetShareDebug(True)" })
				Assert.Contains("com.alvara.ClashTank.main.MainActivity." + call, AndroidDevice.Calls);
			// The one-minute delay reaches the device as 60000, in milliseconds.
			Assert.Equal("net.lorvoro.plugin.WLocalPush.SetLocalPush(7, fuel, 60000)", AndroidDevice.Calls.Last());
		}
	}
}
