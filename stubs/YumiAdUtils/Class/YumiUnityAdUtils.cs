// Stands in for the Yumi Android ad wrapper's class Assets.YumiUnityAdUtils (as 001 uses it): an interstitial loads
// on request and closes when shown, the SDK then caching the next one; replies reach the receiver object by
// UnitySendMessage on the next frame. TG_ADS_FAIL=1 makes loads fail.
using System;
using UnityEngine;

namespace Assets
{
	public class YumiUnityAdUtils
	{
		string receiver;
		bool loaded;

		public YumiUnityAdUtils(string unitId, string channelId, string versionId) { }

		public void InitInterstitialAd(string receiverGameObjectName) { receiver = receiverGameObjectName; }

		public void RequestInterstitial()
		{
			loaded = Environment.GetEnvironmentVariable("TG_ADS_FAIL") != "1";
			AndroidDevice.SendMessage(receiver, loaded ? "onInterstitialPrepared" : "onInterstitialPreparedFailed", loaded ? "" : "no fill");
		}

		public void ShowInterstitialAd()
		{
			if (!loaded) return;
			AndroidDevice.SendMessage(receiver, "onInterstitialExposure", "");
			AndroidDevice.SendMessage(receiver, "onInterstitialClosed", "");
			AndroidDevice.SendMessage(receiver, "onInterstitialPrepared", "");
		}
	}
}
