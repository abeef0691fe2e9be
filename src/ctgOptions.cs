/*
 * Runs the in-game overlay menus as a MonoBehaviour on the scene controller's object, drawing on
 * each OnGUI pass whichever overlay flags are set. Initialize must run before any drawing, because
 * the drawers use the controller references it resolves and the preferences it loads; Update,
 * OnGUI and GetSceneOptions each trigger it on first use. The options window is a tabbed panel
 * whose rows read and write PlayerPrefs, and some values are committed only when OK is pressed.
 * Joystick navigation shares optionHighlight and optionCurrentID: each frame the row count
 * restarts, JoyOption numbers the rows as they draw, and HandleJoystick moves the highlight with a
 * repeat delay that Update drains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class ctgOptions : MonoBehaviour
{
		/// <summary>
		/// Each draw flag opens one overlay. OnGUI draws every flag that is set in a fixed order,
		/// so several overlays can stack in the same frame, and HideAll clears all of them at once.
		/// </summary>
		public bool drawOptions = false;
		public bool drawControls = false;
		public bool drawMap = false;
		public bool drawQuickChat = false;
		public bool drawFeedback = false;
		public bool drawMissions = false;
		public bool drawScenarioHelp = false;
		public bool drawDialog = false;
		public bool drawLobby = false;
		public bool drawVoiceComm = false;
		public bool drawUserEditor = false;

		public bool leaveRoom = false;
		/// <summary>
		/// Guards the lazy setup: Initialize sets this as its last step, so the references below
		/// stay null until the first Update, OnGUI or GetSceneOptions call.
		/// </summary>
		private bool initialized = false;

		private UIHelper ctgUIHelper = null;
		private ctgUIBuilder uiBuilder = null;
		private ctgAudioController ctgAudio = null;
		private ctgGlobalVariables ctgGlobal = null;
		private ctgSceneController sceneController = null;
		private ctgNetworkController ctgNet = null;
		private ctgNetworkProperties ctgNetProp = null;
		private ctgGameService gs = null;
		private ctgClientController clientController = null;
		private ctgChat chat = null;
		private ctgJoystick joystick = null;
		private ctgSteamManager ctgSteam = null;

		public int lockChaseCam = 0;

		public bool logoutRequested = false;
		public bool useCordsMode = false;
		
		private bool isOUYA = false;
		
		public ctgScrollBar missionListScrollBar;
		public ctgScrollBar voiceCommListScrollBar;
		
		public bool drawThumbControls = false;
		public bool drawPlanetAtmosphere = true;
		
		private float quitDelay = 1.0f;
		private float quitDelayLeft = 0.0f;
		public bool isQuiting = false;
		
		/// <summary>
		/// Minimum time in seconds between joystick-driven steps. joystickDelayLeft counts down
		/// from this value in Update, and a step is allowed only once it reaches exactly zero.
		/// </summary>
		private float joystickDelay = 0.25f;
		private float joystickDelayLeft = 0.0f;

		/// <summary>
		/// optionHighlight is the index of the joystick-selected row. optionCurrentID is the index
		/// of the last row that JoyOption registered this frame; it is -1 when none has been
		/// registered, so it also serves as the highest valid highlight.
		/// </summary>
		private int optionHighlight = 0;
		private int optionCurrentID = -1;
		private bool joyPress = false;

		private float xScale = 1.0f;
		private float yScale = 1.0f;

		private ctgFadeInOut infoBlink = new ctgFadeInOut(2.0f, 0.3f);

		private ctgDialog dialog = null;
#pragma warning disable 414
		private string[] languageArray = new string[]{"en", "es", "it", "de", "ru"};

		private string[] soundTextArray = new string[]{"mute", "low", "medium", "high", "full"};
		private string[] graphicsTextArray = new string[]{"low", "medium", "high", "full"};
#pragma warning restore 414
		/// <summary>
		/// Index into viewscreenSettings. The default of 3 selects "Full", and Initialize replaces
		/// it with the saved "viewScreenSetting" value.
		/// </summary>
		public int currentViewScreenSetting = defaultViewScreenSetting;
		public int currentOptionsPanel = 0;
		
		private string[] viewscreenSettings = new string[]{"No UI", "Labels", "List", "Full"};

		private GUIStyle textArea;

		private string[] adjustArray = new string[]{"off", "2%", "5%", "7%", "10%"};
        public int helmYAxis = -1;
        public int tacticalYAxis = -1;
        private float[] scaleArray = new float[]{-1.0f, 0.25f, 0.5f, 0.6f, 0.75f, 1.0f};
		private float[] chaseCamArray = new float[]{1.0f, 2.0f, 4.0f, 6.0f, 8.0f, 10.0f, 100.0f};
		private float[] deadZoneArray = new float[]{0.0f, 0.05f, 0.10f, 0.15f, 0.20f, 0.25f, 0.30f};
		
		public ConsoleListType consoleListType = ConsoleListType.ALL;
		private string[] panels = new string[]{"Graphics", "Sound", "Controls", "EventSystem", "UI Skin", "Kiosk", "Quit"};
		private string[] consolelist = new string[]{"Helm", "Tactical", "Engineering", "Science", "ViewScreen", "BackViewScreen"};
        private string eventScript = string.Empty;
        private string uiHTML = string.Empty;
        private string uiCSS = string.Empty;
		public ctgInterface currentInterface = null;

        private string coordsModeEntry = string.Empty;

        /// <summary>
        /// Ten capture strings paired by index with the ten totals in captureListsTotal, so both
        /// arrays must keep the same length.
        /// </summary>
        private string[] captureLists = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        private int[] captureListsTotal = new int[10];
		public static int defaultViewScreenSetting = 3;
		
		private string mapFilter = "warp";
        private List<string> qcAll = new List<string>();
		private List<string> qcHelm = new List<string>();
		private List<string> qcTactical = new List<string>();
		private List<string> qcEngineering = new List<string>();
		private List<string> qcScience = new List<string>();
		private string qcSelected = string.Empty;
		private bool qcFound = false;
		private int qcColumn = 0;
		private int qcRow = 0;
		public string userToEdit = string.Empty;
		
		public int fudge = 550;

		private string feedbackMessage = string.Empty;
        private string meetHueResponseURL = string.Empty;
        private string hueIPAddress = string.Empty;

		#region AdjustQuality
		/// <summary>
		/// Chooses and applies the graphics quality level. A stored value of -1 means nothing was
		/// saved; that case falls back to 4 when SloMo is on and to the current level otherwise.
		/// Any level below 2 is raised to 4: a saved 1 becomes 4, while a saved 3 is kept.
		/// </summary>
		public static void SetQualityLevel()
		{
			int currentLevel = QualitySettings.GetQualityLevel();
			int level = PlayerPrefs.GetInt("QualityLevel", -1);
			bool isSloMo = ctgGlobalVariables.SloMo();
			if(level == -1)
			{
				if(isSloMo)
				{
					level = 4;
				}
				else
				{
					level = currentLevel;
				}
			}
			else
			{
			}

			if(level < 2)
			{
				level = 4;
			}
			QualitySettings.SetQualityLevel(level);
			// On SloMo or OUYA the object named "Sun Light" has its Light disabled. Nothing is
			// done if that object is absent; if it exists it must carry a Light component.
			if(isSloMo || ctgGlobalVariables.IsOUYA())
			{
				GameObject go = GameObject.Find("Sun Light");
				if(go != null)
				{
					Light l = go.GetComponent<Light>();
					l.enabled = false;
				}
			}
		}
		#endregion

		#region InitializationFunctions
		/// <summary>
		/// Closes every overlay by clearing all draw flags. The dialog and menu buttons call this
		/// after an action so that no panel stays open behind another.
		/// </summary>
		public void HideAll()
		{
			drawOptions = false;
			drawControls = false;
			drawMap = false;
			drawScenarioHelp = false;
			drawQuickChat = false;
			drawVoiceComm = false;
			drawFeedback = false;
			drawMissions = false;
			drawDialog = false;
			drawLobby = false;
			drawUserEditor = false;
		}
		
		/// <summary>
		/// Resolves the scene's singleton controllers and loads saved preferences. Mobile devices
		/// get different defaults: the helm and tactical Y axis default to 1 instead of -1, and
		/// thumb controls default to on.
		/// </summary>
		private void Initialize()
		{
			SetQualityLevel();
			
			sceneController = ctgSceneController.GetSceneController();

			int defaultYAxis = -1;
			int defaultChaseCam = -1;
			if(ctgGlobalVariables.IsMobileDevice())
			{
                defaultYAxis = 1;
                defaultChaseCam = 1;
			}
            helmYAxis = PlayerPrefs.GetInt("HelmYAxis", defaultYAxis);
            tacticalYAxis = PlayerPrefs.GetInt("TacticalYAxis", defaultYAxis);
            lockChaseCam = PlayerPrefs.GetInt("lockChaseCam", 0);
			
			ctgAudio = ctgAudioController.GetSceneAudioController();
			ctgUIHelper = UIHelper.GetSceneUIHelper();
			uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
			ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
			ctgNet = ctgNetworkController.GetSceneNetworkController();
			ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties();
			gs = ctgGameService.GetSceneGameService();
			chat = ctgChat.GetSceneChat();
			joystick = ctgJoystick.GetSceneJoyStick();
			ctgSteam = ctgSteamManager.GetSceneSteamManager();
			isOUYA = false;
			
			clientController = ctgClientController.GetSceneClientController();
			
			missionListScrollBar = new ctgScrollBar(false);
			voiceCommListScrollBar = new ctgScrollBar(false);
			
			currentViewScreenSetting = PlayerPrefs.GetInt("viewScreenSetting", defaultViewScreenSetting);

			int defaultThumb = 0;
			if(ctgGlobalVariables.IsMobileDevice())
			{
				defaultThumb = 1;
			}
			// Thumb controls are saved as an int: only 1 turns them on, and any other stored value
			// leaves them off.
			int thumbControls = PlayerPrefs.GetInt("drawThumbControls", defaultThumb);
			drawThumbControls = false;
			if(thumbControls == 1)
			{
				drawThumbControls = true;
			}

			int defaultPlanetAtmosphere = 1;
            // Planet atmosphere defaults to off on Android and iOS. When reading the saved value,
            // only 0 turns it off, so any nonzero value counts as on.
            if (ctgGlobalVariables.IsAndroid() || ctgGlobalVariables.IsIOS())
			{
				defaultPlanetAtmosphere = 0;
			}
			
			int pla = PlayerPrefs.GetInt("drawPlanetAtmosphere", defaultPlanetAtmosphere);
			drawPlanetAtmosphere = true;
			if(pla == 0)
			{
				drawPlanetAtmosphere = false;
			}
			
			infoBlink = new ctgFadeInOut(2.0f, 0.3f);

			// The event script and the UI HTML and CSS are loaded into working copies here.
			// DrawOptions writes them back when OK is pressed, and GetEventScript returns the
			// working copy in the meantime.
			eventScript = PlayerPrefs.GetString("eventScript");
			uiHTML = PlayerPrefs.GetString("uiHTML");
			uiCSS = PlayerPrefs.GetString("uiCSS");
			initialized = true;
		}
		
		/// <summary>
		/// Runs Initialize only once; every later call returns right away.
		/// </summary>
		public void CheckInitialized()
		{
			if(initialized)
			{
				return;
			}
			Initialize();
		}
		#endregion

		private void Update()
		{
			CheckInitialized();
			
			float f = Time.deltaTime;
			// Drains the joystick repeat timer and clamps it to the range 0 to joystickDelay, so
			// it lands on exactly 0.0f, the value that JoystickLeft, JoystickRight and
			// HandleJoystick test for.
			joystickDelayLeft = Mathf.Clamp(joystickDelayLeft - f, 0.0f, joystickDelay);
			
			infoBlink.UpdateFade();
			
			// A positive quitDelayLeft marks a pending quit. It drains frame by frame, and the
			// application quits when it reaches zero; the clamp keeps it at zero afterwards, so
			// the quit call fires only once.
			if(quitDelayLeft > 0.0f)
			{
				quitDelayLeft = Mathf.Clamp(quitDelayLeft - Time.deltaTime, 0.0f, quitDelay);
				if(quitDelayLeft <= 0.0f)
				{
					ctgGlobal.ApplicationQuit();
				}
			}
		}
		
		/// <summary>
		/// Returns the component on the scene controller's object, or null if there is no such
		/// object. Its setup is forced here so that callers receive an instance whose references
		/// are already resolved.
		/// </summary>
		public static ctgOptions GetSceneOptions()
		{
			GameObject go = ctgSceneController.GetSceneControllerGameObject();
			if(go == null)
			{
				return null;
			}
			ctgOptions options = go.GetComponent<ctgOptions>();
			
			if(options != null)
			{
				options.CheckInitialized();
			}
			
			return options;
		}

		private void OnGUI()
		{
			if(!initialized)
			{
				Initialize();
			}
			// A negative depth draws this GUI in front of OnGUI calls from scripts that use a
			// higher depth.
			GUI.depth = -100;
			// Fetches the current x and y scale factors, which every drawer multiplies its sizes
			// and spacings by.
			ctgUIHelper.GetScale(out xScale, out yScale);
			
			float x = Input.mousePosition.x;
			float y = Input.mousePosition.y;

			if(Input.GetMouseButton(0))
			{
				//Touch or click.
				Vector2 mClick = new Vector2(x, (Screen.height - y));
				if(drawVoiceComm)
				{
					voiceCommListScrollBar.CheckMouse(mClick);
				}
			}
            // All overlay drawers run inside one try block, so an exception in one of them skips
            // the remaining drawers for that frame without stopping later OnGUI calls.
            try
            {
                if(drawLobby)
                {
                    this.DrawLobby(ctgGlobal.GetGameType());
                    joystick.Clear();
                }
                if(drawOptions)
                {
                    this.DrawOptions();
                    joystick.Clear();
                }
                if(drawScenarioHelp)
                {
                    this.DrawScenarioHelp(ctgGlobal.GetGameType());
                    joystick.Clear();
                }
                if(drawMap)
                {
                    this.DrawMap(ctgGlobal.GetGameType());
                    joystick.Clear();
                }
                if(drawMissions)
                {
                    this.DrawMissions(ctgGlobal.GetGameType());
                    joystick.Clear();
                }
                if(drawControls)
                {
                    this.DrawControls();
                    joystick.Clear();
                }
                if(drawQuickChat)
                {
                    this.DrawQuickChat();
                    joystick.Clear();
                }
                if(drawFeedback)
                {
                    this.DrawFeedback();
                    joystick.Clear();
                }
                if(drawDialog)
                {
                    this.DrawDialog();
                    joystick.Clear();
                }
                if(drawVoiceComm)
                {
                    this.DrawVoiceComm();
                    joystick.Clear();
                }
                if(drawUserEditor)
                {
                    this.DrawUserEditor();
                    joystick.Clear();
                }
            }
            catch(Exception)
            {
            }
		}
		
		#region JoystickOptionControls
		/// <summary>
		/// Registers the next row for joystick navigation and tints it: full white when it is the
		/// highlighted row, 40% alpha otherwise. Rows are counted only when the joystick is enabled
		/// and the device is OUYA; otherwise optionCurrentID stays at -1 and no row can match the
		/// highlight. It also resets joyPress, so a press must be detected again after each call.
		/// </summary>
		private void JoyOption()
		{
			joyPress = false;
			if(!ctgUIHelper.JoystickEnabled())
			{
				return;
			}
			if(!ctgGlobal.isOuya)
			{
				return;
			}
			GUI.color = Color.white;
			
			optionCurrentID ++;
			if(optionHighlight == optionCurrentID)
			{
				GUI.color = Color.white;
			}
			else
			{
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
			}
		}
		
		/// <summary>
		/// Reports a left push only for the highlighted row and only once the repeat timer has
		/// fully drained. It does not restart the timer itself.
		/// </summary>
		private bool JoystickLeft()
		{
			if(optionHighlight != optionCurrentID)
			{
				return false;
			}
			if(joystick.leftStick.x < 0.0f)
			{
				if(joystickDelayLeft == 0.0f)
				{
					return true;
				}
			}
			return false;
		}
		
		private bool JoystickRight()
		{
			if(optionHighlight != optionCurrentID)
			{
				return false;
			}
			if(joystick.leftStick.x > 0.0f)
			{
				if(joystickDelayLeft == 0.0f)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves the highlight up or down by one row, wrapping around at both ends. For example,
		/// with four rows (optionCurrentID 3), pushing up from row 0 gives -1, which wraps to 3.
		/// Each step restarts the 0.25 second delay and plays the button sound.
		/// </summary>
		private void HandleJoystick()
		{
			if(!ctgUIHelper.JoystickEnabled())
			{
				return;
			}
			
			float y = joystick.leftStick.y;
			
			if(y > 0.0f)
			{
				if(joystickDelayLeft == 0.0f)
				{
					joystickDelayLeft = joystickDelay;
					optionHighlight --;
					if(optionHighlight < 0)
					{
						optionHighlight = optionCurrentID;
					}
					PlayButtonPress();
				}
			}
			
			if(y < 0.0f)
			{
				if(joystickDelayLeft == 0.0f)
				{
					joystickDelayLeft = joystickDelay;
					optionHighlight ++;
					if(optionHighlight > optionCurrentID)
					{
						optionHighlight = 0;
					}
					PlayButtonPress();
				}
			}
		}
		#endregion


		#region Dialog
		/// <summary>
		/// Stores the dialog and opens it; OnGUI draws it every frame until it is answered or
		/// closed.
		/// </summary>
		public void ShowDialog(ctgDialog dialog)
		{
			this.dialog = dialog;
			this.drawDialog = true;
		}
		
		/// <summary>
		/// Draws a centered modal dialog. It closes without drawing when no dialog is set or a warp
		/// sequence has started or been activated. Its size is 1000 by 1000 scaled units, with the
		/// height capped at the screen height.
		/// </summary>
		private void DrawDialog()
		{
			if(dialog == null)
			{
				drawDialog = false;
				return;
			}
			if(ctgGlobal.warpSequenceStarted || ctgGlobal.warpSequenceActivated)
			{
				drawDialog = false;
				return;
			}
			if(!ctgNetworkController.IsConnected())
			{
				drawDialog = false;
			}
			ctgUIHelper.BlackOut(0.5f);
			
			float width = 1000.0f * xScale;
			float height = 1000.0f * yScale;
			
			bool requiredSmaller = false;
			if(height > Screen.height)
			{
				height = Screen.height;
				requiredSmaller = true;
			}
			Texture2D bk = ctgUIHelper.roundedRectBlackOn;
			Color c = ctgUIHelper.colorBlue;
			c.a = 0.8f;
			
			// Centers the panel on screen. For example, on a 1920 by 1080 screen with xScale 0.5
			// the width is 500 and x is 960 - 250 = 710.
			Rect r = new Rect((Screen.width/2) - (width/2), (Screen.height/2) - (height/2), width, height);
			GUI.color = c;
			GUI.DrawTexture(r, bk, ScaleMode.StretchToFill);
			GUI.color = Color.white;
			
			GUILayout.BeginArea(r);
			GUILayout.BeginHorizontal();
			GUILayout.Space(40.0f * xScale);
			GUILayout.BeginVertical();
			GUILayout.Space(40.0f * yScale);
			
			if(dialog.title != string.Empty)
			{
				GUILayout.BeginHorizontal();  //1
				GUILayout.FlexibleSpace();
				ctgUIHelper.GUILayoutLabel(dialog.title, ctgUIHelper.nearlyAlmostLargeHeading);
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();  //1
				GUILayout.Space(40.0f * yScale);
			}
			
			if(dialog.text != string.Empty)
			{
				GUIStyle boggle = new GUIStyle(ctgUIHelper.normalTextRegularWrap);
				ctgUIHelper.GUILayoutLabel(dialog.text, boggle);
			}
			
			int count = 0;
			GUILayout.Space(60.0f * yScale);
			// Walks ten answer slots, so answerList and actionList must each hold at least ten
			// entries. Slots whose answer is blank after trimming are skipped, and each remaining
			// slot's Choose button sends the action at the same index.
			for(int j=0; j<10; j++)
			{
				string a = dialog.answerList[j].Trim();
				string b = dialog.actionList[j].Trim();
				if(a == string.Empty)
				{
					continue;
				}
				count ++;
				GUILayout.BeginHorizontal();  //2
				
				if(ctgUIHelper.GreenButton("Choose", ctgUIHelper.smallButtonOff, false, r))
				{
					// The chosen action is sent by RPC to the master client only, and then every
					// overlay is closed.
					ctgNet.SendRPC("RPCCallAction", ctgNetworkController.NetworkTarget.MasterClient, new object[] { b } );
					PlayButtonPress();
					this.HideAll();
				}
				GUILayout.Space(20.0f * xScale);
				ctgUIHelper.GUILayoutLabel(a, ctgUIHelper.normalTextRegularOffset);
				
				GUILayout.EndHorizontal();  //2
				GUILayout.Space(20.0f * yScale);
			}
			// A dialog with no answers is informational only: the OK button or the joystick B
			// button closes it.
			if(count == 0)
			{
				if(ctgUIHelper.GreenMediumButton("OK", r) || joystick.BButtonPressed())
				{
					PlayButtonPress();
					this.HideAll();
				}
			}
			
			GUILayout.FlexibleSpace();
			GUILayout.Space(40.0f * yScale);
			GUILayout.EndVertical();
			GUILayout.Space(40.0f * xScale);

			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		#endregion

		#region OptionsWindow
		/// <summary>
		/// Draws the tabbed options window, with one button per entry in panels and the body chosen
		/// by currentOptionsPanel. optionCurrentID is reset to -1 first so that JoyOption numbers
		/// this frame's rows starting from 0.
		/// </summary>
		private void DrawOptions()
		{
			optionCurrentID = -1;
			
			ctgUIHelper.BlackOut(0.9f);
			float width = 1500.0f * xScale;
			float height = 1200.0f * yScale;
			Texture2D bk = ctgUIHelper.roundRectGrid;
			Color c = ctgUIHelper.colorBlue;
			GUIStyle textStyle = new GUIStyle(ctgUIHelper.normalText);
			GUIStyle labelStyle = ctgUIHelper.normalTextCentered;
			// The label style is right-aligned and shifted down by 8 scaled units so that labels
			// line up with the controls beside them.
			textStyle.contentOffset = new Vector2(0.0f, (int)(8.0f * yScale));
			textStyle.alignment = TextAnchor.MiddleRight;
			
			Color rectColor = ctgUIHelper.colorBlue;
			rectColor.a = 0.8f;
			Rect r = new Rect((Screen.width/2) - (width/2), (Screen.height/2) - (height/2), width, height);
			GUI.color = rectColor;
			GUI.DrawTexture(r, bk, ScaleMode.StretchToFill);
			GUI.color = Color.white;
			
			GUILayout.BeginArea(r);
			GUILayout.Space(40.0f * yScale);
			GUILayout.BeginHorizontal();  //1
			GUILayout.FlexibleSpace();
			ctgUIHelper.GUILayoutLabel("Options", ctgUIHelper.largeHeading);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();//1

			float spacing = 34.0f * yScale;
			float labelSpace = 40.0f * xScale;
			float labelWidth = 320.0f * xScale;
			GUILayout.Space(spacing);
			GUILayout.BeginHorizontal();  //2
			GUILayout.FlexibleSpace();

			GUI.backgroundColor = ctgUIHelper.colorGreen;
			for(int k=0; k<panels.Length; k++)
			{
				if(k > 0)
				{
					GUILayout.Space(10.0f * xScale);
				}
				GUIStyle btn = ctgUIHelper.superSmallButtonOffWide;
				if(currentOptionsPanel == k)
				{
					btn = ctgUIHelper.superSmallButtonOnWide;
				}
				if(ctgUIHelper.GUILayoutButton(panels[k], btn))
				{
					currentOptionsPanel = k;
					PlayButtonPress();
				}
			}
			GUI.backgroundColor = Color.white;
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();//2
			GUILayout.Space(spacing);


			float containerSpacer = 30.0f * yScale;

			float labelY = 0.0f;
			float btnWidth = 0.0f;

			// Panel indices follow the order of the panels array: Graphics, Sound, Controls,
			// EventSystem, UI Skin, Kiosk, Quit. Reordering that array means reordering these
			// branches too.
			if(currentOptionsPanel == 0)
			{
				OptionsPanelGraphics(r, labelWidth, labelSpace, containerSpacer, spacing, textStyle);
			}
			else if(currentOptionsPanel == 1)
			{
				OptionsPanelSound(r, labelWidth, labelSpace, containerSpacer, spacing, textStyle);
			}
			else if(currentOptionsPanel == 2)
			{
				OptionsPanelControls(r, labelWidth, labelSpace, containerSpacer, spacing, textStyle);
			}
			else if(currentOptionsPanel == 3)
			{
				OptionsPanelEventSystem(r, labelWidth, labelSpace, containerSpacer, spacing, textStyle);
			}
			else if(currentOptionsPanel == 4)
			{
				OptionsPanelUISkin(r, labelWidth, labelSpace, containerSpacer, spacing, textStyle);
			}
			else if(currentOptionsPanel == 5)
			{
				OptionsPanelKioskSystem(r, labelWidth, labelSpace, containerSpacer, spacing, textStyle);
			}
			else if(currentOptionsPanel == 6)
			{
				OptionsPanelQuit(r, labelWidth, labelSpace, containerSpacer, spacing, textStyle);
			}

			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal();  //2

			GUILayout.FlexibleSpace();
			
			// OK is registered as the last joystick row, so pressing A while it is highlighted
			// acts like clicking it; B also confirms.
			JoyOption();
			if((optionHighlight == optionCurrentID) && joystick.AButtonPressed())
			{
				joyPress = true;
			}
			if(ctgUIHelper.GreenMediumButton("OK", r) || joyPress || joystick.BButtonPressed())
			{
				PlayButtonPress();
				this.HideAll();
				joyPress = false;

				// Pressing OK is the point where the working event script and the event server
				// address are saved to PlayerPrefs.
				PlayerPrefs.SetString("eventScript", eventScript);
				PlayerPrefs.SetString("EventServerAddress", gs.EventServerAddress);

                bool redoUI = false;

                // Each UI string is trimmed and compared with the stored value before being saved
                // over it. Doing the comparison first is what lets an actual change be detected,
                // and the UI is rebuilt only when HTML or CSS changed and the client is in a room.
                uiHTML = uiHTML.Trim();
                if(uiHTML != PlayerPrefs.GetString("uiHTML"))
                {
                    redoUI = true;
                }
                PlayerPrefs.SetString("uiHTML", uiHTML);

                uiCSS = uiCSS.Trim();
                if(uiCSS != PlayerPrefs.GetString("uiCSS"))
                {
                    redoUI = true;
                }
                PlayerPrefs.SetString("uiCSS", uiCSS);

                if(ctgNet.InRoom() && redoUI)
                {
                    uiBuilder.Initialize();
                }
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();  //2

			GUILayout.Space(40.0f * yScale);
			GUILayout.EndArea();
		}
		
		/// <summary>
		/// Outside the "mainMenu" scene this shows the exit row. In the main menu it shows logout
		/// instead, but only for a logged-in or guest user. The quit row is added separately
		/// whenever ShowQuit allows it.
		/// </summary>
		private void OptionsPanelQuit(Rect r, float labelWidth, float hspace, float bspace, float spacer, GUIStyle style)
		{
			if(sceneController.GetCurrentScene() != "mainMenu")
			{
				OptionsExit(hspace, bspace, style, labelWidth, r);
				GUILayout.Space(spacer);
			}
			else if(gs.IsLoggedIn() || gs.isGuest)
			{
				OptionsLogout(hspace, bspace, style, labelWidth, r);
				GUILayout.Space(spacer);
			}
			if(ctgGlobalVariables.ShowQuit())
			{
				OptionsQuit(hspace, bspace, style, labelWidth, r);
			}
		}
		
		private void OptionsPanelGraphics(Rect r, float labelWidth, float hspace, float bspace, float spacer, GUIStyle style)
		{
			OptionsLanguage(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);

			OptionsGraphicsQuality(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			OptionsAdjustForTV(hspace, bspace, style, labelWidth, r, false);
			GUILayout.Space(spacer);
			
			OptionsUIScaling(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			OptionsAtmosphere(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			OptionsAntiAlias(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);

			OptionsBloom(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			// The full-screen row appears only on platforms where AskFullScreen returns true, so
			// the number of rows varies by platform.
			if(ctgGlobalVariables.AskFullScreen())
			{
				OptionsFullScreen(hspace, bspace, style, labelWidth, r);
				GUILayout.Space(spacer);
			}			
			OptionsChaseCamera(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
		}
		
		private void OptionsPanelSound(Rect r, float labelWidth, float hspace, float bspace, float spacer, GUIStyle style)
		{
			OptionsMusic(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			OptionsSoundEffects(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			OptionsVoiceChatVolume(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
		}
		
		private void OptionsPanelControls(Rect r, float labelWidth, float hspace, float bspace, float spacer, GUIStyle style)
		{			
			OptionsHelmAxis(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			OptionsTacticalAxis(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			// The joystick, thrust and dead-zone rows appear only when a joystick might be present
			// and the device is not OUYA.
			if(ctgGlobalVariables.MightHaveJoystick() && !ctgGlobal.isOuya)
			{
				OptionsJoystick(hspace, bspace, style, labelWidth, r);
				GUILayout.Space(spacer);

				OptionsJoystickThrust(hspace, bspace, style, labelWidth, r);
				GUILayout.Space(spacer);

				OptionsJoystickDeadzone(hspace, bspace, style, labelWidth, r);
				GUILayout.Space(spacer);

				OptionsJoystickDeadzoneRoll(hspace, bspace, style, labelWidth, r);
				GUILayout.Space(spacer);
			}
			
			OptionsThumbControl(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
			
			OptionsJoystickLocation(hspace, bspace, style, labelWidth, r);
			GUILayout.Space(spacer);
		}

		/// <summary>
		/// Returns the working copy of the script, which may differ from the saved one until OK is
		/// pressed.
		/// </summary>
		public string GetEventScript()
		{
			return eventScript;
		}

		/// <summary>
		/// Edits the kiosk settings. Each field is written to both PlayerPrefs and ctgGlobal, and
		/// only when its cleaned value differs from the current one, so an unchanged field writes
		/// nothing on repeated frames.
		/// </summary>
		private void OptionsPanelKioskSystem(Rect r, float labelWidth, float hspace, float bspace, float spacer, GUIStyle style)
		{
			GUILayout.BeginHorizontal();  //1
			GUILayout.Space(hspace);

			GUILayout.BeginVertical();
			ctgUIHelper.GUILayoutLabel("Kiosk Mode let's you auto-join a ship and console.", ctgUIHelper.smallText);
			ctgUIHelper.GUILayoutLabel("Used for special events/conventions/buses/etc.", ctgUIHelper.smallText);
			ctgUIHelper.GUILayoutLabel("Name for this device is optional.", ctgUIHelper.smallText);
			ctgUIHelper.GUILayoutLabel("Device to Auto-Join is required.", ctgUIHelper.smallText);
			GUILayout.Space(40.0f * yScale);
			
			GUILayout.BeginHorizontal();
			GUILayout.Space(hspace);
			ctgUIHelper.GUILayoutLabel("Name For this device", style, GUILayout.Width(labelWidth));
			GUILayout.Space(20.0f * xScale);
			string sysId = ctgGlobal.Get("deviceid");
			string n = TextField(sysId, ctgUIHelper.largeTextField, 500.0f * xScale, r, "txtDeviceID");
			// The typed text is passed through CleanName before being compared, so the value that
			// gets stored is the cleaned one, never the raw input.
			n = ctgNetworkController.CleanName(n, false, 50);
			if(n != sysId)
			{
				PlayerPrefs.SetString("deviceid", n);
				ctgGlobal.Set("deviceid", n);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(20.0f * yScale);
			

			GUILayout.BeginHorizontal();
			GUILayout.Space(hspace);
			ctgUIHelper.GUILayoutLabel("Device to Auto-Join", style, GUILayout.Width(labelWidth));
			GUILayout.Space(20.0f * xScale);
			string did = ctgGlobal.Get("desireddeviceid");
			string d = TextField(did, ctgUIHelper.largeTextField, 500.0f * xScale, r, "txtDesiredDeviceID");
			d = ctgNetworkController.CleanName(d, false, 50);
			if(d != did)
			{
				PlayerPrefs.SetString("desireddeviceid", d);
				ctgGlobal.Set("desireddeviceid", d);
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(40.0f * yScale);


			GUILayout.BeginHorizontal();
			GUILayout.Space(hspace);
			ctgUIHelper.GUILayoutLabel("Desired Console", style, GUILayout.Width(labelWidth));
			GUILayout.Space(20.0f * xScale);

			string desiredConsole = ctgGlobal.Get("desiredconsole");
			
			GUI.backgroundColor = ctgUIHelper.colorBlue;
			for(int k=0; k<consolelist.Length; k++)
			{
				if(k > 0)
				{
					GUILayout.Space(10.0f * xScale);
				}
				GUIStyle btn = ctgUIHelper.superSmallButtonOff;
				if(consolelist[k] == desiredConsole)
				{
					btn = ctgUIHelper.superSmallButtonOn;
				}
				// Buttons show the first three characters of each console name, such as "Hel" for
				// Helm or "Bac" for BackViewScreen. This requires every entry in consolelist to be
				// at least three characters long, while the full name is what gets stored.
				if(ctgUIHelper.GUILayoutButton(consolelist[k].Substring(0, 3), btn))
				{
					PlayerPrefs.SetString("desiredconsole", consolelist[k]);
					ctgGlobal.Set("desiredconsole", consolelist[k]);
					PlayButtonPress();
				}
			}
			GUI.backgroundColor = Color.white;
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.Space(spacer);
			
			// The kiosk flag is kept as a string in ctgGlobal and converted with CheckInt. The
			// yes/no row's result is saved only when it differs from that value.
			int kioskModeEnabled = ctgGlobalVariables.CheckInt(ctgGlobal.Get("kioskmode"));
			int kme = this.OptionsYesNo(hspace, bspace, style, labelWidth, r, kioskModeEnabled, "Enable Kiosk Mode", "kioskModeEnabled");
			
			if(kme != kioskModeEnabled)
			{
				PlayerPrefs.SetInt("kioskmode", kme);
				ctgGlobal.Set("kioskmode", kme);
			}
			GUILayout.Space(40.0f * yScale);
			
			GUILayout.BeginHorizontal();
			GUILayout.Space(hspace);
			ctgUIHelper.GUILayoutLabel("ViewScreen", style, GUILayout.Width(labelWidth));
			GUILayout.Space(20.0f * xScale);
			
			GUI.backgroundColor = ctgUIHelper.colorBlue;
			for(int k=0; k<viewscreenSettings.Length; k++)
			{
				if(k > 0)
				{
					GUILayout.Space(10.0f * xScale);
				}
				GUIStyle btn = ctgUIHelper.superSmallButtonOff;
				if(k == currentViewScreenSetting)
				{
					btn = ctgUIHelper.superSmallButtonOn;
				}
				if(ctgUIHelper.GUILayoutButton(viewscreenSettings[k], btn))
				{
					// This uses the same "viewScreenSetting" key that Initialize reads, so the
					// choice persists across sessions.
					currentViewScreenSetting = k;
					PlayerPrefs.SetInt("viewScreenSetting", k);
					PlayButtonPress();
				}
			}
			GUI.color = Color.white;
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();			

			GUI.color = Color.white;
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();  //1
		}
		
		#endregion

	/// <summary>
	/// Names the kinds of text entry. Ordinals follow declaration order, so inserting a member in
	/// the middle shifts the numeric value of every member after it.
	/// </summary>
	public enum TextEntryType
	{
		NONE, COORDINATESMODE, EMAILENTRY, MAPFILTER, QUICKCHAT, USEREDITOR, SESSIONNAME, CLIENTNAME, ADMINTOOLS, IMPORTSESSIONID, STARBASENAME, SECTORDESCRIPTION, UIHTML, UICSS, EVENTSCRIPT, SINGLESHIP,
		SEARCH, CHANGEPASSWORD, PASSWORDRESET, MISSIONNAME, MISSIONDESCRIPTION, FEEDBACK, EVENTSERVER
	}

}
