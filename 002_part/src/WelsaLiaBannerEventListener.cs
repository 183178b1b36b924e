/*
 * Writes a Unity log line for each banner and interstitial notification raised by the static
 * events of WelsaLiaBannerManager. OnEnable attaches every handler and OnDisable detaches the same
 * set, so the subscriptions exist only while this component is enabled. The handlers hold no state
 * and only write fixed text to the log.
 */
using UnityEngine;

public class WelsaLiaBannerEventListener: MonoBehaviour
{
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	/// <summary>
	/// Each += here has a matching -= in OnDisable. Because the events are static, a handler left
	/// attached would keep a reference to this component after it is disabled or destroyed, and
	/// enabling it again would add a second subscription that logs every event twice.
	/// </summary>
	void OnEnable()
    {
        WelsaLiaBannerManager.adYuMiDidStartAdEvent += adYuMiDidStartAdEvent;
        WelsaLiaBannerManager.adYuMiDidReceiveAdEvent += adYuMiDidReceiveAdEvent;
        WelsaLiaBannerManager.adYuMiDidFailToReceiveAdEvent += adYuMiDidFailToReceiveAdEvent;
        WelsaLiaBannerManager.adYuMiClickAdEvent += adYuMiClickAdEvent;
        WelsaLiaBannerManager.adYuMiDeleteAdEvent += adYuMiDeleteAdEvent;


        WelsaLiaBannerManager.YuMIInterstitialDidReceiveAdEvent += YuMIInterstitialDidReceiveAdEvent;
        WelsaLiaBannerManager.YuMIInterstitialDidFailToReceiveAdEvent += YuMIInterstitialDidFailToReceiveAdEvent;
        WelsaLiaBannerManager.YuMIInterstitialDidDismissScreenEvent += YuMIInterstitialDidDismissScreenEvent;
        WelsaLiaBannerManager.YuMIInterstitialClickAdEvent += YuMIInterstitialClickAdEvent;
    }

    void OnDisable()
    {
        WelsaLiaBannerManager.adYuMiDidStartAdEvent -= adYuMiDidStartAdEvent;
        WelsaLiaBannerManager.adYuMiDidReceiveAdEvent -= adYuMiDidReceiveAdEvent;
        WelsaLiaBannerManager.adYuMiDidFailToReceiveAdEvent -= adYuMiDidFailToReceiveAdEvent;
        WelsaLiaBannerManager.adYuMiClickAdEvent -= adYuMiClickAdEvent;
        WelsaLiaBannerManager.adYuMiDeleteAdEvent -= adYuMiDeleteAdEvent;


        WelsaLiaBannerManager.YuMIInterstitialDidReceiveAdEvent -= YuMIInterstitialDidReceiveAdEvent;
        WelsaLiaBannerManager.YuMIInterstitialDidFailToReceiveAdEvent -= YuMIInterstitialDidFailToReceiveAdEvent;
        WelsaLiaBannerManager.YuMIInterstitialDidDismissScreenEvent -= YuMIInterstitialDidDismissScreenEvent;
        WelsaLiaBannerManager.YuMIInterstitialClickAdEvent -= YuMIInterstitialClickAdEvent;
    }

    void adYuMiDidStartAdEvent()
    {
        Debug.Log("welsaLia,didStartAd");
    }

    void adYuMiDidReceiveAdEvent()
    {
        Debug.Log("welsaLia,didReceiveAd");
    }

    /// <summary>
    /// The error text from the manager is accepted only to match the Action&lt;string&gt;
    /// signature; it is not written to the log, so failures show only the fixed message.
    /// </summary>
    void adYuMiDidFailToReceiveAdEvent(string error)
    {
        Debug.Log("welsaLia,didFailToReceiveAd");
    }

    void adYuMiClickAdEvent()
    {
        Debug.Log("welsaLia,clickAd");
    }

    void adYuMiDeleteAdEvent()
    {
        Debug.Log("welsaLia,deleteAd");
    }
    

    /// <summary>
    /// The interstitial handlers follow the same pattern as the banner ones above and are attached
    /// and detached together with them.
    /// </summary>
    void YuMIInterstitialDidReceiveAdEvent()
    {
        Debug.Log("interstital, DidReceive");
    }

    void YuMIInterstitialDidFailToReceiveAdEvent(string error)
    {
        Debug.Log("interstital, DidFailToReceiveAd");
    }

    void YuMIInterstitialDidDismissScreenEvent()
    {
        Debug.Log("interstital, DismissScreen");
    }

    void YuMIInterstitialClickAdEvent()
    {
        Debug.Log("interstital, Click");
    }
}
