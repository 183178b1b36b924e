/*
 * Fills a player stats popup and drives account actions from it. Open formats the ID, nickname,
 * best kills and rank, loads the profile picture and then shows the dialog. AwakeLogic sets button
 * visibility from the channel options and hooks platform login and binding success, so a user
 * switch closes the popup. Logout takes one of three paths by channel options, and only the
 * asynchronous path waits for OnLogoutSuccess or OnLogoutFail before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class UIMyStatsInfoPopup : UIPopupDlg
{
	/// <summary>
	/// Static, so every instance shares it; Open and Close clear it, and only the asynchronous
	/// logout path sets it.
	/// </summary>
	public static bool logoutLaunched = false;
	
	public Image ProfilePic;
	public Text UserIDText;
	public Text NicknameText;
	public Text BestKillText;
	public Text BestKillRatioText;
	public Button btnFeedback;
	public Button btnUsercenter;
	public Button btnSwitchUser;
	public Button btnLogout;
	private void CheckUIBtnActiveByAlvaRaChannel()
	{
		btnFeedback.gameObject.SetActive(FrontEnd.CHANNELOPTIONS.bUSERFEEDBACK);
		btnUsercenter.gameObject.SetActive(FrontEnd.CHANNELOPTIONS.bUSERCENTER);
		btnSwitchUser.gameObject.SetActive(FrontEnd.CHANNELOPTIONS.bSWITCHUSER);
	}
	public override void AwakeLogic()
	{
		base.AwakeLogic();
		
		AlvaraHandlerManager.platformBindingSuccessWithUserInfo += onSwitchUserSuccess;
		AlvaraHandlerManager.platformLoginSuccessWithUserInfo += onSwitchUserSuccess;
		
		CheckUIBtnActiveByAlvaRaChannel();
		
		btnLogout.onClick.AddListener(Logout);
	}
	public void Open(string userID, string nickname, int bestKill, string totalServerRank, string picture)
	{
		logoutLaunched = false;

		// TryParse writes 0 on failure, so the fallback below restores 10001. Any rank above
		// 10000, parsed or not, is shown as "10000+" (e.g. "12345" or "abc"), while "42" is shown
		// as is.
		ulong rankNum = 10001;
		if(!ulong.TryParse(totalServerRank, out rankNum))
		{
			rankNum = 10001;
		}

		// IDs longer than 15 characters are cut to their first 9, so a 16-character ID shows only
		// 9 characters.
		if(userID.Length > 15)
		{
			userID = userID.Substring(0, 9);
		}
		UserIDText.text = string.Format("{0} {1}", GameData.instance.GetLanguage("MYSTATINFO_USERID"), userID);
		NicknameText.text = nickname;
		BestKillText.text = bestKill.ToString();
		if(rankNum > 10000)
			totalServerRank = "10000+";
		BestKillRatioText.text = totalServerRank;

		WebImageCache.GetSprite(picture, ref ProfilePic);
		base.Open();
	}

	private void Logout()
	{
		if(FrontEnd.CHANNELOPTIONS.iLOGIN_SUPPORT_PLATFORM == 1 || FrontEnd.CHANNELOPTIONS.iLOGIN_SUPPORT_PLATFORM == 2)
		{
            AlvaraHandler.Logout ();
			if (!FrontEnd.CHANNELOPTIONS.bFLOATINGMENU)
            {
                UserData.ResetLoginInfo ();
                AlvaraHandler.GuestLogin ();
            }
        }
        else
        {
            if(FrontEnd.CHANNELOPTIONS.bLOGOUT)
            {
                // Removing the handlers before adding them keeps repeated taps from attaching them
                // twice.
                AlvaraHandlerManager.platformLogoutSuccess -= OnLogoutSuccess;
                AlvaraHandlerManager.platformLogoutFail -= OnLogoutFail;
                AlvaraHandlerManager.platformLogoutSuccess += OnLogoutSuccess;
                AlvaraHandlerManager.platformLogoutFail += OnLogoutFail;
                
                logoutLaunched = true;

                AlvaraHandler.Logout ();
                // Returns without calling Close, so the popup stays open until the platform
                // reports success or failure.
                return;
            }
            else
            {
                UserData.DeleteLoginData();
                SceneManager.LoadScene("main");
            }
        }
		
		Close();
	}

	private void OnLogoutSuccess()
	{
		// Both handlers are detached first so one logout result is handled only once; then saved
		// login data is cleared and the main scene reloads.
		AlvaraHandlerManager.platformLogoutSuccess -= OnLogoutSuccess;
		AlvaraHandlerManager.platformLogoutFail -= OnLogoutFail;
		
		UserData.DeleteLoginData();
		SceneManager.LoadScene("main");
		Close();
	}
	
	private void OnLogoutFail(string error)
	{
		// On failure the popup stays open and only the pending indicator is hidden.
		MainUI.ShowUIPending(false);
		
		AlvaraHandlerManager.platformLogoutSuccess -= OnLogoutSuccess;
		AlvaraHandlerManager.platformLogoutFail -= OnLogoutFail;
	}

	public override bool Close ()
	{
		logoutLaunched = false;

		AlvaraHandlerManager.platformBindingSuccessWithUserInfo -= onSwitchUserSuccess;
        AlvaraHandlerManager.platformLoginSuccessWithUserInfo -= onSwitchUserSuccess;
		
		return base.Close ();
	}

	public override void Open_End ()
	{
		base.Open_End ();
	}

	public override void StartLogic()
	{
		base.StartLogic();
	}


	public void OnClickLogin()
	{
	}

	public void OnClickCustomerCenter()
	{
		_AndroidCallback.instance._AlvaraOnlineUserCenter ();
	}
	
	public void OnClickSwitchUser()
	{
        // The flag is set before the native switch flow is started.
        AccountManager.isSwitching = true;
		_AndroidCallback.instance._AlvaraOnlineOnAlvaraSwitchUser ();
	}
	
	public void OnClickCustomerFeedback()
	{
		MainUI.instance.OnCustomerFeedback();
	}
	
	public void onSwitchUserSuccess(string userinfo)
	{
		Close();
	}

	public void onSwitchUserFail(string userinfo)
	{
        AccountManager.isSwitching = false;
		MainUI.ShowUIPending(false);
	}
}
