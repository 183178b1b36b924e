// Stand-in for UnityEngine (not the engine): the immediate-mode GUI calls of the plug-in demo screens. Nothing is
// drawn; GUI.Click(text) makes the next GUI.Button with that text report a click (the engine loop sends no OnGUI,
// so a caller sends it, e.g. gameObject.SendMessage("OnGUI")).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public bool wordWrap, richText = true;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; wordWrap = other.wordWrap; richText = other.richText; alignment = other.alignment;
			normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
		}
		static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { textColor = s.textColor, background = s.background }; }
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, label = new GUIStyle { name = "label" }, textField = new GUIStyle { name = "textfield" };
	}

	public static class GUI
	{
		static readonly List<string> s_Clicks = new List<string>();
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;

		public static void Click(string text) { s_Clicks.Add(text); }
		public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }
		/// <summary>
		/// Style and mouse are ignored: true comes only from a queued GUI.Click with the same text,
		/// used up once, and never while GUI.enabled is false; Unity throws outside OnGUI, which is
		/// not checked here.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return enabled && s_Clicks.Remove(text); }
		/// <summary>
		/// Always false, so an image button can never be clicked here.
		/// </summary>
		public static bool Button(Rect position, Texture image) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		/// <summary>
		/// Gives the text back unchanged, since no typing reaches it.
		/// </summary>
		public static string TextField(Rect position, string text) { return text; }
	}
}
