// Stand-in for Unity's GUI styles (UnityEngine): GUIStyle, GUIStyleState, RectOffset, GUISkin; they keep their values, sizes are plain numbers.
namespace UnityEngine {
	public class GUIStyle {
		static GUIStyle s_None;
		public static GUIStyle none { get { if (s_None == null) s_None = new GUIStyle(); return s_None; } }

		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public GUIStyleState onHover = new GUIStyleState();
		public GUIStyleState onActive = new GUIStyleState();
		public GUIStyleState onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset();
		public RectOffset margin = new RectOffset();
		public RectOffset padding = new RectOffset();
		public RectOffset overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public bool richText;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth;
		public float fixedHeight;
		public bool stretchWidth = true;
		public bool stretchHeight;

		public GUIStyle () { }

		// a style named in the current skin: new GUIStyle("TextArea") copies GUI.skin.textArea
		public static implicit operator GUIStyle (string str) { return GUI.skin.GetStyle(str); }

		public GUIStyle (GUIStyle other) {
			name = other.name;
			normal = new GUIStyleState(other.normal); hover = new GUIStyleState(other.hover);
			active = new GUIStyleState(other.active); focused = new GUIStyleState(other.focused);
			onNormal = new GUIStyleState(other.onNormal); onHover = new GUIStyleState(other.onHover);
			onActive = new GUIStyleState(other.onActive); onFocused = new GUIStyleState(other.onFocused);
			border = new RectOffset(other.border); margin = new RectOffset(other.margin);
			padding = new RectOffset(other.padding); overflow = new RectOffset(other.overflow);
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			wordWrap = other.wordWrap; richText = other.richText; clipping = other.clipping; imagePosition = other.imagePosition;
			contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
		}

		int Size { get { return fontSize > 0 ? fontSize : 14; } }

		// a line is the font size plus a quarter
		public float lineHeight { get { return Mathf.Round(Size * 1.25f); } }

		// 8 px per character at size 14, one line high, plus padding; fixed sizes win
		public Vector2 CalcSize (GUIContent content) {
			string text = content == null ? "" : GuiRecorder.Text(content.text);
			int longest = 0, lines = 1, run = 0;
			foreach (char c in text) {
				if (c == '\n') { lines++; run = 0; } else { run++; if (run > longest) longest = run; }
			}
			float w = fixedWidth > 0f ? fixedWidth : longest * 8f * Size / 14f + padding.horizontal;
			float h = fixedHeight > 0f ? fixedHeight : lines * lineHeight + padding.vertical;
			return new Vector2(w, h);
		}

		public float CalcHeight (GUIContent content, float width) {
			if (fixedHeight > 0f) return fixedHeight;
			string text = content == null ? "" : GuiRecorder.Text(content.text);
			// Wrapping counts characters, not words or glyph widths, unlike Unity: at size 14 with
			// no padding and width 100, perLine is 12.5, so a 30-character wrapped line takes
			// ceil(2.4) = 3 lines, 3 × 18 = 54.
			float perLine = Mathf.Max(1f, (width - padding.horizontal) / (8f * Size / 14f));
			int lines = 0;
			foreach (string part in text.Split('\n'))
				lines += wordWrap ? Mathf.Max(1, Mathf.CeilToInt(part.Length / perLine)) : 1;
			return lines * lineHeight + padding.vertical;
		}

		public override string ToString () { return "GUIStyle '" + name + "'"; }
	}

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.black;

		public GUIStyleState () { }
		internal GUIStyleState (GUIStyleState other) { background = other.background; textColor = other.textColor; }
	}

	public class RectOffset {
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset () { }
		public RectOffset (int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		internal RectOffset (RectOffset other) { left = other.left; right = other.right; top = other.top; bottom = other.bottom; }

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		public override string ToString () { return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")"; }
	}

	// the default skin has Unity's default style names
	public class GUISkin : ScriptableObject {
		public Font font;
		public GUIStyle box = Named("box");
		public GUIStyle button = Named("button");
		public GUIStyle toggle = Named("toggle");
		public GUIStyle label = Named("label");
		public GUIStyle textField = Named("textfield");
		public GUIStyle textArea = Named("textarea");
		public GUIStyle window = Named("window");
		public GUIStyle horizontalSlider = Named("horizontalslider");
		public GUIStyle horizontalSliderThumb = Named("horizontalsliderthumb");
		public GUIStyle verticalSlider = Named("verticalslider");
		public GUIStyle verticalSliderThumb = Named("verticalsliderthumb");
		public GUIStyle horizontalScrollbar = Named("horizontalscrollbar");
		public GUIStyle verticalScrollbar = Named("verticalscrollbar");
		public GUIStyle scrollView = Named("scrollview");
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUISkin () { }

		static GUIStyle Named (string n) {
			GUIStyle s = new GUIStyle();
			s.name = n;
			// Default styles get only a text colour and no background textures, unlike Unity's
			// built-in skin.
			s.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
			s.wordWrap = n == "label" || n == "textarea";
			return s;
		}

		public GUIStyle GetStyle (string styleName) {
			foreach (GUIStyle s in new GUIStyle[] { box, button, toggle, label, textField, textArea, window, horizontalSlider, horizontalSliderThumb, verticalSlider, verticalSliderThumb, horizontalScrollbar, verticalScrollbar, scrollView })
				if (string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
			foreach (GUIStyle s in customStyles)
				if (s != null && string.Equals(s.name, styleName, System.StringComparison.OrdinalIgnoreCase)) return s;
			Debug.LogError("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return GUIStyle.none;
		}
	}
}
