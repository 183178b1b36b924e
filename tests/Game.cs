using System;
using System.IO;
using System.Reflection;
using Example;
using GameApi;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Starts the program the way example does (scene 0, then "main"), on the API stand-in in this process.
	public static class Game
	{
		public static string DataPath;
		public static int ApiPort;

		// channel: "zw001" or "cn"; edit may change the channel options; keepData keeps the saves and API users of the last start.
		public static void Start(string channel = "zw001", Action<JObject> edit = null, bool keepData = false)
		{
			NewProcess();
			EngineLoop.Reset();
			if (!keepData || ApiPort == 0)
			{
				GameApiServer.Stop();
				ApiPort = GameApiServer.Start(0);
				DataPath = Path.Combine(Path.GetTempPath(), "tg-tests", Guid.NewGuid().ToString("N"));
			}
			Directory.CreateDirectory(DataPath);
			var options = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings", "channel-" + channel + ".json")));
			options["sAPISERVER_ADDRESS"] = "http://127.0.0.1:" + ApiPort;
			edit?.Invoke(options);
			string settings = Path.Combine(DataPath, "channel.json");
			File.WriteAllText(settings, options.ToString());
			Environment.SetEnvironmentVariable("TG_CHANNEL_SETTINGS", settings);
			Environment.SetEnvironmentVariable("TG_DATA_PATH", DataPath);
			string redirect = "";
			foreach (string host in new[] { "api.example", "gameapi.example", "cdkey.alvara.cn", "cdkey.coupon-service.example" })
				redirect += (redirect.Length > 0 ? "," : "") + host + "=127.0.0.1:" + ApiPort;
			Environment.SetEnvironmentVariable("TG_HOST_REDIRECT", redirect);
			EngineLoop.FixedDelta = 1 / 30f;
			EngineLoop.Throttle = false;
			Scenes.Register(Scenes.Folder);
			SceneManager.LoadScene(0);
		}

		static readonly FieldInfo[] FrontEndStatics = typeof(FrontEnd).GetFields(BindingFlags.Public | BindingFlags.Static);
		static readonly object[] FrontEndFresh = Array.ConvertAll(FrontEndStatics, f => f.GetValue(null));

		// A new process starts with no embedded server, singletons, channel settings (FrontEnd), toasts, SDK listeners or Play Games state of the last run.
		static void NewProcess()
		{
			if (ServerManager.currentServer != null)
			{
				var net = ServerManager.currentServer.NetServer;
				ServerManager.ServerStop();
				for (int i = 0; i < 500 && net.Status != Lidgren.Network.NetPeerStatus.NotRunning; i++) System.Threading.Thread.Sleep(10);
			}
			foreach (Type t in typeof(GameData).Assembly.GetTypes())
				if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(MonoSingletonBase<>))
					t.BaseType.GetField("singleTonObject", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			UICommonNotification.AllNotify.Clear();
			for (int i = 0; i < FrontEndStatics.Length; i++) if (!FrontEndStatics[i].IsLiteral) FrontEndStatics[i].SetValue(null, FrontEndFresh[i]);
			foreach (FieldInfo f in typeof(AlvaraHandlerManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
			typeof(GooglePlayGames.PlayGamesPlatform).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		// Runs frames until the condition holds; fails the test after the given real seconds.
		public static void RunUntil(Func<bool> condition, double seconds = 30, string what = null)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + (what ?? "condition"));
				EngineLoop.Frame();
				if (EngineLoop.FixedDelta > 0) System.Threading.Thread.Sleep(1);
			}
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) EngineLoop.Frame();
		}

		public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
	}
}
