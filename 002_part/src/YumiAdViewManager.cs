/*
 * Bridges native ad code and C#. WelsaLiaBannerUnity calls native functions that set up and
 * control a banner and an interstitial. WelsaLiaBannerManager turns incoming callbacks into static
 * C# events, and it lives on one persistent GameObject named after its class. The
 * InterstitialAdCallbackListener methods forward to the same raisers as the YuMI methods, so both
 * callback paths reach one set of events. Subscribers attach to those events without needing a
 * reference to the manager.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Assets.YumiUnityAdUtils;

public class WelsaLiaBannerManager: MonoBehaviour,InterstitialAdCallbackListener
{

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
    /// <summary>
    /// These events are static, so every manager instance and every scene shares them. A handler
    /// stays attached until it removes itself.
    /// </summary>
    public static event Action adYuMiDidStartAdEvent;
    public static event Action adYuMiDidReceiveAdEvent;
    public static event Action<string> adYuMiDidFailToReceiveAdEvent;
    public static event Action adYuMiClickAdEvent;
    public static event Action adYuMiDeleteAdEvent;

    public static event Action YuMIInterstitialDidReceiveAdEvent;
    public static event Action<string> YuMIInterstitialDidFailToReceiveAdEvent;
    public static event Action YuMIInterstitialDidDismissScreenEvent;
    public static event Action YuMIInterstitialClickAdEvent;


    


    void Awake()
    {
        // The GameObject takes the class name, WelsaLiaBannerManager, so messages addressed by that
        // fixed name reach it. DontDestroyOnLoad keeps this receiver alive across scene loads.
        this.gameObject.name = this.GetType().ToString();
        DontDestroyOnLoad(this.gameObject);
    }



    public void welsaLiaDidStartAd()
    {
        // Raising a delegate that has no subscribers would throw a NullReferenceException, so each
        // raiser checks for null first. When nobody is subscribed, the callback is simply dropped.
        if (adYuMiDidStartAdEvent != null)
        {
            adYuMiDidStartAdEvent();
        }
    }

    public void welsaLiaDidReceiveAd()
    {
        if (adYuMiDidReceiveAdEvent!= null)
        {
            adYuMiDidReceiveAdEvent();
        }
    }

    public void welsaLiaDidFailToReceiveAd(string error)
    {
        if (adYuMiDidFailToReceiveAdEvent!= null)
        {
            adYuMiDidFailToReceiveAdEvent(error);
        }
    }


    public void welsaLiaClickAd()
    {
        if (adYuMiClickAdEvent != null)
        {
            adYuMiClickAdEvent();
        }
    }
    public void YuMIInterstitialClick()
    {
        if (YuMIInterstitialClickAdEvent != null)
        {
            YuMIInterstitialClickAdEvent();
        }
    }

    public void YuMIInterstitialDidReceiveAd()
    {
        if(YuMIInterstitialDidReceiveAdEvent != null)
        {
            YuMIInterstitialDidReceiveAdEvent();
        }
    }

    /// <summary>
    /// Raises the interstitial failure event and passes the error text through unchanged.
    /// onInterstitialPreparedFailed reaches the event through this method.
    /// </summary>
    public void YuMIInterstitial(string error)
    {
        if (YuMIInterstitialDidFailToReceiveAdEvent!= null)
        {
            YuMIInterstitialDidFailToReceiveAdEvent(error);
        }
    }

    public void YuMIInterstitialDidDismissScreen()
    {
        if (YuMIInterstitialDidDismissScreenEvent!= null)
        {
            YuMIInterstitialDidDismissScreenEvent();
        }
    }

    /// <summary>
    /// The SDK's failure payload goes on unchanged as the error text of
    /// YuMIInterstitialDidFailToReceiveAdEvent.
    /// </summary>
    public void onInterstitialPreparedFailed(string data)
    {
        YuMIInterstitial(data);
    }

    /// <summary>
    /// The data payload is not read here, in onInterstitialClosed or in onInterstitialClicked; only
    /// the matching event is raised.
    /// </summary>
    public void onInterstitialPrepared(string data)
    {
        YuMIInterstitialDidReceiveAd();
    }

    public void onInterstitialExposure(string data)
    {

    }

    public void onInterstitialClosed(string data)
    {
        YuMIInterstitialDidDismissScreen();
    }

    public void onInterstitialClicked(string data)
    {
        YuMIInterstitialClick();
    }
}

/// <summary>
/// Static wrapper over the native functions declared below. It keeps no fields, so values such as
/// the banner position and the hidden flag are read from the native side on each call.
/// </summary>
public class WelsaLiaBannerUnity
{
    public enum AdViewYMType
    {
        AdViewYMTypeNormalBanner = 1,
        AdViewYMTypeLargeBanner = 2,
    }

	/// <summary>
	/// DllImport("__Internal") binds to functions linked into the player binary itself rather than
	/// to a separate library, so these calls resolve only in builds that contain that native code.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void _initWelsaLiaView(AdViewYMType adtype,string yumiKey,string channelId,string versionId,bool isStop,bool isAutoAdSize);

    [DllImport("__Internal")]
	private static extern void _Setposition (float x, float y);


    [DllImport("__Internal")]
	private static extern float _Getposition_X ();


    [DllImport("__Internal")]
	private static extern float _Getposition_Y ();


    [DllImport("__Internal")]
	private static extern void _setWelsaLiaViewHidden (bool ishidden);


    [DllImport("__Internal")]
	private static extern bool _GetWelsaLiaViewhidden ();


    [DllImport("__Internal")]
	private static extern void _releaseWelsaLiaView ();



    [DllImport("__Internal")]
    private static extern void _initWelsaLiaInterstitalView(string yumiKey, string channelId, string versionId, bool isStop);

    [DllImport("__Internal")]
    private static extern void _presentWelsaLiaInterstitalView();

    [DllImport("__Internal")]
    private static extern void _startDebugging();


    public static void initWelsaLiaView(AdViewYMType adtype,string yumiKey, string channelId, string versionId, bool isStop, bool isAutoAdSize)
    {
        // Only the two declared enum values reach native code. Any other value cast to
        // AdViewYMType, for example 3, falls to default, and nothing is initialised.
        switch (adtype)
        {
            case AdViewYMType.AdViewYMTypeNormalBanner:
                _initWelsaLiaView(AdViewYMType.AdViewYMTypeNormalBanner,yumiKey, channelId, versionId, isStop, isAutoAdSize);
                break;
            case AdViewYMType.AdViewYMTypeLargeBanner:
                _initWelsaLiaView(AdViewYMType.AdViewYMTypeLargeBanner,yumiKey, channelId, versionId, isStop, isAutoAdSize);
                break;
            default:
                break;
        }
    }

	public static void setPosition (float x, float y)
	{
		// In the macOS editor the native call is skipped, so changing the position has no effect
		// there.
		if (Application.platform != RuntimePlatform.OSXEditor ) {
			_Setposition (x, y);
		}
	}
    

	public static float[] getPosition ()
	{
		// A new two-element array is built on each call, with x at index 0 and y at index 1, each
		// read by its own native call.
		float[] pos = new float[2];

		pos [0] = _Getposition_X ();
		pos [1] = _Getposition_Y ();

		return pos;
	}

   
	public static void setWelsaLiaViewHidden (bool ishidden)
	{
		// The requested flag is logged before it is passed on, so the log records each hide and
		// show request.
		UnityEngine.Debug.Log("this is log------"+ishidden);
		_setWelsaLiaViewHidden (ishidden);
	}
    

	public static bool getWelsaLiaViewHidden ()
	{
		return _GetWelsaLiaViewhidden ();
	}
    

	public static void releaseWelsaLiaView ()
	{
		// As in setPosition, the release is skipped in the macOS editor.
		if (Application.platform != RuntimePlatform.OSXEditor) {
			_releaseWelsaLiaView ();
		}
	}

    public static void initWelsaLiaInterstitalView(string yumiKey,string channelId,string versionId,bool isStop)
    {
        _initWelsaLiaInterstitalView(yumiKey,channelId,versionId,isStop);
    }

    public static void presentWelsaLiaInterstitalView()
    {
        _presentWelsaLiaInterstitalView();
    }

    public static void startDebugging()
    {
        _startDebugging();
    }
}
