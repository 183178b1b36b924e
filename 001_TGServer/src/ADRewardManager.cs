/*
 * Loads and plays AdMob rewarded videos through one lazily created instance, the AdMob counterpart of
 * ADYumiRewardManager. Each ShowRewardAD calls its callback exactly once: with the Reward when the video
 * granted one, or with null when it closed without one or no video was loaded.
 */
using UnityEngine;

public class ADRewardManager
{
	private GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;

	public static string adUnitId = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";

	private System.Action<GoogleMobileAds.Api.Reward> rewardCallBack;
	private GoogleMobileAds.Api.Reward reward;

	private static ADRewardManager instance;

	public ADRewardManager()
	{
		rewardBasedVideo = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
	}

	public static ADRewardManager Instance {
		get {
			if (instance == null) {
				instance = new ADRewardManager ();
			}

			return instance;
		}
	}

	public static bool isLoadedAD()
	{
		return Instance.rewardBasedVideo.IsLoaded();
	}

	public static void RequestRewardAD()
	{
		if (isLoadedAD() == false)
		{
			instance.rewardBasedVideo.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build(), adUnitId);
		}
	}

	public static void ShowRewardAD(System.Action<GoogleMobileAds.Api.Reward> callBack)
	{
		if (isLoadedAD() == false)
		{
			if (callBack != null) callBack(null);
			return;
		}
		instance.reward = null;
		instance.rewardCallBack = callBack;
		instance.rewardBasedVideo.Show();
	}

	public static void Init()
	{
		ADRewardManager manager = ADRewardManager.Instance;
	}

	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoLoaded event received.");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
	}

	public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
	{
		Debug.Log("HandleRewardBasedVideoRewarded event received");
		reward = args;
	}

	// The video has closed: the pending callback gets the reward, or null if none was granted.
	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoClosed event received");
		System.Action<GoogleMobileAds.Api.Reward> callBack = rewardCallBack;
		rewardCallBack = null;
		if (callBack != null) callBack(reward);
	}
}
