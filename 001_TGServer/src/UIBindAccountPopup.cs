/*
 * Shows a popup that offers to bind a guest account to a login platform. Open(ptype, guestID)
 * subscribes to the binding success and failure events and shows the truncated guest ID. It then
 * picks the buttons and reward text for the platform type. The click handlers check the network
 * first and then call AlvaraHandler. A successful binding closes the popup. A failed one only
 * clears AccountManager.isBinding, so the popup stays open. Close removes both event handlers, so
 * each Open needs its own Close, or a second Open adds the handlers twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UIBindAccountPopup : UIPopupDlg
{
	public Text UserIDText;

	public LocalizeGOActivator RewardDescLocGO;

	public Button LoginBtn;

    public Button LoginBtn_zhQQ;
    public Button LoginBtn_WeChat;
    public Button LoginBtn_Auto;
    public LocalizeImage LoginFrameImage;
    public LocalizeImage LoginTxtImage;
	public TextPic[] RewardDescTextPics;

	private System.Action<bool> LoginHandler;
	
    AlvaraPlatformType lastType;
	bool testState;
	public override void AwakeLogic()
	{
		base.AwakeLogic ();

        LoginBtn.onClick.AddListener (OnClickLogin); 
       LoginBtn_zhQQ.onClick.AddListener(OnClickQQ);
       LoginBtn_WeChat.onClick.AddListener(OnClickWeChat);
       LoginBtn_Auto.onClick.AddListener(OnClickLoginAuto);
	}

	void Update22()
	{
		if (Input.GetKey (KeyCode.Alpha0)) {
			testState = !testState;
		}

		if (testState) {
			foreach (TextPic s in RewardDescTextPics) {
				s.text = MonoSingletonBase<GameData>.instance.GetLanguage ("BINDACCOUNT_REWARD_DESC");
			}
			LoginTxtImage.ForceKeyChange ("IMG_TXT_BINDACCOUNT_LOGIN");
			LoginFrameImage.ForceKeyChange ("IMG_BINDACCOUNT_LOGIN_FRAME");
		} else {
			foreach (TextPic s in RewardDescTextPics) {
				s.text = MonoSingletonBase<GameData>.instance.GetLanguage ("BINDACCOUNT_REWARD_FB_DESC");
			}
			LoginTxtImage.ForceKeyChange ("IMG_TXT_BINDACCOUNT_FB_LOGIN");
			LoginFrameImage.ForceKeyChange ("IMG_BINDACCOUNT_FB_LOGIN_FRAME");
		}
	}

	/// <summary>
	/// Open resets LoginBtn to shown and the QQ and WeChat buttons to hidden. It never hides
	/// LoginBtn_Auto, which only the channel branch below turns on.
	/// </summary>
	public void Open (AlvaraPlatformType ptype, string guestID)
	{
		base.Open ();
		
        AlvaraHandlerManager.platformBindingSuccessWithUserInfo += BindComplete;
        AlvaraHandlerManager.platformFailed += BindFail;


        LoginBtn.gameObject.SetActive(true);
        LoginBtn_zhQQ.gameObject.SetActive(false);
        LoginBtn_WeChat.gameObject.SetActive(false);

		// IDs longer than 15 characters are shown as their first 9. A 20-character ID shows 9
		// characters, and a 15-character ID is shown whole. A null guestID throws here.
		if(guestID.Length > 15)
		{
		    guestID = guestID.Substring(0, 9);
		}
		UserIDText.text = string.Format("{0} {1}", MonoSingletonBase<GameData>.instance.GetLanguage("BINDACCOUNT_GUESTID"), guestID);

        lastType = ptype;
		print (ptype);
        if (ptype == AlvaraPlatformType.AlvaraWeChatPlatform)
        {
            foreach (TextPic s in RewardDescTextPics)
            {
                s.text = MonoSingletonBase<GameData>.instance.GetLanguage("BINDACCOUNT_REWARD_DESC");
            }
            LoginTxtImage.ForceKeyChange("IMG_TXT_BINDACCOUNT_LOGIN");
            LoginFrameImage.ForceKeyChange("IMG_BINDACCOUNT_LOGIN_FRAME");
        }
        else if (ptype == AlvaraPlatformType.AlvaraWeChatQQPlatform)
        {
            LoginBtn.gameObject.SetActive(false);
            LoginBtn_zhQQ.gameObject.SetActive(true);
            LoginBtn_WeChat.gameObject.SetActive(true);
            foreach (TextPic s in RewardDescTextPics)
            {
                s.text = "请选择下方微信或QQ登录，开启战绩记录功能，还免费获赠 #ICON01#";
            }
        }
        else if (ptype == AlvaraPlatformType.AlvaraChennelPlatform)
        {
            LoginBtn.gameObject.SetActive(false);
            LoginBtn_Auto.gameObject.SetActive(true);
            foreach (TextPic s in RewardDescTextPics)
            {
                s.text = "选择下方账号登录，开启战绩记录功能，首次登录还免费获赠 #ICON01#";
            }
        }
        else
        {
            foreach (TextPic s in RewardDescTextPics)
            {
                s.text = MonoSingletonBase<GameData>.instance.GetLanguage("BINDACCOUNT_REWARD_FB_DESC");
            }
            LoginTxtImage.ForceKeyChange("IMG_TXT_BINDACCOUNT_FB_LOGIN");
            LoginFrameImage.ForceKeyChange("IMG_BINDACCOUNT_FB_LOGIN_FRAME");
        }
    }

	void BindComplete(string data)
	{
		Close ();
	}

	void BindFail(string data)
	{
		// Only the binding flag is reset. The popup stays open and keeps its event handlers.
		AccountManager.isBinding = false;
	}

	public override void Open ()
	{
		base.Open ();
	}

	public override bool Close ()
	{
		// Removing a handler that was never added does nothing, so Close is harmless after the
		// parameterless Open.
		AlvaraHandlerManager.platformBindingSuccessWithUserInfo -= BindComplete;
        AlvaraHandlerManager.platformFailed -= BindFail;

		return base.Close ();
	}

	public override void Open_End ()
	{
		base.Open_End ();
	}

	public override void StartLogic ()
	{
		base.StartLogic ();
	}

	public void OnClickLogin()
	{
        Debug.Log(lastType);
        // Each click handler first checks the network. When offline, it shows the language entry
        // MAIN_12 as a notification and makes no platform call.
        if (!AlvaraHandler.CheckInternet())
        {
            TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT, 1f, 0);
            return;
        }

        // Both OnClickLogin and OnClickLoginAuto make this same call with argument 1, whatever
        // lastType holds.
        AlvaraHandler.UnifiedAndroidChinaLogin(1);
    }
    public void OnClickQQ()
    {
        if (!AlvaraHandler.CheckInternet())
        {
            TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT, 1f, 0);
            return;
        }
        AlvaraHandler.QQBind();
       
    }

    public void OnClickWeChat()
    {
        if (!AlvaraHandler.CheckInternet())
        {
            TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT, 1f, 0);
            return;
        }
        AlvaraHandler.WeChatBind();
    }
    public void OnClickLoginAuto()
    {
        if (!AlvaraHandler.CheckInternet())
        {
            TankClient3.instance.ShowNotifyMessage(MonoSingletonBase<GameData>.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT, 1f, 0);
            return;
        }
        AlvaraHandler.UnifiedAndroidChinaLogin(1);
    }
}
