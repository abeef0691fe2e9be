/*
 * Drives a ship component that either hacks or boosts a target's engines, weapons or shields,
 * chosen by the one-letter code in what. Each UI pass, Draw uses CanInterfaceWithTarget,
 * CanSeeTarget and CanActivate to decide whether the button is usable and what it reads. A press
 * goes through ConsoleActivate to StartHack, which sends a start message through the parent
 * interface and sets working. StartEffects loads the scan, effect and cooldown timers.
 * HandleUpdate counts the scan down, and when it reaches zero while working it sends the target a
 * remote update whose factor is -1 for a hack and 1 for a boost. HackWorked then reports success
 * until coolDownLeft is zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ctgHack : ctgShipComponent
{
    //for hack component
    private bool working = false;
    /// <summary>
    /// Becomes true only when the scan reaches zero while working is set, and stays true until
    /// coolDownLeft is zero; HackWorked exposes it.
    /// </summary>
    private bool hackWorked = false;

    //hack lighting effect
    private LightningBolt lb;

    /// <summary>
    /// HackOrBoost lets CanInterfaceWithTarget pick the effect from the target. BoostSelf aims at
    /// the own ship and skips the range and permission checks in HandleUpdate, CanSeeTarget and
    /// Draw. HackOnly and BoostOnly make most target branches refuse when the other effect would
    /// apply.
    /// </summary>
    public enum HackMode { HackOrBoost = 0, BoostSelf, HackOnly, BoostOnly };
    public HackMode hackMode = HackMode.HackOrBoost;

    /// <summary>
    /// Subsystem code sent with the hack. Draw compares it with the lowercased first letter of each
    /// option name; DrawHackSettings checks "e" and "w" explicitly and shows Shields for anything
    /// else.
    /// </summary>
    public string what = "w";
    /// <summary>
    /// Both lists are pipe-separated and paired by position: SelectByNumber indexes options with
    /// the position of the clicked optionNames entry, so both need the same count. With the
    /// defaults, the second entry, Weapons, selects "w".
    /// </summary>
    public string options = "e|w|s";
    public string optionNames = "Engines|Weapons|Shields";

    public override void Initialize()
    {
        LoadBasics();

        lb = GetComponentInChildren<LightningBolt>();

        // An empty code falls back to weapons, so the sent data and the sub-button highlight
        // always have a value.
        if (what == string.Empty)
        {
            what = "w";
        }

        termStrength = string.Empty;

        initialized = true;
    }

    public void Clear()
    {
        working = false;
        hackWorked = false;
    }

    public void StartHack(GameObject go, string what, int whichHack)
    {
        // A missing target or one without stats stops here, before any data is sent and with
        // working left unchanged.
        if (go == null) return;

        ctgStats stats = ctgStats.GetObjectStats(go);
        if (stats == null) return;

        // Stored so that HandleUpdate sends the same subsystem code when the scan completes.
        this.what = what;

        // Sends the start message with the hack index, the target's object ID and the subsystem
        // code. The countdown that HandleUpdate finishes is loaded by StartEffects, not here.
        parentInterface.SendData("h", "s", whichHack, stats.ObjectID(), this.what);

        // With a bolt, StartEffects plays the sound next to the visual, so the sound plays in one
        // place or the other.
        if (lb == null)
        {
            PlayActivateSound();
        }

        working = true;
    }

    public void StartEffects(GameObject hackObject)
    {
        // Loads all three timers to full. CanActivate refuses while any of them is above zero, and
        // the completion branch in HandleUpdate only runs while timeForScanLeft is positive.
        timeForScanLeft = timeForScan;
        effectTimeLeft = effectTime;
        coolDownLeft = coolDown;

        if (lb != null)
        {
            lb.TurnOn(currentMountTransform, hackObject.transform);
            PlayActivateSound();
        }
    }
    
    public bool HackWorked()
    {
        return hackWorked;
    }

    public override void HandleUpdate()
    {
        //5.7.7 set hack mode
        if (hackMode == HackMode.BoostSelf)
        {
            // Reset every update before the base update runs, so BoostSelf always acts on the own
            // ship.
            SetTargetObject(parentInterface.gameObject);
        }

        base.HandleUpdate();

        //counters

        //time for scan
        if (timeForScanLeft > 0f)
        {
            // Clamping lands exactly on 0 so the equality checks below fire. For example, 0.02
            // left with a deltaTime of 0.05 gives 0, not -0.03.
            timeForScanLeft = Mathf.Clamp(
                timeForScanLeft - Time.deltaTime, 0f, timeForScan);

            if ((timeForScanLeft == 0f) && (lb != null))
            {
                lb.TurnOff();
            }

            //end for hack component
            if (working)
            {
                if (timeForScanLeft == 0f)
                {
                    // Success is recorded before the target check, so losing the target mid-scan
                    // still marks the hack as worked but sends nothing.
                    hackWorked = true;
                    working = false;

                    //send hack updates
                    if (targetObject == null)
                    {
                        return;
                    }                    

                    ctgInterface otherInterface = targetObjectInterface;

                    string effect = string.Empty;
                    // The effect is recomputed against the current target at completion and the
                    // return value is ignored, so only the chosen effect matters here.
                    CanInterfaceWithTarget(out effect);

                    float factor = 1f;
                    // Only "hack" negates; "boost" and an empty effect both send a factor of 1.
                    if (effect == "hack") factor = -1f;

                    otherInterface.RemoteSendData(parentInterface.ObjectID(), "n",
                        "k", what, factor, parentInterface.GetTag());
                }
            }
        }

        //maintain hack-worked state until cooled down        
        if ((coolDownLeft == 0f) && hackWorked)
        {
            hackWorked = false;
            working = false;
        }
    }

    public override bool CanSeeTarget()
    {        
        //5.7.7
        if (hackMode == HackMode.BoostSelf)
        {
            // Boosting the own ship needs no range check.
            return true;
        }

        return CanSeeTargetRangeOnly();
    }

    /// <summary>
    /// Returns whether the action is permitted and always sets effect, which Draw uses for its
    /// label even on a false result. Branches are checked in order and the first match wins. For
    /// example, an AllyPlayer target gives boost and true in HackOrBoost, but hack and false in
    /// HackOnly.
    /// </summary>
    public override bool CanInterfaceWithTarget(out string effect)
    {
        effect = string.Empty;

        //default to hack but modes can mandate boost
        if (targetObject.tag == "SpaceStation")
        {
            //mem boost only                    
            if (hackMode == HackMode.BoostOnly)   
            {
                effect = "boost";
            }
            else
            {
                effect = "hack";
            }

            return false;
        }

        //base hacks, towers, wearable things
        //don't depend on alignment

        //5.7.7 boost self hack
        if (hackMode == HackMode.BoostSelf)
        {
            effect = "boost";
            return true;
        }

        //sanity
        if (targetObject == null)
        {
            if (hackMode == HackMode.BoostOnly)
            {
                effect = "boost";
            }
            else
            {
                effect = "hack";
            }

            return false;
        }

        //sb saboteur boost if hackee == saboteur
        if ((parentInterface.tag == "SpaceStation") && (targetObject.tag != "SpaceStation"))
        {
            if ((parentInterface.name.ToLower().StartsWith("tess")) ||
                        (parentInterface.name.ToLower().StartsWith("friend")))
            {
                effect = "boost";
            }
            else
            {
                effect = "hack";
            }

            return true;
        }

        //5.4.8 debug dat bust on non-thing
        if ((componentName.StartsWith("DAT Bust")) && (!targetObject.name.Contains("Thing-")))
        {
            effect = "hack";
            return false;
        }
        

        //turret/wearable then bases
        //wmds should only appear on bases

        //4.910 set to boost-only / hack only        
        if (targetObject.name.Contains("SuperTurret"))
        {
            if (hackMode == HackMode.BoostOnly)
            {
                effect = "boost";
            }
            else
            {
                effect = "hack";
            }

            return false;
        }
        
        if (targetObject.tag == "Base")
        {
            if (hackMode == HackMode.BoostOnly)
            {
                effect = "boost";
            }
            else
            {
                effect = "hack";
            }

            return false;
        }

        if (targetObject.tag == "Collectible")
        {
                if (hackMode == HackMode.BoostOnly)
                {
                    effect = "boost";
                }
                else
                {
                    effect = "hack";
                }

                return false;
        }

        //4.9121 bust must have thing target, fixed dejavu ctrl-f1 hack
        //4.9121 fixed hack once-only with dejavu env speedboost
        if ((targetObject.name.Contains("Thing-")) &&
            (targetObjectInterface.createdByTeam == parentInterface.GetObjectName()))
        {
            effect = "boost";
            return true;
        }

        //ai boost
        if (targetObject.tag == "AIEnemy")
        {
            if (hackMode == HackMode.BoostOnly)
            {
                effect = "boost";
                return false;
            }

            if (hackMode == HackMode.HackOnly)
            {
                effect = "hack";
                return true;
            }

            //4.11 changed structure to prevent ctf base hacks
            //4.11 added 'enemy' var as --"" with faction -1
            //and don't hack hernia on refreeze
            //5.0.109 neutral turret capturable by neutral group on new host t-0/td-0
            if (targetObjectInterface == null)
            {
                effect = "hack";
                return true;
            }

            // Transports: a negative faction is hacked, the same faction as the parent is boosted,
            // and any other faction is hacked.
            if (targetObject.name.Contains("Transport"))
            {
                if (targetObjectInterface.currentFaction < 0)
                {
                    effect = "hack";
                    return true;
                }

                if (targetObjectInterface.currentFaction ==
                    parentInterface.currentFaction)
                {
                    effect = "boost";
                    return true;
                }

                effect = "hack";
                return true;
            }

            // BoostOnly already returned above and BoostSelf returned earlier, so this always
            // yields hack.
            if (hackMode == HackMode.BoostOnly)
            {
                effect = "boost";
            }
            else
            {
                effect = "hack";
            }

            return true;
        }

        // hack non->ally
        if ((targetObject.tag == "EnemyPlayer") ||
            (targetObject.tag == "PVPPlayer"))
        {
            if (hackMode == HackMode.BoostOnly)
            {
                effect = "boost";
                return false;
            }

            effect = "hack";

            return true;
        }

        //no hack/boost ally
        if ((targetObject.tag == "AllyPlayer") ||
            (targetObject.tag == "NOPVPPlayer"))
        {
            if (hackMode == HackMode.HackOnly)
            {
                effect = "hack";
                return false;
            }

            effect = "boost";
            return true;
        }

        //boost ai ally
        if (targetObject.tag == "AIAlly")
        {
            if (hackMode == HackMode.HackOnly)
            {
                effect = "hack";
                return false;
            }
            
            effect = "boost";
            return true;
        }

        //ctf
        if (targetObject.tag.StartsWith("Team") &&
            targetObject.tag.Contains("Player"))
        {
            // An identical Team...Player tag counts as a teammate.
            if (targetObject.tag == parentInterface.tag)
            {
                if (hackMode == HackMode.HackOnly)
                {
                    effect = "hack";
                    return false;
                }

                effect = "boost";
                return true;
            }

            // Strips the tag down to its team number, e.g. "Team2Player" becomes "2", then
            // compares it with the parent's faction, so a matching faction is treated as a
            // teammate even when the tags differ.
            int targetObjectTeam = ctgGlobalVariables.CheckInt(targetObject.tag
                .Replace("Team", string.Empty)
                .Replace("Player", string.Empty));

            if (targetObjectTeam == parentInterface.currentFaction)
            {
                if (hackMode == HackMode.HackOnly)
                {
                    effect = "hack";
                    return false;
                }

                effect = "boost";
                return true;
            }

            //no boost on enemy, hack only hack never single-team boost..
            if (hackMode == HackMode.BoostOnly)
            {
                effect = "boost";
                return false;
            }

            effect = "hack";
            return true;
        }

        // Unlisted tags are refused with an empty effect, which Draw labels Boost and greys out as
        // N/A.
        return false;
    }

    /// <summary>
    /// Runs cheap timer and damage checks first, then target presence, cloak, permission, phase and
    /// finally range; the first failure refuses.
    /// </summary>
    public override bool CanActivate()
    {
        //sanity        
        //mem-3 hack cooldown (and turret cooldown/per-hack cd)

        if (coolDownLeft > 0f)
        {
            return false;
        }

        if (effectTimeLeft > 0f)
        {
            return false;
        }

        //inited upon activate, always
        if (timeForScanLeft > 0f)
        {
            return false;
        }

        // Damage of 95 or more disables the component.
        if (damagedFactor >= 95f)
        {
            return false;
        }

        //sanity
        if (timeForScanLeft > 0f)
        {
            return false;
        }

        if (targetObject == null)
        {
            return false;
        }

        if (targetObjectInterface == null)
        {
            return false;
        }

        bool cloaked = targetObjectInterface.IsCloaked();
        if (cloaked)
        {
            return false;
        }

        //hack permitted
        //hack strength
        string effect = "hack";
        if (hackMode == HackMode.BoostOnly)
        {
            effect = "boost";
        }
        // For BoostSelf this returns true, so the remaining gates are phase and CanSeeTarget,
        // which is also true in that mode.
        bool canInterface = CanInterfaceWithTarget(out effect);
        if (!canInterface)
        {
            return false;
        }

        //can't hack phased
        bool phased = targetObjectInterface.IsPhased();
        if (phased)
        {
            return false;
        }

        if (!CanSeeTarget())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The button sound plays even when there is no target; the hack uses the currently selected
    /// subsystem code.
    /// </summary>
    public override void ConsoleActivate(ctgInterface targetInterface, int which)
    {
        if (targetInterface == null)
        {
            return;
        }

        targetInterface.console.PlayButtonPress();

        if (targetObject == null)
        {
            return;
        }

        StartHack(targetObject, what, which);
    }
    
    /// <summary>
    /// Initializes lazily, then picks a title and subtext, sets canUse from the first failing
    /// check, builds the option sub-buttons and activates on a press. Returns false only when the
    /// UI helper is missing.
    /// </summary>
    public override bool Draw(ctgInterface targetInterface, int which,
        float xScale, float yScale, int buttonID)
    {
        if (!initialized)
        {
            Initialize();
        }

        if (ctgUIHelper == null) return false;

        Color color = ctgUIHelper.colorBlue;
        string title = componentName;
        string iconClipName = string.Empty;

        //remote interface highlight per ouya        
        if (ctgGlobal.isOuya && (title == "Remote Interface"))
        {
            title = "Interface";
        }

        string subText = "Hack";
        string effect = "hack";
        if (hackMode == HackMode.BoostOnly)
        {
            subText = "Boost";
            effect = "boost";
        }

        bool cloaked = false;
        bool hackPermitted = false;

        if (componentName.StartsWith("DAT Bust"))
        {
            subText = "Bust";
        }

        if (targetObjectInterface != null)
        {
            cloaked = targetObjectInterface.IsCloaked();
            // When a target interface exists, the effect from CanInterfaceWithTarget replaces the
            // mode default.
            hackPermitted = CanInterfaceWithTarget(out effect);
        }

        //5.7.7
        if (hackMode == HackMode.BoostSelf)
        {
            title = "Power Boost";
            subText = "Boost";
            effect = "boost";
            hackPermitted = true;
        }

        // Any effect other than hack, including an empty one, is labelled Boost.
        if (effect != "hack")
        {
            subText = "Boost";
        }

        Color subTextColor = ctgUIHelper.colorGreen;
        bool wrongTarget = false;

        // In this else-if chain the first failure wins and greys the button. An active scan shows
        // its remaining seconds, e.g. 2.46 left reads "2.5s".
        if ((targetObject == null) && (hackMode != HackMode.BoostSelf))
        {
            subTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);
            subText = "N/A";
            canUse = false;
        }
        else if ((!hackPermitted) && (hackMode != HackMode.BoostSelf))
        {
            subTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);
            subText = "N/A";            
            canUse = false;
        }
        else if (!CanSeeTarget() && (hackMode != HackMode.BoostSelf)) //5.7.7 harden/boost self not range-checked
        {
            subTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);
            subText = "N/A";
            canUse = false;
        }        
        else if (timeForScanLeft > 0f)
        {
            subTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);
            subText = timeForScanLeft.ToString("0.0") + "s";
            canUse = false;
        }
        else if (!CanActivate())
        {
            subTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);

            // Remaining effect time takes precedence; otherwise the cooldown text is shown. If
            // neither timer is running, the subtext keeps its earlier label.
            if (effectTimeLeft > 0f)
            {
                subText = effectTimeLeft.ToString("0.0") + "s";
            }
            
            //5.7.7
            if (hackMode == HackMode.BoostSelf)
            {
                if (effectTimeLeft > 0f)
                {
                    //already showing time
                }
                else if (coolDownLeft > 0f)
                {
                    subText = CoolDownLeft();
                }
            }
            else
            {
                if (effectTimeLeft > 0f)
                {
                    //already showing, still true for kd                    
                }
                else if (coolDownLeft > 0f)
                {
                    subText = CoolDownLeft();
                }
            }

            canUse = false;
        }
        else
        {
            bool hackTargetCloaked = false;

            if (targetObjectInterface != null)
            {
                hackTargetCloaked = targetObjectInterface.IsCloaked();
            }

            //5.7.7
            if (hackMode == HackMode.BoostSelf)
            {
                // The own ship is never treated as a cloaked target.
                hackTargetCloaked = false;
            }

            if (hackTargetCloaked)
            {
                subTextColor = new Color(0.3f, 0.3f, 0.3f, 1f);
                subText = "N/A";                        
                canUse = false;
            }

            else
            {
                canUse = true;
            }
        }

        string[] subOptionNames = optionNames.Split(new char[] { '|' });

        List<SubButton> subButtons = null;
        // This checks the character length of options, not the number of entries, so "w" builds no
        // sub-buttons while "e|w" does.
        if (options.Length > 1)
        {
            subButtons = new List<SubButton>();
            for (int i = 0; i < subOptionNames.Length; i++)
            {
                //don't break on disabled
                string subButtonID = "buttonid_" + buttonID + "_sub0_" + i;
                // The ID combines buttonID and the index; it has to match the ID that
                // DisplayFunction renders for each sub-button.
                bool buttonDown = uiBuilder.InputDown(subButtonID, true);

                //handle select
                if (buttonDown)
                {
                    // The selection changes what before the active flag is computed below, so the
                    // highlight follows in the same pass.
                    SelectByNumber(targetInterface, i);
                }

                SubButton subButton = new SubButton();
                subButton.id = i.ToString();
                subButton.text = subOptionNames[i];
                subButton.active = false;

                // Active when what equals the lowercased first letter of the name, e.g. "Engines"
                // gives "e".
                if (what == subOptionNames[i].ToLower().Substring(0, 1))
                {
                    subButton.active = true;
                }

                subButtons.Add(subButton);
            }
        }
        
        //smaller title to not conflict w/ buttons        
        string buttonLabel = GetSubText();

        uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, 
            canUse, "componentButtonID_" + buttonID, title, subText,
            buttonLabel, iconClipName, subButtons, string.Empty, null);

        // A press activates only if the checks above left canUse true.
        if (canUse)
        {
            string buttonName = "buttonid_" + buttonID;

            if (uiBuilder.InputDown(buttonName, true))
            {
                ConsoleActivate(targetInterface, which);
            }
        }
        return true;
    }

    /// <summary>
    /// Selecting the value that is already chosen returns without playing a sound.
    /// </summary>
    private void SelectByNumber(ctgInterface targetInterface, int i)
    {
        string[] values = options.Split(new char[] { '|' });
        if (what == values[i])
        {
            return;
        }

        targetInterface.console.PlayButtonPress();

        what = values[i];
    }

    /// <summary>
    /// Draws a fixed three-button IMGUI row that does not depend on options. The selected button
    /// uses the On style and its click result is ignored; clicking either of the others sets what.
    /// alignRight puts the flexible space before the row, otherwise after it.
    /// </summary>
    public void DrawHackSettings(ctgInterface targetInterface,
        float xScale, float yScale, Rect containerRect, bool alignRight)
    {        
        GUILayout.BeginHorizontal();

        if (alignRight)
        {
            GUILayout.FlexibleSpace();
        }

        GUIStyle GreenButtonStyle = ctgUIHelper.superSmallButtonOffWide;
        GUIStyle RedButtonStyle = ctgUIHelper.superSmallButtonOffWide;
        GUIStyle BlueButtonStyle = ctgUIHelper.superSmallButtonOffWide;
        GUIStyle GreenButtonOnStyle = ctgUIHelper.superSmallButtonOnWide;
        GUIStyle RedButtonOnStyle = ctgUIHelper.superSmallButtonOnWide;
        GUIStyle BlueButtonOnStyle = ctgUIHelper.superSmallButtonOnWide;


        // Only "e" and "w" are matched explicitly; any other code highlights Shields.
        if (what == "e")
        {
            ctgUIHelper.GreenButton("Engines", GreenButtonOnStyle, 
                true, containerRect);

            GUILayout.Space(10f * xScale); 
            if(ctgUIHelper.RedButton("Weapons", RedButtonStyle,
                true, containerRect))
            {
                targetInterface.console.PlayButtonPress();
                what = "w";
            }

            GUILayout.Space(10f * xScale); 
            if(ctgUIHelper.BlueButton("Shields", BlueButtonStyle,
                true, containerRect))
            {
                targetInterface.console.PlayButtonPress();
                what = "s";
            }
        }
        else if (what == "w")
        {
            if(ctgUIHelper.GreenButton("Engines", GreenButtonStyle,
                true, containerRect))
            {
                targetInterface.console.PlayButtonPress();
                what = "e";
            }

            GUILayout.Space(10f * xScale); 
            ctgUIHelper.RedButton("Weapons", RedButtonOnStyle,
                true, containerRect);

            GUILayout.Space(10f * xScale); 
            if(ctgUIHelper.BlueButton("Shields", BlueButtonStyle,
                true, containerRect))
            {
                targetInterface.console.PlayButtonPress();
                what = "s";
            }
        }
        else
        {
            if(ctgUIHelper.GreenButton("Engines", GreenButtonStyle,
                true, containerRect))
            {
                targetInterface.console.PlayButtonPress();
                what = "e";
            }

            GUILayout.Space(10f * xScale); 
            if(ctgUIHelper.RedButton("Weapons", RedButtonStyle,
                true, containerRect))
            {
                targetInterface.console.PlayButtonPress();
                what = "w";
            }

            GUILayout.Space(10f * xScale); 
            ctgUIHelper.BlueButton("Shields", BlueButtonOnStyle,
                true, containerRect);
        }

        if (!alignRight)
        {
            GUILayout.FlexibleSpace();
        }
        GUILayout.EndHorizontal();
    }
}
