// Stand-in for the Unity engine (Input, Touch, KeyCode): touches and key states set by the host for each frame; no mouse.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input
	{
		static readonly Touch[] s_None = new Touch[0];
		internal static Touch[] s_Touches = s_None, s_PendingTouches = s_None;
		internal static HashSet<KeyCode> s_HostKeys = new HashSet<KeyCode>(), s_Cur = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>();
		internal static void BeginFrame()
		{
			s_Touches = s_PendingTouches; s_PendingTouches = s_None;
			s_Prev = s_Cur; s_Cur = new HashSet<KeyCode>(s_HostKeys);
		}
		internal static void EndFrame() { s_Touches = s_None; }
		internal static void ResetAll() { s_Touches = s_PendingTouches = s_None; s_HostKeys.Clear(); s_Cur = new HashSet<KeyCode>(); s_Prev = new HashSet<KeyCode>(); }

		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		/// <summary>
		/// Keys come only from the set the host fills with EngineHost.SetKey. Mouse0 to Mouse6 are
		/// true only when the host sets them, never from a mouse as in Unity.
		/// </summary>
		public static bool GetKey(KeyCode key) { return s_Cur.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Cur.Contains(key) && !s_Prev.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Cur.Contains(key) && s_Prev.Contains(key); }
		/// <summary>
		/// The name is parsed case-insensitively as a KeyCode member name, so names with spaces
		/// such as "left shift" give false, and so does an unknown name. Unity accepts its own key
		/// names and throws an ArgumentException for an unknown one.
		/// </summary>
		public static bool GetKey(string name) { KeyCode k; return Enum.TryParse(name, true, out k) && GetKey(k); }
		public static bool GetKeyDown(string name) { KeyCode k; return Enum.TryParse(name, true, out k) && GetKeyDown(k); }
		public static bool GetKeyUp(string name) { KeyCode k; return Enum.TryParse(name, true, out k) && GetKeyUp(k); }
		public static bool anyKey { get { return s_Cur.Count > 0 || s_Touches.Length > 0; } }
		public static bool anyKeyDown
		{
			get
			{
				foreach (var k in s_Cur) if (!s_Prev.Contains(k)) return true;
				foreach (var t in s_Touches) if (t.phase == TouchPhase.Began) return true;
				return false;
			}
		}
	}
}
