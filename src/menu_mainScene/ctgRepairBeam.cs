/*
 * Draws a repair beam from the component's mount to whatever the beam check reports. On the
 * controlling instance it also sends a repair amount to the hit object on every physics step.
 * Initialize must run first, because it gives the line renderer its own material that the
 * animation then rescales. Draw works out the button state from the same checks as CanActivate,
 * and a click sends an activation request through ConsoleActivate. While the effect runs, EffectOn
 * resets the beam, HandleUpdate animates it, and CheckBeamHit ends the effect when the beam check
 * returns a negative code. FixedUpdate reads the shared base-class hit state, hitData and
 * lastBeamHit.
 */
using UnityEngine;

public class ctgRepairBeam : ctgShipComponent
{
    private UnityEngine.LineRenderer lineRenderer;
    private UnityEngine.Color c;
    private UnityEngine.Material beamMaterial;
    public bool testEffect;
    /// <summary>
    /// Multiplier on the repair rate: each physics step sends factor * fixedDeltaTime *
    /// Effeciency().
    /// </summary>
    public float factor = 1.0f;
    private string optionNames = "Repair";

    /// <summary>
    /// Fade direction for the beam alpha: +1 fades in, -1 fades out. InitBeam and EffectOn reset it
    /// to +1.
    /// </summary>
    private float dir = 1.0f;
    /// <summary>
    /// Per-second change applied to the material's texture scale in AnimateBeam: X shrinks by 20
    /// per second and Y grows by 0.1 per second.
    /// </summary>
    private float beamTextureChangeX = -20.0f;
    private float beamTextureChangeY = 0.1f;
    private Vector3 direction = Vector3.forward;
    private float closeDistance = 200f;

    public override void Initialize()
    {
        LoadBasics();
        InitBeam();

        initialized = true;
    }

    private void InitBeam()
    {
        // Starting beam colour is white at 0.2 alpha, the same alpha EffectOn restores.
        c = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.2f);

        dir = 1.0f;
        lineRenderer = GetComponent<UnityEngine.LineRenderer>();
        if (lineRenderer ==  null)
            return;

        lineRenderer.enabled = false;

        // Copies the material and assigns the copy, so the texture-scale changes in AnimateBeam
        // are made on this renderer's own instance.
        beamMaterial = new UnityEngine.Material(lineRenderer.material);
        lineRenderer.material = beamMaterial;
    }

    public override void HandleUpdate()
    {
        base.HandleUpdate();

        if (effectTimeLeft > 0)
        {
            AnimateBeam();
        }
        else
            lineRenderer.enabled = false;
    }

    private void AnimateBeam()
    {
        if (lineRenderer == null)
            return;

        lineRenderer.SetPosition(0, currentMountTransform.position);

        // Worked frame: after EffectOn the scale is (1,1). With deltaTime 0.02 this gives (0.6,
        // 1.002), and the -0.5 factor stores (-0.3, -0.501), so the stored sign flips on each
        // frame.
        UnityEngine.Vector2 textureScale = new UnityEngine.Vector2(beamMaterial.mainTextureScale.x + beamTextureChangeX * Time.deltaTime,
            beamMaterial.mainTextureScale.y + beamTextureChangeY * Time.deltaTime);
        beamMaterial.mainTextureScale= -0.5f * textureScale;

        lineRenderer.enabled = true;

        // CheckBeamHit can call EffectOff, so the effect time is checked again afterwards before
        // leaving the renderer on.
        CheckBeamHit();

        if (effectTimeLeft <= 0)
            lineRenderer.enabled = false;
        
    }

    public override bool CanSeeTarget()
    {
        return CanSeeTargetWithMounts();
    }

    private void CheckBeamHit()
    {
        UnityEngine.Vector3 endPoint = Vector3.zero;

        int hitCode = BeamCheck(out endPoint);
        // Only a negative code ends the effect; zero and positive codes both draw the beam to
        // endPoint.
        if (hitCode < 0)
        {
            EffectOff();
            return;
        }

        {
            lineRenderer.SetPosition(1, endPoint);

            // Example: with effectTime 3, alpha rises by deltaTime/3 per frame while at least 1 s
            // is left (about 0.2 to 0.87), then falls for the last second.
            if (effectTimeLeft < effectTime / 3.0f)
                dir = -1.0f;

            c.a += dir * (Time.deltaTime / effectTime);
            lineRenderer.SetColors(c, c);
            lineRenderer.enabled = true;
        }
    }

    private Vector3 GetRayDirecton(GameObject go)
    {
        if (go == null)
            return currentMountTransform.forward;

        return go.transform.position - this.transform.position;
    }

    // ----------------------------------------------------------------------------
    private void FixedUpdate()
    {
        // Has it finished?
        if (!IsActivated())
            return;

        // No repair is sent until a hit has been recorded; EffectOn and EffectOff both clear this
        // flag.
        if (!hitData)
            return;

        if (lastBeamHit.collider == null)
            return;

        ctgInterface hitObject = ctgInterface.GetObjectInterface(lastBeamHit.collider.gameObject);
        if (hitObject == null)
            return;

        // If it is the players ship apply the repair
        if (!parentInterface.IControlThis())
            return;

        // Example: factor 1, fixedDeltaTime 0.02 and efficiency 0.5 give 0.01 per step, or 0.5 per
        // second.
        float applyRepairFloat = factor * Time.fixedDeltaTime * 1.0f * Effeciency();

        hitObject.RemoteSendData("n|r|r|0|" + applyRepairFloat.ToString());
    }

    // ----------------------------------------------------------------------------
    public override void EffectOn()
    {
        // Clearing hitData stops FixedUpdate from repairing until a new hit is recorded. The beam
        // is first laid straight ahead at full calculated range.
        hitData = false;

        lineRenderer.SetPosition(0, currentMountTransform.position);
        lineRenderer.SetPosition(1, currentMountTransform.TransformPoint(0, 0, CalculatedRange()));

        c.a = 0.2f;
        dir = 1.0f;
        lineRenderer.SetColors(c, c);
        // Resets the texture scale that AnimateBeam keeps changing, so each activation starts from
        // (1,1).
        beamMaterial.mainTextureScale = new UnityEngine.Vector2(1,1);

        base.EffectOn();
    }

    // ----------------------------------------------------------------------------
    public override void EffectOff()
    {
        hitData = false;

        base.EffectOff();
    }

    public override bool CanInterfaceWithTarget(out string effect)
    {
        // Set before any return, so the out value is always "repair", even when the method returns
        // false.
        effect = "repair";

        // Check everything about the targeted object
        // is it a good interface target for repair beam?
        if (targetObject == null)
            return false;

        if (targetObjectInterface == null)
            return false;

        return true;
    }

    public override void ConsoleActivate(ctgInterface targetInterface, int which)
    {
        if (targetInterface == null)
            return;

        // The button sound plays even if no request follows.
        targetInterface.console.PlayButtonPress();


        if (targetObject == null)
            return;

        if (targetObjectStats != null)
        {
            string actionString = "o";

            // Tell server to do that to target object        
            targetInterface.SendData("v", actionString, which, targetObjectStats.ObjectID());
        }
    }



    /// <summary>
    /// Checks run in this order: cooldown, active effect, scan timer, damage of 95 or more, target
    /// and its interface, cloak, phase, interface check and line of sight; the first failure
    /// returns false.
    /// </summary>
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

        // If it cannot interface with the target don't activate.
        string effectString = string.Empty;
        bool canInterface = CanInterfaceWithTarget(out effectString);
        if (!canInterface)
            return false;

        if (!CanSeeTarget())
            return false;

        return true;
    }

    public override bool Draw(ctgInterface targetInterface, int which, float xScale, float yScale, int buttonID)
    {
        // Initializes lazily, so Draw can run before Initialize has been called.
        if (!initialized)
            this.Initialize();

        if (ctgUIHelper == null)
            return false;

        // Colors
        UnityEngine.Color componentColor = ctgUIHelper.colorBlue;
        string checkLabel = "Repair Beam";
        string checkStatus = "Repair";
        string checkDetail = string.Empty;

        UnityEngine.Color checkStatusColor = ctgUIHelper.colorGreen;

        bool iscloak = false;
        string effectString  = string.Empty;
        bool canInterface = false;
        bool iscloaked = false;
        if (targetObjectInterface!=null)
        {
            iscloak = targetObjectInterface.IsCloaked();
            canInterface = CanInterfaceWithTarget(out effectString);
        }

        // The first failing condition in this chain sets the status text. Each failure also sets
        // canUse to false, and canUse gates the click below.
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
        else if (!canInterface)
        {
            checkStatusColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            checkStatus = "N/A";
            canUse = false;
        }
        else if (!CanActivate())
        {
            checkStatusColor = new Color(0.3f, 0.3f, 0.3f, 1.0f);

            if (effectTimeLeft > 0.0f)
            {
                checkLabel = "Repair Beam";
                // Shows the remaining effect time to one decimal, for example 2.34 becomes "2.3s".
                checkStatus = effectTimeLeft.ToString("0.0") + "s";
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
            }

            if (iscloak2)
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



        // Draw the button and headers
        string subText = GetSubText();
        uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, 
            canUse, "componentButtonID_" + buttonID.ToString(), 
            checkLabel, checkStatus, subText, 
            checkDetail, null, string.Empty, null);


        // If it is clicked, then tell the server to activate the component.
        if (uiBuilder.InputDown("buttonid_" + buttonID.ToString(), true) && canUse)
        {
            ConsoleActivate(targetInterface, which); 
        }


        // Returns false only when ctgUIHelper is missing.
        return true;
    }

     
}
