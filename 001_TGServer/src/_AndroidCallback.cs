/*
 * Forwards game requests to the current Android activity and receives that side's replies through
 * public methods that each take one string. Awake looks up the activity once and keeps the
 * component alive across scenes. Every forwarding method then calls the activity by method name,
 * so each Java-side name and argument list must match exactly. Replies the game acts on go to
 * AlvaraHandlerManager.init; some are only logged, and the created QR code is kept in a static
 * field for later reading. Calling any forwarding method before Awake has run throws, because the
 * activity reference is still null.
 */
using System;
using UnityEngine;

/// <summary>
/// Reachable through the static instance; if a second copy runs Awake, it replaces that reference
/// with itself.
/// </summary>
public class _AndroidCallback : MonoBehaviour {

    AndroidJavaClass mainActivityClass = null;
    /// <summary>
    /// Set once in Awake from UnityPlayer.currentActivity; every outgoing call below goes to this
    /// object.
    /// </summary>
    AndroidJavaObject unityPlayerActivityInst = null;
    public static _AndroidCallback instance;
    
    public Action<string> onScanComplete;
    /// <summary>
    /// Static, so it survives when the instance is replaced; it is null until the first QR creation
    /// callback, then holds the last string received.
    /// </summary>
    public static string lastQRCodeURL;
    void Awake()
    {
        if (null == mainActivityClass)
        {
            AndroidJavaClass helper = new AndroidJavaClass("com.alvara.ClashTank.main.Helper");
            // The helper supplies the activity class name at runtime, so the bridge does not
            // hard-code it.
            mainActivityClass = new AndroidJavaClass(helper.CallStatic<string>("GetMainActivityName"));
            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // currentActivity is the live activity object, so calls on it reach instance methods,
            // unlike the static class kept above.
            unityPlayerActivityInst = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
        
        instance = this;
        // Keeps this object, and with it the callback receivers, in place across scene loads.
        DontDestroyOnLoad(gameObject);
    }

#region NDK
    public string _GetAndroidConnectChannelOptions()
    {
        // The generic type must match the Java return type, or the call fails at runtime.
        return unityPlayerActivityInst.Call<string>("GetAndroidConnectChannelOptions");
    }
    public bool _IsOnline(string aURL)
    {
        return unityPlayerActivityInst.Call<bool>("_IsOnline",aURL);
    }

#endregion NDK



    #region GooglePlay

    public void _GoogleIAB_RestoreTransaction() {
        unityPlayerActivityInst.Call("GoogleIAB_RestoreTransaction");
    }


    #endregion GooglePlay


    #region AlvaraShareSDK


    public void _AlvaraShareSDKInit(string userUID)
    {
        unityPlayerActivityInst.Call("AlvaraShareSDKInit", userUID);
    }

    public void _AlvaraShareSDKcopyShareLink()
    {
        unityPlayerActivityInst.Call("AlvaraShareSDKcopyShareLink");
    }

    public void _AlvaraShareSDKgetShareLink()
    {
        unityPlayerActivityInst.Call("AlvaraShareSDKgetShareLink");
    }

    public void _AlvaraShareSDKsetShareDebug(bool isDebug)
    {
        unityPlayerActivityInst.Call("AlvaraShareSDKsetShareDebug", isDebug);
    }

    public void _AlvaraShareSDKshareLink() {
        unityPlayerActivityInst.Call("AlvaraShareSDKshareLink");
    }

    public void _AlvaraShareSDKsharePhoto(string photoPath) {
        unityPlayerActivityInst.Call("AlvaraShareSDKsharePhoto", photoPath);
    }

    public void _AlvaraStartScanQRCode()
    {
        unityPlayerActivityInst.Call("AlvaraStartScanQRCode");
    }

    public void _AlvaraCreatUserQRCode()
    {
        unityPlayerActivityInst.Call("AlvaraCreatUserQRCode");
    }
    #endregion AlvaraShareSDK

    #region ONLINESDK

    public void _AlvaraOnlineOnAlvaraShowLogo() {
        unityPlayerActivityInst.Call("AlvaraOnlineOnAlvaraShowLogo");
    }

    public void _AlvaraOnlineInitSDK() {
        unityPlayerActivityInst.Call("AlvaraOnlineInitSDK");
    }

    public void _AlvaraOnlineLogin() {
        unityPlayerActivityInst.Call("AlvaraOnlineLogin");
    }

    public void _AlvaraOnlineUnifiedLogin(int loginMethod)
    {
        // The int is passed through unchanged; what each value selects is decided on the Java
        // side.
        unityPlayerActivityInst.Call("AlvaraOnlineUnifiedLogin", loginMethod);
    }

    public void _AlvaraOnlineUnifiedBind(int bindMethod)
    {
        unityPlayerActivityInst.Call("AlvaraOnlineUnifiedBind", bindMethod);
    }

    public void _AlvaraOnlineOnAlvaraSdkSubmitExtendData(
        string roleId,//角色ID(必须)
        string roleName,//角色名称(必须)
        string roleLevel,//角色等级(必须)
        string zoneId,//游戏区ID（必须）
        string zoneName,//游戏区名称（必须）
        string sociatyName//公会名称（可选）
        ) {
            // Six strings are sent in this order; since all of them share one type, a swapped
            // order on either side would go unnoticed.
            unityPlayerActivityInst.Call("AlvaraOnlineOnAlvaraSdkSubmitExtendData",
                roleId, roleName, roleLevel, zoneId, zoneName, sociatyName);
    }
		
	public void _AlvaraOnlineLogout() {
        unityPlayerActivityInst.Call("AlvaraOnlineLogout");
    }

    public void _AlvaraOnlineUserCenter() {
        unityPlayerActivityInst.Call("AlvaraOnlineUserCenter");
    }

    public void _AlvaraOnlineDoPay(string orderId, string currency, string rate, string productName,
        string amount, string unitPrice, string productNumber, string roleId, string roleName,
        string grade, string body, string productId, string productSubject, string product_unit,
        string blance, string vip, string party, string serverName, string gameAbbreviation)
    {
        // Nineteen strings are passed by position, so reordering parameters here or in Java still
        // compiles and runs but puts values into the wrong fields.
        unityPlayerActivityInst.Call("AlvaraOnlineDoPay", orderId, currency, rate, productName, 
            amount, unitPrice, productNumber, roleId, roleName, grade, body, productId, productSubject, product_unit, 
            blance, vip,party, serverName, gameAbbreviation);
    }

    public void _AlvaraOnlineAlvaraDoPay(string typeName, string productName, string money, string orderID)
    {
        // A separate, shorter payment entry with four strings, unrelated to the nineteen-argument
        // call above.
        unityPlayerActivityInst.Call("AlvaraOnlineAlvaraDoPay", typeName, productName, money,orderID);
    }
    public void _AlvaraOnlineOnQuit()
    {
        unityPlayerActivityInst.Call("AlvaraOnlineOnQuit");
    }

    public void _AlvaraOnlineOnAlvaraSwitchUser() {
        unityPlayerActivityInst.Call("AlvaraOnlineOnAlvaraSwitchUser");
    }

    public void _AlvaraOnlineOnAlvaraUserFeedback(string title, string content)
    {
        unityPlayerActivityInst.Call("AlvaraOnlineOnAlvaraUserFeedback", title, content);
    }

    //***alvaraGG****

    public void _AlvaraGGInit() {
        // These calls take no arguments and return nothing; any result can only come back through
        // a receiver below.
        unityPlayerActivityInst.Call("AlvaraGGInit");
    }

    public void _AlvaraGGShow() {
        unityPlayerActivityInst.Call("AlvaraGGShow");
    }
		
	public void _AlvaraPushInit() {
        unityPlayerActivityInst.Call("AlvaraPushInit");
			
    }
		
    #endregion ONLINESDK

    #region FB
        public string _GetFacebookID()
        {
            // Unlike most calls here, this one returns its value directly rather than through a
            // callback.
            return unityPlayerActivityInst.Call<string>("GetFacebookID");
        }

        public void _GetFacebookData()
        {
            unityPlayerActivityInst.Call("GetFacebookData");
        }

        public void _cbOnFacebookData(string arg)
        {
            Debug.LogWarning("_cbOnFacebookData");
            // The raw string is handed on without any parsing.
            AlvaraHandlerManager.init.OnFacebookData(arg);
        }
    #endregion

    #region zplaysharesdk_Call_Back

        /// <summary>
        /// Every receiver takes exactly one string, even when it ignores it.
        /// </summary>
        public void _cbAlvaraInitCallbackSuccess(string arg)
        { 
            Debug.LogWarning("_cbAlvaraInitCallbackSuccess : "+arg);
            AlvaraHandlerManager.init.AlvaraSocialShareInitSuccessWithShareMessage(arg);
        }

        public void _cbAlvaraInitCallbackFail(string arg) {
            Debug.LogWarning("_cbAlvaraInitCallbackFail");
            AlvaraHandlerManager.init.AlvaraSocialShareFailed(arg);
        }

        public void _cbAlvaraShareCallbackSuccess(string arg) {
            Debug.LogWarning("_cbAlvaraShareCallbackSuccess "+arg);
            // The argument is only logged; the handler call carries no payload.
            AlvaraHandlerManager.init.AlvaraScocialSharePlatformSuccess();
        }
        /// <summary>
        /// Cancel is only logged, so the game gets no notice that a share was cancelled.
        /// </summary>
        public void _cbAlvaraShareCallbackError(string arg) {
            Debug.LogWarning("_cbAlvaraShareCallbackError "+arg);
            AlvaraHandlerManager.init.AlvaraScocialSharePlatformFailed();
        }

        public void _cbAlvaraShareCallbackCancel(string arg) {
            Debug.LogWarning("_cbAlvaraShareCallbackCancel "+arg);
        }

        public void _cbAlvaraShareLinkCallbackSuccess(string arg) {
            AlvaraHandlerManager.init.AlvaraSocialShareLinkSuccessWithMessage(arg);
            Debug.LogWarning("_cbAlvaraShareLinkCallbackSuccess");
            Debug.LogWarning(arg);
        }

        public void _cbAlvaraShareLinkCallbackFail(string arg) {
            Debug.LogWarning("_cbAlvaraShareLinkCallbackFail");
            Debug.LogWarning(arg);
        }

        public void _cbAlvaraOnlineBindCallbackResult(string arg) {
            // Null, empty and the literal "cancel" all map to the same code "1001"; any other
            // string, whatever its content, is passed on as user info.
            if (string.IsNullOrEmpty(arg))
            {
                AlvaraHandlerManager.init.PlatformFailed("1001");
            }
            else if (arg.Equals("cancel")) {
                AlvaraHandlerManager.init.PlatformFailed("1001");
            } else {
                AlvaraHandlerManager.init.PlatformBindingSuccessWithUserInfo(arg);
            }
            // This runs after the branch, so a null argument is logged too.
            Debug.Log(arg);
        }
        public void _cbAlvaraOnlineLoginCallbackResult(string arg)
        {
            // Same mapping as binding: for example, "cancel" gives PlatformFailed("1001"), while
            // "abc" goes to the login success handler.
            if (string.IsNullOrEmpty(arg))
            {
                AlvaraHandlerManager.init.PlatformFailed("1001");
            } else if (arg.Equals("cancel")) {
                AlvaraHandlerManager.init.PlatformFailed("1001");
            } else {
                AlvaraHandlerManager.init.PlatformLoginSuccessWithUserInfo(arg);
            }
            Debug.Log(arg);
        }
        public void _cbAlvaraOnlinePayResultCallbackSuccess(string arg) {
            Debug.LogWarning("_cbAlvaraOnlinePayResultCallbackSuccess");
            AlvaraHandlerManager.init.AlvaraIAPSuccessWithPayOrderID(arg);
        }
        public void _cbAlvaraOnlinePayResultCallbackFailed(string arg) {
            Debug.LogWarning("_cbAlvaraOnlinePayResultCallbackFailed");
            // Unlike login and bind, the failure code here is whatever string Java sent, not the
            // fixed "1001".
            AlvaraHandlerManager.init.PlatformFailed(arg);
        }
        public void _cbAlvaraOnlineLogoutCallbackSuccess(string arg) {
            Debug.LogWarning("_cbAlvaraOnlineLogoutCallbackSuccess");
            // The argument is ignored on success; only the error path forwards it.
            AlvaraHandlerManager.init.PlatformLogoutSuccess();
        }
        public void _cbAlvaraOnlineLogoutCallbackError(string arg) {
            Debug.LogWarning("_cbAlvaraOnlineLogoutCallbackError");
            AlvaraHandlerManager.init.PlatformLogoutFail(arg);
        }
        public void _cbAlvaraOnlineExitCallbackContinue(string arg) {
            Debug.LogWarning("_cbAlvaraOnlineExitCallbackContinue");
            // Choosing to continue only logs; the game keeps running with no handler call.
            Debug.LogWarning(arg);
        }
        public void _cbAlvaraOnlineExitCallbackExit(string arg) {
            Debug.LogWarning("_cbAlvaraOnlineExitCallbackExit");
            Debug.LogWarning(arg);
            // Quits directly from the callback, without telling the handler first.
            Application.Quit();
        }
        public void _cbAlvaraOnlineSwitchCallbackSuccess(string arg) {
            Debug.LogWarning("_cbAlvaraOnlineSwitchCallbackSuccess");
            Debug.LogWarning(arg);
            AlvaraHandlerManager.init.AlvaraOnlineSwitchCallbackSuccess(arg);
        }

        public void _cbAlvaraOnlineSwitchCallbackFail(string arg) {
            Debug.LogWarning("_cbAlvaraOnlineSwitchCallbackFail");
            Debug.LogWarning(arg);
            AlvaraHandlerManager.init.AlvaraOnlineSwitchCallbackFail(arg);
        }
    
        
        public void _cbAlvaraCreatQRCodeCallBack(string arg )
        {
            Debug.LogWarning("_cbAlvaraCreatQRCodeCallBack");
            Debug.LogWarning(arg);
            // Stored rather than forwarded, so code that requests a QR code must read
            // lastQRCodeURL after this callback runs; an earlier read sees null or the previous
            // code.
            lastQRCodeURL = arg;
        }

        public void _cbAlvaraScanCallBack(string arg )
        {
            Debug.LogWarning("_cbAlvaraScanCallBack");
            Debug.LogWarning(arg);
            AlvaraHandlerManager.init.AlvaraSocialShareScanQRCodeViewWithMessage(arg);
        }

        public void _cbAlvaraReferCurrentProductIDWithPrice(string arg) {
            Debug.LogWarning("_cbAlvaraReferCurrentProductIDWithPrice");
            AlvaraHandlerManager.init.AlvaraReferCurrentProductIDWithPrice(arg);
        }

        public void _cbAlvaraAntiAddictionQueryCallbackNonAge(string arg) {
            Debug.LogWarning("_cbAlvaraAntiAddictionQueryCallbackNonAge");
            // None of the three age-query results changes any state in this class.
            Debug.LogWarning(arg);
        }

        public void _cbAlvaraAntiAddictionQueryCallbackAdult(string arg) {
            Debug.LogWarning("_cbAlvaraAntiAddictionQueryCallbackAdult");
            Debug.LogWarning(arg);
        }
        public void _cbAlvaraAntiAddictionQueryCallbackNoUserInfo(string arg) {
            Debug.LogWarning("_cbAlvaraAntiAddictionQueryCallbackNoUserInfo");
            Debug.LogWarning(arg);
        }

        public void _cbAlvaraGGCallback(string arg) {
            Debug.LogWarning("_cbAlvaraGGCallback");
            // The ad request result and the pop-up close are each forwarded as their raw string.
            AlvaraHandlerManager.init.AlvaraGGSendRequestWithResult(arg);
        }

        public void _cbAlvaraGGCallbackClose(string arg) {
            Debug.LogWarning("_cbAlvaraGGCallbackClose");
            AlvaraHandlerManager.init.AlvaraGGClosePop(arg);
        }

    #endregion zplaysharesdk_Call_Back
}
