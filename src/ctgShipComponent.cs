/*
 * Runs one ship system such as a weapon or a scanner: it keeps its timers, damage, power and boost
 * state, the current target and the points it is mounted at. Each frame, Update initializes it on
 * first use and then calls HandleUpdate, which counts the timers down, lets the system heal
 * itself, and updates every mount handler. EffectOn starts an activation; when the effect timer
 * runs out, EffectOff starts the cooldown, and CanActivate refuses while any timer is running.
 * Effeciency combines damage, power, boosts and hacking into a multiplier, and range scales by it.
 * Each ctgMountHandler checks whether the target can be seen from its mount, using a throttled
 * raycast whose result it caches. Draw builds the console button, and a press sends activateMsg
 * through the target interface.
 */
using UnityEngine;



/// <summary>
/// Base for ship systems. Subclasses override the virtual hooks, such as Initialize, HandleUpdate,
/// EffectOn, EffectOff, CanSeeTarget, Draw, GetSubText and ConsoleActivate, and keep the timer
/// logic here.
/// </summary>
public class ctgShipComponent : MonoBehaviour
{
  public ctgInterface parentInterface;
  public ctgStats parentStats;
  protected UIHelper ctgUIHelper;
  protected ctgUIBuilder uiBuilder;
  public string componentName;
  /// <summary>
  /// coolDown is the full cooldown in seconds. coolDownLeft counts down to 0, and CanActivate
  /// refuses while it is above 0.
  /// </summary>
  public float coolDown;
  public float coolDownLeft;
  /// <summary>
  /// effectTime is how long one activation lasts. A value of 0 makes EffectOn go straight into
  /// cooldown.
  /// </summary>
  public float effectTime;
  public float effectTimeLeft;
  public float timeForScan = 5;
  /// <summary>
  /// While timeForScanLeft is above 0, activation is blocked and the cooldown is paused. Nothing in
  /// this class counts it down.
  /// </summary>
  public float timeForScanLeft;
  public float range = 1000;
  public float dps = 1;
  public AudioClip activateSound;
  public AudioClip deActivateSound;
  public AudioClip extraSound;
  public bool soundPending;
  public bool initialized;
  public bool testComponent;
  /// <summary>
  /// firingArc is the full width of the cone in degrees; the mount handler compares the angle to
  /// half of it. A value of 0 means any angle passes the arc test.
  /// </summary>
  public float firingArc;
  public bool canLockOn;
  public bool autoLockOn;
  /// <summary>
  /// SetupMountsFromConfig lowers this to 2 for ctgWeapon turret mounts whose value is 3 or more.
  /// </summary>
  public float timeForLock = 3;
  public float timeForLockLeft;
  /// <summary>
  /// A slot stays null when its configured mount name could not be found, so every loop over this
  /// array checks for null.
  /// </summary>
  public ctgMountHandler[] mountList;
  public Transform currentMountTransform;
  public string currentMountName = string.Empty;
  /// <summary>
  /// When true, CanSeeTargetWithMounts tries every mount and switches to the first one that can see
  /// the target.
  /// </summary>
  public bool mountCycle;

  private ctgAudioController ctgAudio;
  private ctgNetworkController ctgNet;
  protected ctgGlobalVariables ctgGlobal;
  public ctgGameType currentGameType;

  public bool canSeeObjectLastValue;
  public float canSeeObjectCalmDownLeft;
  public float canSeeObjectCalmDown = 0.25f;
  /// <summary>
  /// Picks the path BeamCheck uses: the advanced raycast helper when true, a plain Physics.Raycast
  /// when false.
  /// </summary>
  public bool useLineCast = true;

  /// <summary>
  /// When set, mount handlers aim at the alternate point returned by GetDistanceFromStats rather
  /// than at the target's transform position.
  /// </summary>
  public bool useClosestPoint;

  public enum ConsoleType
  {
    Captain,
    Helm,
    Tactical,
    Engineering,
    Science,
    None = 99
  };

  public ConsoleType consoleType;


  public string defaultButtonLabel = "Activate";


  public bool usesTarget;
  bool isUnityEditor;

  protected GameObject targetObject;
  protected ctgStats targetObjectStats;
  protected ctgInterface targetObjectInterface;


  public string termRange = "range";
  public string termStrength = "power";
  public string termCoolDown = "cooldown";

  /// <summary>
  /// Three sets of multipliers. Range uses engBoostRange capped at 1.5, times exBoostRange, times
  /// configRange. Cooldown speed uses the product of the three CoolDown factors.
  /// </summary>
  public float engBoostRange = 1.0f;
  public float engBoostStrength = 1.0f;
  public float engBoostCoolDown = 1.0f;

  public float exBoostRange = 1.0f;
  public float exBoostStrength = 1.0f;
  public float exBoostCoolDown = 1.0f;

  public float configRange = 1.0f;
  public float configStrength = 1.0f;
  public float configCoolDown = 1.0f;

  /// <summary>
  /// jamTime is the upper clamp for jamTimeLeft. While jamTimeLeft is above 0, GetSubText reports
  /// the lock-on as jammed.
  /// </summary>
  float jamTime = 10.0f;
  public float jamTimeLeft;

  /// <summary>
  /// Hack replaces hackLength with its own duration. While hackLengthLeft is above 0, Draw shows
  /// the system as Disabled and Effeciency takes its hacked branch.
  /// </summary>
  float hackLength = 15.0f;
  public float hackLengthLeft = 0;

  /// <summary>
  /// While tempBoostLengthLeft is above 0, Effeciency is doubled.
  /// </summary>
  public float tempBoostLength = 10.0f;
  public float tempBoostLengthLeft = 0;

  float healPerSecond = 1.0f;

  /// <summary>
  /// Damage as a percentage from 0 to 100. Each point takes 1% off Effeciency, and 95 or more
  /// blocks activation.
  /// </summary>
  public float damagedFactor;
  /// <summary>
  /// Power input as a percentage: 100 gives a power factor of 1 in Effeciency.
  /// </summary>
  int powerInput = 100;

  /// <summary>
  /// While boostLengthLeft is above 0, or while permaBoost is set, GetCalculatedPowerInput adds
  /// boostPowerInput to the power input.
  /// </summary>
  private float boostLength = 15.0f;
  private float boostLengthLeft = 0;
  int boostPowerInput = 100;

  bool permaBoost = false;

  /// <summary>
  /// ConsoleActivate sends this message prefix. While it is empty, a button press sends nothing.
  /// </summary>
  public string activateMsg = string.Empty;

  /// <summary>
  /// BeamCheck fills these in so that subclasses can use the last beam hit.
  /// </summary>
  protected bool hitData;
  protected RaycastHit lastBeamHit;

  /// <summary>
  /// Draw recomputes this on every call, and only when it is true does a button press activate the
  /// system.
  /// </summary>
  public bool canUse;

  /// <summary>
  /// Caches the scene-wide controllers. It must run before any code that uses ctgGlobal, uiBuilder
  /// or ctgUIHelper, which is why Update and Draw go through Initialize first.
  /// </summary>
  public void LoadBasics()
  {
    ctgAudio = ctgAudioController.GetSceneAudioController();
    ctgNet = ctgNetworkController.GetSceneNetworkController();

    ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
    ctgUIHelper = UIHelper.GetSceneUIHelper();
    uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
    isUnityEditor = ctgGlobalVariables.IsUnityEditor(); ;

    // The game type is read once here; LobbyCheck uses it to set efficiency to zero while in the
    // lobby.
    currentGameType = ctgGlobal.GetGameType();

    if (currentMountTransform == null)
    {
      currentMountTransform = transform;
    }
    
  }

  /// <summary>
  /// Update and Draw call this lazily while initialized is false. An override that does not call
  /// the base version leaves initialized false, so Initialize would run again every frame.
  /// </summary>
  public virtual void Initialize()
  {
    LoadBasics();


    if (currentMountTransform == null)
    {
      currentMountTransform = transform;
    }


    initialized = true;
  }

  void Start()
  {

  }

  public GameObject GetTargetObject()
  {
    return targetObject;
  }

  /// <summary>
  /// Reads the target's ctgStats and ctgInterface again only when the target actually changes. A
  /// null target clears both cached references.
  /// </summary>
  public virtual void SetTargetObject(GameObject go)
  {
    if (targetObject != go)
    {
      targetObject = go;
      if (go == null)
      {
        targetObjectStats = null;
        targetObjectInterface = null;
        return;
      }
      targetObjectStats = go.GetComponent<ctgStats>();
      targetObjectInterface = go.GetComponent<ctgInterface>();
    }
  }

  /// <summary>
  /// Unlike the one-argument overload, this version reassigns the target and reads its components
  /// again even when the object is the same.
  /// </summary>
  public virtual void SetTargetObject(GameObject go, bool autoActivate)
  {
    targetObject = go;
    if (go == null)
    {
      targetObjectStats = null;
      targetObjectInterface = null;
      return;
    }
    else
    {
      targetObjectStats = go.GetComponent<ctgStats>();
      targetObjectInterface = go.GetComponent<ctgInterface>();
    }
  }

  /// <summary>
  /// mount is a comma-separated list of mount names; for example, "turret, port" builds two
  /// handlers, with names trimmed. A name that cannot be found logs an error and leaves its slot
  /// null. An empty string skips all of this and only selects mount 0.
  /// </summary>
  public void SetupMountsFromConfig(string mount, Transform[] mountTransforms, bool mountCycle)
  {
    if (mountTransforms == null) { }


    if (mount == string.Empty)
    {
      SwitchMount(0);
      return;
    }

    this.mountCycle = mountCycle;

    string[] names = mount.Split(new char[] { ',' });
    mountList = new ctgMountHandler[names.Length];

    for (int i = 0; i < names.Length; i++)
    {
      string friendlyName = names[i].Trim();

      Transform t = FindMountByName(mountTransforms, friendlyName);
      if (t == null)
      {
        Debug.LogError("Could not find mount: " + friendlyName);
        continue;
      }

      mountList[i] = new ctgMountHandler(this, t, ctgMountHandler.Method.Advanced);
      // The exact-type comparison means subclasses of ctgWeapon do not get the lock-time cap.
      if (friendlyName.ToLower() == "turret" && GetType() == typeof(ctgWeapon))
      {
        ctgWeapon wep = (ctgWeapon)this;
        if (wep.timeForLock >= 3)
        {
          wep.timeForLock = 2;
        }
      }
    }
    SwitchMount(0);

  }

  /// <summary>
  /// Walks up to the parent, skips one level named "ComponentContainer" if there is one, and
  /// returns that object's child named "Model", or null if it has none.
  /// </summary>
  public Transform FindModel()
  {
    Transform container = transform.parent;
    if (container == null)
    {
      return null;
    }

    if (container.name == "ComponentContainer")
    {
      container = container.parent;
    }

    if (container == null)
    {
      return null;
    }

    Transform model = container.FindChild("Model");
    if (model == null)
    {
      return null;
    }

    return model;
  }

  /// <summary>
  /// Names that start with "turret" are looked up inside the model hierarchy as "mount-" plus the
  /// name. Other names are matched exactly, case included, against mountTransforms after the
  /// "mount-" prefix is removed.
  /// </summary>
  Transform FindMountByName(Transform[] mountTransforms, string name)
  {
    if (name.StartsWith("turret"))
    {
      Transform model = FindModel();
      if (model == null)
      {
        return null;
      }

      return ctgGlobalVariables.FindChildTrandform(model, "mount-" + name);

    }


    if (mountTransforms == null)
    {
      return null;
    }

    for (int i = 0; i < mountTransforms.Length; i++)
    {
      if (mountTransforms[i].name.Replace("mount-", string.Empty) == name)
      {
        return mountTransforms[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Selects the mount at index which. If the index is out of range or the slot is null, the
  /// exception is caught and logged, and currentMountTransform keeps its previous value. That value
  /// is slot 0 when mountCycle is on and slot 0 exists.
  /// </summary>
  public void SwitchMount(int which)
  {


    if (mountList == null)
    {
      currentMountTransform = transform;
      return;
    }
    if (mountList.Length <= 0)
    {
      currentMountTransform = transform;
      return;
    }

    if (mountCycle && mountList[0] != null)
    {
      currentMountTransform = mountList[0].mount;
    }

    try
    {
      currentMountTransform = mountList[which].mount;
      // The display name is the transform name with "mount-" removed, then passed through
      // UpperCaseFirstLetter.
      currentMountName = ctgGlobalVariables.UpperCaseFirstLetter(currentMountTransform.name.Replace("mount-", string.Empty));
    }
    catch (System.Exception ex)
    {
      int length = 0;
      if (mountList != null)
      {
        length = mountList.Length;
      }
      if (parentInterface != null)
      {
        Debug.LogError(parentInterface.GetObjectName() + " : " + componentName + " : " + which + " : " + length);
      }
      Debug.LogError(ex.Message);
    }
  }

  void Update()
  {
    if (!initialized)
    {
      Initialize();
    }
    HandleUpdate();
  }

  /// <summary>
  /// The order matters. When the effect timer reaches zero, EffectOff sets coolDownLeft, and the
  /// cooldown block further down starts draining it in the same frame.
  /// </summary>
  public virtual void HandleUpdate()
  {
    // A one-shot trigger: the flag is cleared first, so EffectOn fires only once.
    if (testComponent)
    {
      testComponent = false;
      EffectOn();
    }

    SelfHeal();

    if (mountList != null)
    {
      foreach (ctgMountHandler mh in mountList)
      {
        if (mh == null) { continue; }
        mh.HandleUpdate();
      }
    }

    // Each timer is clamped to between 0 and its length, so a value larger than the length is also
    // cut back to the length.
    if (jamTimeLeft > 0)
    {
      jamTimeLeft = Mathf.Clamp(jamTimeLeft - Time.deltaTime, 0, jamTime);
    }

    if (canSeeObjectCalmDownLeft > 0)
    {
      canSeeObjectCalmDownLeft = Mathf.Clamp(canSeeObjectCalmDownLeft - Time.deltaTime, 0, canSeeObjectCalmDown);
    }

    if (hackLengthLeft > 0)
    {
      hackLengthLeft = Mathf.Clamp(hackLengthLeft - Time.deltaTime, 0, hackLength);
    }

    if (tempBoostLengthLeft > 0)
    {
      tempBoostLengthLeft = Mathf.Clamp(tempBoostLengthLeft - Time.deltaTime, 0, tempBoostLength);
    }

    if (boostLengthLeft > 0)
    {
      boostLengthLeft = Mathf.Clamp(boostLengthLeft - Time.deltaTime, 0, boostLength);
    }


    if (effectTimeLeft > 0)
    {
      effectTimeLeft = Mathf.Clamp(effectTimeLeft - Time.deltaTime, 0, effectTime);
      // Mathf.Clamp returns exactly 0 at the lower bound, so this equality check catches the frame
      // the effect expires.
      if (effectTimeLeft == 0)
      {
        EffectOff();
      }
    }

    // The cooldown drains only while the system is neither scanning nor active. Its speed is
    // scaled by the factors: with factors of 2, a 10 s cooldown clears in 5 s.
    if (timeForScanLeft == 0 && effectTimeLeft == 0 && coolDownLeft > 0)
    {
      float factors = CoolDownFactors();
      float cooldownAccel = Time.deltaTime * factors;
      if (factors > coolDown || cooldownAccel > coolDown)
      {
        if (isUnityEditor)
        {
        }
      }
      coolDownLeft = Mathf.Clamp(coolDownLeft - cooldownAccel, 0, coolDown);
    }
  }

  /// <summary>
  /// For example, 1.2 × 1.0 × 0.5 = 0.6, so the cooldown runs at 60% speed. If any factor is 0, the
  /// cooldown never drains.
  /// </summary>
  float CoolDownFactors()
  {
    float eng = engBoostCoolDown;
    float ex = exBoostCoolDown;
    float config = configCoolDown;
    return eng * ex * config;
  }

  /// <summary>
  /// Heals only a damaged system whose parent this client controls, and only if at least one
  /// condition matches: the name starts with "Alien-", the parent is a backup fleet, its tag is
  /// AIEnemy, its tag lacks "Player", or its console list lacks "engineer". It heals 0.2 s worth
  /// per second; with healPerSecond at 1, 10 damage takes 50 s to clear.
  /// </summary>
  void SelfHeal()
  {
    if (damagedFactor <= 0) { return; }

    if (parentInterface == null)
    {
      return;
    }

    if (parentInterface.IControlThis() == false)
    {
      return;
    }

    bool doIt = false;

    if (parentInterface.name.StartsWith("Alien-"))
    {
      doIt = true;
    }

    if (parentInterface.isBackupFleet)
    {
      doIt = true;
    }

    if (parentInterface.tag == "AIEnemy")
    {
      doIt = true;
    }

    if( parentInterface.tag.Contains( "Player") == false )
    {
       doIt = true;
    }

    if( parentInterface.consoleList.Contains( "engineer" ) == false )
    {
       doIt = true;
    }

    if (doIt == false) { return; }

    Heal(Time.deltaTime * 0.2f);
  }

  /// <summary>
  /// Searches for a ctgShield in the children of the parent, then of the grandparent, then of the
  /// great-grandparent, and returns the first one found.
  /// </summary>
  public Transform FindShieldFullTransform()
  {

    Transform transformRootCurrentObject = transform.parent;
    if (transformRootCurrentObject == null)
    {
      return null;
    }

    ctgShield shield = transformRootCurrentObject.GetComponentInChildren<ctgShield>();
    if (shield != null)
    {
      return shield.transform;
    }

    transformRootCurrentObject = transformRootCurrentObject.parent;
    if (transformRootCurrentObject == null)
    {
      return null;
    }

    shield = transformRootCurrentObject.GetComponentInChildren<ctgShield>();
    if (shield != null)
    {
      return shield.transform;
    }

    transformRootCurrentObject = transformRootCurrentObject.parent;
    if (transformRootCurrentObject == null)
    {
      return null;
    }

    shield = transformRootCurrentObject.GetComponentInChildren<ctgShield>();
    if (shield != null)
    {
      return shield.transform;
    }

    return null;
  }

  public void PlayActivateSound()
  {
    PlaySoundEffect(activateSound);
  }

  public void PlayDeactivateSound()
  {
    PlaySoundEffect(deActivateSound);
  }

  /// <summary>
  /// The sound position is chosen by priority: the parent interface's position overrides the
  /// mount's, which overrides this object's own. The audio controller is fetched again if it was
  /// not cached.
  /// </summary>
  public void PlaySoundEffect(AudioClip soundEffect)
  {
    if (soundEffect == null)
    {
      return;
    }
    if (ctgAudio == null)
    {
      ctgAudio = ctgAudioController.GetSceneAudioController();
      if (ctgAudio == null)
      {
        ctgServer.Logger.Log(GetType().ToString(), "ctgAudio is null");
        return;
      }
    }
    Vector3 pos = transform.position;
    
    if( currentMountTransform != null )
    {
      pos = currentMountTransform.position;
    }
    if( parentInterface != null )
    {  
      pos = parentInterface.transform.position;
    }
    ctgAudio.PlaySoundEffect(soundEffect, pos);
  }

  /// <summary>
  /// Efficiency is 0 in the lobby, and also when the power input is 0 and the system is not hacked,
  /// so both cases block activation.
  /// </summary>
  public virtual bool CanActivate()
  {
    if (coolDownLeft > 0) { return false; }
    if (effectTimeLeft > 0) { return false; }
    if (timeForScanLeft > 0) { return false; }
    if (damagedFactor >= 95) { return false; }
    if (Effeciency() <= 0) { return false; }
    return true;
  }

  public bool IsActivated()
  {
    if (effectTimeLeft > 0) { return true; }
    return false;
  }

  /// <summary>
  /// For example, range 1000, efficiency 0.8 and engBoostRange 2 (capped to 1.5), with the other
  /// factors at 1, give 1200.
  /// </summary>
  public float CalculatedRange()
  {
    float engBoost = engBoostRange;
    if (engBoost > 1.5)
    {
      engBoost = 1.5f;
    }

    return range * Effeciency() * engBoost * exBoostRange * configRange;
  }

  /// <summary>
  /// The base check only requires a target to exist. Subclasses add their own visibility tests.
  /// </summary>
  public virtual bool CanSeeTarget()
  {
    if (targetObject == null)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Creates a default handler on this object's transform when there are no mounts. With one mount,
  /// that mount decides. Without cycling, only the handler for the current mount is asked. With
  /// cycling, the first handler that sees the target becomes the current mount.
  /// </summary>
  public bool CanSeeTargetWithMounts()
  {
    if (mountList == null)
    {
      mountList = new ctgMountHandler[1];
      mountList[0] = new ctgMountHandler(this, transform, ctgMountHandler.Method.Advanced);
    }

    if (mountList.Length <= 1)
    {
      return mountList[0] != null && mountList[0].CanSeeTarget(targetObject, targetObjectStats, targetObjectInterface);
    }

    if (mountCycle == false)
    {
      foreach (ctgMountHandler mh in mountList)
      {
        if (mh != null && mh.mount == currentMountTransform)
        {
          return mh.CanSeeTarget(targetObject, targetObjectStats, targetObjectInterface);
        }
      }
      return false;
    }

    for (int i = 0; i < mountList.Length; i++)
    {
      ctgMountHandler mh = mountList[i];
      if (mh != null && mh.CanSeeTarget(targetObject, targetObjectStats, targetObjectInterface))
      {
        SwitchMount(i);
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Compares only the distance with CalculatedRange; it ignores angle, obstacles and cloaking.
  /// </summary>
  public bool CanSeeTargetRangeOnly()
  {

    if (targetObject == null)
    {
      return false;
    }

    Vector3 myPos = currentMountTransform.position;
    Vector3 targetPos = targetObject.transform.position;

    Vector3 alternateTargetPos = Vector3.zero;
    float distanceFromMe = ctgStats.GetDistanceFromStats( targetObject, targetObjectStats, myPos, out alternateTargetPos );
    if (distanceFromMe > CalculatedRange())
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Starts an activation and clears any remaining cooldown. An instant effect (effectTime 0)
  /// starts its cooldown at once, because HandleUpdate will never see its effect timer expire.
  /// </summary>
  public virtual void EffectOn()
  {
    coolDownLeft = 0;
    effectTimeLeft = effectTime;
    if (effectTimeLeft == 0)
    {
      coolDownLeft = CalculatedCoolDownInSeconds();
    }
    PlayActivateSound();
  }

  /// <summary>
  /// Converts the remaining cooldown into real seconds using the speed factors: coolDownLeft 6 with
  /// factors of 2 shows "3.0s".
  /// </summary>
  public string CoolDownLeft()
  {
    if( coolDown == 0)
    {
       return "0.0s";
    }

    float factors = CoolDownFactors();
    if( factors == 0 )
    {
       return "0.0s";
    }
    float gigoQuotient = 1;
    
    return ( coolDownLeft * ( gigoQuotient / factors ) ).ToString( "0.0" ) + "s";
  }

  public virtual void EffectOff()
  {
    coolDownLeft = CalculatedCoolDownInSeconds();
    effectTimeLeft = 0;
    PlayDeactivateSound();
  }

  /// <summary>
  /// Only the sign of f matters: a negative value hacks the system, a positive one boosts it, and 0
  /// does nothing. A duration of 0 or less becomes 10 s.
  /// </summary>
  public void TempEffect(float f, float duration)
  {
    if (duration <= 0) { duration = 10; }
    if (f < 0)
    {
      Hack(duration);
      return;
    }

    if (f > 0)
    {
      TempBoost(duration);
      return;
    }
  }

  /// <summary>
  /// Sets both the length and the time left, so that the clamp in HandleUpdate uses the new
  /// duration as its bound.
  /// </summary>
  public void Hack(float duration)
  {
    hackLength = duration;
    hackLengthLeft = hackLength;
  }

  public void TempBoost(float duration)
  {
    tempBoostLength = duration;
    tempBoostLengthLeft = tempBoostLength;
  }

  public bool GetPermaBoost()
  {
    return permaBoost;
  }

  public void SetPermaBoost(bool b)
  {
    permaBoost = b;
  }

  public float GetBoostLength()
  {
    return boostLength;
  }

  public float GetBoostLengthLeft()
  {
    return boostLengthLeft;
  }

  public float GetTempBoostLengthLeft()
  {
    return tempBoostLengthLeft;
  }


  public void SetDamageFactor(float f)
  {
    damagedFactor = f;
  }

  public float GetDamagedFactor()
  {
    return damagedFactor;
  }


  public int GetPowerInput()
  {
    return powerInput;
  }

  /// <summary>
  /// Changes the power input by a relative amount with no clamping; for example, -50 takes 100 down
  /// to 50 and halves efficiency.
  /// </summary>
  public void UpdatePowerInput(int howMuch)
  {
    powerInput += howMuch;
  }

  /// <summary>
  /// Restarts the power boost for its fixed 15 s length.
  /// </summary>
  public void Boost()
  {
    boostLengthLeft = boostLength;
  }

  public float CalculatedCoolDownInSeconds()
  {
    return coolDown;
  }

  /// <summary>
  /// With a boost, 100 + 100 = 200, which gives Effeciency a power factor of 2.
  /// </summary>
  private int GetCalculatedPowerInput()
  {
    if ( permaBoost )
    {
      return powerInput + boostPowerInput;
    }

    if (boostLengthLeft == 0)
    {
      return powerInput;
    }
    return powerInput + boostPowerInput;
  }

  public virtual bool LobbyCheck()
  {
    if (currentGameType == null)
    {
      return false;
    }

    return currentGameType.InLobby();
  }

  /// <summary>
  /// Unhacked: the damage factor times power/100 times the temp boost; for example, 25 damage at
  /// power 100 gives 0.75, or 1.5 while temp-boosted. Hacked with permaBoost: the damage factor
  /// times the temp boost, ignoring power. Hacked otherwise: 0, or 1 while temp-boosted.
  /// </summary>
  public float Effeciency()
  {
    if (LobbyCheck())
    {
      return 0;
    }

    float tempBoost = 1;
    if (tempBoostLengthLeft > 0)
    {
      tempBoost = 2;
    }

    float d = 1;
    float intPow = 1;
    d = Mathf.Clamp(1 - (damagedFactor / 100), 0, 1);
    intPow = ((GetCalculatedPowerInput() / 100f));

    if (hackLengthLeft > 0)
    {
      if ( permaBoost )
      {
        return d * tempBoost;
      }
      else
      {
        return Mathf.Clamp(tempBoost - 1, 0, 2);
      }
    }
    return (d * intPow) * tempBoost;
  }

  /// <summary>
  /// Removes healPerSecond × seconds of damage, with the result clamped to between 0 and 100.
  /// </summary>
  public void Heal(float seconds)
  {
    damagedFactor = Mathf.Clamp(damagedFactor - (healPerSecond * seconds), 0, 100);
  }

  /// <summary>
  /// NaN input is logged and ignored. Negative values reduce the damage, and the result is clamped
  /// to between 0 and 100.
  /// </summary>
  public void Damage(float f)
  {
    if (float.IsNaN(f))
    {
      UnityEngine.Debug.LogError("Damage IsNaN");
      return;
    }

    damagedFactor = Mathf.Clamp( damagedFactor + f, 0, 100 );
  }

  /// <summary>
  /// Maps a raycast hit to the object that ctgStats.GetObjectStats resolves for the hit transform,
  /// or null when it finds none.
  /// </summary>
  public static GameObject GetRoot( UnityEngine.RaycastHit hit )
  {
    GameObject o = hit.transform.gameObject;
    if( o == null )
    {
      return null;
    }
    ctgStats stats = ctgStats.GetObjectStats( o );
    if( stats == null )
    {
      return null;
    }
    return stats.gameObject;
  }

  /// <summary>
  /// The base version lets every target be interfaced with and reports no effect text.
  /// </summary>
  public virtual bool CanInterfaceWithTarget(out string effect)
  {
    effect = string.Empty;
    return true;
  }

  /// <summary>
  /// Returns -1 when there is no visible target, and also cancels the running effect. Returns 1
  /// when the cast hit any collider, which need not be the target; hitPos is then the hit point.
  /// Returns 0 when nothing was hit, leaving hitPos at full range straight ahead of the mount.
  /// </summary>
  protected int BeamCheck(out Vector3 hitPos)
  {
    Vector3 myPos = currentMountTransform.position;
    Vector3 targetPos = currentMountTransform.TransformPoint(0, 0, CalculatedRange());
    hitPos = targetPos;
    if (targetObject == null)
    {
      hitData = false;
      effectTimeLeft = 0;
      return -1;
    }
    if (CanSeeTarget() == false)
    {
      hitData = false;
      effectTimeLeft = 0;
      return -1;
    }
    Vector3 toTarget = currentMountTransform.forward;
    targetPos = targetObject.transform.position;
    toTarget = targetPos - myPos;
    toTarget.Normalize();


    bool nowhere = false;
    if (useLineCast)
    {
      // The advanced helper reports a hit through a non-null collider instead of a return value.
      ctgGlobalVariables.RayCastToTargetAdvanced(currentMountTransform, parentInterface.GetStats(), targetObject, targetObjectStats, this, false, out lastBeamHit);
      if (lastBeamHit.collider != null)
      {
        nowhere = true;
      }
    }
    else
    {
      nowhere = Physics.Raycast(myPos, toTarget, out lastBeamHit, CalculatedRange(), ctgGlobalVariables.layersForRayCasting);
    }

    if (nowhere)
    {
      hitData = true;
      hitPos = lastBeamHit.point;

      return 1;

    }

    return 0;
  }

  /// <summary>
  /// The button state follows a priority: hacked (Disabled), then unable to activate (showing the
  /// effect time left or the cooldown), then usable. The button is shown under the
  /// componentButtonID_ prefix, input is polled under the buttonid_ prefix, and a press activates
  /// the system only when canUse is true.
  /// </summary>
  public virtual bool Draw(ctgInterface targetInterface, int which, float xScale, float yScale, int buttonID )
  {
    if (!initialized)
    {
      Initialize();
    }

    if (ctgUIHelper == null)
    {
      return false;
    }

    Color colorState = ctgUIHelper.colorBlue;
    string titleMain = componentName;
    string titleText = "Activate";
    string subTitle = string.Empty;
    Color txtColor = ctgUIHelper.colorGreen;
    bool disableElement = false;


    if (hackLengthLeft > 0)
    {
      txtColor = new Color(0.3f, 0.3f, 0.3f, 1);
      titleText = "Disabled";
      canUse = false;
    }
    else if (CanActivate() == false)
    {
      canUse = false;
      txtColor = new Color(0.3f, 0.3f, 0.3f, 1);
      if (effectTimeLeft > 0)
      {
        titleText = effectTimeLeft.ToString("0.0") + "s";
      }
      else
      {
        titleText = CoolDownLeft();
      }
    }
    else
    {
      canUse = true;
    }


    string subText = GetSubText();
    uiBuilder.DisplayFunction(0, ctgUIBuilder.FunctionType.Default, canUse, "componentButtonID_" + buttonID.ToString(), titleMain, titleText, subText, subTitle, null, "");

    if (uiBuilder.InputDown("buttonid_" + buttonID.ToString()) && canUse)
    {
      ConsoleActivate(targetInterface, which);
    }
    return true;
  }

  /// <summary>
  /// Objects created by this ship's own team never count as cloaked.
  /// </summary>
  bool DoubleCheckCloak(bool objectCloaked, ctgInterface objectInterface)
  {
    if (objectInterface.createdByTeam == parentInterface.GetObjectName())
    {
      return false;
    }
    return objectCloaked;
  }

  /// <summary>
  /// Returns the first status that applies, in this order: no target, no interface, cannot
  /// interface, cloaked, jammed, out of range or out of view, then the weapon lock state or the
  /// generic status.
  /// </summary>
  public virtual string GetSubText()
  {
    if (usesTarget == false)
    {
      return GetGenericTitleSub();
    }
    if (targetObject == null)
    {
      return ctgUIHelper.LanguageFilter("Select a  target");
    }

    string effect = string.Empty;
    if (targetObjectInterface == null)
    {
      return ctgUIHelper.LanguageFilter("Can not target");
    }

    bool canIntWithTarg = CanInterfaceWithTarget(out effect);
    bool isCloaked = DoubleCheckCloak(targetObjectInterface.IsCloaked(), targetObjectInterface);
    Vector3 myPos = transform.position;

    Vector3 altPos = Vector3.zero;
    float distance = ctgStats.GetDistanceFromStats(targetObject, targetObjectStats, myPos, out altPos);
    string rangeInt = distance.ToString("0");
    if (canIntWithTarg == false)
    {
      return ctgUIHelper.LanguageFilter("Can not interface");
    }

    if (isCloaked)
    {
      return ctgUIHelper.LanguageFilter("Target is cloaked");
    }

    if (jamTimeLeft > 0)
    {
      return ctgUIHelper.LanguageFilter("Lock on jammed");
    }
    if (CanSeeTarget() == false)
    {
      if (CalculatedRange() < distance)
      {
        float deltaRange = distance - CalculatedRange();

        return ctgUIHelper.LanguageFilter("Outside of range") + ": " + deltaRange.ToString("0");

      }
      else
      {
        return ctgUIHelper.LanguageFilter("Outside of view");
      }

    }
    // The exact-type check means only plain ctgWeapon instances show the lock status.
    if (GetType() == typeof(ctgWeapon))
    {
      ctgWeapon wep = (ctgWeapon)this;
      ctgWeapon.LockStatus lockStatus = wep.GetLockStatus();
      if (wep.nextWeaponFrequency >= 0)
      {
        return ctgUIHelper.LanguageFilter("Switching...");
      }
      if (lockStatus == ctgWeapon.LockStatus.NoLock)
      {
        return string.Empty;
      }
      else if (lockStatus == ctgWeapon.LockStatus.AttemptingLock)
      {
        string lockMessage = wep.timeForLockLeft.ToString("0.0") + "s";
        return ctgUIHelper.LanguageFilter("Locking on") + ": " + "<span style=\"color:" + ctgUIHelper.colorRedHex + ";\">" + lockMessage + "</span>";
      }
      else if (lockStatus == ctgWeapon.LockStatus.Locked)
      {
        // soundPending makes the lock sound play once per lock; it is cleared before the sound
        // plays.
        if (wep.soundPending)
        {
          wep.soundPending = false;
          ctgAudio.PlaySoundEffect(wep.lockSound, transform);
        }
        return "<span style=\"color:" + ctgUIHelper.colorRedHex + ";\">" + ctgUIHelper.LanguageFilter("Locked") + "</span>";
      }
    }
    else
    {
      return GetGenericTitleSub();
    }
    return string.Empty;
  }

  /// <summary>
  /// Scanning takes precedence over active, which takes precedence over cooldown, which takes
  /// precedence over ready.
  /// </summary>
  string GetGenericTitleSub()
  {
    if (timeForScanLeft > 0)
    {
      return "Working";
    }
    if (effectTimeLeft > 0)
    {
      return "Active";
    }
    if (coolDownLeft > 0)
    {
      return "Cooldown";
    }

    return "Ready";
  }

  /// <summary>
  /// Sends activateMsg followed by "|" and the index which through the target interface, after a
  /// button-press sound. Nothing is sent with no interface, with an empty message, or while the
  /// system cannot activate.
  /// </summary>
  public virtual void ConsoleActivate( ctgInterface targetInterface, int which )
  {
    if ( targetInterface == null )
    {
      return;
    }
    if (activateMsg == string.Empty)
    {
      return;
    }
    if( CanActivate() == false )
    {
       return;
    }
    targetInterface.console.PlayButtonPress();
    targetInterface.SendData( activateMsg + "|" + which );
    
  }

  /// <summary>
  /// Returns the text before the first space. A name that starts with a space, or has no space, is
  /// returned whole.
  /// </summary>
  string ShortName()
  {
    int find = componentName.IndexOf(" ");
    if (find > 0)
    {
      return componentName.Substring(0, find);
    }
    return componentName;
  }


}



/// <summary>
/// Checks line of sight from one mount point. Each handler keeps its own throttle timer and last
/// result, so raycasts for a mount run at most once per calm-down period.
/// </summary>
public class ctgMountHandler
{

  public enum Method
  {
    LineCast,
    RayCast,
    Advanced
  }

  bool debugCanSee = false;
  bool debugRay = false;

  public Transform mount;
  ctgShipComponent shipComponent;
  Method method;

  bool canSeeObjectLastValue;
  /// <summary>
  /// A target within this distance and in the forward half-space (under 90°) counts as visible
  /// without a raycast.
  /// </summary>
  float closeDistance = 200;
  float canSeeObjectCalmDownLeft;
  float canSeeObjectCalmDown = 0.25f;

  public ctgMountHandler(ctgShipComponent shipComponent, Transform mount, Method method)
  {
    this.shipComponent = shipComponent;
    this.mount = mount;
    this.method = method;
  }

  public void SetMount(Transform mount)
  {
    this.mount = mount;
  }

  /// <summary>
  /// The owning component's HandleUpdate calls this every frame to count the raycast throttle down.
  /// </summary>
  public void HandleUpdate()
  {
    canSeeObjectCalmDownLeft = Mathf.Clamp(canSeeObjectCalmDownLeft - Time.deltaTime, 0, canSeeObjectCalmDown);
  }

  /// <summary>
  /// The checks run in order: missing target, mount or parent interface; out of range; cloaked;
  /// close and in front; outside the firing arc; throttled cached result; then a fresh raycast.
  /// </summary>
  public bool CanSeeTarget(GameObject targetObject, ctgStats targetObjectStats, ctgInterface targetInterface)
  {
    if (debugCanSee)
    {
      ctgServer.Logger.Log(GetType().ToString(), "CanSeeTarget...");
    }

    if (targetObject == null)
    {
      return false;
    }

    if (mount == null)
    {
      return false;
    }

    if (shipComponent.parentInterface == null)
    {
      return false;
    }
    if (debugCanSee)
    {
      ctgServer.Logger.Log(GetType().ToString(), "So far so good...");
    }

    Vector3 myPos = mount.position;
    Vector3 targetPos = targetObject.transform.position;

    Vector3 alternateTargetPos = Vector3.zero;
    float distanceFromMe = ctgStats.GetDistanceFromStats( targetObject, targetObjectStats, myPos, out alternateTargetPos );

    if (distanceFromMe > shipComponent.CalculatedRange())
    {
      return false;
    }

    if (targetInterface.IsCloaked())
    {
      return false;
    }

    // An alternate point of Vector3.zero is treated as not provided.
    if (shipComponent.useClosestPoint && alternateTargetPos != Vector3.zero)
    {
      targetPos = alternateTargetPos;
    }
    RaycastHit hit;
    Vector3 toTarget = targetPos - myPos;
    toTarget.Normalize();
    Vector3 faceVector = mount.forward;
    float angleOfLine = Vector3.Angle(toTarget, faceVector);

    if (angleOfLine < 90 && distanceFromMe <= closeDistance)
    {
      return true;
    }

    bool nowhere = false;
    if (debugCanSee)
    {
      ctgServer.Logger.Log(GetType().ToString(), shipComponent.firingArc.ToString() + ":" + angleOfLine.ToString());
    }

    // For example, a firingArc of 60 accepts angles up to 30°. Targets outside the arc return
    // false without a raycast.
    if (angleOfLine <= (shipComponent.firingArc / 2) || shipComponent.firingArc == 0)
    {
      // Inside the calm-down window, the last raycast result is reused instead of casting again.
      if (canSeeObjectCalmDownLeft > 0)
      {
        return canSeeObjectLastValue;
      }
      bool debugBool = false;
      if (method == Method.LineCast)
      {
        nowhere = Physics.Linecast(myPos, targetPos, out hit, ctgGlobalVariables.layersForRayCasting);
      }
      else if (method == Method.RayCast)
      {
        nowhere = Physics.Raycast(myPos, toTarget, out hit, shipComponent.CalculatedRange(), ctgGlobalVariables.layersForRayCasting);
      }
      else
      {
        ctgGlobalVariables.RayCastToTargetAdvanced(
           mount, shipComponent.parentInterface.GetStats(),
           targetObject, targetObjectStats,
           shipComponent, debugBool, out hit
        );
        if (hit.collider != null)
        {
          nowhere = true;
        }

      }
      // A hit restarts the throttle, and the target counts as visible only if the hit resolves to
      // the target itself. If nothing was hit, the cache and the throttle stay unchanged and the
      // method returns false.
      if (nowhere)
      {
        canSeeObjectCalmDownLeft = canSeeObjectCalmDown;
        GameObject go = ctgShipComponent.GetRoot(hit);
        if (go == targetObject)
        {
          canSeeObjectLastValue = true;
          return true;
        }
        canSeeObjectLastValue = false;
      }
    }

    if (debugRay || debugCanSee)
    {
      debugRay = false;
      ctgServer.Logger.Log(GetType().ToString(), "RayCastHit:" + nowhere.ToString());
      ctgServer.Logger.Log(GetType().ToString(), distanceFromMe.ToString() + ":" + shipComponent.CalculatedRange().ToString());
      ctgServer.Logger.Log(GetType().ToString(), angleOfLine.ToString());
      if (debugRay)
      {
        Debug.DrawRay(myPos, toTarget * shipComponent.CalculatedRange(), Color.red, 600);
      }
    }
    return false;
  }


}
