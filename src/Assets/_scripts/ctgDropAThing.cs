/*
 * Lets a ship drop one of several items listed in thingList, which is separated by '|'. Each
 * item's cooldown comes from thingCoolDown, matched by position. Activation records the chosen
 * item, sends a "g","s" message through parentInterface, plays a sound and sets working.
 * HandleUpdate counts down the shared scan timer. If working is still set when the timer reaches
 * zero, it marks the drop as done and sends a matching "g","g" message. Draw builds the console
 * button, plus one sub-button per item when there is more than one item.
 */
using System.Collections.Generic;
using UnityEngine;

public class ctgDropAThing : ctgShipComponent {
    bool working;
    bool dropAThingWorked;
    public string thingList = "";
    public string thingCoolDown = "45|45|45"; //keep in same order as thingList. The Game will detect 3 numbers, and use the first one that will work.
    public Color[] colorList;
    public string what = "";
    public int whichDropAThing = 0; //keep track of which, to send to level scripting about what was dropped...whichever finishes last.
    public Vector3 generateOffset = Vector3.zero;
    public bool spamMode = false; //fast drop

    public override void Initialize() {
        LoadBasics();
        string[] smallPart = thingList.Split('|');
        // Only an empty selection is reset, so the chosen item survives re-initialization. An
        // empty thingList splits to one empty string, so what stays "".
        if (what == "") { //first time through
            what = smallPart[0];
        }

        termRange = ""; //not used
        termStrength = ""; //not used
        termCoolDown = ""; //included mentioned cooldown to reduce clutter.

        initialized = true;
    }

    public void Clear() {
        working = false; 
        dropAThingWorked = false;
    }

    /// <summary>
    /// Returns the position of the item in thingList. An unknown name falls back to 0, so it gets
    /// the first cooldown. For example, with "a|b|c", "b" gives 1 and "z" gives 0.
    /// </summary>
    int GetDropAThingIndex(string what) {
        string[] smallPart = thingList.Split('|');
        for (int i = 0; i < smallPart.Length; i++) {
            if (smallPart[i] == what) {
                return i;
            }
        }

        return 0;
    }

    public void StartDropAThing(string what, int whichDropAThing) {
        this.what = what;
        this.whichDropAThing = whichDropAThing;

        // For example, with thingCoolDown "45|30|10" and what "b" at index 1, "30" is parsed. If
        // the list is shorter than thingList, the index throws and the catch leaves the previous
        // coolDown in place.
        string[] smallPart = thingCoolDown.Split('|');
        try {
            this.coolDown = ctgGlobalVariables.CheckFloat(smallPart[GetDropAThingIndex(what)]);
        }
        catch {
        }

        // The message is sent before working is set, and it carries the caller's index for level
        // scripting.
        parentInterface.SendData("g", "s", whichDropAThing, this.what); //message to indicate make effects happen. Everyone will eventually spawn something.
        PlayActivateSound();
        working = true;
    }



    /// <summary>
    /// Re-arms the scan delay from timeForScan and clears working. The cooldown is looked up again
    /// from the current selection, so a selection changed since the drop is used here.
    /// </summary>
    public void StartCoolDown() {
        working = false;
        timeForScanLeft = timeForScan;

        string[] smallPart = thingCoolDown.Split('|');
        try {
            this.coolDown = ctgGlobalVariables.CheckFloat(smallPart[GetDropAThingIndex(what)]);
        }
        catch {
        }

        // Spam mode overrides any configured value with a tenth of a second.
        if (spamMode) {
            coolDown = 0.1f;
        }

        coolDownLeft = coolDown;
    }

    public bool DropAThingWorked() {
        return dropAThingWorked;
    }

    public Vector3 GenerateOffsetWithFudge() {
        // Unity's integer Random.Range excludes the upper bound, so x falls in -200..199. The
        // random value replaces generateOffset.x entirely, while y and z are kept.
        int xFudge = UnityEngine.Random.Range(-200, 200); //push the drop off a bit so they don't collide with itself
        return new Vector3(xFudge, generateOffset.y, generateOffset.z);
    }

    public override void HandleUpdate() {
        base.HandleUpdate();

        // The clamp stops the timer at exactly 0, which makes the equality test below reliable.
        if (timeForScanLeft > 0.0f) {// wait TimeForScan Period then Attach
            timeForScanLeft = Mathf.Clamp(timeForScanLeft - Time.deltaTime, 0, timeForScan);

            if (working) {
                if (timeForScanLeft == 0) { //delay complete. means the component create is scheduled to spawn components for all sharing players. so we're done!
                    dropAThingWorked = true;
                    working = false;
                    parentInterface.SendData("g", "g", whichDropAThing, this.what); //message back to sync up. 
                }
            }
        }

        // The worked flag is cleared once the cooldown has fully run out, so DropAThingWorked
        // reports true only between completion and the end of the cooldown.
        if (coolDownLeft == 0f && dropAThingWorked) {
            dropAThingWorked = false;
            working = false;
        }
    }

    public override void ConsoleActivate(ctgInterface targetInterface, int which) {
        if (targetInterface == null) { return; }

        targetInterface.console.PlayButtonPress();

        // Activation from the console always drops the currently selected item, with index 0.
        string what = this.what;
        
        this.StartDropAThing(what, 0);
    }

    public override bool Draw(ctgInterface targetInterface, int which, float xScale, float yScale, int buttonID) {
        if (!initialized) {
            Initialize();
        }
        if (ctgUIHelper == null) { return false; }

        string targetScreen = "";
        Color condColor = ctgUIHelper.colorBlue;//colorBlue
        string condName = this.componentName;

        string condValue = "Drop";

        Color eColor = ctgUIHelper.colorGreen;
        // The checks are ordered. The running scan timer takes priority, for example 2.345 shows
        // as "2.3s". Next comes any cooldown or effect time, and then zero efficiency. canUse is
        // set true only when all three pass.
        if (timeForScanLeft > 0.0f) { // is engaged
            eColor = new Color(0.3f, 0.3f, 0.3f, 1f);//colorGrey;
            condValue = (timeForScanLeft.ToString("0.0")) + "s";
            this.canUse = false;
        }
        else if (!this.CanActivate()) {
            eColor = new Color(0.3f, 0.3f, 0.3f, 1f);//colorGrey;
            if (effectTimeLeft > 0.0f) {
                condValue = effectTimeLeft.ToString("0.0") + "s";
            }
            else
            {
                condValue = this.CoolDownLeft();
            }
            this.canUse = false;
        }
        else if (this.Effeciency() <= 0) {
            this.canUse = false;
            condValue = "Disabled";
        }
        else
        {
            this.canUse = true;
        }

        string[] smallPart = thingList.Split('|');
        List<SubButton> subButtons = null;
        // Sub-buttons are built only when there are at least two items. A single item shows just
        // the main button.
        if (smallPart.Length > 1) { //if has subparts
            subButtons = new List<SubButton>();
            for (int i = 0; i < smallPart.Length; i++)
            {
                var subString = "buttonid_" + buttonID + "_sub0_" + i;
                // The input id must match the id pattern the UI builder gives sub-buttons,
                // "buttonid_<id>_sub0_<i>", for the click to select item i.
                if (uiBuilder.InputDown(subString, true)) {
                    SelectByNumber(targetInterface, i);
                }

                SubButton sb = new SubButton();
                sb.id = i.ToString();
                sb.text = smallPart[i];
                sb.active = false;
                if (this.what == smallPart[i]) {
                    sb.active = true;
                }
                subButtons.Add(sb);
            }
        }

        var part = GetSubText();
        uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, canUse,
                                            "componentButtonID_" + buttonID, condName, condValue, part, targetScreen,
                                            subButtons, "", null);

        // canUse is the value computed this frame, so a greyed button ignores presses.
        if (uiBuilder.InputDown("buttonid_" + buttonID, true) && canUse) {
            ConsoleActivate(targetInterface, which);
        }

        return true;
    }

    void SelectByNumber(ctgInterface targetInterface, int i)
    {
        string[] smallPart = thingList.Split('|');
        // Re-selecting the current item returns early, so no click sound plays.
        if (this.what == smallPart[i]) { return; }

        targetInterface.console.PlayButtonPress();
        this.what = smallPart[i];
    }

    //does not draw everything, since it's usually be part of another button.
    public void DrawDropAThingSettings(ctgInterface targetInterface, float xScale, float yScale, Rect containerRect, bool alignRight) {
        string[] smallPart = thingList.Split('|');

        GUILayout.BeginHorizontal();
        if (alignRight) { GUILayout.FlexibleSpace(); }

        GUIStyle unPress = ctgUIHelper.superSmallButtonOffWide;
        GUIStyle press = ctgUIHelper.superSmallButtonOnWide;
        for (int i = 0; i < smallPart.Length; i++) {
            GUIStyle thisButton = unPress;
            if (this.what == smallPart[i]) {
                thisButton = press;
            }

            // colorList is indexed in parallel with thingList and needs at least as many entries
            // as there are items.
            Color color = colorList[i];
            if (ctgUIHelper.Button(smallPart[i], thisButton, color, true, containerRect)) {
                SelectByNumber(targetInterface, i);
            }
            if (i < smallPart.Length - 1) {
                GUILayout.Space(10.0f * xScale);
            }
        }

        if (!alignRight) { GUILayout.FlexibleSpace(); }
        GUILayout.EndHorizontal();
    }
}
