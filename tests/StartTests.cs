/*
 * Starts the game for each listed channel, waits for the main menu, then checks that channel's id,
 * user id, Android tracking code and language.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Theory]
		[InlineData("zw001")]
		[InlineData("cn")]
		public void StartReachesTheMainMenuSignedIn(string channel)
		{
			Game.Start(channel);
			// Waits until MainUI exists, no UILoadingPopup remains and isLoginStatus reads 0, with
			// 60 as RunUntil's limit.
			Game.RunUntil(() => Game.Find<MainUI>() != null && Game.Find<UILoadingPopup>() == null && AccountManager.isLoginStatus == 0, 60, "main menu");
			// Every channel except zw001, here cn, expects the second value in each of these
			// checks.
			Assert.Equal(channel == "zw001" ? "zw001" : "zy005", FrontEnd.CHANNELOPTIONS.sZYID);
			Assert.False(string.IsNullOrEmpty(UserData.LastLoginInfo.userid));
			Assert.Equal(channel == "zw001" ? "UA-XXXXXXXX-1" : "UA-XXXXXXXX-3", GoogleAnalyticsV4.s_androidTrackingCode);
			Assert.Equal(channel == "zw001" ? SystemLanguage.English : SystemLanguage.ChineseSimplified, GameData.instance.currentLanguage);
		}
	}
}
