// The engine stand-in's own handle for the host (not Unity API): levels, the frame loop, and the host's clicks, typing and keys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

	public static class EngineHost {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly List<string> levelNames = new List<string>();
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();
		static string resourcesPath;

		class Invocation {
			internal MonoBehaviour owner;
			internal string method;
			internal double due;
			internal float repeat;
		}

		public static string ResourcesPath {
			get { return resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesPath = value; Resources.ClearCache(); }
		}

		public static List<string> Drawn { get { return GuiRecorder.Lines; } }

		// the game called Application.Quit: the player has ended
		public static bool HasQuit { get { return Application.quit; } }

		public static void Reset () { Reset(false); }

		// keepPlayerPrefs: the player quits and starts again, and what it saved in PlayerPrefs stays (Unity keeps them on disk)
		public static void Reset (bool keepPlayerPrefs) {
			// the player that ran so far quits
			Quit();
			foreach (GameObject g in objects) {
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			objects.Clear();
			routines.Clear();
			invokes.Clear();
			doomed.Clear();
			levelNames.Clear();
			levels.Clear();
			Resources.ClearCache();
			if (!keepPlayerPrefs) PlayerPrefs.DeleteAll();
			GuiRecorder.Reset();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Screen.Reset();
			Application.Reset();
			RenderSettings.Reset();
			QualitySettings.Reset();
			// Seeds the random generator with 0 on every reset, so each run draws the same
			// numbers; Unity seeds it differently for each run.
			Random.Reset(0);
		}

		// the player quits (Application.Quit, or a reset): every live script hears OnApplicationQuit, once
		internal static void Quit () {
			if (Application.quit) return;
			Application.quit = true;
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour mb && c.awoken && !c.destroyed) Messages.Call(mb, "OnApplicationQuit");
		}

		public static void AddLevel (string name, Action builder) {
			if (!levels.ContainsKey(name)) levelNames.Add(name);
			levels[name] = builder;
		}
		internal static bool HasLevel (string name) { return levels.ContainsKey(name); }

		public static void LoadLevel (string name) { LoadLevel(name, false); }
		internal static void LoadLevel (string name, bool additive) {
			Action builder;
			if (!levels.TryGetValue(name, out builder)) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive) {
				foreach (GameObject g in objects.ToArray())
					if (g.transform.parent == null && !g.dontDestroyOnLoad) g.DestroyNow();
				Application.loadedLevelName = name;
				Application.loadedLevel = levelNames.IndexOf(name);
			}
			builder();
		}

		public static void Click (string text) { GuiRecorder.Click(text); }
		public static void Type (string name, string text) { GuiRecorder.Type(name, text); }
		public static void Press (KeyCode key) {
			Input.Press(key);
			GuiRecorder.PressKey(key);
		}
		public static void SetAxis (string name, float v) { Input.SetAxis(name, v); }

		// ---- the frame ----
		public static void Frame (int n = 1) {
			for (int i = 0; i < n && !Application.quit; i++) OneFrame();
		}

		static void OneFrame () {
			Time.NextFrame();
			Input.BeginFrame();
			RunStarts();
			// FixedUpdate and the physics step run exactly once a frame here, with that frame's
			// deltaTime, whereas Unity runs them at a fixed timestep, zero or several times in one
			// frame.
			Pass("FixedUpdate");
			Physics.Step(Time.deltaTime);
			RunStarts();
			Pass("Update");
			RunRoutines(false);
			RunInvokes();
			// like Unity, a script that came alive during Update starts before its first LateUpdate, in this frame
			RunStarts();
			Pass("LateUpdate");
			GuiRecorder.BeginFrame();
			try {
				// OnGUI runs once a frame here; Unity calls it several times a frame, once for
				// each GUI event such as Layout, Repaint or input.
				Pass("OnGUI");
			} finally {
				GuiRecorder.EndFrame();
			}
			RunRoutines(true);
			RunDestroys();
		}

		static List<MonoBehaviour> Live () {
			var r = new List<MonoBehaviour>();
			foreach (GameObject g in objects)
				foreach (Component c in g.components) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.live) r.Add(mb);
				}
			return r;
		}

		static void RunStarts () {
			foreach (MonoBehaviour mb in Live()) {
				if (mb.started || !mb.live || mb.destroyed) continue;
				mb.started = true;
				Messages.Call(mb, "Start");
			}
		}

		static void Pass (string message) {
			foreach (MonoBehaviour mb in Live())
				if (mb.live && !mb.destroyed && mb.started && Messages.Has(mb, message)) Messages.Call(mb, message);
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine (MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) return null;
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			if (methodName == null) {
				string n = routine.GetType().Name;
				methodName = n.StartsWith("<") && n.IndexOf('>') > 0 ? n.Substring(1, n.IndexOf('>') - 1) : n;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			routines.Add(c);
			c.Step();
			if (c.done) routines.Remove(c);
			return c;
		}

		internal static void StopRoutines (MonoBehaviour owner, object which) {
			foreach (Coroutine c in routines.ToArray()) {
				if (c.owner != owner) continue;
				if (which == null || which.Equals(c.methodName) || which == c.routine || which == c) {
					c.done = true;
					routines.Remove(c);
				}
			}
		}

		static void RunRoutines (bool endOfFrame) {
			foreach (Coroutine c in routines.ToArray()) {
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
					c.done = true;
					routines.Remove(c);
					continue;
				}
				if (!c.Ready(endOfFrame)) continue;
				c.Step();
				if (c.done) routines.Remove(c);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke (MonoBehaviour owner, string method, float time, float repeat) {
			invokes.Add(new Invocation { owner = owner, method = method, due = Time.timeD + time, repeat = repeat });
		}
		internal static void CancelInvokes (MonoBehaviour owner, string method) {
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}
		internal static bool IsInvoking (MonoBehaviour owner, string method) {
			return invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
		}
		static void RunInvokes () {
			foreach (Invocation i in invokes.ToArray()) {
				if (!invokes.Contains(i) || i.due > Time.timeD + 1e-6) continue;
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.repeat < 0f) invokes.Remove(i);
				else i.due += i.repeat;
				if (!Messages.Send(i.owner, i.method, null)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		// ---- Destroy ----
		internal static void ScheduleDestroy (Object obj, float delay) {
			doomed.Add(new KeyValuePair<Object, double>(obj, Time.timeD + delay));
		}
		static void RunDestroys () {
			foreach (var d in doomed.ToArray()) {
				if (d.Value > Time.timeD + 1e-6) continue;
				doomed.Remove(d);
				d.Key.DestroyNow();
			}
		}

		// a component class by its simple name, in any loaded assembly
		internal static Type FindComponentType (string name) {
			Type t;
			if (componentTypes.TryGetValue(name, out t) && t != null) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type k in types)
					if (k != null && k.Name == name && typeof(Component).IsAssignableFrom(k) && !k.IsAbstract) { t = k; break; }
				if (t != null) break;
			}
			componentTypes[name] = t;
			return t;
		}
	}
}
