/*
 * Draws a test screen with Unity's immediate-mode GUI, with one button for each AlvaraPromoUnity
 * call, so each native promotional function can be triggered by hand.
 */
using UnityEngine;


public class AlvaraPromoUnity3dPluginsDemo : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}


	public Texture Button0, Button1;

	void OnGUI()
	{
		// The style and font are rebuilt on every OnGUI pass. The buttons use fixed pixel
		// rectangles, so their placement does not scale with screen size.
		GUIStyle style = new GUIStyle(GUI.skin.button);
		style.fontSize = 30;
		
		Font font = (Font)Resources.Load("Fonts/comic",typeof(Font));
		style.font = font;
		style.normal.textColor = Color.white;
		style.hover.textColor = Color.white;
		
		if (GUI.Button(new Rect(40, 144, 220, 150), "device init", style))
		{
			AlvaraPromoUnity.initWithAppkey("YOUR_APP_KEY", "YOUR_APP_SECRET", "zy005", false);
		}
		if (GUI.Button(new Rect(40, 364, 220, 150), "show pushplat", style))
		{
			AlvaraPromoUnity.showPushPlatWithShowType();
		}
		if (GUI.Button(new Rect(300, 364, 220, 150), "get award", style))
		{
			AlvaraPromoUnity.getAward();
		}
		if (GUI.Button(new Rect(40, 624, 220, 150), "get TaskList", style))
		{
			AlvaraPromoUnity.getTaskList();
		}
		if (GUI.Button(new Rect(300, 624, 220, 150), "TaskList report", style))
		{
			AlvaraPromoUnity.commitTaskWithEventID("eventID");
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
