/*
 * Photo share popup. AwakeLogic captures the main share image, Open shows the best kill count and
 * invite code and hooks the platform share result events, and Close unhooks them. Tapping share
 * hides the button until end of frame, then hands the photo at persistentDataPath + kPhotoFilename
 * to the native share call. A successful share grants 2 gold, capped daily and weekly by counters
 * kept in PlayerPrefs per user ID.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIZhShareMain : UIPopupDlg
{
	public static string kPhotoFilename = "/AlvaRaPhotoShare.png";
	// UI
	public Text BestKillCountText;
	public Text InviteCode;
	public Button ShareBtn;

	#region UI
	public override void AwakeLogic()
	{
		base.AwakeLogic();

		ShareBtn.onClick.AddListener(OnClickShare);

		MainUI.instance.PhotoMaker.CaptureMainShare();
	}

	public void CustomClose()
	{
		Close();
	}
	
	public void Open(string killCount)
	{
		base.Open ();
		
		BestKillCountText.text = killCount;
		InviteCode.text = "我的邀请码 : "+UserData.LastLoginInfo.Userid;

		// Each Open adds these handlers and only Close removes them, so Open and Close must stay
		// paired or the handlers stack up.
		AlvaraHandlerManager.alvaraScocialSharePlatformSuccess += onShareSuccess;
		AlvaraHandlerManager.alvaraScocialSharePlatformCancel += onShareFailed;
		AlvaraHandlerManager.alvaraScocialSharePlatformFailed += onShareFailed;

	}

	void onShareSuccess()
	{
		// Keys are a prefix plus the user ID: SG for daily gold, SD for the day start, SGW for
		// weekly gold, SDW for the week start. Missing dates default to DateTime.MinValue, which
		// forces both resets on first use.
		int today_gold = PlayerPrefs.GetInt("SG"+UserData.LastLoginInfo.Userid,0);
		string weekBegin = PlayerPrefs.GetString("SDW"+UserData.LastLoginInfo.Userid,DateTime.MinValue.ToString());
		int week_gold = PlayerPrefs.GetInt("SGW"+UserData.LastLoginInfo.Userid,0);
		string dayBegin = PlayerPrefs.GetString("SD"+UserData.LastLoginInfo.Userid,DateTime.MinValue.ToString());
		DateTime wBegin = DateTime.Parse(weekBegin);
		DateTime dBegin = DateTime.Parse(dayBegin);
		DateTime now = DateTime.Today;
		if (wBegin.AddDays(7)<=DateTime.Today) {
			PlayerPrefs.SetString("SDW"+UserData.LastLoginInfo.Userid,now.ToString());
			PlayerPrefs.SetInt("SGW"+UserData.LastLoginInfo.Userid,0);
			week_gold = 0;
		}
		if (dBegin!=DateTime.Today) {
			PlayerPrefs.SetString("SD"+UserData.LastLoginInfo.Userid,now.ToString());
			PlayerPrefs.SetInt("SG"+UserData.LastLoginInfo.Userid,0);
			today_gold = 0;
		}
		// today_gold climbs 0, 2, ..., 96, 98, so a day allows at most 49 rewards (98 gold), and
		// the week stops once 498 is reached (249 rewards). For example, at today_gold 96 a share
		// grants gold and makes it 98, and the next share only shows the limit message.
		if (week_gold<498 && today_gold<98) {
			today_gold+=2;
			PlayerPrefs.SetInt("SG"+UserData.LastLoginInfo.Userid,today_gold);
			PlayerPrefs.SetInt("SGW"+UserData.LastLoginInfo.Userid,week_gold+2);
			APIManager.ProductBuy("","SHARE_GET_GOLD","GOLD",2.ToString(),"GOLD");
			TankClient3.instance.ShowNotifyMessage("分享成功，获得2金币", Color.white, 1.5f, NotificationType.KEYISTEXT);
			SoundManager.Instance.PlaySFX(SFX.SFXTYPE.BUY_ITEM);
			
			UserData.LastLoginInfo.Gold += 2;
			UserData.SaveLoginData();
			TankClient3.instance.SaveDataToServer();
		} else {
			TankClient3.instance.ShowNotifyMessage("分享成功，今天奖励已达上限", Color.white, 1.5f, NotificationType.KEYISTEXT);
		}
		
	}

	void onShareFailed()
	{
		TankClient3.instance.ShowNotifyMessage("分享失败", Color.white, 1.5f, NotificationType.KEYISTEXT);
	}

	public override bool Close ()
	{
		AlvaraHandlerManager.alvaraScocialSharePlatformSuccess -= onShareSuccess;
		AlvaraHandlerManager.alvaraScocialSharePlatformCancel -= onShareFailed;
		AlvaraHandlerManager.alvaraScocialSharePlatformFailed -= onShareFailed;
		
		return base.Close();
	}
	
	public override void Open_End ()
	{		
		base.Open_End ();
	}
	
	public override void StartLogic()
	{
		base.StartLogic();
	}
	#endregion
		
	public void OnClickShare()
	{
		StartCoroutine(OnPhotoShare());
	}

	System.Collections.IEnumerator OnPhotoShare()
	{
		ShareBtn.gameObject.SetActive(false);
		// The button stays hidden until the end of the frame, and is shown again right after the
		// native share call.
		yield return new WaitForEndOfFrame();
		_AndroidCallback.instance._AlvaraShareSDKsharePhoto(Application.persistentDataPath + kPhotoFilename);
		ShareBtn.gameObject.SetActive(true);
	}
	
}
