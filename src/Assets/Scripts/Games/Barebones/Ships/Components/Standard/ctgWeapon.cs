/*
 * Implements a ship weapon component that works as a beam, a projectile launcher or a
 * self-destruct type, chosen by weaponType. Initialize parses the pipe-separated projectile list,
 * tints lights, trails and particles by the root object's name prefix, and gives the line renderer
 * its own material copies. Each frame HandleUpdate advances the lock-on state machine, animates an
 * active beam and raycasts it for damage, and applies a pending frequency or mount change once its
 * countdown ends. Pressing the console button does not fire directly: ConsoleActivate sends a
 * "w"/"f" message with the locked target's ID, a new GUID and the chosen projectile. Fire then
 * checks CanFire, sets the cooldown and branches by weapon type. Draw builds the console button
 * and its sub-buttons for frequency, mount, targeted system or projectile choice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ctgWeapon : ctgShipComponent {

  /// <summary>
  /// Found among the children in Initialize and may be null, so every use is null-checked.
  /// </summary>
  private LightningBolt lb;

  public WeaponType weaponType;
  public GameObject projectile;
  private GameObject lastProjectile;
  public Color[] colorList;
  public AudioClip[] shootSound;
  public GameObject hitExplosion;
  public GameObject muzzleFlash;
  public AudioClip lockSound;

  /// <summary>
  /// Pipe-separated projectile names; projectileCoolDown and projectileDPS are parallel lists
  /// matched to it by index through GetProjectileIndex.
  /// </summary>
  public string projectileList = string.Empty;
  public string projectileCoolDown = "30|30|30";
  public string projectileDPS = "10|10|10";

  /// <summary>
  /// Index in the range 0 to weaponFrequencies - 1, shown to players as a letter by
  /// WeaponFrequency.
  /// </summary>
  public int weaponFrequency;
  private float timeToChangeMounts;
  private float timeToChangeFrequency = 5f;
  /// <summary>
  /// -1 means no change is pending; any value of 0 or more starts a countdown in HandleUpdate and
  /// makes CanActivate return false.
  /// </summary>
  public int nextWeaponFrequency = -1;
  public float timeToChangeFrequencyLeft;

  Material beamMaterial;
  /// <summary>
  /// Firing resets the scale to (40, 0.1); each frame adds the change values scaled by the share of
  /// effectTime that passed, so over a full effect X falls from 40 to about 0 and Y rises from 0.1
  /// to about 0.2.
  /// </summary>
  private float beamTextureScaleX = 40f;
  private float beamTextureScaleY = 0.1f;
  private float beamTextureChangeX = -40f;
  private float beamTextureChangeY = 0.1f;
  Material beamMaterialCenter;
  ctgBeamControl[] beamControllers;

  /// <summary>
  /// Focus code sent with each beam damage tick. The default "00" matches no focusCode entry, so no
  /// system button shows as active.
  /// </summary>
  public string currrentFocus = "00";
  public string what = string.Empty;

  public float instantLockTimeLeft;
  /// <summary>
  /// Upper bound when instantLockTimeLeft is clamped each frame.
  /// </summary>
  private float instantLockTime = 30f;
  public LockStatus lockStatus = LockStatus.None;

  LineRenderer lineRenderer;
  Color c;

  public float msgAlpha;
  public bool testFire;

  GameObject lastExplosion;
  public bool useSphereCast;
  public bool debugSendDamage;

  ctgScanner scanner;

  /// <summary>
  /// Number of selectable frequencies, so the letters run from A to E.
  /// </summary>
  public static int weaponFrequencies = 5;

  /// <summary>
  /// Sign of the beam alpha fade: +1 while the beam brightens, -1 once it is fading out.
  /// </summary>
  float dir = 1f;
  /// <summary>
  /// Flipped between +2 and -2 whenever msgAlpha reaches 0 or 1, so msgAlpha pulses back and forth.
  /// </summary>
  int msgAlphaDir = 2;

  public float sphereCastRadius = 1f;

  public enum LockStatus {
    None,
    AttemptingLock,
    Locked,
    NoLock
  }

  public enum WeaponType {
    None,
    Beam,
    ProjectileLauncher,
    SelfDestruct
  }

	/// <summary>
	/// Parallel to focusList: index 0 (Hull) has an empty code and indices 1 to 3 name specific
	/// systems; SetLuckyShot picks only from indices 1 up.
	/// </summary>
	public static string[] focusCode = new string[] {
		string.Empty,
		"WR",
		"S0",
		"E0"
	};

	public static string[] focusList = new string[] {
		"Hull",
		"Weapons",
		"ShieldGen",
		"Engines"
	};



	/// <summary>
	/// "00" means the current beam shot has no lucky-shot system; otherwise it holds one of the
	/// focusCode entries.
	/// </summary>
	string luckyShot = "00";

  public override void Initialize() {
    LoadBasics();

    // Splitting an empty string yields one empty element, so chopList[0] is always valid; what
    // then stays empty and FireProjectile falls back to the projectile prefab.
    string[] chopList = projectileList.Split('|');

    if (what == string.Empty) {
      what = chopList[0];
    }

    // Chooses which stat labels to show: beams hide range, "Large" or "Multi" launchers hide
    // damage, and other launchers hide cooldown.
    if (weaponType == WeaponType.Beam) {
      termRange = "";
      termStrength = "damage";
      termCoolDown = "cooldown";
    }
    else {
      if (componentName.Contains("Large") || componentName.Contains("Multi")) {
        termRange = "range";
        termStrength = "";
        termCoolDown = "cooldown";
      }
      else {
        termRange = "range";
        termStrength = "damage";
        termCoolDown = "";
      }
    }

    // Falls back to this weapon's own transform so mount positions are always available for the
    // calls below.
    if (currentMountTransform == null) {
      currentMountTransform = this.transform;
    }

    lb = GetComponentInChildren<LightningBolt>();

    beamControllers = GetComponentsInChildren<ctgBeamControl>();
    if (beamControllers != null) {
      foreach (ctgBeamControl b in beamControllers) {
        b.UpdateStartPos(currentMountTransform.position, effectTime);
      }
    }

    // The integer form of Random.Range excludes the maximum, so this gives 0 to 4.
    weaponFrequency = UnityEngine.Random.Range(0, weaponFrequencies);

    c = new Color(1f, 1f, 1f, 0.2f);

    dir = 1f;

    beamMaterialCenter = null;

    // Tint comes from the root object's lower-cased name; for example "red-cruiser" gives (0.66,
    // 0, 0). The beam line keeps the same colour at alpha 0.2.
    string poname = transform.root.name.ToLower();
    Color col = GetColor(poname);
    c = col;
    c.a = 0.2f;
    SetColors(this.gameObject, col);

    if (beamControllers != null) {
      foreach (ctgBeamControl b in beamControllers) {
        b.beamColor = col;
      }
    }

    lineRenderer = GetComponent<LineRenderer>();
    if (lineRenderer != null) {
      lineRenderer.enabled = false;
      // The material is cloned so the per-frame texture-scale animation changes this weapon's
      // instance rather than the shared asset.
      beamMaterial = new Material(lineRenderer.materials[0]);
      lineRenderer.materials[0] = beamMaterial;

      if (lineRenderer.materials.Length > 1) {
        beamMaterialCenter = new Material(lineRenderer.materials[1]);
        lineRenderer.materials[1] = beamMaterialCenter;
      }
    }

    initialized = true;
  }

  /// <summary>
  /// Returns the position of what in projectileList, or 0 when it is absent, so an unknown name
  /// uses the first cooldown and DPS entries.
  /// </summary>
  private int GetProjectileIndex(string what) {
    string[] projList = projectileList.Split('|');
    for (int i = 0; i < projList.Length; i++) {
      if (projList[i] == what) {
        return i;
      }
    }
    return 0;
  }

  /// <summary>
  /// Every prefix is tested in order and a later match overwrites an earlier one; "thing-" is
  /// matched anywhere in the name, so "alien-thing-1" ends up green, not purple.
  /// </summary>
  public static Color GetColor(string parentObjectName) {
    Color col = Color.white;


    if (parentObjectName.StartsWith("ship-")) {
      col = new Color(1f, 1f, 1f, 1f);
    }
    if (parentObjectName.StartsWith("yellow-")) {
      col = new Color(0.66f, 0.66f, 0f, 1f);
    }
    if (parentObjectName.StartsWith("red-")) {
      col = new Color(0.66f, 0f, 0f, 1f);
    }
    if (parentObjectName.StartsWith("green-")) {
      col = new Color(0f, 0.66f, 0f, 1f);
    }
    if (parentObjectName.StartsWith("blue-")) {
      col = new Color(0f, 0.78f, 1f, 1f);
    }
    if (parentObjectName.StartsWith("alien-")) {
      col = new Color(0.66f, 0f, 0.5f, 1f);
    }
    if (parentObjectName.Contains("thing-")) {
      col = new Color(0f, 0.66f, 0f, 1f);
    }
    return col;
  }

  /// <summary>
  /// Lights take the colour as is, while each trail and particle renderer gets a fresh material
  /// copy whose _TintColor uses the same colour at alpha 0.5.
  /// </summary>
  public static void SetColors(GameObject go, Color c) {
    Color clight = c;
    clight.a = 0.5f;

    Light[] lights = go.GetComponentsInChildren<Light>();

    if (lights != null && lights.Length > 0) {
      foreach (Light l in lights) {
        l.color = c;
      }
    }

    TrailRenderer[] trails = go.GetComponentsInChildren<TrailRenderer>();

    if (trails != null && trails.Length > 0) {
      foreach (TrailRenderer t in trails) {
        Material tMat = new Material(t.material);
        tMat.SetColor("_TintColor", clight);
        t.material = tMat;
      }
    }


    ParticleSystemRenderer[] pRends = go.GetComponentsInChildren<ParticleSystemRenderer>();

    if (pRends != null && pRends.Length > 0) {
      foreach (ParticleSystemRenderer pr in pRends) {
        Material tMat = new Material(pr.material);
        tMat.SetColor("_TintColor", clight);
        pr.material = tMat;
      }
    }
  }


  public override void HandleUpdate() {
    base.HandleUpdate();

    // One-shot flag: firing with ignoreLimits set skips CanFire, and the flag is cleared first so
    // it fires only once.
    if (testFire) {
      testFire = false;
      Fire(true, what);
    }

    Transform mountToUse = GetWhichMountToUse();

    msgAlpha = Mathf.Clamp(msgAlpha + (Time.deltaTime * msgAlphaDir), 0f, 1f);

    UpdateLockStatus();

    msgAlpha += msgAlphaDir * Time.deltaTime;
    if (msgAlpha > 1) {
      msgAlpha = 1;
      msgAlphaDir = -2;
    }
    if (msgAlpha < 0) {
      msgAlpha = 0;
      msgAlphaDir = 2;
    }

    // A positive effectTimeLeft means a beam fired by FireBeamWeapon is still active; the beam
    // follows the mount and is hit-tested every frame.
    if (effectTimeLeft > 0) {
      if (weaponType == WeaponType.Beam) {
        if (lineRenderer != null) {
          lineRenderer.SetPosition(0, mountToUse.position);
          // Share of the effect that passed this frame; with effectTime 2 and a 0.02 s frame it is
          // 0.01, so the X scale drops by 0.4.
          float effect = Time.deltaTime / effectTime;

          Vector2 tScale = new Vector2(beamMaterial.mainTextureScale.x + (beamTextureChangeX * effect), beamMaterial.mainTextureScale.y + (beamTextureChangeY * effect));
          beamMaterial.mainTextureScale = tScale;

          lineRenderer.materials[0].mainTextureScale = beamMaterial.mainTextureScale;
        }

        if (beamControllers != null) {
          foreach (ctgBeamControl b in beamControllers) {
            b.UpdateStartPos(mountToUse.position, effectTime);
          }
        }

        CheckBeamHit();
      }
    }
    else {
      // With no active effect, all beam and lightning visuals are switched off every frame.
      if (lineRenderer != null) {
        lineRenderer.enabled = false;
      }

      if (beamControllers != null) {
        foreach (ctgBeamControl b in beamControllers) {
          b.Stop();
        }
      }

      if (lb != null) {
        lb.TurnOff();
      }
    }

    if (nextWeaponFrequency >= 0) {
      // The countdown is clamped to the range 0 to 5 s, so it never goes below zero.
      timeToChangeFrequencyLeft = Mathf.Clamp(timeToChangeFrequencyLeft - Time.deltaTime, 0f, timeToChangeFrequency);
      if (timeToChangeFrequencyLeft <= 0f) {
        bool changingMounts = false;
        // With more than one mount and no mount cycling, the pending index selects a mount instead
        // of a frequency.
        if (mountList != null && mountList.Length > 1 && !mountCycle) {
          changingMounts = true;
        }
       
        if (changingMounts) {
          SwitchMount(nextWeaponFrequency);
        } else {
          weaponFrequency = nextWeaponFrequency;          
        }
        // Clearing to -1 ends the pending state, which re-enables CanActivate and hides the
        // countdown text.
        nextWeaponFrequency = -1;
      }
    }
  }

  /// <summary>
  /// Lock state machine: losing sight or being jammed resets to None; None starts a lock only when
  /// autoLockOn is set; AttemptingLock counts timeForLockLeft down and becomes Locked at zero, at
  /// once if an instant-lock window is active.
  /// </summary>
  private void UpdateLockStatus() {
    instantLockTimeLeft = Mathf.Clamp(instantLockTimeLeft - Time.deltaTime, 0f, instantLockTime);

    if (!CanSeeTarget() || jamTimeLeft > 0) {
      lockStatus = LockStatus.None;
      return;
    }

    if (lockStatus == LockStatus.None) {
      if (autoLockOn) {
        StartLock();
      }
      return;
    }

    if (lockStatus == LockStatus.AttemptingLock) {
      timeForLockLeft = Mathf.Clamp(timeForLockLeft - Time.deltaTime, 0f, timeForLock);
      if (instantLockTimeLeft > 0) {
        timeForLockLeft = 0f;
      }
      // An exact comparison works here because the clamp above stops the value at 0.
      if (timeForLockLeft == 0) {
        lockStatus = LockStatus.Locked;
        // Flags the lock sound for playback elsewhere instead of playing it here.
        soundPending = true;
      }
    }
  }

  /// <summary>
  /// Self-destruct weapons ignore jamming; a positive duration also drops any current lock at once.
  /// </summary>
  public void SetJamTimeLeft(float duration) {
    if (weaponType == WeaponType.SelfDestruct) {
      return;
    }
    jamTimeLeft = duration;
    if (jamTimeLeft > 0) {
      lockStatus = LockStatus.None;
    }
  }


  public void SetInstantLockTimeLeft(float duration) {
    if (weaponType == WeaponType.SelfDestruct) {
      return;
    }
    instantLockTimeLeft = duration;
  }

  /// <summary>
  /// Maps a frequency index to a capital letter through its character code: 0 gives "A" and 4 gives
  /// "E".
  /// </summary>
  public static string WeaponFrequency(int f) {
    return (String.Empty + Convert.ToChar(f + 65));
  }

  public LockStatus GetLockStatus() {
    return lockStatus;
  }

  public override bool LobbyCheck() {
    if (currentGameType == null) {
      return false;
    }
    return currentGameType.InLobby();
  }

  /// <summary>
  /// Only beams scale dps by efficiency and the boost and configuration multipliers; launchers
  /// report the raw value.
  /// </summary>
  public float CalculatedDamagePerSecond() {
    if (weaponType == WeaponType.Beam) {
      return dps * Effeciency() * engBoostStrength * exBoostStrength * configStrength;
    }
    return dps;
  }

  /// <summary>
  /// Launchers wait timeToChangeMounts before the change applies; all other types wait the fixed 5
  /// s.
  /// </summary>
  public void SetNextFrequency(int f) {
    nextWeaponFrequency = f;
    if (weaponType == WeaponType.ProjectileLauncher) {
      timeToChangeFrequencyLeft = timeToChangeMounts;
    } else {
      timeToChangeFrequencyLeft = timeToChangeFrequency;
    }
  }

  public void SetNextFocus(string s) {
    currrentFocus = s;
  }

  /// <summary>
  /// Firing is blocked by no weapon type, cooldown, zero efficiency, damage of 95 or more, a
  /// pending frequency change or a beam that is still active.
  /// </summary>
  public bool CanFire() {
    if (weaponType == WeaponType.None) {
      return false;
    }
    if (coolDownLeft > 0) {
      return false;
    }

    if (Effeciency() <= 0f) {
      return false;
    }
    if (GetDamagedFactor() >= 95f) {
      return false;
    }
    if (timeToChangeFrequencyLeft > 0) {
      return false;
    }
    if (effectTimeLeft > 0) {
      return false;
    }

    return true;
  }

  private void SetLuckyShot() {
		// Gives 0 to 4, so about one beam shot in five gets a lucky-shot system picked at random
		// from focusCode indices 1 to 3.
		int r = UnityEngine.Random.Range(0, 5);
    if (r == 0) {
			int listLength = focusCode.Length;

			int x = UnityEngine.Random.Range(1, listLength);
			luckyShot = focusCode[x];
    }
    else {
      luckyShot = "00";
    }
  }

  /// <summary>
  /// With mount cycling and auto-lock on, the weapon fires from the first mount until a lock is
  /// reached; in every other case it uses the current mount.
  /// </summary>
  private Transform GetWhichMountToUse() {
    if (!mountCycle) {
      return currentMountTransform;
    }
    else {
      if (!autoLockOn) {
        return currentMountTransform;
      }
      if (lockStatus == LockStatus.Locked) {
        return currentMountTransform;
      }
      return mountList[0].mount;
    }
  }


  public void Fire(bool ignoreLimits, string whichProjectile) {
    Transform mountToUse = GetWhichMountToUse();

    if (!ignoreLimits) {
      if (!CanFire()) {
        return;
      }
    }

    if (muzzleFlash != null) {
      Instantiate(muzzleFlash, mountToUse.position, mountToUse.rotation);
    }

    if (lb != null) {
      if (targetObject == null) {
        // With no target, the lightning aims at the point CalculatedRange ahead along the mount's
        // local forward axis.
        lb.targetPos = mountToUse.TransformPoint(0f, 0f, CalculatedRange());
        lb.TurnOn(mountToUse, null);
      } else {
        lb.TurnOn(mountToUse, targetObject.transform);
      }
    }

    if (weaponType == WeaponType.Beam) {
      // The lucky shot is rolled once per beam shot, and SendDamage sends the same value on every
      // damage tick of that shot.
      SetLuckyShot();
      coolDownLeft = CalculatedCoolDownInSeconds();
      FireBeamWeapon();
    }
    if (weaponType == WeaponType.ProjectileLauncher) {

      // An empty argument keeps the projectile chosen earlier.
      if (whichProjectile != string.Empty) {
        what = whichProjectile;
      }

      float thisDPS = dps;

      if (what != string.Empty) {
        string[] cdList = projectileCoolDown.Split('|');
        string[] cList = projectileDPS.Split('|');       
        // If either cooldown or DPS list is shorter than the index, or parsing throws, the
        // previous coolDown and the base dps are kept.
        try {
          int i = GetProjectileIndex(what);
          coolDown = ctgGlobalVariables.CheckFloat(cdList[i]);
          thisDPS = ctgGlobalVariables.CheckFloat(cList[i]);
        } catch {  }
      }
 
      // Computed after coolDown is replaced, so the cooldown follows the selected projectile.
      coolDownLeft = CalculatedCoolDownInSeconds();
      FireProjectile(thisDPS);
    }

    if (weaponType == WeaponType.SelfDestruct) {
      return;
    }
  }

  /// <summary>
  /// Starts a beam: resets the texture scale, draws the line out to full range (CheckBeamHit
  /// shortens it to a hit point later), starts the beam controllers, resets the fade, and sets
  /// effectTimeLeft, which turns on the beam branch of HandleUpdate.
  /// </summary>
  private void FireBeamWeapon() {

    Transform mountToUse = GetWhichMountToUse();

    if (beamMaterial != null) {
      beamMaterial.mainTextureScale = new Vector2(beamTextureScaleX, beamTextureScaleY);
      if (beamMaterialCenter != null) {
        beamMaterialCenter.mainTextureScale = beamMaterial.mainTextureScale;
      }
    }

    if (lineRenderer != null) {
      lineRenderer.SetPosition(0, mountToUse.position);
      lineRenderer.SetPosition(1, mountToUse.TransformPoint(0f, 0f, CalculatedRange()));
    }

    if (beamControllers != null) {
      foreach (ctgBeamControl b in beamControllers) {
        b.UpdateStartPos(mountToUse.position, effectTime);
        b.UpdateEndPos(mountToUse.TransformPoint(0f, 0f, CalculatedRange()));
        b.Fire();
      }
    }

    c.a = 0.2f;
    dir = 1f;

    if (lineRenderer != null) {
      lineRenderer.SetColors(c, c);
    }

    effectTimeLeft = effectTime;
    PlayShootSound();
  }

  /// <summary>
  /// The prefab loads from Resources at "projectiles/" plus what, or falls back to the projectile
  /// field. The "zzz_" prefix marks spawned objects, and the projectile is given its parent and the
  /// per-projectile dps.
  /// </summary>
  public virtual void FireProjectile(float dps) {
    Transform mountToUse = GetWhichMountToUse();

    Vector3 newPos = mountToUse.position;
    Quaternion newRot = mountToUse.rotation;

    GameObject p = null;

    if (what != string.Empty) {
      string gName = "projectiles/" + what;
      p = (GameObject)Instantiate(Resources.Load(gName), newPos, newRot);
    } else {
      p = (GameObject)Instantiate(projectile, newPos, newRot);
    }

    p.name = "zzz_" + p.name;

    lastProjectile = p;

    ctgProjectile cp = p.GetComponent<ctgProjectile>();
    cp.SetupParent(parentStats, parentInterface);
    cp.SetLauncher(this, parentInterface, dps);

    GameObject target = null;

    // Only a locked target is aimed at and passed on; otherwise the projectile leaves along the
    // mount's rotation with a null target.
    if (targetObject != null) {
      if (lockStatus == LockStatus.Locked) {
        cp.transform.LookAt(targetObject.transform.position);
        target = targetObject;
      }
    }
    cp.Fire(target);

    // A launch sound on the projectile takes priority over this weapon's random shoot sound.
    if (cp.launchSound != null) {
      PlaySoundEffect(cp.launchSound);
    } else {
      PlayShootSound();
    }
  }

  public void StartLock() {
    lockStatus = LockStatus.AttemptingLock;
    timeForLockLeft = timeForLock;
    if (instantLockTimeLeft > 0) {
      // A tiny positive value keeps the state at AttemptingLock, so the next UpdateLockStatus call
      // finishes the lock and sets soundPending.
      timeForLockLeft = 0.001f;
    }
  }

  /// <summary>
  /// A new target without autoActivate drops the lock; autoActivate with a non-null object locks at
  /// once, even if the target did not change.
  /// </summary>
  public override void SetTargetObject(GameObject go, bool autoActivate) {
    if (targetObject != go) {
      if (!autoActivate) {
        lockStatus = LockStatus.None;
      }
      SetTargetObject(go);
    }
    if (autoActivate) {
      if (go != null) {
        timeForLockLeft = 0f;
        lockStatus = LockStatus.Locked;
      }
    }
  }

  /// <summary>
  /// Runs every frame while a beam is active. It aims at the target when locked, finds a hit by
  /// sphere cast, the shared line-cast helper or a plain raycast, sends damage, and then moves the
  /// beam end, explosion and fade.
  /// </summary>
  private void CheckBeamHit() {
    Transform mountToUse = GetWhichMountToUse();

    Vector3 startPos = mountToUse.position;
    Vector3 endPos = mountToUse.TransformPoint(0f, 0f, CalculatedRange());

    RaycastHit hit;

    Vector3 rayDirection = mountToUse.forward;

    if (lockStatus == LockStatus.Locked) {
      endPos = targetObject.transform.position;
      rayDirection = endPos - startPos;
      rayDirection.Normalize();
    }

    bool sphereHit = false;
    bool projectileBeamHit = true;

    if (useSphereCast) {
      Physics.SphereCast(mountToUse.position, sphereCastRadius, rayDirection, out hit, CalculatedRange(), ctgGlobalVariables.layersForRayCasting);
      string ownObjectName = parentInterface.GetObjectName();
      RaycastHit[] hits = Physics.SphereCastAll(mountToUse.position, sphereCastRadius, rayDirection, CalculatedRange(), ctgGlobalVariables.layersForRayCasting);
      if (hits == null) {
        sphereHit = false;
      } else {
        // The first hit in array order that is enabled, not a trigger and has stats from another
        // object is taken; colliders without stats are passed over.
        foreach (RaycastHit rch in hits) {
          if (!rch.collider.enabled) {
            continue;
          }
          if (rch.collider.isTrigger) {
            continue;
          }
          ctgStats stats = ctgStats.GetObjectStats(rch.collider.gameObject);
          if (stats != null) {
            if (stats.objectName == ownObjectName) {
              continue; //ignore self
            }
            hit = rch;
            sphereHit = true;
            break;
          }
        }
      }
    }
    else {
      if (useLineCast) {
        ctgGlobalVariables.RayCastToTargetAdvanced(mountToUse, parentInterface.GetStats(), targetObject, targetObjectStats, this, projectileBeamHit, out hit);
        if (hit.collider != null) {
          sphereHit = true;
        }
      }
      else { 
        sphereHit = Physics.Raycast(mountToUse.position, rayDirection, out hit, CalculatedRange(), ctgGlobalVariables.layersForRayCasting);
      }
    }

    if (sphereHit) {

      ctgInterface ico = SendDamage(hit);

      bool phased = false;
      if (ico != null) {
        phased = ico.IsPhased();
      }

      // A phased target stops the beam at the hit point, but no explosion is spawned or moved.
      if (phased) {
        endPos = hit.point;
        rayDirection = endPos - startPos;
        rayDirection.Normalize();
      }
      else {
        endPos = hit.point;
        if (hitExplosion != null) {
          // A single explosion object is created on the first hit and then moved to later hit
          // points rather than spawned again.
          if (lastExplosion != null) {
            lastExplosion.transform.position = endPos;
          }
          else {
            lastExplosion = (GameObject)Instantiate(hitExplosion, endPos, Quaternion.identity);
            lastExplosion.name = "zzz_" + lastExplosion.name;
          }
        }
      }
    }

    if (lineRenderer != null) {
      lineRenderer.SetPosition(1, endPos);
      // Alpha rises until the last third of the effect and then falls; with effectTime 3 the fade
      // starts with 1 s left.
      if (effectTimeLeft < effectTime / 3f) {
        dir = -1f;
      }
      c.a += dir * (Time.deltaTime / effectTime);
      lineRenderer.SetColors(c, c);
      lineRenderer.enabled = true;
    }

    if (beamControllers != null) {
      foreach (ctgBeamControl b in beamControllers) {
        b.UpdateEndPos(endPos);
      }
    }
  }

  /// <summary>
  /// Returns an unnormalised vector from the mount to the object, or the mount's forward axis when
  /// there is no object.
  /// </summary>
  private Vector3 GetRayDirecton(GameObject go) {
    Transform mountToUse = GetWhichMountToUse();

    if (go == null) {
      return mountToUse.forward;
    }
    return go.transform.position - mountToUse.position;
  }

  private void PlayShootSound() {
    if (shootSound == null) {
      return;
    }
    int soundIndex = UnityEngine.Random.Range(0, shootSound.Length);
    PlaySoundEffect(shootSound[soundIndex]);
  }

  /// <summary>
  /// Only the controlling side sends damage. A phased target is returned with no damage so
  /// CheckBeamHit can skip the explosion.
  /// </summary>
  private ctgInterface SendDamage(RaycastHit hit) {
    if (!parentInterface.IControlThis()) {
      return null;
    }
    string thisCollider = hit.collider.name;
    if (debugSendDamage) {
      ctgServer.Logger.Log(this.GetType().ToString(), thisCollider);
    }

    GameObject hitObject = hit.transform.gameObject;

    ctgInterface hitInterface = null;

    if (hitObject != null) {
      hitInterface = ctgInterface.GetObjectInterface(hitObject);
      if (hitInterface != null) {

        if (hitInterface.IsPhased()) {
          return hitInterface;
        }

        // Damage per frame is DPS times frame time, so a 10 DPS beam deals 0.2 in a 0.02 s frame
        // and about 10 over a second.
        float thisDamage = CalculatedDamagePerSecond() * Time.deltaTime;

        if (debugSendDamage) {
          ctgServer.Logger.Log(this.GetType().ToString(), "RemoteSendData: " + hitInterface.ObjectID() + " from " + parentInterface.ObjectID());
        }
        // The damage code joins the frequency and focus, for example "b2_00"; the collider name
        // and lucky shot travel with it.
        hitInterface.RemoteSendData(parentInterface.ObjectID(), "d", "b" + weaponFrequency + "_" + currrentFocus, thisCollider, thisDamage, parentInterface.GetTag(), luckyShot);
      }
    }

    return hitInterface;
  }

  public override bool CanSeeTarget() {
    return CanSeeTargetWithMounts();
  }

  /// <summary>
  /// Shows system-targeting buttons only when the first scanner on the console has scanned the
  /// current target; each press sends a "w"/"z" message with that system's focus code.
  /// </summary>
  public List<SubButton> DrawWeaponTargetting(ctgInterface targetInterface, int which, float uiXMargin, float xScale, float yScale, bool alignRight, int buttonID, out string subTextSecondary) {
    List<SubButton> subbuttons = null;
    subTextSecondary = string.Empty;

    Color[] focusColors = {
      ctgUIHelper.colorGreen,
      ctgUIHelper.colorYellow,
      ctgUIHelper.colorBlue,
      ctgUIHelper.colorRed,
      ctgUIHelper.colorRed,
      ctgUIHelper.colorRed
    };

    if (scanner == null) {
      ctgScanner[] scanners = targetInterface.GetScanners();
      if (scanners != null && scanners.Length > 0) {
        scanner = scanners[0];
      }
    }
    bool hasScan = false;

    if (scanner != null) {
      if (targetObjectInterface != null) {
        if (scanner.scannedObjectList != null ) {
          if (scanner.scannedObjectList.Contains(targetObjectInterface.ObjectID())) {
            hasScan = true;
          }
        }
      }
    }

    if (!hasScan) {
      // The default "00" is not empty, so without a scan a message with an empty focus code is
      // sent on every draw.
      if (currrentFocus != string.Empty) {
        targetInterface.SendData("w", "z", which.ToString(), string.Empty);
      }
    }

    if (!hasScan) {
      subTextSecondary = "Need science scan to target systems.";
    } else {
      subbuttons = new List<SubButton>();

      for (int i = 0; i < focusList.Length; i++) {
        // The "sub1" part keeps these IDs apart from the "sub0" frequency and projectile buttons
        // that share the same buttonID.
        string subButtonID = "buttonid_" + buttonID.ToString() + "_" + "sub" + 1.ToString() + "_" + i.ToString();

        if (uiBuilder.InputDown(subButtonID, true)) {
          targetInterface.console.PlayButtonPress();
          targetInterface.SendData("w", "z", which.ToString(), focusCode[i]);
        }

        SubButton sb = new SubButton();
        string text = focusList[i];
        if (focusCode[i] == currrentFocus) {
          sb.active = true;
        }
        sb.id = i.ToString();
        sb.text = text;

        subbuttons.Add(sb);
      }
    }

    return subbuttons;
  }

  /// <summary>
  /// While a change is pending, this returns null and sets subText to a countdown; launchers show
  /// it only when timeToChangeMounts is positive. Otherwise it returns mount buttons or frequency
  /// letter buttons, and a press sends a "w"/"q" message with the index as a float.
  /// </summary>
  public List<SubButton> DrawWeaponFrequency(ctgInterface targetInterface, int which, float uiXMargin, float xScale, float yScale, bool alignRight, int buttonID, out string subText) {
    List<SubButton> subbuttons = null;
    subText = string.Empty;

    float subButtonSizeX = 24f;

    int wf = weaponFrequency;
    int nwf = nextWeaponFrequency;

    bool showingTimer = false;
    if (nextWeaponFrequency >= 0) {
      showingTimer = true;
      if (weaponType == WeaponType.ProjectileLauncher) {
        if (timeToChangeMounts <= 0f) {
          showingTimer = false;
        }
      }
    }

    if (showingTimer) {


      string newWhatTitle = "Changing Frequency to (<span style=\"color:" + ctgUIHelper.colorBlueHex + ";\">" + WeaponFrequency(nextWeaponFrequency) + "</span>): ";

      if (weaponType == WeaponType.ProjectileLauncher) {
        // For launchers the pending index is a mount index, so the title names the target mount
        // instead of a frequency letter.
        string mName = ctgGlobalVariables.UpperCaseFirstLetter(mountList[nextWeaponFrequency].mount.name.Replace("mount-", string.Empty));
        newWhatTitle = "Switching to (<span style=\"color:" + ctgUIHelper.colorBlueHex + ";\">" + mName + "</span>): ";
      }

      subText = newWhatTitle + timeToChangeFrequencyLeft.ToString("0.0") + "s";
    }
    else {
      
      bool drawMounts = false;
      if (mountList != null && !mountCycle && mountList.Length > 1) {
        drawMounts = true;
      }
      subbuttons = new List<SubButton>();
      if (drawMounts) {
        for (int i = 0; i < mountList.Length; i++) {
          string subButtonID = "buttonid_" + buttonID.ToString() + "_" + "sub" + 0.ToString() + "_" + i.ToString();

          if (uiBuilder.InputDown(subButtonID, true)) {
            targetInterface.console.PlayButtonPress();
            targetInterface.SendData("w", "q", which.ToString(), (float)i);
          }

          SubButton sb = new SubButton();
          string mName = ctgGlobalVariables.UpperCaseFirstLetter(mountList[i].mount.name.Replace("mount-", string.Empty));

          // A mount is marked active by comparing its cleaned-up display name with
          // currentMountName.
          if (currentMountName == mName) {
            sb.active = true;
          }
          sb.id = i.ToString();
          sb.text = mName;

          subbuttons.Add(sb);
        }

      }
      else {
        for (int i = 0; i < weaponFrequencies; i++) {
          string subButtonID = "buttonid_" + buttonID.ToString() + "_" + "sub" + 0.ToString() + "_" + i.ToString();

          if (uiBuilder.InputDown(subButtonID, true)) {
            targetInterface.console.PlayButtonPress();
            targetInterface.SendData("w", "q", which.ToString(), (float)i);
          }

          string text = WeaponFrequency(i);
         
          SubButton sb = new SubButton();

          if (i == wf) {
            sb.active = true;
          }
          sb.id = i.ToString();
          sb.text = text;

          subbuttons.Add(sb);
        }
      }
      return subbuttons;

    }

    return null;
  }

  /// <summary>
  /// Builds the weapon's console panel, running Initialize on first use. The label checks below run
  /// in order and later ones override earlier ones, so "Damaged" beats "Disabled", which beats the
  /// effect time and the cooldown text.
  /// </summary>
  public override bool Draw(ctgInterface targetInterface, int which, float xScale, float yScale, int buttonID) {

    if (!initialized) {
      Initialize();
    }

    if (ctgUIHelper == null) {
      return false;
    }

    float uiXMargin = 30f * xScale;

    bool closeUp = false;

    LockStatus thisWeaponLockStatus = GetLockStatus();

    string buttonTitle = componentName;

    Color col = ctgUIHelper.colorBlue;
    string buttonButtonText = "Fire";
    Color buttonButtonColor = ctgUIHelper.colorRed;

    string subText = string.Empty;
    string subTextSecondary = string.Empty;

    if (!CanFire()) {
      buttonButtonColor = new Color(0.3f, 0.3f, 0.3f, 1f);
      if (coolDown > 0) {
        buttonButtonText = CoolDownLeft();
      }
      if (effectTimeLeft > 0) {
        buttonButtonText = effectTimeLeft.ToString("0.0") + "s";
      }
      if (Effeciency() <= 0f) {
        buttonButtonText = "Disabled";
      }
      if (damagedFactor >= 95f) {
        buttonButtonText = "Damaged";
      }
      canUse = false;
    } else {
      canUse = true;
    }

    bool drawingSubbuttons = false;
    // Beams and weapons with several non-cycling mounts get frequency or mount sub-buttons; other
    // weapons fall through to the projectile picker.
    if (weaponType == WeaponType.Beam) {
      drawingSubbuttons = true;
    }
    if (mountList != null) {
      if (!mountCycle) {
        if (mountList.Length > 1) {
          drawingSubbuttons = true;
        }
      } 
    }


    List<SubButton> subbuttons = null;
    List<SubButton> subbuttons1 = null;
    if (drawingSubbuttons) {

      int wf = weaponFrequency;
      int nwf = nextWeaponFrequency;
      if (nextWeaponFrequency >= 0) {
        // A pending change disables the fire button, except on launchers whose mount delay is
        // zero.
        if ((weaponType != WeaponType.ProjectileLauncher) || (timeToChangeMounts > 0f)) {
          canUse = false;
        }
      }

      subbuttons = DrawWeaponFrequency(targetInterface, which, uiXMargin, xScale, yScale, true, buttonID, out subText);
     
      if (weaponType == WeaponType.Beam) {
        if (targetInterface.HasScanner()) {
          subbuttons1 = DrawWeaponTargetting(targetInterface, which, uiXMargin, xScale, yScale, true, buttonID, out subTextSecondary);
        }
      }

    } else {
			string[] chopList = projectileList.Split('|');
			// The projectile picker appears only when there is more than one name in the list.
			if (chopList.Length > 1) {
				
        subbuttons = new List<SubButton>();

				for (int i = 0; i < chopList.Length; i++) {

          string subButtonID = "buttonid_" + buttonID.ToString() + "_" + "sub" + 0.ToString() + "_" + i.ToString();

          if (uiBuilder.InputDown(subButtonID, true)) {
            // Selection changes what only on this side; no message is sent.
            SelectByNumber(targetInterface, i);
          }

          SubButton sb = new SubButton();
          sb.id = i.ToString();
          sb.text = chopList[i];
          sb.active = false;

          if (what == chopList[i]) {
            sb.active = true;
          }

          subbuttons.Add(sb);
				}
			}
		}

    string drawText = GetSubText();
    uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Weapon, canUse, "componentButtonID_" + buttonID.ToString(), buttonTitle, buttonButtonText, drawText, subText, subbuttons, subTextSecondary, subbuttons1);

    // The main button's ID has no "sub" part, and a press activates only when canUse passed every
    // check above.
    if (uiBuilder.InputDown("buttonid_" + buttonID.ToString() , true)) {
      if (canUse) {
        ConsoleActivate(targetInterface, which);
      }
    }

    return true;
  }

  private void SelectByNumber(ctgInterface targetInterface, int i) {
    string[] chopList = projectileList.Split('|');
    if (what == chopList[i]) {
      return;
    }
    targetInterface.console.PlayButtonPress();
    what = chopList[i];
  }

  /// <summary>
  /// Activation is blocked while a frequency or mount change is pending, on top of the base checks.
  /// </summary>
  public override bool CanActivate() {
    if (nextWeaponFrequency >= 0) {
      return false;
    }
    return base.CanActivate();
  }

  public override void ConsoleActivate(ctgInterface targetInterface, int which) {
    if (!CanActivate()) {
      return;
    }

    string tIndex = string.Empty;
    // The target ID is sent only for a confirmed lock with known stats; otherwise it is empty.
    if (lockStatus == LockStatus.Locked) {
      if (targetObject != null) {
        if (targetObjectStats != null) {
          tIndex = targetObjectStats.ObjectID();
        }
      }
    }

    Guid newGuid = Guid.NewGuid();

    // Each activation carries a new GUID, followed by "|" and the selected projectile name.
    targetInterface.SendData("w", "f", which, tIndex, newGuid.ToString() + "|" + what);
  }
}
