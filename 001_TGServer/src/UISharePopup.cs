/*
 * Share popup fed from AlvaraHandlerManager.lastShareData. Opening it shows the total and daily
 * rewards and the share link. The share and copy buttons act only while that data exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using TGDataCommon;

public class UISharePopup : UIPopupDlg
{
    public InputField URLText;
    public Text TotalGold;
    public Text TodayGold;
    
    public Button CopyLinkBtn;
    public Button ShareBtn;
	
	// override
	public override void AwakeLogic()
	{
		base.AwakeLogic();
	}

	/// <summary>
	/// Both arguments are ignored; this overload just calls the parameterless Open.
	/// </summary>
	public void Open(string killCount, Action<int> onResult = null)
    {
		Open ();
	}

	public override void Open ()
	{
		base.Open ();
        // When no share data is cached, the fields keep whatever they last showed.
        if (AlvaraHandlerManager.lastShareData != null)
        {
            TotalGold.text = AlvaraHandlerManager.lastShareData.total_reward.ToString();
            TodayGold.text = AlvaraHandlerManager.lastShareData.day_reward.ToString();
            URLText.text = AlvaraHandlerManager.lastShareData.share_link;
        }
	}
	
	public override bool Close ()
	{
		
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

    public void OnClickShare()
    {
        if (AlvaraHandlerManager.lastShareData != null)
        {
            // Logs the share click event before handing off to the platform share call.
            APIManager.EventUpdate("SHARE", "CLICKSHARE", "1");
            AlvaraHandler.AlvaraClickShare("");
        }
    }

    public void OnClickCopyLink()
    {
        if (AlvaraHandlerManager.lastShareData != null)
        {
            AlvaraHandler.AlvaraCpoyURL();

            // Shown for 1.5 seconds as a LOCIMAGE notification.
            TankClient3.instance.ShowNotifyMessage("IMG_TXT_SHARE_COPYCOMPLETE", Color.white, 1.5f, NotificationType.LOCIMAGE);
        }
    }
}
