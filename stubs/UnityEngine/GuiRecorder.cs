// Stand-in for Unity's GUI drawing (UnityEngine): records one line per control of the OnGUI pass, answers the host's clicks and typing.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine {
	internal static class GuiRecorder {
		static List<string> current = new List<string>();
		static List<string> lines = new List<string>();
		static List<string> queuedClicks = new List<string>();
		static List<string> clicks = new List<string>();
		static Dictionary<string, string> queuedTyped = new Dictionary<string, string>();
		static Dictionary<string, string> typed = new Dictionary<string, string>();
		static List<KeyCode> queuedKeys = new List<KeyCode>();
		static Regex richTags = new Regex(@"</?(?:b|i|color|size|material|quad)\b[^>]*>");

		internal static string nextControlName;
		static string lastLabel;
		internal static string focusedControl = "";
		internal static Rect lastRect = new Rect(0f, 0f, 100f, 20f);

		// the GUI lines of the last finished frame
		public static List<string> Lines { get { return lines; } }

		public static void BeginFrame () {
			current = new List<string>();
			clicks = queuedClicks;
			queuedClicks = new List<string>();
			typed = queuedTyped;
			queuedTyped = new Dictionary<string, string>();
			Event e = new Event();
			e.type = EventType.Repaint;
			if (queuedKeys.Count > 0) {
				e.type = EventType.KeyDown;
				e.keyCode = queuedKeys[0];
				e.character = CharOf(queuedKeys[0]);
				queuedKeys.RemoveAt(0);
			}
			Event.current = e;
			GUI.ResetState();
			nextControlName = null;
			lastLabel = null;
		}

		public static void EndFrame () {
			lines = current;
			clicks.Clear();
			typed.Clear();
			Event.current = null;
			nextControlName = null;
		}

		public static void Click (string text) { queuedClicks.Add(text); }
		public static void Type (string name, string text) { queuedTyped[name] = text; }
		public static void PressKey (KeyCode k) { queuedKeys.Add(k); }

		public static void Reset () {
			current = new List<string>();
			lines = new List<string>();
			queuedClicks.Clear(); clicks.Clear();
			queuedTyped.Clear(); typed.Clear();
			queuedKeys.Clear();
			Event.current = null;
			nextControlName = null;
			focusedControl = "";
			lastRect = new Rect(0f, 0f, 100f, 20f);
			GUI.ResetState();
			GUI.s_DefaultSkin = null;
			GUI.depth = 0;
			GUIUtility.hotControl = 0;
			GUIUtility.keyboardControl = 0;
		}

		static char CharOf (KeyCode k) {
			if (k >= KeyCode.A && k <= KeyCode.Z) return (char)k;
			if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) return (char)('0' + (k - KeyCode.Alpha0));
			if (k == KeyCode.Space) return ' ';
			return '\0';
		}

		// ---- what the controls call ----

		internal static string Text (string s) { return s == null ? "" : richTags.Replace(s, ""); }
		internal static string Text (Texture t) { return (object)t == null ? "" : "[" + t.name + "]"; }
		internal static string Text (GUIContent c) {
			if (c == null) return "";
			if (string.IsNullOrEmpty(c.text) && (object)c.image != null) return Text(c.image);
			return Text(c.text);
		}

		static string TakeName () {
			string n = nextControlName;
			nextControlName = null;
			return n;
		}

		// a control that only shows its text (Label, Box, Window)
		internal static void Show (string kind, string text) {
			TakeName();
			if (kind == "Label") lastLabel = text;
			current.Add(kind + ": " + text);
		}

		// Button, RepeatButton: true once when the host clicked this text, or this control's name (GUI.SetNextControlName)
		internal static bool Press (string kind, string text) {
			string name = TakeName();
			current.Add(kind + ": " + text);
			return TakeClick(text) || (name != null && TakeClick(name));
		}

		static bool TakeClick (string text) {
			if (!GUI.enabled) return false;
			int i = clicks.IndexOf(text);
			if (i < 0) return false;
			clicks.RemoveAt(i);
			GUI.changed = true;
			return true;
		}

		internal static bool Toggle (bool value, string text) {
			return Press("Toggle", text) ? !value : value;
		}

		// Toolbar, SelectionGrid: one line "Kind: A|B|C"; a click on one of the texts selects it
		internal static int Choice (string kind, int selected, string[] texts) {
			TakeName();
			current.Add(kind + ": " + string.Join("|", texts));
			for (int i = 0; i < texts.Length; i++)
				if (TakeClick(texts[i])) return i;
			return selected;
		}

		internal static float Slider (string kind, float value, float left, float right) {
			TakeName();
			current.Add(kind + ": " + value.ToString(CultureInfo.InvariantCulture));
			return value;
		}

		// TextField, TextArea, PasswordField: "Kind: name=value", value as the host typed it; a field with no name
		// (GUI.SetNextControlName) goes by the label drawn last before it
		internal static string Field (string kind, string value, int maxLength, char mask) {
			string name = TakeName() ?? lastLabel;
			if (value == null) value = "";
			string t;
			if (name != null && GUI.enabled && typed.TryGetValue(name, out t)) {
				typed.Remove(name);
				if (maxLength > 0 && t.Length > maxLength) t = t.Substring(0, maxLength);
				if (t != value) GUI.changed = true;
				value = t;
			}
			current.Add(kind + ": " + name + "=" + (mask == '\0' ? value : new string(mask, value.Length)));
			return value;
		}
	}
}
