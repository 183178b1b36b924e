using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.MenuTests;

namespace Tests
{
	// Popup controls that only their prefab's persistent calls wire, pressed as a player would
	// (the settings, flag, profile and share controls are pressed in MenuTests M3, M6 and M11).
	public class PopupControlTests
	{
		[Fact]
		public void ProfileSwitchUserButtonReachesTheDevice()
		{
			Menu("cn");
			Bind();
			var profile = Popup<UIMyStatsInfoPopup>(() => Click(AccountManager.instance.profileButton));
			int calls = AndroidDevice.Calls.Count;
			Click(profile.btnSwitchUser);
			Assert.True(Called(calls, "AlvaraOnlineOnAlvaraSwitchUser()"));
			Closed<UIMyStatsInfoPopup>();  // by the new sign-in
		}

		[Fact]
		public void ShopTankButtonSelectsTheTankAndShareForGoldOpensSharing()
		{
			Menu();
			var shop = Popup<UIShopDlg>(() => Click(UI.btnShop));
			Popup<UISharePopup>(() => Click(shop.Root.Find("btnShareForGold")));
			Click(shop.Root.Find("Tanks/tank01"));
			Assert.Equal("tank01", GameData.instance.userData.selectedTankID);
			Assert.Same(PrefabPreloader.preload_pooler["tank01_" + GameData.instance.tankSkinData.dataArray[Me.SelectedSkin].texturePath], UI.curTankModelPooler);
			Assert.True(UI.curTankModel.activeInHierarchy);
			Closed<UIShopDlg>();
		}

		[Fact]
		public void FreeGemsRewardAddsGemsAndClosesTheCoinOverlay()
		{
			Menu();
			ADRewardManager.RequestRewardAD();  // as TankClient3.Connecting does before a first match
			Game.RunUntil(ADRewardManager.isLoadedAD, 10, "rewarded ad loaded");
			Me.Gem = 0;
			var shop = Popup<UIShopDlg>(() => Click(UI.btnShop));
			Click(Cell(shop, 4).BuyBtn);  // a gem skin without the gems opens the gem popup
			string free = GameData.instance.GetLanguage("SHOP_FREEGEM_ITEMNAME");
			var cell = shop.GemItemsRoot.GetComponentsInChildren<UIShopGemCellItem>().First(c => c.PriceTxt.text == free);
			string log = SdkAdTests.Log(() =>
			{
				Click(cell.ItemBuyBtn);
				Game.RunUntil(() => Me.Gem > 0 && !shop.ObtainCoinRoot.activeSelf, 10, "coins landed");
			});
			Assert.Equal(GameData.instance.alvaraShopData.dataArray.Single(d => d.type == AlvaRaShopData.Type.RWDADS).rwdQuantity, Me.Gem);
			Assert.DoesNotContain("Exception", log);
		}
	}
}
