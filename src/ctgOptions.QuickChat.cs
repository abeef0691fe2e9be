/*
 * Draws three modal overlay panels (a quick-chat macro picker, a keyboard-controls reference and a
 * feedback form) and runs a short asynchronous light-bridge pairing that fills eventScript. Each
 * Draw method is called within an immediate-mode GUI pass, repeating every frame it is shown; it
 * darkens the screen, centres a window scaled by xScale and yScale, and closes through HideAll.
 * The macro picker keeps qcSelected, qcColumn, qcRow and qcFound across frames so a joystick
 * highlight persists, and SendQuickChat turns a chosen "display|template" entry into a ship, local
 * or global chat message. The bridge setup is a chain: RequestMeetHue finds an address,
 * ProcessHueResponse starts RequestUserHue, and its reply builds meetHueResponseURL before
 * SetupHUESampleScript puts it into a resource template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ctgOptions : MonoBehaviour 
{
    /// <summary>
    /// Values follow declaration order, so ALL is 0 and CustomScenarios is 4.
    /// </summary>
    public enum ConsoleListType
    {
        ALL,
        Missions,
        BuiltIn,
        Yours,
        CustomScenarios
    }

    /// <summary>
    /// Draws the macro grid of five columns (All Ships, Helm, Tactical, Engineering, Science) and
    /// handles both mouse clicks and joystick navigation in the same pass.
    /// </summary>
    private void DrawQuickChat()
    {
        ShipConsole shipConsole = ShipConsole.GetSceneShipConsole();

        ctgInterface inter = currentInterface;
        ctgStats targetStats = null;
        GameObject currentTarget = null;
        if (inter != null)
        {
            // On the Captain console the captain's highlighted target wins; otherwise, or when it
            // is null, the console's current selection is used. targetStats stays null with no
            // interface or no target, which makes SendQuickChat fall back to the display text.
            if (shipConsole.currentPlayerConsole == ShipConsole.ConsoleType.Captain)
            {
                currentTarget = inter.captainHighlightedTarget;
            }
            if (currentTarget == null)
            {
                currentTarget = shipConsole.GetCurrentSelectedObject();
            }

            if (currentTarget != null)
            {
                targetStats = currentTarget.GetComponent<ctgStats>();
            }
        }


        // darken the background a bit
        ctgUIHelper.BlackOut(0.9f);


        float menuWidth = 1900f * xScale;
        float menuHeight = 1400f * yScale;

        // shrink the menu if the device is too small for it
        bool compressed = false;
        // Only the height is clamped. With yScale 1 on a 1080-pixel screen, 1400 exceeds 1080, so
        // the window becomes 1080 high and the top spacing and hint line are reduced to fit.
        if (Screen.height < menuHeight)
        {
            menuHeight = (float)Screen.height;
            compressed = true;
        }

        Texture2D backColour = ctgUIHelper.roundedRectBlackOn;
        Color border = ctgUIHelper.colorBlue;

        GUIStyle headerTextColouredHeading = new GUIStyle(ctgUIHelper.normalText);

        GUIStyle buttonNormalText = ctgUIHelper.normalTextCentered;
        Color inner = ctgUIHelper.colorBlue;
        inner.a = 0.8f;

        // Create a rectangle 
        Rect windowRect = new Rect((Screen.width / 2 - menuWidth / 2), (Screen.height / 2 - menuHeight / 2), menuWidth, menuHeight);

        // draw the background background
        GUI.color = inner;
        // The background is drawn in screen space before BeginArea; everything laid out after
        // BeginArea is positioned relative to windowRect.
        GUI.DrawTexture(windowRect, backColour, ScaleMode.StretchToFill);
        GUI.color = Color.white;

        // calculate some padding values
        float padding = 40f * xScale;
        float paddingVert = 6f * yScale;

        // set the GUIStyle padding
        headerTextColouredHeading.margin.left = (int)padding;

        // begin the vertical section
        GUILayout.BeginArea(windowRect);
        if (compressed == false)
        {
            GUILayout.Space(40f * yScale);
        }
        else
        {
            GUILayout.Space(20f * yScale);
        }

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("Macros", ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(10f * yScale);

        // The hint line is skipped when compressed and on OUYA, where selection is made with the
        // stick instead.
        if (compressed == false)
        {
            if (ctgGlobalVariables.IsOUYA())
            {
            }
            else
            {
                if (ctgGlobalVariables.IsMobileDevice())
                {
                    ctgUIHelper.GUILayoutLabel("<color=#888888>Tap on what to say:</color>", ctgUIHelper.normalTextCentered);
                    GUILayout.Space(30f * yScale);
                }
                else
                {
                    ctgUIHelper.GUILayoutLabel("<color=#888888>Click on what to say:</color>", ctgUIHelper.normalTextCentered);
                    GUILayout.Space(30f * yScale);
                }
            }
        }

        // Reset every frame; RenderList sets it back to true only when it draws the entry equal to
        // qcSelected with isOUYA set, and the check after EndArea relies on that.
        qcFound = false;

        float hzpadding = 50f * xScale;
        // Five equal columns share the width left after both side margins, e.g. with xScale 1:
        // (1900 - 2 * 50) / 5 = 360 per column.
        float btnWidth = (menuWidth - (hzpadding * 2f)) / 5f;

        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(hzpadding);

        GUIStyle headStyle = new GUIStyle(ctgUIHelper.normalText);
        GUI.color = Color.white;
        ctgUIHelper.GUILayoutLabel("All Ships", headStyle, GUILayout.Width(btnWidth));

        // Each console heading is tinted with that console's colour; GUI.color is reset to white
        // afterwards so the remaining controls are not tinted.
        GUI.color = UIHelper.HexToColor(UIHelper.GetConsoleColor("helm"));
        ctgUIHelper.GUILayoutLabel("Helm", headStyle, GUILayout.Width(btnWidth));

        GUI.color = UIHelper.HexToColor(UIHelper.GetConsoleColor("tactical"));
        ctgUIHelper.GUILayoutLabel("Tactical", headStyle, GUILayout.Width(btnWidth));

        GUI.color = UIHelper.HexToColor(UIHelper.GetConsoleColor("engineering"));
        ctgUIHelper.GUILayoutLabel("Engineering", headStyle, GUILayout.Width(btnWidth));

        GUI.color = UIHelper.HexToColor(UIHelper.GetConsoleColor("science"));
        ctgUIHelper.GUILayoutLabel("Science", headStyle, GUILayout.Width(btnWidth));

        GUI.color = Color.white;

        GUILayout.Space(hzpadding);
        GUILayout.EndHorizontal();

        GUILayout.Space(20f * yScale);

        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(hzpadding);

        GUIStyle btnStyle = new GUIStyle(ctgUIHelper.textButton);
        btnStyle.fixedWidth = btnWidth;
        btnStyle.alignment = TextAnchor.MiddleLeft;


        // All Ships is always drawn. A console the interface lacks gets a single N/A label of the
        // same width, so the five columns stay aligned.
        RenderList("All Ships", qcAll, 0, false, btnStyle, btnWidth, targetStats);
        string baseNotAvailable = "<color=#222222>N/A</color>";
        if (ShipConsole.HasConsole(inter, "helm") == false)
        {
            ctgUIHelper.GUILayoutLabel(baseNotAvailable, btnStyle, GUILayout.Width(btnWidth));
        }
        else
        {
            RenderList("Helm", qcHelm, 1, true, btnStyle, btnWidth, targetStats);
        }

        if (ShipConsole.HasConsole(inter, "tactical") == false)
        {
            ctgUIHelper.GUILayoutLabel(baseNotAvailable, btnStyle, GUILayout.Width(btnWidth));
        }
        else
        {
            RenderList("Tactical", qcTactical, 2, true, btnStyle, btnWidth, targetStats);
        }

        if (ShipConsole.HasConsole(inter, "engineering") == false)
        {
            ctgUIHelper.GUILayoutLabel(baseNotAvailable, btnStyle, GUILayout.Width(btnWidth));
        }
        else
        {
            RenderList("Engineering", qcEngineering, 3, true, btnStyle, btnWidth, targetStats);
        }

        if (ShipConsole.HasConsole(inter, "science") == false)
        {
            ctgUIHelper.GUILayoutLabel(baseNotAvailable, btnStyle, GUILayout.Width(btnWidth));
        }
        else
        {
            RenderList("Science", qcScience, 4, true, btnStyle, btnWidth, targetStats);
        }

        // add some margin
        GUILayout.Space(hzpadding);
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();
		// Closes the picker on the Cancel button or the joystick B button, with the press sound.
		if (ctgUIHelper.RedMediumButton("Cancel", windowRect) || joystick.BButtonPressed())
		{
            PlayButtonPress();
			HideAll();
		}
		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();


        GUILayout.Space(40f * yScale);

        // end the vertical section
        GUILayout.EndArea();

        // If the selected entry was not drawn this frame (first open, a list changed, or not on
        // OUYA), the selection snaps to the first All Ships entry at column 0, row 0. This
        // requires qcAll to hold at least one entry.
        if (qcFound == false)
        {
            qcSelected = qcAll[0];
            qcColumn = 0;
            qcRow = 0;
        }

        string currentConsole = "All Ships";
        // Joystick navigation runs only with a joystick enabled on OUYA. Each move reloads
        // joystickDelayLeft, and no further move is taken until it is back at zero.
        if (ctgUIHelper.JoystickEnabled() && isOUYA == true)
        {
            bool doNav = false;
            // Moving left clamps at column 0, then steps back past missing consoles in the order
            // 3, 2, 1. Example: from column 4 with engineering and tactical missing, 3 becomes 2
            // and then 1, landing on Helm if present.
            if (joystick.leftStick.x < 0 && joystickDelayLeft == 0)
            {
                joystickDelayLeft = joystickDelay;
                qcColumn--;
                if (qcColumn < 0)
                {
                    qcColumn = 0;
                }

                if (qcColumn == 3 && ShipConsole.HasConsole(inter, "engineering") == false)
                {
                    qcColumn = 2;
                }

                if (qcColumn == 2 && ShipConsole.HasConsole(inter, "tactical") == false)
                {
                    qcColumn = 1;
                }

                if (qcColumn == 1 && ShipConsole.HasConsole(inter, "helm") == false)
                {
                    qcColumn = 0;
                }

                doNav = true;

            }

            // Moving right clamps at column 4 and steps forward past missing consoles; a missing
            // Science console at column 4 wraps to column 0. Example: from 0 with no helm, 1
            // becomes 2 and stays there if tactical exists.
            if (joystick.leftStick.x > 0  && joystickDelayLeft == 0)
            {
                joystickDelayLeft = joystickDelay;
                qcColumn++;

                if (qcColumn >= 5)
                {
                    qcColumn = 4;
                }

                if (qcColumn == 1 && ShipConsole.HasConsole(inter, "helm") == false)
                {
                    qcColumn = 2;
                }

                if (qcColumn == 2 && ShipConsole.HasConsole(inter, "tactical") == false)
                {
                    qcColumn = 3;
                }

                if (qcColumn == 3 && ShipConsole.HasConsole(inter, "engineering") == false)
                {
                    qcColumn = 4;
                }

                if (qcColumn == 4 && ShipConsole.HasConsole(inter, "science") == false)
                {
                    qcColumn = 0;
                }


                doNav = true;

            }

            // Maps the column to its list and to the label that SendQuickChat receives as its
            // prefix, which also decides the channel.
            List<string> currentList = qcAll;
			currentConsole = "All Ships";
            if (qcColumn == 1)
            {
                currentList = qcHelm;
                currentConsole = "Helm";
            }

            if (qcColumn == 2)
            {
                currentList = qcTactical;
                currentConsole = "Tactical";
            }

            if (qcColumn == 3)
            {
                currentList = qcEngineering;
                currentConsole = "Engineering";
            }

            if (qcColumn == 4)
            {
                currentList = qcScience;
                currentConsole = "Science";
            }

            // Stick up (positive y) moves to a lower row index, stick down to a higher one.
            if (joystick.leftStick.y > 0 && joystickDelayLeft == 0)
            {
                joystickDelayLeft = joystickDelay;
                qcRow--;
                doNav = true;
            }

            if (joystick.leftStick.y < 0 && joystickDelayLeft == 0)
            {
                joystickDelayLeft = joystickDelay;
                qcRow++;
                doNav = true;
            }

            // Clamps the row to the current list. With an empty list the row ends at -1 and the
            // index throws, which the empty catch absorbs, leaving the earlier qcSelected in
            // place.
            if (qcRow < 0)
            {
                qcRow = 0;
            }

            if (qcRow >= currentList.Count)
            {
                qcRow = currentList.Count - 1;
            }

            // qcSelected only changes on a stick move, so the fallback selection from the reset
            // above stays until the player navigates.
            if (doNav == true)
            {
                try
                {
                    qcSelected = currentList[qcRow];
                }
                catch
                {
                }
            }

            // The A button sends the highlighted entry labelled with the current column's console.
            if (joystick.AButtonPressed())
            {
                SendQuickChat(currentConsole, qcSelected, targetStats);
            }

        }
    }


    /// <summary>
    /// Draws one column as a vertical stack of buttons. Each entry is "display|template"; the
    /// button shows the text before the first '|', and a click sends the full entry with the given
    /// prefix.
    /// </summary>
    private void RenderList(string prefix, List<string> list, int currentColumn, Boolean shipChat, GUIStyle style, float width, ctgStats targetStats)
    {
        GUILayout.BeginVertical(GUILayout.Width(width));

        for (int i = 0; i < list.Count; i ++)
        {
			// Starts as the shared style; a copy is made before recolouring, so the highlight
			// never alters the style used by other buttons.
			GUIStyle myStyle = style;

            string[] msg = list[i].Split('|');
            string productionMsg = msg[0];

            // Matching is by string equality, so an identical entry in another column is
            // highlighted as well.
            if (list[i] == qcSelected)
            {
                if (isOUYA)
                {
                    qcFound = true;
                    myStyle = new GUIStyle(style);
                    myStyle.normal.textColor = ctgUIHelper.colorGreen;
                    myStyle.active.textColor = ctgUIHelper.colorGreen;
                    myStyle.hover.textColor = ctgUIHelper.colorGreen;
                }
            }

            if (ctgUIHelper.GUILayoutButton(productionMsg, myStyle))
            {
                SendQuickChat(prefix, list[i], targetStats);
            }
            GUILayout.Space(14f * yScale);
        }

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Builds the final text, picks a channel and closes the picker. Example: "Attack|Attacking
    /// [target]!" with a target named Raider becomes "Attacking Raider!"; from Tactical it is sent
    /// as "Tactical - Attacking Raider!". Without a target or template part, "Attack" is sent
    /// instead.
    /// </summary>
    private void SendQuickChat(string prefix, string originalMsg, ctgStats targetStats)
    {
        PlayButtonPress();
        string[] msg = originalMsg.Split('|');
        string productionMsg = msg[0];

        // something has been selected! Write it into the chat channel
        if (msg.Length > 1)
        {
            if (targetStats != null)
            {
                // Replace substitutes every occurrence of [target] in the template, not just the
                // first.
                productionMsg = msg[1].Replace("[target]", targetStats.objectName);
            }
        }
        // Exact-match substitution of one display text for a different sent line.
        if (productionMsg == "Today is...")
        {
            productionMsg = "Today IS a good day to die!";
        }

        Boolean shipChat = true;
        // Any prefix starting with "All" (here only "All Ships") goes to the room's local channel
        // when in a room, otherwise to global; console prefixes go to the ship channel.
        if (prefix.StartsWith("All"))
        {
            shipChat = false;
        }

        // make up a message guid for handling echod messages (unnecessary but harmless)
        string messageGuid = gs.userName + "-" + Guid.NewGuid().ToString();

        if (shipChat == true)
        {
            ctgNet.SendChat(ctgChat.ChannelType.Ship, messageGuid, prefix + " - " + productionMsg);
        }
        else if (ctgNet.InRoom() == true)
        {
            ctgNet.SendChat(ctgChat.ChannelType.Local, messageGuid, prefix + " - " + productionMsg);
        }
        else
        {
            ctgNet.SendChat(ctgChat.ChannelType.Global, messageGuid, prefix + " - " + productionMsg);
        }
        // Closes the picker after every send, whether triggered by a click or by the A button.
        HideAll();
    }

    // *****************
    // Control info
    // *****************
    private void DrawControls()
    {
        // darken the background a bit
        ctgUIHelper.BlackOut(0.9f);


        // A fixed 1120 by 1120 window scaled by xScale and yScale; unlike the macro picker it is
        // not shrunk on short screens.
        float menuWidth = 1120f * xScale;
        float menuHeight = 1120f * yScale;

        Texture2D backColour = ctgUIHelper.roundedRectBlackOn;
        Color border = ctgUIHelper.colorBlue;

        GUIStyle headerTextColouredHeading = new GUIStyle(ctgUIHelper.normalText);

        GUIStyle buttonNormalText = ctgUIHelper.normalTextCentered;
        Color inner = ctgUIHelper.colorBlue;
        inner.a = 0.8f;

        // Create a rectangle 
        Rect windowRect = new Rect((Screen.width / 2 - menuWidth / 2), (Screen.height / 2 - menuHeight / 2), menuWidth, menuHeight);

        // draw the background background
        GUI.color = inner;
        GUI.DrawTexture(windowRect, backColour, ScaleMode.StretchToFill);
        GUI.color = Color.white;

        // calculate some padding values
        float padding = 40f * xScale;
        float paddingVert = 6f * yScale;

        // Width of the key column, so every description starts at the same horizontal position.
        float col1 = 250 * xScale;

        // set the GUIStyle padding
        headerTextColouredHeading.margin.left = (int)padding;

        // begin the vertical section
        GUILayout.BeginArea(windowRect);
        GUILayout.Space(40f * yScale);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("Keyboard Controls", ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(50f * yScale);

        GUI.color = ctgUIHelper.colorBlue;
        ctgUIHelper.GUILayoutLabel("Flying Around", headerTextColouredHeading);
        GUI.color = Color.white;
        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("W, A, S, D, Q, E", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Turn: up, left, down, right, roll left/right. (Invert Y-Axis in options menu)", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("-,+ or Z,X and 0", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Speed down, Speed up, Set speed to 0.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        // An empty key cell makes this line read as a continuation of the speed row above.
        ctgUIHelper.GUILayoutLabel(String.Empty, ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Double tap to jump to full or zero.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("Mouse Scroll", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Also speed up and down.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(50f * yScale);
        GUI.color = ctgUIHelper.colorBlue;
        ctgUIHelper.GUILayoutLabel("Weapons and Effects", headerTextColouredHeading);
        GUI.color = Color.white;
        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("1, 2, 3", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Fire your primary, secondary and tertiary weapons.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("C,B,F,P", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Cloak, Boost, Force Field, Push Force (if ship has the ability).", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);

        GUILayout.Space(50f * yScale);
        GUI.color = ctgUIHelper.colorBlue;
        ctgUIHelper.GUILayoutLabel("Other Keyboard Shortcuts", headerTextColouredHeading);
        GUI.color = Color.white;
        GUILayout.Space(paddingVert);

        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("Left Alt", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Push To Talk (voice chat)", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("T,R,Y", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- select next/previous/closest enemy target.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("U", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Hide UI.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("V", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- View change.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("LeftCtrl/RightClick", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Drag around camera view.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);
        GUILayout.BeginHorizontal();
        // add some margin
        GUILayout.Space(padding);
        ctgUIHelper.GUILayoutLabel("ENTER", ctgUIHelper.smallText, GUILayout.Width(col1));
        ctgUIHelper.GUILayoutLabel("- Starts a chat message.", ctgUIHelper.smallText);
        GUILayout.EndHorizontal();

        GUILayout.Space(paddingVert);

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();

        GUILayout.FlexibleSpace();
		// The OK button and either joystick button all close the reference.
		if (ctgUIHelper.GreenMediumButton("OK", windowRect) || joystick.AButtonPressed() || joystick.BButtonPressed())
		{
            PlayButtonPress();
			HideAll();
		}
		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();


        GUILayout.Space(40f * yScale);

        // end the vertical section
        GUILayout.EndArea();
    }

    /// <summary>
    /// HideAll runs first so the feedback form is the only panel shown, then focus is requested by
    /// the name TextField gives the message field.
    /// </summary>
    public void ShowFeedback()
    {
        HideAll();
        drawFeedback = true;
        FocusControl("txtFeedbackMessage");
    }

    private void DrawFeedback()
    {
        // Guests and logged-out users cannot send feedback; the panel closes as soon as it would
        // be drawn.
        if (gs.isGuest == true || gs.IsLoggedIn() == false)
        {
            HideAll();
            return;
        }

        // darken the background a bit
        ctgUIHelper.BlackOut(0.9f);


        float menuWidth = 1200f * xScale;
        float menuHeight = 900f * yScale;

        Texture2D backColour = ctgUIHelper.roundedRectBlackOn;
        Color border = ctgUIHelper.colorBlue;

        GUIStyle headerTextColouredHeading = new GUIStyle(ctgUIHelper.normalText);

        GUIStyle buttonNormalText = ctgUIHelper.normalTextCentered;
        Color inner = ctgUIHelper.colorBlue;
        inner.a = 0.8f;

        // Create a rectangle 
        Rect windowRect = new Rect((Screen.width / 2 - menuWidth / 2), (Screen.height / 2 - menuHeight / 2), menuWidth, menuHeight);

        // draw the background background
        GUI.color = inner;
        GUI.DrawTexture(windowRect, backColour, ScaleMode.StretchToFill);
        GUI.color = Color.white;

        // calculate some padding values
        float padding = 40f * xScale;
        float paddingVert = 6f * yScale;

        // set the GUIStyle padding
        headerTextColouredHeading.margin.left = (int)padding;

        // begin the vertical section
        GUILayout.BeginArea(windowRect);
        GUILayout.Space(40f * yScale);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("Feedback/Bug Report", ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(50f * yScale);

        float col1 = 200 * xScale; // label width
        ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorBlueHex + ">From: </color>" + gs.userName, headerTextColouredHeading);
        GUILayout.Space(50f * yScale);
        ctgUIHelper.GUILayoutLabel("<color=" + ctgUIHelper.colorBlueHex + ">To: </color>Quintet Staff", headerTextColouredHeading);
        GUILayout.Space(50f * yScale);

        GUIStyle headerTextColouredSmaller = new GUIStyle(ctgUIHelper.normalTextRegular);
        headerTextColouredSmaller.margin.left = (int)padding;
        GUI.color = ctgUIHelper.colorRed;
        ctgUIHelper.GUILayoutLabel("Only use this to report bugs or problems!", headerTextColouredSmaller);
        GUI.color = Color.white;
        ctgUIHelper.GUILayoutLabel("If you have feature ideas/suggestions, <color=" + ctgUIHelper.colorBlueHex + ">please use the forums</color>.", headerTextColouredSmaller);
        GUI.color = ctgUIHelper.colorBlue;

        GUI.color = Color.white;
        
        GUILayout.Space(paddingVert);

        GUIStyle textStyle = new GUIStyle(ctgUIHelper.largeTextField);
        textStyle.alignment = TextAnchor.UpperLeft;
        // Doubles the base field height to give the message two lines of room, with word wrap set
        // below.
        textStyle.fixedHeight = textStyle.fixedHeight * 2;
        textStyle.contentOffset = new Vector2(8 * xScale, 8 * yScale);

        textStyle.normal.background = ctgUIHelper.darkGrey;
        textStyle.margin.left = (int)padding;
        textStyle.wordWrap = true;
        textStyle.font = headerTextColouredHeading.font;
        textStyle.fontSize = headerTextColouredHeading.fontSize;
        textStyle.fontStyle = headerTextColouredHeading.fontStyle;
        // On mobile devices outside the editor TextField only draws a label, so feedbackMessage is
        // returned unchanged there.
        feedbackMessage = TextField(feedbackMessage, textStyle, 900f * xScale, windowRect, "txtFeedbackMessage");

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Cancel discards the typed text before closing.
        if (ctgUIHelper.RedMediumButton("Cancel", windowRect) || joystick.BButtonPressed())
        {
            feedbackMessage = string.Empty;
            PlayButtonPress();
            HideAll();
        }
        GUILayout.Space(60f * xScale);
        if (ctgUIHelper.GreenMediumButton("Send", windowRect) || joystick.AButtonPressed())
        {
            // More than three characters are required: "bug" is rejected, "bugs" is sent. The
            // request body is the text, the ctgNet and ctgNetProp debug dumps and, after a blank
            // line, the logger contents, each separated by newlines.
            if (feedbackMessage.Length > 3)
            {
                string baseMessage = feedbackMessage + "\n";
                baseMessage = baseMessage + ctgNet.GetDebug() + "\n";
                baseMessage = baseMessage + ctgNetProp.GetDebug() + "\n";

                baseMessage = baseMessage + "\n" + ctgServer.Logger.LogToString();

                gs.RequestFeedback(baseMessage);
                feedbackMessage = string.Empty;
            }
            else
            {
                // A rejected message is not cleared, so it is still in the field when the form is
                // reopened.
                gs.errorPending = "That's not a lot of feedback.";
            }


            // Both outcomes of Send close the form with the select sound.
            ctgGlobal.PlayButtonSelect();
            HideAll();
        }


        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();


        GUILayout.Space(40f * yScale);

        // end the vertical section
        GUILayout.EndArea();
    }

	private void PlayButtonPress()
	{
		ctgGlobal.PlayButtonPress();
	}

    private void FocusControl(string controlName)
    {
        GUI.FocusControl(controlName);
    }

    /// <summary>
    /// Draws a named text field, or a read-only label on mobile devices outside the editor, and
    /// focuses it when the mouse goes down on or near it. containerRect must be the rectangle
    /// passed to BeginArea, because GetLastRect is relative to that area.
    /// </summary>
    private string TextField(string currentValue, GUIStyle style, float width, Rect containerRect, string controlName)
    {
        string result = currentValue;
        Boolean isMobile = ctgGlobalVariables.IsMobileDevice();

        // The name must be set immediately before the control is drawn for GUI.FocusControl to
        // find it by name.
        GUI.SetNextControlName(controlName);
        if (isMobile == true && ctgGlobalVariables.IsUnityEditor() == false)
        {
            ctgUIHelper.GUILayoutLabel(currentValue, style, GUILayout.Width(width));
        }
        else
        {
            result = GUILayout.TextField(currentValue, style, GUILayout.Width(width));
        }

        // Converts the field's area-relative rectangle to screen space and enlarges it. With
        // scales of 1, a field at (40, 300, 900 wide) in a window at (360, 90) gives a hit area at
        // (350, 370), 1000 wide and 40 taller.
        Rect lastRect = GUILayoutUtility.GetLastRect();
        lastRect.x = lastRect.x + containerRect.x;
        lastRect.y = lastRect.y + containerRect.y;
        lastRect.y = lastRect.y - (20f * yScale);
        lastRect.height = lastRect.height + (40f * yScale);
        lastRect.x = lastRect.x - (50f * xScale);
        lastRect.width = lastRect.width + (100f * xScale);


        if (ctgUIHelper.CheckOnMouseDown(lastRect, false, false))
        {
            FocusControl(controlName);
        }

        return result;
    }


    #region Hue support

    // where the Hue bridges on this network are listed (the discovery service); a setting, so that a run can point it at this machine
    public static string hueDiscoveryURL = "https://www.meethue.com/api/nupnp";

	/// <summary>
	/// Both fields are cleared first so no stale address or URL remains if the chain stops. A
	/// failed request ends silently, with nothing processed.
	/// </summary>
	IEnumerator RequestMeetHue()
	{
		meetHueResponseURL = string.Empty;
        hueIPAddress = string.Empty;
		string URL = hueDiscoveryURL;
		WWW www = new WWW(URL);

		yield return www;
		bool hasError = false;
		if (www.error != null && www.error != string.Empty)
		{
            hasError = true;
		}

        if (hasError == false)
        {
            ProcessHueResponse(www.text);
        }
	}

    /// <summary>
    /// Expects a JSON array of bridges and uses only the first one's internalipaddress. A null or
    /// empty array, or an empty address, stops the chain before the second request.
    /// </summary>
    void ProcessHueResponse(string json)
    {
        List<object> RootObject = ctgGlobalVariables.GetListFromJson(json);
        if (RootObject == null)
        {
            // possibly because of error response
            return;
        }

        if (RootObject.Count <= 0)
        {
            return;
        }

        Dictionary<string, object> FirstObject = ctgGlobalVariables.GetDictionaryFromJsonObject(RootObject[0]);
        hueIPAddress = ctgGlobalVariables.GetString(FirstObject, "internalipaddress");
        UnityEngine.Debug.Log("HUE internalipaddress: " + hueIPAddress);
        if (hueIPAddress == string.Empty)
        {
            return;
        }

        StartCoroutine(RequestUserHue());

    }

    /// <summary>
    /// Passing a byte body makes WWW send a POST; the ASCII-encoded JSON body asks the bridge at
    /// hueIPAddress to register a user.
    /// </summary>
    IEnumerator RequestUserHue()
    {
        WWWForm wf = new WWWForm();
        string body = "{\"devicetype\":\"quintetapp\",\"username\":\"quintetapp\"}";
        ctgServer.Logger.Log(GetType().ToString(), body);
        byte[] data = System.Text.Encoding.ASCII.GetBytes(body.ToCharArray());
        wf.AddField("body", body);

        string URL = "http://" + hueIPAddress + "/api";

        WWW www = new WWW(URL, data);
        yield return www;

        bool hasError = false;
        if (www.error != null && www.error != string.Empty)
        {
            hasError = true;
        }

        if (hasError == false)
        {
            ProcessHueUserResponse(www.text);
        }
    }

    /// <summary>
    /// The reply is a JSON array whose first element holds either an error or a success object; a
    /// reply with neither leaves everything as it is.
    /// </summary>
    void ProcessHueUserResponse(string json)
    {
        ctgServer.Logger.Log(GetType().ToString(), json);
        List<object> RootObject = ctgGlobalVariables.GetListFromJson(json);
        if (RootObject == null)
        {
            // possibly because of error response
            return;
        }

        if (RootObject.Count <= 0)
        {
            return;
        }



        Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(RootObject[0]);
        if (dict.ContainsKey("error") == true)
        {
            // On error every panel is closed and the bridge's description is shown through
            // errorPending.
            HideAll();
            object err = dict["error"];
            Dictionary<string, object> errDict = ctgGlobalVariables.GetDictionaryFromJsonObject(err);
            string desc = ctgGlobalVariables.GetString(errDict, "description");
            gs.errorPending = desc;

            return;
        }

        if (dict.ContainsKey("success") == true)
        {
            object suc = dict["success"];
            Dictionary<string, object> sucDict = ctgGlobalVariables.GetDictionaryFromJsonObject(suc);
            string username = ctgGlobalVariables.GetString(sucDict, "username");
            // Builds the lights endpoint from the bridge address and the username the bridge
            // returned, then fills the script template with it.
            meetHueResponseURL = "http://" + hueIPAddress + "/api/" + username + "/lights/";
            SetupHUESampleScript();
            return;
        }
    }

    private void SetupHUESampleScript()
    {
        // Loads the text asset from Resources and replaces every %HUEAPI% token with the lights
        // URL; the result becomes eventScript. The asset must exist, or reading its text fails.
        TextAsset textAsset = (TextAsset)Resources.Load("json/sample-hue");
        string baseline = textAsset.text;

        string final = baseline.Replace("%HUEAPI%", meetHueResponseURL);
        eventScript = final;
    }

    #endregion 
}
