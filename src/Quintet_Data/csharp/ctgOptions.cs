/*
 * Draws rows of an options menu with Unity's immediate-mode GUILayout, and each row method runs on
 * every GUI pass. A row opens a horizontal group, indents by hspace, calls JoyOption, draws a
 * fixed-width label and then a set of choice buttons, with the current choice in the "On" style. A
 * choice is applied when its button is clicked or when the JoystickLeft or JoystickRight check
 * picks it. The choice then goes to PlayerPrefs, the joystick object, ctgAudio, ctgUIHelper or
 * ctgGlobal, or is returned to the caller. The rows share xScale for spacing and
 * joystickDelayLeft, joystickDelay, optionHighlight and drawOptions with the rest of the class.
 */
using UnityEngine;


public partial class ctgOptions : MonoBehaviour {

	/// <summary>
	/// Shows the turret Y-invert setting as an Off/On pair, where tacticalYAxis holds 1 for Off and
	/// -1 for On. The same value is written to the "TacticalYAxis" preference so it persists.
	/// </summary>
	private void OptionsTacticalAxis(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		float yes = 0.0f;
		float no = 0.0f;
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Y Invert (Turret)", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		// Any value below 1, including 0, draws On as the selected button. Both branches apply the
		// same actions: the left input or an Off click stores 1, and the right input or an On
		// click stores -1. If both inputs are true in one pass, the right-hand block runs last and
		// -1 is kept.
		if(tacticalYAxis < 1)
		{
			joyAction = JoystickLeft();
			// The button call comes before joyAction in the || so the button is still drawn on
			// passes where the joystick input is true. With the operands swapped, short-circuiting
			// would skip drawing it on those passes.
			if(ctgUIHelper.BlueSuperSmallButtonOff("Off", false, r) ||	joyAction)
			{
				PlayButtonPress();
				tacticalYAxis = 1;
				PlayerPrefs.SetInt("TacticalYAxis", 1);
				joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOn("On", r) || joyAction)
			{
				PlayButtonPress();
				tacticalYAxis = -1;
				PlayerPrefs.SetInt("TacticalYAxis", -1);
                joyAction = false;
			}
		} 
		else
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOn("Off", r) || joyAction)
			{
				PlayButtonPress();
				tacticalYAxis = 1;
				PlayerPrefs.SetInt("TacticalYAxis", 1);
                joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOff("On", false, r) || joyAction)
			{
				PlayButtonPress();
				tacticalYAxis = -1;
				PlayerPrefs.SetInt("TacticalYAxis", -1);
                joyAction = false;
			}
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}


    /// <summary>
    /// Shows one button per entry of deadZoneArray and applies the chosen value through
    /// joystick.SetDeadZone. Left and right joystick input step one entry down or up from the
    /// current value.
    /// </summary>
    private void OptionsJoystickDeadzone(float hspace, float bspace, UnityEngine.GUIStyle header, float labelWidth, UnityEngine.Rect r)
    {
        bool joyAction = false;

        GUILayout.BeginHorizontal();
        GUILayout.Space(hspace);

        JoyOption();

        ctgUIHelper.GUILayoutLabel("Joystick Deadzone", header, GUILayout.Width(labelWidth));
        GUILayout.Space(bspace);

        // Looks up the current dead zone by exact float equality. If the value is not in the
        // array, cIndex stays 0, no button is drawn as selected, and a right step goes to entry 1.
        float cActual = joystick.joystickDeadZone;
        int cIndex = 0;
        int newIndex = 0;

        for (int j = 0; j < deadZoneArray.Length; j++)
        {
            if (deadZoneArray[j] == cActual)
            {
                cIndex = j;
                break;
            }
        }

        // The neighbour index is recomputed inside the loop, and only the button whose index
        // equals it gets joyAction set. For example, with the current value at entry 2, a left
        // input matches i == 1 and applies entry 1. At entry 0, a left input clamps to 0, so entry
        // 0 is re-applied with its own value. JoystickLeft and JoystickRight are evaluated again
        // for each button, after any earlier iteration has already reset joystickDelayLeft.
        for (int i = 0; i < deadZoneArray.Length; i++)
        {
            if (i > 0)
                GUILayout.Space(10.0f * xScale);

            float cValue = deadZoneArray[i];

            if (JoystickLeft())
            {
                newIndex = Mathf.Clamp(cIndex - 1, 0, deadZoneArray.Length - 1);

                if (newIndex == i)
                {
                    joystickDelayLeft = joystickDelay;
                    joyAction = true;
                }
            }

            if (JoystickRight())
            {
                newIndex = Mathf.Clamp(cIndex + 1, 0, deadZoneArray.Length - 1);

                if (newIndex == i)
                {
                    joystickDelayLeft = joystickDelay;
                    joyAction = true;
                }
            }

            // Formats with two decimals, so 0.2 is shown as "0.20".
            string cString = cValue.ToString("0.00");

            // A matched button is forced into the else branch even though it may be the current
            // value, so the joystick step is applied. joyAction is cleared afterwards so the
            // buttons drawn later in the loop are not applied too.
            if (cValue == cActual && !joyAction)
                ctgUIHelper.BlueSuperSmallButtonOn(cString, r);
            else if (ctgUIHelper.BlueSuperSmallButtonOff(cString, false, r) || joyAction)
            {
                PlayButtonPress();
                joystick.SetDeadZone(cValue);
                joyAction = false;
            }

        }


        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Shows an editable text field for the joystick rectangle override, read from the
    /// "overrideJoystickRect" preference with an empty default. Unlike the other rows it does not
    /// call JoyOption and takes no joystick input.
    /// </summary>
    private void OptionsJoystickLocation(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(hspace);

        ctgUIHelper.GUILayoutLabel("Joystick (X,Y,W,H)", header, GUILayout.Width(labelWidth));

        GUILayout.Space(20.0f * xScale);

        // The field is refilled from the stored preference on every pass, and this method never
        // writes that key itself. So the text shown on the next pass depends on what
        // SetJoystickOverride does with the new string.
        string rText = PlayerPrefs.GetString("overrideJoystickRect", string.Empty);
        string rTextNew    = TextField(rText, ctgUIHelper.largeTextField, 500 * xScale, r, "txtJoystickLocation");

        if (rTextNew != rText)
        {
            ctgUIHelper.SetJoystickOverride(rTextNew);
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Works like OptionsJoystickDeadzone, but reads joystick.joystickDeadZoneRoll and applies
    /// through SetDeadZoneRoll. It uses the same deadZoneArray, so both rows offer the same steps.
    /// </summary>
    private void OptionsJoystickDeadzoneRoll(float hspace, float bspace, UnityEngine.GUIStyle header, float labelWidth, UnityEngine.Rect r)
    {
        bool joyAction = false;

        GUILayout.BeginHorizontal();
        GUILayout.Space(hspace);

        JoyOption();

        ctgUIHelper.GUILayoutLabel("Roll Deadzone", header, GUILayout.Width(labelWidth));
        GUILayout.Space(bspace);

        float cActual = joystick.joystickDeadZoneRoll;
        int cIndex = 0;
        int newIndex = 0;

        // An exact float match picks the current entry, and cIndex stays 0 when nothing matches.
        for (int j = 0; j < deadZoneArray.Length; j++)
        {
            if (deadZoneArray[j] == cActual)
            {
                cIndex = j;
                break;
            }
        }

        for (int i = 0; i < deadZoneArray.Length; i++)
        {
            if (i > 0)
                GUILayout.Space(10.0f * xScale);

            float cValue = deadZoneArray[i];

            if (JoystickLeft())
            {
                newIndex = Mathf.Clamp(cIndex - 1, 0, deadZoneArray.Length - 1);

                if (newIndex == i)
                {
                    joystickDelayLeft = joystickDelay;
                    joyAction = true;
                }
            }

            if (JoystickRight())
            {
                newIndex = Mathf.Clamp(cIndex + 1, 0, deadZoneArray.Length - 1);

                if (newIndex == i)
                {
                    joystickDelayLeft = joystickDelay;
                    joyAction = true;
                }
            }

            string cString = cValue.ToString("0.00");

            // Reaching the else branch on a joystick step re-applies the neighbour value, then
            // joyAction is cleared so only that one button is applied.
            if (cValue == cActual && !joyAction)
                ctgUIHelper.BlueSuperSmallButtonOn(cString, r);
            else if (ctgUIHelper.BlueSuperSmallButtonOff(cString, false, r) || joyAction)
            {
                PlayButtonPress();
                joystick.SetDeadZoneRoll(cValue);
                joyAction = false;
            }

        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
    }

	/// <summary>
	/// Draws a labelled action button and returns true on a click or when joyPress is set. The
	/// caller performs the action. The row does no work of its own beyond playing the press sound.
	/// </summary>
	private bool OptionsButton(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r, string label, string buttonText)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		JoyOption();
		ctgUIHelper.GUILayoutLabel(label, header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		if(ctgUIHelper.BlueSmallButtonOff(buttonText) || joyPress) 
		{
			PlayButtonPress();
			// The early return still closes the horizontal group, skipping only the FlexibleSpace,
			// so GUILayout's Begin/End calls stay balanced.
			GUILayout.EndHorizontal();
			return true;
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		return false;
	}
	
	/// <summary>
	/// Same as OptionsButton but with the red button style. It closes the group before its early
	/// return for the same balance reason.
	/// </summary>
	private bool OptionsButtonRed(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r, string label, string buttonText)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		JoyOption();
		ctgUIHelper.GUILayoutLabel(label, header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		if(ctgUIHelper.RedSmallButtonOff(buttonText,false) || joyPress) 
		{
			PlayButtonPress();
			GUILayout.EndHorizontal();
			return true;
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		return false;
	}
	
	/// <summary>
	/// With an empty prefName, the chosen value is only returned and nothing is written to
	/// PlayerPrefs.
	/// </summary>
	private int OptionsYesNo(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r, int currentValue, string label)
	{
		return OptionsYesNo(hspace, bspace, header, labelWidth, r, currentValue, label, string.Empty);
	}
	
	/// <summary>
	/// Uses "No" and "Yes" as the two button captions.
	/// </summary>
	private int OptionsYesNo(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r, int currentValue, string label, string prefName)
	{
		return OptionsYesNo(hspace, bspace, header, labelWidth, r, currentValue, label, prefName, "No", "Yes");
	}
	
	
	/// <summary>
	/// Any currentValue above 0 counts as yes. The method returns 0 or 1 when a choice is made, and
	/// otherwise returns currentValue unchanged, so a stored 2 comes back as 2. The caller must
	/// keep the returned value. Nothing here changes its own argument.
	/// </summary>
	private int OptionsYesNo(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r, int currentValue, string label, string prefName, string no, string yes)
	{
		int newVal = currentValue;
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		JoyOption();
		ctgUIHelper.GUILayoutLabel(label, header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		// The two branches differ only in which button is drawn as selected. A left input always
		// means no and a right input always means yes, and if both are true in one pass the yes
		// assignment runs last and wins.
		if(currentValue > 0)
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOff(no, false, r) || joyAction)
			{
				PlayButtonPress();
				// The preference is written only when a name was given. It is stored as 0 or 1,
				// matching the returned value.
				if(prefName != string.Empty)
					UnityEngine.PlayerPrefs.SetInt(prefName, 0);
                joyAction = false;
				newVal = 0;
			}	
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOn(yes, r) || joyAction)
			{
				PlayButtonPress();
				if(prefName != string.Empty)
					UnityEngine.PlayerPrefs.SetInt(prefName, 1);
                joyAction = false;
				newVal = 1;
			}
		} 
		else
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOn(no, r) || joyAction)
			{
				PlayButtonPress();
				if(prefName != string.Empty)
					UnityEngine.PlayerPrefs.SetInt(prefName, 0);
                joyAction = false;
				newVal = 0;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOff(yes, false, r) || joyAction)
			{
				PlayButtonPress();
				if(prefName != string.Empty)
					UnityEngine.PlayerPrefs.SetInt(prefName, 1);
                joyAction = false;
				newVal = 1;
			}
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		return newVal;
	}
	
	/// <summary>
	/// Shows the joystick on/off toggle from joystick.joystickEnabled and applies choices through
	/// SetJoystick. Clicking the already selected button calls SetJoystick again with the same
	/// value.
	/// </summary>
	private void OptionsJoystick(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		float yes = 0.0f;
		float no = 0.0f;
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Joystick Enabled", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		if(joystick.joystickEnabled)
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOff("No", false, r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystick(false);
                joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOn("Yes", r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystick(true);
                joyAction = false;
			}
		} 
		else
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOn("No", r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystick(false);
                joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOff("Yes", false, r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystick(true);
                joyAction = false;
			}
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Shows the thrust input mode, where joystick.joystickThrust 1 means Axis. Any other value
	/// shows Button as selected, and choices are applied as 0 or 1 through SetJoystickThrust.
	/// </summary>
	private void OptionsJoystickThrust(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		float yes = 0.0f;
		float no = 0.0f;
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Joystick Thrust", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		if(joystick.joystickThrust == 1)
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOff("Button", false, r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystickThrust(0);
                joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOn("Axis", r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystickThrust(1);
                joyAction = false;
			}
		} 
		else
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOn("Button", r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystickThrust(0);
                joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOff("Axis", false, r) || joyAction)
			{
				PlayButtonPress();
                joystick.SetJoystickThrust(1);
                joyAction = false;
			}
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}

	
	private void OptionsFullScreen(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		float yes = 0.0f;
		float no = 0.0f;
		bool joyAction = false;
		// Screen.fullScreen is read once, so the selected button reflects the state at the start
		// of this pass, even if a click here changes it.
		bool isFullScreen = Screen.fullScreen;

		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Fullscreen Mode", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		if(!isFullScreen)
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOn("Off", r) || joyAction)
			{
				PlayButtonPress();
				ctgGlobal.SetWindow();
				joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOff("On", false, r) || joyAction)
			{
				PlayButtonPress();
				ctgGlobal.SetFullScreen();
				joyAction = false;
			}
		} 
		else
		{
			joyAction = JoystickLeft();
			if(ctgUIHelper.BlueSuperSmallButtonOff("Off", false, r) || joyAction)
			{
				PlayButtonPress();
				ctgGlobal.SetWindow();
				joyAction = false;
			}
			GUILayout.Space(10.0f*xScale);
			joyAction = JoystickRight();
			if(ctgUIHelper.BlueSuperSmallButtonOn("On", r) || joyAction)
			{
				PlayButtonPress();
				ctgGlobal.SetFullScreen();
				joyAction = false;
			}
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Marks the menu as quitting, asks ctgGlobal to quit, and starts the countdown by loading
	/// quitDelayLeft from quitDelay.
	/// </summary>
	public void QuitIt()
	{
		
		isQuiting = true;
        ctgGlobal.Quit();
		quitDelayLeft = quitDelay;
		
	}
	
	/// <summary>
	/// A single red Quit button. There is no left choice, so only the right input, the A button or
	/// a click triggers it.
	/// </summary>
	private void OptionsQuit(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		float yes = 0.0f;
		float no = 0.0f;
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Quit Quintet", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		
		joyAction = JoystickRight();
		// The A button counts only while this row is the highlighted option, so pressing A on
		// another row does not quit.
		if(optionHighlight == optionCurrentID && joystick.AButtonPressed())
			joyAction = true;
			
		if(ctgUIHelper.RedSuperSmallButtonOff("Quit", false, true, r) || joyAction)
		{
			PlayButtonPress();
			// Closes the options menu and resets the highlight to the first row before QuitIt
			// runs.
			drawOptions = false;
			optionHighlight = 0;
			joyAction = false;
			QuitIt();
		}
    
    
			
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Shows one button per entry of languageArray and applies the choice through
	/// ctgUIHelper.SetLanguage. It steps by index with the joystick like the dead-zone rows.
	/// </summary>
	private void OptionsLanguage(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Language", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		int cIndex = 0;
		int newIndex = 0;
		
		// No break here, so if a language appears twice the last match wins. If none matches,
		// cIndex stays 0.
		for(int j = 0; j < languageArray.Length; j++)
		{
			if(ctgUIHelper.language == languageArray[j])
			{
				cIndex = j;
			}
		}
		
		for(int i = 0; i < languageArray.Length; i++)
		{
			if(i > 0)
				GUILayout.Space(10.0f*xScale);
			
			int cValue = i;
			
			
			if(JoystickLeft())
			{
				newIndex = Mathf.Clamp(cIndex - 1, 0, languageArray.Length - 1);
				
				if(newIndex == cValue)
				{
					joystickDelayLeft = joystickDelay;
					joyAction = true;
				}
			}
			
			if(JoystickRight())
			{
				newIndex = Mathf.Clamp(cIndex + 1, 0, languageArray.Length - 1);
				
				if(newIndex == cValue)
				{
					joystickDelayLeft = joystickDelay;
					joyAction = true;
				}
			}
			
			// Indices are compared instead of floats, so the selected button is exact. A joystick
			// step re-applies the neighbour language and then clears joyAction so no later button
			// is applied.
			if(cValue == cIndex && !joyAction)
				ctgUIHelper.BlueSuperSmallButtonOn(languageArray[i], r);
			else if(ctgUIHelper.BlueSuperSmallButtonOff(languageArray[i], false, r) || joyAction)
			{
				PlayButtonPress();
				ctgUIHelper.SetLanguage(languageArray[i]);
				joyAction = false;
			}
			
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Button i stands for music volume i * 0.25, so buttons 0 to 4 give 0, 0.25, 0.5, 0.75 and 1.
	/// The stored volume is read from ctgAudio and written back through SetMusicVolume.
	/// </summary>
	private void OptionsMusic(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		float musicSetting = 0.0f;
		float newMusicSetting = 0.0f;
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Music", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		musicSetting = ctgAudio.GetMusicVolume();
		newMusicSetting = -1.0f;
		
		for(int i = 0; i < soundTextArray.Length; i++)
		{
			if(i > 0)
				GUILayout.Space(10.0f*xScale);
			
			// Multiples of 0.25 are exact in binary floating point, so the == tests below are
			// reliable for those steps. A stored volume off the grid, such as 0.3, highlights no
			// button, and its joystick neighbour 0.05 matches none either.
			float volume = i*.25f;
			
			if(JoystickLeft())
			{
				// The step is clamped to [0, 1]. For example, 0.5 with a left input gives 0.25,
				// which matches button 1 and applies 0.25. A left input at 0 stays at 0 and
				// re-applies it.
				newMusicSetting = Mathf.Clamp(musicSetting - 0.25f, 0.0f, 1.0f);
				
				if(newMusicSetting == volume)
				{
					joystickDelayLeft = joystickDelay;
					joyAction = true;
				}
			}
			
			if(JoystickRight())
			{
				newMusicSetting = Mathf.Clamp(musicSetting + 0.25f, 0.0f, 1.0f);
				
				if(newMusicSetting == volume)
				{
					joystickDelayLeft = joystickDelay;
					joyAction = true;
				}
			}
			
			if(volume == musicSetting && !joyAction)
				ctgUIHelper.BlueSuperSmallButtonOn(soundTextArray[i], r);
			else if(ctgUIHelper.BlueSuperSmallButtonOff(soundTextArray[i], false, r) || joyAction)
			{
				PlayButtonPress();
				ctgAudio.SetMusicVolume(volume);
				joyAction = false;
            }
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Same 0.25-step volume row as OptionsMusic, but reading and writing the sound effects volume
	/// through ctgAudio.
	/// </summary>
	private void OptionsSoundEffects(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
	{
		float sfxSetting = 0.0f;
		float newSfxSetting = 0.0f;
		bool joyAction = false;
		
		GUILayout.BeginHorizontal();
		GUILayout.Space(hspace);
		
		JoyOption();
		
		ctgUIHelper.GUILayoutLabel("Sound Effects", header, GUILayout.Width(labelWidth));
		GUILayout.Space(bspace);
		
		sfxSetting = ctgAudio.GetSoundEffectsVolume();
		
		for(int i = 0; i < soundTextArray.Length; i++)
		{
			if(i > 0)
				GUILayout.Space(10.0f*xScale);
			
			float volume = i*.25f;
			
			if(JoystickLeft())
			{
				newSfxSetting = Mathf.Clamp(sfxSetting - 0.25f, 0.0f, 1.0f);
				
				if(newSfxSetting == volume)
				{
					joystickDelayLeft = joystickDelay;
					joyAction = true;
				}
			}
			
			if(JoystickRight())
			{
				newSfxSetting = Mathf.Clamp(sfxSetting + 0.25f, 0.0f, 1.0f);
				
				if(newSfxSetting == volume)
				{
					joystickDelayLeft = joystickDelay;
					joyAction = true;
				}
			}
			
			// A button is drawn as selected only when its step equals the stored volume exactly
			// and no joystick step chose it this pass.
			if(volume == sfxSetting && !joyAction)
				ctgUIHelper.BlueSuperSmallButtonOn(soundTextArray[i], r);
			else if(ctgUIHelper.BlueSuperSmallButtonOff(soundTextArray[i], false, r) || joyAction)
			{
				PlayButtonPress();
				ctgAudio.SetSoundEffectsVolume(volume);
				joyAction = false;
            }
		}
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
	}

    /// <summary>
    /// Same 0.25-step volume row as OptionsMusic, but reading and writing the voice chat volume
    /// through ctgAudio.
    /// </summary>
    private void OptionsVoiceChatVolume(float hspace, float bspace, GUIStyle header, float labelWidth, Rect r)
    {
        float voiceChatVolumeSetting = 0.0f;
        float newVoiceChatVolumeSeeting = 0.0f;
        bool joyAction = false;

        GUILayout.BeginHorizontal();
        GUILayout.Space(hspace);

        JoyOption();

        ctgUIHelper.GUILayoutLabel("Voice Chat Volume", header, GUILayout.Width(labelWidth));
        GUILayout.Space(bspace);

        voiceChatVolumeSetting = ctgAudio.GetVoiceChatVolume();

        for (int i = 0; i < soundTextArray.Length; i++)
        {
            if (i > 0)
                GUILayout.Space(10.0f * xScale);

            float volume = i * .25f;

            if (JoystickLeft())
            {
                newVoiceChatVolumeSeeting = Mathf.Clamp(voiceChatVolumeSetting - 0.25f, 0.0f, 1.0f);

                if (newVoiceChatVolumeSeeting == volume)
                {
                    joystickDelayLeft = joystickDelay;
                    joyAction = true;
                }
            }

            if (JoystickRight())
            {
                newVoiceChatVolumeSeeting = Mathf.Clamp(voiceChatVolumeSetting + 0.25f, 0.0f, 1.0f);

                if (newVoiceChatVolumeSeeting == volume)
                {
                    joystickDelayLeft = joystickDelay;
                    joyAction = true;
                }
            }

            // Applying a step clears joyAction so no button drawn later in the loop is also
            // applied.
            if (volume == voiceChatVolumeSetting && !joyAction)
                ctgUIHelper.BlueSuperSmallButtonOn(soundTextArray[i], r);
            else if (ctgUIHelper.BlueSuperSmallButtonOff(soundTextArray[i], false, r) || joyAction)
            {
                PlayButtonPress();
                ctgAudio.SetVoiceChatVolume(volume);
                joyAction = false;
            }
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws a modal help window for the given game type over a dimmed screen, showing its name and
    /// captainHelp text. The OK button or the B button closes it through HideAll.
    /// </summary>
    void DrawScenarioHelp(ctgGameType currentGameType)
    {
        // With no game type there is nothing to show, so the flag is cleared and the window stops
        // being drawn on later passes.
        if (currentGameType == null)
        {
            drawScenarioHelp = false;
            return;
        }

        ctgUIHelper.BlackOut(0.5f);

        float windowWidth = 1000 * xScale;
        float windowHeight = 1000 * yScale;

        bool isPhone = false;
        // The window height is capped to the screen. For example, with yScale 1.2 on a
        // 1080-pixel-high screen, 1200 becomes 1080 and the window starts at y = 0.
        if (Screen.height < windowHeight)
        {
            windowHeight = Screen.height;
            isPhone = true;
        }

        Texture2D background = ctgUIHelper.roundedRectBlackOn;
        Color textColor = ctgUIHelper.colorBlue;

        GUIStyle center = new GUIStyle(ctgUIHelper.normalText);
        GUIStyle cText = ctgUIHelper.normalTextCentered;

        Color back = ctgUIHelper.colorBlue;
        back.a = 0.8f;

        // Centres the window. For example, Screen.width 1920 and windowWidth 1000 give x = 960 -
        // 500 = 460. Screen.width / 2 is integer division, so an odd width of 1921 also gives 960.
        Rect r = new Rect(Screen.width / 2 - windowWidth / 2, Screen.height / 2 - windowHeight / 2, windowWidth, windowHeight);

        // Tints only the background texture blue at 0.8 alpha, then resets GUI.color to white so
        // the text and buttons drawn afterwards are not tinted.
        GUI.color = back;
        GUI.DrawTexture(r, background);
        GUI.color = Color.white;

        GUILayout.BeginArea(r);

        GUILayout.Space(40.0f * yScale);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel(currentGameType.gameName + " Info", ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(40.0f * yScale);

        GUILayout.BeginHorizontal();
        GUILayout.Space(20.0f * xScale);
        ctgUIHelper.GUILayoutLabel(currentGameType.captainHelp, ctgUIHelper.normalText);
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();

        GUILayout.FlexibleSpace();

        // The button is evaluated before the B button check, so it is drawn on every pass.
        if (ctgUIHelper.GreenMediumButton("OK", r) || joystick.BButtonPressed())
        {
            PlayButtonPress();
            HideAll();
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        GUILayout.Space(40.0f * yScale);

        // Closes the BeginArea opened above. Every path after the null check reaches it, keeping
        // GUILayout balanced.
        GUILayout.EndArea();

    }
}
