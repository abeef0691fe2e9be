/*
 * Moves a ship's rigidbody and drives its engine particles and sound. Startup must run first: it
 * finds the four effect children, reads the cloak when the parent has phase, stores the rigidbody
 * and sets isActive. FixedUpdate is skipped until isActive is set. Each physics step adds relative
 * strafe force, turns by console input and pushes forward by thrust × thrustFactor. Update
 * initializes, forces an effects refresh every two seconds and calls HandleUpdate, which turns per
 * frame when rotateInFixedUpdate is off. Thrust and turn rates are the base values multiplied by
 * efficiency, boost ranges or strengths, and config values.
 */
using UnityEngine;

//ctgEngine
//SPEED!! Controls rotation and forward acceleration of a space ship

public class ctgEngine : ctgShipComponent {
    public enum EngineState { Off, On }

    public float thrustForce = 100.0f; //how hard you can push forward
    public float rotateSpeed = 10.0f; //how fast you can spin around
    public float rollFactor = 1.0f; //how much you want to spin on your tail
    public float particleSpeed = 1.0f; //how fast the particles blast out behind you
    public GameObject leftEngineEffects;
    public ParticleEmitter leftEngineEffectEmitter;
    public GameObject leftEngineEffects2;
    public ParticleEmitter leftEngineEffectEmitter2;
    public GameObject rightEngineEffects;
    public ParticleEmitter rightEngineEffectEmitter;
    public GameObject rightEngineEffects2;
    public ParticleEmitter rightEngineEffectEmitter2;
    public bool applyForce = true; //add force to rigidbody with this engine. Allows you to turn off.
    private Rigidbody rigidBody;

    ctgAudioController engineAudio;

    public EngineState engineState;   //this controls how strong the jets are.
    private float thrustFactor;          // normal, multiplied by engineState. But for a player, there's an accelerator, and even multipliers, so this controls it between 0 and 1

    private Vector3 strafeVector = Vector3.zero;

    public bool isActive;
    public bool adjustParticleVelocity = true;
    bool parentHasPhase;
    ctgCloak parentCloak;

    /// <summary>
    /// The sentinel differs from any real factor. updateEffectsTimeLeft starts at 0, so the first
    /// Update forces a refresh anyway.
    /// </summary>
    float lastEffectF = -999999.0f;
    float updateEffectsTimeLeft;
    float updateEffectsTime = 2.0f;

    public bool engineTest;
    public float networkActualThrustPercentage;

    void ToggleEffects(bool active) {
        if (leftEngineEffectEmitter != null) {
            leftEngineEffectEmitter.emit = active;
        }
        if (leftEngineEffectEmitter2 != null) {
            leftEngineEffectEmitter2.emit = active;
        }
        if (rightEngineEffectEmitter != null) {
            rightEngineEffectEmitter.emit = active;
        }
        if (rightEngineEffectEmitter2 != null) {
            rightEngineEffectEmitter2.emit = active;
        }
        // Switching off mutes and stops the sound. Switching on starts a looping play only if
        // nothing is already playing, so repeated calls don't restart it.
        if (audio != null) {
            if (!active) {
                audio.volume = 0.0f;
                audio.Stop();
            }
            else if (!audio.isPlaying) {
                audio.loop = true;
                audio.Play();
            }
        }
    }

    Vector3 GetForward() {
        return parentInterface.transform.forward;
    }

    public override void Initialize() {
        termRange = "thrust"; //turns out thrust is also range. who'da thunk it?
        termStrength = "turn"; //uses term for Strength, and applies to turn rate
        termCoolDown = ""; //no cooldown

        base.Initialize();
    }

    void Update() {
        if (!initialized) {
            Initialize();
        }

        updateEffectsTimeLeft = Mathf.Clamp(updateEffectsTimeLeft - Time.deltaTime, 0, updateEffectsTime);
        if (updateEffectsTimeLeft <= 0) {
            UpdateEffects(true);
            updateEffectsTimeLeft = updateEffectsTime;
        }

        HandleUpdate();
    }

    /// <summary>
    /// f mixes throttle with efficiency and range multipliers. Without forceUpdate it returns when
    /// f is unchanged, so emitters aren't rewritten every physics step while the throttle holds
    /// steady.
    /// </summary>
    void UpdateEffects(bool forceUpdate) {
        Vector3 forward = this.GetForward();
        float f = thrustFactor * Effeciency() * engBoostRange * exBoostRange * configRange;
        if (f == lastEffectF && !forceUpdate) { return; }
        lastEffectF = f;

        if (audio != null) {
            // Volume follows f clamped to 0..1, scaled by the scene's sound-effects setting. It is
            // assigned only when a scene audio controller was found.
            float volume = f;
            if (volume > 1) { volume = 1; }
            if (volume < 0.0f) { volume = 0.0f; }

            if (engineAudio != null) {
                volume = volume * engineAudio.GetSoundEffectsVolume();
                audio.volume = Mathf.Clamp01(volume);
            }
        }

        float power = f * 20.0f;
        if (parentInterface.originalResourceName.Contains("Transport")) {
            power *= 20f;//for big ships..
        }
        // Particles stream backward from the ship. For example, f = 0.5 with particleSpeed 1 gives
        // power 10 and a velocity of -30 × forward. Ships whose resource name contains "Transport"
        // get a further ×20.
        Vector3 engineVelocity = (forward) * particleSpeed * (-(power + 20.0f));
        // Without adjustParticleVelocity, every emitter gets the first left emitter's existing
        // velocity, with z forced positive when the ship faces negative z.
        Vector3 wv = Vector3.zero;
        if (leftEngineEffectEmitter != null) {
            wv = leftEngineEffectEmitter.worldVelocity;
        }
        if (forward.z < 0) {
            wv.z = Mathf.Abs(wv.z);
        }

        {
            if (leftEngineEffectEmitter != null) {
                // Emission turns off when power is 0 or less, that is when throttle or efficiency
                // is zero.
                if (power > 0.0f) {
                    leftEngineEffectEmitter.emit = true;
                    if (adjustParticleVelocity) {
                        leftEngineEffectEmitter.worldVelocity = engineVelocity;
                    }
                    else {
                        leftEngineEffectEmitter.worldVelocity = wv;
                    }
                }
                else {
                    leftEngineEffectEmitter.emit = false;
                }
            }
        }
        {
            if (leftEngineEffectEmitter2 != null) {
                if (power > 0.0f) {
                    leftEngineEffectEmitter2.emit = true;
                    if (adjustParticleVelocity) {
                        leftEngineEffectEmitter2.worldVelocity = engineVelocity;
                    }
                    else {
                        leftEngineEffectEmitter2.worldVelocity = wv;
                    }
                }
                else {
                    leftEngineEffectEmitter2.emit = false;
                }
            }
        }
        {
            if (rightEngineEffectEmitter != null) {
                if (power > 0.0f) {
                    rightEngineEffectEmitter.emit = true;
                    if (adjustParticleVelocity) {
                        rightEngineEffectEmitter.worldVelocity = engineVelocity;
                    }
                    else {
                        rightEngineEffectEmitter.worldVelocity = wv;
                    }
                }
                else {
                    rightEngineEffectEmitter.emit = false;
                }
            }
        }
        {
            if (rightEngineEffectEmitter2 != null) {
                if (power > 0.0f) {
                    rightEngineEffectEmitter2.emit = true;
                    if (adjustParticleVelocity) {
                        rightEngineEffectEmitter2.worldVelocity = engineVelocity;
                    }
                    else {
                        rightEngineEffectEmitter2.worldVelocity = wv;
                    }
                }
                else {
                    rightEngineEffectEmitter2.emit = false;
                }
            }
        }
    }

    public void Startup(Rigidbody rigidBody) {

        if (componentName == string.Empty) {
            componentName = "Engines";
        }

        engineAudio = ctgAudioController.GetSceneAudioController();

        Transform basePart;
        {
            basePart = transform.FindChild("LeftEngineEffects");
            if (basePart != null) {
                leftEngineEffects = basePart.gameObject;
                leftEngineEffectEmitter = basePart.GetComponentInChildren<ParticleEmitter>();
            }
        }
        {
            basePart = transform.FindChild("LeftEngineEffects2");
            if (basePart != null) {
                leftEngineEffects2 = basePart.gameObject;
                leftEngineEffectEmitter2 = basePart.GetComponentInChildren<ParticleEmitter>();
            }
        }
        {
            basePart = transform.FindChild("RightEngineEffects");
            if (basePart != null) {
                rightEngineEffects = basePart.gameObject;
                rightEngineEffectEmitter = basePart.GetComponentInChildren<ParticleEmitter>();
            }
        }
        {
            basePart = transform.FindChild("RightEngineEffects2");
            if (basePart != null) {
                rightEngineEffects2 = basePart.gameObject;
                rightEngineEffectEmitter2 = basePart.GetComponentInChildren<ParticleEmitter>();
            }
        }

        // Effects start silent until SetThrust turns the engine on.
        ToggleEffects(false);


        this.parentHasPhase = this.parentInterface.HasPhase();

        this.parentCloak = null;
        if (this.parentHasPhase) {
            // Assumes a parent with phase has at least one cloak, and uses the first.
            this.parentCloak = this.parentInterface.GetCloaks()[0];
        }
        this.rigidBody = rigidBody;
        isActive = true;
    }

    public override bool LobbyCheck() {
        if (currentGameType == null) { return false; }
        return currentGameType.InLobby();
    }

    /// <summary>
    /// Argument 0 is thrust and 1 is turn. An escape pod with time left on a temporary boost gets
    /// 15× thrust and no turning. Otherwise turning uses efficiency 1 when efficiency is 0 or
    /// below, so a disabled engine can still steer but not thrust.
    /// </summary>
    private float FunnyEffeciency(int which) {
        float e = Effeciency();

        if (parentInterface == null) { return e; }

        if (parentInterface.IsEscapePod()) {
            if (GetTempBoostLengthLeft() > 0) {
                if (which == 0) {
                    return e * 15f;
                }
                else {
                    return 0f; //no turn
                }
            }
            return e;
        }

        if (which == 1) {
            if (e <= 0) {
                e = 1.0f;
            }
        }
        return e;
    }

    public float CalculatedThrustForce() {
        return thrustForce * FunnyEffeciency(0) * engBoostRange * exBoostRange * configRange;
    }

    public float CalculatedRotateSpeed() {
        return rotateSpeed  * FunnyEffeciency(1) * engBoostStrength * exBoostStrength * configStrength;
    }

    // Update gets called every time a frame gets rendered
    public override void HandleUpdate() {
        float dt = Time.deltaTime;

        // A test request is used up once and leaves the engine on at full throttle.
        if (testComponent) {
            testComponent = false;
            engineState = EngineState.On;
            this.SetThrustFactor(1);
        }

        if (!rotateInFixedUpdate) {
            // Console input (horizontal, vertical, spin) maps to Euler (pitch from vertical, yaw
            // from horizontal, roll from spin × rollFactor). For example, rotateSpeed 10 with all
            // multipliers at 1 and dt 0.02 turns 0.2° per step at full input.
            Vector3 turnDesired = new Vector3(turnDesiredFromConsole.y, turnDesiredFromConsole.x, turnDesiredFromConsole.z * rollFactor) * CalculatedRotateSpeed() * dt;
            Quaternion targetRotation = Quaternion.Euler(turnDesired);
            parentInterface.transform.rotation *= targetRotation;
        }

        base.HandleUpdate();
    }

    float fudgeFactor = 1f;
    Vector3 turnDesiredFromConsole = Vector3.zero;
    public bool rotateInFixedUpdate = true;

    void FixedUpdate () {
        float dt = Time.fixedDeltaTime;

        if (!isActive) {
            return;
        }

        if (strafeVector != Vector3.zero) {
            if (applyForce) {
                // Strafe force is scaled by thrust over 100, so a thrust of 100 applies the strafe
                // vector as is.
                rigidBody.AddRelativeForce(strafeVector * (this.CalculatedThrustForce() / 100f));
            }
        }

        if (turnDesiredFromConsole != Vector3.zero) {
            if (rotateInFixedUpdate) {
                Vector3 turnDesired = new Vector3(turnDesiredFromConsole.y, turnDesiredFromConsole.x, turnDesiredFromConsole.z * rollFactor) * CalculatedRotateSpeed() * dt;
                Quaternion targetRotation = Quaternion.Euler(turnDesired);
                rigidBody.rotation *= targetRotation;
            }
        }

        if (thrustFactor != 0 && rigidBody != null) {
            Vector3 forward = rigidBody.transform.forward;
            // Forward force equals thrust × throttle, and boost multiplies it by 10. applyForce
            // lets the effects run without moving the body.
            float force = this.CalculatedThrustForce() * thrustFactor;
            float b = 1;
            if (boost) {
                b = 10;
            }

            if (applyForce) {
                rigidBody.AddForce(forward * force * b);
            }
        }

        this.UpdateEffects(false);
    }

    private bool boost = false;
    public void SetBoost(bool boost) {
        this.boost = boost;
    }

    public float GetThrustFactor() {
        return thrustFactor;
    }

    public void SetThrustFactor(float thrustFactor) {
        this.thrustFactor = thrustFactor;
    }

    public void SetThrust(EngineState engineState) {
        // Repeating the same state returns early, so effects are toggled only on a real change.
        if (engineState == this.engineState) { return; }
        this.engineState = engineState;
        if (this.engineState == EngineState.Off) {
            ToggleEffects(false);
        }else if (this.engineState == EngineState.On) {
            ToggleEffects(true);
        }
    }

    public void SetTurnDesiredFromConsole(float horizontal, float vertical, float spin) {
        // Turn input is ignored until Startup has supplied a rigidbody.
        if (rigidBody == null) {
            return;
        }

        turnDesiredFromConsole = new Vector3(horizontal, vertical, spin); 
    }

    public void Strafe(float x, float y, float z) {
        strafeVector.x = x;
        strafeVector.y = y;
        strafeVector.z = z;
    }

    public void TurnTowards(Vector3 targetPosition) {
        TurnTowards(targetPosition, 1);
    }

    public void TurnTowards(Vector3 targetPosition, float factor) {
        Vector3 lookTarget = (targetPosition - transform.position);

        // A target at the engine's own position has no direction to look at.
        if (lookTarget == Vector3.zero) {
            return;
        }

        Quaternion newRotation = Quaternion.LookRotation(lookTarget);

        // The Slerp fraction equals fixedDeltaTime × fudgeFactor × turn speed × factor. For
        // example, 0.02 × 1 × 10 × 1 = 0.2 moves 20% of the remaining angle per call. Unity clamps
        // the fraction, so a value of 1 or more snaps straight to the target.
        rigidBody.rotation = Quaternion.Slerp(rigidBody.rotation, newRotation, Time.fixedDeltaTime * fudgeFactor * CalculatedRotateSpeed() * factor);
    }
}
