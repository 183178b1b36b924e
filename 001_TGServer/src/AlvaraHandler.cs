/*
 * Gives game code one static entry point to the native platform for login, binding, logout,
 * sharing, announcements, payment, connectivity checks and QR scanning. Most calls go to
 * _AndroidCallback.instance, while Facebook login and bind call the statically linked __Internal
 * externs declared below. Request-style calls return nothing; the platform answers later through
 * AlvaraHandlerManager, whose callbacks set the static status flags here and replace
 * IAPProductCache. A few queries are answered locally instead: the app version, the cached bundle
 * version, and fixed results for device region, share status and QR creation.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// 开放平台单机版 数据信息
/// </summary>
[Serializable]
public class AlvaraInitData
{
    public int daylimit;    //分享邀请日上限（0不限制）
    public int weeklimit;	//分享邀请周上限（0不限制）
    public int coin;        //财富值（绑定账户自动返利、分享成功）
    public int incr_reward;    //今日进入绑定活动并获得的奖励（绑定账户后）
}

/// <summary>
/// 生成二维码以及扫码获取的ID
/// </summary>
[Serializable]
public class QRCodeID
{
    public string userid; //玩家ID
}

/// <summary>
/// 开放平台显示分享弹窗界面数据
/// </summary>
[Serializable]
public class AlvaraShareData
{
    public string share_link;	//分享链接
    public int total_reward;    //一个月积累的所有奖励
    public int day_reward;      //当天积累的奖励
}

/// <summary>
/// zplay对接代码
/// </summary>
public class AlvaraHandler
{   
    /// <summary>
    /// Product list with prices. AlvaraHandlerManager either parses it from the platform's reply or
    /// builds it from local shop data, and it stays null until one of those runs.
    /// </summary>
    public static IAPProductList IAPProductCache= null;
    /// <summary>
    /// Result of the most recent IsInternetConnectionAvailable or CheckInternet call, kept so other
    /// code can read it without probing again. It is false until one of them runs.
    /// </summary>
    public static bool lastInternetConnection = false;
    /// <summary>
    /// These flags are written by AlvaraHandlerManager callbacks. The isInit flags are set only on
    /// success, while the RequestCompleted flags are set on both success and failure, so code that
    /// polls can tell a finished failed request from a pending one.
    /// </summary>
    public static bool isInitPlatform = false;
    public static bool isInitShare = false;
    public static bool isInitShareMessage = false;    
    public static bool isPlatformRequestCompleted = false;
    public static bool isShareRequestCompleted = false;    

    #region pinvokes
    // platform共用
    [DllImport("__Internal")]
    private static extern void _alvaraInitRequestWithGameiD(string gameId, string channelId, string userID, bool abroadPublish);

    // 平台分享
    [DllImport("__Internal")]
    private static extern void _getAlvaraShareMessage();

    [DllImport("__Internal")]
    private static extern bool _getAlvaraShareConfirmCurrentStatus();

    [DllImport("__Internal")]
    private static extern void _alvaraCpoyURL();

    [DllImport("__Internal")]
    private static extern void _alvaraClickShare();

    [DllImport("__Internal")]
    private static extern void _alvaraFriendClickShare();

    // 广告轮播
    [DllImport("__Internal")]
    private static extern void _alvaraGGInitSendGongGaoRequestWithGameId(string gameId, string channelId);

    [DllImport("__Internal")]
    private static extern void _alvaraGGshowGonggao();

    // 平台登录
    [DllImport("__Internal")]
    private static extern void _alvaraPlatInit(string gameId, string channelId, bool abroadPublish);

    [DllImport("__Internal")]
    private static extern void _weChatLogin();

    [DllImport("__Internal")]
    private static extern void _facebookLogin();

    [DllImport("__Internal")]
    private static extern void _weChatBind();

    [DllImport("__Internal")]
    private static extern void _facebookBind();

    [DllImport("__Internal")]
    private static extern void _guestLogin();

    [DllImport("__Internal")]
    private static extern void _logOut();

    [DllImport("__Internal")]
    private static extern void _getFacebookData();

    [DllImport("__Internal")]
    private static extern string _getFacebookID();

    [DllImport("__Internal")]
    private static extern bool _currentDeviceAreaIsSetForChina();

    // 支付 & 版本不要混淆
    [DllImport("__Internal")]
    private static extern void _alvaraUseIAPWithProductId(string productId, string price, string gameOrderId, string userInfoString, string cpInfo);

    [DllImport("__Internal")]
    private static extern string _GetCFBundleVersion();

    [DllImport("__Internal")]
    private static extern bool _isInternetConnectionAvailable(string url);

    // 扫码 & 版本不要混淆
    [DllImport("__Internal")]
    private static extern string _alvaraCreateQRCodeViewSize(float size, float height);

    [DllImport("__Internal")]
    private static extern void _alvaraScanQRCodeWithViewController();
    #endregion
    
    // Android登陆
    public static void InitAlvaraLogin(string gameId, string channelId, bool abroadPublish)
    {
        // The cache is filled from local shop data first so prices exist before the platform
        // replies. A later price callback overwrites it.
        if (IAPProductCache == null)
            AlvaraHandlerManager.MakeIAPCache();
        
        _AndroidCallback.instance._AlvaraOnlineInitSDK();
    }

    public static void WeChatLogin()
    {
        _AndroidCallback.instance._AlvaraOnlineInitSDK();
    }

    public static void QQLogin()
    {
        _AndroidCallback.instance._AlvaraOnlineInitSDK();
    }

    public static void DefaultLogin()
    {
        AndroidChinaLogin();
    }
    /// <summary>
    /// loginType goes unchanged to the native unified login call.
    /// </summary>
    public static void UnifiedAndroidChinaLogin(int loginType)
    {
        _AndroidCallback.instance._AlvaraOnlineUnifiedLogin(loginType);
    }

    public static void UnifiedAndroidChinaBind(int bindType)
    {
        _AndroidCallback.instance._AlvaraOnlineUnifiedBind(bindType);
    }
    public static void AndroidChinaLogin()
    {        
        _AndroidCallback.instance._AlvaraOnlineLogin();
    }

    /// <summary>
    /// QQBind and WeChatBind differ only in the bind type number they pass to the native unified
    /// bind. GuestLogin passes 0 to the unified login.
    /// </summary>
    public static void QQBind()
    {
        _AndroidCallback.instance._AlvaraOnlineUnifiedBind(3);
    }

    public static void WeChatBind()
    {        
        _AndroidCallback.instance._AlvaraOnlineUnifiedBind(2);
    }

    /// <summary>
    /// Facebook login and bind call the __Internal externs directly and do not go through
    /// _AndroidCallback.
    /// </summary>
    public static void FacebookLogin()
    {
        _facebookLogin();
    }

    public static void FacebookBind()
    {
        _facebookBind();
    }

    public static void GuestLogin()
    {
        _AndroidCallback.instance._AlvaraOnlineUnifiedLogin(0);
    }

    public static void Logout()
    {
        _AndroidCallback.instance._AlvaraOnlineLogout();
    }

    public static bool CurrentDeviceAreaIsSetForChina()
    {
        return false;
    }

    // Android分享

    public static void InitAlvaraShare(string gameId, string channelId, string userID, bool abroadPublish)
    {
        _AndroidCallback.instance._AlvaraShareSDKInit(userID);
    }

    public static void GetAlvaraShareMessage()
    {
    }

    public static bool GetAlvaraShareConfirmCurrentStatus()
    {
        return false;
    }

    /// <summary>
    /// A null or empty imgPath shares the link, and any other value is passed on as a photo path.
    /// For example, AlvaraClickShare() with no argument shares the link.
    /// </summary>
    public static void AlvaraClickShare( string imgPath = "" )
    {
        if (string.IsNullOrEmpty(imgPath))
            _AndroidCallback.instance._AlvaraShareSDKshareLink();
        else
        {
            _AndroidCallback.instance._AlvaraShareSDKsharePhoto( imgPath );
        }
    }

    public static void AlvaraFriendClickShare()
    {
        _AndroidCallback.instance._AlvaraShareSDKshareLink();
    }

    public static void AlvaraCpoyURL()
    {
        _AndroidCallback.instance._AlvaraShareSDKcopyShareLink();
    }

    // Android广告
    public static void AlvaraGGInitSendGongGaoRequestWithGameId(string gameId, string channelId)
    {
        _AndroidCallback.instance._AlvaraGGInit();
    }

    public static void AlvaraGGshowGonggao()
    {
        _AndroidCallback.instance._AlvaraGGShow();
    }

    public static void GetFacebookData()
    {
        _AndroidCallback.instance._GetFacebookData();
    }

    public static string GetFacebookID()
    {
        return _AndroidCallback.instance._GetFacebookID();
    }

    // Android支付 & 版本不要混淆

    public static string GetCFBundleVersion()
    {
        // The version is read from Unity's Application.version rather than from the native bundle
        // version extern.
        return Application.version;
    }

    /// <summary>
    /// Lazily cached copy of GoogleAnalyticsV4.s_bundleVersion. While that source is still empty,
    /// the field stays empty and the next call reads it again.
    /// </summary>
    static string bundleVersion = string.Empty;
    public static string GetBundleVersion()
    {
        if (string.IsNullOrEmpty(bundleVersion))
        {
            bundleVersion = GoogleAnalyticsV4.s_bundleVersion;
        }
        return bundleVersion;
    }

	/// <summary>
	/// The charged amount comes from shopdata.defprice, not from the price argument.
	/// </summary>
	public static void AlvaraUseIAPWithProductId(string productId, string price, string gameOrderId, string userInfoString, string cpInfo, AlvaRaShopData shopdata, string payType = "")
    {
        string sprice = shopdata.defprice;
        // An empty payType takes the full native pay call; any other value selects the shorter
        // call that names the pay type.
        if ( payType == string.Empty )
        {
            // The item label is the reward quantity followed by the localized text for key
            // SHOP_<rwdType>_UNIT. sprice + "00" appends two zeros to the price string, so "6"
            // becomes "600", and sprice itself is sent as well. The user id and nickname are read
            // from UserData.LastLoginInfo.
            _AndroidCallback.instance._AlvaraOnlineDoPay(gameOrderId, "1", "1", shopdata.rwdQuantity + MonoSingletonBase<GameData>.instance.GetLanguage("SHOP_" + shopdata.rwdType.ToString() + "_UNIT"), sprice + "00", sprice, "1", UserData.LastLoginInfo.userid, UserData.LastLoginInfo.lastNickName, "1", String.Format("花费{0}元购买{1}钻石",sprice, shopdata.rwdQuantity), productId, String.Format("购买{0}钻石", shopdata.rwdQuantity), "", "", "", "", "", "tank");
        }
        else
        {
            _AndroidCallback.instance._AlvaraOnlineAlvaraDoPay(payType, shopdata.rwdQuantity + MonoSingletonBase<GameData>.instance.GetLanguage("SHOP_" + shopdata.rwdType.ToString() + "_UNIT"), sprice, gameOrderId);
        }

    }

    public static bool IsInternetConnectionAvailable( string url )
    {
        // Probes the given URL through the native layer and stores the answer in
        // lastInternetConnection before returning it.
        lastInternetConnection = _AndroidCallback.instance._IsOnline(url);
        return lastInternetConnection;
    }

    public static bool CheckInternet()
    {
        // Same probe, made against APIManager.APIURI.
        lastInternetConnection = _AndroidCallback.instance._IsOnline(APIManager.APIURI);
        return lastInternetConnection;
    }

    public static string CreateQRCode()
    {
        return string.Empty;
    }

    public static void ScanQRCode()
    {
        // The scanned payload comes back later through
        // AlvaraHandlerManager.AlvaraSocialShareScanQRCodeViewWithMessage.
        _AndroidCallback.instance._AlvaraStartScanQRCode();
    }



}
