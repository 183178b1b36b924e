/*
 * Simpler share popup that needs both lastInitData and lastShareData. Opening it shows the link
 * and a localized reward line built from incr_reward, and share or copy act only while both exist.
 * Closing it grants that reward as gold and saves login data both locally and to the server.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using TGDataCommon;

public class UISimpleSharePopup : UIPopupDlg
{
    public InputField URLText;
    public Text GoldText;

    public Button CopyLinkBtn;
    public Button ShareBtn;

    // override
    public override void AwakeLogic()
    {
        base.AwakeLogic();
    }

    /// <summary>
    /// The arguments are unused; this overload only calls Open().
    /// </summary>
    public void Open(string killCount, Action<int> onResult = null)
    {
        Open();
    }

    public override void Open()
    {
        base.Open();
        // Both caches must exist; if either is null, the text fields are left unchanged.
        if (AlvaraHandlerManager.lastInitData != null && AlvaraHandlerManager.lastShareData != null)
        {
            GoldText.text = string.Format(GameData.instance.GetLanguage("SHAREDAY_DESC"), AlvaraHandlerManager.lastInitData.incr_reward);
            URLText.text = AlvaraHandlerManager.lastShareData.share_link;
        }
    }

    public override bool Close()
    {
        //增加金币的API调用
        if (AlvaraHandlerManager.lastInitData != null)
            APIManager.ProductBuy("", "SHARE_GET_GOLD", "GOLD", AlvaraHandlerManager.lastInitData.incr_reward.ToString(), "GOLD");

        // The gold grant above happens on every close while lastInitData is present, whether or
        // not a share was made, and these saves run even when no gold was granted.
        UserData.SaveLoginData();
        TankClient3.instance.SaveDataToServer();

        return base.Close();
    }

    public override void Open_End()
    {
        base.Open_End();
    }

    public override void StartLogic()
    {
        base.StartLogic();
    }

    public void OnClickShare()
    {
        if (AlvaraHandlerManager.lastInitData != null && AlvaraHandlerManager.lastShareData != null)
        {
            AlvaraHandler.AlvaraClickShare("");
        }
    }

    public void OnClickCopyLink()
    {
        if (AlvaraHandlerManager.lastInitData != null && AlvaraHandlerManager.lastShareData != null)
        {
            AlvaraHandler.AlvaraCpoyURL();

            TankClient3.instance.ShowNotifyMessage("IMG_TXT_SHARE_COPYCOMPLETE", Color.white, 1.5f, NotificationType.LOCIMAGE);
        }
    }
}
