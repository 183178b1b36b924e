// Stand-in for UnityEngine (not the engine): Input state settable by tests/the example; Down/Up flags last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// Fixed at 0, unlike Unity, which counts the touches on screen.
		/// </summary>
		public static int touchCount => 0;

		/// <summary>
		/// Unity has no such setter; here tests drive the state, and repeating a press or a release
		/// adds no second Down or Up flag.
		/// </summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && s_Held.Add(key)) s_Down.Add(key);
			else if (!pressed && s_Held.Remove(key)) s_Up.Add(key);
		}
		public static void SetMouse(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
		public static void SetMouse(int button, bool pressed, Vector3 position) { mousePosition = position; SetMouse(button, pressed); }

		public static bool GetKey(KeyCode key) => s_Held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }
		internal static void Reset() { s_Held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide,
		KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
