// Stands in for the Android side of the game: the Java activity (com.alvara.ClashTank, its Alvara platform SDK:
// channel options, sign-in, bind, pay, share, QR code, notice board, quit), the package manager and
// net.lorvoro.plugin.WLocalPush. AndroidJavaClass/AndroidJavaObject forward every call here; it answers by method
// name and replies as the Java side does with UnitySendMessage, to _AndroidCallback's _cb* receivers on the next frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class AndroidDevice
	{
		const string CallbackObject = "_AndroidCallback";   // the scene object carrying _AndroidCallback
		public static bool PayAnswersPaid;       // tests only: pay answers paid; the device answers unpaid
		public static int ShareIncrReward;       // the share SDK's incr_reward at init (today's bind reward)
		public static string ScanUserId;         // the user id the QR scanner reads; null: the local user's own code
		public static readonly List<string> Calls = new List<string>();

		public static object Call(string javaClass, object instance, string method, Type returnType, object[] args)
		{
			Record(javaClass + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
			switch (method)
			{
			case "GetMainActivityName": return "com.alvara.ClashTank.main.MainActivity";
			case "GetAndroidConnectChannelOptions": return File.ReadAllText(ChannelSettingsPath());
			case "_IsOnline": return true;
			case "getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
			case "getPackageName": return Application.identifier;
			case "getPackageInfo": return new AndroidJavaObject("android.content.pm.PackageInfo");
			case "GetFacebookID": return "";
			case "AlvaraOnlineInitSDK": Reply("_cbAlvaraReferCurrentProductIDWithPrice", "0"); break;
			case "AlvaraOnlineLogin":
			case "AlvaraOnlineUnifiedLogin":
			case "AlvaraOnlineOnAlvaraSwitchUser":
				int platform = method == "AlvaraOnlineUnifiedLogin" ? (int)args[0] : 0;
				Reply("_cbAlvaraOnlineLoginCallbackResult", LocalUser(platform) + ";" + platform); break;
			case "AlvaraOnlineUnifiedBind": Reply("_cbAlvaraOnlineBindCallbackResult", LocalUser() + ";" + args[0]); break;
			case "AlvaraOnlineLogout": Reply("_cbAlvaraOnlineLogoutCallbackSuccess", ""); break;
			case "AlvaraOnlineDoPay": Pay((string)args[0]); break;
			case "AlvaraOnlineAlvaraDoPay": Pay((string)args[3]); break;
			case "AlvaraOnlineOnQuit": Reply("_cbAlvaraOnlineExitCallbackExit", ""); break;
			case "AlvaraShareSDKInit":
				Reply("_cbAlvaraInitCallbackSuccess", "{\"daylimit\":0,\"weeklimit\":0,\"coin\":0,\"incr_reward\":" + ShareIncrReward + "}");
				goto case "AlvaraShareSDKgetShareLink";
			case "AlvaraShareSDKgetShareLink":
				Reply("_cbAlvaraShareLinkCallbackSuccess", "{\"share_link\":\"http://share.example/" + UserId() + "\",\"total_reward\":0,\"day_reward\":0}"); break;
			case "AlvaraShareSDKshareLink": Reply("_cbAlvaraShareCallbackSuccess", ""); break;
			case "AlvaraShareSDKsharePhoto": Reply(File.Exists((string)args[0]) ? "_cbAlvaraShareCallbackSuccess" : "_cbAlvaraShareCallbackError", ""); break;
			case "AlvaraCreatUserQRCode":
				string png = Path.Combine(Application.persistentDataPath, "qrcode_" + UserId() + ".png");
				File.WriteAllBytes(png, new Texture2D(1, 1).EncodeToPNG());
				Reply("_cbAlvaraCreatQRCodeCallBack", png); break;
			case "AlvaraStartScanQRCode": Reply("_cbAlvaraScanCallBack", "{\"userid\":\"" + (ScanUserId ?? UserId()) + "\"}"); break;
			case "AlvaraGGInit": Reply("_cbAlvaraGGCallback", "3"); break;
			case "AlvaraGGShow": Reply("_cbAlvaraGGCallbackClose", ""); break;
			}
			return returnType != null && returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
		}

		public static object Get(string javaClass, object instance, string field, Type type)
		{
			Record(javaClass + "." + field);
			switch (field)
			{
			case "currentActivity": return new AndroidJavaObject("com.alvara.ClashTank.main.MainActivity");
			case "versionName": return Application.version;
			case "versionCode": return 1;
			}
			return type != null && type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		// UnitySendMessage: delivered on the next frame
		public static void SendMessage(string gameObjectName, string method, string arg)
		{
			EngineLoop.Post(() =>
			{
				GameObject go = GameObject.Find(gameObjectName);
				if (go != null) go.SendMessage(method, arg);
				else Debug.LogWarning("AndroidDevice: no object " + gameObjectName + " for " + method);
			});
		}

		static void Record(string call)
		{
			Calls.Add(call);
			Debug.Log("AndroidDevice: " + call);
		}

		static void Reply(string method, string arg) { SendMessage(CallbackObject, method, arg); }

		static void Pay(string orderId)
		{
			if (PayAnswersPaid) Reply("_cbAlvaraOnlinePayResultCallbackSuccess", orderId + ";P" + orderId);
			else Reply("_cbAlvaraOnlinePayResultCallbackFailed", "cancel");
		}

		// TG_CHANNEL_SETTINGS, else settings/channel-zw001.json next to the app or under the working folder's stubs/
		static string ChannelSettingsPath()
		{
			string path = Environment.GetEnvironmentVariable("TG_CHANNEL_SETTINGS");
			if (!string.IsNullOrEmpty(path)) return path;
			path = Path.Combine(AppContext.BaseDirectory, "settings", "channel-zw001.json");
			return File.Exists(path) ? path : Path.Combine("stubs", "settings", "channel-zw001.json");
		}

		// the device's account on a sign-in platform (0: guest), kept in the data folder
		static string UserId(int platform = 0)
		{
			string file = Path.Combine(Application.persistentDataPath, platform == 0 ? "alvara_guest" : "alvara_user" + platform);
			if (!File.Exists(file)) File.WriteAllText(file, new System.Random().Next(100000000, 999999999).ToString());
			return File.ReadAllText(file);
		}

		static string LocalUser(int platform = 0)
		{
			string id = UserId(platform);
			return "{\"userid\":\"" + id + "\",\"username\":\"" + id + "\",\"usersnsid\":\"" + id + "\",\"user_sgkey\":\"" + id + "\"}";
		}
	}
}
