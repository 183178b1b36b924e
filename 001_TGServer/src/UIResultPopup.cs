/*
 * Result screen after a match. Open shows the kill count through a localized format string and
 * stores a callback that receives a PopupResult cast to int. Home reports Close, and Retry
 * restarts the background music and reports Retry. The share button is hidden when the channel
 * cannot share photos.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using TGDataCommon;

public class UIResultPopup : UIPopupDlg
{

	public RectTransform backgroundPanel;
	public Button btnShare;
	public Button btnHome;
	public Button btnRetry;
	
	public Text txtKillCount;
	private Action<int> callback;

	private void CheckUIBtnActiveByAlvaRaChannel()
	{
		if(!FrontEnd.CHANNELOPTIONS.bCAN_SHARE_PHOTO)
			btnShare.gameObject.SetActive(false);
	}
	
	// override
	public override void AwakeLogic()
	{
		base.AwakeLogic();
		
		CheckUIBtnActiveByAlvaRaChannel();
		btnShare.onClick.AddListener(OnClickShare);
		btnHome.onClick.AddListener(OnClickHome);
		btnRetry.onClick.AddListener(OnClickRetry);
	}

	public void Open(string killCount, Action<int> onResult = null)
	{
		callback = onResult;
		
		txtKillCount.text = string.Format(GameData.instance.GetLanguage("RESULT_ADD_05"), killCount);

		
		base.Open ();
	}

	public override void Open ()
	{
		base.Open ();	
	}
	
	public override bool Close ()
	{
		// Any close, including a generic one from outside, goes through the Home path, so the
		// callback still receives PopupResult.Close.
		OnClickHome();

		return true;
	}

	public override void Open_End ()
	{
		base.Open_End ();
	}

	public override void StartLogic()
	{
		base.StartLogic();
	}
	
	
	private void OnClickShare()
	{
		TankAnalytics.LogEventEVT_09();
        TankClient3.instance.OnClickShare ();
	}
		
	private void OnClickHome()
	{
		TankAnalytics.LogEventEVT_10();
		
		if(null != callback)
			callback((int)PopupResult.Close);
		// Calls base.Close rather than Close, because the override routes back here and would
		// recurse without end.
		base.Close ();
	}
	
	private void OnClickRetry()
	{
		TankAnalytics.LogEventEVT_11();
		SoundManager.Instance.PlayBGM(6);
		
		if(null != callback)
			callback((int)PopupResult.Retry);
		base.Close ();
	}
}
