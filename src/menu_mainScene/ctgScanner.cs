using System;
using UnityEngine;
using System.Collections.Generic;

// Scanner Object

/** SCANNER WORK FLOW:
activate > server starts coolDown
activate > scanner starts effect on CLIENT only
scanner waits for animation to finish on CLIENT only
scanner updates SendData with HP of target

after xxx seconds coolDown is over

**/


public class ctgScanner : ctgShipComponent
{
    // Activated from console and turn it on

    public enum ScanStatus
    {
        /// <summary>
        /// None until a scan starts, AttemptingScan while the scan timer runs, and Scanned once the
        /// results are written.
        /// </summary>
        None,
        AttemptingScan,
        Scanned
    }

    /// <summary>
    /// Only Beam animates the beam in HandleUpdate; None keeps it hidden.
    /// </summary>
    public enum ScannerType
    {
        None,
        Beam
    }

    // Public values
    public ScannerType scannerType = ScannerType.None;
    public bool canScan = false;

    // Specifics
    public GameObject hitExplosion = null;      // Explosion that occurs at beam hit
    public ScanStatus scanStatus = ScanStatus.None;

    // Locals
    private LineRenderer lineRenderer;          // Line Renderer, visual of beam
    private Color c;                            // Temp Color
    private Material beamMaterial;              // Material lived on during timeForScan

    // Last time that it scanned something.
    public DateTime scannedDateTime = System.DateTime.Now;
    public string scannedObjectName = string.Empty;
    public List<string> scannedObjectList;

    public string scannedObjectHull = string.Empty;
    public string scannedObjectShields = string.Empty;
    public string scannedObjectSystemDamage = string.Empty;
    /// <summary>
    /// A value of -1 means no shield frequency has been scanned.
    /// </summary>
    public int lastScannedShieldFreq = -1;

    // Local scanner / beam variables
    private float dir = 1.0f;
    private float beamTextureScaleX = 40.0f;
    private float beamTextureScaleY = 0.1f;
    private float beamTextureChangeX = -20.0f;
    private float beamTextureChangeY = 0.1f;
    private GameObject lastExplosion = null;
    private float closeDistance = 200f;


    public override void Initialize()
    {
        LoadBasics();

        // Lock all of the basic settings we are going to need

        c = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.2f);
        dir = 1.0f;


        // Search for the correct beam object based on type
        lineRenderer = GetComponent<UnityEngine.LineRenderer>();

        if (lineRenderer != null)
        {
            lineRenderer.enabled = false;

            // The material is copied so the texture scrolling affects only this scanner's beam.
            beamMaterial = new Material(lineRenderer.material);
            lineRenderer.material = beamMaterial;
        }


        InitScannerInfo();

        // Set some default values
        coolDown = 15f;
        coolDownLeft = 0.0f;
        termStrength = string.Empty;

        initialized = true;
    }

    void Start()
    {
        if (!initialized)
            this.Initialize();
    }


    public override void HandleUpdate()
    {
        base.HandleUpdate();

        // The status is checked before the timer counts down, so the switch to Scanned happens on
        // the frame after timeForScanLeft reaches zero.
        UpdateScanStatus();



        if (timeForScanLeft > 0)
        {
            // The clamp matters because UpdateScanStatus finishes the scan only when the timer
            // equals exactly 0.
            timeForScanLeft = Mathf.Max(timeForScanLeft - Time.deltaTime, 0.0f);

            if (scannerType == ScannerType.Beam)
            {
                // Position start of beam
                lineRenderer.SetPosition(0, currentMountTransform.position);


                // Set the scanning beam parameters
                UnityEngine.Vector2 textureScale = new UnityEngine.Vector2(beamMaterial.mainTextureScale.x + beamTextureChangeX * Time.deltaTime,
                    beamMaterial.mainTextureScale.y + beamTextureChangeY * Time.deltaTime);
                // Unlike the repair beam, the scale is stored unchanged: X falls 20 per second
                // from 1, so it reaches -9 after half a second.
                beamMaterial.mainTextureScale=textureScale;


                CheckBeamHit();
            }

        }
        else
        {
            lineRenderer.enabled = false;
        }
               
    }

    private void UpdateScanStatus()
    {
        if (scanStatus == ScanStatus.None)
        {
            // Make sure beam is off
            lineRenderer.enabled = false;
        }
        else if (scanStatus == ScanStatus.AttemptingScan)
        {
            // Check for completion time.
            if (timeForScanLeft == 0)
            {
                scanStatus = ScanStatus.Scanned;

                // Results are gathered once, at the moment the timer completes.
                SetScannerInfo();
                soundPending = true;
            }
        }
        else if (scanStatus == ScanStatus.Scanned)
        {
            lineRenderer.enabled = false;
        }
    }

     

    // -----------------------------------------------------------------
    // -----------------------------------------------------------------
    private void InitScannerInfo()
    {
        // This list builds up across scans and is never emptied here; only the single-result
        // fields below are reset.
        if (scannedObjectList == null)
        {
            scannedObjectList = new List<string>();
        }

        // Scanner started, clear old results up.
        this.scannedDateTime = System.DateTime.Now;
        this.scannedObjectName = string.Empty;
        this.scannedObjectHull = string.Empty;
        this.scannedObjectShields = string.Empty;
        this.scannedObjectSystemDamage = string.Empty;
        this.lastScannedShieldFreq = -1;
    }

    private void WriteToLog(string s)
    {
        WriteToLog(s, "---");
    }

    private void WriteToLog(string s, string objectName)
    {
        if (parentInterface == null)
            return;

        // Only the client that controls the parent writes to the Science log; other clients drop
        // the line.
        if (!parentInterface.IControlThis())
            return;

        // The message is pipe-delimited; "---" is the object name used when none is given.
        parentInterface.SendData("l|Science|write|" + objectName + "|" + s);
    }


    private void SetScannerInfo()
    {

        // Old results are cleared first, so a scan with no target or stats leaves empty fields
        // rather than stale ones.
        this.InitScannerInfo();

        if (targetObject == null)
            return;

        // Get the targets stats
        if (targetObjectStats == null)
            return;

        scannedObjectName = targetObjectStats.objectName;
        if (!scannedObjectList.Contains(scannedObjectName))
        {
            scannedObjectList.Add(scannedObjectName);
        }

        WriteToLog("<br/><br/>");
        // The text carries a %1 placeholder, and the object name travels as its own field.
        WriteToLog("[ %1 scan results ]", scannedObjectName);
        // Hull is rounded to a whole percent: 350 of 500 gives "70%".
        scannedObjectHull = (targetObjectStats.healthCurrent / targetObjectStats.healthMax * 100.0f).ToString("0") + "%";
        WriteToLog("Hull: " + ShipConsoleEngineering.PercentColor(scannedObjectHull));

        // Get the target (shields)
        if (targetObjectInterface == null)
            return;

        ctgShield[] shieldList = targetObjectInterface.GetShields();
        bool checkHasShields = false;
        if (shieldList != null && shieldList.Length > 0)
        {
            checkHasShields = true;
            // Only the first shield is reported.
            ctgShield targetShield = shieldList[0];

            lastScannedShieldFreq = targetShield.shieldFrequency;
            float[] healthLevels = targetShield.GetSegmentHealth();
            string[] healthNames = targetShield.GetSegmentNames();

            if (healthLevels != null)
            {
                string foundHealth = string.Empty;

                for (int i = 0; i < healthLevels.Length; i++)
                {
                    if (foundHealth != string.Empty)
                        foundHealth += " ";

                    // Each segment is shown as the lower-case first letter of its name and its
                    // percent of shieldMax. For example, "Front" at 40 of 80 gives "f 50%". There
                    // must be a non-empty name for every health level.
                    foundHealth += "<span style=\"color:#ffffff;\">" + healthNames[i].ToLower().Substring(0, 1) + "</span>";
                    foundHealth += "<span style=\"color:" + ctgUIHelper.colorBlueHex + "\">" + 
                        (healthLevels[i] / targetShield.shieldMax * 100.0f).ToString("0") + "%</span>";
                }

                // This appends to the empty string that InitScannerInfo left.
                scannedObjectShields += foundHealth;
            }

			WriteToLog("Shield Frequency: <span style=\"color:" + ctgUIHelper.colorBlueHex + "\">" + ctgShield.ShieldFrequency(lastScannedShieldFreq) + "</span>");
            WriteToLog(scannedObjectShields.Replace("|", " "));
        }

        if (!checkHasShields)
        {
            WriteToLog("Target does not have shields.");
        }

        // Try and get the target's system health
        // Get this ships system names and stats
        scannedObjectSystemDamage = string.Empty;

        // Engine health
        ctgEngine[] engineList = targetObjectInterface.GetEngines();
        if (engineList != null && engineList.Length > 0)
        {
            scannedObjectSystemDamage += ScannerStrings(engineList[0]);
        }

        // Shield health
        ctgShield[] shieldList2 = targetObjectInterface.GetShields();
        if (shieldList2 != null && shieldList2.Length > 0)
        {
            scannedObjectSystemDamage += ScannerStrings(shieldList2[0]);
        }

        ctgWeapon[] weaponList = targetObjectInterface.GetWeapons();
        for (int i = 0; i < weaponList.Length; i++)
        {
            scannedObjectSystemDamage += ScannerStrings(weaponList[i]);
        }

        if (scannedObjectSystemDamage != string.Empty)
        {
            WriteToLog("<span style=\"color:#888888;\">[ System Health ]</span>");
            // Each system adds a "|Name: NN%" piece; the pipes become spaces, and Trim removes the
            // leading one.
            WriteToLog(scannedObjectSystemDamage.Replace("|", " ").Trim());
        }

        // Try and get the target object's target.
        // Weapons attacking it?
        ctgWeapon[] weaponList1 = targetObjectInterface.GetWeapons();
        bool foundFirstWeapon = false;
        bool foundFirstWeaponTarget = false;
        if (weaponList1!=null && weaponList1.Length>0)
        {
            foundFirstWeapon = true;
            // Only the first weapon's target is reported, and only if it carries ctgStats.
            GameObject targetGO = weaponList1[0].GetTargetObject();
            if (targetGO!=null)
            {
                ctgStats targetStats = targetGO.GetComponent<ctgStats>();
                if (targetStats!=null)
                {
                    foundFirstWeaponTarget = true;

                    WriteToLog("Weapons Target: %1", targetStats.objectName);
                }
            }
        }

        WriteToLog("<br/>");
    }

    private string ScannerStrings(ctgShipComponent sc)
    {
        float damageFactor = sc.GetDamagedFactor();
        // Health is 100 minus the damage factor, so a damage factor of 35 shows "65%".
        float healthCurr = 100.0f - damageFactor;
        // The name change makes the shield component read as "Shield Generator" in the system
        // list.
        string actualResult = "|" + ctgUIHelper.LanguageFilter(sc.componentName.Replace("Shield", "Shield Generator")) + ": "
            + ShipConsoleEngineering.PercentColor(healthCurr.ToString("0") + "%");
        return actualResult;
    }

    public ScanStatus GetScanStatus()
    {
        return this.scanStatus;
    }

    private void FireBeamScanner()
    {
        // Point in front of current mount transform
        lineRenderer.SetPosition(0, currentMountTransform.position);
        // The expression 1- 0 is index 1, the beam's end point.
        lineRenderer.SetPosition(1- 0, currentMountTransform.TransformPoint(0, 0, CalculatedRange()));

        c.a = 0.2f;
        dir = 1.0f;
        lineRenderer.SetColors(c, c);
        beamMaterial.mainTextureScale =new UnityEngine.Vector2(1,1);

        // Play the scan sound
        PlayActivateSound();
    }


    public void StartScan()
    {
        scanStatus = ScanStatus.AttemptingScan;
        timeForScanLeft = timeForScan;
        float currentEffeciency = Effeciency();
        // Scan time is divided by efficiency: a 4-second scan at 0.5 efficiency takes 8 seconds.
        // At zero or negative efficiency the base time is kept.
        if (currentEffeciency > 0.0f)
            timeForScanLeft = (timeForScan / currentEffeciency);

        // Make sure line render is off
        lineRenderer.enabled = false;

        // Start the cool-down
        coolDownLeft = coolDown;


        // Fire as a beam
        FireBeamScanner();
    }

    public override void SetTargetObject(GameObject go, bool autoActivate)
    {
        base.SetTargetObject(go);

        // Changing target always discards old results and resets the status.
        InitScannerInfo();

        scanStatus = ScanStatus.None;

        // If it is autoActivate (like an NPC or AI controlled), then
        // mark the time for target on, and start the scan automatically.
        if (autoActivate && go!=null)
        {
            // Auto-activation fills in the results at once, with no timer and no beam.
            timeForScanLeft = 0.0f;
            SetScannerInfo();
            scanStatus = ScanStatus.Scanned;
        }
    }

 

    private void CheckBeamHit()
    {
        // Not scanning failure.
        if (scanStatus!=ScanStatus.AttemptingScan)
        {
            // Make sure it is off
            lineRenderer.enabled = false;
            EffectOff();
            return;
        }

        // See if it intersects with anything in the world
        UnityEngine.Vector3 endPoint = Vector3.zero;

        int hitCode = BeamCheck(out endPoint);

        // A negative code leaves the beam as it was for this frame, while zero hides it.
        if (hitCode<0)
        {
            return;
        }

        if (hitCode>0)
        {
            // Point in front of current mount transform
            lineRenderer.SetPosition(0, currentMountTransform.position);
            lineRenderer.SetPosition(1 - 0, endPoint);

            // The fade starts once less than a third of the unscaled scan time remains, even when
            // efficiency has lengthened the scan.
            if (timeForScanLeft < timeForScan / 3.0f)
                dir = -1.0f;

            // Alpha moves by frame time over the base scan time.
            c.a += dir * (Time.deltaTime / timeForScan);
            lineRenderer.SetColors(c, c);

            lineRenderer.enabled = true;
        }
        else
        {
            lineRenderer.enabled = false;
        }

          
    }

    private Vector3 GetRayDirecton(GameObject go)
    {
        if (go == null)
            return currentMountTransform.forward;

        return go.transform.position - this.transform.position;
    }

    // Check to see if the component is facing the right direction or anything that would interfere with it's function.

    public override bool CanSeeTarget()
    {
        return CanSeeTargetWithMounts();
    }

    public override bool CanActivate()
    {
        // If it is on cool-down it cannot activate
        if (coolDownLeft > 0.0f)
            return false;

        // If it is in effect then it cannot activate again
        if (effectTimeLeft > 0.0f)
            return false;

        // If it is currently scanning it cannot activate again
        if (timeForScanLeft > 0f)
            return false;

        // If it is damaged more than 95% it cannot activate
        if (damagedFactor >= 95.0f)
            return false;

        // If it is currently scanning it cannot be used for another scan.
        if (timeForScanLeft > 0f)
            return false;

        if (targetObject == null)
            return false;

        if (targetObjectInterface == null)
            return false;

        // If it is cloaked then the component cannot see or interface with it.
        bool iscloaked = targetObjectInterface.IsCloaked();
        if (iscloaked)
            return false;

        // If it is phased then the component makes less sense
        bool isphased = targetObjectInterface.IsPhased();
        if (isphased)
            return false;

        if (!CanSeeTarget())
            return false;

        return true;
    }

    public override void ConsoleActivate(ctgInterface targetInterface, int which)
    {
        if (targetInterface == null)
            return;

        targetInterface.console.PlayButtonPress();


        if (targetObject == null)
            return;

        // This sends the activation to the server, a Science-log entry with the target's id, and a
        // notice to the target with this ship's name.
        if (targetObjectStats != null)
        {
            string activeText= "a";

            // Tell server to do that to target object        
            targetInterface.SendData("c", activeText, which, targetObjectStats.ObjectID());

            targetInterface.SendData("l|Science|c|" + targetObjectStats.ObjectID());

            if (targetObjectInterface!=null)
                targetObjectInterface.SendData("l|Science|v|" + targetInterface.console.GetShipName());


            
        }
    }

    #region OLDDRAW
    public override bool Draw(ctgInterface targetInterface, int which, float xScale, float yScale, int buttonID)
    {
        if (!initialized)
            this.Initialize();

        if (ctgUIHelper == null)
            return false;

        // Colors
        UnityEngine.Color componentColor = ctgUIHelper.colorBlue;
        string checkLabel = "Scanner";
        string checkStatus = "Scan";
        string checkDetail = "Scan to get target stats and shield frequency.";
        string checkDetail2 = string.Empty;
        string checkSubText = GetSubText();
        UnityEngine.Color checkStatusColor = ctgUIHelper.colorGreen;

        bool iscloak = false;
        bool iscloaked = false;

        if (targetObject == null)
        {
            checkStatusColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            checkStatus = "N/A";
            canUse = false;
        }
        else if (!CanSeeTarget())
        {
            checkStatusColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            checkStatus = "N/A";
            canUse = false;
        }
        else if (!CanActivate())
        {
            checkStatusColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);

            if (timeForScanLeft > 0.0f)
            {
                // While scanning, the status shows the seconds left to one decimal.
                checkStatus = timeForScanLeft.ToString("0.0") + "s";
            }
            else
            {
                checkStatus = CoolDownLeft();
            }

            canUse = false;
        }
        else
        {
            bool iscloak2 = false;
            if (targetObjectInterface != null)
            {
                iscloak2 = targetObjectInterface.IsCloaked();

                iscloaked = targetInterface.IsPhased();
            }

            if (iscloak2)
            {
                checkStatusColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
                checkStatus = "N/A";
                canUse = false;
            }
            else if (iscloaked)
            {
                checkStatusColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
                checkStatus = "N/A";
                canUse = false;
            } 
            else
            {
                canUse = true;
            }
        }

        // Do some status information
        if (scannedObjectName == string.Empty && timeForScanLeft > 0f)
        {
            checkDetail = "Scan to get target stats and shield frequency.\nScanning... ";
        }
        
        else if (iscloaked)
        {
            checkDetail = "Scan to get target stats and shield frequency.\nTarget is phased";
        }
        else if (scannedObjectName == string.Empty && timeForScanLeft == 0f)
        {
            checkDetail = "Scan to get target stats and shield frequency.\nSelect a target to scan.";
        }
        else
        {
            checkDetail = string.Empty;
        }
         
        // Separate text type into multiple lines
        string[] checkDetails = checkDetail.Split('\n');
        checkDetail = checkDetails[0];
        if (checkDetails.Length > 1)
        {
            checkDetail2 = checkDetails[1];
        }

        // Just disable due to crash
        checkDetail = string.Empty;
        checkDetail2 = string.Empty;

        // Draw the scan button and headers
        uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default,
            canUse, "componentButtonID_" + buttonID.ToString(),
            checkLabel, checkStatus, checkSubText,
            checkDetail, null, checkDetail2, null);
        

        // If it is clicked, then call the server and change my state
        // to the scanner.
        if (uiBuilder.InputDown("buttonid_" + buttonID.ToString(), true) && canUse)
        {
            ConsoleActivate(targetInterface, which);
        }


        return true;
    }
    #endregion

    /// <summary>
    /// Names starting "Eng" become "Eng" and those starting "Shi" become "ShGen". Other names are
    /// cut to four characters, so "Laser Cannon" becomes "Lase"; names of four characters or fewer
    /// are returned unchanged.
    /// </summary>
    private string Abbrev(string s)
    {
        if (s.StartsWith("Eng"))
            return "Eng";

        if (s.StartsWith("Shi"))
            return "ShGen";

        if (s.Length > 4)
            return s.Substring(0, 4);

        return s;
    }


}
