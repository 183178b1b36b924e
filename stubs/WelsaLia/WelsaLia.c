/* Stands in for the WelsaLia (Yumi) iOS natives behind WelsaLiaUnity (rewarded video) and WelsaLiaBannerUnity
   (banner, interstitial): ads load and complete, a video grants its reward; TG_ADS_FAIL=1 makes them fail to load.
   Replies go to AdYuMiManager and WelsaLiaBannerManager as the SDK's UnitySendMessage calls. */
#include <stdlib.h>
#include <string.h>

void UnitySendMessage(const char *obj, const char *method, const char *msg);

static int adsFail(void) { const char *v = getenv("TG_ADS_FAIL"); return v && strcmp(v, "1") == 0; }

void _initWelsaLiaVideoView(const char *yumiKey, const char *channelId, const char *versionId) {}
int _isVideoPlayable(void) { return !adsFail(); }
void _playVideo(void)
{
	if (adsFail()) return;
	UnitySendMessage("AdYuMiManager", "viewControllerForPresentingVideoModalView", "");
	UnitySendMessage("AdYuMiManager", "rewardsVideo", "");
	UnitySendMessage("AdYuMiManager", "didCompleteVideo", "");
}
void _startDebugging(void) {}

static float posX, posY;
static int hidden, interstitialReady;
void _initWelsaLiaView(int adtype, const char *yumiKey, const char *channelId, const char *versionId, int isStop, int isAutoAdSize)
{
	UnitySendMessage("WelsaLiaBannerManager", "welsaLiaDidStartAd", "");
	if (adsFail()) UnitySendMessage("WelsaLiaBannerManager", "welsaLiaDidFailToReceiveAd", "no fill");
	else UnitySendMessage("WelsaLiaBannerManager", "welsaLiaDidReceiveAd", "");
}
void _Setposition(float x, float y) { posX = x; posY = y; }
float _Getposition_X(void) { return posX; }
float _Getposition_Y(void) { return posY; }
void _setWelsaLiaViewHidden(int ishidden) { hidden = ishidden; }
int _GetWelsaLiaViewhidden(void) { return hidden; }
void _releaseWelsaLiaView(void) {}
void _initWelsaLiaInterstitalView(const char *yumiKey, const char *channelId, const char *versionId, int isStop)
{
	interstitialReady = !adsFail();
	if (interstitialReady) UnitySendMessage("WelsaLiaBannerManager", "YuMIInterstitialDidReceiveAd", "");
	else UnitySendMessage("WelsaLiaBannerManager", "YuMIInterstitial", "no fill");
}
void _presentWelsaLiaInterstitalView(void)
{
	if (!interstitialReady) return;
	interstitialReady = 0;
	UnitySendMessage("WelsaLiaBannerManager", "YuMIInterstitialDidDismissScreen", "");
}
