// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUIUtility, GUIContent, Event, TouchScreenKeyboard; controls go to GuiRecorder.
using System;

namespace UnityEngine {
	public static class GUI {
		public delegate void WindowFunction (int id);

		static GUISkin s_Skin;
		internal static GUISkin s_DefaultSkin;
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static bool changed;
		public static int depth;
		public static string tooltip = "";
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static GUISkin skin {
			get {
				if ((object)s_Skin != null) return s_Skin;
				if ((object)s_DefaultSkin == null) s_DefaultSkin = new GUISkin();
				return s_DefaultSkin;
			}
			set { s_Skin = value; }
		}

		// what Unity resets before each OnGUI pass (the skin goes back to the default one)
		internal static void ResetState () {
			color = Color.white; backgroundColor = Color.white; contentColor = Color.white;
			enabled = true; changed = false; tooltip = "";
			matrix = Matrix4x4.identity;
			s_Skin = null;
		}

		public static void SetNextControlName (string name) { GuiRecorder.nextControlName = name; }
		public static string GetNameOfFocusedControl () { return GuiRecorder.focusedControl; }
		public static void FocusControl (string name) { GuiRecorder.focusedControl = name ?? ""; }

		/// <summary>
		/// The rect and style are ignored by every control here: only the control's kind and text
		/// go to GuiRecorder, where Unity lays it out and draws it inside the given rect.
		/// </summary>
		public static void Label (Rect position, string text) { GuiRecorder.Show("Label", GuiRecorder.Text(text)); }
		public static void Label (Rect position, string text, GUIStyle style) { GuiRecorder.Show("Label", GuiRecorder.Text(text)); }
		public static void Label (Rect position, GUIContent content) { GuiRecorder.Show("Label", GuiRecorder.Text(content)); }
		public static void Label (Rect position, GUIContent content, GUIStyle style) { GuiRecorder.Show("Label", GuiRecorder.Text(content)); }
		public static void Label (Rect position, Texture image) { GuiRecorder.Show("Label", GuiRecorder.Text(image)); }
		public static void Label (Rect position, Texture image, GUIStyle style) { GuiRecorder.Show("Label", GuiRecorder.Text(image)); }

		public static void Box (Rect position, string text) { GuiRecorder.Show("Box", GuiRecorder.Text(text)); }
		public static void Box (Rect position, string text, GUIStyle style) { GuiRecorder.Show("Box", GuiRecorder.Text(text)); }
		public static void Box (Rect position, GUIContent content) { GuiRecorder.Show("Box", GuiRecorder.Text(content)); }
		public static void Box (Rect position, GUIContent content, GUIStyle style) { GuiRecorder.Show("Box", GuiRecorder.Text(content)); }
		public static void Box (Rect position, Texture image) { GuiRecorder.Show("Box", GuiRecorder.Text(image)); }
		public static void Box (Rect position, Texture image, GUIStyle style) { GuiRecorder.Show("Box", GuiRecorder.Text(image)); }

		public static bool Button (Rect position, string text) { return GuiRecorder.Press("Button", GuiRecorder.Text(text)); }
		public static bool Button (Rect position, string text, GUIStyle style) { return GuiRecorder.Press("Button", GuiRecorder.Text(text)); }
		public static bool Button (Rect position, GUIContent content) { return GuiRecorder.Press("Button", GuiRecorder.Text(content)); }
		public static bool Button (Rect position, GUIContent content, GUIStyle style) { return GuiRecorder.Press("Button", GuiRecorder.Text(content)); }
		public static bool Button (Rect position, Texture image) { return GuiRecorder.Press("Button", GuiRecorder.Text(image)); }
		public static bool Button (Rect position, Texture image, GUIStyle style) { return GuiRecorder.Press("Button", GuiRecorder.Text(image)); }

		public static bool RepeatButton (Rect position, string text) { return GuiRecorder.Press("RepeatButton", GuiRecorder.Text(text)); }
		public static bool RepeatButton (Rect position, string text, GUIStyle style) { return GuiRecorder.Press("RepeatButton", GuiRecorder.Text(text)); }
		public static bool RepeatButton (Rect position, GUIContent content) { return GuiRecorder.Press("RepeatButton", GuiRecorder.Text(content)); }
		public static bool RepeatButton (Rect position, GUIContent content, GUIStyle style) { return GuiRecorder.Press("RepeatButton", GuiRecorder.Text(content)); }
		public static bool RepeatButton (Rect position, Texture image) { return GuiRecorder.Press("RepeatButton", GuiRecorder.Text(image)); }
		public static bool RepeatButton (Rect position, Texture image, GUIStyle style) { return GuiRecorder.Press("RepeatButton", GuiRecorder.Text(image)); }

		public static bool Toggle (Rect position, bool value, string text) { return GuiRecorder.Toggle(value, GuiRecorder.Text(text)); }
		public static bool Toggle (Rect position, bool value, string text, GUIStyle style) { return GuiRecorder.Toggle(value, GuiRecorder.Text(text)); }
		public static bool Toggle (Rect position, bool value, GUIContent content) { return GuiRecorder.Toggle(value, GuiRecorder.Text(content)); }
		public static bool Toggle (Rect position, bool value, GUIContent content, GUIStyle style) { return GuiRecorder.Toggle(value, GuiRecorder.Text(content)); }
		public static bool Toggle (Rect position, bool value, Texture image) { return GuiRecorder.Toggle(value, GuiRecorder.Text(image)); }
		public static bool Toggle (Rect position, bool value, Texture image, GUIStyle style) { return GuiRecorder.Toggle(value, GuiRecorder.Text(image)); }

		public static string TextField (Rect position, string text) { return GuiRecorder.Field("TextField", text, -1, '\0'); }
		public static string TextField (Rect position, string text, int maxLength) { return GuiRecorder.Field("TextField", text, maxLength, '\0'); }
		public static string TextField (Rect position, string text, GUIStyle style) { return GuiRecorder.Field("TextField", text, -1, '\0'); }
		public static string TextField (Rect position, string text, int maxLength, GUIStyle style) { return GuiRecorder.Field("TextField", text, maxLength, '\0'); }
		public static string TextArea (Rect position, string text) { return GuiRecorder.Field("TextArea", text, -1, '\0'); }
		public static string TextArea (Rect position, string text, int maxLength) { return GuiRecorder.Field("TextArea", text, maxLength, '\0'); }
		public static string TextArea (Rect position, string text, GUIStyle style) { return GuiRecorder.Field("TextArea", text, -1, '\0'); }
		public static string TextArea (Rect position, string text, int maxLength, GUIStyle style) { return GuiRecorder.Field("TextArea", text, maxLength, '\0'); }
		public static string PasswordField (Rect position, string password, char maskChar) { return GuiRecorder.Field("PasswordField", password, -1, maskChar); }
		public static string PasswordField (Rect position, string password, char maskChar, int maxLength) { return GuiRecorder.Field("PasswordField", password, maxLength, maskChar); }
		public static string PasswordField (Rect position, string password, char maskChar, GUIStyle style) { return GuiRecorder.Field("PasswordField", password, -1, maskChar); }
		public static string PasswordField (Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return GuiRecorder.Field("PasswordField", password, maxLength, maskChar); }

		public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue) { return GuiRecorder.Slider("HorizontalSlider", value, leftValue, rightValue); }
		public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) { return GuiRecorder.Slider("HorizontalSlider", value, leftValue, rightValue); }
		public static float VerticalSlider (Rect position, float value, float topValue, float bottomValue) { return GuiRecorder.Slider("VerticalSlider", value, topValue, bottomValue); }
		public static float VerticalSlider (Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb) { return GuiRecorder.Slider("VerticalSlider", value, topValue, bottomValue); }

		public static int Toolbar (Rect position, int selected, string[] texts) { return GuiRecorder.Choice("Toolbar", selected, Texts(texts)); }
		public static int Toolbar (Rect position, int selected, string[] texts, GUIStyle style) { return GuiRecorder.Choice("Toolbar", selected, Texts(texts)); }
		public static int Toolbar (Rect position, int selected, GUIContent[] contents) { return GuiRecorder.Choice("Toolbar", selected, Texts(contents)); }
		public static int Toolbar (Rect position, int selected, GUIContent[] contents, GUIStyle style) { return GuiRecorder.Choice("Toolbar", selected, Texts(contents)); }
		public static int SelectionGrid (Rect position, int selected, string[] texts, int xCount) { return GuiRecorder.Choice("SelectionGrid", selected, Texts(texts)); }
		public static int SelectionGrid (Rect position, int selected, string[] texts, int xCount, GUIStyle style) { return GuiRecorder.Choice("SelectionGrid", selected, Texts(texts)); }
		public static int SelectionGrid (Rect position, int selected, GUIContent[] contents, int xCount) { return GuiRecorder.Choice("SelectionGrid", selected, Texts(contents)); }
		public static int SelectionGrid (Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style) { return GuiRecorder.Choice("SelectionGrid", selected, Texts(contents)); }

		internal static string[] Texts (string[] texts) { return Array.ConvertAll(texts, t => GuiRecorder.Text(t)); }
		internal static string[] Texts (GUIContent[] contents) { return Array.ConvertAll(contents, c => GuiRecorder.Text(c)); }

		/// <summary>
		/// Draws nothing and records nothing here, unlike Unity, which draws the texture into the
		/// rect.
		/// </summary>
		public static void DrawTexture (Rect position, Texture image) { }
		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
		public static void DrawTextureWithTexCoords (Rect position, Texture image, Rect texCoords) { }
		public static void DrawTextureWithTexCoords (Rect position, Texture image, Rect texCoords, bool alphaBlend) { }

		/// <summary>
		/// Does nothing here; Unity clips the controls inside the group and offsets their
		/// positions, which these controls ignore anyway.
		/// </summary>
		public static void BeginGroup (Rect position) { }
		public static void BeginGroup (Rect position, GUIStyle style) { }
		public static void EndGroup () { }

		/// <summary>
		/// Hands back the scroll position it was given, unchanged, whereas Unity returns the
		/// position after the user has scrolled.
		/// </summary>
		public static Vector2 BeginScrollView (Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static Vector2 BeginScrollView (Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static Vector2 BeginScrollView (Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return scrollPosition; }
		public static Vector2 BeginScrollView (Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return scrollPosition; }
		public static void EndScrollView () { }
		public static void EndScrollView (bool handleScrollWheel) { }

		// the window's own controls are recorded after its title line
		public static Rect Window (int id, Rect clientRect, WindowFunction func, string text) { return DoWindow(id, clientRect, func, GuiRecorder.Text(text)); }
		public static Rect Window (int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return DoWindow(id, clientRect, func, GuiRecorder.Text(text)); }
		public static Rect Window (int id, Rect clientRect, WindowFunction func, GUIContent content) { return DoWindow(id, clientRect, func, GuiRecorder.Text(content)); }
		public static Rect Window (int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style) { return DoWindow(id, clientRect, func, GuiRecorder.Text(content)); }
		public static Rect ModalWindow (int id, Rect clientRect, WindowFunction func, string text) { return DoWindow(id, clientRect, func, GuiRecorder.Text(text)); }
		public static Rect ModalWindow (int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return DoWindow(id, clientRect, func, GuiRecorder.Text(text)); }
		public static Rect ModalWindow (int id, Rect clientRect, WindowFunction func, GUIContent content) { return DoWindow(id, clientRect, func, GuiRecorder.Text(content)); }
		public static Rect ModalWindow (int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style) { return DoWindow(id, clientRect, func, GuiRecorder.Text(content)); }

		internal static Rect DoWindow (int id, Rect clientRect, WindowFunction func, string title) {
			GuiRecorder.Show("Window", title);
			Matrix4x4 m = matrix;
			if (func != null) func(id);
			matrix = m;
			return clientRect;
		}

		/// <summary>
		/// Does nothing, so a window never moves here and Window always returns the rect it was
		/// passed, whereas Unity moves the window when it is dragged.
		/// </summary>
		public static void DragWindow () { }
		public static void DragWindow (Rect position) { }
		public static void FocusWindow (int windowID) { }
		public static void UnfocusWindow () { }
		public static void BringWindowToFront (int windowID) { }
	}

	public static class GUIUtility {
		public static int hotControl;
		public static int keyboardControl;

		public static void RotateAroundPivot (float angle, Vector2 pivotPoint) {
			Vector3 p = pivotPoint;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}

		public static void ScaleAroundPivot (Vector2 scale, Vector2 pivotPoint) {
			Vector3 p = pivotPoint;
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}

		public static Vector2 GUIToScreenPoint (Vector2 guiPoint) { return GUI.matrix.MultiplyPoint3x4(guiPoint); }
		public static Vector2 ScreenToGUIPoint (Vector2 screenPoint) { return GUI.matrix.inverse.MultiplyPoint3x4(screenPoint); }
	}

	public class GUIContent {
		static readonly GUIContent s_None = new GUIContent();
		public static GUIContent none { get { return s_None; } }

		public string text = "";
		public Texture image;
		public string tooltip = "";

		public GUIContent () { }
		public GUIContent (string text) { this.text = text; }
		public GUIContent (Texture image) { this.image = image; }
		public GUIContent (string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent (string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent (Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
		public GUIContent (string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
		public GUIContent (GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }
	}

	// the event of the GUI pass: Repaint, or KeyDown when the host pressed a key
	public class Event {
		public static Event current { get; set; }

		public EventType type;
		public KeyCode keyCode;
		public char character;
		public Vector2 mousePosition;
		public int button;
		public bool shift;
		public bool control;
		public bool alt;
		public bool command;

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
		public void Use () { type = EventType.Used; }
	}

	// no on-screen keyboard on a desktop: isSupported is false
	public class TouchScreenKeyboard {
		public static bool hideInput;
		public static bool isSupported { get { return false; } }

		public string text;
		public bool done;
		public bool active = true;
		public bool wasCanceled;

		public TouchScreenKeyboard (string text) { this.text = text; }

		public static TouchScreenKeyboard Open (string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "") {
			return new TouchScreenKeyboard(text);
		}
	}
}
