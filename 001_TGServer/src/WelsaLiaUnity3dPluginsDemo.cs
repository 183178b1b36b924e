/*
 * Sets up the video plugin once in Start, before any button is drawn, then draws three buttons
 * that check whether a video can play, play it, and start video debugging. Each button spans the
 * screen width minus 80 pixels, which leaves 40 on each side, and the readiness check only writes
 * its result to the log.
 */
using UnityEngine;

public class WelsaLiaUnity3dPluginsDemo : MonoBehaviour {
	public Texture Button0;
	public Texture Button1;
	

	void OnGUI (){

		GUIStyle myButtonStyle = new GUIStyle(GUI.skin.button);
		myButtonStyle.fontSize = 25;
		//字体字号设置
		Font font = Resources.Load ("Fonts/comic", typeof(Font)) as Font;   //Resources无需加后缀
		myButtonStyle.font = font;
		
		//文字颜色设置
		myButtonStyle.normal.textColor = Color.white;   //无按压时候的颜色
		myButtonStyle.hover.textColor = Color.white;  //悬停时候的颜色

		if(GUI.Button (new Rect(40, 44, Screen.width - 80, 120) , "isVideoPlayable",myButtonStyle)){

			bool state = WelsaLiaUnity.isVideoPlayable();

			Debug.Log(state ? "有可播放的视频" : "没有可播放的视频");

		}

		if(GUI.Button (new Rect(40, 184, Screen.width - 80, 120) , "play video",myButtonStyle)){

			WelsaLiaUnity.playVideo();

		}



		if(GUI.Button (new Rect(40,324, Screen.width - 80, 120) , "Debug Model",myButtonStyle)){

			WelsaLiaUnity.startVideoDebugging ();
		}
	}

	// Use this for initialization
	void Start () {
		Debug.Log ("start!!!!");
		WelsaLiaUnity.initWelsaLiaVideoView ("YOUR_VIDEO_APP_ID",string.Empty,string.Empty);
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
