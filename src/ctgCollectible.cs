/*
 * Runs a networked collectible, either a capture flag or a point source, through Unity triggers
 * and Photon RPCs. Initialize, called by Start or by the first Update if not already run, caches
 * the scene managers, enables the child colliders, looks for a home base and, under CTFAdvanced,
 * moves the object there. When the local team captain's player object enters the trigger, Pickup
 * runs RPCPickup locally and on the other clients; that attaches the object to the carrier, and
 * Update then makes it follow the carrier. When the attached object touches a Base, DropOff checks
 * faction rules and sends RPCDropOff, where the master client awards a team point and destroys the
 * object. The master client alone handles the return-home timer, spinning and per-second scoring
 * in OnTriggerStay, and the faction is worked out from the object's name.
 */
using UnityEngine;
using System.Collections.Generic;

//-----------------------------------------------------------------
//
// Class ctgCollectible
//
public class ctgCollectible : MonoBehaviour
{
    //-----------------------------------------------------------------
    //
    // Enums
    //
    public enum Behavior
    {
        None,
        CTFAdvanced,
    }

    public enum DropOffType
    {
        None,
        TeamBase,
        OtherBase,
        PointsOnPickup,
    }

    //-----------------------------------------------------------------
    //
    // Game Managers
    //
    ctgGameType gameType;
    /// <summary>
    /// Scene-wide managers are fetched in Initialize and stay null until then.
    /// </summary>
    ctgGlobalVariables ctgGlobal = null;
    ctgAudioController ctgAudio = null;
    ctgNetworkController ctgNet = null;
    ctgNetworkProperties ctgNetProp = null;
    ctgStats stats;
    ctgInterface targetInterface;
    /// <summary>
    /// Lets Start and Update call Initialize only when nothing has run it yet.
    /// </summary>
    bool initialized;

    //--------------------------------------------------------------------------------
    // Photon
    //
    PhotonView pv = null;

    //-----------------------------------------------------------------
    //
    // Public Inspector Variables
    //
    public AudioClip pickupSound;  // Played when the captain picks it up
    public AudioClip dropoffSound; // Played when the captain drops it off
    public AudioClip timeSound; // Played for point tickers

    public GameObject attachedToObject = null;  // Set this if you need to attach this collectible to an object
	public bool attachWhenPickedUp = false; // Allow this object to be picked up (attached)
    public bool isAttached = false; // True while attached to the object that picked it up
	/// <summary>
	/// True after GoHome, or while the master finds the object within 700 units of its base;
	/// cleared on pickup. DropOff under CTFAdvanced reads it for every flag.
	/// </summary>
	public bool isHome = false;
    public Vector3 rotation = Vector3.zero;   // If not zero, the model will rotate with these scales.
    /// <summary>
    /// Pickup lockout: RPCDetach resets the remaining time to 2 s, Update counts it down, and
    /// OnTriggerEnter refuses pickup until it reaches 0. Because it starts at 2, a fresh object is
    /// also blocked for its first 2 seconds.
    /// </summary>
    private float attachCountDown = 2.0f;
    private float attachCountDownLeft = 2.0f;

    // If tagged with player, like ball in in soccer, when someone walks in the center zon, will earn points / sec
    public int pointsPerSecond = 0;
    /// <summary>
    /// Seconds each objectName has accumulated inside the CenterTrigger since its last award.
    /// </summary>
    private Dictionary<string, float> timeTracker;

    /// <summary>
    /// SetupMaterial replaces this with a per-instance copy of the model's material.
    /// </summary>
    public Material mat;
	/// <summary>
	/// TeamBase scores only at a base of the carrier's faction, OtherBase only at a base of another
	/// faction, and PointsOnPickup scores the moment the object is picked up; with None, DropOff
	/// never scores.
	/// </summary>
	public DropOffType dropOffType = DropOffType.None;
    /// <summary>
    /// CTFAdvanced adds the home-base return timer, the rule that the own flag must be home to
    /// score, the team tint and return-on-touch by the owning team.
    /// </summary>
    public Behavior behavior = Behavior.None;

    //-----------------------------------------------------------------
    //
    // Private Variables
    //
    int faction = -1;
    /// <summary>
    /// Cached once found: the first object tagged Base whose interface faction equals this object's
    /// faction.
    /// </summary>
    GameObject homeBase = null;
    float returnHomeTime = 10.0f; // should return home after 10 seconds
    /// <summary>
    /// Counts down on the master while the object lies loose away from home; GoHome and RPCPickup
    /// reset it.
    /// </summary>
    float returnHomeTimeLeft = 10.0f;

    // Don't let QUICK hits on an invisible collider do stupid things.
    bool iPickedThisUp = false;

    //-----------------------------------------------------------------
    // Initialize
    //
    public void Initialize()
    {
        this.pv = GetComponent<PhotonView>();
        this.attachedToObject = null;
        this.ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
        this.ctgAudio = ctgAudioController.GetSceneAudioController();
        this.ctgNet = ctgNetworkController.GetSceneNetworkController();
        this.ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties();
        this.timeTracker = new Dictionary<string, float>();

        ToggleColliders(true);
        // Turns the object to face the world origin.
        this.transform.LookAt(Vector3.zero);

        this.stats = GetComponent<ctgStats>();
        this.targetInterface = GetComponent<ctgInterface>();
        this.gameType = ctgGlobal.GetGameType();

        this.initialized = true;

        // When no base matches, GoHome does nothing.
        FindHomeBase();
        if (this.behavior == Behavior.CTFAdvanced)
        {
            GoHome();
        }
    }

    //-----------------------------------------------------------------
    // DropOff
    //
    public void DropOff(GameObject go)
    {
		if (this.dropOffType == DropOffType.None)
		{
			return;
		}

        if (this.attachedToObject == null)
        {
            return;
        }

        // This stats belongs to the carrier and hides the field of the same name; its objectName
        // is what the point is credited to.
        ctgStats stats = this.attachedToObject.GetComponent<ctgStats>();
        if (stats == null)
        {
            return;
        }

        ctgInterface iFace = this.attachedToObject.GetComponent<ctgInterface>();
        if (iFace == null)
        {
            return;
        }

        ctgInterface baseInterface = go.GetComponent<ctgInterface>();
        if (baseInterface == null)
        {
            return;
        }

		// Both rules compare the carrier's interface faction with the touched base's faction.
		if (this.dropOffType == DropOffType.TeamBase)
		{
			if (iFace.currentFaction != baseInterface.currentFaction)
			{
				return;
			}
		}
		
		if (this.dropOffType == DropOffType.OtherBase)
		{
			if (iFace.currentFaction == baseInterface.currentFaction)
			{
				return;
			}
		}

        // Under CTFAdvanced no point is scored while any collectible of the carrier's faction is
        // away from home, so a team's own flag must be home before it can capture.
        if (this.behavior == Behavior.CTFAdvanced)
        {
            GameObject[] destroyedFlags = GameObject.FindGameObjectsWithTag("Collectible");
            if (destroyedFlags == null)
            {
                return;
            }

            for (int i = 0; i < destroyedFlags.Length; i++)
            {
                ctgCollectible otherFlagCollectible = destroyedFlags[i].GetComponent<ctgCollectible>();
                if (otherFlagCollectible == null)
                {
                    continue;
                }

                if (otherFlagCollectible.faction == iFace.currentFaction &&
                    otherFlagCollectible.isHome == false)
                {
                    return;
                }
            }
        }

        // Sent to the other clients and also run here, so the sender does not wait for a round
        // trip.
        if (this.pv != null)
        {
            this.pv.RPC("RPCDropOff", PhotonTargets.Others, new object[] { stats.objectName });
        }
        RPCDropOff(stats.objectName);
    }

    //-----------------------------------------------------------------
    // RPCDropOff
    //
    [PunRPC]
    public void RPCDropOff(string objectName)
    {
        // Every client plays the sound, but only the master changes the score and removes the
        // object.
        ctgAudio.PlaySoundEffect(this.dropoffSound, this.transform.position);

        if (ctgNetworkController.IsMaster() == true)
        {
            // One point per drop-off, credited to the team ctgTeam.FindTeam resolves from the
            // carrier's name, then saved through the network properties.
            ctgTeam team = ctgTeam.FindTeam(ctgNetProp, objectName);
            if (team != null)
            {
                team.points += 1;
                team.Save(ctgNetProp);
            }

            //-----------------------------------------------------------------
            // Destroy this object
            //
            if (ctgNetworkController.IsConnected() == true)
            {
                // Network destroy while connected, so all clients lose the object; offline it is a
                // plain local Destroy.
                ctgNet.NetworkDestroyObject(this.gameObject, "ctgCollectible.RPCDropOff");
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }

    //-----------------------------------------------------------------
    // Pickup
    //
    public void Pickup( ctgStats who, ctgInterface iface)
    {
        // Every client applies the pickup; for PointsOnPickup the drop-off RPC follows at once, so
        // the object scores and is destroyed without ever being carried.
        if (this.pv != null)
        {
            this.pv.RPC("RPCPickup", PhotonTargets.Others, new object[] { who.objectName });
        }
        RPCPickup(who.objectName);

        if (this.dropOffType == DropOffType.PointsOnPickup)
        {
            if (this.pv != null)
            {
                this.pv.RPC("RPCDropOff", PhotonTargets.Others, new object[] { who.objectName });
            }
            RPCDropOff(who.objectName);
        }
    }

    //-----------------------------------------------------------------
    // RPCGoHome
    //
    [PunRPC]
    public void RPCGoHome(string objectName)
    {
        ctgServer.Logger.Log(GetType().ToString(), "RPCGoHome: "+ this.stats.objectName + " - " + objectName);
        
        GoHome();
    }

    //-----------------------------------------------------------------
    // RPCPickup
    //
    [PunRPC]
    public void RPCPickup(string objectName)
    {
		this.ctgAudio.PlaySoundEffect(this.pickupSound, this.transform.position);

        // If no object matches the name, attachedToObject ends up null while isAttached is true,
        // and the master's next Update broadcasts a detach.
        GameObject go = ctgInterface.FindByObjectID(objectName);

        // Collectibles that do not attach only play the pickup sound here.
        if (this.attachWhenPickedUp == true)
        {
            this.attachedToObject = go;
            this.isAttached = true;

			this.isHome = false;
            this.returnHomeTimeLeft = this.returnHomeTime;
        
            // Disabling the child colliders stops the carried object from firing further triggers.
            ToggleColliders(false);
        }
    }

    //-----------------------------------------------------------------
    // Start
    //
    void Start()
    {
        if (this.initialized == false)
        {
            Initialize();
        }
    }

    //-----------------------------------------------------------------
    // Update
    //
    void Update()
    {
        //-----------------------------------------------------------------
        //
        // Initialize
        //
        if (this.initialized == false)
        {
            Initialize();
        }

        CheckFaction();

        //-----------------------------------------------------------------
        // Countdown for attachCountDown
        //
        this.attachCountDownLeft = Mathf.Clamp(this.attachCountDownLeft - Time.deltaTime, 0, this.attachCountDown);

        //-----------------------------------------------------------------
        // Am I still attached to another object?
        //
        if (this.isAttached == true)
        {
            // The carrier was destroyed: the master broadcasts a detach at the current spot, and
            // every client skips the rest of this frame.
            if (this.attachedToObject == null)
            {
                if (ctgNetworkController.IsMaster() == true && this.pv != null)
                {
                    this.pv.RPC("RPCDetach", PhotonTargets.All, transform.position);
                }
                return;
            }

            // Following the carrier runs on every client, not only the master.
            transform.position = this.attachedToObject.transform.position;
            transform.rotation = this.attachedToObject.transform.rotation;
        }

        //-----------------------------------------------------------------
        //
        // Only the master client should move/destroy or do anything
        //
        if (ctgNetworkController.IsMaster() == false)
        {
            return;
        }

        // Spins by rotation degrees per second, scaled by frame time.
        if (this.rotation != Vector3.zero)
        {
            transform.Rotate(this.rotation * Time.deltaTime);
        }

        //-----------------------------------------------------------------
        //
        // Flag
        //
        if (this.behavior == Behavior.CTFAdvanced)
        {
            // The return-home check runs only while the flag lies loose.
            if (this.isAttached == false)
            {
                CheckReturnHome();
            }
        }
    }

    //-----------------------------------------------------------------
    // CheckReturnHome
    //
    private void CheckReturnHome()
    {
        // Called each master frame for a loose CTFAdvanced flag. Within 700 units of its base it
        // counts as home; further away the 10 s timer runs, so a flag dropped 800 units out is
        // moved home after about 10 seconds unless it is picked up or returned first.
        FindHomeBase();

        if (this.homeBase == null)
        {
            return;
        }

        if (this.isAttached == true)
        {
			return;
        }

        float d = Vector3.Distance(transform.position, this.homeBase.transform.position);
        if (d < 700)
        {
			this.isHome = true;
            return;
        }

		this.isHome = false;
        // The timer is not reset on reaching home range; only GoHome and pickup restart it.
        this.returnHomeTimeLeft = Mathf.Clamp(this.returnHomeTimeLeft -= Time.deltaTime, 0, this.returnHomeTime);
        if (this.returnHomeTimeLeft <= 0)
        {
            GoHome();
        }
    }

    //-----------------------------------------------------------------
    // FindHomeBase
    //
    private void FindHomeBase()
    {
		// The base lookup runs only until a base has been cached, and is then skipped.
		if (this.homeBase != null)
		{
			return;
		}
		
        GameObject[] bases = GameObject.FindGameObjectsWithTag("Base");
        if (bases == null)
        {
            return;
        }

        for (int i = 0; i < bases.Length; i++)
        {
            ctgInterface baseInterface = bases[i].GetComponent<ctgInterface>();
            if (baseInterface == null)
            {
                continue;
            }

            if (baseInterface.currentFaction != this.faction)
            {
                continue;
            }
            
            this.homeBase = bases[i];
            return;
        }
    }

    //-----------------------------------------------------------------
    // GoHome
    //
    private void GoHome()
    {
        FindHomeBase();

        if (this.homeBase == null)
        {
            return;
        }

        this.returnHomeTimeLeft = this.returnHomeTime;
        // Moves the object straight onto the base position and restarts the timer.
        transform.position = this.homeBase.transform.position;

		this.isHome = true;
    }

    //-----------------------------------------------------------------
    // ToggleColliders
    //
    private void ToggleColliders(bool b)
    {
        // Looks only at a direct child named "Collider", and switches every Collider on it and
        // beneath it; if there is no such child, nothing changes.
        Transform ct = transform.FindChild("Collider");
        if (ct == null)
        {
            return;
        }

        Collider[] colliders = ct.GetComponentsInChildren<Collider>();
        foreach (Collider c in colliders)
        {
            c.enabled = b;
        }
    }

    // RPCDetach
    //
    [PunRPC]
    private void RPCDetach(Vector3 pos)
    {
        // Runs on all clients: places the object at pos, starts the 2 s pickup lockout and lets
        // this client pick it up again.
        ctgServer.Logger.Log(GetType().ToString(), "RPCDetach");

        transform.position = pos;
        this.attachCountDownLeft = this.attachCountDown;
        this.isAttached = false;
        this.iPickedThisUp = false;

        ToggleColliders(true);
    }

    //-----------------------------------------------------------------
    // OnTriggerEnter
    //
    void OnTriggerEnter(Collider other)
    {
        // The drop-off attempt comes first, and the pickup checks below still run afterwards.
        if (this.isAttached == true && other.transform.root.tag == "Base")
        {
            DropOff(other.transform.root.gameObject);
        }
		// PointsOnPickup skips the attach and lockout gates, so it can be taken at any time.
		if (this.dropOffType != DropOffType.PointsOnPickup)
		{
			if (this.attachWhenPickedUp == false) 
			{
				return;
			}
			
			if (this.isAttached == true) 
			{
				return;
			}

            if (this.attachCountDownLeft > 0)
            {
                return;
            }
		}
		
        // Stats are looked up for the touching collider's object, and scoring uses its parent
        // interface's faction.
        ctgStats stats = ctgStats.GetObjectStats(other.gameObject);
        if (stats == null)
        {
            return;
        }

        ctgInterface iFace = stats.GetParentInterface();
        if (iFace == null)
        {
            return;
        }

        // must be a player or a mount
        string tag = stats.gameObject.tag;
        // Only objects whose tag contains "Player" can take it.
        if (tag.Contains("Player") == false)
        {
            return;
        }

        //-----------------------------------------------------------------
        //
        // get the local players team, is must be ane of these values,
        // but don't let them pickup the flag while they ahve an active team
        //
        string teamName = this.ctgGlobal.Get("teamName");
        // Only the object named after this client's own stored team passes, so each client handles
        // its own team alone.
        if (stats.objectName != teamName)
        {
            return;
        }

        ctgTeam t = ctgTeam.FindTeam(this.ctgNetProp, teamName);
        if (t == null)
        {
            return;
        }

        // Only the captain's client continues, so one client issues the pickup for the team.
        if (t.captain != ctgNetworkController.GetPlayerName() )
        {
            return;
        }

        // don't let this captain pickup more than one thing
        if (this.iPickedThisUp == true)
        {
            return;
        }

        if (this.behavior == Behavior.CTFAdvanced )
        {
            // Touching your own faction's flag never picks it up; if it is away from home it is
            // sent home on all clients.
            if (iFace.currentFaction == this.faction)
            {
                if (this.isHome == false)
                {
                    if (this.pv != null)
                    {
                        this.pv.RPC("RPCGoHome", PhotonTargets.Others, new object[] { stats.objectName });
                    }
                    RPCGoHome(stats.objectName);
                }
                return;
            }
        }

        // Set before Pickup so repeated triggers are ignored until RPCDetach clears it.
        this.iPickedThisUp = true;
		this.isHome = false;

        Pickup(stats, iFace);
    }

    //-----------------------------------------------------------------
    // OnTriggerStay
    //
    void OnTriggerStay(Collider other)
    {
        // Point-source mode: a positive pointsPerSecond while a player's CenterTrigger stays
        // inside; the master alone counts.
        if (this.pointsPerSecond <= 0)
        {
            return;
        }

        if (this.dropOffType == DropOffType.PointsOnPickup)
        {
            return;
        }

        if (other.name != "CenterTrigger")
        {
            return;
        }

        if (ctgNetworkController.IsMaster() == false)
        {
            return;
        }

        ctgStats stats = ctgStats.GetObjectStats(other.gameObject);
        if (stats == null)
        {
            return;
        }

        string tag = stats.gameObject.tag;
        if (tag.Contains("Player") == false)
        {
            return;
        }

        // OnTriggerStay fires once per physics step, so fixedDeltaTime is added each time. With a
        // 0.02 s step, about 50 calls reach 1.0, award pointsPerSecond to that team and reset the
        // count to 0.
        float elapsedTime = 0.0f;

        if (this.timeTracker.ContainsKey(stats.objectName) == true)
        {
            elapsedTime = this.timeTracker[stats.objectName];
        }
        else
        {
            this.timeTracker.Add(stats.objectName, elapsedTime);
        }

        elapsedTime += Time.fixedDeltaTime;
        if (elapsedTime >= 1.0f)
        {
            // WaitForBusy and ClearBusy bracket the read, change and save of the team's points.
            this.ctgNetProp.WaitForBusy();

            ctgTeam t = ctgTeam.FindTeam(this.ctgNetProp, stats.objectName);
            if (t != null)
            {
                t.points += this.pointsPerSecond;
                t.Save(this.ctgNetProp);

                this.ctgAudio.PlaySoundEffect(this.timeSound, this.transform.position);

                if (this.pv != null)
                {
                    // Other clients play the tick sound through RPCPointSound.
                    this.pv.RPC("RPCPointSound", PhotonTargets.Others, new object[] { });
                }
            }

            this.ctgNetProp.ClearBusy();
        
            elapsedTime = 0.0f;
        }

        // The new or reset count is stored back for this objectName.
        this.timeTracker[stats.objectName] = elapsedTime;
    }

    //-----------------------------------------------------------------
    // RPCPointSound
    //
    [PunRPC]
    private void RPCPointSound()
    {
        this.ctgAudio.PlaySoundEffect(this.timeSound, this.transform.position);
    }

    //-----------------------------------------------------------------
    // SendDetach
    //
    public void SendDetach(Vector3 pos)
    {
        // Without a PhotonView nothing is sent, and the object stays attached.
        if (this.pv != null)
        {
            this.pv.RPC("RPCDetach", PhotonTargets.All, new object[] { pos });
        }
    }   

    //-----------------------------------------------------------------
    // DetachFromMe
    //
    public static void DetachFromMe(GameObject go)
    {
        // For an object that goes away, every collectible it carries is detached on all clients at
        // that object's position.
        if (go == null)
        {
            return;
        }

        GameObject[] objs = GameObject.FindGameObjectsWithTag("Collectible");
        if (objs == null)
        {
            return;
        }
        
        if (objs.Length <= 0)
        {
            return;
        }

        foreach (GameObject obj in objs)
        {
            if (obj == null)
            {
                continue;
            }

            ctgCollectible cc = obj.GetComponent<ctgCollectible>();
            if (cc == null)
            {
                continue;
            }

            if (cc.attachedToObject == go)
            {
                cc.SendDetach(go.transform.position);
            }
        }
    }

    //-----------------------------------------------------------------
    // CheckFaction
    //
    private void CheckFaction()
    {
        // Retried every frame until a faction is found; needs a game type with more than one team.
        if (this.faction >= 0)
        {
            return;
        }

        if (this.gameType == null)
        {
            return;
        }

        if (this.gameType.numberOfTeams <= 1)
        {
            return;
        }

        // Strips the flag prefix or suffix and matches the rest against the team names. Example:
        // "Flag-Red" or "Red-Flag" gives "Red", whose index in teamNameList becomes the faction.
        string baseName = stats.objectName.Replace("Flag-", string.Empty).Replace("-Flag", string.Empty);
        for (int i = 0; i < this.gameType.numberOfTeams; i++)
        {
            if (this.gameType.teamNameList[i] == baseName)
            {
                this.faction = i;
                // The matching team index also sets the interface faction, a tag colour parsed
                // from the team's hex colour, and the model tint.
                this.targetInterface.currentFaction = i;
                this.stats.tagColorOverride = UIHelper.HexToColor(this.gameType.teamColorList[i]);
                SetupMaterial(this.stats.tagColorOverride);
                
                if (ctgNetworkController.IsMaster() == true)
                {
                    // Only the master moves the flag to its base once the faction is known.
                    this.GoHome();
                }
            }
        }
    }

    //-----------------------------------------------------------------
    // SetupMaterial
    //
    private void SetupMaterial(Color c)
    {
        // CTFAdvanced only: tints the model at Model/Model through a new copy of its material, so
        // other flags sharing the original keep their colour; the shader is expected to have
        // _TintColor.
        if (this.behavior == Behavior.CTFAdvanced)
        {
            // Tint the model with the correct color
            Transform ct = this.transform.FindChild("Model");
            Transform ctFlag = ct.FindChild("Model");
            this.mat = new Material(ctFlag.renderer.material);

            this.mat.SetColor("_TintColor", c);
            ctFlag.renderer.material = this.mat;
        }
    }
}
