// Stands in for the AdMob plugin (GoogleMobileAds.Api) as the game uses it: ads load on the next frame and complete
// when shown (a rewarded video grants its reward); TG_ADS_FAIL=1 makes every load fail. Compiled into 001, whose
// own AdFailedToLoadEventArgs the failure event carries.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";

		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public Builder AddKeyword(string keyword) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	// what the interstitial and the rewarded video share here
	public abstract class FullScreenAd
	{
		bool loaded;
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		protected void Load()
		{
			EngineLoop.Post(() =>
			{
				loaded = Environment.GetEnvironmentVariable("TG_ADS_FAIL") != "1";
				if (loaded) { if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); }
				else if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
			});
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded) return;
			loaded = false;
			EngineLoop.Post(() =>
			{
				if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
				Completed();
				if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
			});
		}

		protected virtual void Completed() { }
	}

	public class InterstitialAd : FullScreenAd
	{
		public InterstitialAd(string adUnitId) { }
		public void LoadAd(AdRequest request) { Load(); }
	}

	public class RewardBasedVideoAd : FullScreenAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
		public event EventHandler<Reward> OnAdRewarded;
		public void LoadAd(AdRequest request, string adUnitId) { Load(); }
		protected override void Completed() { if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 }); }
	}
}
