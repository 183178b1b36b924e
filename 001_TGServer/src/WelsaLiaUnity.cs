/*
 * Static wrappers over four native functions: one sets up the video ad view with a key, channel
 * and version id, one reports whether a video can play, one plays it, and one turns on debugging.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class WelsaLiaUnity
{
	/// <summary>
	/// The "__Internal" library name binds to native code that is statically linked into the player
	/// build.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _initWelsaLiaVideoView(string yumiKey, string channelId, string versionId);

	[DllImport("__Internal")]
	private static extern bool _isVideoPlayable();

	[DllImport("__Internal")]
	private static extern void _playVideo();

	[DllImport("__Internal")]
	private static extern void _startDebugging();

	public static void initWelsaLiaVideoView(string yumiKey, string channelId, string versionId)
	{
		WelsaLiaUnity._initWelsaLiaVideoView(yumiKey, channelId, versionId);
	}

	public static bool isVideoPlayable()
	{
		return WelsaLiaUnity._isVideoPlayable();
	}

	public static void playVideo()
	{
		WelsaLiaUnity._playVideo();
	}

	public static void startVideoDebugging()
	{
		WelsaLiaUnity._startDebugging();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
