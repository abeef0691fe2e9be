// Stand-in for Unity's Input (UnityEngine): keys the host presses (EngineHost.Press) last one frame; axes and buttons the host sets (EngineHost.SetAxis) hold.
using System.Collections.Generic;

namespace UnityEngine {

	public static class Input {
		static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;
		public static bool eatKeyPressOnTextFieldFocus = true;

		internal static void Press (KeyCode key) { pending.Add(key); }
		internal static void SetAxis (string name, float v) { axes[name] = v; }
		internal static void BeginFrame () {
			up.Clear();
			up.UnionWith(down);
			down.Clear();
			down.UnionWith(pending);
			pending.Clear();
		}
		internal static void Reset () {
			pending.Clear();
			down.Clear();
			up.Clear();
			axes.Clear();
			mousePosition = Vector3.zero;
			eatKeyPressOnTextFieldFocus = true;
		}

		// a pressed key is down and held for its one frame, and up the frame after
		public static bool GetKey (KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown (KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp (KeyCode key) { return up.Contains(key); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static bool GetMouseButton (int button) { return down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown (int button) { return down.Contains(KeyCode.Mouse0 + button); }

		public static float GetAxis (string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		// a button is held while the host has set it (as an axis) to anything but 0
		public static bool GetButton (string buttonName) { return GetAxis(buttonName) != 0f; }
		public static void ResetInputAxes () { axes.Clear(); }
	}
}
