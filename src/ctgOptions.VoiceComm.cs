/*
 * Builds context-sensitive quick-chat phrase lists for the current ship and draws two
 * immediate-mode GUI panels: the voice communications panel and a mute/friend editor for one user.
 * BuildQuickChatLists fills five lists from capability checks on currentInterface and from the
 * active game type. DrawVoiceComm lays out the input device, volume, auto-gain and auto-join
 * controls. When connected, it merges the server's channels with locally made placeholder channels
 * and passes each one to DrawChannel, which draws one column per channel. Clicking another user's
 * name in a column calls UserEditorPopUp, which sets userToEdit and drawUserEditor. While that
 * flag is set DrawVoiceComm returns at once, until DrawUserEditor clears it. These methods use
 * GUILayout, so they must run inside Unity's GUI pass, and every size is multiplied by xScale or
 * yScale.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ctgOptions : MonoBehaviour
{
    /// <summary>
    /// Recreates all five lists on every call, so entries from a previous ship never carry over. An
    /// entry containing '|' pairs a short phrase, before the bar, with a longer phrase holding a
    /// [target] placeholder, after it.
    /// </summary>
    public void BuildQuickChatLists()
    {
        // Every capability check below queries this one interface.
        ctgInterface i = currentInterface;

        // The lists are replaced before the null check further down, so without an interface the
        // general list is still filled and the other four are empty rather than null.
        qcAll = new List<string>();
        qcHelm = new List<string>();
        qcTactical = new List<string>();
        qcEngineering = new List<string>();
        qcScience = new List<string>();

        // Quick chat all
        qcAll.Add("Let's Do This!");
        qcAll.Add("Mayday!");
        qcAll.Add("On Our Way!");
        qcAll.Add("Form Up On Me!");
        qcAll.Add("Focus Fire|Focus Fire On [target]");
        qcAll.Add("Today is...");

        // Quick chat helm
	if(currentInterface == null){return;}
	// Reached only when there is a ship interface. Engage Warp is offered only in game types that
	// use a map.
	ctgGameType gameType = ctgGlobal.GetGameType();
    	if(gameType.useMap){
        	qcHelm.Add("Engage Warp");
    	}
    	qcHelm.Add("Full Speed Ahead");
    	qcHelm.Add("All Stop");
    	qcHelm.Add("Full Reverse");
    	qcHelm.Add("Adjust Course|Adjust Course Towards [target]");
    	qcHelm.Add("Keep Course|Keep Course On [target]");
    	qcHelm.Add("Reverse Course|Reverse Course Away From [target]");
    	qcHelm.Add("Pilot At Will");
    
        // Quick chat tactical
	ctgWeapon[] weaponsAry = i.GetWeapons();
        qcTactical.Add("Fire At Will");
        // Fire All Weapons is only offered with two or more weapons. With zero or one weapon, only
        // Fire At Will, Cease Fire and the per-type orders remain.
        if (weaponsAry.Length > 1)
        {
            qcTactical.Add("Fire All Weapons|Fire All Weapons on [target]");
        }
        qcTactical.Add("Cease Fire");
        // Either spelling of the weapon name counts as a laser for the tactical order.
        if (i.HasWeapon("laser") || i.HasWeapon("lazer"))
        {
            qcTactical.Add("Fire Laser|Fire Laser at [target]");
        }
        if (i.HasWeapon("torpedo"))
        {
            qcTactical.Add("Fire Torpedo|Fire Torpedo at [target]");
        }
        if (i.HasWeapon("cannon"))
        {
            qcTactical.Add("Fire Cannon|Fire Cannon at [target]");
        }
        qcTactical.Add("Target Aft Side");

        // Quick chat engineering
        qcEngineering.Add("Repair The Hull!");
        qcEngineering.Add("Boost At Will");
        qcEngineering.Add("Boost Engines");
        if (i.HasShields())
        {
            qcEngineering.Add("Boost Shields");
        }
        if (i.HasWeapon("laser"))
        {
            qcEngineering.Add("Boost Laser");
        }
        if (i.HasWeapon("torpedo"))
        {
            qcEngineering.Add("Boost Torpedo");
        }
        if (i.HasWeapon("cannon"))
        {
            qcEngineering.Add("Boost Cannon");
        }
        if (i.HasForceField())
        {
            qcEngineering.Add("Boost Force Field");
        }
        if (i.HasTractor())
        {
            qcEngineering.Add("Boost Tractor Beam");
        }
        if (i.HasScanner())
        {
            qcEngineering.Add("Boost Scanner");
        }
        if (i.HasTeleport())
        {
            qcEngineering.Add("Boost Teleport");
        }
        if (i.HasTeleport())
        {
            qcEngineering.Add("Short Teleport");
            qcEngineering.Add("Long Teleport");
        }
        // Has cloak
        if (i.HasCloak())
        {
            // Has cloak, but is it phase shift?
            if (i.HasPhase())
            {
                // Phase shift and cloak never appear together: a cloak that is a phase shift gets
                // only the phase shift order.
                qcEngineering.Add("Activate Phase Shift");
            }
            else
            {
                qcEngineering.Add("Activate Cloak");
            }
        }
        // Has ram
        if (i.HasRam())
        {
            // Has ram, but is it energy shield?
            if (i.HasEnergyShield())
            {
                // A ram that is an energy shield gets only the energy shield order.
                qcEngineering.Add("Activate Energy Shield");
            }
            else
            {
                qcScience.Add("Activate Energy Ram");
            }
        }
        if (i.HasFireWall())
        {
            qcEngineering.Add("Activate Firewall");
        }
        if (i.HasDisruptCloak())
        {
            qcEngineering.Add("Activate Disrupt Cloak");
        }

        // Quick chat science
        if (i.HasMultiEffect("Weapon Jam"))
        {
            // Multi-effect abilities are looked up by their display name, and each one found adds
            // one science order.
            qcScience.Add("Activate Weapon Jam");
        }
        if (i.HasMultiEffect("Multi Engine"))
        {
            qcScience.Add("Activate Multi Engine Boost");
        }
        if (i.HasPushForce())
        {
            qcScience.Add("Activate Push Force");
        }
        if (i.HasMultiEffect("Multi Weapon"))
        {
            qcScience.Add("Activate Multi Weapon Boost");
        }
        if (i.HasMultiEffect("Multi Repair"))
        {
            qcScience.Add("Activate Multi Repair");
        }
        if (i.HasMultiEffect("EMP"))
        {
            qcScience.Add("Activate EMP");
        }
        if (i.HasMultiEffect("Instant Lock"))
        {
            qcScience.Add("Activate Instant Lock");
        }
        if (i.HasDATBuster())
        {
            qcScience.Add("Activate DAT Buster");
        }
        if (i.HasShields())
        {
            // Shielded ships also get Boost Shields in engineering and the six facing boosts at
            // the end of this list.
            qcScience.Add("Remodulate Shields");
        }
        if (i.HasHack())
        {
            // Hacking adds three targeted orders, one for each system.
            qcScience.Add("Hack Engines|Hack Engines on [target]");
            qcScience.Add("Hack Shields|Hack Shields on [target]");
            qcScience.Add("Hack Weapons|Hack Weapons on [target]");
        }
        if (i.HasShieldTransfer())
        {
            // Shield transfer works in both directions, so it adds a drain order and a send order.
            qcScience.Add("Drain Shields|Drain Shields on [target]");
            qcScience.Add("Send Shields|Send Shields to [target]");
        }
        if (i.HasScanner())
        {
            qcScience.Add("Scan|Scan [target]");
        }
        if (i.HasTractor())
        {
            qcScience.Add("Tractor Pull|Tractor Pull [target]");
            qcScience.Add("Tractor Push|Tractor Push [target]");
        }
        // Shield boosters
        if (i.HasShields())
        {
            // One boost per shield facing, six in all, in a fixed order.
            qcScience.Add("Boost Forward Shield");
            qcScience.Add("Boost Aft Shield");
            qcScience.Add("Boost Port Shield");
            qcScience.Add("Boost Starboard Shield");
            qcScience.Add("Boost Top Shield");
            qcScience.Add("Boost Bottom Shield");
        }
    }

    /// <summary>
    /// Opens the editor overlay for userName from the next GUI pass on. An empty name, or the local
    /// user's own name, makes DrawUserEditor close it again immediately.
    /// </summary>
    public void UserEditorPopUp(string userName)
    {
        // Sets the state DrawUserEditor reads and DrawVoiceComm checks before drawing.
        userToEdit = userName;
        drawUserEditor = true;
        PlayButtonPress();
    }

    /// <summary>
    /// Draws a centred modal showing the user's name. For a logged-in, non-guest player it also
    /// shows mute and friend toggles. Each toggle writes to gs only when its value differs from the
    /// stored state, so redrawing every frame does not resend unchanged values.
    /// </summary>
    void DrawUserEditor()
    {
        // Hide editor buttons if we don't know the user, or if it's us.
        if (userToEdit == string.Empty || userToEdit.ToLower() == gs.userName.ToLower())
        {
            // The name comparison ignores case, so "Bob" and "bob" are treated as the same user
            // and no editor opens for oneself.
            drawUserEditor = false;
            return;
        }

        // Darkens everything behind the modal.
        ctgUIHelper.BlackOut(0.9f);

        GUIStyle grayStyle = new GUIStyle(ctgUIHelper.normalText);
        // Pushes label text down 8 scaled units and aligns it right, so the labels line up with
        // the toggle buttons beside them.
        grayStyle.contentOffset = new Vector2(0, (int)(8.0f*yScale));
        grayStyle.alignment = TextAnchor.MiddleRight;

        // Draw background
        float chatBoxWidth = 1000.0f * xScale;
        float chatBoxHeight = 600.0f * yScale;
        Texture2D textBoxAsset = ctgUIHelper.roundedRectBlackOn;
        Color textBoxColor = new Color(ctgUIHelper.colorBlue.r, ctgUIHelper.colorBlue.g, ctgUIHelper.colorBlue.b, ctgUIHelper.colorBlue.a);
        GUIStyle chatBoxTextStyle = ctgUIHelper.normalTextCentered;

        // Use a tinting Color to tune the appearance of the background
        Color clrColor = new Color(ctgUIHelper.colorBlue.r,ctgUIHelper.colorBlue.g,ctgUIHelper.colorBlue.b,0.8f);

        // Centres the box on screen. For example, at 1920x1080 with both scales at 1, rr is (460,
        // 240, 1000, 600).
        Rect rr = new Rect(Screen.width / 2 - chatBoxWidth/2, Screen.height / 2 - chatBoxHeight /2, chatBoxWidth, chatBoxHeight);
        // The tint applies only to the background texture. GUI.color is reset to white straight
        // after so the controls drawn next are not tinted.
        GUI.color = clrColor;
        GUI.DrawTexture(rr, textBoxAsset);
        GUI.color = Color.white;

        // Draw contents
        float largeLineSpace = 20.0f * yScale;
        float labelWidth = 40.0f * xScale;
        float buttonWidth = 320.0f * xScale;
        float buttonHeight = 30.0f * yScale;

        // Every layout call up to EndArea is positioned relative to rr.
        GUILayout.BeginArea(rr);
        GUILayout.Space(40.0f*yScale);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel(userToEdit, ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(30*yScale);

        // Guests and logged-out players see only this notice, never the toggles.
        if (gs.isGuest || !gs.IsLoggedIn())
        {
            // Not logged in.
            ctgUIHelper.GUILayoutLabel("You must be logged in to mute/friend.", ctgUIHelper.normalTextCentered);
        }
        else
        {
            // Muted maps to 1 and not muted to 0, matching the states OptionsYesNo works with.
            int currentMuteState = 0;
            if (gs.IsMuted(userToEdit))
            {
                currentMuteState = 1;
            }

            // OptionsYesNo returns the state selected this frame, which equals the current state
            // unless a button was pressed.
            int result = OptionsYesNo(labelWidth, buttonHeight, grayStyle, buttonWidth, rr, currentMuteState, "Mute Audio");
            if (result != currentMuteState)
            {
                // Change in value.  Set it.
                gs.UpdateMute(userToEdit, result);
            }

            GUILayout.Space(largeLineSpace);

            int currentFriendState = 0;
            if (gs.IsFriend(userToEdit))
            {
                currentFriendState = 1;
            }

            int result2 = OptionsYesNo(labelWidth, buttonHeight, grayStyle, buttonWidth, rr, currentFriendState, "On friends list");
            if (result2 != currentFriendState)
            {
                // Change in value.  Set it.
                gs.UpdateFriend(userToEdit, result2);
            }
        }

        // Close box
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Joystick A or B also closes the editor. Clearing drawUserEditor lets DrawVoiceComm draw
        // again.
        if (ctgUIHelper.GreenMediumButton("Close", rr) 
            || joystick.AButtonPressed()
            || joystick.BButtonPressed())
        {
            PlayButtonPress();
            drawUserEditor = false;
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(40.0f*yScale);

        GUILayout.EndArea();
    }

	void DrawVoiceComm()
	{
        // Draws nothing while the user editor is open, so the two panels never draw together.
        if (drawUserEditor) { return; }

        string voiceCommShip = ctgGlobal.Get("shipType");
        voiceCommShip = voiceCommShip.Replace("Ship-", "White-").Replace("-","_").ToLower();
        if (voiceCommShip == string.Empty || voiceCommShip.Contains("pod"))
        {
            voiceCommShip = "white_solo";
        }

		ctgUIHelper.BlackOut (0.9f);

		// The box is 1200 by 1240 scaled units, or 1400 wide for a sysop.
		float chatBoxWidth = 1200.0f * xScale;
		float chatBoxHeight = 1240.0f * yScale;

        if (gs.isSYSOP)
        {
            // Make the box wider to fit sysop stuff
            chatBoxWidth += 200*xScale;
        }

        int numMics = 0;
        if (Microphone.devices != null)
        {
            numMics = Microphone.devices.Length;
        }

		Texture2D textBoxAsset = ctgUIHelper.roundedRectBlackOn;
		Color textBoxColor = new Color(ctgUIHelper.colorBlue.r, ctgUIHelper.colorBlue.g, ctgUIHelper.colorBlue.b, ctgUIHelper.colorBlue.a);

		GUIStyle grayStyle = new GUIStyle(ctgUIHelper.normalText);
		grayStyle.contentOffset = new Vector2(0, (int)(8.0f*yScale));
		grayStyle.alignment = TextAnchor.MiddleRight;
		GUIStyle chatBoxTextStyle = ctgUIHelper.normalTextCentered;

		// Use a tinting Color to tune the appearance of the background
		Color clrColor = new Color(ctgUIHelper.colorBlue.r,ctgUIHelper.colorBlue.g,ctgUIHelper.colorBlue.b,0.8f);

		// Centred the same way as the user editor's box.
		Rect rr = new Rect(Screen.width / 2 - chatBoxWidth/2, Screen.height / 2 - chatBoxHeight /2, chatBoxWidth, chatBoxHeight);
		GUI.color = clrColor;
		GUI.DrawTexture(rr, textBoxAsset);
		GUI.color = Color.white;

		// Draw contents
		float largeLineSpace = 20.0f * yScale;
		float labelWidth = 40.0f * xScale;
		float buttonWidth = 320.0f * xScale;
		float buttonHeight = 30.0f * yScale;

        //Draw channel list edit box
        // Scroll box container
        Rect scrollAreaRect = new Rect(rr);
        // The channel scroll area sits labelWidth in from the left edge of rr and starts 730 units
        // down. At scale 1 for a non-sysop, it is 1240 - 900 = 340 high and 1200 - (40 + 40 + 50)
        // = 1070 wide.
        scrollAreaRect.x += labelWidth;
        scrollAreaRect.y += 730*yScale;
        scrollAreaRect.height -= 900*yScale;
        scrollAreaRect.width = rr.width - (labelWidth + labelWidth + 50*xScale);

        float viewW = scrollAreaRect.width;
        float viewH = scrollAreaRect.height;
        
        // tinyCount begins at 3 and later has the largest per-channel user count added to it. It
        // is then passed to the custom scroll bar.
        int tinyCount = 3;

		GUILayout.BeginArea(rr);
		GUILayout.Space(40.0f*yScale);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		ctgUIHelper.GUILayoutLabel("Voice Communications", ctgUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

        GUI.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
        ctgUIHelper.GUILayoutLabel("Built-in multi-platform voice chat.", ctgUIHelper.smallTextCentered);
		ctgUIHelper.GUILayoutLabel("You can also use our teamspeak server: ts.gamevoice.example:5", ctgUIHelper.smallTextCentered);
        GUI.color = Color.white;

        GUILayout.Space(20*yScale);

        // Logged-out players see only this notice between the header and the Close button.
        if (!gs.IsLoggedIn())
        {
            // Not logged in.
            GUILayout.Space(200*yScale);
            ctgUIHelper.GUILayoutLabel("You must be logged in to use Voice communications.", ctgUIHelper.normalTextCentered);
        }
        else
        {
            // A null device means the default input. In that case the Default button is drawn in
            // its selected style, and clicking it passes an empty string to the controller.
            string inputDevice = clientController.GetCurrentInputDevice();

            GUILayout.BeginHorizontal();
            GUILayout.Space(labelWidth); // fake margin
            ctgUIHelper.GUILayoutLabel("Input device", grayStyle, GUILayout.Width(buttonWidth));
            GUILayout.Space(buttonHeight); // vert spacer
            GUIStyle dstyle = ctgUIHelper.superSmallButtonOffWide;
            if (inputDevice == null)
            {
                dstyle = ctgUIHelper.superSmallButtonOnWide;
            }
            if (ctgUIHelper.BlueButton("Default", dstyle, true, rr))
            {
                PlayButtonPress();
                clientController.SetInputDevice(string.Empty);
            }

            // One button per microphone, labelled with the first word of its device name. Two
            // devices that share a first word get the same label, but each button still selects
            // its own full name.
            foreach (string s in Microphone.devices)
            {
                GUILayout.Space(10*xScale);
                string[] shortname = s.Split(' ');
                dstyle = ctgUIHelper.superSmallButtonOffWide;
                if (inputDevice == s)
                {
                    dstyle = ctgUIHelper.superSmallButtonOnWide;
                }
                if (ctgUIHelper.BlueButton(shortname[0], dstyle, true, rr))
                {
                    PlayButtonPress();
                    clientController.SetInputDevice(s);
                }
            }

            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.Space(largeLineSpace);

            OptionsVoiceChatVolume(labelWidth, buttonHeight, grayStyle, buttonWidth, rr);

            GUILayout.Space(largeLineSpace);

            // The auto-gain setting is written back only when the toggle's value changed this
            // frame.
            int autoGain = clientController.VoiceChatAutoGain();
            int autoGainResult = OptionsYesNo(labelWidth, buttonHeight, grayStyle, 494*xScale, rr, autoGain, "Normalize incoming audio", "voiceChatAutoGain");
            if (autoGain != autoGainResult)
            {
                // Change in value.  Set it.
                clientController.SetVoiceChatAutoGain(autoGainResult);
            }

            GUILayout.Space(largeLineSpace);

            int autoJoin = clientController.VoiceChatAutoJoinShip();
            // Don't look for a result
    		OptionsYesNo(labelWidth, buttonHeight, grayStyle, 494*xScale, rr, autoJoin, "Auto join Ship channel", "voiceChatAutoJoinShip");

            // The channel list is drawn only while connected. When not connected and no connect
            // attempt is pending, nothing is shown between the auto-join toggle and the Close
            // button.
            bool connected = clientController.IsConnected();

            GUILayout.Space(largeLineSpace);

    		if (!connected)
            {
                if (clientController.timeLeftForConnectAttempt > 0)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    ctgUIHelper.GUILayoutLabel("Connecting to server...", grayStyle, GUILayout.Width(buttonWidth));
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                }
            }
            else
            {
        		GUILayout.BeginHorizontal();
        		GUILayout.FlexibleSpace();
                ctgUIHelper.GUILayoutLabel("Connected to server.", grayStyle, GUILayout.Width(buttonWidth));
        		GUILayout.FlexibleSpace();
        		GUILayout.EndHorizontal();

                GUILayout.Space(largeLineSpace);

                // Display channel and user list
                GUIStyle customSmallHeading = new GUIStyle(ctgUIHelper.mediumHeading);
                // A 2-unit-high label filled with a white texture and tinted blue draws a thin
                // divider line.
                customSmallHeading.fixedHeight = 2*yScale;
                customSmallHeading.normal.background = ctgUIHelper.darkGrey;

                GUILayout.Space(16*yScale);
                GUI.color = ctgUIHelper.colorBlue;
                customSmallHeading.normal.background = ctgUIHelper.whiteTex;
                ctgUIHelper.GUILayoutLabel (" ", customSmallHeading);
                GUI.color = Color.white;

                GUILayout.Space(largeLineSpace);

                GUILayout.BeginHorizontal ();
                GUILayout.FlexibleSpace ();
                ctgUIHelper.GUILayoutLabel("Voice Communication Channels", ctgUIHelper.smallHeading);
                GUILayout.FlexibleSpace ();
                GUILayout.EndHorizontal ();

                GUILayout.Space(largeLineSpace);

                // Draw channel list.
                Dictionary<int, ctgServer.ChannelItem> channelList = clientController.DupeChannelList();
                // Draw user list.
                Dictionary<int, ctgServer.UserItem> userList = clientController.DupeUserList();
                // The session ID is used to tell which channels the local player is in.
                int mySessionID = clientController.GetSessionID();

                // The scroll position is kept in voiceCommListScrollBar so it survives across
                // frames. GUIStyle.none hides Unity's built-in scroll bars; the custom bar is
                // drawn after the area ends.
                voiceCommListScrollBar.listScroll = GUILayout.BeginScrollView(voiceCommListScrollBar.listScroll, false, false, GUIStyle.none, GUIStyle.none,
                                                      GUILayout.Width(viewW), GUILayout.Height(scrollAreaRect.height));

                int maxChanScroll = 0;

                if (channelList != null)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Space(20 * xScale);
                   

                    GUILayout.FlexibleSpace ();

                    // Draw scenario/ship channels first, top down
                    ctgGameType currentGameType = ctgGlobal.GetGameType();

                    // With no game type, the placeholder scenario channel gets an empty id after
                    // its bar.
                    string gameTypeId = string.Empty;
                    if (currentGameType != null)
                    {
                        gameTypeId = currentGameType.id;
                    }

                    string shipId = ctgGlobal.Get("teamName");

                    // Make a fake ship channel.
                    ctgServer.ChannelItem myShipChannel = new ctgServer.ChannelItem();
                    // The placeholders have id -1 so there is always a ship and scenario column to
                    // show. DrawChannel disables a channel with id of 0 or less when not in a
                    // network room.
                    myShipChannel.packetChannel = new ctgServer.PacketChannel();
                    myShipChannel.packetChannel.id = -1;
                    myShipChannel.packetChannel.name = clientController.CurrentShipChannelName(shipId);

                    // Make a fake scenario channel.
                    ctgServer.ChannelItem myScenarioChannel = new ctgServer.ChannelItem();
                    myScenarioChannel.packetChannel = new ctgServer.PacketChannel();
                    myScenarioChannel.packetChannel.id = -1;
                    // Uses the same prefix|id form that the loop below splits on.
                    myScenarioChannel.packetChannel.name = "quintet_scenario|" + gameTypeId;

                    // See if we're in these channels already.
                    foreach (ctgServer.ChannelItem item in channelList.Values)
                    {
                        // Get scenario|type name
                        string[] parts = item.packetChannel.name.Split('|');
                        // Channel names without a '|' have no id part and are ignored.
                        if (parts.Length < 2)
                        {
                            continue;
                        }

                        // A server channel whose id part matches replaces the placeholder. If
                        // several match, the last one enumerated wins.
                        if (parts[0].StartsWith("quintet_ship"))
                        {
                            if (parts[1] == shipId)
                            {
                                myShipChannel = item;
                            }
                        }
                        else if (parts[0].StartsWith("quintet_scenario"))
                        {
                            if (parts[1] == gameTypeId)
                            {
                                myScenarioChannel = item;
                            }
                        }
                    }

                    // Draw scenario channel first.
                    int nameC = 0;
                    // Channels are drawn left to right: scenario, then ship, then presets. Each
                    // DrawChannel reports its listed user count, and the largest count is kept.
                    DrawChannel(rr, mySessionID, userList, myScenarioChannel, out nameC);
                    if (nameC > maxChanScroll)
                    {
                        maxChanScroll = nameC;
                    }

                    nameC = 0;
                    DrawChannel(rr, mySessionID, userList, myShipChannel, out nameC);
                    if (nameC > maxChanScroll)
                    {
                        maxChanScroll = nameC;
                    }

                    // Draw remaining preset channels
                    foreach (ctgServer.ChannelItem item in channelList.Values)
                    {
                        // Only preset channels are drawn here, including sysop presets, which
                        // DrawChannel skips for non-sysops. Ship and scenario channels for other
                        // ships or scenarios are not drawn.
                        if(!(item.packetChannel.name.StartsWith("quintet_pre"))){
                           continue;
                        }

                        nameC = 0;
                        DrawChannel(rr, mySessionID, userList, item, out nameC);
                        if (nameC > maxChanScroll)
                        {
                            maxChanScroll = nameC;
                        }
                    }

                    GUILayout.FlexibleSpace ();
                    GUILayout.EndHorizontal();
                }
              

                GUILayout.EndScrollView();

                // For example, if the busiest channel lists 5 users, the scroll bar receives 8.
                tinyCount += maxChanScroll;
            }
        }

		GUILayout.FlexibleSpace();

		// Close box
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
        if (ctgUIHelper.GreenMediumButton("Close", rr)
            || joystick.AButtonPressed()
            || joystick.BButtonPressed())
        {
            PlayButtonPress();
            // Unlike the user editor, Close here hides all option panels through HideAll.
            HideAll();
        }
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(40.0f*yScale);

		GUILayout.EndArea();

        float sbWidth = 40.0f * xScale;

        // The bar sits 30 scaled units to the right of the scroll area, at the same height.
        // Because scrollAreaRect was built from rr, these are screen coordinates, which is why the
        // bar is drawn after EndArea.
        voiceCommListScrollBar.scrollRect = new Rect(scrollAreaRect.x + scrollAreaRect.width + 30*xScale, scrollAreaRect.y, sbWidth, viewH);
        voiceCommListScrollBar.scrollRectFudge = new Rect(voiceCommListScrollBar.scrollRect);
        // scrollRectFudge is the bar's rect widened by 20 scaled units.
        voiceCommListScrollBar.scrollRectFudge.width += 20 * xScale;

        voiceCommListScrollBar.DrawScrollBar(8, tinyCount, 40.0f, xScale, yScale);
	}

    /// <summary>
    /// Draws one vertical column: a join/leave button followed by the names of the channel's users.
    /// The number of names listed comes back in nameCount. A channel that is not joinable draws
    /// nothing and reports 0.
    /// </summary>
    void DrawChannel(Rect r, int mySessionID, Dictionary<int, ctgServer.UserItem> userList, ctgServer.ChannelItem channelItem, out int nameCount)
    {
        nameCount = 0;

        // One timestamp is taken for the whole column, so every user's talking check is measured
        // against the same moment.
        System.DateTime dt = System.DateTime.Now;

        float butWidth = 190 * xScale;

        // Membership is found by looking for our session ID in the channel's user ID list. A null
        // list means we are not in the channel.
        bool amInChannel = false;
        if (channelItem.packetChannel.userList != null)
        {
            if (channelItem.packetChannel.userList.Contains(mySessionID))
            {
                amInChannel = true;
            }
        }

        // Get scenario|type name
        string[] parts = channelItem.packetChannel.name.Split('|');
        // A name with no '|' part returns before anything is drawn.
        if (parts.Length < 2)
        {
            return;
        }

        string niceName = parts[1];
        
        bool couldJoinThisChannel = false;

        bool isShip = false;
        bool isScenario = false;
        bool siteDisabled = false;
        bool isSYSOP = false;

        // Classifies the channel by its prefix. Presets are joinable, but sysop presets only for
        // sysops; because they also start with quintet_pre, they are checked inside this branch.
        // Ship and scenario channels are joinable but disabled on the main menu, or when they are
        // placeholders and we are not in a room. Anything else is not drawn.
        if (parts[0].StartsWith("quintet_pre"))
        {
            couldJoinThisChannel = true;

            if (parts[0].StartsWith("quintet_pre_SYSOP"))
            {
                isSYSOP = true;

                if (gs.isSYSOP)
                {
                    // Okay.
                }
                else
                {
                    // Not allowed.
                    couldJoinThisChannel = false;
                }
            }
        }
        else if (parts[0].StartsWith("quintet_ship"))
        {
            isShip = true;
            couldJoinThisChannel = true;

            // You're in the ship channel

            string current = sceneController.GetCurrentScene();
            if (current == "mainMenu")
            {
                siteDisabled = true;
            }
            else if (channelItem.packetChannel.id <= 0 && !(ctgNet.InRoom()))
            {
                siteDisabled = true;
            }
            else
            {
                // It's okay.
            }

            // Ship and scenario buttons show a fixed label rather than the id part of their name.
            niceName = "Your Ship";
        }
        else if (parts[0].StartsWith("quintet_scenario"))
        {
            isScenario = true;
            couldJoinThisChannel = true;

            string current = sceneController.GetCurrentScene();
            if (current == "mainMenu")
            {
                siteDisabled = true;
            }
            else if (channelItem.packetChannel.id <= 0 && !(ctgNet.InRoom()))
            {
                siteDisabled = true;
            }
            else
            {
                // It's okay.
            }

            niceName = "Scenario";
        }
        else
        {
            couldJoinThisChannel = false;
        } 
        if (!couldJoinThisChannel)
        {
            // Skip if nothing valid.
            return;
        }

        GUILayout.BeginVertical(GUILayout.Width(butWidth));

        GUIStyle cStyle = ctgUIHelper.superSmallButtonOff;
        // Ship and scenario buttons use the wide styles.
        if (isShip || isScenario)
        {
            cStyle = ctgUIHelper.superSmallButtonOffWide;    
        }

        // Colours are applied in order, so a later match overrides an earlier one: ship is green,
        // scenario is red and sysop is purple.
        Color btColor = Color.white;
        if (isShip)
        {
             btColor = ctgUIHelper.colorGreen;   
        }
        if (isScenario)
        {
            btColor = ctgUIHelper.colorRed;
        }
        if (isSYSOP)
        {
            btColor = ctgUIHelper.colorPurple;
        }

        if (siteDisabled)
        {
            // A disabled channel is drawn half transparent, and its click result is ignored.
            GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

            ctgUIHelper.Button(niceName, cStyle, btColor, true, r);

            GUI.color = Color.white;
        }
        else if (amInChannel)
        {
            // When already in the channel, the button uses the "on" style and clicking it leaves
            // the channel. Otherwise clicking switches to it.
            cStyle = ctgUIHelper.superSmallButtonOn;
            if (isShip || isScenario)
            {
                cStyle = ctgUIHelper.superSmallButtonOnWide;
            }

            if (ctgUIHelper.Button(niceName, cStyle, btColor, true, r))
            {
                PlayButtonPress();
                clientController.LeaveChannel(channelItem.packetChannel.name);
            }
        }
        else
        {
            if (ctgUIHelper.Button(niceName, cStyle, btColor, true, r))
            {
                PlayButtonPress();
                clientController.SwitchChannel(channelItem.packetChannel.name);
            }
        }

        GUILayout.Space(yScale * 10);

        // Draw channel.
        string finalPressedString = string.Empty;

        // The loop below runs once, or not at all for a disabled channel. A disabled channel
        // therefore lists no users and shows "(unavailable)".
        int maxDraw = 1;
        Color robotColor = new Color(0.5f, 0.5f, 0.5f);

        // Siteaban from above.
        if (siteDisabled)
        {
            maxDraw = 0;
        }

        for (int i = 0; i < maxDraw; i++)
        {
            if(channelItem.packetChannel.userList != null){
                foreach (int id in channelItem.packetChannel.userList)
                {
                    ctgServer.UserItem userItem = null;
                    // User IDs missing from userList are skipped and not counted.
                    if (userList.TryGetValue(id, out userItem))
                    {
                        string name = userItem.packetUser.name;

                        bool isTalking = false;
                        System.TimeSpan timeDiff = dt - userItem.lastIncomingVoicePacket;
                        int msSinceLast = (int)timeDiff.TotalMilliseconds;
                        // A user counts as talking if their last voice packet arrived under 250 ms
                        // ago. For example, a packet at 0.100 s and now at 0.300 s gives 200 ms,
                        // so the dot is shown.
                        if (msSinceLast < 250)
                        {
                            isTalking = true;
                        }

                        GUI.color = Color.white;

                        string addStr = string.Empty;

                        string preSymbol = string.Empty;

                        bool isMute = gs.IsMuted(name);
                        bool isFriend = gs.IsFriend(name);

                        if (isMute)
                        {
                            GUI.color = new Color(0.4f, 0.4f, 0.4f);
                        }

                        if (isFriend)
                        {
                            // Friend green is set after mute grey, so a muted friend shows green.
                            GUI.color = new Color(0.0f, 1.0f, 0.0f);
                        }

                        preSymbol = " ";
                        if (isTalking)
                        {
                            // Talking users get a dot in front of their name; others get a space
                            // so the names stay aligned.
                            preSymbol = "•";
                        }

                        // Our own name is a plain label rather than a button, so the editor cannot
                        // be opened for ourselves. The comparison ignores case.
                        if (name.ToLower() == gs.userName.ToLower())
                        {
                            // It's us
                            GUI.color = ctgUIHelper.smallTextButton.normal.textColor;
                            GUILayout.Label(preSymbol + name + addStr, ctgUIHelper.smallText);
                            GUI.color = Color.white;
                        }
                        else if (GUILayout.Button(preSymbol + name + addStr, ctgUIHelper.smallTextButton))
                        {
                            UserEditorPopUp(name);
                        }

                        GUI.color = Color.white;

                        // Counts only names actually drawn; this is what the caller uses to size
                        // the scroll bar.
                        nameCount++;

                    }
                }
            }
        }

        if (nameCount == 0)
        {
            string str = "(empty)";
            // Zero names shows "(empty)", or "(unavailable)" when the channel is disabled.
            if (siteDisabled)
            {
                str = "(unavailable)";
            }
            ctgUIHelper.GUILayoutLabel("<color=#444444>" + str + "</color>", ctgUIHelper.smallText, GUILayout.Width(butWidth));
        }
        else
        {

        }
       
        GUILayout.FlexibleSpace();

        GUILayout.EndVertical();

        // Horizontal gap before the next channel's column.
        GUILayout.Space(30*xScale);
    }
}
