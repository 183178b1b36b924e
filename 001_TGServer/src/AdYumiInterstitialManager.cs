/*
 * Loads and shows YuMi interstitials through static state shared by all callers. Init builds the
 * instance, which copies its IDs from FrontEnd. It then subscribes the static handlers to the
 * WelsaLiaBannerManager events and creates the YumiUnityAdUtils wrapper, so it must run before any
 * request or show. A static isLoaded flag is cleared on each request and on close and set by the
 * received event, and a show plays only while the flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdYumiInterstitialManager
{
	public string adUnitId  = string.Empty;
	public string adChanId  = string.Empty;
	public string adVerId  = string.Empty;

	/// <summary>
	/// Set by HandleInterstitialLoaded and cleared by RequestInterstitial and by
	/// HandleInterstitialClosed, so a shown ad is not shown again.
	/// </summary>
	private static bool isLoaded = false ;
	private static AdYumiInterstitialManager instance;
	private static Assets.YumiUnityAdUtils uadInstance;

	private static System.Action loadedAction;
	private static System.Action<string> failedToLoadAction;
	private static System.Action leftApplicationAction;
	private static System.Action closedAction;

	public AdYumiInterstitialManager()
	{
		// The IDs come from FrontEnd constants rather than being assigned by callers.
		adUnitId = FrontEnd.YUMI_INTERST_UNITID;
		adChanId = FrontEnd.YUMI_INTERST_CHANID;
	}

	public static AdYumiInterstitialManager Instance {
		get {
			if (instance == null) {
				instance = new AdYumiInterstitialManager ();
			}

			return instance;
		}
	}

	// 광고를 load 했는지 여부를 리턴한다.
	public static bool isLoadedAD()
	{
		return isLoaded;
	}


	// 광고를 load 요청한다.
	public static void RequestInterstitialAD()
	{
		// A request is skipped while an ad is already held, since RequestInterstitial would clear
		// isLoaded and the ready ad would no longer be shown.
		if (isLoadedAD() == false)
		{
			instance.RequestInterstitial ();
		}
	}

	// 광고를 보여준다.
	public static void ShowInterstitialAD()
	{
		instance.ShowInterstitial ();
	}

    public static void Init()
	{
		AdYumiInterstitialManager manager = AdYumiInterstitialManager.Instance;

		WelsaLiaBannerManager.YuMIInterstitialDidReceiveAdEvent += HandleInterstitialLoaded;
         // The YuMi failure event is routed to the failed-to-load handler, and the click event to
         // the left-application handler.
         WelsaLiaBannerManager.YuMIInterstitialDidFailToReceiveAdEvent += HandleInterstitialFailedToLoad;
        WelsaLiaBannerManager.YuMIInterstitialDidDismissScreenEvent += HandleInterstitialClosed;
        WelsaLiaBannerManager.YuMIInterstitialClickAdEvent += HandleInterstitialLeftApplication;
		// The wrapper is constructed with the IDs and the bundle version, then its interstitial is
		// set up with the given object name.
		uadInstance = new Assets.YumiUnityAdUtils(manager.adUnitId, manager.adChanId, AlvaraHandler.GetCFBundleVersion());
		uadInstance.InitInterstitialAd("WelsaLiaBannerManager");
	}

	private void RequestInterstitial()
	{
		isLoaded = false;
		uadInstance.RequestInterstitial();
	}
	
	private void ShowInterstitial()
	{
		if (isLoaded) {
            uadInstance.ShowInterstitialAd();
		}
		else
        {
			Debug.Log("Interstitial is not ready yet.");
		}
	}


	// 광고를 load 하였을 때 출력될 log를 정의
	public static void HandleInterstitialLoaded()
	{
		isLoaded = true;

		Debug.Log("HandleInterstitialLoaded event received.");
	}
	
	// 광고를 load 할 수 없었을 때 출력될 log를 정의
	public static void HandleInterstitialFailedToLoad(string error)
	{
		Debug.Log("HandleInterstitialFailedToLoad event received with message: "
		          + error);
	}
	
	// 광고가 열렸을 때 출력될 log를 정의
	public static void HandleInterstitialOpened()
	{
		Debug.Log("HandleInterstitialOpened event received");
	}
	
	public static void HandleInterstitialClosing()
	{
		Debug.Log("HandleInterstitialClosing event received");
	}
	
	// 광고가 닫혔을 때 출력될 log를 정의
	public static void HandleInterstitialClosed()
	{
		isLoaded = false;
		Debug.Log("HandleInterstitialClosed event received");
	}
	
	// 광고가 종료될 때 출력될 log를 정의
	public static void HandleInterstitialLeftApplication()
	{
		Debug.Log("HandleInterstitialLeftApplication event received");
	}
}
