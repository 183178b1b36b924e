/* Stands in for the iOS player's UnitySendMessage, through which the natives below [DllImport("__Internal")]
   (stubs/WelsaLia, stubs/AlvaraPromo) answer scripts: it hands each message to AndroidDevice.SendMessage. */
typedef void (*send_fn)(const char *obj, const char *method, const char *msg);
static send_fn send;

void tg_natives_init(send_fn f) { send = f; }

void UnitySendMessage(const char *obj, const char *method, const char *msg)
{
	if (send) send(obj, method, msg);
}
