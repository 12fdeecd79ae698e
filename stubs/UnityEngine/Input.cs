// Stand-in for the Unity engine: keyboard, mouse and touch input set by the host each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
		JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();
		static Touch[] m_touches = new Touch[0];
		static int lastTouchCount;

		// The engine's default input names: a negative and a positive key each, and their alternatives.
		static readonly Dictionary<string, KeyCode[]> axes = new Dictionary<string, KeyCode[]>
		{
			{ "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D } },
			{ "Vertical", new[] { KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W } },
			{ "Jump", new[] { KeyCode.None, KeyCode.Space } },
			{ "Fire3", new[] { KeyCode.None, KeyCode.LeftShift } },
		};

		/// <summary>Host side: the keys held this frame; KeyCode.None is never held.</summary>
		public static void SetKeys(IEnumerable<KeyCode> keys)
		{
			held = new HashSet<KeyCode>(keys);
			held.Remove(KeyCode.None);
		}

		/// <summary>Host side: the screen points touched this frame.</summary>
		public static void SetTouches(params Vector2[] points)
		{
			m_touches = new Touch[points.Length];
			// A touch is Stationary when its index existed last frame and Began otherwise, so the
			// stub never reports Moved, Ended or Canceled; Unity reports Moved when a finger's
			// position changes and Ended when it lifts.
			for (int i = 0; i < points.Length; i++)
				m_touches[i] = new Touch { position = points[i], phase = i < lastTouchCount ? TouchPhase.Stationary : TouchPhase.Began };
		}

		// A touch also holds the mouse button, as the engine simulates the mouse with touches.
		static HashSet<KeyCode> Now()
		{
			var now = new HashSet<KeyCode>(held);
			if (m_touches.Length > 0) now.Add(KeyCode.Mouse0);
			return now;
		}

		internal static void EndFrame()
		{
			last = Now();
			lastTouchCount = m_touches.Length;
		}

		internal static void Reset()
		{
			held.Clear(); last.Clear(); m_touches = new Touch[0]; lastTouchCount = 0;
		}

		public static Touch[] touches => m_touches;
		public static bool GetKey(KeyCode key) => held.Contains(key) || key == KeyCode.Mouse0 && m_touches.Length > 0;
		public static bool GetKeyDown(KeyCode key) => GetKey(key) && !last.Contains(key);
		public static bool anyKeyDown { get { foreach (var k in Now()) if (!last.Contains(k)) return true; return false; } }
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

		static bool Any(string name, int from, System.Func<KeyCode, bool> test)
		{
			var keys = axes[name];
			for (int i = from; i < keys.Length; i += 2) if (test(keys[i])) return true;
			return false;
		}
		public static bool GetButton(string name) => Any(name, 0, GetKey) || Any(name, 1, GetKey);
		public static bool GetButtonDown(string name) => Any(name, 0, GetKeyDown) || Any(name, 1, GetKeyDown);
		public static float GetAxisRaw(string name) => (Any(name, 1, GetKey) ? 1 : 0) - (Any(name, 0, GetKey) ? 1 : 0);
		/// <summary>
		/// Returns the same value as GetAxisRaw, so it only ever gives -1, 0 or 1 and changes at
		/// once; Unity's GetAxis eases toward the raw value over time using the axis sensitivity
		/// and gravity.
		/// </summary>
		public static float GetAxis(string name) => GetAxisRaw(name);
	}
}
