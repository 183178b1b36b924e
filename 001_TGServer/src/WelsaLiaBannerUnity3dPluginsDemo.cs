/*
 * Draws four fixed-size IMGUI buttons on every GUI event and passes each click to a static
 * WelsaLiaBannerUnity call: set up a banner, set up an interstitial, present it, or start debug
 * mode. The button style and font are rebuilt on each OnGUI call, and the pixel positions do not
 * change with screen size.
 */
using UnityEngine;

public class WelsaLiaBannerUnity3dPluginsDemo : MonoBehaviour {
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

		// GUI.Button returns true only for the event that completes a click, so each press makes
		// one plugin call.
		if(GUI.Button (new Rect(40, 44, 270, 120) , "init banner",myButtonStyle)){

			WelsaLiaBannerUnity.initWelsaLiaView (WelsaLiaBannerUnity.AdViewYMType.AdViewYMTypeNormalBanner, "YOUR_APP_ID",string.Empty,string.Empty,false,true);
		}

		if(GUI.Button (new Rect(40, 174, 270, 120) , "init interstital",myButtonStyle)){

			WelsaLiaBannerUnity.initWelsaLiaInterstitalView("YOUR_APP_ID",string.Empty, string.Empty,false);
		}

		if(GUI.Button (new Rect(320, 174, 270, 120) , "present interstital",myButtonStyle)){

			WelsaLiaBannerUnity.presentWelsaLiaInterstitalView();
		}

		if(GUI.Button (new Rect(40,304, 550, 120) , "Debug Model",myButtonStyle)){

			WelsaLiaBannerUnity.startDebugging ();
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
