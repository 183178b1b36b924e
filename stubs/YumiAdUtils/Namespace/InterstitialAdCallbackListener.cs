// Stands in for the Yumi Android ad wrapper's namespace Assets.YumiUnityAdUtils (as 002 uses it): the callbacks an
// interstitial receiver object implements.
namespace Assets.YumiUnityAdUtils
{
	public interface InterstitialAdCallbackListener
	{
		void onInterstitialPrepared(string data);
		void onInterstitialPreparedFailed(string data);
		void onInterstitialExposure(string data);
		void onInterstitialClosed(string data);
		void onInterstitialClicked(string data);
	}
}
