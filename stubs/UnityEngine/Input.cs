// Stand-in for UnityEngine.Input and Touch: reports what the host injects (see Host.SetKey, SetTouches, ...).
using System.Collections.Generic;

namespace UnityEngine {
	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> m_axes = new Dictionary<string, float>();
		internal static Vector3 m_mouse, m_accel;
		internal static Touch[] m_touches = new Touch[0];

		internal static void SetKey(KeyCode key, bool isDown) {
			if (isDown && held.Add(key)) pendingDown.Add(key);
			else if (!isDown && held.Remove(key)) pendingUp.Add(key);
		}

		internal static void BeginFrame() {
			down = new HashSet<KeyCode>(pendingDown); up = new HashSet<KeyCode>(pendingUp);
			pendingDown.Clear(); pendingUp.Clear();
		}

		internal static void Reset() {
			held.Clear(); pendingDown.Clear(); pendingUp.Clear(); down.Clear(); up.Clear();
			m_axes.Clear();
			m_mouse = m_accel = Vector3.zero;
			m_touches = new Touch[0];
			multiTouchEnabled = true;
		}

		// a key pressed and released between two frames still reads as held for the frame that reports its edges
		public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return m_mouse; } }

		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return m_axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static Touch[] touches { get { return (Touch[])m_touches.Clone(); } }
		public static int touchCount { get { return m_touches.Length; } }
		public static Touch GetTouch(int index) { return m_touches[index]; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 acceleration { get { return m_accel; } }
		public static string inputString { get { return ""; } }
	}
}
