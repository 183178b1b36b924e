using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using GameApi;
using GooglePlayGames;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// Jobs M1-M13 from the main menu through the scene's buttons, then the rules they rest on.
	// Handlers that the first commit wires only in the inspector are pressed through their controls' persistent calls.
	public class MenuTests
	{
		/// <summary>
		/// These are read on each access, so after a restart they return whatever the new run has
		/// set.
		/// </summary>
		internal static MainUI UI => MainUI.instance;
		internal static LoginInfo Me => UserData.LastLoginInfo;
		static UserData Prefs => GameData.instance.userData;

		/// <summary>
		/// Waits up to 60 seconds for the menu, with no loading popup, sign-in status 0 and a
		/// completed share request that holds share data. It then runs 60 more frames before the
		/// test acts.
		/// </summary>
		internal static void Menu(string channel = "zw001", Action<JObject> edit = null, bool keep = false)
		{
			Game.Start(channel, edit, keep);
			Game.RunUntil(() => Game.Find<MainUI>() != null && Game.Find<UILoadingPopup>() == null && AccountManager.isLoginStatus == 0
				&& AlvaraHandler.isShareRequestCompleted && AlvaraHandlerManager.lastShareData != null, 60, "main menu");
			Game.Frames(60);
		}

		/// <summary>
		/// Fails on a hidden control instead of pressing something a player could not reach. The
		/// click is sent through the event system to the object's pointer-click handlers.
		/// </summary>
		internal static void Click(Component c)
		{
			Assert.True(c.gameObject.activeInHierarchy, c.name + " is not shown");
			ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		}

		/// <summary>
		/// Focuses the field, clears it, appends the text as typed input and then sends submit.
		/// This way the handlers bound to submitting run just as they would after a player's entry.
		/// </summary>
		static void Type(InputField field, string text)
		{
			Click(field);
			field.text = "";
			field.AppendText(text);
			ExecuteEvents.Execute(field.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
		}

		/// <summary>
		/// Waits one frame after the dialog appears, so it has been through a frame update before
		/// the test reads its fields.
		/// </summary>
		internal static T Popup<T>(Action open) where T : UIPopupDlg
		{
			open();
			Game.RunUntil(() => Game.Find<T>() != null, 10, typeof(T).Name);
			Game.Frames(1);
			return Game.Find<T>();
		}

		internal static void Closed<T>() where T : UIPopupDlg => Game.RunUntil(() => Game.Find<T>() == null, 10, typeof(T).Name + " closed");

		/// <summary>
		/// Compares the exact text of every live notification and skips null entries.
		/// </summary>
		internal static bool Toast(string text) => UICommonNotification.AllNotify.Any(n => n != null && n.LocText.ThisText.text == text);

		/// <summary>
		/// Only calls recorded after index from count. Tests therefore take Calls.Count just before
		/// the action, so calls made earlier in the run cannot satisfy the check.
		/// </summary>
		internal static bool Called(int from, string call) => AndroidDevice.Calls.Skip(from).Any(c => c.Contains(call));

		/// <summary>
		/// Sets Escape down and then up, followed by a single frame. The tests use it as the device
		/// back key.
		/// </summary>
		static void Esc()
		{
			Input.SetKey(KeyCode.Escape, true);
			Input.SetKey(KeyCode.Escape, false);
			Game.Frames(1);
		}

		// Posts to the API stand-in as another client would.
		static JObject Api(string api, object body)
		{
			using var http = new HttpClient();
			var reply = http.PostAsync("http://127.0.0.1:" + Game.ApiPort + "/api3/" + api, new StringContent(GameApiServer.Encrypt(JsonConvert.SerializeObject(body)))).Result;
			return JObject.Parse(GameApiServer.Decrypt(reply.Content.ReadAsStringAsync().Result));
		}

		/// <summary>
		/// MYINFO holds the stored row for Me's id; the tests read muid, platform, bestscore and
		/// the userdata save from it.
		/// </summary>
		static JObject MyInfo() => (JObject)Api("UserRank", new { muid = Me.userid, platform = "G" })["RESDATA"]["MYINFO"];

		/// <summary>
		/// userdata is a JSON string nested inside the JSON reply, hence the second parse.
		/// </summary>
		static JObject SavedOnServer() => JObject.Parse((string)MyInfo()["userdata"]);

		/// <summary>
		/// A missing item throws rather than returning false. A RunUntil condition that calls this
		/// therefore fails at once instead of retrying.
		/// </summary>
		static long ItemCount(JObject save, string id) => (long)save["item"].First(i => (string)i["id"] == id)["count"];

		// Binds the guest through the bind popup's QQ button (Chinese channel, login type 1).
		internal static void Bind()
		{
			// Presses the bind popup's Chinese-channel button and waits for the dialog to close,
			// sign-in to settle at status 0 and the profile root to show.
			var bind = Popup<UIBindAccountPopup>(() => Click(AccountManager.instance.loginButton));
			Click(bind.LoginBtn_zhQQ);
			Closed<UIBindAccountPopup>();
			Game.RunUntil(() => AccountManager.isLoginStatus == 0 && AccountManager.instance.profileRoot.activeSelf, 20, "bound sign-in");
		}

		[Fact]
		public void MenuM1SignInPanelGuestAndWeChatButtonsSignIn()
		{
			// With iLOGIN_SUPPORT_PLATFORM set to 0 in the channel options, the test expects the
			// sign-in panel, and a status of -1, before any button is pressed.
			Game.Start("cn", o => o["iLOGIN_SUPPORT_PLATFORM"] = 0);
			Game.RunUntil(() => Game.Find<FrontLogin>() != null, 30, "sign-in panel");
			Game.Frames(30);
			Assert.Equal(-1, AccountManager.isLoginStatus);
			int calls = AndroidDevice.Calls.Count;
			Click(Game.Find<FrontLogin>().btnLoginGuest[0]);
			Game.RunUntil(() => AccountManager.isLoginStatus == 0 && Game.Find<FrontLogin>() == null, 30, "guest sign-in");
			// A guest sign-in is expected as a unified-login device call with argument 0. The
			// guest then sees the bind button and a Player-prefixed id.
			Assert.True(Called(calls, "AlvaraOnlineUnifiedLogin(0)"));
			Assert.True(AccountManager.instance.loginButton.gameObject.activeSelf);
			Assert.Equal("Player" + Me.userid, AccountManager.instance.txtGuestID.text);
			Game.RunUntil(() => (string)MyInfo()["muid"] == Me.userid, 10, "user registered");
			string guest = Me.userid;
			// The restart keeps the API users, so signing in with the other button must give a
			// user id different from the guest's.
			Game.Start("cn", o => o["iLOGIN_SUPPORT_PLATFORM"] = 0, true);
			Game.RunUntil(() => Game.Find<FrontLogin>() != null, 30, "sign-in panel");
			Game.Frames(30);
			Click(Game.Find<FrontLogin>().btnLoginWeChat[0]);
			Game.RunUntil(() => AccountManager.isLoginStatus == 0 && Game.Find<FrontLogin>() == null, 30, "WeChat sign-in");
			Assert.Equal(AlvaraPlatformType.AlvaraWeChatPlatform, Me.platform);
			Assert.NotEqual(guest, Me.userid);
			Assert.True(AccountManager.instance.profileRoot.activeSelf);
		}

		[Fact]
		public void MenuM2BindingAGuestGivesHundredGoldOnce()
		{
			Menu("cn");
			long gold = Me.Gold;
			var bind = Popup<UIBindAccountPopup>(() => Click(AccountManager.instance.loginButton));
			// The popup shows the guest id and hides the general LoginBtn on this channel.
			Assert.Contains(Me.userid, bind.UserIDText.text);
			Assert.False(bind.LoginBtn.gameObject.activeSelf);
			Click(bind.LoginBtn_zhQQ);
			Closed<UIBindAccountPopup>();
			// Binding is expected to switch the login's platform type and return to signed-in
			// status 0.
			Game.RunUntil(() => Me.platform == AlvaraPlatformType.AlvaraWeChatPlatform && AccountManager.isLoginStatus == 0, 20, "bound");
			// The bonus is exactly 100 gold. After the relaunch below, gold is still only 100
			// higher, so the bonus is paid once.
			Assert.Equal(gold + 100, Me.Gold);
			Assert.True(Me.isBind);
			// The server row's platform letter changes to W once the bind is stored.
			Game.RunUntil(() => (string)MyInfo()["platform"] == "W", 10, "bound on server");
			Menu("cn", keep: true);
			Assert.Equal(gold + 100, Me.Gold);
			Assert.False(AccountManager.instance.loginButton.gameObject.activeSelf);
		}

		[Fact]
		public void MenuM3ProfileShowsAccountFeedbackAndLogout()
		{
			Menu("cn");
			Bind();
			var profile = Popup<UIMyStatsInfoPopup>(() => Click(AccountManager.instance.profileButton));
			Assert.EndsWith(Me.userid, profile.UserIDText.text);
			Assert.Equal(Me.lastNickName, profile.NicknameText.text);
			Assert.Equal(Me.BestKill.ToString(), profile.BestKillText.text);
			// A fresh bound account is expected to show a kill ratio of 1.
			Assert.Equal("1", profile.BestKillRatioText.text);
			Click(profile.btnUsercenter);
			// Checking Last means that no other device call may happen between the click and the
			// assert.
			Assert.EndsWith("AlvaraOnlineUserCenter()", AndroidDevice.Calls.Last());
			var feedback = Popup<UICustomerFeedbackPopup>(() => Click(profile.btnFeedback));
			Type(feedback.content, "tank stuck");
			Click(feedback.btnSend);
			Assert.EndsWith("AlvaraOnlineOnAlvaraUserFeedback(" + Me.userid + ", tank stuck)", AndroidDevice.Calls.Last());
			Closed<UICustomerFeedbackPopup>();
			// Logging out must fall back to a guest session: visitor platform, status 0, the bind
			// button shown again and the profile hidden.
			Click(profile.btnLogout);
			Closed<UIMyStatsInfoPopup>();
			Game.RunUntil(() => Me != null && Me.platform == AlvaraPlatformType.AlvaraVisitor && AccountManager.isLoginStatus == 0
				&& AccountManager.instance.loginButton.gameObject.activeSelf, 20, "back to guest");
			Assert.False(AccountManager.instance.profileRoot.activeSelf);
		}

		/// <summary>
		/// Each shop row's first child carries the cell, and view counts rows from the top of
		/// ItemsRoot. Changing the layout therefore shifts which skin each test buys.
		/// </summary>
		internal static UIShopCellItem Cell(UIShopDlg shop, int view) => shop.ItemsRoot.transform.GetChild(view).GetChild(0).GetComponent<UIShopCellItem>();

		[Theory]
		[InlineData("zw001")]
		[InlineData("cn")]
		public void MenuM4ShopBuysSkinsWithGoldAndGemsAndEquips(string channel)
		{
			// Starting from 350 gold and 40 gem, cell 2 costs 300 gold (350 to 50) and cell 4
			// costs 30 gem (40 to 10). Each purchase also equips the skin.
			Menu(channel);
			Me.Gold = 350;
			Me.Gem = 40;
			var shop = Popup<UIShopDlg>(() => Click(UI.btnShop));
			Assert.Equal("350", shop.GoldTxt.text);
			Click(Cell(shop, 2).BuyBtn);
			Assert.Equal(50, Me.Gold);
			Assert.Equal(2, Me.SelectedSkin);
			Game.RunUntil(() => SavedOnServer()["item"].Any(i => (string)i["id"] == "HaveSkin_2"), 10, "gold purchase saved on server");
			Click(Cell(shop, 4).BuyBtn);
			Assert.Equal(10, Me.Gem);
			Assert.Equal(4, Me.SelectedSkin);
			Assert.NotNull(Me.GetItem("HaveSkin_2"));
			// Equipping swaps the menu's tank model to the preloaded skin04 pooler of the selected
			// tank.
			Assert.Same(PrefabPreloader.preload_pooler[Prefs.selectedTankID + "_Tank/Skin/skin04"], UI.curTankModelPooler);
			// Cell 3 cannot be afforded with what is left. Gold and the selected skin stay the
			// same, and each channel offers its own way to get more.
			Click(Cell(shop, 3).BuyBtn);
			Assert.Equal(50, Me.Gold);
			Assert.Equal(4, Me.SelectedSkin);
			if (channel == "zw001")
				Game.RunUntil(() => Game.Find<UISharePopup>() != null, 5, "share offered for gold");
			else
				Assert.True(shop.GemPurchasePopup.activeSelf);
			// A skin already owned is re-selected through SelectableBtn. Afterward the server save
			// must list skin 4 and a gem count of 10.
			Click(Cell(shop, 2).SelectableBtn);
			Assert.Equal(2, Me.SelectedSkin);
			Game.RunUntil(() => SavedOnServer()["item"].Any(i => (string)i["id"] == "HaveSkin_4"), 10, "gem purchase saved on server");
			Assert.Equal(10, ItemCount(SavedOnServer(), "gem"));
		}

		[Theory]
		[InlineData("zw001")]
		[InlineData("cn")]
		public void MenuM5GemPacksRefusedUnpaidExchangeAndAdReward(string channel)
		{
			// Paid gem packs only start a payment device call and must leave gem and gold
			// unchanged. The cn channel first asks for a payment method.
			Menu(channel);
			Me.Gem = 25;
			long gold = Me.Gold;
			var shop = Popup<UIShopDlg>(() => Click(UI.btnShop));
			shop.ShowGetGemPopup(true);
			Func<int, UIShopGemCellItem> cell = i => shop.GemItemsRoot.transform.GetChild(i).GetComponent<UIShopGemCellItem>();
			int calls = AndroidDevice.Calls.Count;
			Click(cell(0).ItemBuyBtn);
			if (channel == "cn")
				Click(shop.btnAlipay);
			Game.Frames(10);
			Assert.True(Called(calls, channel == "cn" ? "AlvaraOnlineAlvaraDoPay(alipay" : "AlvaraOnlineDoPay(" + Me.userid));
			Assert.Equal(25, Me.Gem);
			Assert.Equal(gold, Me.Gold);
			shop.ShowGetGemPopup(true);
			// On cn, cell 3 exchanges 10 gem for 100 gold (25 to 15 gem). Cell 4 is then refused
			// with 15 gem left.
			if (channel == "cn")
			{
				Click(cell(3).ItemBuyBtn);
				Assert.Equal(15, Me.Gem);
				Assert.Equal(gold + 100, Me.Gold);
				Assert.True(Toast("兑换成功"));
				shop.ShowGetGemPopup(true);
				Click(cell(4).ItemBuyBtn);
				Assert.Equal(15, Me.Gem);
				Assert.True(Toast("钻石不足"));
			}
			else
			{
				ADRewardManager.RequestRewardAD();  // as TankClient3.Connecting does before a first match
				// On the other channel, cell 3 is a rewarded ad worth 5 gem (25 to 30). The reward
				// arrives later, so the test polls for it.
				Game.RunUntil(ADRewardManager.isLoadedAD, 10, "rewarded ad loaded");
				Click(cell(3).ItemBuyBtn);
				Game.RunUntil(() => Me.Gem == 30, 10, "ad reward");
				Assert.Equal("30", shop.GemTxt.text);
			}
		}

		[Fact]
		public void MenuM6SettingsPersistAcrossRestartAndTextsFollow()
		{
			// Sound, language, ground, controller and flag are set through the settings dialog and
			// checked again after a relaunch with the same data.
			Menu();
			var bind = Popup<UIBindAccountPopup>(() => Click(AccountManager.instance.loginButton));
			Func<string, Sprite> art = lang => Resources.Load<Sprite>("Localization/" + lang + "/img_txt_bindaccount_fb_login");
			Assert.Same(art("en"), bind.LoginTxtImage.GetComponent<Image>().sprite);
			var settings = Popup<UISettingDlg>(() => Click(UI.btnSetting));
			Assert.Equal("English", settings.currentLanguage.text);
			Click(settings.onoffMusic);
			Click(settings.onoffSfx);
			Assert.True(SoundManager.Instance.AudioSourceInst.mute);
			Assert.False(SoundManager.Instance.EnableSFX);
			// The open bind popup must swap its art to the new language while it stays on screen.
			Click(settings.nextLang);
			Assert.Equal("简体中文", settings.currentLanguage.text);
			Assert.Same(art("zh_cn"), bind.LoginTxtImage.GetComponent<Image>().sprite);
			// btnMapchange is expected to switch the menu from ground set 0 to ground set 1.
			Click(settings.btnMapchange);
			Assert.True(UI.mainGroundChanger.groundSets[1].activeSelf);
			Assert.False(UI.mainGroundChanger.groundSets[0].activeSelf);
			// Clicking the parent of the left-controller image is expected to enable that image.
			// After the restart, the choice reads back as LastControllerSetting false.
			Click(settings.controllerLeft.transform.parent);
			Assert.True(settings.controllerLeft.enabled);
			Click(settings.btnSelectFlag);
			var flag = settings.goFlagSelect.transform.GetChild(3).GetComponent<Toggle>();
			Click(flag);
			Assert.Equal("flag_03", UI.imgMainFlag.sprite.name);
			Click(settings.btnsDlgClose[2]);
			Click(settings.btnsDlgClose[0]);
			Closed<UISettingDlg>();

			Menu(keep: true);
			Assert.True(SoundManager.Instance.AudioSourceInst.mute);
			Assert.False(SoundManager.Instance.EnableSFX);
			Assert.Equal(SystemLanguage.ChineseSimplified, Prefs.LastLanguage);
			Assert.Equal("确定要退出游戏吗？", GameData.instance.GetLanguage("MAIN_01"));
			Assert.True(UI.mainGroundChanger.groundSets[1].activeSelf);
			Assert.False(Prefs.LastControllerSetting);
			Assert.Equal(3, Me.LastFlag);
			Assert.Equal("flag_03", UI.imgMainFlag.sprite.name);
			// The flag can also be changed from the menu's own flag button. Toggle 5 must become
			// LastFlag 5 and survive another relaunch.
			var main = Popup<UIFlagSelectOnMainDlg>(() => Click(UI.imgMainFlag.GetComponent<Button>()));
			Click(main.flagToggleGroup.transform.GetChild(5).GetComponent<Toggle>());
			Assert.Equal(5, Me.LastFlag);
			Assert.Equal("flag_05", UI.imgMainFlag.sprite.name);
			Menu(keep: true);
			Assert.Equal(5, Me.LastFlag);
		}

		[Fact]
		public void MenuM7FriendFoundInvitedAcceptedListedAndDeleted()
		{
			Menu("cn");
			Bind();
			const string rival = "700000001";
			Api("UserSet2", new { muid = rival, userkey = rival, platform = "W", nickname = "Rival", todayscore = 9, userdata = "" });
			Api("CNFriendSet", new { muid = rival, platform = "W", friends = new[] { Me.userid } });

			var friends = Popup<UIFriendPopup>(() => Click(UI.btnFriend));
			Game.RunUntil(() => friends.FR_Alarm.activeSelf, 10, "request badge");
			Assert.Equal("1", friends.FR_AlarmCnt.text);
			// Tab 2 holds requests, tab 1 friends and tab 0 the search, as the rows each tab
			// yields below show.
			Click(friends.TabToggles[2]);
			Game.RunUntil(() => friends.itemRoot.GetComponentsInChildren<UIFriendCellView>().Length == 1, 5, "request row");
			var row = friends.itemRoot.GetComponentInChildren<UIFriendCellView>();
			Assert.Equal("Rival", row.NickText.text);
			Click(row.CheckToggle);
			Click(friends.FRL_AgreeBtn);
			// Acceptance is read from the popup's static lastfrienddata as agree state F for the
			// rival.
			Game.RunUntil(() => UIFriendPopup.lastfrienddata.Any(f => f.friend_uid == rival && f.friend_agree_state == "F"), 10, "accepted");
			Click(friends.btnClose);
			Closed<UIFriendPopup>();
			// With one friend, the ranking strip shows a second user slot but not a third, and its
			// expanded view must list the rival.
			var strip = AccountManager.instance.rankingWindow;
			Assert.True(strip.userSimpleGO[1].activeSelf);
			Assert.False(strip.userSimpleGO[2].activeSelf);
			Click(strip.ToggleExpandSimple);
			Game.Frames(2);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<UIRankExpandCellView>(), c => c.nickname.text == "Rival");

			friends = Popup<UIFriendPopup>(() => Click(UI.btnFriend));
			Game.Frames(10);
			Click(friends.TabToggles[1]);
			Game.RunUntil(() => friends.itemRoot.GetComponentsInChildren<UIFriendCellView>().Length == 1, 5, "friend row");
			row = friends.itemRoot.GetComponentInChildren<UIFriendCellView>();
			Click(row);
			Assert.True(friends.infoRoot.activeSelf);
			Assert.Equal("Rival", friends.infoNickname.text);
			// Deleting takes three presses in this order: the delete button, the row's check
			// toggle, then FFL_linkCodeBtn. Afterward the server's friend list for Me must be
			// empty.
			Click(friends.FFL_deleteBtn);
			Click(row.CheckToggle);
			Click(friends.FFL_linkCodeBtn);
			Game.RunUntil(() => !UIFriendPopup.lastfrienddata.Any(), 10, "deleted");
			Assert.True(Toast(GameData.instance.GetLanguage("FRIEND_REMOVE_FRIEND_SUCCESS")));
			Assert.Empty(Api("CNUserFriendRank", new { muid = Me.userid })["RESDATA"]["friends"]);

			Click(friends.TabToggles[0]);
			// Search and invite are checked from the rival's side: its list must hold Me with
			// agree state A.
			Type(friends.searchID, rival);
			Game.RunUntil(() => friends.FindResult.activeSelf, 10, "found");
			Assert.Equal("Rival", friends.FR_nickname.text);
			Click(friends.FR_inviteBtn);
			Game.RunUntil(() => friends.lastSearchCompleteID == rival, 10, "invited");
			var theirs = Api("CNUserFriendRank", new { muid = rival })["RESDATA"]["friends"].Single();
			Assert.Equal(Me.userid, (string)theirs["friend_uid"]);
			Assert.Equal("A", (string)theirs["friend_agree_state"]);
		}

		[Fact]
		public void MenuM8ScoresAndAchievementsReachPlayGames()
		{
			// Opening the leaderboard and achievements is expected to authenticate with Play
			// Games. The scores and unlocks are then read back through the Play Games API.
			Menu();
			Click(UI.btnLeaderBoard);
			Click(UI.btnAchivement);
			Game.Frames(2);
			Assert.True(Social.localUser.authenticated);
			// the end of a game reports through UserData.SetLastScore (TankClient3)
			Prefs.SetLastScore(4, 321, "mine", 3);
			Prefs.SetLastScore(1, 0, "mine", 3);
			Prefs.SetLastScore(1, 0, "mine", 3);
			IScore[] total = null, last = null;
			IAchievement[] achievements = null;
			PlayGamesPlatform.Instance.LoadScores(SocialManager.GetLeaderBoardID(1), s => total = s);
			PlayGamesPlatform.Instance.LoadScores(SocialManager.GetLeaderBoardID(2), s => last = s);
			PlayGamesPlatform.Instance.LoadAchievements(a => achievements = a);
			// Each Load call reports through its callback, so the test polls until all three have
			// answered.
			Game.RunUntil(() => total != null && last != null && achievements != null, 5, "Play Games");
			Assert.Equal(321, total.Single().value);
			Assert.Equal("3", ((PlayGamesScore)last.Single()).metaData);
			Assert.Contains(achievements, a => a.id == "achievement_destroy_50" && a.completed);
			Assert.Contains(achievements, a => a.id == "achievement_mine_3" && a.completed);
			// Each unlocked achievement is also mirrored as an inventory item.
			Assert.True(UserInventory.HasItem("ACH_DESTROY_50") && UserInventory.HasItem("ACH_MINE_3"));
		}

		[Fact]
		public void MenuM8AchievementUnlocksItsLockedTankWithTheNewTankPopup()
		{
			Menu();
			var shop = Popup<UIShopDlg>(() => Click(UI.btnShop));
			Click(shop.transform.Find("Root/Tanks/tank02").GetComponent<Button>());
			var info = UI.uiGamePlayInfo;
			Assert.False(info.btnPlay.gameObject.activeSelf);
			// tank02 starts locked, and its lock message is the mine achievement's description
			// formatted with 3.
			Assert.Equal(string.Format(GameData.instance.GetLanguage("ACHIEVEMENT_MINE_DESC"), 3), info.txtLockMsg.text);
			// a match hides the main menu and ends through UserData.SetLastScore (TankClient3)
			UI.gameObject.SetActive(false);
			// Two earlier mine deaths plus this game's one make 3. The new-tank popup is expected
			// to appear once the main menu is active again.
			Me.TotalMineDeath = 2;
			Prefs.SetLastScore(1, 0, "mine", 3);
			var popup = Popup<UINewTankPopup>(() => UI.gameObject.SetActive(true));
			Assert.StartsWith("tank02 ", popup.curTankModel.name);
			Click(info.btnPlay);
			Assert.Equal("tank02", Prefs.lastPlayedTank);
		}

		[Fact]
		public void MenuM9HallOfFameListsDailyChampionsOnceADayAndByButton()
		{
			Game.Start();
			// The champion is seeded before the menu loads, so the hall of fame shown at start
			// lists it with today's date.
			Api("UserSet2", new { muid = "700000002", nickname = "Ace", nation = 2, tankskin = 3, todayscore = 42, userdata = "" });
			Game.RunUntil(() => Game.Find<UIHallOfFameDlg>() != null, 60, "hall of fame at start");
			var hall = Game.Find<UIHallOfFameDlg>();
			var item = hall.LayoutRoot.GetComponentInChildren<UIHallOfFameItem>();
			Assert.Equal("Ace", item.NickLabel.text);
			Assert.Equal(DateTime.Now.ToString("yyyy.MM.dd"), item.DateLabel.text);
			Game.RunUntil(() => item.KillLabel.text == "42", 5, "kill count");
			Click(hall.btnClose);
			Closed<UIHallOfFameDlg>();
			Menu(keep: true);
			// After a relaunch on the same day, the dialog must not open by itself; only the
			// button opens it.
			Assert.Null(Game.Find<UIHallOfFameDlg>());
			hall = Popup<UIHallOfFameDlg>(() => Click(UI.btnHallOfFame));
			Assert.Single(hall.LayoutRoot.GetComponentsInChildren<UIHallOfFameItem>());
			// a record with a short date is listed with it, before the later ones
			TankClient3.instance.SetUserDayRanks(new[] { new RANKLISTDATA.USERDAYRANK { gamedate = DateTime.Now.ToString("yyyyMMdd"), nickname = "Ace" },
				new RANKLISTDATA.USERDAYRANK { gamedate = "2017", nickname = "Old" } });
			Click(hall.btnClose);
			Closed<UIHallOfFameDlg>();
			hall = Popup<UIHallOfFameDlg>(() => Click(UI.btnHallOfFame));
			// The short-dated record sorts before today's, and its date label shows the short
			// string unchanged.
			Assert.Equal(new[] { "Old", "Ace" }, hall.LayoutRoot.GetComponentsInChildren<UIHallOfFameItem>().Select(i => i.NickLabel.text));
			Assert.Equal("2017", hall.LayoutRoot.GetComponentInChildren<UIHallOfFameItem>().DateLabel.text);
		}

		[Fact]
		public void MenuM10CouponCreditsOnceAndGiftsAtLogin()
		{
			// The coupon service is switched on before the start. A code worth 50 gold and 5 gem
			// is added once the menu is up.
			GameApiServer.CouponOpen = true;
			Menu("cn");
			GameApiServer.AddCoupon("TANK2024", 50, 5);
			long gold = Me.Gold, gem = Me.Gem;
			var coupon = Popup<UICouponPopup>(() => Click(UI.btnCoupon));
			Type(coupon.couponField, "TANK2024");
			Click(coupon.sendCoupon);
			// The result popup opens on its own after the send, so the open action is empty.
			var result = Popup<UICouponResultPopup>(() => { });
			Assert.StartsWith(GameData.instance.GetLanguage("COUPONPOP_NOTI_DESC") + " 50", result.rewardText.text);
			Assert.Equal(gold + 50, Me.Gold);
			Assert.Equal(gem + 5, Me.Gem);
			Closed<UICouponPopup>();
			coupon = Popup<UICouponPopup>(() => Click(UI.btnCoupon));
			Type(coupon.couponField, "TANK2024");
			Click(coupon.sendCoupon);
			// Reusing the code, and then sending an unknown one, must each give their toast and
			// leave gold at plus 50.
			Game.RunUntil(() => Toast("code already used"), 10, "used message");
			Type(coupon.couponField, "NOPE");
			Click(coupon.sendCoupon);
			Game.RunUntil(() => Toast("invalid code"), 10, "bad code message");
			Assert.Equal(gold + 50, Me.Gold);

			// A 7-gold gift queued for the user is paid at the next login only: plus 57 after it,
			// and still plus 57 after the following start.
			GameApiServer.AddGift(Me.userid, "gold", 7);
			Menu("cn", keep: true);
			Assert.Equal(gold + 57, Me.Gold);
			Assert.NotNull(Game.Find<UICouponResultPopup>());
			Menu("cn", keep: true);
			Assert.Equal(gold + 57, Me.Gold);
		}

		[Fact]
		public void MenuM11ShareFlowsCreditGold()
		{
			AndroidDevice.ShareIncrReward = 20;
			// The reward is reset in finally, so starts later in the run do not get the 20 gold.
			try { Menu(); } finally { AndroidDevice.ShareIncrReward = 0; }
			Assert.Equal(20, Me.Gold);
			var daily = Game.Find<UISimpleSharePopup>();
			Assert.Contains("20", daily.GoldText.text);
			int calls = AndroidDevice.Calls.Count;
			Click(daily.ShareBtn);
			Click(daily.CopyLinkBtn);
			// Both the share and copy-link buttons of the daily popup must reach the device after
			// calls was taken.
			Assert.True(Called(calls, "AlvaraShareSDKshareLink()") && Called(calls, "AlvaraShareSDKcopyShareLink()"));
			Click(daily.btnClose);
			Closed<UISimpleSharePopup>();
			Game.RunUntil(() => ItemCount(SavedOnServer(), "gold") == 20, 10, "reward saved on server");
			var share = Popup<UISharePopup>(() => Click(UI.btnShare));
			Assert.Equal("http://share.example/" + Me.userid, share.URLText.text);
			Click(share.ShareBtn);
			Assert.EndsWith("AlvaraShareSDKshareLink()", AndroidDevice.Calls.Last());

			// On cn the share button opens a photo share. The photo file must exist before
			// sharing, and a share is expected to pay 2 gold.
			Menu("cn");
			long gold = Me.Gold;
			var zh = Popup<UIZhShareMain>(() => Click(UI.btnShare));
			Game.RunUntil(() => File.Exists(Application.persistentDataPath + UIZhShareMain.kPhotoFilename), 5, "share photo");
			Click(zh.ShareBtn);
			Game.RunUntil(() => Me.Gold == gold + 2, 5, "share gold");
			Assert.Contains(AndroidDevice.Calls, c => c.EndsWith("AlvaraShareSDKsharePhoto(" + Application.persistentDataPath + UIZhShareMain.kPhotoFilename + ")"));
			Assert.True(Toast("分享成功，获得2金币"));
		}

		[Fact]
		public void MenuM12HelpBackKeyQuitAndNoticeBoard()
		{
			Menu();
			Assert.NotNull(Game.Find<UIHallOfFameDlg>());
			// Escape first closes the hall of fame that opens at start.
			Esc();
			Closed<UIHallOfFameDlg>();
			Click(UI.btnHelp);
			var masks = new List<Texture>();
			// Each of the three help steps shows its own front child and holds a mask texture;
			// Escape advances to the next step.
			for (int step = 0; step < 3; step++)
			{
				Game.Frames(2);
				Assert.True(UI.HelpScreenFront.transform.GetChild(step).gameObject.activeSelf);
				masks.Add(Assert.IsAssignableFrom<Texture2D>(UI.HelpMaskRawImage.texture));
				Esc();
			}
			Assert.False(UI.HelpScreenBack.transform.parent.gameObject.activeSelf);
			Game.Frames(2);
			Assert.All(masks, m => Assert.True(m == null));  // each step's mask shot is destroyed
			// Escape at the bare menu opens the quit confirmation with the MAIN_01 text. Pressing
			// yes is expected to make EngineLoop.Run(1, 1) return 0.
			Esc();
			var quit = Game.Find<UICommonPopup>();
			Assert.Equal(GameData.instance.GetLanguage("MAIN_01"), quit.textMessageBox.text);
			Click(quit.btnYES);
			Assert.Equal(0, EngineLoop.Run(1, 1));

			// On cn the notice button is a device call. Escape at the menu is expected to end in
			// the device quit call.
			Menu("cn");
			Assert.True(UI.btnNotice.gameObject.activeSelf);
			Click(UI.btnNotice);
			Assert.EndsWith("AlvaraGGShow()", AndroidDevice.Calls.Last());
			Esc();
			Assert.EndsWith("AlvaraOnlineOnQuit()", AndroidDevice.Calls.Last());
		}

		[Fact]
		public void MenuM13SavesAndBestScoreSurviveRestart()
		{
			Menu();
			string id = Me.userid;
			// the end of a game records and saves the score (TankClient3)
			Prefs.SetLastScore(3, 12, null, 0);
			UserData.SaveLoginData();
			TankClient3.instance.SaveDataToServer();
			Game.RunUntil(() => (int)MyInfo()["bestscore"] == 12, 10, "score on server");
			byte[] ul = File.ReadAllBytes(Path.Combine(Game.DataPath, "ul"));
			// The local ul file must not contain the user id as plain ASCII.
			Assert.DoesNotContain(id, System.Text.Encoding.ASCII.GetString(ul));
			Menu(keep: true);
			Assert.Equal(id, Me.userid);
			Assert.Equal(12, Me.BestKill);
			Assert.Equal(12, Me.TotalKill);
			Assert.Equal("12", UI.uiGamePlayInfo.textBestKill.text);
			// Another game of 5 kills keeps the best at 12 and raises the total to 17 (12 + 5).
			Prefs.SetLastScore(2, 5, null, 0);
			Assert.Equal(12, Me.BestKill);
			Assert.Equal(17, Me.TotalKill);
		}

		// Rules the jobs rest on.

		static void PushSave(long gold, long gem, int plays)
		{
			// Clones Me through JSON, so the pushed save differs only in gold, gem and play count.
			// It then overwrites the server row for the same user, as another client would.
			var save = JsonUtility.FromJson<LoginInfo>(JsonUtility.ToJson(Me));
			save.Gold = gold;
			save.Gem = gem;
			save.PlayCount = plays;
			Api("UserSet2", new { muid = Me.userid, userkey = Me.userid, platform = AccountManager.GetPlatform(), nickname = Me.lastNickName, userdata = JsonUtility.ToJson(save) });
		}

		[Fact]
		public void MenuRuleLoginMergeTakesTheRicherGuestOrLongerPlayedSave()
		{
			// A server save of 10 gold and 50 gem replaces the local one, but a later save of 5
			// and 80 does not. After binding adds 100 (110), a save with 9 plays wins despite
			// holding 1 gold and 1 gem, and the id and bound platform are kept.
			Menu("cn");
			string id = Me.userid;
			PushSave(10, 50, 0);
			Menu("cn", keep: true);
			Assert.Equal(10, Me.Gold);
			Assert.Equal(50, Me.Gem);
			PushSave(5, 80, 0);
			Menu("cn", keep: true);
			Assert.Equal(10, Me.Gold);
			Assert.Equal(50, Me.Gem);
			Bind();
			Assert.Equal(110, Me.Gold);
			PushSave(1, 1, 9);
			Menu("cn", keep: true);
			Assert.Equal(1, Me.Gold);
			Assert.Equal(9, Me.PlayCount);
			Assert.Equal(id, Me.userid);
			Assert.Equal(AlvaraPlatformType.AlvaraWeChatPlatform, Me.platform);
		}

		[Theory]
		[InlineData("zw001", SystemLanguage.German, "English", "한국어")]
		[InlineData("zw001", SystemLanguage.Korean, "한국어", "Français")]
		[InlineData("cn", SystemLanguage.Korean, "简体中文", "简体中文")]
		public void MenuRuleLanguageFollowsSystemAndSettingArrows(string channel, SystemLanguage system, string shown, string afterPrev)
		{
			Application.systemLanguage = system;
			// The system language is restored in finally, so later tests start in English.
			try { Menu(channel); } finally { Application.systemLanguage = SystemLanguage.English; }
			// By the data rows, German falls back to English on zw001, and cn stays in Simplified
			// Chinese even after the previous arrow.
			Assert.Equal(shown, GameData.instance.GetLanguage("LANGUAGE_NAME"));
			var settings = Popup<UISettingDlg>(() => Click(UI.btnSetting));
			Click(settings.prevLang);
			Assert.Equal(afterPrev, settings.currentLanguage.text);
		}

		[Fact]
		public void MenuRuleBlockedNicknamesAreReverted()
		{
			Menu();
			var nick = UI.uiGamePlayInfo.inputFieldNickname;
			string old = Me.lastNickName, shown = nick.text;
			// A mixed-case name and a non-Latin name are each expected to be reverted in the
			// field, leaving lastNickName unchanged.
			foreach (string bad in new[] { "xAdMiNx", "操你" })
			{
				Type(nick, bad);
				Assert.Equal(shown, nick.text);
				Assert.Equal(old, Me.lastNickName);
			}
			// An accepted name is stored and also replaces the guest label.
			Type(nick, "Badger");
			Assert.Equal("Badger", Me.lastNickName);
			Assert.Equal("Badger", AccountManager.instance.txtGuestID.text);
		}

		[Fact]
		public void MenuRuleShareGoldCapsResetDailyAndWeekly()
		{
			Menu("cn");
			string u = Me.userid;
			long gold = Me.Gold;
			var zh = Popup<UIZhShareMain>(() => Click(UI.btnShare));
			Action<long> share = expected => { Click(zh.ShareBtn); Game.Frames(5); Assert.Equal(expected, Me.Gold); };
			// The per-user keys hold the daily and weekly share gold and the date each count
			// started.
			PlayerPrefs.SetInt("SG" + u, 96);
			PlayerPrefs.SetInt("SGW" + u, 200);
			PlayerPrefs.SetString("SD" + u, DateTime.Today.ToString());
			PlayerPrefs.SetString("SDW" + u, DateTime.Today.AddDays(-3).ToString());
			// With the daily count at 96, one more 2-gold share is paid; a second is refused with
			// the limit toast.
			share(gold + 2);
			share(gold + 2);
			Assert.True(Toast("分享成功，今天奖励已达上限"));
			// Moving the daily date to yesterday pays again and restarts the daily count at 2.
			PlayerPrefs.SetString("SD" + u, DateTime.Today.AddDays(-1).ToString());
			share(gold + 4);
			Assert.Equal(2, PlayerPrefs.GetInt("SG" + u));
			// A weekly count of 498 refuses the share even after a new day. A week-old weekly date
			// then pays again and restarts that count at 2.
			PlayerPrefs.SetInt("SGW" + u, 498);
			PlayerPrefs.SetString("SD" + u, DateTime.Today.AddDays(-1).ToString());
			share(gold + 4);
			PlayerPrefs.SetString("SDW" + u, DateTime.Today.AddDays(-7).ToString());
			share(gold + 6);
			Assert.Equal(2, PlayerPrefs.GetInt("SGW" + u));
		}

		[Fact]
		public void MenuRuleCouponWithAWrongSignIsRefused()
		{
			Menu("cn");
			GameApiServer.AddCoupon("SIGNED", 30, 0);
			long gold = Me.Gold;
			var coupon = Popup<UICouponPopup>(() => Click(UI.btnCoupon));
			GameApiServer.CouponSignKey = "ANOTHER_KEY";
			try
			{
				Type(coupon.couponField, "SIGNED");
				Click(coupon.sendCoupon);
				Game.RunUntil(() => Toast("sign error"), 10, "sign refused");
			}
			finally { GameApiServer.CouponSignKey = "YOUR_SIGN_KEY"; }
			Assert.Equal(gold, Me.Gold);
			Click(coupon.sendCoupon);
			Game.RunUntil(() => Me.Gold == gold + 30, 10, "signed coupon");
		}
	}
}
