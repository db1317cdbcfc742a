// Stand-in for Unity's Input: the mouse, touches and keys as the start sets them (no device is read).
// The start sets a state with the Set* methods and calls EndFrame() after each frame so that the Down/Up flags last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
		public float pressure { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
	}

	public static class Input
	{
		static readonly bool[] _mouseHeld = new bool[3], _mouseDown = new bool[3], _mouseUp = new bool[3];
		static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>(), _keysUp = new HashSet<KeyCode>();
		static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get; set; } = true;
		public static bool mousePresent { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		public static string inputString { get; set; } = "";
		public static Vector3 acceleration { get; set; }
		public static bool anyKey => _keysHeld.Count > 0 || _mouseHeld[0] || _mouseHeld[1] || _mouseHeld[2];
		public static bool anyKeyDown => _keysDown.Count > 0 || _mouseDown[0] || _mouseDown[1] || _mouseDown[2];

		public static Touch[] touches { get => (Touch[])_touches.Clone(); set => _touches = value ?? new Touch[0]; }
		public static int touchCount => _touches.Length;
		public static Touch GetTouch(int index) => _touches[index];

		public static bool GetMouseButton(int button) => button >= 0 && button < 3 && _mouseHeld[button];
		public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && _mouseDown[button];
		public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && _mouseUp[button];
		public static bool GetKey(KeyCode key) => _keysHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => _keysUp.Contains(key);
		public static bool GetKey(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKey(k);
		public static bool GetKeyDown(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
		public static bool GetKeyUp(string name) => System.Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k);
		public static bool GetButton(string name) => false;
		public static bool GetButtonDown(string name) => false;
		public static bool GetButtonUp(string name) => false;
		public static float GetAxis(string name) => 0f;
		public static float GetAxisRaw(string name) => 0f;
		public static void ResetInputAxes() { EndFrame(); }

		// ---- set by the start ----
		/// <summary>Presses (true) or releases (false) a mouse button at the current mousePosition.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !_mouseHeld[button]) _mouseDown[button] = true;
			if (!pressed && _mouseHeld[button]) _mouseUp[button] = true;
			_mouseHeld[button] = pressed;
		}
		/// <summary>Presses (true) or releases (false) a key.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && _keysHeld.Add(key)) _keysDown.Add(key);
			if (!pressed && _keysHeld.Remove(key)) _keysUp.Add(key);
		}
		/// <summary>Clears the one-frame Down/Up flags (call after each frame).</summary>
		public static void EndFrame()
		{
			for (int i = 0; i < 3; i++) { _mouseDown[i] = false; _mouseUp[i] = false; }
			_keysDown.Clear(); _keysUp.Clear();
		}
	}
}
