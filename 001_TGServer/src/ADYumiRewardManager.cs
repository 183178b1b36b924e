/*
 * Plays YuMi rewarded videos and hands the caller a GoogleMobileAds Reward once YuMi reports the
 * reward. A single lazily built instance subscribes to the YuMi video events in its constructor.
 * Init passes its IDs to the YuMi SDK. ShowRewardAD stores a one-shot callback before playing.
 * When the reward event fires, the callback receives a fixed amount and is then cleared, so each
 * show needs a fresh callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ADYumiRewardManager
{
	private GoogleMobileAds.Api.RewardBasedVideoAd rewardBasedVideo;
	private float deltaTime = 0.0f;

	public string adUnitId  = string.Empty;
	public string adChanId  = string.Empty;
	public string adVerId  = string.Empty;

	/// <summary>
	/// Held from ShowRewardAD until the reward event, then cleared, so each ShowRewardAD call
	/// serves one reward.
	/// </summary>
	private System.Action<GoogleMobileAds.Api.Reward> rewardCallBack;


	private static ADYumiRewardManager instance;
	public System.Action<bool> OnLoadComplete;
	private static string outputMessage = string.Empty;
	/// <summary>
	/// Runs once through Instance, so the YuMi events get one subscription each; building a second
	/// object would add a second set of handlers.
	/// </summary>
	public ADYumiRewardManager()
	{
		AdYuMiManager.didCompleteVideoEvent += HandleRewardBasedVideoClosed;
		AdYuMiManager.rewardsVideoEvent += HandleRewardBasedVideoRewarded;
	}

	public static ADYumiRewardManager Instance {
		get {
			if (instance == null) {
				instance = new ADYumiRewardManager ();
			}

			return instance;
		}
	}


	public static string OutputMessage
	{
		set { outputMessage = value; }
	}

	// 광고를 load 했는지 여부를 리턴한다.
	public static bool isLoadedAD()
	{
		return WelsaLiaUnity.isVideoPlayable();
	}

	public static void RequestRewardAD()
	{
	}

	// reward 광고를 보여준다.
	public static void ShowRewardAD( System.Action<GoogleMobileAds.Api.Reward> callBack)
	{
		// A null callback returns before anything plays, so no video is shown without somewhere to
		// deliver the reward.
		if(callBack == null) return ;
		// Reads the field directly rather than Instance, so Init or Instance must already have
		// run.
		instance.rewardCallBack = callBack;

		instance.ShowRewardBasedVideo();
	}


	public static void Init()
    {
        // Instance is created first so the event subscriptions exist before the SDK starts.
        // adUnitId and adChanId must be set on Instance beforehand, because they are read here.
        ADYumiRewardManager manager = ADYumiRewardManager.Instance;

        WelsaLiaUnity.initWelsaLiaVideoView(manager.adUnitId, manager.adChanId, AlvaraHandler.GetCFBundleVersion());
	}

	private void ShowRewardBasedVideo()
	{
		// If no video is playable, nothing happens and the stored callback waits for a later
		// reward event.
		if (WelsaLiaUnity.isVideoPlayable())
		{
			WelsaLiaUnity.playVideo();
		}
	}

	public void HandleRewardBasedVideoLoaded()
	{
		// OnLoadComplete gets true here, and false from both the failed-to-load and opened
		// handlers.
		if (this.OnLoadComplete != null)
		{
			this.OnLoadComplete (true);
		}

		Debug.Log("HandleRewardBasedVideoLoaded event received.");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
	{
		if (this.OnLoadComplete != null)
		{
			this.OnLoadComplete (false);
		}

		Debug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
	}

	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
	{
		if (this.OnLoadComplete != null)
		{
			this.OnLoadComplete (false);
		}

		Debug.Log("HandleRewardBasedVideoOpened event received");
	}

	public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoStarted event received");
	}

	public void HandleRewardBasedVideoClosed()
	{
		Debug.Log("HandleRewardBasedVideoClosed event received");
	}

	public void HandleRewardBasedVideoRewarded()
	{
		Debug.Log("HandleRewardBasedVideoRewarded event received");

		GoogleMobileAds.Api.Reward data = new GoogleMobileAds.Api.Reward();
		// Every reward credits a fixed 10, regardless of the ad.
		data.Amount = 10;
		rewardCallBack(data);
		rewardCallBack = null;
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
	{
		Debug.Log("HandleRewardBasedVideoLeftApplication event received");
	}
}
