/* Stands in for the AlvaraPromo (promo task wall) iOS natives behind AlvaraPromoUnity: replies reach
   AlvaraPromoManager as the SDK's UnitySendMessage calls; an empty task list and award. */
void UnitySendMessage(const char *obj, const char *method, const char *msg);

static int initialized;
static void reply(const char *method, const char *msg)
{
	UnitySendMessage("AlvaraPromoManager", initialized ? method : "AlvaraPromoFailed", initialized ? msg : "not initialized");
}

void _initWithAppkey(const char *appkey, const char *appsecret, const char *chanelID, int flag) { initialized = 1; reply("pushInitSuccess", ""); }
void _showPushPlatWithShowType(void) { reply("pushShowSuccess", ""); }
void _getAward(void) { reply("getAwardSuccess", "{}"); }
void _getTaskList(void) { reply("getTaskListSuccess", "[]"); }
void _commitTaskWithEventID(const char *eventID) {}
