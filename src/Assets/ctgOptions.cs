/*
 * Draws the rows of the in-game options panel with Unity's immediate-mode GUILayout, so each
 * method both draws its controls and handles their input on every GUI pass. Most rows share one
 * shape: a horizontal group indented by hspace, JoyOption for gamepad focus, a fixed-width label,
 * then buttons whose highlighted one shows the current setting. Joystick left or right is turned
 * into a synthetic click through the local use flag, which picks one button in the row. Choices
 * are written to PlayerPrefs, to fields shared across the partial class, or passed on to
 * ctgCamera, ctgUIHelper or uiBuilder. Every Begin call must meet its matching End in the same
 * pass, or the layout groups go out of balance.
 */
using UnityEngine;

public partial class ctgOptions:MonoBehaviour {

	/// <summary>
	/// Shows two editable text areas for the interface skin's HTML and CSS, each with a button that
	/// reloads the built-in default, followed by a yes/no toggle that rebuilds uiBuilder when it
	/// changes.
	/// </summary>
	void OptionsPanelUISkin(Rect r, float labelWidth, float hspace, float bspace, float spacer, GUIStyle style) {

		// The textArea style is rebuilt on every pass from the built-in TextArea style, so it
		// always takes the current font and size of ctgUIHelper.smallTextField.
		textArea = new GUIStyle ("TextArea");
		textArea.font = ctgUIHelper.smallTextField.font;
		textArea.fontSize = ctgUIHelper.smallTextField.fontSize;
		textArea.normal.textColor = Color.white;
		textArea.fixedWidth = 1000 * xScale;

		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);
		GUILayout.BeginVertical ();

		ctgUIHelper.GUILayoutLabel ("Skinning lets you customize the in game user interface using HTML and CSS.", ctgUIHelper.smallText);

		GUIStyle buttonStyle = ctgUIHelper.superSmallButtonOffWide;

		GUILayout.Space (20 * yScale);
		GUILayout.BeginHorizontal ();
		ctgUIHelper.GUILayoutLabel ("HTML", style);
		GUILayout.Space (20 * xScale);

		// Blue tints only the Load Default button; the reset to white right after it keeps later
		// controls untinted.
		GUI.backgroundColor = ctgUIHelper.colorBlue;
		// Loading the default overwrites whatever the user typed in uiHTML on the same click, with
		// no confirmation.
		if (ctgUIHelper.GUILayoutButton ("Load Default", buttonStyle)) {
			uiHTML = uiBuilder.GetDefaultHTML ();
			PlayButtonPress ();
		}
		GUI.backgroundColor = Color.white;

		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();

		// Caps how many characters the user can type into each area; the same cap is used for the
		// CSS area below.
		int textLength = 64000;
		// GUILayout.TextArea returns the edited text each pass, and assigning it back to uiHTML is
		// what keeps the edit; without that assignment every keystroke would be lost on the next
		// pass.
		uiHTML = GUILayout.TextArea (uiHTML, textLength, textArea, 
		                             GUILayout.Width (900 * xScale), 
		                             GUILayout.Height (200 * yScale));

		GUILayout.Space (20 * yScale);
		GUILayout.BeginHorizontal ();
		ctgUIHelper.GUILayoutLabel ("CSS", style);
		GUILayout.Space (20 * xScale);
		GUI.backgroundColor = ctgUIHelper.colorBlue;
		if (ctgUIHelper.GUILayoutButton ("Load Default", buttonStyle)) {
			uiCSS = uiBuilder.GetDefaultCSS ();
			PlayButtonPress ();
		}
		GUI.backgroundColor = Color.white;
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();

		uiCSS = GUILayout.TextArea (uiCSS, textLength, textArea, 
		                             GUILayout.Width (900 * xScale), 
		                             GUILayout.Height (200 * yScale));

		GUILayout.Space (spacer);

		// The value is saved before the toggle is drawn, so Initialize runs only on the pass where
		// the user actually changes it, not on every frame.
		int beforeState = uiBuilder.uiSkinningEnabled;
		uiBuilder.uiSkinningEnabled = OptionsYesNo (hspace, bspace, style, labelWidth, r,
		                                            uiBuilder.uiSkinningEnabled, "Enable UI Skinning", "uiSkinningEnabled");

		if (beforeState != uiBuilder.uiSkinningEnabled) {
			uiBuilder.Initialize ();
		}

		GUILayout.Space (spacer);

		GUILayout.EndVertical ();
		GUI.color = Color.white;
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		
	}
	/// <summary>
	/// Shows a large script editor beside a column that offers a generated starter script or a
	/// remote event server address, then two toggles: one enables the event system and one chooses
	/// which ship events it handles.
	/// </summary>
	void OptionsPanelEventSystem(Rect r, float labelWidth, float hspace, float bspace, float spacer, GUIStyle style) {
		
		textArea = new GUIStyle ("TextArea");
		textArea.font = ctgUIHelper.smallTextField.font;
		textArea.fontSize = ctgUIHelper.smallTextField.fontSize;
		textArea.normal.textColor = Color.white;
		textArea.fixedWidth = 800 * xScale;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);
		GUILayout.BeginVertical ();

		ctgUIHelper.GUILayoutLabel ("The event system let's you write your own script files to trigger DMX or Philips HUE lights, sounds, music and more.", ctgUIHelper.smallText);

		GUILayout.Space (20 * yScale);

		int textLength = 64000;
		GUILayout.BeginHorizontal ();
		GUILayout.BeginVertical ();
		// As with the skin editor, the returned string must be stored back into eventScript or the
		// typing is discarded.
		eventScript = GUILayout.TextArea (eventScript, textLength, textArea, GUILayout.Width (800 * xScale), 
		                              GUILayout.Height (500 * yScale));
		GUILayout.EndVertical ();

		GUILayout.Space (10 * xScale);

		GUILayout.BeginVertical ();
		GUIStyle textStyle = new GUIStyle (ctgUIHelper.smallText);

		ctgUIHelper.GUILayoutLabel ("You can copy/paste a script for your machine.", ctgUIHelper.smallText);
		GUILayout.Space (20 * xScale);
		ctgUIHelper.GUILayoutLabel ("Philips HUE\n- <color=" + ctgUIHelper.colorBlueHex + ">Press the button on your Hue Bridge</color>\n- Then press to auto-generate a starter script.", textStyle);
		GUILayout.Space (10 * xScale);
		// The request runs as a coroutine, so its result arrives over later frames, not during
		// this GUI pass.
		if (ctgUIHelper.BlueButton ("Generate", ctgUIHelper.superSmallButtonOffWide, false, r)) {
			PlayButtonPress ();
			StartCoroutine(RequestMeetHue());
		}

		GUILayout.Space (40 * yScale);
		ctgUIHelper.GUILayoutLabel ("...or you can download the event server\nand run it on a separate machine.", ctgUIHelper.smallText);

		GUILayout.Space (10 * yScale);
		ctgUIHelper.GUILayoutLabel (ctgUIHelper.LanguageFilter ("Address") + ": ", ctgUIHelper.smallText);
		GUILayout.Space (10 * yScale);
		// The edited address is written back to gs.EventServerAddress on every pass.
		gs.EventServerAddress = TextField (gs.EventServerAddress, ctgUIHelper.largeTextField, 500 * xScale, r, "txtEventServer");
		GUILayout.EndVertical ();
		GUILayout.EndHorizontal ();

		GUILayout.Space (spacer);

		gs.eventSystemEnabled = OptionsYesNo (hspace, bspace, style, labelWidth, r,
		                                            gs.eventSystemEnabled, "Enable Event System", "eventSystemEnabled");

		GUILayout.Space (spacer);

		// The last two arguments label the choices "Mine" and "All" for processAllShipMessages.
		gs.processAllShipMessages = OptionsYesNo (hspace, bspace, style, labelWidth, r,
		                                            gs.processAllShipMessages, "Which ship events", "processAllShipMessages", "Mine", "All");
		
		GUILayout.EndVertical ();
		GUI.color = Color.white;
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
		
	}
	/// <summary>
	/// Row with a red Logout button that fires on a mouse click, on joystick right, or on the A
	/// button while this row holds the gamepad highlight.
	/// </summary>
	void OptionsLogout(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {

		float temp = 0;
		float joy = 0;
		bool use = false;

		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Logout", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);

		use = JoystickRight ();

		// The A button counts only when the highlighted index equals this row's id, so it doesn't
		// trigger every row at once.
		if (optionHighlight == optionCurrentID && joystick.AButtonPressed ()) {
			use = true;
		}

		// Nothing here logs out directly: it closes the panel, raises logoutRequested, and resets
		// the highlight to 0.
		if (ctgUIHelper.RedSuperSmallButtonOff ("Logout", false, true, r) || use) {
			PlayButtonPress ();
			drawOptions = false;
			logoutRequested = true;
			use = false;
			optionHighlight = 0;
		}

		

		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Same pattern as OptionsLogout, but a press raises leaveRoom instead of logoutRequested.
	/// </summary>
	void OptionsExit(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);
		
		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Exit to Main Menu", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		use = JoystickRight ();
		
		if (optionHighlight == optionCurrentID && joystick.AButtonPressed ()) {
			use = true;
		}
		
		if (ctgUIHelper.RedSuperSmallButtonOff ("Exit", false, true, r) || use) {
			PlayButtonPress ();
			drawOptions = false;
			leaveRoom = true;
			use = false;
			optionHighlight = 0;
		}
		
		
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Shows one button per entry in chaseCamArray, with the saved speed from PlayerPrefs
	/// "chaseCamSpeed" (2 if no speed is stored) highlighted.
	/// </summary>
	void OptionsChaseCamera(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Chase Cam Speed", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		float chaseCamSpeed = PlayerPrefs.GetFloat ("chaseCamSpeed", 2);
		int current = 0;
		int selectLeft = 0;

		// Finds the index of the saved speed so joystick moves can step from it; if no entry
		// matches, current stays 0 and moves start from the first entry.
		for (int i = 0; i < chaseCamArray.Length; i++) {
			if (chaseCamArray [i] == chaseCamSpeed) {
				current = i;
				break;
			}
		}
		
		for (int i = 0; i < chaseCamArray.Length; i++) {
			
			if (i > 0) {
				GUILayout.Space (10 * xScale);
			}
			
			float c = chaseCamArray [i];
			
			// Both joystick checks run inside the loop, so each button compares its own index with
			// the target. For example, with the saved speed at index 1, left clamps to 0 and only
			// button 0 sets use. At the ends the clamp lands on the current index, and the current
			// value is applied again.
			if (JoystickLeft ()) {
				selectLeft = Mathf.Clamp (current - 1, 0, chaseCamArray.Length - 1);
				if (selectLeft == i) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}
			if (JoystickRight ()) {
				selectLeft = Mathf.Clamp (current + 1, 0, chaseCamArray.Length - 1);
				if (selectLeft == i) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}

			// Speeds are shown with no decimals, and the value 100 is shown as "Lock" instead of a
			// number.
			string text = c.ToString ("0");
			if (text == "100") {
				text = "Lock";
			}
			// A pending joystick selection skips the highlighted-button branch, so the current
			// button can still be applied through the else branch.
			if (c == chaseCamSpeed && !use) {
				ctgUIHelper.BlueSuperSmallButtonOn (text, r);
			} else if (ctgUIHelper.BlueSuperSmallButtonOff (text, false, r) || use) {
				PlayButtonPress ();
				
				// The speed is handed to ctgCamera only when a main camera exists. The highlight
				// on the next pass is read back from PlayerPrefs, not set here.
				Camera cam = Camera.main;
				if (cam != null) {
					ctgCamera ctgCamera = cam.GetComponent<ctgCamera> ();
					ctgCamera.UpdateChaseCamSpeed (c);
					use = false;
				}
			}
		}

		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Shows one button per graphicsTextArray entry. Button i stands for quality level i + 2, so
	/// the first label is level 2.
	/// </summary>
	void OptionsGraphicsQuality(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Graphics Quality", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		int current = QualitySettings.GetQualityLevel();
		int selectLeft = 0;

		for (int i = 0; i < graphicsTextArray.Length; i++) {

			if (i > 0) {
				GUILayout.Space (10 * xScale);
			}

			int select = i + 2;
			
			if (JoystickLeft ()) {
				// The clamp bounds 2 and 5 match indices 0 to 3 of graphicsTextArray, so they must
				// change if the array's length changes. For example, at level 3 a left move gives
				// 2 and selects button 0; at level 0 a right move clamps to 2, also button 0.
				selectLeft = Mathf.Clamp (current - 1, 2, 5);
				if (selectLeft == select) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}

			if (JoystickRight ()) {
				selectLeft = Mathf.Clamp (current + 1, 2, 5);
				if (selectLeft == select) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}

			if (select == current && !use) {
				ctgUIHelper.BlueSuperSmallButtonOn (graphicsTextArray [i], r);
			} else if (ctgUIHelper.BlueSuperSmallButtonOff (graphicsTextArray [i], false, r) || use) {
				PlayButtonPress ();
				// The level takes effect at once and is saved under "QualityLevel" so it can be
				// restored later.
				QualitySettings.SetQualityLevel (select);
				PlayerPrefs.SetInt ("QualityLevel", select);
				use = false;
			}
		}
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Shows one button per scaleArray entry, highlighting the one equal to PlayerPrefs
	/// "scaleFactor". The fallback of -1 matches the "auto" entry whenever the array holds -1.
	/// </summary>
	void OptionsUIScaling (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {

		bool use = false;

		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("UI Scaling", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);

		float scaleFactor = PlayerPrefs.GetFloat ("scaleFactor", -1);

		int current = 0;
		int selectLeft = 0;

		for (int i = 0; i < scaleArray.Length; i++) {
			if (scaleArray [i] == scaleFactor) {
				current = i;
				break;
			}
		}

		for (int i = 0; i < scaleArray.Length; i++) {

			if (i > 0) {
				GUILayout.Space (10 * xScale);
			}

			float c = scaleArray [i];

			if (JoystickLeft ()) {
				selectLeft = Mathf.Clamp (current - 1, 0, scaleArray.Length - 1);
				if (selectLeft == i) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}
			if (JoystickRight ()) {
				selectLeft = Mathf.Clamp (current + 1, 0, scaleArray.Length - 1);
				if (selectLeft == i) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}

			// Positive factors show two decimals, so 1.5 reads "1.50"; any negative entry is
			// labelled "auto".
			string text = c.ToString ("0.00");
			if (c < 0) {
				text = "auto";
			}
			if (c == scaleFactor && !use) {
				ctgUIHelper.BlueSuperSmallButtonOn (text, r);
			} else if (ctgUIHelper.BlueSuperSmallButtonOff (text, false, r) || use) {
				PlayButtonPress ();
				// The scale is applied and handled by ctgUIHelper.UpdateScale; this method stores
				// nothing itself.
				ctgUIHelper.UpdateScale (c);
				use = false;
			}
		}

		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Lets the user pick a TV margin level from adjustArray. In startupMode it draws bare, larger
	/// buttons with wider spacing and no row group or label, so the caller must supply the
	/// surrounding layout.
	/// </summary>
	public void OptionsAdjustForTV (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r, bool startupMode) {

		bool use = false;
	
		if (!startupMode) {
			GUILayout.BeginHorizontal ();
			GUILayout.Space (hspace);
			JoyOption ();
			ctgUIHelper.GUILayoutLabel ("Adjust GUI for TV", header, GUILayout.Width (labelWidth));
			GUILayout.Space (bspace);
		} else {
			// Setting optionHighlight and optionCurrentID both to 0 makes them equal, giving this
			// lone row the gamepad highlight during startup.
			JoyOption();
			optionHighlight = 0;
			optionCurrentID = 0;
			GUI.color = Color.white;
		}

		int current = ctgUIHelper.TVAdjust;
		int selectLeft = 0;
		
		for (int i = 0; i < adjustArray.Length; i++) {
			
			if (i > 0) {
				if (!startupMode) {
					GUILayout.Space (10 * xScale);
				} else {
					GUILayout.Space (40 * xScale);
				}

			}
			
			int select = i;
			
			if (JoystickLeft ()) {
				// The clamp range 0 to 4 assumes adjustArray has five entries; for example, at
				// level 4 a right move stays at 4.
				selectLeft = Mathf.Clamp (current - 1, 0, 4);
				if (selectLeft == select) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}
			
			if (JoystickRight ()) {
				selectLeft = Mathf.Clamp (current + 1, 0, 4);
				if (selectLeft == select) {
					joystickDelayLeft = joystickDelay;
					use = true;
				}
			}

			GUIStyle onButton = ctgUIHelper.superSmallButtonOn;
			GUIStyle offButton = ctgUIHelper.superSmallButtonOff;
			if (startupMode) {
				onButton = ctgUIHelper.smallButtonOn;
				offButton = ctgUIHelper.smallButtonOff;
			}
			
			if (select == current && !use) {
				// The return value of the highlighted button is ignored, so clicking the current
				// level does nothing.
				ctgUIHelper.BlueButton (adjustArray [i], onButton, true, r);
			} else if (ctgUIHelper.BlueButton (adjustArray [i], offButton, true, r) || use) {
				PlayButtonPress ();
				// The choice is saved under "adjustForTV" and the margins are recomputed. Then the
				// scene's UI builder, if there is one, is rebuilt so the skinned interface picks
				// up the new margins.
				PlayerPrefs.SetInt ("adjustForTV", select);
				ctgUIHelper.TVAdjust = select;
				ctgUIHelper.SetMasterMargins ();
				// This local uiBuilder hides the field of the same name used by the skinning panel
				// and is looked up from the scene on each click.
				ctgUIBuilder uiBuilder = ctgUIBuilder.GetSceneUIBuilder ();
				if (uiBuilder != null) {
					uiBuilder.Initialize ();
				}
				use = false;
			}
		}

		// The group is closed only when it was opened above, which keeps Begin and End balanced in
		// both modes.
		if (!startupMode) {
			GUILayout.FlexibleSpace ();
			GUILayout.EndHorizontal ();
		}
	}
	/// <summary>
	/// Off/On toggle for anti-aliasing. The stored "cameraAntiAlias" value (0 if not stored) picks
	/// the highlighted button, and a choice goes to ctgCamera.SetAntiAlias.
	/// </summary>
	void OptionsAntiAlias (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Anti-Aliasing", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		int value = PlayerPrefs.GetInt ("cameraAntiAlias");
		
		if (value == 1) {
			
			// use is reassigned before each button, so joystick left can only trigger Off and
			// joystick right only On.
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("Off", false, r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetAntiAlias (0);
				use = false;
			}

			GUILayout.Space (10 * xScale);

			use = JoystickRight ();

			// The highlighted button still returns clicks here, so pressing the active choice
			// applies the same value again.
			if (ctgUIHelper.BlueSuperSmallButtonOn ("On", r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetAntiAlias (1);
				use = false;
			}
		} else {

			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("Off", r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetAntiAlias (0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();

			if (ctgUIHelper.BlueSuperSmallButtonOff ("On", false, r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetAntiAlias (1);
				use = false;
			}
		}
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Same two-branch toggle as anti-aliasing, driven by the stored "cameraBloom" value and
	/// applied through ctgCamera.SetBloom.
	/// </summary>
	void OptionsBloom (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Bloom", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		int value = PlayerPrefs.GetInt ("cameraBloom");
		
		if (value == 1) {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("Off", false, r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetBloom (0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("On", r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetBloom (1);
				use = false;
			}
		} else {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("Off", r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetBloom (0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("On", false, r) || use) {
				PlayButtonPress ();
				ctgCamera ctgCamera = Camera.main.GetComponent<ctgCamera> ();
				ctgCamera.SetBloom (1);
				use = false;
			}
		}
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Off/On toggle whose state lives in the drawPlanetAtmosphere field and is saved as 1 or 0.
	/// The two branches differ only in which button is drawn highlighted.
	/// </summary>
	void OptionsAtmosphere (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Planet Atmosphere", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		if (drawPlanetAtmosphere) {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("Off", false, r) || use) {
				PlayButtonPress ();
				drawPlanetAtmosphere = false;
				PlayerPrefs.SetInt ("drawPlanetAtmosphere", 0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("On", r) || use) {
				PlayButtonPress ();
				drawPlanetAtmosphere = true;
				PlayerPrefs.SetInt ("drawPlanetAtmosphere", 1);
				use = false;
			}
		} else {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("Off", r) || use) {
				PlayButtonPress ();
				drawPlanetAtmosphere = false;
				PlayerPrefs.SetInt ("drawPlanetAtmosphere", 0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("On", false, r) || use) {
				PlayButtonPress ();
				drawPlanetAtmosphere = true;
				PlayerPrefs.SetInt ("drawPlanetAtmosphere", 1);
				use = false;
			}
		}
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Same toggle pattern for the on-screen joystick: the field drawThumbControls holds the state,
	/// and PlayerPrefs "drawThumbControls" saves it as 1 or 0.
	/// </summary>
	void OptionsThumbControl (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("On Screen Joystick", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		if (drawThumbControls) {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("Off", false, r) || use) {
				PlayButtonPress ();
				drawThumbControls = false;
				PlayerPrefs.SetInt ("drawThumbControls", 0);
				use = false;
			}

			GUILayout.Space (10 * xScale);

			use = JoystickRight ();

			if (ctgUIHelper.BlueSuperSmallButtonOn ("On", r) || use) {
				PlayButtonPress ();
				drawThumbControls = true;
				PlayerPrefs.SetInt ("drawThumbControls", 1);
				use = false;
			}
		} else {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("Off", r) || use) {
				PlayButtonPress ();
				drawThumbControls = false;
				PlayerPrefs.SetInt ("drawThumbControls", 0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("On", false, r) || use) {
				PlayButtonPress ();
				drawThumbControls = true;
				PlayerPrefs.SetInt ("drawThumbControls", 1);
				use = false;
			}
		}
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Y inversion is held as a sign: 1 means not inverted ("Off") and -1 means inverted ("On"),
	/// and the same value is saved under "HelmYAxis".
	/// </summary>
	void OptionsHelmAxis (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Y Invert (Flying)", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		// Any value below 1 counts as inverted, so a stored 0 also shows "On" highlighted until
		// the user picks a side.
		if (helmYAxis < 1) {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("Off", false, r) || use) {
				PlayButtonPress ();
				helmYAxis = 1;
				PlayerPrefs.SetInt ("HelmYAxis", 1);
				use = false;
			}

			GUILayout.Space (10 * xScale);

			use = JoystickRight ();

			if (ctgUIHelper.BlueSuperSmallButtonOn ("On", r) || use) {
				PlayButtonPress ();
				helmYAxis = -1;
				PlayerPrefs.SetInt ("HelmYAxis", -1);
				use = false;
			}
		} else {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("Off", r) || use) {
				PlayButtonPress ();
				helmYAxis = 1;
				PlayerPrefs.SetInt ("HelmYAxis", 1);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("On", false, r) || use) {
				PlayButtonPress ();
				helmYAxis = -1;
				PlayerPrefs.SetInt ("HelmYAxis", -1);
				use = false;
			}
		}
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
	/// <summary>
	/// Off/On toggle where any lockChaseCam above 0 counts as locked; picking a side stores exactly
	/// 0 or 1 in both the field and PlayerPrefs "lockChaseCam".
	/// </summary>
	void OptionsLockChaseCam (float hspace, float bspace, GUIStyle header, float labelWidth, Rect r) {
		
		float temp = 0;
		float joy = 0;
		bool use = false;
		
		GUILayout.BeginHorizontal ();
		GUILayout.Space (hspace);

		JoyOption ();
		ctgUIHelper.GUILayoutLabel ("Lock Chase Cam", header, GUILayout.Width (labelWidth));
		GUILayout.Space (bspace);
		
		if (lockChaseCam > 0) {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("Off", false, r) || use) {
				PlayButtonPress ();
				lockChaseCam = 0;
				PlayerPrefs.SetInt ("lockChaseCam", 0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("On", r) || use) {
				PlayButtonPress ();
				lockChaseCam = 1;
				PlayerPrefs.SetInt ("lockChaseCam", 1);
				use = false;
			}
		} else {
			
			use = JoystickLeft ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOn ("Off", r) || use) {
				PlayButtonPress ();
				lockChaseCam = 0;
				PlayerPrefs.SetInt ("lockChaseCam", 0);
				use = false;
			}
			
			GUILayout.Space (10 * xScale);
			
			use = JoystickRight ();
			
			if (ctgUIHelper.BlueSuperSmallButtonOff ("On", false, r) || use) {
				PlayButtonPress ();
				lockChaseCam = 1;
				PlayerPrefs.SetInt ("lockChaseCam", 1);
				use = false;
			}
		}
		
		GUILayout.FlexibleSpace ();
		GUILayout.EndHorizontal ();
	}
}
