using System;
using System.IO;
using System.Linq;
using TGServer.Server.Commands;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SdkAdTests
	{
		static GameData Data => MonoSingletonBase<GameData>.instance;

		internal static void ToMenu(string channel)
		{
			Game.Start(channel);
			Game.RunUntil(() => Game.Find<MainUI>() != null && Game.Find<UILoadingPopup>() == null && AccountManager.isLoginStatus == 0, 60, "main menu");
		}

		// a single-player match from the play button; the server then kills the own tank as a closed connection does
		internal static void PlayAndDie()
		{
			MainUI.instance.uiGamePlayInfo.btnPlaySingle.onClick.Invoke();
			Game.RunUntil(() => TankClient3.instance.myTank != null, 60, "own tank");
			var room = ServerManager.currentServer.Room;
			room.AddDeadCommand(new DeadCommand(ServerManager.currentServer.NetServer.Connections[0], room));
			Game.RunUntil(() => Game.Find<UIResultPopup>() != null, 60, "result popup");
		}

		// stdout (where Debug.Log writes) while the action runs
		internal static string Log(Action action)
		{
			TextWriter stdout = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try { action(); }
			finally { Console.SetOut(stdout); }
			return log.ToString();
		}

		// AdMob's ad objects and the Yumi ready flag outlive EngineLoop.Reset: spend what an earlier test loaded
		internal static void SpendLoadedAds()
		{
			if (ADRewardManager.isLoadedAD()) ADRewardManager.ShowRewardAD(null);
			if (AdInterstitialManager.isLoadedAD()) AdInterstitialManager.ShowInterstitialAD();
			typeof(AdYumiInterstitialManager).GetField("isLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		}

		[Theory]
		[InlineData("zw001", false)]
		[InlineData("cn", false)]
		[InlineData("zw001", true)]
		public void SdkInterstitialAfterAdTimePlaysAndFreeGemsOnce(string channel, bool adsFail)
		{
			SpendLoadedAds();
			Environment.SetEnvironmentVariable("TG_ADS_FAIL", adsFail ? "1" : null);
			try
			{
				ToMenu(channel);
				Data.userData.PlayTimeForAD = Data.gameData.data.gameSetting.GetData("AD_TIME") - 1;
				string log = Log(() => { PlayAndDie(); Game.Frames(5); });
				Assert.Equal(!adsFail, log.Contains("HandleInterstitialClosed event received"));
				Assert.Equal(0, Data.userData.PlayTimeForAD);
				if (channel != "zw001") return;

				// free gems: the shop's rewarded-video cell
				MainUI.instance.btnShop.onClick.Invoke();
				Game.Frames(30);
				var shop = Game.Find<UIShopDlg>();
				shop.ShowGetGemPopup(true);
				string freeGem = Data.GetLanguage("SHOP_FREEGEM_ITEMNAME");
				var cell = UnityEngine.Object.FindObjectsOfType<UIShopGemCellItem>().Single(c => c.PriceTxt.text == freeGem);
				long gems = UserData.LastLoginInfo.Gem;
				cell.ItemBuyBtn.onClick.Invoke();
				Game.Frames(60);
				Assert.Equal(gems + (adsFail ? 0 : Data.alvaraShopData.dataArray.First(d => d.type == AlvaRaShopData.Type.RWDADS).rwdQuantity), UserData.LastLoginInfo.Gem);
			}
			finally { Environment.SetEnvironmentVariable("TG_ADS_FAIL", null); }
		}
	}
}
