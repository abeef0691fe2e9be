// Stand-in for Unity's GUILayout (UnityEngine): layout controls recorded by GuiRecorder; sizes are plain numbers.
namespace UnityEngine {
	public static class GUILayout {
		// the controls' size: the Width/Height options, else the style's fixed size, else 100 x 20
		static void Place (GUIStyle style, GUILayoutOption[] options) {
			float w = style != null && style.fixedWidth > 0f ? style.fixedWidth : 100f;
			float h = style != null && style.fixedHeight > 0f ? style.fixedHeight : 20f;
			if (options != null) {
				foreach (GUILayoutOption o in options) {
					if (o == null) continue;
					// MinWidth, MaxWidth, MinHeight, MaxHeight and the Expand options are ignored
					// here, while Unity applies them when it computes the control's size.
					if (o.type == GUILayoutOption.Type.fixedWidth) w = o.value;
					else if (o.type == GUILayoutOption.Type.fixedHeight) h = o.value;
				}
			}
			// The rect is always placed at (0, 0) and sized only from the Width/Height options or
			// the style's fixed size, whereas Unity's automatic layout places each control inside
			// its group and sizes it from its content and margins.
			GuiRecorder.lastRect = new Rect(0f, 0f, w, h);
		}

		static void Show (string kind, string text, GUIStyle style, GUILayoutOption[] options) { Place(style, options); GuiRecorder.Show(kind, text); }
		static bool Press (string kind, string text, GUIStyle style, GUILayoutOption[] options) { Place(style, options); return GuiRecorder.Press(kind, text); }
		static bool DoToggle (bool value, string text, GUIStyle style, GUILayoutOption[] options) { Place(style, options); return GuiRecorder.Toggle(value, text); }
		static string Field (string kind, string text, int maxLength, char mask, GUIStyle style, GUILayoutOption[] options) { Place(style, options); return GuiRecorder.Field(kind, text, maxLength, mask); }

		public static void Label (string text, params GUILayoutOption[] options) { Show("Label", GuiRecorder.Text(text), null, options); }
		public static void Label (string text, GUIStyle style, params GUILayoutOption[] options) { Show("Label", GuiRecorder.Text(text), style, options); }
		public static void Label (GUIContent content, params GUILayoutOption[] options) { Show("Label", GuiRecorder.Text(content), null, options); }
		public static void Label (GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Show("Label", GuiRecorder.Text(content), style, options); }
		public static void Label (Texture image, params GUILayoutOption[] options) { Show("Label", GuiRecorder.Text(image), null, options); }
		public static void Label (Texture image, GUIStyle style, params GUILayoutOption[] options) { Show("Label", GuiRecorder.Text(image), style, options); }

		public static void Box (string text, params GUILayoutOption[] options) { Show("Box", GuiRecorder.Text(text), null, options); }
		public static void Box (string text, GUIStyle style, params GUILayoutOption[] options) { Show("Box", GuiRecorder.Text(text), style, options); }
		public static void Box (GUIContent content, params GUILayoutOption[] options) { Show("Box", GuiRecorder.Text(content), null, options); }
		public static void Box (GUIContent content, GUIStyle style, params GUILayoutOption[] options) { Show("Box", GuiRecorder.Text(content), style, options); }
		public static void Box (Texture image, params GUILayoutOption[] options) { Show("Box", GuiRecorder.Text(image), null, options); }
		public static void Box (Texture image, GUIStyle style, params GUILayoutOption[] options) { Show("Box", GuiRecorder.Text(image), style, options); }

		public static bool Button (string text, params GUILayoutOption[] options) { return Press("Button", GuiRecorder.Text(text), null, options); }
		public static bool Button (string text, GUIStyle style, params GUILayoutOption[] options) { return Press("Button", GuiRecorder.Text(text), style, options); }
		public static bool Button (GUIContent content, params GUILayoutOption[] options) { return Press("Button", GuiRecorder.Text(content), null, options); }
		public static bool Button (GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return Press("Button", GuiRecorder.Text(content), style, options); }
		public static bool Button (Texture image, params GUILayoutOption[] options) { return Press("Button", GuiRecorder.Text(image), null, options); }
		public static bool Button (Texture image, GUIStyle style, params GUILayoutOption[] options) { return Press("Button", GuiRecorder.Text(image), style, options); }

		public static bool RepeatButton (string text, params GUILayoutOption[] options) { return Press("RepeatButton", GuiRecorder.Text(text), null, options); }
		public static bool RepeatButton (string text, GUIStyle style, params GUILayoutOption[] options) { return Press("RepeatButton", GuiRecorder.Text(text), style, options); }
		public static bool RepeatButton (GUIContent content, params GUILayoutOption[] options) { return Press("RepeatButton", GuiRecorder.Text(content), null, options); }
		public static bool RepeatButton (GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return Press("RepeatButton", GuiRecorder.Text(content), style, options); }
		public static bool RepeatButton (Texture image, params GUILayoutOption[] options) { return Press("RepeatButton", GuiRecorder.Text(image), null, options); }
		public static bool RepeatButton (Texture image, GUIStyle style, params GUILayoutOption[] options) { return Press("RepeatButton", GuiRecorder.Text(image), style, options); }

		public static bool Toggle (bool value, string text, params GUILayoutOption[] options) { return DoToggle(value, GuiRecorder.Text(text), null, options); }
		public static bool Toggle (bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return DoToggle(value, GuiRecorder.Text(text), style, options); }
		public static bool Toggle (bool value, GUIContent content, params GUILayoutOption[] options) { return DoToggle(value, GuiRecorder.Text(content), null, options); }
		public static bool Toggle (bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return DoToggle(value, GuiRecorder.Text(content), style, options); }
		public static bool Toggle (bool value, Texture image, params GUILayoutOption[] options) { return DoToggle(value, GuiRecorder.Text(image), null, options); }
		public static bool Toggle (bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) { return DoToggle(value, GuiRecorder.Text(image), style, options); }

		public static string TextField (string text, params GUILayoutOption[] options) { return Field("TextField", text, -1, '\0', null, options); }
		public static string TextField (string text, int maxLength, params GUILayoutOption[] options) { return Field("TextField", text, maxLength, '\0', null, options); }
		public static string TextField (string text, GUIStyle style, params GUILayoutOption[] options) { return Field("TextField", text, -1, '\0', style, options); }
		public static string TextField (string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return Field("TextField", text, maxLength, '\0', style, options); }
		public static string TextArea (string text, params GUILayoutOption[] options) { return Field("TextArea", text, -1, '\0', null, options); }
		public static string TextArea (string text, int maxLength, params GUILayoutOption[] options) { return Field("TextArea", text, maxLength, '\0', null, options); }
		public static string TextArea (string text, GUIStyle style, params GUILayoutOption[] options) { return Field("TextArea", text, -1, '\0', style, options); }
		public static string TextArea (string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return Field("TextArea", text, maxLength, '\0', style, options); }
		public static string PasswordField (string password, char maskChar, params GUILayoutOption[] options) { return Field("PasswordField", password, -1, maskChar, null, options); }
		public static string PasswordField (string password, char maskChar, int maxLength, params GUILayoutOption[] options) { return Field("PasswordField", password, maxLength, maskChar, null, options); }
		public static string PasswordField (string password, char maskChar, GUIStyle style, params GUILayoutOption[] options) { return Field("PasswordField", password, -1, maskChar, style, options); }
		public static string PasswordField (string password, char maskChar, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return Field("PasswordField", password, maxLength, maskChar, style, options); }

		public static float HorizontalSlider (float value, float leftValue, float rightValue, params GUILayoutOption[] options) { Place(null, options); return GuiRecorder.Slider("HorizontalSlider", value, leftValue, rightValue); }
		public static float HorizontalSlider (float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) { Place(slider, options); return GuiRecorder.Slider("HorizontalSlider", value, leftValue, rightValue); }
		public static float VerticalSlider (float value, float topValue, float bottomValue, params GUILayoutOption[] options) { Place(null, options); return GuiRecorder.Slider("VerticalSlider", value, topValue, bottomValue); }
		public static float VerticalSlider (float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) { Place(slider, options); return GuiRecorder.Slider("VerticalSlider", value, topValue, bottomValue); }

		public static int Toolbar (int selected, string[] texts, params GUILayoutOption[] options) { Place(null, options); return GuiRecorder.Choice("Toolbar", selected, GUI.Texts(texts)); }
		public static int Toolbar (int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) { Place(style, options); return GuiRecorder.Choice("Toolbar", selected, GUI.Texts(texts)); }
		public static int Toolbar (int selected, GUIContent[] contents, params GUILayoutOption[] options) { Place(null, options); return GuiRecorder.Choice("Toolbar", selected, GUI.Texts(contents)); }
		public static int Toolbar (int selected, GUIContent[] contents, GUIStyle style, params GUILayoutOption[] options) { Place(style, options); return GuiRecorder.Choice("Toolbar", selected, GUI.Texts(contents)); }
		/// <summary>
		/// xCount is ignored here, so no grid shape is recorded, while Unity uses it as the number
		/// of columns.
		/// </summary>
		public static int SelectionGrid (int selected, string[] texts, int xCount, params GUILayoutOption[] options) { Place(null, options); return GuiRecorder.Choice("SelectionGrid", selected, GUI.Texts(texts)); }
		public static int SelectionGrid (int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { Place(style, options); return GuiRecorder.Choice("SelectionGrid", selected, GUI.Texts(texts)); }
		public static int SelectionGrid (int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options) { Place(null, options); return GuiRecorder.Choice("SelectionGrid", selected, GUI.Texts(contents)); }
		public static int SelectionGrid (int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options) { Place(style, options); return GuiRecorder.Choice("SelectionGrid", selected, GUI.Texts(contents)); }

		/// <summary>
		/// The style and layout options are ignored in every Window overload here, and the window
		/// is handed straight to GUI.DoWindow, whereas Unity draws the window with the given style
		/// and lays out its contents.
		/// </summary>
		public static Rect Window (int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GuiRecorder.Text(text)); }
		public static Rect Window (int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GuiRecorder.Text(text)); }
		public static Rect Window (int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GuiRecorder.Text(content)); }
		public static Rect Window (int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoWindow(id, screenRect, func, GuiRecorder.Text(content)); }

		/// <summary>
		/// Space, FlexibleSpace and the Begin/End group and area calls do nothing here, so nesting
		/// records no structure and adds no offsets, whereas Unity uses them to arrange the
		/// controls between them.
		/// </summary>
		public static void Space (float pixels) { }
		public static void FlexibleSpace () { }
		public static void BeginHorizontal (params GUILayoutOption[] options) { }
		public static void BeginHorizontal (GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal () { }
		public static void BeginVertical (params GUILayoutOption[] options) { }
		public static void BeginVertical (GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical () { }
		public static void BeginArea (Rect screenRect) { }
		public static void BeginArea (Rect screenRect, GUIStyle style) { }
		public static void EndArea () { }

		/// <summary>
		/// Every BeginScrollView overload returns the scroll position as given, while Unity returns
		/// the position updated by the user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView (Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView (Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView (Vector2 scrollPosition, GUIStyle style) { return scrollPosition; }
		public static Vector2 BeginScrollView (Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView (Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView (Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView () { }

		public static GUILayoutOption Width (float width) { return new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width); }
		public static GUILayoutOption Height (float height) { return new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height); }
		public static GUILayoutOption MinWidth (float minWidth) { return new GUILayoutOption(GUILayoutOption.Type.minWidth, minWidth); }
		public static GUILayoutOption MaxWidth (float maxWidth) { return new GUILayoutOption(GUILayoutOption.Type.maxWidth, maxWidth); }
		public static GUILayoutOption MinHeight (float minHeight) { return new GUILayoutOption(GUILayoutOption.Type.minHeight, minHeight); }
		public static GUILayoutOption MaxHeight (float maxHeight) { return new GUILayoutOption(GUILayoutOption.Type.maxHeight, maxHeight); }
		public static GUILayoutOption ExpandWidth (bool expand) { return new GUILayoutOption(GUILayoutOption.Type.stretchWidth, expand ? 1f : 0f); }
		public static GUILayoutOption ExpandHeight (bool expand) { return new GUILayoutOption(GUILayoutOption.Type.stretchHeight, expand ? 1f : 0f); }
	}

	public sealed class GUILayoutOption {
		internal enum Type { fixedWidth, fixedHeight, minWidth, maxWidth, minHeight, maxHeight, stretchWidth, stretchHeight }
		internal Type type;
		internal float value;

		internal GUILayoutOption (Type type, float value) { this.type = type; this.value = value; }
	}

	public static class GUILayoutUtility {
		// the plain rect of the last layout control: (0, 0, its width, its height)
		public static Rect GetLastRect () { return GuiRecorder.lastRect; }

		/// <summary>
		/// Each GetRect overload ignores its style and options and returns a rect at (0, 0) of
		/// exactly the asked size, whereas Unity reserves that space in the current layout group.
		/// </summary>
		public static Rect GetRect (float width, float height) { return GuiRecorder.lastRect = new Rect(0f, 0f, width, height); }
		public static Rect GetRect (float width, float height, GUIStyle style) { return GuiRecorder.lastRect = new Rect(0f, 0f, width, height); }
		public static Rect GetRect (float width, float height, params GUILayoutOption[] options) { return GuiRecorder.lastRect = new Rect(0f, 0f, width, height); }
		public static Rect GetRect (float width, float height, GUIStyle style, params GUILayoutOption[] options) { return GuiRecorder.lastRect = new Rect(0f, 0f, width, height); }
		public static Rect GetRect (GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
			Vector2 s = style.CalcSize(content);
			return GuiRecorder.lastRect = new Rect(0f, 0f, s.x, s.y);
		}
	}
}
