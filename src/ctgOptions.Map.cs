/*
 * Draws three centred IMGUI panels: the warp keypad, the lobby prompt and the galaxy map with its
 * location lists. DrawMap is the entry point for the map. It blacks out the scene, then either
 * hands off to CoordsMode or lays out the header, the filter, the tile grid, the description
 * columns and the buttons. Both the keypad and the grid send a chosen warp target through
 * SendCoords. Fields that persist between GUI passes carry the keypad text (coordsModeEntry), the
 * grid filter (mapFilter) and the capture lists. Each panel clears its own draw flag to close
 * itself once a warp sequence begins or the network drops.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ctgOptions : MonoBehaviour
{
    /// <summary>
    /// Numeric keypad for typing a destination as "X-Y". Keys build coordsModeEntry one character
    /// per press; OK validates it with CheckCoords and sends it, and Cancel discards it.
    /// </summary>
    void CoordsMode(ctgGameType currentGameType)
    {
        // The panel is 1200x1140 before scaling and is centred on screen by the rect below.
        float width = 1200f * xScale;
        float height = 1140f * yScale;
        Texture2D blackTex = ctgUIHelper.roundedRectBlackOn;
        Color tintColor = ctgUIHelper.colorBlue; tintColor.a = 0.8f;
        Rect colorRect = new Rect((Screen.width / 2) - (width / 2f), (Screen.height / 2) - (height / 2f), width, height);
        // Tint only the background texture, then reset GUI.color to white so the controls drawn
        // afterwards are not tinted blue.
        GUI.color = tintColor;
        GUI.DrawTexture(colorRect, blackTex, ScaleMode.StretchToFill);
        GUI.color = Color.white;

        float xIndent = 40f * xScale;
        float border = 6f * yScale;

        // Every layout call after this is placed relative to colorRect, and it must be closed by
        // the EndArea at the end of the method.
        GUILayout.BeginArea(colorRect);
        GUILayout.Space(40f * yScale);

        Color shortcutTextColor = ctgUIHelper.colorBlue;
        GUIStyle shortcutLabelStyle = new GUIStyle(ctgUIHelper.normalText);
        GUIStyle shortcutTextStyle = ctgUIHelper.normalTextCentered;
        shortcutLabelStyle.margin.left = (int)xIndent;

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("Warp Coordinates", ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(30f * yScale);

        // Web-API maps show the raw coordinate with its comma turned into " - ", so "12,340" reads
        // "12 - 340", the same shape the keypad expects. Other maps use CoordsName.
        string coordsName = ctgGameType.CoordsName(ctgGlobal.currentCoords);
        if(currentGameType.map.useWebAPI){
            coordsName = ctgGlobal.currentCoords.Replace(",", " - ");
        }
        ctgUIHelper.GUILayoutLabel("<color=#888888>Current Location:</color> <color=#ffffff>" + coordsName + "</color>", ctgUIHelper.normalTextCentered);
        ctgUIHelper.GUILayoutLabel("<color=#888888>Select warp destination:</color>", ctgUIHelper.normalTextCentered);
        GUILayout.Space(40f * yScale);

        // Buttons
        float buttonSize = 250f * yScale;
        // Every key uses this one style. All its states share one background, so keys do not
        // highlight on hover or press. The width takes both scale factors (250 * yScale * xScale),
        // and the height copies the width so the key stays square.
        GUIStyle smallButton = new GUIStyle(ctgUIHelper.smallButtonOff);
        smallButton.normal.background = ctgUIHelper.mediumGrey;
        smallButton.hover.background = smallButton.normal.background;
        smallButton.active.background = smallButton.normal.background;
        smallButton.focused.background = smallButton.normal.background;
        smallButton.fixedWidth = buttonSize * xScale;
        smallButton.fixedHeight = smallButton.fixedWidth; // make it a square
        

        float yIndent = 10f * yScale;
        float xButtonIndent = 10f * xScale;

        Color color1 = UIHelper.HexToColor("#00aa00");
        Color color2 = UIHelper.HexToColor("#ffaa00");

        // Rows 1-2-3, 4-5-6 and 7-8-9, then "-", 0 and backspace. Each press appends to the field,
        // so the typed text survives from one GUI pass to the next.
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if(ctgUIHelper.Button("1", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "1";
        }
        GUILayout.Space(xButtonIndent);
        if(ctgUIHelper.Button("2", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "2";
        }
        GUILayout.Space(xButtonIndent);
        if(ctgUIHelper.Button("3", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "3";
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(yIndent);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if(ctgUIHelper.Button("4", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "4";
        }
        GUILayout.Space(xButtonIndent);
        if(ctgUIHelper.Button("5", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "5";
        }
        GUILayout.Space(xButtonIndent);
        if(ctgUIHelper.Button("6", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "6";
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(yIndent);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if(ctgUIHelper.Button("7", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "7";
        }
        GUILayout.Space(xButtonIndent);
        if(ctgUIHelper.Button("8", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "8";
        }
        GUILayout.Space(xButtonIndent);
        if(ctgUIHelper.Button("9", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "9";
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(yIndent);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The separator is drawn in orange to set it apart from the green digits. Nothing limits
        // how many are typed; CheckCoords rejects any entry that does not split into exactly two
        // parts.
        if(ctgUIHelper.Button("-", smallButton, color2, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "-";
        }
        GUILayout.Space(xButtonIndent);
        if(ctgUIHelper.Button("0", smallButton, color1, true, colorRect)){
            PlayButtonPress();
            coordsModeEntry += "0";
        }
        GUILayout.Space(xButtonIndent);
        // Backspace drops the last character, and the length guard keeps Substring from throwing
        // when the entry is empty.
        if(ctgUIHelper.Button("<", smallButton, color2, true, colorRect)){
            PlayButtonPress();
            if(coordsModeEntry.Length > 0){
                coordsModeEntry = coordsModeEntry.Substring(0, coordsModeEntry.Length - 1);
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(40f * yScale);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // Echo of what has been typed so far.
        ctgUIHelper.GUILayoutLabel(coordsModeEntry, ctgUIHelper.mediumHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
       
        // Cancel or the joystick B button throws the entry away and closes every panel.
        if(ctgUIHelper.RedMediumButton("Cancel", colorRect) || joystick.BButtonPressed()){
            coordsModeEntry = string.Empty;
            PlayButtonPress();
            HideAll();
        }
        GUILayout.Space(20f * xScale);
        // Send, close and clear only when CheckCoords accepts the entry. A rejected entry stays on
        // screen and the keypad stays open, so it can be corrected.
        if(ctgUIHelper.GreenMediumButton("OK", colorRect) || joystick.AButtonPressed()){
            string coordsToSend = string.Empty;
            if(CheckCoords(coordsModeEntry, out coordsToSend)){
                SendCoords(coordsToSend);
                PlayButtonPress();
                HideAll();
                coordsModeEntry = string.Empty;
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(40f * yScale);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Lobby panel. The master client gets a Start button that marks the room ready; every other
    /// player sees who they are waiting for.
    /// </summary>
    void DrawLobby(ctgGameType currentGameType)
    {
        // HideAll runs here without a return, so the rest of this pass still executes.
        if(!currentGameType.InLobby()){
            HideAll();
        }
        string teamName = ctgGlobal.Get("teamName");
        ctgTeam team = ctgTeam.FindTeam(ctgNetProp, teamName); // find our team
        // Once a warp starts or the connection is lost, clear drawLobby so later passes stop
        // drawing this panel.
        if(ctgGlobal.warpSequenceStarted || ctgGlobal.warpSequenceActivated){
            drawLobby = false;
            return;
        }
        if(!ctgNetworkController.IsConnected()){
            drawLobby = false;
            return;
        }

        float width = 1200f * xScale;
        float height = 500f * yScale;
        float blackHeight = height + 0f * yScale;
        GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.7f);
        // Translucent black band across the full screen width, vertically centred, the same height
        // as the panel.
        GUI.DrawTexture(new Rect(0.0f, (Screen.height/2) - (blackHeight/2f), Screen.width, blackHeight), ctgUIHelper.blackTex);
        GUI.color = Color.white;

        Texture2D blackTex = ctgUIHelper.roundedRectBlackOn;
        Color tintColor = ctgUIHelper.colorBlue; tintColor.a = 0.8f;
        Rect colorRect = new Rect((Screen.width / 2) - (width / 2f), (Screen.height / 2) - (height / 2f), width, height);
        GUI.color = tintColor;
        GUI.color = Color.white;
        float xIndent = 40f * xScale;
        float border = 6f * yScale;

        GUILayout.BeginArea(colorRect);
        GUILayout.Space(40f * yScale);

        Color shortcutTextColor = ctgUIHelper.colorBlue;
        GUIStyle shortcutLabelStyle = new GUIStyle(ctgUIHelper.normalText);
        GUIStyle shortcutTextStyle = ctgUIHelper.normalTextCentered;
        shortcutLabelStyle.margin.left = (int)xIndent;

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("Lobby", ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(20f * yScale);

        GUILayout.FlexibleSpace();
        // The master is told what Start does. The wording depends on whether any other players are
        // in the room, and a null player list counts as zero players.
        if(ctgNetworkController.IsMaster()){
            PhotonPlayer[] allPlayers = ctgNetworkController.GetPlayerList();
            int playerCount = 0;
            if(allPlayers != null){
                playerCount = allPlayers.Length;
            }

            if(playerCount <= 1){
                ctgUIHelper.GUILayoutLabel("The scenario begins when you hit start.", ctgUIHelper.normalTextCentered);
                ctgUIHelper.GUILayoutLabel("If you are not waiting for others, press start when ready.", ctgUIHelper.normalTextCentered);
            }
            else{
                ctgUIHelper.GUILayoutLabel("The other players are waiting for you to start the scenario.", ctgUIHelper.normalTextCentered);
                ctgUIHelper.GUILayoutLabel("When all ships are ready, press start.", ctgUIHelper.normalTextCentered);
            }

            GUILayout.Space(80f * yScale);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // Start, A or B all mark the room ready through ctgNet and then close the panel.
            if(ctgUIHelper.GreenMediumButton("Start", colorRect) || joystick.AButtonPressed() || joystick.BButtonPressed()){
                PlayButtonPress();
                ctgNet.SetRoomStateReady();
                HideAll();
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        else{
            // Non-master view: the master's name is wrapped in a white colour tag inside the grey
            // sentence.
            string masterName = ctgNet.GetMasterName();
            masterName = "<color=#ffffff>" + masterName + "</color>";
            ctgUIHelper.GUILayoutLabel("<color=#999999>Waiting for " + masterName + " to start the scenario.</color>", ctgUIHelper.normalTextCentered);
            GUILayout.Space(120f * yScale);
        }
        GUILayout.Space(40f * yScale);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Validates keypad text of the form "X-Y" and turns it into the "X,Y" form that is sent. For
    /// example, "12-340" yields true with "12,340". "0-5", "12-1001" and "1-2-3" yield false and
    /// leave coordsToSend empty.
    /// </summary>
    bool CheckCoords(string coords, out string coordsToSend)
    {
        // The out parameter is set first, so every false return hands back an empty string.
        coordsToSend = string.Empty;

        if(!coords.Contains("-")){
            return false;
        }

        string[] coordinates = coords.Split('-');
        if(coordinates.Length != 2){
            return false;
        }

        // Each half goes through CheckInt, and the resulting integers, not the typed text, are
        // what get re-joined below.
        int x = ctgGlobalVariables.CheckInt(coordinates[0]);
        int y = ctgGlobalVariables.CheckInt(coordinates[1]);

        // Both axes must fall within 1..1000, inclusive.
        if(x < 1 || x > 1000){
            return false;
        }
        if(y < 1 || y > 1000){
            return false;
        }

        coordsToSend = x.ToString() + "," + y.ToString();

        return true;
    }

    /// <summary>
    /// Sets the desired warp location for our team and clears any pending scenario choice. The grid
    /// passes an empty string here to clear the current target.
    /// </summary>
    void SendCoords(string coordsToSend)
    {
        string teamName = ctgGlobal.Get("teamName");
        ctgNet.SetDesiredLocation(coordsToSend, string.Empty, string.Empty, teamName, -1);
        ctgGlobal.nextDesiredScenario = string.Empty;
    }

    /// <summary>
    /// Galaxy map panel. It sizes the panel from map and description settings, then stacks the
    /// heading, the range hint, the filter buttons, the tile grid with optional description
    /// columns, and the Missions/OK buttons.
    /// </summary>
    void DrawMap(ctgGameType currentGameType)
    {
        // Map-only consoles see the tiles but cannot click them, and they get no Missions button.
        bool mapOnly = MapOnly();
        string teamName = ctgGlobal.Get("teamName");
        ctgTeam team = ctgTeam.FindTeam(ctgNetProp, teamName); // find our team
        // A warp in progress closes the map at once.
        if(ctgGlobal.warpSequenceStarted || ctgGlobal.warpSequenceActivated){
            drawMap = false;
            return;
        }
        // A disconnect clears drawMap, but there is no return, so this pass still draws.
        if(!ctgNetworkController.IsConnected()){
            drawMap = false;
        }

        ctgUIHelper.BlackOut(0.9f); // draw black over the skybox to keep regular gameplay hidden

        // The keypad takes over the whole panel; it still draws over the blackout above.
        if(useCordsMode){
            CoordsMode(currentGameType);
            return;
        }

        // keep in mind there is an 80 pixel blank, transparent area at the top for drawing the OK & MISSION buttons. 

        float width = 1200f * xScale;
        // The 1140 base height plus the 80-pixel top strip gives a total of 1220 * yScale.
        float height = 1140f * yScale;
        if(mapOnly){
            width = 1000f * xScale;
        }
        height = height + (80f * yScale); // unhide the 80 pixels at the top

        // Description columns widen the panel: 200 for the first column, plus 250 for each of the
        // thresholds 25, 50 and 75 that the location count exceeds. For example, 60 locations add
        // 200+250+250 = 700, so a full map is 1900 * xScale wide.
        float extraWidth = 0f;
        if(currentGameType.useLocationDescriptions){
            extraWidth += 200f * xScale;
            if(currentGameType.map.TotalLocations() > 25){
                extraWidth += 250f * xScale;
            }
            if(currentGameType.map.TotalLocations() > 50){
                extraWidth += 250f * xScale;
            }
            if(currentGameType.map.TotalLocations() > 75){
                extraWidth += 250f * xScale;
            }
        }
        width = width + extraWidth;

        Texture2D blackTex = ctgUIHelper.roundedRectBlackOn;
        Color tintColor = ctgUIHelper.colorBlue; tintColor.a = 0.8f;
        Rect colorRect = new Rect((Screen.width / 2) - (width / 2f), (Screen.height / 2) - (height / 2f), width, height);
        GUI.color = tintColor;
        GUI.DrawTexture(colorRect, blackTex, ScaleMode.StretchToFill);
        GUI.color = Color.white;

        float xIndent = 40f * xScale;
        float border = 6f * yScale;

        GUILayout.BeginArea(colorRect);
        GUILayout.Space(40f * yScale);

        Color shortcutTextColor = ctgUIHelper.colorBlue;
        GUIStyle shortcutLabelStyle = new GUIStyle(ctgUIHelper.normalText);
        GUIStyle shortcutTextStyle = ctgUIHelper.normalTextCentered;
        shortcutLabelStyle.margin.left = (int)xIndent;

        // With descriptions shown, the heading block is padded 100 * xScale on the left and 200 +
        // extraWidth on the right. The same condition opens and closes the wrapper, so the
        // Begin/End calls stay paired.
        if(currentGameType.useLocationDescriptions){
            GUILayout.BeginHorizontal();
            GUILayout.Space(100f * xScale);
            GUILayout.BeginVertical();
        }

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        ctgUIHelper.GUILayoutLabel("Galaxy Map", ctgUIHelper.largeHeading);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(20f * yScale);

        ctgUIHelper.GUILayoutLabel("<color=#888888>Current Location:</color> <color=#ffffff>" + ctgGameType.CoordsName(ctgGlobal.currentCoords) + "</color>", ctgUIHelper.normalTextCentered);

        ctgUIHelper.GUILayoutLabel("<color=#888888>Select warp destination:</color>", ctgUIHelper.normalTextCentered);

        // Range hint: below 2 means only adjacent sectors, below 3 means two sectors away, and 3
        // or more shows no hint.
        if(currentGameType.maxWarpDistance < 2f){
            ctgUIHelper.GUILayoutLabel("You can only warp to an adjacent area.", ctgUIHelper.smallTextCentered);
        }
        else if(currentGameType.maxWarpDistance < 3f){
            ctgUIHelper.GUILayoutLabel("You can warp up to 2 sectors away.", ctgUIHelper.smallTextCentered);
        }

        GUILayout.Space(10f * yScale);
        DrawMapFilter(colorRect);


        if(currentGameType.useLocationDescriptions){
            GUILayout.EndVertical();
            GUILayout.Space(200f + extraWidth);
            GUILayout.EndHorizontal();
        }

        GUILayout.Space(20f * yScale);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical();
        // The grid also refills the captureLists and captureListsTotal fields as it draws.
        int[] captureListsCount = DrawMapGrid(currentGameType, mapOnly, colorRect);
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical();
        GUILayout.Space(20f * yScale);

        if(currentGameType.useLocationDescriptions){
            DrawLocationDescriptions(currentGameType);
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Missions appears only when the game type has a mission list and this console may act.
        // drawMissions is set after HideAll, so the flag ends true whatever HideAll resets.
        if(currentGameType.missionList != null && !mapOnly){
            if(ctgUIHelper.GreenMediumButton("Missions", colorRect)){
                PlayButtonPress();
                HideAll();
                drawMissions = true;
            }
            GUILayout.Space(40f * xScale);
        }

        // OK, A or B close the map.
        if(ctgUIHelper.GreenMediumButton("OK", colorRect) || joystick.AButtonPressed() || joystick.BButtonPressed()){
            PlayButtonPress();
            HideAll();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(40f * yScale);
        GUILayout.EndArea();
    }

    /// <summary>
    /// Alternative description list that puts each titled location into one of six columns by race
    /// ("White", "Yellow", "Red", "Green", "Blue", or anything else). Above 25 locations it repacks
    /// the lines into up to nine columns of nine.
    /// </summary>
    void DrawLocationDescriptionsSorted(ctgGameType currentGameType)
    {
        string[] allColumn = new string[6] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        string[] final = new string[9] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        int[] totalSectors = new int[6];

        // The scan covers at least 3x3 cells. Cells with no location come back null and are
        // skipped.
        int width = currentGameType.map.width;
        if(width < 3){ width = 3; }

        int height = currentGameType.map.height;
        if(height < 3){ height = 3; }

        int total = currentGameType.map.TotalLocations();

        for(int y = 0; y < height; y++)
        {
            for(int x = 0; x < width; x++)
            {
                string coords = x.ToString() + "," + y.ToString();
                ctgLocation location = currentGameType.map.FindLocation(coords); // current sector
                if(location == null){ continue; }
                // Locations with an empty title are left out of the list.
                if(location.title == string.Empty){ continue; }

                string coordsName = ctgGameType.CoordsName(location.coords);

                string ownerName = string.Empty;
                Color tileColor = ctgGameType.GetTileColor(clientController, currentGameType, location, out ownerName);
                string tileColorHex = UIHelper.ColorToHex(tileColor);

                string line = string.Empty;
                line = coordsName + " " + location.title;
                // Strips these words and their trailing space from the display text. Each line is
                // then wrapped in a colour tag for its tile colour and ends with a newline.
                line = line.Replace("Human ", string.Empty).Replace("Zurna ", string.Empty).Replace("Davul ", string.Empty).Replace("Santoor ", string.Empty).Replace("Udu ", string.Empty).Replace("Zone ", string.Empty);
                line = "<color=" + tileColorHex + ">" + ctgUIHelper.LanguageFilter(line) + "</color>\n";


                // Any race outside the five named ones falls into the last column.
                int colNum = 5;
                switch(location.race){
                    case "White": colNum = 0; break;
                    case "Yellow": colNum = 1; break;
                    case "Red": colNum = 2; break;
                    case "Green": colNum = 3; break;
                    case "Blue": colNum = 4; break;
                    default: colNum = 5; break;
                }

                allColumn[colNum] += line;
                totalSectors[colNum]++;
            }
        }

        GUILayout.BeginHorizontal();

        // The threshold uses TotalLocations, which may count locations skipped above. When
        // repacking, race columns are read in order and poured into the final columns nine lines
        // at a time. For example, 30 lines fill columns 0-2 and put 3 lines in column 3. Column 8
        // is the cap, so everything past 81 lines piles into it.
        if(total > 25){

            // pack the columns to 9 lines each
            int colNum = 0;
            int totalInCol = 0;
            for(int i = 0; i < allColumn.Length; i++)
            {
                // Each column ends with a newline, so the split yields a trailing empty element,
                // which the check below skips.
                string[] lines = allColumn[i].Split("\n"[0]);
                for(int x = 0; x < lines.Length; x++)
                {
                    if(lines[x] == string.Empty){ continue; }
                    final[colNum] += lines[x] + "\n";
                    totalInCol++;
                    if(totalInCol >= 9){
                        totalInCol = 0;
                        colNum++;
                        if(colNum > 8){ colNum = 8; }
                    }
                }
            }

            for(int i = 0; i < final.Length; i++)
            {
                if(i > 0){ GUILayout.Space(16f * xScale); }
                ctgUIHelper.GUILayoutLabel(final[i], ctgUIHelper.superSmallText);
            }
        }
        else{
            // Up to 25 locations: the six race columns are drawn side by side as they are.
            for(int i = 0; i < allColumn.Length; i++)
            {
                if(i > 0){ GUILayout.Space(20f * xScale); }
                ctgUIHelper.GUILayoutLabel(allColumn[i], ctgUIHelper.superSmallText);
            }
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Lists every location on the map, coloured by tile owner, in columns of 25 lines. For
    /// example, 60 locations give columns of 25, 25 and 10.
    /// </summary>
    void DrawLocationDescriptions(ctgGameType currentGameType)
    {
        string allText = string.Empty;

        int width = currentGameType.map.width;
        if(width < 3){ width = 3; }

        int height = currentGameType.map.height;
        if(height < 3){ height = 3; }

        int totalSectors = 0;

        // The negative space pulls the columns 250 * yScale upward, next to the grid.
        GUILayout.Space(-250f * yScale);
        GUILayout.BeginHorizontal();
        for(int y = 0; y < height; y++)
        {
            for(int x = 0; x < width; x++)
            {
                string coords = x.ToString() + "," + y.ToString();
                ctgLocation location = currentGameType.map.FindLocation(coords); // current sector
                if(location == null){ continue; }
                string coordsName = ctgGameType.CoordsName(location.coords);

                string ownerName = string.Empty;
                Color tileColor = ctgGameType.GetTileColor(clientController, currentGameType, location, out ownerName);
                string tileColorHex = UIHelper.ColorToHex(tileColor);

                allText += "<color=" + tileColorHex + ">" + ctgUIHelper.LanguageFilter(coordsName + " " + location.title) +  "</color>\n";

                totalSectors++;
                // Every 25th entry flushes the current column and starts a new one.
                if(totalSectors >= 25){
                    ctgUIHelper.GUILayoutLabel(allText, ctgUIHelper.smallText);
                    GUILayout.Space(40f * xScale);
                    totalSectors = 0;
                    allText = string.Empty;
                }
            }
        }

        // Draws whatever is left after the loop. When the count is an exact multiple of 25, this
        // is an empty label.
        ctgUIHelper.GUILayoutLabel(allText, ctgUIHelper.smallText);

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws the sector grid row by row as square buttons, scaled so the longer map side fits the
    /// same space. Tile colour, blink, current-position marker and range decide each button's look.
    /// In-range tiles send a warp target when clicked. Owned tiles are also recorded into the
    /// capture list fields.
    /// </summary>
    int[] DrawMapGrid(ctgGameType currentGameType, bool mapOnly, Rect r)
    {
        string teamName = ctgGlobal.Get("teamName");
        Dictionary<string, ctgLocation> locDictionary = currentGameType.map.GetLocationDictionary();

        // gets the maximum between width and height of the game type
        int highSide = Mathf.Max(currentGameType.map.width, currentGameType.map.height);

        int width = currentGameType.map.width;
        if(width < 3){ width = 3; }

        int height = currentGameType.map.height;
        if(height < 3){ height = 3; }

        if(highSide < 3){ highSide = 3; }

        // size of each map cell
        float lx = Mathf.Floor(600 / (float)highSide);

        float indentX = 16f * xScale;
        // The gap uses integer division of 64 by (side - 1), clamped to 2..16 and then scaled. A
        // 10-wide map gives 64/9 = 7, a 3-wide map gives 32, clamped to 16, and a 40-wide map
        // gives 1, raised to 2.
        int denominator = highSide - 1;
        if(denominator > 0){
            indentX = Mathf.Floor((float)(64 / denominator));
            if(indentX < 2f){ indentX = 2f; }
            if(indentX > 16f){ indentX = 16f; }
            indentX *= xScale;
        }

        GUIStyle smallButton = new GUIStyle(ctgUIHelper.smallButtonOff);
        smallButton.normal.background = ctgUIHelper.lightGrey;
        smallButton.hover.background = ctgUIHelper.grey9;
        smallButton.active.background = ctgUIHelper.grey9;
        smallButton.focused.background = ctgUIHelper.grey9;
        smallButton.fixedWidth = lx * xScale;
        smallButton.fixedHeight = smallButton.fixedWidth; // make it a square

        // The restricted, current-location and spare circle styles copy smallButton, so all of
        // them keep the same square size.
        GUIStyle restrictedButton = new GUIStyle(smallButton);
        restrictedButton.normal.background = ctgUIHelper.mediumGrey;
        restrictedButton.hover.background = restrictedButton.normal.background;
        restrictedButton.active.background = restrictedButton.normal.background;
        restrictedButton.focused.background = restrictedButton.normal.background;

        GUIStyle circleOn = new GUIStyle(smallButton);
        circleOn.normal.background = ctgUIHelper.circleOnMap;
        circleOn.hover.background = circleOn.normal.background;
        circleOn.active.background = circleOn.normal.background;
        circleOn.focused.background = circleOn.normal.background;

        GUIStyle circleOff = new GUIStyle(smallButton);
        circleOff.normal.background = ctgUIHelper.circleOff;
        circleOff.hover.background = circleOff.normal.background;
        circleOff.active.background = circleOff.normal.background;
        circleOff.focused.background = circleOff.normal.background;

        string gameType = currentGameType.gameName.ToLower();

        // Returned as a fresh zeroed array. The capture lists live in fields and are cleared here
        // on every draw, with captureListsTotal indexed by captureLists.Length.
        int[] captureListsCount = new int[10];
        for(int i = 0; i < captureLists.Length; i++){
            captureLists[i] = string.Empty;
            captureListsTotal[i] = 0;
        }

        float alpha = 1.0f;
        bool captureGame = currentGameType.map.hasCapture;

        // Map Squares
        for(int y = 0; y < height; y++)
        {
            GUILayout.BeginHorizontal();
            for(int x = 0; x < width; x++)
            {
                GUIStyle styleUsed = smallButton;

                // draw all tiles as small squares
                string coords = x.ToString() + "," + y.ToString();
                ctgLocation location = currentGameType.map.FindLocation(coords); // current sector

                // Empty cells still draw a faint button whose click is ignored, so the grid
                // columns stay aligned.
                if(location == null){
                    GUI.color = Color.white;
                    GUI.backgroundColor = Color.white;
                    ctgUIHelper.Button(string.Empty, styleUsed, new Color(1f,1f,1f,0.1f), true, r);
                    GUILayout.Space(indentX);
                    continue;
                }

                string coordsName = ctgGameType.CoordsName(location.coords);

                GUI.color = Color.white;
                GUI.backgroundColor = Color.white;

                string ownerName = string.Empty;
                Color color = ctgGameType.GetTileColor(clientController, currentGameType, location, out ownerName);

                // capture count
                int teamNum = currentGameType.FindTeamNum(ownerName);
                if(teamNum >= 0){
                    if(captureLists[teamNum] != string.Empty)
                        captureLists[teamNum] += "|";

                    captureLists[teamNum] += coordsName;
                    captureListsTotal[teamNum]++;
                }

                // Blink warp target
                if(ctgGlobal.nextDesiredLocation == location.coords){
                    color.a = infoBlink.GetAlpha();
                }

                // Current Location
                if(ctgGlobal.currentCoords == location.coords){
                    color.a = 0.6f;
                    styleUsed = circleOn;
                }

                float warpDistance = ctgGlobal.WarpDistance(ctgGlobal.currentCoords, location.coords);

                // A negative status marks a tile as restricted. It is drawn black with no label
                // and cannot be clicked, whatever the distance.
                if(location.locationStatus < 0){
                    color = Color.black;
                    styleUsed = restrictedButton;
                    ctgUIHelper.Button(string.Empty, styleUsed, color, true, r);
                }
                else if(warpDistance > (float)currentGameType.maxWarpDistance){
                    if(mapFilter == "warp"){
                        color.a = 0.25f; // make them really faded if they're out of range
                    }
                    ctgUIHelper.Button(coordsName, styleUsed, color, true, r);
                }
                else{
                    if(mapOnly){
                        ctgUIHelper.Button(coordsName, styleUsed, color, true, r);
                    }
                    else{
                        // Clicking the tile you are already on sends an empty target, which clears
                        // the pending warp.
                        if(ctgUIHelper.Button(coordsName, styleUsed, color, true, r)){
                            PlayButtonPress();
                            string setDesiredLocation = location.coords;
                            if(setDesiredLocation == ctgGlobal.currentCoords){
                                setDesiredLocation = string.Empty;
                            }
                            SendCoords(setDesiredLocation);
                        }
                    }
                }
                GUILayout.Space(indentX);
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(indentX);
        }

        return captureListsCount;
    }

    /// <summary>
    /// Captain consoles always get the full map. Helm consoles get it only in keypad mode, and
    /// every other console is view-only.
    /// </summary>
    bool MapOnly()
    {
        bool mapOnly = true;
        ShipConsole console = ShipConsole.GetSceneShipConsole();
        if(console.currentPlayerConsole == ShipConsole.ConsoleType.Captain){
            mapOnly = false;
        }
        if(console.currentPlayerConsole == ShipConsole.ConsoleType.Helm && useCordsMode){
            mapOnly = false;
        }

        return mapOnly;
    }

    /// <summary>
    /// Toggle between showing all sectors and only warpable ones. Each label pairs by index with
    /// the value stored in mapFilter, where an empty value means all, and "warp" is the value
    /// DrawMapGrid checks.
    /// </summary>
    void DrawMapFilter(Rect r)
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        GUIStyle smallTextButton = new GUIStyle(ctgUIHelper.superSmallTextButton);

        string[] filterText = new string[] { "all", "warpable" };
        string[] listMapFilter = new string[] { string.Empty, "warp" };

        ctgUIHelper.GUILayoutLabel("Show Sectors: ", ctgUIHelper.smallText);
        GUILayout.Space(10f * xScale);
        for(int i = 0; i < listMapFilter.Length; i++)
        {
            if(i > 0){ GUILayout.Space(10f * xScale); }
            // The active option is tinted blue. GUI.color is reset after each button, so the tint
            // does not leak onto the next one.
            if(mapFilter == listMapFilter[i]){
                GUI.color = ctgUIHelper.colorBlue;
            }
            if(ctgUIHelper.Button(filterText[i], smallTextButton, Color.white, true, r)){
                PlayButtonPress();
                mapFilter = listMapFilter[i];
            }
            GUI.color = Color.white;
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }
}
