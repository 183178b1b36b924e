/*
 * Loads and shows AdMob interstitials through one lazily created instance. RequestInterstitialAD
 * builds a new InterstitialAd, wires the handlers to it and starts a load, but only when no loaded
 * ad is held. ShowInterstitialAD shows the ad only once it has finished loading. The handlers only
 * log, so callers poll isLoadedAD to learn when an ad is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdInterstitialManager {

	private GoogleMobileAds.Api.InterstitialAd interstitial;

	/// <summary>
	/// Static, so it is shared by all callers and must be set before the first request to take
	/// effect.
	/// </summary>
	public static string adUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

	public AdInterstitialManager()
	{

	}

	private static AdInterstitialManager instance;
	public static AdInterstitialManager Instance {
		get {
			if (instance == null) {
				instance = new AdInterstitialManager ();
			}

			return instance;
		}
	}

	// 광고를 load 했는지 여부를 리턴한다.
	public static bool isLoadedAD()
	{
		// Going through Instance makes sure instance exists; the result stays false until a first
		// request has created an ad.
		if (Instance.interstitial != null) {
			return instance.interstitial.IsLoaded ();
		}

		return false;
	}

	// 광고를 load 요청한다.
	public static void RequestInterstitialAD()
	{
        if(isLoadedAD() == false)
        {
			// Each request replaces the held ad with a fresh object, so the handlers are
			// subscribed to the new ad and the earlier one is no longer referenced here.
			instance.RequestInterstitial ();
		}
	}

	// 광고를 보여준다.
	public static void ShowInterstitialAD()
	{
		// Requires RequestInterstitialAD to have run first, so that instance and interstitial are
		// set.
		instance.ShowInterstitial ();
	}

	public static void Init()
    {
        AdInterstitialManager manager = AdInterstitialManager.Instance;
	}

	// Returns an ad request with custom ad targeting.
	private GoogleMobileAds.Api.AdRequest createAdRequest()
	{
		// Marks the simulator and the two listed devices as test devices and adds the keyword game
		// for targeting.
		return new GoogleMobileAds.Api.AdRequest.Builder()
			.AddTestDevice(GoogleMobileAds.Api.AdRequest.TestDeviceSimulator)
			.AddTestDevice("TEST_DEVICE_ID_1")
			.AddTestDevice("TEST_DEVICE_ID_2")
			.AddKeyword("game")
			.Build();
	}

	private void RequestInterstitial()
	{
		interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);

		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
		
		interstitial.LoadAd(createAdRequest());
	}
	
	private void ShowInterstitial()
	{
		// Showing before the load completes only logs, so the caller can try again later.
		if (interstitial.IsLoaded()) {
			interstitial.Show();
		}
		else {
			Debug.Log("Interstitial is not ready yet.");
		}
	}

	// 광고를 load 하였을 때 출력될 log를 정의
	public void HandleInterstitialLoaded(object sender, System.EventArgs args)
	{
		Debug.Log("HandleInterstitialLoaded event received.");
	}
	
	// 광고를 load 할 수 없었을 때 출력될 log를 정의
	public void HandleInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		Debug.Log("HandleInterstitialFailedToLoad event received with message: " + args.Message);
	}
	
	// 광고가 열렸을 때 출력될 log를 정의
	public void HandleInterstitialOpened(object sender, System.EventArgs args)
	{
		Debug.Log("HandleInterstitialOpened event received");
	}
	
	private void HandleInterstitialClosing(object sender, System.EventArgs args)
	{
		Debug.Log("HandleInterstitialClosing event received");
	}
	
	// 광고가 닫혔을 때 출력될 log를 정의
	public void HandleInterstitialClosed(object sender, System.EventArgs args)
	{
		Debug.Log("HandleInterstitialClosed event received");
	}
	
	// 광고가 종료될 때 출력될 log를 정의
	public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
	{
		Debug.Log("HandleInterstitialLeftApplication event received");
	}
}
