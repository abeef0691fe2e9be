/*
 * Builds and holds the scaled GUI look of the game and draws the shared immediate-mode controls
 * the screens use. Initialize runs once, from Awake or from GetSceneUIHelper. It reads language,
 * UI scale and overscan from PlayerPrefs, fills in missing textures, computes the margins, and
 * then builds every GUIStyle from those textures and the current scale; Update rebuilds margins
 * and styles whenever the screen size changes. Screens call the label, button and message helpers
 * from their own OnGUI, and each helper passes its text through LanguageFilter, whose translation
 * table is loaded once and shared by all instances. The console popup and the joystick navigation
 * share consolePopupList and consolePopupListIndex across GUI passes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// UIHelper sits on the "UIController" object: the GUI styles, colours and textures of the game,
// the screen margins and scale, and the button, label and message helpers the screens draw with.
public class UIHelper : MonoBehaviour {

	/// <summary>
	/// None is what Message returns on every GUI pass in which neither of its buttons was pressed,
	/// so callers must keep drawing the box until they get OK or Cancel.
	/// </summary>
	public enum MessageResults { None, OK, Cancel };

	// draws the button of one console in the console switch popup
	public delegate void ConsoleButton(string controlName, ShipConsole.ConsoleType consoleType, string playerName);

	// the palette the game writes by hand
	private const string hexWhite = "#ffffff";
	private const string hexBlue = "#00c6ff";
	private const string hexDarkBlue = "#0055aa";
	private const string hexGreen = "#00aa00";
	private const string hexRed = "#aa0000";
	private const string hexYellow = "#aaaa00";
	private const string hexPurple = "#aa00aa";
	private const string hexOrange = "#ffaa00";
	private const string hexGrey = "#bbbbbb";

	// the layout is drawn for 1920 x 1080
	private const float baseWidth = 1920f;
	private const float baseHeight = 1080f;

	// TV overscan settings: off, 2%, 5%, 7%, 10%
	private static float[] overscan = new float[] { 0f, 0.02f, 0.05f, 0.07f, 0.10f };

	/// <summary>
	/// Filled by parsing the palette strings when the component is constructed; being public
	/// fields, they can be overridden per prefab, and the button helpers tint with these values
	/// rather than the hex constants.
	/// </summary>
	public Color colorBlue = HexToColor(hexBlue);
	public Color colorGreen = HexToColor(hexGreen);
	public Color colorRed = HexToColor(hexRed);
	public Color colorYellow = HexToColor(hexYellow);
	public Color colorPurple = HexToColor(hexPurple);
	public Color colorViewScreen = HexToColor(hexPurple);
	public Color colorCaptain = HexToColor(hexWhite);
	public Color colorHelm = HexToColor(hexYellow);
	public Color colorTactical = HexToColor(hexRed);
	public Color colorEngineering = HexToColor(hexGreen);
	public Color colorScience = HexToColor(hexBlue);

	/// <summary>
	/// Hex forms used inside rich-text tags; colorBlueHex is also what the instance GetConsoleColor
	/// returns for ConsoleType.None, and colorRedHex colours the "Locked" marker in ShowPlayer.
	/// </summary>
	public string colorBlueHex = hexBlue;
	public string colorGreenHex = hexGreen;
	public string colorRedHex = hexRed;
	public string colorYellowHex = hexYellow;

	// text
	public GUIStyle superSmallText;
	public GUIStyle superSmallTextButton;
	public GUIStyle superSmallTextCenteredButton;
	public GUIStyle smallText;
	public GUIStyle smallTextCentered;
	public GUIStyle smallTextCenteredTop;
	public GUIStyle smallTextWrap;
	public GUIStyle smallTextList;
	public GUIStyle smallTextButton;
	public GUIStyle smallTextField;
	public GUIStyle medText;
	public GUIStyle normalText;
	public GUIStyle normalTextCentered;
	public GUIStyle normalTextRegular;
	public GUIStyle normalTextRegularCentered;
	public GUIStyle normalTextRegularWrap;
	public GUIStyle normalTextRegularOffset;
	public GUIStyle textButton;
	public GUIStyle largeTextField;
	public GUIStyle chatStyle;
	public GUIStyle chatText;

	// headings
	public GUIStyle smallHeading;
	public GUIStyle smallHeadingCentered;
	public GUIStyle normalHeading;
	public GUIStyle mediumHeading;
	public GUIStyle nearlyAlmostLargeHeading;
	public GUIStyle almostLargeHeading;
	public GUIStyle largeHeading;
	public GUIStyle mainTitle;

	// buttons
	public GUIStyle superSmallButtonOn;
	public GUIStyle superSmallButtonOff;
	public GUIStyle superSmallButtonOnWide;
	public GUIStyle superSmallButtonOffWide;
	public GUIStyle smallButtonOn;
	public GUIStyle smallButtonOff;
	public GUIStyle mediumButton;
	public GUIStyle wideButton;
	public GUIStyle wideButtonOff;

	// textures: set on the prefab, else a plain colour
	public Texture2D whiteTex;
	public Texture2D blackTex;
	public Texture2D blueTex;
	public Texture2D transTex;
	public Texture2D grey9;
	public Texture2D lightGrey;
	public Texture2D mediumGrey;
	public Texture2D darkGrey;
	public Texture2D roundRectGrid;
	public Texture2D roundedRectOn;
	public Texture2D roundedRectBlackOn;
	public Texture2D circleOn;
	public Texture2D circleOff;
	public Texture2D circleOnMap;
	public Texture2D arrow;
	public Texture2D sideObjectList;
	public Texture2D ouyaOptionsMenu;
	public Texture2D ouyaInfo;
	public Texture2D[] ouyaIcons;
	public Font fontBold;

	// margins for TV overscan
	public int masterMarginTop;
	public int masterMarginLeft;
	public int masterMarginRight;
	public int masterMarginBottom;
	public float masterTopOffset;
	/// <summary>
	/// Index into overscan, read from the "adjustForTV" pref; SetMasterMargins clamps it, so a
	/// stored value outside 0..4 picks the nearest end of the table instead of throwing.
	/// </summary>
	public int TVAdjust;

	/// <summary>
	/// Compared against the header row of the translation table; any language not in that row, and
	/// "en" itself, leaves text untranslated.
	/// </summary>
	public string language = "en";
	public bool useBuilder = true;
	public bool useBuilderLabels = true;

	/// <summary>
	/// Set by callers to open the console popup and cleared by its Close button; while either popup
	/// flag is set, Overlay reports true.
	/// </summary>
	public bool displayConsolePopup;
	public bool displayConfigAbilitiesPopup;
	/// <summary>
	/// Replaced with one control name per console each time DisplayConsoleSwitchesPopup draws; the
	/// index below survives between passes and is clamped if the list shrinks.
	/// </summary>
	public string[] consolePopupList = new string[] { "btnPopupCaptain" };
	public int consolePopupListIndex;

	/// <summary>
	/// -1 means automatic: GetScale then derives separate x and y factors from the screen. Any
	/// positive value is used for both axes.
	/// </summary>
	private float scaleFactor = -1f;
	private ctgOptions options;
	private ctgJoystick joystick;
	private GUIStyle toggleStyle;
	private GUIStyle tempMessageStyle;
	private string tempMessage = string.Empty;
	/// <summary>
	/// Counted down by Update and floored at 0; OnGUI draws the message only while it is above 0.
	/// </summary>
	private float tempMessageTimeLeft;
	/// <summary>
	/// Last screen size the styles were built for, recorded in SetStyles so Update can detect a
	/// resize.
	/// </summary>
	private int lastWidth;
	private int lastHeight;
	private bool initialized;

	/// <summary>
	/// Finds the controller by its scene name, then by its instantiated-prefab name, and only as a
	/// last resort loads and instantiates the prefab. A GetComponent result of null is returned as
	/// is.
	/// </summary>
	public static UIHelper GetSceneUIHelper () {
		GameObject go = GameObject.Find("UIController");
		if (go == null)
			go = GameObject.Find("UIController(Clone)");
		if (go == null)
			go = (GameObject)Instantiate(Resources.Load(ctgGlobalVariables.resourceUIController));
		UIHelper uh = go.GetComponent<UIHelper>();
		// Covers a component whose Awake has not run yet, so a caller never receives a helper
		// without styles.
		if (uh != null && uh.initialized == false)
			uh.Initialize();
		return uh;
	}

	private void Awake () {
		if (initialized == false)
			Initialize();
	}

	/// <summary>
	/// The flag is set first so a second entry through Awake or GetSceneUIHelper does nothing.
	/// Textures must exist before SetStyles, because the button, field and toggle styles take their
	/// backgrounds from them.
	/// </summary>
	private void Initialize () {
		initialized = true;
		language = PlayerPrefs.GetString("language", "en");
		scaleFactor = PlayerPrefs.GetFloat("scaleFactor", -1f);
		TVAdjust = PlayerPrefs.GetInt("adjustForTV", 0);
		SetTextures();
		SetMasterMargins();
		SetStyles();
	}

	private void Update () {
		tempMessageTimeLeft = Mathf.Max(0f, tempMessageTimeLeft - Time.deltaTime);

		// A resolution change invalidates both the pixel margins and every font and button size,
		// so both are rebuilt; a scale change alone goes through UpdateScale instead.
		if (Screen.width != lastWidth || Screen.height != lastHeight) {
			SetMasterMargins();
			SetStyles();
		}
	}

	private void OnGUI () {
		if (tempMessageTimeLeft <= 0f)
			return;
		float xScale, yScale;
		GetScale(out xScale, out yScale);
		// The full-width band sits 240 reference pixels below the top margin and is 100 high; for
		// example, at 1280x720 with no overscan it starts at y 160 and is about 66.7 high.
		Rect r = new Rect(0, masterMarginTop + 240 * yScale, Screen.width, 100 * yScale);
		GUI.Label(r, tempMessage, tempMessageStyle);
	}

	#region scale and margins
	// the user's UI scale, or the screen against 1920 x 1080 when it is on auto (-1)
	public void GetScale (out float xScale, out float yScale) {
		// With a fixed user scale both axes share it, so the layout keeps the 1920x1080
		// proportions on any screen.
		if (scaleFactor > 0f) {
			xScale = scaleFactor;
			yScale = scaleFactor;
			return;
		}
		// Automatic: 1280x720 gives 0.667 on both axes, while 1280x1024 gives x 0.667 and y 0.948,
		// so a non-16:9 screen stretches differently per axis.
		xScale = Screen.width / baseWidth;
		yScale = Screen.height / baseHeight;
	}

	public float GetScale () {
		float xScale, yScale;
		GetScale(out xScale, out yScale);
		// Uses the smaller axis so that anything sized with it fits both ways; at 1280x1024 this
		// returns 0.667.
		return Mathf.Min(xScale, yScale);
	}

	/// <summary>
	/// Persists the choice and rebuilds the styles at once; margins are left alone because they
	/// depend only on screen size and overscan.
	/// </summary>
	public void UpdateScale (float scale) {
		scaleFactor = scale;
		PlayerPrefs.SetFloat("scaleFactor", scale);
		SetStyles();
	}

	public void SetMasterMargins () {
		// TVAdjust 2 picks 5%, so on 1920x1080 the left and right margins are 96 pixels and the
		// top and bottom margins are 54; the casts truncate toward zero.
		float adjust = overscan[Mathf.Clamp(TVAdjust, 0, overscan.Length - 1)];
		masterMarginLeft = (int)(Screen.width * adjust);
		masterMarginRight = masterMarginLeft;
		masterMarginTop = (int)(Screen.height * adjust);
		masterMarginBottom = masterMarginTop;
	}

	// 4:3 and 5:4 screens
	public static bool TightFit () {
		// 4:3 (1.333) and 5:4 (1.25) fall under 1.5, while 16:10 (1.6) and 16:9 (1.778) do not.
		return (float)Screen.width / Screen.height < 1.5f;
	}

	// 3:2 and 16:10 screens
	public static bool SlightlyTight () {
		// Also true for every screen that TightFit accepts, so callers that test both should test
		// TightFit first.
		return (float)Screen.width / Screen.height < 1.7f;
	}

	// the height of the bottom panels (chat, room lists)
	public float BottomHeight () {
		float xScale, yScale;
		GetScale(out xScale, out yScale);
		// Follows only the vertical scale: 400 at 1080 lines high, about 266.7 at 720.
		return 400f * yScale;
	}
	#endregion

	#region styles and textures
	/// <summary>
	/// Any texture assigned on the prefab is kept; only empty slots get a plain 2x2 colour, so the
	/// rounded and circle textures fall back to flat squares.
	/// </summary>
	private void SetTextures () {
		whiteTex = Solid(whiteTex, Color.white);
		blackTex = Solid(blackTex, Color.black);
		blueTex = Solid(blueTex, colorBlue);
		transTex = Solid(transTex, new Color(0f, 0f, 0f, 0f));
		grey9 = Solid(grey9, new Color(0.6f, 0.6f, 0.6f, 1f));
		lightGrey = Solid(lightGrey, new Color(0.75f, 0.75f, 0.75f, 1f));
		mediumGrey = Solid(mediumGrey, new Color(0.4f, 0.4f, 0.4f, 1f));
		darkGrey = Solid(darkGrey, new Color(0.2f, 0.2f, 0.2f, 1f));
		roundRectGrid = Solid(roundRectGrid, new Color(0.1f, 0.1f, 0.1f, 0.8f));
		roundedRectOn = Solid(roundedRectOn, Color.white);
		roundedRectBlackOn = Solid(roundedRectBlackOn, new Color(0f, 0f, 0f, 0.8f));
		circleOn = Solid(circleOn, Color.white);
		circleOff = Solid(circleOff, new Color(0.4f, 0.4f, 0.4f, 1f));
		circleOnMap = Solid(circleOnMap, Color.white);
		arrow = Solid(arrow, Color.white);
		sideObjectList = Solid(sideObjectList, new Color(0f, 0f, 0f, 0.6f));
		ouyaOptionsMenu = Solid(ouyaOptionsMenu, Color.black);
		ouyaInfo = Solid(ouyaInfo, Color.black);
		// Sixteen white placeholders are made only when the prefab provides no icon array at all;
		// a partly filled array is left untouched.
		if (ouyaIcons == null || ouyaIcons.Length == 0) {
			ouyaIcons = new Texture2D[16];
			for (int i = 0; i < ouyaIcons.Length; i++)
				ouyaIcons[i] = Solid(null, Color.white);
		}
	}

	private static Texture2D Solid (Texture2D current, Color c) {
		if (current != null)
			return current;
		// A 2x2 texture filled with one colour stretches to any rect as a flat fill; Apply uploads
		// the pixels so the texture can be drawn.
		Texture2D t = new Texture2D(2, 2);
		for (int x = 0; x < 2; x++) {
			for (int y = 0; y < 2; y++)
				t.SetPixel(x, y, c);
		}
		t.Apply();
		return t;
	}

	// sizes are for 1920 x 1080 and follow the scale
	private void SetStyles () {
		float xScale, yScale;
		GetScale(out xScale, out yScale);
		// Recorded here rather than in Update, so a rebuild from UpdateScale also counts as
		// matching the current screen.
		lastWidth = Screen.width;
		lastHeight = Screen.height;

		superSmallText = TextStyle(18, TextAnchor.UpperLeft, false, false, yScale);
		superSmallTextButton = TextButtonStyle(18, TextAnchor.MiddleLeft, yScale);
		superSmallTextCenteredButton = TextButtonStyle(18, TextAnchor.MiddleCenter, yScale);
		smallText = TextStyle(22, TextAnchor.UpperLeft, false, false, yScale);
		smallTextCentered = TextStyle(22, TextAnchor.MiddleCenter, false, false, yScale);
		smallTextCenteredTop = TextStyle(22, TextAnchor.UpperCenter, false, true, yScale);
		smallTextWrap = TextStyle(22, TextAnchor.UpperLeft, false, true, yScale);
		smallTextList = TextStyle(22, TextAnchor.MiddleLeft, false, false, yScale);
		smallTextButton = TextButtonStyle(22, TextAnchor.MiddleLeft, yScale);
		smallTextField = FieldStyle(22, yScale);
		medText = TextStyle(26, TextAnchor.UpperLeft, false, false, yScale);
		normalText = TextStyle(28, TextAnchor.UpperLeft, true, false, yScale);
		normalTextCentered = TextStyle(28, TextAnchor.MiddleCenter, true, false, yScale);
		normalTextRegular = TextStyle(28, TextAnchor.UpperLeft, false, false, yScale);
		normalTextRegularCentered = TextStyle(28, TextAnchor.MiddleCenter, false, false, yScale);
		normalTextRegularWrap = TextStyle(28, TextAnchor.UpperLeft, false, true, yScale);
		normalTextRegularOffset = TextStyle(28, TextAnchor.UpperLeft, false, false, yScale);
		// The 20-pixel indent is horizontal, so it is scaled by xScale, unlike the font size.
		normalTextRegularOffset.contentOffset = new Vector2(20f * xScale, 0f);
		textButton = TextButtonStyle(28, TextAnchor.MiddleLeft, yScale);
		largeTextField = FieldStyle(32, yScale);
		chatStyle = TextStyle(22, TextAnchor.UpperLeft, false, true, yScale);
		chatText = TextStyle(22, TextAnchor.MiddleLeft, false, false, yScale);

		smallHeading = TextStyle(30, TextAnchor.UpperLeft, true, false, yScale);
		smallHeadingCentered = TextStyle(30, TextAnchor.MiddleCenter, true, false, yScale);
		normalHeading = TextStyle(34, TextAnchor.UpperLeft, true, false, yScale);
		mediumHeading = TextStyle(40, TextAnchor.UpperLeft, true, false, yScale);
		nearlyAlmostLargeHeading = TextStyle(46, TextAnchor.UpperLeft, true, false, yScale);
		almostLargeHeading = TextStyle(52, TextAnchor.UpperLeft, true, false, yScale);
		largeHeading = TextStyle(60, TextAnchor.UpperLeft, true, false, yScale);
		mainTitle = TextStyle(80, TextAnchor.UpperLeft, true, false, yScale);

		superSmallButtonOn = ButtonStyle(18, 120, 44, roundedRectOn, Color.black, xScale, yScale);
		superSmallButtonOff = ButtonStyle(18, 120, 44, roundedRectBlackOn, Color.white, xScale, yScale);
		superSmallButtonOnWide = ButtonStyle(18, 220, 44, roundedRectOn, Color.black, xScale, yScale);
		superSmallButtonOffWide = ButtonStyle(18, 220, 44, roundedRectBlackOn, Color.white, xScale, yScale);
		smallButtonOn = ButtonStyle(24, 240, 64, roundedRectOn, Color.black, xScale, yScale);
		smallButtonOff = ButtonStyle(24, 240, 64, roundedRectBlackOn, Color.white, xScale, yScale);
		mediumButton = ButtonStyle(28, 280, 72, roundedRectBlackOn, Color.white, xScale, yScale);
		wideButton = ButtonStyle(32, 560, 84, roundedRectBlackOn, Color.white, xScale, yScale);
		wideButtonOff = ButtonStyle(32, 560, 84, roundedRectBlackOn, Color.white, xScale, yScale);
		// The hover background is made the same as the normal one, so this variant shows no
		// highlight when the mouse passes over it.
		wideButtonOff.hover.background = roundedRectBlackOn;

		// Passing yScale for both axes keeps the 44x44 check box square on screens whose aspect
		// ratio differs from 16:9; the on-states switch the background to the filled circle when
		// the value is true.
		toggleStyle = ButtonStyle(18, 44, 44, circleOff, Color.white, yScale, yScale);
		toggleStyle.onNormal.background = circleOn;
		toggleStyle.onHover.background = circleOn;
		tempMessageStyle = TextStyle(60, TextAnchor.MiddleCenter, true, false, yScale);
	}

	private GUIStyle TextStyle (int size, TextAnchor anchor, bool bold, bool wrap, float yScale) {
		GUIStyle s = new GUIStyle();
		// Truncates after scaling and never goes below 1; for example, 28 at yScale 0.667 becomes
		// 18.
		s.fontSize = Mathf.Max(1, (int)(size * yScale));
		s.alignment = anchor;
		s.fontStyle = bold ? FontStyle.Bold : FontStyle.Normal;
		// Only bold styles get fontBold; the others keep the default GUI font.
		if (bold)
			s.font = fontBold;
		s.wordWrap = wrap;
		// Rich text is on for every style, so the "<color=...>" tags built by the popup and the
		// colour helpers render as colours, not as literal text.
		s.richText = true;
		s.normal.textColor = Color.white;
		return s;
	}

	// text that reacts like a button: no background, blue when the mouse is over it
	private GUIStyle TextButtonStyle (int size, TextAnchor anchor, float yScale) {
		GUIStyle s = TextStyle(size, anchor, false, false, yScale);
		s.hover.textColor = colorBlue;
		s.active.textColor = colorBlue;
		return s;
	}

	private GUIStyle FieldStyle (int size, float yScale) {
		GUIStyle s = TextStyle(size, TextAnchor.MiddleLeft, false, false, yScale);
		s.normal.background = darkGrey;
		s.focused.background = mediumGrey;
		s.focused.textColor = Color.white;
		// Padding is in raw pixels and does not follow the scale.
		s.padding = new RectOffset(8, 8, 4, 4);
		return s;
	}

	/// <summary>
	/// Width and height are reference pixels scaled per axis; smallButtonOn at 1280x720 becomes 160
	/// by about 42.7. Whatever the normal look, hover and press always show roundedRectOn with
	/// black text.
	/// </summary>
	private GUIStyle ButtonStyle (int size, float width, float height, Texture2D background, Color textColor, float xScale, float yScale) {
		GUIStyle s = TextStyle(size, TextAnchor.MiddleCenter, true, false, yScale);
		s.fixedWidth = width * xScale;
		s.fixedHeight = height * yScale;
		s.normal.background = background;
		s.normal.textColor = textColor;
		s.hover.background = roundedRectOn;
		s.hover.textColor = Color.black;
		s.active.background = roundedRectOn;
		s.active.textColor = Color.black;
		s.margin = new RectOffset(4, 4, 4, 4);
		return s;
	}
	#endregion

	#region colours
	/// <summary>
	/// Accepts 6 or 8 hex digits, with or without a leading '#' and surrounding spaces, and reads
	/// them as RGB or RGBA. A null string, fewer than 6 digits, or a value that does not parse
	/// gives white; characters beyond the eighth are ignored.
	/// </summary>
	public static Color HexToColor (string hex) {
		if (hex == null)
			return Color.white;
		hex = hex.Trim().TrimStart('#');
		if (hex.Length < 6)
			return Color.white;
		uint v;
		bool hasAlpha = hex.Length >= 8;
		if (uint.TryParse(hex.Substring(0, hasAlpha ? 8 : 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v) == false)
			return Color.white;
		if (hasAlpha == false)
			v = (v << 8) | 0xff;
		return new Color(((v >> 24) & 0xff) / 255f, ((v >> 16) & 0xff) / 255f, ((v >> 8) & 0xff) / 255f, (v & 0xff) / 255f);
	}

	public static string ColorToHex (Color c) {
		// Each channel is clamped to 0..1 and rounded to two lowercase digits; Color(1, 0.2, 0)
		// gives "#ff3300". Alpha is dropped here.
		return "#" + HexByte(c.r) + HexByte(c.g) + HexByte(c.b);
	}

	public static string ColorToHex (Color c, float alpha) {
		// Appends alpha after blue, the RGBA order HexToColor reads back; Color(1, 0.2, 0) with
		// alpha 1 gives "#ff3300ff".
		return ColorToHex(c) + HexByte(alpha);
	}

	private static string HexByte (float v) {
		return ((int)Mathf.Round(Mathf.Clamp01(v) * 255f)).ToString("x2");
	}

	// the colour of an object's label by its tag
	public static Color TagColor (string tag) {
		// Matching is exact and case-sensitive; any tag not listed, including an empty one, is
		// drawn white. Each call parses the hex constant again.
		switch (tag) {
		case "LocalPlayer":
			return HexToColor(hexGreen);
		case "AllyPlayer":
		case "AIAlly":
		case "NOPVPPlayer":
		case "allTheGoodGuys":
			return HexToColor(hexBlue);
		case "EnemyPlayer":
		case "PVPPlayer":
		case "AIEnemy":
		case "AITurret":
		case "SpawnBadGuy":
			return HexToColor(hexRed);
		case "SpaceStation":
		case "Base":
		case "Outpost":
			return HexToColor(hexYellow);
		case "Collectible":
		case "Artifact":
			return HexToColor(hexPurple);
		case "Asteroid":
		case "SpaceDebris":
			return HexToColor(hexGrey);
		}
		return Color.white;
	}

	// the colour of a name that starts with a race colour ("Red-Duet", "TeleportRing-Blue" stripped to "Blue")
	public static string GetWordColor (string word) {
		// Only the start of the lowered word is tested, in this order, so "Red-Duet" gives red and
		// "Blueprint" gives dark blue. Blue maps to the dark blue here, not to the console blue,
		// and anything unmatched gives white.
		string w = word.ToLower();
		if (w.StartsWith("yellow"))
			return hexYellow;
		if (w.StartsWith("red"))
			return hexRed;
		if (w.StartsWith("green"))
			return hexGreen;
		if (w.StartsWith("blue"))
			return hexDarkBlue;
		if (w.StartsWith("alien"))
			return hexPurple;
		if (w.StartsWith("ship"))
			return hexGrey;
		if (w.StartsWith("neutral") || w.StartsWith("none"))
			return hexOrange;
		return hexWhite;
	}

	public static string GetConsoleColor (string console) {
		// Case-insensitive; the view screens and extra seats share purple, and any other name
		// falls back to blue.
		switch (console.ToLower()) {
		case "captain":
			return hexWhite;
		case "helm":
			return hexYellow;
		case "tactical":
			return hexRed;
		case "engineering":
			return hexGreen;
		case "science":
			return hexBlue;
		case "viewscreen":
		case "backviewscreen":
		case "extraseat1":
		case "extraseat2":
		case "extraseat3":
			return hexPurple;
		}
		return hexBlue;
	}

	public string GetConsoleColor (ShipConsole.ConsoleType c) {
		// None has no entry in the name switch, so it gets the instance's colorBlueHex; every
		// other type goes through its enum name, for example Helm becomes "helm" and then yellow.
		if (c == ShipConsole.ConsoleType.None)
			return colorBlueHex;
		return GetConsoleColor(c.ToString());
	}
	#endregion

	#region language
	/// <summary>
	/// Takes effect at the next LanguageFilter call, because the column is looked up on every call;
	/// the value is also saved for the next run.
	/// </summary>
	public void SetLanguage (string s) {
		language = s;
		PlayerPrefs.SetString("language", s);
	}

	// the translations (json/language): a header line of the languages, then a line per English text with its
	// translations in the same order; loaded once
	private static string[] languageColumns;
	/// <summary>
	/// Keyed by the first column, the English text; when two lines share a key, the later line
	/// wins, and a blank line becomes an entry under the empty key.
	/// </summary>
	private static Dictionary<string, string[]> languageTable;

	// the text in the chosen language; as it is when the table has none, or for en
	public string LanguageFilter (string text) {
		// The table is built on first use from the json/language resource; "\r" is removed so
		// files with Windows line endings split cleanly.
		if (languageTable == null) {
			languageTable = new Dictionary<string, string[]>();
			string[] lines = ((TextAsset)Resources.Load("json/language")).text.Replace("\r", string.Empty).Split('\n');
			languageColumns = lines[0].Split('|');
			for (int i = 1; i < lines.Length; i++) {
				string[] row = lines[i].Split('|');
				languageTable[row[0]] = row;
			}
		}
		int column = Array.IndexOf(languageColumns, language);
		string[] translations;
		// Column 0 is English and -1 is an unknown language, so both return the text unchanged, as
		// does a null text, a text with no row, or a row too short to reach the column. With
		// header "en|fr|de" and language "de", column 2 is returned.
		if (column > 0 && text != null && languageTable.TryGetValue(text, out translations) && column < translations.Length)
			return translations[column];
		return text;
	}
	#endregion

	#region labels and buttons
	public void GUILayoutLabel (string text, GUIStyle style, params GUILayoutOption[] options) {
		GUILayout.Label(LanguageFilter(text), style, options);
	}

	public bool GUILayoutButton (string text, GUIStyle style) {
		return GUILayout.Button(LanguageFilter(text), style);
	}

	// a layout button tinted with color; area is the rect of the GUILayout area it sits in,
	// so that with onMouseDown a press answers at once instead of on release
	public bool Button (string text, GUIStyle style, Color color, bool onMouseDown, Rect area) {
		// The tint is restored right after drawing so it does not leak into controls drawn later
		// in the same pass.
		Color save = GUI.backgroundColor;
		GUI.backgroundColor = color;
		bool pressed = GUILayout.Button(LanguageFilter(text), style);
		GUI.backgroundColor = save;
		// GetLastRect is relative to the enclosing layout area, so area's origin is added to reach
		// the screen coordinates that CheckOnMouseDown tests. Callers that pass an empty Rect are
		// assumed to be drawing outside any offset area. The test only runs when the normal
		// release press did not already fire.
		if (pressed == false && onMouseDown) {
			Rect r = GUILayoutUtility.GetLastRect();
			r.x += area.x;
			r.y += area.y;
			pressed = CheckOnMouseDown(r, true);
		}
		return pressed;
	}

	public bool GreenButton (string text, GUIStyle style, bool onMouseDown, Rect area) {
		return Button(text, style, colorGreen, onMouseDown, area);
	}

	public bool BlueButton (string text, GUIStyle style, bool onMouseDown, Rect area) {
		return Button(text, style, colorBlue, onMouseDown, area);
	}

	public bool RedButton (string text, GUIStyle style, bool onMouseDown, Rect area) {
		return Button(text, style, colorRed, onMouseDown, area);
	}

	public bool GreyButton (string text, GUIStyle style, bool onMouseDown, Rect area) {
		return Button(text, style, Color.grey, onMouseDown, area);
	}

	public bool GreenMediumButton (string text, Rect area) {
		return Button(text, mediumButton, colorGreen, false, area);
	}

	public bool RedMediumButton (string text, Rect area) {
		return Button(text, mediumButton, colorRed, false, area);
	}

	public bool BlueSmallButtonOn (string text) {
		// onMouseDown is false, so the empty Rect is never used for an offset.
		return Button(text, smallButtonOn, colorBlue, false, new Rect());
	}

	public bool BlueSmallButtonOff (string text) {
		return Button(text, smallButtonOff, colorBlue, false, new Rect());
	}

	public bool RedSmallButtonOff (string text, bool onMouseDown) {
		return Button(text, smallButtonOff, colorRed, onMouseDown, new Rect());
	}

	public bool GreenSmallButtonOff (string text, bool onMouseDown) {
		return Button(text, smallButtonOff, colorGreen, onMouseDown, new Rect());
	}

	public bool BlueSuperSmallButtonOn (string text, Rect area) {
		return Button(text, superSmallButtonOn, colorBlue, false, area);
	}

	public bool BlueSuperSmallButtonOff (string text, bool onMouseDown, Rect area) {
		return Button(text, superSmallButtonOff, colorBlue, onMouseDown, area);
	}

	/// <summary>
	/// wide picks the 220-wide style over the 120-wide one; both share the same looks.
	/// </summary>
	public bool RedSuperSmallButtonOff (string text, bool onMouseDown, bool wide, Rect area) {
		GUIStyle style = superSmallButtonOff;
		if (wide)
			style = superSmallButtonOffWide;
		return Button(text, style, colorRed, onMouseDown, area);
	}

	// true for as long as it is held (push to talk)
	public bool BlueButtonRepeat (string text, GUIStyle style, Rect area) {
		Color save = GUI.backgroundColor;
		GUI.backgroundColor = colorBlue;
		// RepeatButton reports true on every GUI pass while it is held, unlike Button, which fires
		// once on release.
		bool held = GUILayout.RepeatButton(LanguageFilter(text), style);
		GUI.backgroundColor = save;
		return held;
	}

	// a main menu button at its own rect; noHover > 0 draws it without the hover highlight
	public bool WideButton (Rect r, string text, Color color, int noHover, bool executed) {
		GUIStyle style = wideButton;
		if (noHover > 0)
			style = wideButtonOff;
		Color save = GUI.backgroundColor;
		GUI.backgroundColor = color;
		bool pressed = GUI.Button(r, LanguageFilter(text), style);
		GUI.backgroundColor = save;
		// A press is swallowed whenever executed is false, so the caller can draw the button
		// without letting it act.
		return pressed && executed;
	}

	// a check box; the caller draws its label beside it
	public bool Toggle (bool value, Rect area) {
		Color save = GUI.backgroundColor;
		GUI.backgroundColor = colorBlue;
		// The label is empty; toggleStyle shows the filled circle when the value is true.
		bool result = GUILayout.Toggle(value, string.Empty, toggleStyle);
		GUI.backgroundColor = save;
		return result;
	}

	// a mouse press inside r (screen coordinates) in this GUI pass
	public bool CheckOnMouseDown (Rect r, bool useEvent, bool anyButton = false) {
		Event e = Event.current;
		// Only the MouseDown event counts, so this is true in at most one pass per click, and only
		// the left button counts unless anyButton is set.
		if (e == null || e.type != EventType.MouseDown)
			return false;
		if (anyButton == false && e.button != 0)
			return false;
		// Input.mousePosition is measured from the bottom-left and GUI rects from the top-left, so
		// y is flipped: with a 1080-high screen, a mouse y of 1000 becomes 80.
		Vector2 mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		if (r.Contains(mouse) == false)
			return false;
		// Using the event marks it as consumed, so other controls in the same pass no longer see
		// this press.
		if (useEvent)
			e.Use();
		return true;
	}
	#endregion

	#region messages and overlays
	public void BlackOut (float alpha) {
		Color save = GUI.color;
		// GUI.color's alpha fades the black texture; 0.8 leaves the scene faintly visible behind a
		// message.
		GUI.color = new Color(1f, 1f, 1f, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackTex);
		GUI.color = save;
	}

	public MessageResults Message (string text, bool blackOut, string okText = "", string cancelText = "") {
		return Message(normalTextCentered, text, blackOut, okText, cancelText);
	}

	// a box in the middle of the screen with the text and its OK / Cancel buttons (an empty text hides a button)
	public MessageResults Message (GUIStyle style, string text, bool blackOut, string okText, string cancelText) {
		float xScale, yScale;
		GetScale(out xScale, out yScale);
		if (blackOut)
			BlackOut(0.8f);

		MessageResults result = MessageResults.None;
		// A box of 1200x400 reference pixels centred on the screen; at 1280x720 it becomes
		// 800x266.7 starting at 240, 226.7.
		Rect r = new Rect(Screen.width / 2 - 600 * xScale, Screen.height / 2 - 200 * yScale, 1200 * xScale, 400 * yScale);
		GUI.DrawTexture(r, roundedRectBlackOn);

		GUILayout.BeginArea(r);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayoutLabel(text, style);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Cancel is drawn left of OK, with a 60-pixel gap only when both are shown; an empty
		// string hides its button, so with both empty the box can only return None.
		if (cancelText != string.Empty) {
			if (RedMediumButton(cancelText, r))
				result = MessageResults.Cancel;
		}
		if (cancelText != string.Empty && okText != string.Empty)
			GUILayout.Space(60 * xScale);
		if (okText != string.Empty) {
			if (GreenMediumButton(okText, r))
				result = MessageResults.OK;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(30 * yScale);
		GUILayout.EndVertical();
		GUILayout.EndArea();

		return result;
	}

	public void CenteredMessage (string text) {
		float xScale, yScale;
		GetScale(out xScale, out yScale);
		// A full-width band 100 reference pixels high around the vertical centre; unlike Message
		// it has no background and no buttons.
		Rect r = new Rect(0, Screen.height / 2 - 50 * yScale, Screen.width, 100 * yScale);
		GUI.Label(r, LanguageFilter(text), normalTextCentered);
	}

	// shown by OnGUI for the given seconds
	public void SetTempMessage (string text, float seconds) {
		// The text is drawn as given, without LanguageFilter; a second call replaces both the text
		// and the remaining time.
		tempMessage = text;
		tempMessageTimeLeft = seconds;
	}

	public void SetOptions (ctgOptions o) {
		options = o;
	}

	// something is drawn over the screen: a popup or an options page
	public bool Overlay () {
		if (displayConsolePopup || displayConfigAbilitiesPopup)
			return true;
		// The options object is looked up only while none is cached; if the scene has none, only
		// the two popup flags count.
		if (options == null)
			options = ctgOptions.GetSceneOptions();
		if (options == null)
			return false;
		return options.drawOptions || options.drawControls || options.drawMap || options.drawScenarioHelp ||
			options.drawQuickChat || options.drawFeedback || options.drawMissions || options.drawDialog ||
			options.drawLobby || options.drawVoiceComm || options.drawUserEditor;
	}
	#endregion

	#region consoles
	// the consoles of a ship type, each with its player and the buttons the caller draws
	public void DisplayConsoleSwitchesPopup (ctgInterface.InterfaceType interfaceType, ConsoleButton drawSwitch, ConsoleButton drawEject, ctgTeam team, bool hideSwitches, bool hideEjects) {
		// A null team is replaced by an empty one so that TeamPlayer can read its fields; every
		// console then shows "Open".
		if (team == null)
			team = new ctgTeam();

		ShipConsole.ConsoleType[] consoles = ConsolesOf(interfaceType);
		string[] names = new string[consoles.Length];
		for (int i = 0; i < consoles.Length; i++)
			names[i] = "btnPopup" + consoles[i].ToString();
		consolePopupList = names;
		consolePopupListIndex = HandleJoystick(consolePopupListIndex, consolePopupList);

		float xScale, yScale;
		GetScale(out xScale, out yScale);
		BlackOut(0.5f);

		float w = 1000 * xScale;
		// The box grows by 80 reference pixels per console; a Quintet ship with five consoles is
		// 600 high before scaling.
		float h = (200 + consoles.Length * 80) * yScale;
		Rect r = new Rect(Screen.width / 2 - w / 2, Screen.height / 2 - h / 2, w, h);
		GUI.DrawTexture(r, roundedRectBlackOn);

		GUILayout.BeginArea(r);
		GUILayout.BeginVertical();
		GUILayout.Space(20 * yScale);
		GUILayoutLabel("Switch Console", smallHeadingCentered);
		GUILayout.Space(20 * yScale);

		for (int i = 0; i < consoles.Length; i++) {
			// The raw name, possibly empty, goes to the callbacks; only the shown copy is replaced
			// by the grey "Open".
			string playerName = TeamPlayer(team, consoles[i]);
			string shown = playerName;
			if (shown == string.Empty)
				shown = "<color=#666666>" + LanguageFilter("Open") + "</color>";

			GUILayout.BeginHorizontal();
			GUILayout.Space(20 * xScale);
			GUILayoutLabel("<color=" + GetConsoleColor(consoles[i]) + ">" + LanguageFilter(consoles[i].ToString()) + "</color>", normalText, GUILayout.Width(260 * xScale));
			GUILayoutLabel(shown, smallText, GUILayout.Width(320 * xScale));
			GUILayout.FlexibleSpace();
			if (hideSwitches == false && drawSwitch != null)
				drawSwitch(names[i], consoles[i], playerName);
			if (hideEjects == false && drawEject != null) {
				GUILayout.Space(10 * xScale);
				// The eject control's name is the switch name plus "Eject", so it is not in the
				// joystick focus list.
				drawEject(names[i] + "Eject", consoles[i], playerName);
			}
			GUILayout.Space(20 * xScale);
			GUILayout.EndHorizontal();
			GUILayout.Space(10 * yScale);
		}

		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Closing only clears the flag; the caller must stop calling this method once it is false.
		if (RedSmallButtonOff("Close", false))
			displayConsolePopup = false;
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20 * yScale);
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	// the consoles each ship type has (as ShipConsole.HasConsole without a console list)
	private static ShipConsole.ConsoleType[] ConsolesOf (ctgInterface.InterfaceType interfaceType) {
		switch (interfaceType) {
		case ctgInterface.InterfaceType.Duet:
			return new ShipConsole.ConsoleType[] { ShipConsole.ConsoleType.Captain, ShipConsole.ConsoleType.Tactical };
		case ctgInterface.InterfaceType.Trio:
			return new ShipConsole.ConsoleType[] { ShipConsole.ConsoleType.Captain, ShipConsole.ConsoleType.Engineering, ShipConsole.ConsoleType.Science };
		case ctgInterface.InterfaceType.Quartet:
			return new ShipConsole.ConsoleType[] { ShipConsole.ConsoleType.Captain, ShipConsole.ConsoleType.Helm, ShipConsole.ConsoleType.Tactical, ShipConsole.ConsoleType.Engineering };
		case ctgInterface.InterfaceType.Quintet:
			return new ShipConsole.ConsoleType[] { ShipConsole.ConsoleType.Captain, ShipConsole.ConsoleType.Helm, ShipConsole.ConsoleType.Tactical, ShipConsole.ConsoleType.Engineering, ShipConsole.ConsoleType.Science };
		}
		// Any other interface type gets a captain-only list.
		return new ShipConsole.ConsoleType[] { ShipConsole.ConsoleType.Captain };
	}

	private static string TeamPlayer (ctgTeam team, ShipConsole.ConsoleType c) {
		switch (c) {
		case ShipConsole.ConsoleType.Captain:
			return team.captain;
		case ShipConsole.ConsoleType.Helm:
			return team.helm;
		case ShipConsole.ConsoleType.Tactical:
			return team.tactical;
		case ShipConsole.ConsoleType.Engineering:
			return team.engineering;
		case ShipConsole.ConsoleType.Science:
			return team.science;
		}
		// Any console type without a team field, such as a view screen or an extra seat, reads as
		// empty, so it shows as "Open".
		return string.Empty;
	}

	// one line of the console switch player list (html for the UI builder)
	public string ShowPlayer (string station, string playerName, string consoleLock) {
		string text = playerName;
		if (text == string.Empty)
			text = "<span style=\"color:#666666;\">" + LanguageFilter("Open") + "</span>";
		// The lock key is the first character left after removing "extraseat" from the lowered
		// name: "ExtraSeat2" gives "2", and "Helm" gives "h". A station that leaves no character,
		// such as "extraseat", makes Substring throw.
		string lockChar = station.ToLower().Replace("extraseat", string.Empty).Substring(0, 1);
		// consoleLock is tested as a set of these one-character keys, so "ht" marks both Helm and
		// Tactical as locked.
		if (consoleLock != string.Empty && consoleLock.Contains(lockChar))
			text += " <span style=\"color:" + colorRedHex + ";\">" + LanguageFilter("Locked") + "</span>";
		return text + "\n";
	}

	public ctgUITextLabelController BuildLabel (ctgStats stats) {
		return new ctgUITextLabelController(stats);
	}
	#endregion

	#region joystick
	private ctgJoystick GetJoystick () {
		// Looked up only while no joystick is cached; a scene without one keeps this null and
		// JoystickEnabled false.
		if (joystick == null)
			joystick = ctgJoystick.GetSceneJoyStick();
		return joystick;
	}

	public bool JoystickEnabled () {
		ctgJoystick j = GetJoystick();
		return j != null && j.joystickEnabled;
	}

	// moves through a menu's controls with the d-pad and focuses the current one
	public int HandleJoystick (int index, string[] list) {
		if (list == null || list.Length == 0)
			return 0;
		// Clamping first keeps a stale index valid after the list has shrunk, and it is returned
		// as is when no joystick is enabled.
		index = Mathf.Clamp(index, 0, list.Length - 1);
		if (JoystickEnabled() == false)
			return index;
		if (joystick.DPadUpPressed())
			index--;
		if (joystick.DPadDownPressed())
			index++;
		// Navigation wraps: up from the first entry goes to the last, and down from the last goes
		// to the first. Up and down in the same pass cancel out.
		if (index < 0)
			index = list.Length - 1;
		if (index >= list.Length)
			index = 0;
		// Focus is reset on every call, so the current control keeps the focus even if a mouse
		// click moved it elsewhere.
		GUI.FocusControl(list[index]);
		return index;
	}

	// the joystick button with that id, or the input button named by helpText
	public bool ButtonIDPressed (int buttonID, string helpText) {
		// The joystick is tried first. An empty helpText skips the UI builder, and a scene without
		// a builder gives false.
		if (JoystickEnabled() && joystick.ButtonIDPressed(buttonID))
			return true;
		if (helpText == string.Empty)
			return false;
		ctgUIBuilder uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
		return uiBuilder != null && uiBuilder.GetButton(helpText, 1f);
	}

	// the on-screen joystick's rect "x,y,w,h" chosen in the options
	public void SetJoystickOverride (string rectText) {
		// Only stores the "x,y,w,h" string in the prefs; nothing in this class reads it back.
		PlayerPrefs.SetString("overrideJoystickRect", rectText);
	}
	#endregion
}
