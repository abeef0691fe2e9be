// Stand-in for Unity's Application, Screen, PlayerPrefs, QualitySettings and RenderSettings (UnityEngine): a desktop player with its levels in EngineHost.
using System.Collections.Generic;

namespace UnityEngine {

	public static class Application {
		public static string loadedLevelName = "";
		public static int loadedLevel = -1;
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static string srcValue { get { return ""; } }

		// set by Quit: the player has ended, and the host runs no further frames
		internal static bool quit;

		internal static void Reset () {
			loadedLevelName = "";
			loadedLevel = -1;
			quit = false;
		}

		public static void LoadLevel (string name) { EngineHost.LoadLevel(name, false); }
		public static void LoadLevelAdditive (string name) { EngineHost.LoadLevel(name, true); }
		/// <summary>
		/// Loads the level at once and hands back an operation that is already done, whereas Unity
		/// loads an async level over later frames.
		/// </summary>
		public static AsyncOperation LoadLevelAdditiveAsync (string name) { EngineHost.LoadLevel(name, true); return new AsyncOperation(); }
		public static bool CanStreamedLevelBeLoaded (string levelName) { return true; }
		public static float GetStreamProgressForLevel (string levelName) { return 1f; }
		/// <summary>
		/// Only logs the URL here; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL (string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit () { Debug.Log("Application.Quit"); EngineHost.Quit(); }
	}

	public static class Screen {
		static int m_width = 1920, m_height = 1080;
		static bool m_fullScreen;
		public static bool showCursor = true;

		internal static void Reset () {
			m_width = 1920;
			m_height = 1080;
			m_fullScreen = false;
			showCursor = true;
		}

		public static int width { get { return m_width; } }
		public static int height { get { return m_height; } }
		public static bool fullScreen { get { return m_fullScreen; } set { m_fullScreen = value; } }
		// the display's own resolution, which a windowed player does not change
		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080, refreshRate = 60 }; } }
		/// <summary>
		/// The new size shows in width and height at once here, while Unity makes a resolution
		/// switch only when the current frame has finished.
		/// </summary>
		public static void SetResolution (int width, int height, bool fullscreen) {
			m_width = width;
			m_height = height;
			m_fullScreen = fullscreen;
		}
	}

	// kept in memory for the run
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T> (string key, T defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		public static int GetInt (string key) { return Get(key, 0); }
		public static int GetInt (string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat (string key) { return Get(key, 0f); }
		public static float GetFloat (string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString (string key) { return Get(key, ""); }
		public static string GetString (string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt (string key, int value) { prefs[key] = value; }
		public static void SetFloat (string key, float value) { prefs[key] = value; }
		public static void SetString (string key, string value) { prefs[key] = value; }
		public static void DeleteAll () { prefs.Clear(); }
	}

	public static class QualitySettings {
		static int level = 3;
		public static int antiAliasing;
		internal static void Reset () { level = 3; antiAliasing = 0; }
		public static int GetQualityLevel () { return level; }
		public static void SetQualityLevel (int index) { level = Mathf.Clamp(index, 0, 5); }
	}

	public static class RenderSettings {
		public static bool fog;
		public static Color fogColor;
		public static FogMode fogMode;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static Color ambientLight;

		internal static void Reset () {
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogMode = FogMode.ExponentialSquared;
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		}
		static RenderSettings () { Reset(); }
	}
}
