/*
 * Runs the account login flow. It restores or starts a guest, Facebook or WeChat login and stores
 * the identity in UserData.LastLoginInfo. It then asks the server for rank data and reconciles
 * server-side progress with the local copy. Platform SDK results arrive through static
 * AlvaraHandlerManager events registered in Awake and removed in OnDestroy; LoginSuccess and
 * BindSuccess both lead into LoginProcess, which ends by calling GetBaseRankInfomation. That
 * response decides whether the remote or the local profile wins, uploads the local one through
 * SaveNewUser when needed, starts the AlvaraShareInfo coroutine and applies gifts. Public static
 * flags carry login, binding and switching state between these callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AccountManager : MonoBehaviour
{

    public Button
        loginButton;

    public GameObject
        profileRoot;

    public Button
         profileButton;

    public Text
        userName;

    public Image
        userPicture;

    public GameObject
        rankingRoot;

    public Text
        txtGuestID;

    public UIRankingWindow
         rankingWindow;

    public RANKLISTDATA lastMyInfo;

    /// <summary>
    /// Values set in this class: -1 while LoginProcess or StartLogin is running, 0 once a
    /// STATUS-true rank response was handled, 1 when handling it threw, 2 when LoginError runs, and
    /// -99 when LoginProcess receives an empty userid.
    /// </summary>
    public static int
        isLoginStatus = -1; //-1:Waiting 0:Success,1,2

    /// <summary>
    /// Holds the last payload parsed by OnFaceBookData. RequestFriendData reads its id and friend
    /// list to fill pictures and to add friends missing from the server result, so it stays null
    /// until a Facebook payload has arrived.
    /// </summary>
    private FacebookInfo
        lastFacebookInfo;

    /// <summary>
    /// Set by BindSuccess just before it calls LoginSuccess, so that LoginProcess copies the social
    /// id and SaveNewUser can grant the bind bonus. OnFailed clears it, and so does SaveNewUser for
    /// non-visitor platforms.
    /// </summary>
    public static bool isBinding = false;

    /// <summary>
    /// When true, the next LoginSuccess discards the stored login record before parsing the new
    /// one, then clears this flag.
    /// </summary>
    public static bool isSwitching = false;

    /// <summary>
    /// Points at the component that ran Awake last; OnDestroy resets it to null.
    /// </summary>
    public static AccountManager instance;

    /// <summary>
    /// Awake hands this sprite to WebImageCache as its loading sprite, and visitor logins show that
    /// sprite as their picture.
    /// </summary>
    public Sprite defaultPic;

    /// <summary>
    /// Registers the SDK event handlers and loads the saved login record before any login call can
    /// read UserData.LastLoginInfo. It also hides the login button, profile and ranking until
    /// LoginProcess decides which of them to show.
    /// </summary>
    void Awake()
    {
        Debug.Log("AccountManager Awake");
        instance = this;
        UserData.LoadLoginData();

        WebImageCache cachemgr = WebImageCache.Instance;
        cachemgr.loadingSprite = defaultPic;

        // These are static events, so they keep a reference to this component until OnDestroy
        // removes the same four handlers.
        AlvaraHandlerManager.platformLoginSuccessWithUserInfo += LoginSuccess;
        AlvaraHandlerManager.platformBindingSuccessWithUserInfo += BindSuccess;
        AlvaraHandlerManager.platformFailed += OnFailed;
        AlvaraHandlerManager.onFacebookData += OnFaceBookData;

        loginButton.gameObject.SetActive(false);
        profileRoot.SetActive(false);
        rankingRoot.SetActive(false);

        loginButton.onClick.AddListener(OnLoginClick);
        profileButton.onClick.AddListener(OnProfileClick);
    }

    void Start()
    {
        MainUI.instance.uiGamePlayInfo.inputFieldNickname.onEndEdit.AddListener(ChangeNickName);
    }

    /// <summary>
    /// Mirrors Awake. Without these removals, the static events would keep invoking the handlers on
    /// a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        AlvaraHandlerManager.platformLoginSuccessWithUserInfo -= LoginSuccess;
        AlvaraHandlerManager.platformBindingSuccessWithUserInfo -= BindSuccess;
        AlvaraHandlerManager.platformFailed -= OnFailed;
        AlvaraHandlerManager.onFacebookData -= OnFaceBookData;
        Debug.Log("AccountManager OnDestroy");
    }

#region User

    /// <summary>
    /// Platform letter that GetBaseRankInfomation passes to RequestRankData. LoginProcess sets it
    /// to "G" for visitors, "F" for Facebook and "W" for WeChat; for any other platform it keeps
    /// its previous value.
    /// </summary>
    string lorvoroPlatform = "G";
    /// <summary>
    /// Starts a login from the stored record. Stored Facebook and WeChat users, and visitors with a
    /// server-side id, go straight to LoginProcess with the saved data. Visitors holding an offline
    /// id, and devices with no stored id, get a fresh guest login from the SDK.
    /// </summary>
    public void StartLogin()
    {
        AccountManager.isLoginStatus = -1;
        // For channel options other than 1 and 2, this method only instantiates the FrontPage
        // prefab and starts no login here.
        if (FrontEnd.CHANNELOPTIONS.iLOGIN_SUPPORT_PLATFORM != 1 && FrontEnd.CHANNELOPTIONS.iLOGIN_SUPPORT_PLATFORM != 2)
        {
            GameObject frontPage = GameObject.Instantiate(Resources.Load<GameObject>("FrontPage"));
        }
        else if (!string.IsNullOrEmpty(UserData.LastLoginInfo.userid))
        {
            Debug.Log("lastLoginInfo.userid" + UserData.LastLoginInfo.userid);
            Debug.Log("lastLoginInfo.username" + UserData.LastLoginInfo.username);
            Debug.Log("lastLoginInfo.platform" + UserData.LastLoginInfo.platform);
            Debug.Log("lastLoginInfo.headimageurl" + UserData.LastLoginInfo.headimageurl);
            // The stored nickname is shown in the input field before any login step, so the field
            // is not empty while the request is running.
            MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;
            // Stored non-visitor platforms other than Facebook and WeChat match neither branch
            // below, so no login call is made for them.
            if (UserData.LastLoginInfo.platform != AlvaraPlatformType.AlvaraVisitor)
            {
                if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraFacebookPlatform)
                {
                    LoginProcess(AlvaraPlatformType.AlvaraFacebookPlatform, UserData.LastLoginInfo);
                }
                else if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraWeChatPlatform)
                {
                    LoginProcess(AlvaraPlatformType.AlvaraWeChatPlatform, UserData.LastLoginInfo);
                }
            }
            else
            {
                // An id flagged as offline was generated on the device, so it is not replayed; a
                // new guest login is requested instead.
                if (!UserData.LastLoginInfo.IsOfflineID)
                {
                    LoginProcess(AlvaraPlatformType.AlvaraVisitor, UserData.LastLoginInfo);
                }
                else
                {
                    AlvaraHandler.GuestLogin();
                }
            }
        }
        else
        {
            Debug.Log("lastLoginInfo null");

            // 普通的游客登陆方式
            AlvaraHandler.GuestLogin();
        }
    }

    /// <summary>
    /// Opens the bind popup for the current userid. The popup's platform type depends on
    /// iLOGIN_SUPPORT_PLATFORM and, for option 2, on the channel id.
    /// </summary>
    public void OnLoginClick()
    {
        if (FrontEnd.CHANNELOPTIONS.iLOGIN_SUPPORT_PLATFORM == 1)
        {
            MainUI.instance.OpenBindPopup(AlvaraPlatformType.AlvaraWeChatQQPlatform, UserData.LastLoginInfo.userid);
        }
        else if (FrontEnd.CHANNELOPTIONS.iLOGIN_SUPPORT_PLATFORM == 2)
        {
            if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
            {
                MainUI.instance.OpenBindPopup(AlvaraPlatformType.AlvaraFacebookPlatform, UserData.LastLoginInfo.userid);
            }
            else
            {
                MainUI.instance.OpenBindPopup(AlvaraPlatformType.AlvaraChennelPlatform, UserData.LastLoginInfo.userid);
            }
        }
        else
        {
            MainUI.instance.OpenBindPopup(AlvaraPlatformType.AlvaraWeChatPlatform, UserData.LastLoginInfo.userid);
        }
    }

    public void OnProfileClick()
    {
        MainUI.instance.OpenProfilePopup(UserData.LastLoginInfo.userid, UserData.LastLoginInfo.lastNickName, UserData.LastLoginInfo.BestKill, UserData.LastLoginInfo.TotalServerRank, UserData.LastLoginInfo.headimageurl);
    }

    /// <summary>
    /// The fallback only runs for error "1002" during a bind. It logs in again with the stored
    /// record, on WeChat when the device area is set for China and on Facebook otherwise. isBinding
    /// is cleared first, so that retry runs as a plain login: no social id is copied and no bind
    /// bonus is granted.
    /// </summary>
    public void OnFailed(string error)
    {
        if (error == "1002" && isBinding)
        {
            isBinding = false;

            if (AlvaraHandler.CurrentDeviceAreaIsSetForChina())
            {
                LoginProcess(AlvaraPlatformType.AlvaraWeChatPlatform, UserData.LastLoginInfo);
            }
            else
            {
                LoginProcess(AlvaraPlatformType.AlvaraFacebookPlatform, UserData.LastLoginInfo);
            }
        }

        // For any other error, an active bind attempt is simply cancelled.
        if (isBinding)
        {
            isBinding = false;
        }
    }

    public void LoginSuccess(string info)
    {
        // The old record is wiped and reloaded before parsing, so that LoginProcess compares the
        // new userid against an empty record.
        if (isSwitching)
        {
            UserData.DeleteLoginData();
            UserData.LastLoginInfo = null;
            UserData.LoadLoginData();
            isSwitching = false;
        }

        Debug.Log("LoginSuccess " + info);
        // Splits at the last ';': for "{...};1", parts[0] is the JSON and parts[1] is "1". If info
        // has no ';', LastIndexOf returns -1 and Substring(0, -1) throws.
        string[] parts = { info.Substring(0, info.LastIndexOf(';')), info.Substring(info.LastIndexOf(';') + 1) };
        //1;{"userid":"1000000034","username":"1000000034","usersnsid":"1000000034","user_sgkey":"1000000034","platformid":0}

        LoginInfo loginInfo = JsonUtility.FromJson<LoginInfo>(parts[0]);

        int platform = 0;
        // The trailing number becomes the platform enum: "3" is turned into 2 before the cast, and
        // text that is not an integer becomes 4.
        if (!int.TryParse(parts[1], out platform))
        {
            platform = 4;
        }
        Debug.Log("platformid  " + platform);
        if (platform == 3)
        {
            platform = 2;
        }

        LoginProcess((AlvaraPlatformType)platform, loginInfo);
    }

    /// <summary>
    /// Stores the login identity and platform, sets up the UI for that platform, and finally
    /// requests rank data. Both StartLogin and LoginSuccess reach the server through this method.
    /// </summary>
    public void LoginProcess(AlvaraPlatformType platformid, LoginInfo loginInfo)
    {
        MainUI.ShowUIPending(true);
        AccountManager.isLoginStatus = -1;

        // With no userid, the login is abandoned: a notice is shown, the pending overlay is hidden
        // and the status becomes -99.
        if (string.IsNullOrEmpty(loginInfo.userid))
        {
            TankClient3.instance.ShowNotifyMessage(GameData.instance.GetLanguage("MAIN_12"), Color.white, 1.5f, NotificationType.KEYISTEXT, 1.0f, 0);
            MainUI.ShowUIPending(false);
            AccountManager.isLoginStatus = -99;
            return;
        }


        if (platformid == AlvaraPlatformType.AlvaraVisitor && string.IsNullOrEmpty(loginInfo.userid))
        {
            loginInfo.userid = "900" + UnityEngine.Random.Range(100000, 1000000);
            UserData.LastLoginInfo.IsOfflineID = true;
        }
        else
        {
            UserData.LastLoginInfo.IsOfflineID = false;
        }
        // A different user id means another account, so the local record is cleared and reloaded
        // instead of carrying the previous player's progress over.
        if (UserData.LastLoginInfo.Userid != loginInfo.userid)
        {
            UserData.DeleteLoginData();
            UserData.LastLoginInfo = null;
            UserData.LoadLoginData();
        }
        // The identity fields are copied after the possible reset, so they land in the record that
        // gets saved.
        UserData.LastLoginInfo.Userid = loginInfo.userid;
        UserData.LastLoginInfo.Username = loginInfo.username;
        UserData.LastLoginInfo.User_sgkey = loginInfo.user_sgkey;
        UserData.LastLoginInfo.Headimageurl = loginInfo.Headimageurl;

        loginButton.gameObject.SetActive(false);
        profileRoot.SetActive(false);
        rankingRoot.SetActive(false);

        // The platform is stored before the branches below, because each of them tests
        // LastLoginInfo.platform.
        UserData.LastLoginInfo.Platform = platformid;
        UserData.SaveLoginData();

        // Visitor usernames are always regenerated from the id.
        if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraVisitor)//游客
        {
            lorvoroPlatform = "G";
            string tmpId = UserData.LastLoginInfo.userid;
            // Ids longer than 15 characters keep only their first 9. For example, a 16-character
            // "1234567890123456" gives "Player123456789", while "900229856" gives
            // "Player900229856".
            if (tmpId.Length > 15)
            {
                tmpId = tmpId.Substring(0, 9);
            }
            UserData.LastLoginInfo.Username = "Player" + tmpId;
            if (string.IsNullOrEmpty(UserData.LastLoginInfo.lastNickName))
            {
                UserData.LastLoginInfo.LastNickName = UserData.LastLoginInfo.username;
                MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;
            }

            // Visitors have no head image, so the cache's loading sprite (defaultPic) is shown
            // instead.
            userPicture.sprite = WebImageCache.Instance.loadingSprite;
            loginButton.gameObject.SetActive(true);

            txtGuestID.text = UserData.LastLoginInfo.LastNickName;
            profileRoot.SetActive(false);

            // Until friend data arrives, the ranking window shows only the player's own row.
            ShowRankMe();
            UserData.SaveLoginData();
        }
        else if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraFacebookPlatform)
        {
            lorvoroPlatform = "F";
            loginButton.gameObject.SetActive(false);
            profileRoot.SetActive(true);
            userName.text = UserData.LastLoginInfo.LastNickName;
            WebImageCache.GetSprite(UserData.LastLoginInfo.headimageurl, ref userPicture);

            // During a bind, the social id is taken from the SDK's Facebook id rather than from
            // the login reply.
            if (isBinding)
            {
                UserData.LastLoginInfo.UserSNSid = AlvaraHandler.GetFacebookID();
                Debug.Log("UserData.LastLoginInfo.UserSNSid " + UserData.LastLoginInfo.UserSNSid);
            }
            ShowRankMe();
            // Requests the Facebook profile; OnFaceBookData handles it when onFacebookData fires,
            // and that handler then loads friend ranks.
            AlvaraHandler.GetFacebookData();
            Debug.Log("GetFacebookData ");
        }
        else if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraWeChatPlatform)
        {
            lorvoroPlatform = "W";
            loginButton.gameObject.SetActive(false);
            profileRoot.SetActive(true);
            userName.text = UserData.LastLoginInfo.LastNickName;
            WebImageCache.GetSprite(UserData.LastLoginInfo.headimageurl, ref userPicture);

            // Unlike the visitor branch, the generated "Player" name is used here only when the
            // platform supplied no username.
            if (string.IsNullOrEmpty(UserData.LastLoginInfo.username))
            {
                string tmpId = UserData.LastLoginInfo.userid;
                if (tmpId.Length > 15)
                {
                    tmpId = tmpId.Substring(0, 9);
                }
                UserData.LastLoginInfo.Username = "Player" + tmpId;
            }
            if (string.IsNullOrEmpty(UserData.LastLoginInfo.lastNickName))
            {
                UserData.LastLoginInfo.LastNickName = UserData.LastLoginInfo.username;
                MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;
            }
            // For WeChat binds, the platform user id itself serves as the social id.
            if (isBinding)
            {
                UserData.LastLoginInfo.UserSNSid = UserData.LastLoginInfo.userid;
                Debug.Log("UserData.LastLoginInfo.UserSNSid " + UserData.LastLoginInfo.UserSNSid);
            }

            ShowRankMe();
        }

        Debug.Log("00" + JsonUtility.ToJson(UserData.LastLoginInfo, true));

        // This runs last because the rank request reads the userid and lorvoroPlatform values set
        // above.
        GetBaseRankInfomation();
    }

    /// <summary>
	/// zplay设置分享信息
	/// </summary>
	/// <param name="userid"></param>
	public IEnumerator AlvaraShareInfo(string userid)
    {
        if (FrontEnd.CHANNELOPTIONS.sZYID == "zw001")
        {
            _AndroidCallback.instance._GoogleIAB_RestoreTransaction();
        }

        Debug.Log("@@@@@@@@@ InitAlvaraShare " + userid);
        // The share flags and cached data are reset before InitAlvaraShare, so the wait loop below
        // waits for this request and not for the completion of an earlier one.
        AlvaraHandler.isShareRequestCompleted = false;
	    AlvaraHandler.isInitShare = false;
	    AlvaraHandler.isInitShareMessage = false;
	    AlvaraHandlerManager.lastInitData = null;
	    AlvaraHandlerManager.lastShareData = null;

        AlvaraHandler.InitAlvaraShare(FrontEnd.ALVARA_GG_ID, FrontEnd.ALVARA_GG_CHAN, userid, FrontEnd.IS_ABROADPUBLISH);
        MainUI.ShowUIPending(true);

		// Yields one frame at a time. The pending overlay shown above stays up until
		// isShareRequestCompleted becomes true.
		while (!AlvaraHandler.isShareRequestCompleted)
		{
			yield return 0;
		}
		// Extended user data is submitted only when the channel option asks for it; the userid and
		// nickname are sent with fixed "1" values.
		if(FrontEnd.CHANNELOPTIONS.bSUBMITEXTENDDATA)
		{
			_AndroidCallback.instance._AlvaraOnlineOnAlvaraSdkSubmitExtendData(UserData.LastLoginInfo.Userid,UserData.LastLoginInfo.LastNickName,"1","1","1",string.Empty);
		}
		
		yield return new WaitForSeconds(1.0f);
		// User QR codes are created for every channel id except the five listed here. The cached
		// URL is cleared first, so that a new one can be told apart from an old one.
		if (FrontEnd.CHANNELOPTIONS.sZYID != "zw001"
            && FrontEnd.CHANNELOPTIONS.sZYID != "zy123"
            && FrontEnd.CHANNELOPTIONS.sZYID != "zy187"
            && FrontEnd.CHANNELOPTIONS.sZYID != "zy467"
            && FrontEnd.CHANNELOPTIONS.sZYID != "zy135")
        {
            _AndroidCallback.lastQRCodeURL = null;
            _AndroidCallback.instance._AlvaraCreatUserQRCode();
		}
		yield return new WaitForSeconds(0.5f);

        MainUI.ShowUIPending(false);
        MainUI.instance.CheckLoginSharePopup();
	}

    /// <summary>
    /// Installed as APIManager.exceptionHandler by GetBaseRankInfomation. It marks the login as
    /// failed (status 2) and removes itself.
    /// </summary>
    public void LoginError()
    {
        AccountManager.isLoginStatus = 2;
        APIManager.exceptionHandler = null;
    }

    /// <summary>
    /// Requests this user's rank data and, once the reply is handled, settles which profile is kept
    /// and finishes the login. The pending overlay shown by LoginProcess is hidden only at the end
    /// of this callback.
    /// </summary>
    public void GetBaseRankInfomation()
    {
        // From here on, a request exception reported by APIManager sets isLoginStatus to 2 through
        // LoginError.
        APIManager.exceptionHandler = new Action(LoginError);

        RequestRankData(new Action<string>((string json) =>
        {
            // The reply is queued on LateUpdaterLastOrder rather than handled inside the request
            // callback, so all UI and UserData changes below run from that queue.
            LateUpdaterLastOrder.AddAction(delegate
            {
                Debug.Log(json);
                RANKLISTDATA.RESDATA_GIFT[] giftData = null;

                try
                {
                    RANKLISTDATA rankData = JsonUtility.FromJson<RANKLISTDATA>(json);
                    // If STATUS is false, nothing else in this try runs and isLoginStatus stays
                    // -1. The share coroutine, the WeChat friend request and the overlay hiding
                    // below still run.
                    if (rankData.STATUS)
                    {  
                        if (rankData.RESDATA.USERDAYRANK != null && rankData.RESDATA.USERDAYRANK.Length > 0)
                        {
                            TankClient3.instance.SetUserDayRanks(rankData.RESDATA.USERDAYRANK);
                        }
                        if (rankData.RESDATA.USERRANK != null && rankData.RESDATA.USERRANK.Length > 0)
                        {
                            // The first USERRANK entry is taken as the day's best player.
                            TankClient3.instance.SetBestPlayer(rankData.RESDATA.USERRANK[0].todayscore, rankData.RESDATA.USERRANK[0].nickname, false);
                        }

                        if (rankData.RESDATA.gift != null && rankData.RESDATA.gift.Length > 0)
                        {
                            giftData = rankData.RESDATA.gift;
                        }
                        // A non-empty muid means the server already holds a saved profile,
                        // serialized in MYINFO.userdata.
                        if (!string.IsNullOrEmpty(rankData.RESDATA.MYINFO.muid))
                        {
                            Debug.Log("##### Account Found");
                            LoginInfo remotelogin = null;
                            // Errors while reading the remote profile are swallowed. If FromJson
                            // itself throws, remotelogin stays null and the local profile is
                            // uploaded as a new user below.
                            try
                            {
                                remotelogin = JsonUtility.FromJson<LoginInfo>(rankData.RESDATA.MYINFO.userdata);
                                // Blank remote names get the same "Player" + id default (with the
                                // 15/9 truncation) as local ones.
                                if (string.IsNullOrEmpty(remotelogin.username))
                                {
                                    string tmpId = remotelogin.userid;
                                    if (tmpId.Length > 15)
                                    {
                                        tmpId = tmpId.Substring(0, 9);
                                    }
                                    remotelogin.Username = "Player" + tmpId;
                                }

                                if (string.IsNullOrEmpty(remotelogin.lastNickName))
                                {
                                    remotelogin.LastNickName = remotelogin.username;
                                }
                            }
                            catch (Exception)
                            {
                            }

                            if (remotelogin != null)
                            {
                                // A negative remote gem count is clamped to 0 before it is
                                // compared with local values.
                                if (remotelogin.Gem < 0)
                                {
                                    remotelogin.Gem = 0;
                                }

                                // When both sides are visitors and the local record is not marked
                                // isCreated, the remote profile replaces the local one only if it
                                // has more gems and at least as much gold. For example, local 10
                                // gems and 100 gold against remote 12 gems and 100 gold is
                                // replaced; remote 12 gems and 90 gold is not.
                                if (remotelogin.platform == AlvaraPlatformType.AlvaraVisitor && UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraVisitor)
                                {
                                    if (!UserData.LastLoginInfo.isCreated)
                                    {
                                        if (remotelogin.Gem > UserData.LastLoginInfo.Gem && remotelogin.Gold >= UserData.LastLoginInfo.Gold)
                                        {
                                            UserData.SetLoginInfo(remotelogin);
                                            UserData.SaveLoginData();
                                        }
                                    }
                                }
                                else if (remotelogin.platform != UserData.LastLoginInfo.platform)
                                {
                                    SaveNewUser();
                                }
                                else if (remotelogin.platform == UserData.LastLoginInfo.platform)
                                {
                                    // With the same platform, the side with more plays wins. The
                                    // remote progress is adopted, but the local identity fields
                                    // are kept and the record is marked as bound.
                                    if (remotelogin.PlayCount > UserData.LastLoginInfo.PlayCount)
                                    {
                                        Debug.Log("##### Account Update2");
                                        remotelogin.Userid = UserData.LastLoginInfo.userid;
                                        remotelogin.Username = UserData.LastLoginInfo.username;
                                        remotelogin.UserSNSid = UserData.LastLoginInfo.usersnsid;
                                        remotelogin.User_sgkey = UserData.LastLoginInfo.user_sgkey;
                                        remotelogin.Headimageurl = UserData.LastLoginInfo.headimageurl;
                                        remotelogin.IsBind = true;
                                        UserData.SetLoginInfo(remotelogin);
                                        UserData.SaveLoginData();
                                    }
                                    else if (remotelogin.PlayCount == UserData.LastLoginInfo.PlayCount)
                                    {
                                        // With equal play counts, more gems or more gold on the
                                        // server is enough: local 5 gems and 200 gold against
                                        // remote 5 gems and 250 gold adopts the remote profile.
                                        // Otherwise the local record is kept unchanged and nothing
                                        // is uploaded.
                                        if (remotelogin.Gem > UserData.LastLoginInfo.Gem || remotelogin.Gold > UserData.LastLoginInfo.Gold)
                                        {
                                            Debug.Log("##### Account Update3");
                                            remotelogin.Userid = UserData.LastLoginInfo.userid;
                                            remotelogin.Username = UserData.LastLoginInfo.username;
                                            remotelogin.UserSNSid = UserData.LastLoginInfo.usersnsid;
                                            remotelogin.User_sgkey = UserData.LastLoginInfo.user_sgkey;
                                            remotelogin.Headimageurl = UserData.LastLoginInfo.headimageurl;
                                            remotelogin.IsBind = true;
                                            UserData.SetLoginInfo(remotelogin);
                                            UserData.SaveLoginData();
                                        }
                                    }
                                }
                                MainUI.instance.RefreshData();

                                // Best kill, kill ratio and total rank are always taken from this
                                // response, whichever profile won above.
                                UserData.LastLoginInfo.BestKill = rankData.RESDATA.MYINFO.bestscore;
                                UserData.LastLoginInfo.BestKillRatio = rankData.RESDATA.MYRANK.percentage;
                                UserData.LastLoginInfo.TotalServerRank = rankData.RESDATA.MYRANK.myrankscore;
                                MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;

                                userName.text = UserData.LastLoginInfo.LastNickName;
                                txtGuestID.text = UserData.LastLoginInfo.LastNickName;
                                
                            }
                            else
                            {
                                SaveNewUser();
                            }
                            
                        }
                        else
                        {
                            // With no server record, the nickname is reset to the username before
                            // the profile is uploaded.
                            UserData.LastLoginInfo.LastNickName = UserData.LastLoginInfo.Username;
                            MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;
                            userName.text = UserData.LastLoginInfo.LastNickName;
                            txtGuestID.text = UserData.LastLoginInfo.LastNickName;
                            SaveNewUser();
                        }
                        AccountManager.isLoginStatus = 0;

                        // After every handled STATUS-true response, isCreated is cleared, so the
                        // visitor merge rule above applies on later logins.
                        UserData.LastLoginInfo.isCreated = false;
                        UserData.SaveLoginData();
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                    AccountManager.isLoginStatus = 1;
                    MainUI.instance.RefreshData();
                    UserData.LastLoginInfo.BestKill = 0;
                    UserData.LastLoginInfo.TotalServerRank = "10001";
                    MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;
                    userName.text = UserData.LastLoginInfo.LastNickName;
                    txtGuestID.text = UserData.LastLoginInfo.LastNickName;
                    SaveNewUser();
                }
                
                // Runs whatever the outcome above, including when STATUS was false.
                StartCoroutine(AlvaraShareInfo(UserData.LastLoginInfo.userid));

                // For WeChat, the friend list is fetched from UIFriendPopup, with OnFriendData as
                // the callback.
                if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraWeChatPlatform)
                {
                    UIFriendPopup.FriendRankList(UserData.LastLoginInfo.userid, GetPlatform(UserData.LastLoginInfo.platform), OnFriendData);
                }
                // Gifts are applied only when a STATUS-true response listed at least one.
                if (giftData != null)
                {
                    OnGiftData(giftData);
                }

                MainUI.ShowUIPending(false);
                //로그인에 필요한 작업 전체 끝
            });
        }), lorvoroPlatform);
    }

    /// <summary>
    /// Uploads the local profile as the server copy. The first non-visitor bind also grants a
    /// one-time gold bonus here.
    /// </summary>
    private void SaveNewUser()
    {
        Debug.Log("##### Set New User");

        if (isBinding && UserData.LastLoginInfo.platform != AlvaraPlatformType.AlvaraVisitor)
        {
            isBinding = false;

            // isBind guards the bonus, so it is paid once per record: 250 gold becomes 350, and
            // later binds add nothing.
            if (!UserData.LastLoginInfo.isBind)
            {
                UserData.LastLoginInfo.Gold = UserData.LastLoginInfo.Gold + 100;
                UserData.SaveLoginData();
                SoundManager.Instance.PlaySFX(SFX.SFXTYPE.BUY_ITEM);
                UserData.LastLoginInfo.IsBind = true;
            }
        }

        UserData.SaveLoginData();
        SetNewUser();
        MainUI.instance.RefreshData();
    }

    /// <summary>
    /// Marks the next login as a bind and then runs the normal login path with the same info
    /// string.
    /// </summary>
    public void BindSuccess(string info)
    {
        isBinding = true;
        Debug.Log("@@@@@@@@@@@ Bind Success");
        LoginSuccess(info);
        //{"userid":"900229856","username":"900229856","usersnsid":"900229856","user_sgkey":"900229856","platformid":1}
    }

    /// <summary>
    /// Applies the Facebook profile (id, name and picture) to the login record, then asks the
    /// server for rank data on the player and all listed friends.
    /// </summary>
    void OnFaceBookData(string info)
    {
        Debug.Log("OnFaceBookData " + info);
        lastFacebookInfo = JsonUtility.FromJson<FacebookInfo>(info);
        UserData.LastLoginInfo.UserSNSid = lastFacebookInfo.id; // Facebook ID
        UserData.LastLoginInfo.Username = lastFacebookInfo.name; // Facebook nickName
        UserData.LastLoginInfo.Headimageurl = lastFacebookInfo.picture.data.url; // Facebook Picture
        // The player's own Facebook id comes first, followed by every friend id. If the friend
        // list is null, only the player's own id is sent.
        List<string> puids = new List<string >();
        puids.Add(UserData.LastLoginInfo.UserSNSid);
        if (lastFacebookInfo.friends.data != null)
        {
            foreach (FacebookInfo.FBPlayer friend in lastFacebookInfo.friends.data)
            {
                puids.Add(friend.id); // friends Facebook ID
            }
        }
        loginButton.gameObject.SetActive(false);
        profileRoot.SetActive(true);
        // The label shows the saved nickname, not the Facebook name that was just stored in
        // Username.
        userName.text = UserData.LastLoginInfo.LastNickName;
        WebImageCache.GetSprite(UserData.LastLoginInfo.headimageurl, ref userPicture);
        bool saved = UserData.SaveLoginData();
        Debug.Log("SaveLoginData : " + saved);
        RequestFriendData(puids.ToArray());
    }

    /// <summary>
    /// Callback for the WeChat friend request. It refreshes the profile header and rebuilds the
    /// ranking from UIFriendPopup.lastfrienddata.
    /// </summary>
    public void OnFriendData()
    {
        loginButton.gameObject.SetActive(false);
        profileRoot.SetActive(true);
        userName.text = UserData.LastLoginInfo.LastNickName;
        WebImageCache.GetSprite(UserData.LastLoginInfo.headimageurl, ref userPicture);
        bool saved = UserData.SaveLoginData();
        Debug.Log("SaveLoginData : " + saved);
        RefreshFriendData();
    }

    /// <summary>
    /// Sends "UserRank" with the current userid and a platform letter; callers that pass no letter
    /// get "G".
    /// </summary>
    public void RequestRankData(Action<string> onComplete, string platform="G")
    {
        Hashtable param = new Hashtable();
	    param.Add("muid", UserData.LastLoginInfo.userid);
	    param.Add("platform", platform);

	    APIManager.Request("UserRank", param, onComplete);
    }

    /// <summary>
    /// Replaces the ranking window's contents with the player's own row only. Visitors get an empty
    /// picture URL there.
    /// </summary>
    private void ShowRankMe()
    {
        List<FRIENDSCOREDATA.FRIEND_ITEM> list = new List<FRIENDSCOREDATA.FRIEND_ITEM>();

        if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraVisitor)
        {
            list.Add(new FRIENDSCOREDATA.FRIEND_ITEM { muid = UserData.LastLoginInfo.userid, bestscore = UserData.LastLoginInfo.BestKill.ToString(), nickname = UserData.LastLoginInfo.lastNickName, picture_url = string.Empty });
        }
        else
        {
            list.Add(new FRIENDSCOREDATA.FRIEND_ITEM { muid = UserData.LastLoginInfo.userid, bestscore = UserData.LastLoginInfo.BestKill.ToString(), nickname = UserData.LastLoginInfo.lastNickName, picture_url = UserData.LastLoginInfo.headimageurl });
        }
        rankingWindow.UpdateRankingInfo(list);

        rankingRoot.SetActive(true);
    }

    public void SetFriendAlarm(bool value)
    {
        MainUI.instance.btnFriendAlarm.enabled = value;
    }

    static Comparison<FRIENDSCOREDATA.FRIEND_ITEM> bestScoreLengthDescending = (f1, f2) =>
    {
        return f2.bestscore.Length.CompareTo(f1.bestscore.Length);
    };

    /// <summary>
    /// Rebuilds the ranking from UIFriendPopup.lastfrienddata and turns the friend alarm on when
    /// any entry is in state "A". If that data is null, the ranking is left as it is and the alarm
    /// is switched off.
    /// </summary>
    private void RefreshFriendData()
    {
        bool showFriendAlarm = false;
        if (UIFriendPopup.lastfrienddata != null)
        {
            if (UIFriendPopup.lastfrienddata.Count > 0)
            {
                List<FRIENDSCOREDATA.FRIEND_ITEM> list = new List<FRIENDSCOREDATA.FRIEND_ITEM>();

                FRIENDSCOREDATA.FRIEND_ITEM me = new FRIENDSCOREDATA.FRIEND_ITEM();
                me.muid = UserData.LastLoginInfo.Userid;
                me.nickname = UserData.LastLoginInfo.LastNickName;
                me.picture_url = UserData.LastLoginInfo.headimageurl;
                me.bestscore = UserData.LastLoginInfo.BestKill.ToString();
                list.Add(me);

                foreach (FRIENDRANKDATA.FRIENDITEM item in UIFriendPopup.lastfrienddata)
                {
                    // Only friends in state "F" are ranked; entries in any state other than "F" or
                    // "A" are ignored. Friend rows built here carry no muid.
                    if (item.friend_agree_state == "F")
                    {
                        FRIENDSCOREDATA.FRIEND_ITEM friendItem = new FRIENDSCOREDATA.FRIEND_ITEM();
                        friendItem.nickname = item.nickname;
                        friendItem.picture_url = item.imgurl;
                        friendItem.bestscore = item.bestscore;
                        list.Add(friendItem);
                    }
                    else if (item.friend_agree_state == "A")
                    {
                        showFriendAlarm = true;
                    }
                }

                // Sorts by numeric score, highest first: with scores "12" and "7", 7.CompareTo(12)
                // is -1, so "12" comes first. A score that does not parse counts as 0.
                list.Sort((f1, f2) =>
                    {
                        int p1, p2;
                        int.TryParse(f1.bestscore, out p1);
                        int.TryParse(f2.bestscore, out p2);
                        return p2.CompareTo(p1);
                    }
                );
                rankingWindow.UpdateRankingInfo(list);
            }
            else
            {
                ShowRankMe();
            }
        }

        SetFriendAlarm(showFriendAlarm);
    }

    /// <summary>
    /// Asks the server for the best scores of the given ids, then merges in the platform's friend
    /// list so that friends without a server score still appear, with a score of 0.
    /// </summary>
    private void RequestFriendData(string[] friends)
    {
        // The self-only ranking stays visible if the reply fails, has STATUS false or lists no
        // friends.
        ShowRankMe();

        Hashtable param = new Hashtable();
        param.Add("fuids", friends);

        APIManager.Request("UserFriendsRank", param, (json) =>
        {
            LateUpdaterLastOrder.AddAction(delegate
            {
                Debug.Log(json);
                try
                {
                    FRIENDSCOREDATA getdata;
                    getdata = JsonUtility.FromJson<FRIENDSCOREDATA>(json);
                    if (getdata.STATUS && getdata.RESDATA.friends != null && getdata.RESDATA.friends.Length > 0)
                    {
                        List<FRIENDSCOREDATA.FRIEND_ITEM> frienddata = new List<FRIENDSCOREDATA.FRIEND_ITEM>(getdata.RESDATA.friends);
                        int count = frienddata.Count;

                        if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraFacebookPlatform)
                        {
                            // The Facebook merge needs a parsed Facebook payload with an id;
                            // without one, the server list is shown as received.
                            if (!string.IsNullOrEmpty(lastFacebookInfo.id))
                            {
                                for (int i = 0; i < count; i++)
                                {
                                    // The player's own row gets the local picture and nickname;
                                    // other rows get their picture from the Facebook friend whose
                                    // id equals their userkey.
                                    if (frienddata[i].muid == UserData.LastLoginInfo.userid)
                                    {
                                        frienddata[i].picture_url = UserData.LastLoginInfo.headimageurl;
                                        frienddata[i].nickname = UserData.LastLoginInfo.lastNickName;
                                    }
                                    else
                                    {
                                        string url = FacebookInfo.FindPicture(frienddata[i].userkey, lastFacebookInfo.friends.data);
                                        frienddata[i].picture_url = url;
                                    }
                                }

                                // Facebook friends missing from the server result are appended.
                                // count tracks the list length, and the loop stops once an
                                // addition makes it 200.
                                foreach (FacebookInfo.FBPlayer item in lastFacebookInfo.friends.data)
                                {
                                    if (!frienddata.Exists(p => p.userkey == item.id))
                                    {
                                        FRIENDSCOREDATA.FRIEND_ITEM f = new FRIENDSCOREDATA.FRIEND_ITEM();
                                        f.nickname = item.name;
                                        f.picture_url = item.picture.data.url;
                                        f.bestscore = "0";
                                        frienddata.Add(f);
                                        count++;
                                        if (count == 200)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraWeChatPlatform)
                        {
                            bool isMe = false;
                            for (int i = 0; i < count; i++)
                            {
                                if (frienddata[i].muid == UserData.LastLoginInfo.userid)
                                {
                                    frienddata[i].picture_url = UserData.LastLoginInfo.headimageurl;
                                    frienddata[i].nickname = UserData.LastLoginInfo.lastNickName;
                                    isMe = true;
                                }
                                else
                                {
                                    // Pictures for WeChat friends come from the UIFriendPopup
                                    // entry whose friend_uid matches the row's userkey.
                                    FRIENDRANKDATA.FRIENDITEM user = UIFriendPopup.lastfrienddata.Find(k => k.friend_uid == frienddata[i].userkey);
                                    frienddata[i].picture_url = user.imgurl;
                                }
                            }
                            // If the server result did not include the player, an own row with the
                            // local best kill is added.
                            if(!isMe)
                            {
                                FRIENDSCOREDATA.FRIEND_ITEM me = new FRIENDSCOREDATA.FRIEND_ITEM();
                                me.nickname = UserData.LastLoginInfo.lastNickName;
                                me.picture_url = UserData.LastLoginInfo.headimageurl;
                                me.bestscore = UserData.LastLoginInfo.BestKill.ToString();
                                me.muid = UserData.LastLoginInfo.userid;
                                frienddata.Add(me);
                            }

                            // Friends from UIFriendPopup with no server row are appended with
                            // score "0", under the same 200 limit as above.
                            foreach (FRIENDRANKDATA.FRIENDITEM item in UIFriendPopup.lastfrienddata)
                            {
                                if (!frienddata.Exists(p => p.userkey == item.friend_uid))
                                {
                                    FRIENDSCOREDATA.FRIEND_ITEM f = new FRIENDSCOREDATA.FRIEND_ITEM();
                                    f.nickname = item.nickname;
                                    f.picture_url = item.imgurl;
                                    f.bestscore = "0";
                                    frienddata.Add(f);
                                    count++;
                                    if (count == 200)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        rankingWindow.UpdateRankingInfo(frienddata);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            });
        });
    }

    /// <summary>
    /// Uploads the whole local record to the server as "UserSet2", including a JSON copy of
    /// LastLoginInfo. The reply is not read.
    /// </summary>
    private void SetNewUser()
    {
        MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;

        // A record without a social id uses its userid as the userkey.
        if (string.IsNullOrEmpty(UserData.LastLoginInfo.UserSNSid))
        {
            UserData.LastLoginInfo.UserSNSid = UserData.LastLoginInfo.userid;
        }
        Hashtable param = new Hashtable();
        param.Add("muid", UserData.LastLoginInfo.userid);
        param.Add("userkey", UserData.LastLoginInfo.UserSNSid);
        param.Add("platform", GetPlatform(UserData.LastLoginInfo.platform));
        param.Add("nation", UserData.LastLoginInfo.LastFlag);
        param.Add("nickname", UserData.LastLoginInfo.lastNickName);
        param.Add("todayscore", UserData.LastLoginInfo.LastKill);
        param.Add("userdata", JsonUtility.ToJson(UserData.LastLoginInfo));
        param.Add("tankskin", UserData.LastLoginInfo.SelectedSkin);
        param.Add("imgurl", UserData.LastLoginInfo.Headimageurl);
        param.Add("market_div", APIManager.GetMarketDiv());
        param.Add("version", Application.version);

        APIManager.Request("UserSet2", param, null);
    }

    /// <summary>
    /// Maps the stored platform to its letter: "W" for WeChat, "F" for Facebook, and "G" for every
    /// other platform or when no record is loaded.
    /// </summary>
    public static string GetPlatform()
    {
        if (UserData.LastLoginInfo != null)
        {
            if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraWeChatPlatform)
            {
                return "W";
            }
            else if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraFacebookPlatform)
            {
                return "F";
            }
        }

        return "G";
    }

    /// <summary>
    /// Same mapping as the parameterless overload, but for the given platform and without the null
    /// check.
    /// </summary>
    public static string GetPlatform(AlvaraPlatformType platform)
    {
        if (platform == AlvaraPlatformType.AlvaraWeChatPlatform)
        {
            return "W";
        }
        else if (platform == AlvaraPlatformType.AlvaraFacebookPlatform)
        {
            return "F";
        }
        return "G";
    }

    /// <summary>
    /// Saves a nickname entered in the input field and updates the labels and the player's own
    /// ranking row.
    /// </summary>
    public void ChangeNickName(string value)
    {
        // A nickname found in the blocked-word data is rejected, and the field is reset to the
        // saved nickname.
        if (GameData.instance.blockWordData.Find(value))
        {
            MainUI.instance.uiGamePlayInfo.inputFieldNickname.text = UserData.LastLoginInfo.lastNickName;
            return;
        }
        Debug.Log("Nickname Saved : " + value);
        UserData.LastLoginInfo.lastNickName = value;
        UserData.SaveLoginData();
        userName.text = value;
        txtGuestID.text = value;

        // Visitors have a ranking that shows only themselves, so it is rebuilt; other platforms
        // update the player's row inside the existing friend ranking.
        if (UserData.LastLoginInfo.platform == AlvaraPlatformType.AlvaraVisitor)
        {
            ShowRankMe();
        }
        else
        {
            UpdateRankingMe();
        }
    }

    public void UpdateRankingMe()
    {
        rankingWindow.UpdateMyScore(UserData.LastLoginInfo.Userid, UserData.LastLoginInfo.lastNickName, UserData.LastLoginInfo.BestKill.ToString());
    }

    /// <summary>
    /// Adds the gold and gem gifts to the local record, saves it locally and on the server, and
    /// shows the result popup.
    /// </summary>
    private void OnGiftData(RANKLISTDATA.RESDATA_GIFT[] gift)
    {

        string title = GameData.instance.GetLanguage("COUPONPOP_NOTI_DESC") + " ";

        int gold = 0;
        int gem = 0;
        string goldStr = string.Empty;
        string gemStr = string.Empty;

        // Counts with the same name are summed, and names other than "gold" and "gem" are skipped.
        // For example, gold 50, gem 5 and gold 30 give gold 80 and gem 5.
        foreach (RANKLISTDATA.RESDATA_GIFT item in gift)
        {
            if (item.name == "gold")
            {
                gold = gold + item.count;
            }
            else if (item.name == "gem")
            {
                gem = gem + item.count;
            }
        }

        if (gold > 0)
        {
            goldStr = gold + GameData.instance.GetLanguage("SHOP_GOLD_UNIT");
        }
        if (gem > 0)
        {
            gemStr = gem + GameData.instance.GetLanguage("SHOP_GEM_UNIT");
        }
        // Only the non-zero amounts are named, joined by a comma: "80<gold unit>,5<gem unit>".
        // When both totals are 0, the method returns without saving or showing anything.
        if (gold > 0 && gem > 0)
        {
            title += goldStr + "," + gemStr;
        }
        else if (gold > 0 && gem == 0)
        {
            title += goldStr;
        }
        else if (gold == 0 && gem > 0)
        {
            title += gemStr;
        }
        else
        {
            return;
        }

        UserData.LastLoginInfo.Gem = UserData.LastLoginInfo.Gem + gem;
        UserData.LastLoginInfo.Gold = UserData.LastLoginInfo.Gold + gold;
        UserData.SaveLoginData();
        TankClient3.instance.SaveDataToServer();
        MainUI.instance.OpenCouponResult(title);
    }
    #endregion
}
