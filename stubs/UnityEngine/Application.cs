// Stand-in for UnityEngine (not the engine): Application (paths from TG_* settings), Screen, SystemInfo, LayerMask.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Paths, screen size and device facts are fixed values or come from TG_* environment variables
	/// and the working folder, unlike Unity, which reports the running app and device.
	/// </summary>
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = 18
	}

	public static class Application
	{
		internal static bool s_QuitRequested;

		static string Dir(string env, params string[] fallback)
		{
			string p = Environment.GetEnvironmentVariable(env);
			// Each read rebuilds the path and creates the folder; with the variable unset or empty
			// it falls under the working directory, for example data/persistent for
			// persistentDataPath.
			p = Path.GetFullPath(string.IsNullOrEmpty(p) ? Path.Combine(Directory.GetCurrentDirectory(), Path.Combine(fallback)) : p);
			Directory.CreateDirectory(p);
			return p;
		}
		public static string persistentDataPath => Dir("TG_DATA_PATH", "data", "persistent");
		public static string streamingAssetsPath => Dir("TG_STREAMING_PATH", "data", "streaming");
		public static string temporaryCachePath => Dir("TG_CACHE_PATH", "data", "cache");
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.alvara.ClashTank";
		public static string identifier => bundleIdentifier;
		public static string productName => "ClashTank";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isPlaying => true;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static void Quit() { Debug.Log("Application.Quit"); s_QuitRequested = true; }
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static float dpi => 320;
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem => "Android OS 8.0.0 / API-26";
		public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("TG_DEVICE_ID") ?? Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}

	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "UI3D", "UI3D_UP" };
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
	}
}
