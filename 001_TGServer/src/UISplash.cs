/*
 * Splash scene sequence. Start waits a few frames, caps the screen width at 1280 and loads the
 * game and channel logo images from streaming assets. It then shows the channel logo and the game
 * logo for splashTime each, configures GoogleAnalyticsV4 from the Android package version, and
 * loads scene index 1. LoadTexture handles both URL and plain-file paths, and the two static
 * helpers read versionCode and versionName through JNI.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;	// List
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class UISplash : MonoBehaviour
{
    public GameObject logo;
	public GameObject logo2;
	
	public GameObject logoGame;
	public GameObject logoChannel;
	
	public RawImage logoChanneltexure;
	public RawImage logoGametexure;
	public Image logoBG;
	
	public Camera mainCam;

	public float splashTime = 2f;
	
	void Awake()
	{
		logoBG.enabled = false;
		mainCam.backgroundColor = Color.black;
	}

	/// <summary>
	/// A path containing "://" is fetched with WWW, and any other path is read from disk; on a WWW
	/// error or a read exception the image's texture is left untouched.
	/// </summary>
	System.Collections.IEnumerator LoadTexture(string filePath, RawImage image)
	{
		Texture2D tex = new Texture2D(1024, 1024);
		
		if(filePath.Contains("://"))
		{
			WWW www = new WWW(filePath);
			yield return www;
			
			if (string.IsNullOrEmpty(www.error))
			{
			    www.LoadImageIntoTexture(tex);
			    image.texture = tex;
				Debug.Log(" LoadTexture : " + filePath);
			}
		}
		else
		{
			try {
				byte[] fileData = File.ReadAllBytes(filePath);
				tex.LoadImage(fileData);
				image.texture = tex;
				Debug.Log(" LoadTexture : " + filePath);
			}
			catch{}
		}
	}
	
	System.Collections.IEnumerator Start ()
	{
		yield return null;
		yield return null;
		
		// Keeps the aspect ratio: a 2560x1440 screen becomes 1280 by (1440/2560)*1280 = 720.
		if(Screen.width > 1280)
		{
			float height = ((float)Screen.height / Screen.width) * 1280f;
			Screen.SetResolution(1280, (int)height, true);
		}
		
		yield return null;
		yield return null;
		
        // Overrides any Inspector value of splashTime.
        splashTime = 2.5f;
        
        string path = Application.streamingAssetsPath + "/alvara_game_logo.png";
        // The game logo loads in parallel while the channel logo is awaited; the game coroutine
        // itself is awaited only after the channel logo has been shown.
        Coroutine logoGameco = StartCoroutine(LoadTexture(path, logoGametexure));
        
        path = Application.streamingAssetsPath + "/alvara_online_logo.png";
        yield return StartCoroutine(LoadTexture(path, logoChanneltexure));
			
		//로고 애니 표시
        if(logoChanneltexure.texture != null)
		{
		    logoChannel.SetActive(true);
			yield return new WaitForSeconds(splashTime);
		}
        yield return logoGameco;

		logoChannel.SetActive(false);
	

		logoGame.SetActive(true);
		logo.SetActive(true);

		GameData gameData = GameData.instance;
        yield return new WaitForSeconds(splashTime);

        // The version string is versionName + "." + versionCode, so "1.2" and 15 give "1.2.15".
        GoogleAnalyticsV4.s_bundleIdentifier = Application.bundleIdentifier;
        GoogleAnalyticsV4.s_bundleVersion = GetVersionName() + "." + GetVersionCode();
        GoogleAnalyticsV4.s_androidTrackingCode = FrontEnd.GA_TRACKING_CODE;
        Instantiate(Resources.Load("GAv4") as GameObject);

		Debug.Log("SceneManager.LoadScene(1)");
		// Index 1 in the build settings scene list.
		SceneManager.LoadScene(1);
    }
    public static int GetVersionCode()
    {
        // Goes through the current Unity activity's PackageManager, so it works only in an Android
        // player.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        string PackageName = ca.Call<string>("getPackageName");

        AndroidJavaObject jo = packageManager.Call<AndroidJavaObject>("getPackageInfo", PackageName, 0);
        return jo.Get<int>("versionCode");
    }
    public static string GetVersionName()
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        string PackageName = ca.Call<string>("getPackageName");

        AndroidJavaObject jo = packageManager.Call<AndroidJavaObject>("getPackageInfo", PackageName, 0);
        return jo.Get<string>("versionName");
    }
}
