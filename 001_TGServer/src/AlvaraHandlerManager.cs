/*
 * Receives the native platform's asynchronous replies as named method calls on one persistent
 * GameObject and turns each reply into a static C# event for game code. Before raising an event,
 * several callbacks update shared state: the init and request-completed flags in AlvaraHandler, the
 * product price cache, and the last share data. The share init callback also credits gold to the
 * saved login data. Awake has to run before any reply arrives, because it fixes the object name
 * and keeps the object alive across scenes. Every handler checks its event for null, so a reply
 * with no subscribers does nothing beyond those state updates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// zplay对接显示 消息接收器
/// </summary>
public class AlvaraHandlerManager : MonoBehaviour
{
    /// <summary>
    /// The events are static so subscribers can register before the receiver object exists. Each is
    /// raised by the callback method with the matching name.
    /// </summary>
    public static event Action<string> alvaraSocialShareFailed;
    public static event Action<string> alvaraSocialShareInitSuccessWithShareMessage;
    public static event Action<string> alvaraSocialShareLinkSuccessWithMessage;

    public static event Action alvaraScocialSharePlatformSuccess;
    public static event Action alvaraScocialSharePlatformFailed;
    public static event Action alvaraScocialSharePlatformCancel;

    public static event Action<string> alvaraGGSendRequestWithResult;
    public static event Action alvaraGGClosePop;

    public static event Action alvaraViewControllerDidClosed;

    public static event Action platformInitCompleted;
    public static event Action<string> platformFailed;

    public static event Action<string> platformLoginSuccessWithUserInfo;
    public static event Action<string> platformBindingSuccessWithUserInfo;
    public static event Action<string, string> alvaraIAPSuccessWithPayOrderID;
    public static event Action<string> alvaraReferCurrentProductIDWithPrice;
    public static event Action<string> onFacebookData;
    public static event Action<string> alvaraSocialShareScanQRCodeViewWithMessage;

    public static event Action<string> alvaraOnlineSwitchCallbackSuccess;
    public static event Action<string> alvaraOnlineSwitchCallbackFail;
    public static event Action platformLogoutSuccess;
    public static event Action<string> platformLogoutFail;

    

    /// <summary>
    /// The most recent receiver instance, set in Awake.
    /// </summary>
    public static AlvaraHandlerManager init;
    /// <summary>
    /// Last parsed share init data and share link data. Each stays null until its callback first
    /// arrives.
    /// </summary>
    public static  AlvaraInitData lastInitData;
    public static AlvaraShareData lastShareData;

    void Start()
    {
    }

    void Awake()
    {
        init = this;
        // The object is renamed to the class name so native messages addressed by that name reach
        // it, whatever the scene called it.
        gameObject.name = GetType().ToString();
        // Kept across scene loads so replies that arrive after a scene change still have a
        // receiver.
        DontDestroyOnLoad(gameObject);
    }

    #region 分享初始化 & AlvaraShareData 接车
    // Share功能初始化成功接车消息
    public void AlvaraSocialShareInitSuccessWithShareMessage(string data)
    {
        lastInitData = JsonUtility.FromJson<AlvaraInitData>(data);
        // A positive incr_reward is added to gold and saved at once; for example, Gold 100 with
        // incr_reward 20 becomes 120. Zero or negative values change nothing.
        if (lastInitData.incr_reward > 0)
        {
            UserData.LastLoginInfo.Gold += lastInitData.incr_reward;
            UserData.SaveLoginData();
        }

        if (alvaraSocialShareInitSuccessWithShareMessage != null)
        {
            alvaraSocialShareInitSuccessWithShareMessage(data);
        }

		// The flags are set after the event, so subscribers still see isInitShare as false while
		// they handle it.
		AlvaraHandler.isInitShare = true;
		AlvaraHandler.isShareRequestCompleted = true;
    }

	public void AlvaraSocialShareFailed(string data)
	{
		// Marks the request as finished but leaves isInitShare as it was.
		AlvaraHandler.isShareRequestCompleted = true;

		if (alvaraSocialShareFailed != null)
		{
			alvaraSocialShareFailed (data);
		}
	}

    // Share功能分享消息分享链接接车消息
    public void AlvaraSocialShareLinkSuccessWithMessage(string data)
    {
        AlvaraHandler.isInitShareMessage = true;
        // The share link and the monthly and daily reward totals are kept in lastShareData for
        // later reads.
        lastShareData = JsonUtility.FromJson<AlvaraShareData>(data);

        if (alvaraSocialShareLinkSuccessWithMessage != null)
        {
            alvaraSocialShareLinkSuccessWithMessage(data);
        }
    }
    #endregion
    
    #region Share平台分享 & 工具类 接车
    // 平台分享成功
    public void AlvaraScocialSharePlatformSuccess()
    {
        if (alvaraScocialSharePlatformSuccess != null)
        {
            alvaraScocialSharePlatformSuccess();
        }
    }

    // 平台分享取消
    public void AlvaraScocialSharePlatformCancel()
    {
        if (alvaraScocialSharePlatformCancel != null)
        {
            alvaraScocialSharePlatformCancel();
        }
    }

    // 平台分享失败
    public void AlvaraScocialSharePlatformFailed()
    {
        if (alvaraScocialSharePlatformFailed != null)
        {
            alvaraScocialSharePlatformFailed();
        }
    }

    // 公告发送请求成功接车
    public void AlvaraGGSendRequestWithResult( string data )
    {
        if (alvaraGGSendRequestWithResult != null)
        {
            alvaraGGSendRequestWithResult(data);
        }
    }

    // 公告关闭弹窗接车
    public void AlvaraGGClosePop( string data )
    {
        if (alvaraGGClosePop != null)
        {
            alvaraGGClosePop();
        }
    }

    // 公告链接跳转是否关闭UnityView
    public void AlvaraViewControllerDidClosed()
    {
        if (alvaraViewControllerDidClosed != null)
        {
            alvaraViewControllerDidClosed();
        }
    }
    #endregion

    #region 平台登陆初始化
    // 平台登陆初始化接车
    public void PlatformInitCompleted()
    {
        // Success sets both flags, whereas PlatformFailed below sets only the completed flag.
        AlvaraHandler.isInitPlatform = true;
        AlvaraHandler.isPlatformRequestCompleted = true;
        Debug.Log("::PlatformInitCompleted " );
        if (platformInitCompleted != null)
        {
            platformInitCompleted();
        } 
    }

    public void PlatformFailed(string errorCode)
    {
        AlvaraHandler.isPlatformRequestCompleted = true;
        Debug.Log("::PlatformFailed " + errorCode);
        if (platformFailed != null)
        {
            platformFailed(errorCode);
        }
    }
    #endregion

    #region 平台登陆 获取登录成功信息 平台登录成功接车
    public void PlatformLoginSuccessWithUserInfo(string info)
    {
        Debug.Log("::PlatformLoginSuccessWithUserInfo " + info);
        if ( platformLoginSuccessWithUserInfo != null)
        {
            platformLoginSuccessWithUserInfo(info);
        }
    }

    public void PlatformBindingSuccessWithUserInfo( string info )
    {
        Debug.Log("::PlatformBindingSuccessWithUserInfo " + info);
        if ( platformBindingSuccessWithUserInfo != null )
        {
            platformBindingSuccessWithUserInfo(info);
        }

    }

    public void AlvaraIAPSuccessWithPayOrderID(string info)
    {
        Debug.Log("::AlvaraIAPSuccessWithPayOrderID " + info);

        // info is expected to hold two ';'-separated fields; "A;B" raises the event with "A" and
        // "B". The fields are indexed only when there is a subscriber, and fewer than two fields
        // makes that indexing throw.
        string[] fields = info.Split(';');
        if ( alvaraIAPSuccessWithPayOrderID != null )
        {   
            alvaraIAPSuccessWithPayOrderID(fields[0], fields[1]);
        }
    }

	public void PlatformLogoutSuccess()
	{
		Debug.Log("::PlatformLogoutSuccess ");
		if ( platformLogoutSuccess != null )
		{
			platformLogoutSuccess();
		}
	}
	
	public void PlatformLogoutFail(string info)
	{
		Debug.Log("::PlatformLogoutFail " + info);
		if ( platformLogoutFail != null )
		{
			platformLogoutFail(info);
		}
	}
    // 支付接车 当前bundleID存贮玩法下有该商品
    public void AlvaraReferCurrentProductIDWithPrice(string info)
    {
        Debug.Log("::AlvaraReferCurrentProductIDWithPrice " + info);
        // The event fires before the cache below is updated, so subscribers still see the previous
        // IAPProductCache.
        if (alvaraReferCurrentProductIDWithPrice != null)
        {
            alvaraReferCurrentProductIDWithPrice(info);
        }
        // A reply of "0" rebuilds the cache from local shop data. Any other reply is parsed as
        // IAPProductList JSON.
        if ( info == "0" )
        {
            MakeIAPCache();
        }
        else
        {
            AlvaraHandler.IAPProductCache = JsonUtility.FromJson<IAPProductList>(info);
        }

        // In either case the platform counts as initialized, the same as after
        // PlatformInitCompleted.
        AlvaraHandler.isInitPlatform = true;
		AlvaraHandler.isPlatformRequestCompleted = true;
    }

    /// <summary>
    /// Rebuilds IAPProductCache from the local shop table using only CURRENCY rows and their
    /// default price, locale and currency code. If there are no such rows, the cache holds an empty
    /// array rather than null.
    /// </summary>
    public static void MakeIAPCache()
    {
        List<IAPProduct> prod = new List<IAPProduct>();
        foreach ( var data in MonoSingletonBase<GameData>.instance.alvaraShopData.dataArray )
        {
            if (data.type == AlvaRaShopData.Type.CURRENCY)
            {
                // The product ID comes from googleStoreKey when the channel option sZYID equals
                // "zw001", and from platformkey2 otherwise.
                prod.Add(new IAPProduct { productID = FrontEnd.CHANNELOPTIONS.sZYID == "zw001" ? data.googleStoreKey : data.platformkey2, productIDZH = FrontEnd.CHANNELOPTIONS.sZYID == "zw001" ? data.googleStoreKey : data.platformkey2, priceLocale = data.defpriceLocale, price = data.defprice, currencyCode = data.defcurrCode });
            }
        }
        AlvaraHandler.IAPProductCache = new IAPProductList { products = prod.ToArray() };
    }

    public void OnFacebookData(string info)
    {
        Debug.Log("::OnFacebookData " + info);

        if (onFacebookData != null)
        {
            onFacebookData(info);
        }
    }

    public void AlvaraSocialShareScanQRCodeViewWithMessage( string code )
    {
        QRCodeID qrCodeId = null;

        // A payload that fails to parse is swallowed and leaves qrCodeId null, so no event is raised.
        // On success, only the userid field is passed on.
        try
        {
            qrCodeId = JsonUtility.FromJson<QRCodeID>(code);

        }catch { }
        Debug.Log("::AlvaraSocialShareScanQRCodeViewWithMessage " + code);
        if ( qrCodeId != null && alvaraSocialShareScanQRCodeViewWithMessage != null )
        {
            alvaraSocialShareScanQRCodeViewWithMessage(qrCodeId.userid);
        }
    }

    // zplay切换账号成功回调 -- 参数为切换成功后或者绑定关系已经存在后的相应用户信息
    public void AlvaraOnlineSwitchCallbackSuccess(string userinfo)
    {
        if (alvaraOnlineSwitchCallbackSuccess != null)
        {
            alvaraOnlineSwitchCallbackSuccess(userinfo);
        }
    }

    //zplay切换账号失败时回调
    public void AlvaraOnlineSwitchCallbackFail(string arg)
    {
        if (alvaraOnlineSwitchCallbackFail != null)
        {
            alvaraOnlineSwitchCallbackFail(arg);
        }
    }

    #endregion
}
