/*
 * Drives a networked ship or object: finds its ship components, applies a configuration plus
 * per-spawn data, and routes every command as a pipe-delimited text message. SendData passes
 * certain messages to the scene controller and runs "ex" boost lines locally. It forwards other
 * messages to remote clients through Photon RPCs, either at once or batched, and then parses the
 * same text locally; incoming RPCs reach the same parser. The owning client broadcasts health,
 * shield and component damage every few ticks and boost values less often; non-owners apply those
 * updates. Initialize must run before anything else, so every Unity callback and several getters
 * call it lazily behind the initialized flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;

using ExitGames.Client.Photon;

public class ctgInterface : MonoBehaviour
{
	/// <summary>
	/// ctgStats on the same GameObject, fetched in Initialize; handlers read and write health,
	/// name, actions and attacker bookkeeping through it, so most paths assume it is present.
	/// </summary>
	ctgStats stats;
	/// <summary>
	/// Component arrays are filled by SetupComponents from GetComponentsInChildren; network
	/// commands pick entries by a numeric "which" field, so every client must build the same
	/// hierarchy for an index to mean the same part.
	/// </summary>
	ctgEngine[] engines;
	ctgWeapon[] weapons;
	ctgShield[] shields;
	ctgScanner[] scanners;
	ctgTeleport[] teleporters;
	ctgCloak[] cloaks;
	ctgTractorBeam[] tractors;
	ctgShieldTransfer[] shieldTransfers;
	ctgRepairBeam[] repairBeams;
	ctgHack[] hacks;
	/// <summary>
	/// Turret controllers are indexed separately from weapons by "w|r" and handed to netObj at the
	/// end of Initialize.
	/// </summary>
	ctgTurretController[] turrets;
	ctgDropAThing[] dropAThings;
	ctgDeflector[] deflectors;
	ctgRam[] rams;
	ctgPushForce[] pushforces;
	ctgMultiEffectControl[] multieffects;
	ctgWarpDrive[] warpDrives;
	ctgSceneController sceneController;
	ctgGlobalVariables ctgGlobal;
	ctgNetworkObject netObj;
	ctgNetworkProperties ctgNetProp;
	ctgNetworkController ctgNet;
	ctgGameService gs;
	ctgJoystick joystick;
	/// <summary>
	/// Set only at the very end of Initialize; until then every Unity callback and GetObjectName
	/// re-enters Initialize.
	/// </summary>
	bool initialized = false;
	/// <summary>
	/// Refreshed every Update from the network controller and forced false by forceNoConnect during
	/// Initialize; while false, SendData never transmits and IControlThis reports ownership.
	/// </summary>
	bool isConnected = false;
	/// <summary>
	/// PhotonView on this object; when it is null, SendData and SendToPlayer fall back to
	/// ctgNet.SendRPC keyed by UniqueID.
	/// </summary>
	PhotonView ctgNetObj;
	/// <summary>
	/// Countdown to the next PeriodicUpdate, ticked down in Update only on the owning client.
	/// </summary>
	float periodicUpdateTimeLeft;
	/// <summary>
	/// Routing key for the non-Photon message path; while it stays empty that path sends nothing.
	/// </summary>
	public string UniqueID = String.Empty;
	public string consoleList = String.Empty;
	public enum InterfaceType { None, Solo, Duet, Trio, Quartet, Quintet }
	enum MessageSource { Local, Network }
	public ShipConsole console;
	public InterfaceType interfaceType = InterfaceType.None;
	public GameObject captainSelectedObject;
	public GameObject helmSelectedObject;
	public GameObject tacticalSelectedObject;
	public GameObject engineerSelectedObject;
	public GameObject scienceSelectedObject;
	public GameObject viewscreenSelectedObject;
	public GameObject backviewscreenSelectedObject;
	public GameObject captainHighlightedTarget;
	public GameObject gmSelectedObject;
	/// <summary>
	/// Seconds between PeriodicUpdate ticks; each tick resets it to 0.25, or to 1.0 when the
	/// console counts 20 or more objects.
	/// </summary>
	float periodicUpdate = 0.25f;
	/// <summary>
	/// Tick count that spans roughly ten seconds at the current rate: 40 × 0.25 s = 10 s, or 10 ×
	/// 1.0 s = 10 s. It paces the forced state resend and the ex broadcast.
	/// </summary>
	float TenSecondPeriods = 40.0f;
	/// <summary>
	/// Multiplies the force vector of an incoming "r|v" tractor push before it is added to the
	/// rigidbody.
	/// </summary>
	public float tractorFactor = 1.0f;
	public RigidbodyInterpolation localPlayerInterpolationSetting = RigidbodyInterpolation.Interpolate; 
	Transform shipModel;
	public List<ctgChatMessage> shipLog;
	public bool forceNoConnect = false;
	/// <summary>
	/// -1 means no faction; a network "a|f" only assigns it while it is still negative, so the
	/// first faction received sticks.
	/// </summary>
	public int currentFaction = -1;
	/// <summary>
	/// When true, damage whose translated attacker tag contains "Player" is dropped in the "d"
	/// handler.
	/// </summary>
	public bool iAmNoPVP = false;
	/// <summary>
	/// Prefab name without "(Clone)" and with Alien level prefixes collapsed; used as the config
	/// key, for AI ignore prefixes, and to size damage in the "d" handler.
	/// </summary>
	public string originalResourceName = String.Empty;
	public ctgGameType currentGameType;
	public bool turretControls = false;
	public bool instantFleet = false;
	public bool isBackupFleet = false;
	public bool isSpawn = false;
	public string isBackupFor = String.Empty;
	public ctgShipComponent[] allComponents;
	/// <summary>
	/// Countdown for thinning local joystick "e|f" thrust messages; starts at zero so the first one
	/// is sent.
	/// </summary>
	int efPacketIgnore = 0;

	/// <summary>
	/// Set to "x" for JSON spawns and to the data's second line for mission and spawn markers.
	/// </summary>
	public string missionGUID = String.Empty;
	public string group = string.Empty;

	public bool debugMessages = false;
	public bool debugAllIncomingMessages = false;
	public string cloakText = "Cloaked";
	/// <summary>
	/// Newline-joined messages gathered by SendData(msg, true) during a PeriodicUpdate and sent as
	/// one RPCSendDataMulti call.
	/// </summary>
	string outgoingMessageBuffer = String.Empty;
	/// <summary>
	/// Last state string handed to the event system; SendStateString skips identical strings, and
	/// PeriodicUpdate clears this periodically so the next one goes out regardless.
	/// </summary>
	string lastBuildString = String.Empty;
	/// <summary>
	/// Hull and shield damage summed between SendStateString calls, which report them as single
	/// "d|h" and "d|s" messages and then zero them.
	/// </summary>
	float pendingHullDamageMessage = 0;
	float pendingShieldDamageMessage = 0;
	string pendingShieldSegmentMessage = String.Empty;
	/// <summary>
	/// While above zero, incoming "n|k" component kills are ignored; Update counts it down, clamped
	/// to 0..fireWallTime.
	/// </summary>
	public float fireWallTimeLeft = 0;
	float fireWallTime = 30;
	/// <summary>
	/// Starts at 0, so the first qualifying WebAPIUpdate sends a KeepAlive at once and then every
	/// webAPIUpdateTime seconds.
	/// </summary>
	float webAPIUpdateTimeLeft = 0;
	float webAPIUpdateTime = 300;

	/// <summary>
	/// Counts ticks 1 to 4; on the fourth it wraps to 0 and the tick becomes a full resend.
	/// </summary>
	int periodsGoneBy = 0;
	/// <summary>
	/// Tick counters for the ex broadcast and the ten-second state refresh.
	/// </summary>
	int periodEx = 0;
	int period100 = 0;
	/// <summary>
	/// Set whenever ex values are touched; until then PeriodicUpdate never broadcasts ex strings.
	/// </summary>
	bool exUsed = false;
	/// <summary>
	/// Last values sent, used to send only changes; the -1 and empty starting values differ from
	/// any real state, so the first tick sends everything.
	/// </summary>
	float healthLastUpdate = -1.0f;
	string shieldLastUpdate = String.Empty;
	int shieldFreqLastUpdate = -1;
	string componentHealthLastUpdate = String.Empty;
	string exLastUpdate = String.Empty;

	public string createdByTeam = String.Empty;

	public enum NetworkUpdateMethod { FixedUpdate, Update, LateUpdate }
	public NetworkUpdateMethod updateMethod = NetworkUpdateMethod.FixedUpdate;

	// Use this for initialization
	public void PreInitialize()
	{
		if (!initialized)
		{
			Initialize();
		}
	}

	/// <summary>
	/// Picks the name-tag colour from the object-name prefix; the first matching prefix wins, and
	/// an empty or unmatched name leaves tagColorOverride as it was.
	/// </summary>
	void SetStatsColor(string objName)
	{
		if (objName == String.Empty)
		{
			return;
		}

		if (objName.StartsWith("Ship"))
		{
			stats.tagColorOverride = UIHelper.HexToColor("#bbbbbb");
		}
		else if (objName.StartsWith("Yellow"))
		{
			stats.tagColorOverride = UIHelper.HexToColor("#aaaa00");
		}
		else if (objName.StartsWith("Red"))
		{
			stats.tagColorOverride = UIHelper.HexToColor("#aa0000");
		}
		else if (objName.StartsWith("Green"))
		{
			stats.tagColorOverride = UIHelper.HexToColor("#00aa00");
		}
		else if (objName.StartsWith("Blue"))
		{
			stats.tagColorOverride = UIHelper.HexToColor("#0055aa");
		}
		else if (objName.StartsWith("Alien"))
		{
			stats.tagColorOverride = UIHelper.HexToColor("#aa00aa");
		}
	}

	/// <summary>
	/// Normalises the GameObject name into a config key. Example: "Alien-30-Cruiser(Clone)" loses
	/// "(Clone)", is trimmed, and "Alien-30-" collapses to "Alien-", giving "Alien-Cruiser".
	/// </summary>
	void CleanOriginalResourceName()
	{
		originalResourceName = base.name.Replace("(Clone)", String.Empty).Replace("(clone)", String.Empty).Trim();
		originalResourceName = originalResourceName.Replace("Alien-10-", "Alien-");
		originalResourceName = originalResourceName.Replace("Alien-20-", "Alien-");
		originalResourceName = originalResourceName.Replace("Alien-30-", "Alien-");
		originalResourceName = originalResourceName.Replace("Alien-40-", "Alien-");
		originalResourceName = originalResourceName.Replace("Alien-50-", "Alien-");
		originalResourceName = originalResourceName.Replace("Alien-60-", "Alien-");
	}

	/// <summary>
	/// Setup order matters: singletons and stats first, then a first read of instantiation data to
	/// see whether this is the local team's ship, then config, component discovery and config
	/// application, then a second full read of instantiation data that sets tags, AI and
	/// per-instance stats.
	/// </summary>
	void Initialize()
	{
		CleanOriginalResourceName();

		ctgNet = ctgNetworkController.GetSceneNetworkController();
		gs = ctgGameService.GetSceneGameService();
		ctgNet.SetupInterface(this);

		ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties();
		shipLog = new List<ctgChatMessage>();
		sceneController = ctgSceneController.GetSceneController();
		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		joystick = ctgJoystick.GetSceneJoyStick();
		stats = base.GetComponent< ctgStats >();

		// The local team name; an instance whose object name equals it is the player's own ship.
		string tn = ctgGlobal.Get("teamName");
		currentGameType = ctgGlobal.GetGameType();
		bool iMyself = false;

        ctgNetObj = base.GetComponent<PhotonView>();
        netObj = base.GetComponent<ctgNetworkObject>();
        if (netObj != null)
        {
            netObj.targetInterface = this;
            netObj.pv = ctgNetObj;
        }

		// The PhotonView observes only netObj with unreliable serialization, or with serialization
		// off when netObj syncs through RPCs.
		if ((ctgNetObj != null) && (netObj != null))
		{
			ctgNetObj.ObservedComponents = new List<Component>();
			ctgNetObj.ObservedComponents.Add(netObj);
			ctgNetObj.synchronization = ViewSynchronization.Unreliable;

			if (netObj.useRPCSync)
			{
				Debug.Log(stats.objectName + " useRPCSync");
				ctgNetObj.synchronization = ViewSynchronization.Off;
			}

			// This first pass reads only the object name, because the full parse below needs
			// components that are not gathered yet.
			string instance = String.Empty;
			if (ctgNetObj.instantiationData != null)
			{
				instance = (string) ctgNetObj.instantiationData[0];
			}
            string instanceObjectName = string.Empty;
            if (instance.StartsWith("{"))
            {
                // The replacements turn space-separated quoted values into comma-separated ones
                // and ":True" into ":true" so the JSON parser accepts the text.
                Dictionary<string, object> rAdditionalInfo = ctgGlobalVariables.GetDictionaryFromJson(instance.Replace("\" \"", "\",\"").Replace(":True", ":true"));
                instanceObjectName = ctgGameType.GetString(rAdditionalInfo, "objectName");
            }
            else
            {
                // In plain-text data the first newline-separated line holds the object name, with
                // any '|' removed.
                string[] instanceArray = instance.Split('\n');
                if (instanceArray.Length > 0)
                {
                    instanceObjectName = instanceArray[0].Replace("|", String.Empty).Trim();
                }
            }
			if (instanceObjectName != String.Empty && instanceObjectName == tn)
			{
				iMyself = true;
			}
		}

		ctgConfig cc = null;

		CleanOriginalResourceName();

		if (ctgGlobalVariables.IsUnityEditor())
		{
			ctgServer.Logger.Log(this.GetType().ToString(), "originalResourceName: " + originalResourceName);
		}

		// Configs are keyed by the cleaned resource name; with no entry, cc stays null and no
		// components are added or applied.
		if (ctgGlobal.configList.ContainsKey(originalResourceName))
		{
			cc = ctgGlobal.configList[originalResourceName];
		}

		if (cc != null)
		{
			// A stored custom layout replaces the config only for the local team's own ship on a
			// web-API map; if parsing throws, the error is logged and the configList entry is
			// kept.
			if (iMyself && (ctgGlobal.localShipLayout != null) && (currentGameType != null) && (currentGameType.map != null) && currentGameType.map.useWebAPI)
			{
				try
				{
					ctgServer.Logger.Log(this.GetType().ToString(), "Loading custom ship layout.");
					Dictionary<string, object> rAdditionalInfo = (Dictionary<string, object>) ctgGlobalVariables.GetDictionaryFromJsonObject(ctgGlobal.localShipLayout);
					cc = new ctgConfig(rAdditionalInfo);
				}
				catch (Exception e)
				{
					Debug.LogError(e.Message);
				}
			}

			// Components are added before SetupComponents so the arrays gathered next include
			// them.
			cc.AddComponents(base.gameObject);
		}
		else
		{
			if (ctgGlobalVariables.IsUnityEditor())
			{
				ctgServer.Logger.Log(this.GetType().ToString(), "config == null: " + originalResourceName);
			}
		}


		SetupComponents();

		if (cc != null)
		{
			// Apply runs after SetupComponents, once every component is linked to this interface
			// and its stats.
			cc.Apply(base.gameObject);
		}

		isConnected = ctgNetworkController.IsConnected();
		if (forceNoConnect)
		{
			isConnected = false;
		}

		// The "Model" child is what ToggleVisibile switches on and off.
		shipModel = base.transform.FindChild("Model");

		if ((currentGameType != null) && currentGameType.useRaceColors)
		{
            string objName = ((UnityEngine.Object)this.gameObject).name;
			SetStatsColor(objName);
		}

		if (ctgNetObj != null)
		{
			// An offline object disables its PhotonView.
			if (!isConnected)
			{
				ctgNetObj.enabled = false;
			}

			if (ctgNetObj.instantiationData != null)
			{
				string instance = (string) ctgNetObj.instantiationData[0];

				string instanceObjectName = String.Empty;
				if (instance.StartsWith("{"))
				{
					if (ctgGlobalVariables.IsUnityEditor())
					{
						ctgServer.Logger.Log(this.GetType().ToString(), "instantiationData: " + instance);
					}

                    // JSON branch: objects spawned with JSON data, such as the things built by the
                    // "g|g" handler, take their name, actions, waypoints, faction, group and AI
                    // settings from these keys.
                    Dictionary<string, object> rAdditionalInfo = ctgGlobalVariables.GetDictionaryFromJson(instance.Replace("\" \"", "\",\"").Replace(":True", ":true"));
					instanceObjectName = ctgGameType.GetString(rAdditionalInfo, "objectName");
					stats.objectName = instanceObjectName;
					stats.SetDeathAction(ctgGameType.GetString(rAdditionalInfo, "deathaction"));
					stats.SetUseAction(ctgGameType.GetString(rAdditionalInfo, "useaction"));
					stats.SetGroupDeathAction(ctgGameType.GetString(rAdditionalInfo, "groupdeathaction"));
					stats.SetDespawnAction(ctgGameType.GetString(rAdditionalInfo, "despawnaction"));
					stats.SetCustomAction(ctgGameType.GetString(rAdditionalInfo, "customaction"));
					// waypoints
					string waypointList = ctgGameType.GetString(rAdditionalInfo, "waypointlist");
					stats.SetWaypointList(waypointList);
					stats.SetWaypointAction(ctgGameType.GetString(rAdditionalInfo, "waypointaction"));
					missionGUID = "x";
					// "pvp" defaults to true, so a missing key leaves the object open to player
					// damage.
					iAmNoPVP = !ctgGameType.GetBool(rAdditionalInfo, "pvp", true);
					stats.indestructible = false;
					isSpawn = true;
					currentFaction = ctgGameType.GetInt(rAdditionalInfo, "currentFaction", -1);
					createdByTeam = ctgGameType.GetString(rAdditionalInfo, "createdByObjectName");
					group = ctgGameType.GetString(rAdditionalInfo, "group").ToLower();
					string nameColor = ctgGameType.GetString(rAdditionalInfo, "namecolor").Trim();
					if (nameColor != string.Empty)
					{
						stats.tagColorOverride = UIHelper.HexToColor(nameColor);
					}

					// Spawned objects become AIEnemy unless the prefab already carries AIAlly or
					// SpaceStation.
					if ((this.tag != "AIAlly") && (this.tag != "SpaceStation"))
					{
						this.tag = "AIEnemy";
					}
					ctgAI ai = this.GetComponent<ctgAI>();
					if (ai != null)
					{
						string targetname = ctgGameType.GetString(rAdditionalInfo, "targetname");
						string findByTag = ctgGameType.GetString(rAdditionalInfo, "findByTag");
						ai.SetFindByTargetName(targetname);
						ai.SetFindByTag(findByTag);
						ai.enabled = true;
						ai.targetPreference = ctgAI.TargetPreference.Closest;
						ai.useAIControllerTargeting = false;


						string aiBehavior = ctgGameType.GetString(rAdditionalInfo, "aiBehavior");
						// An unknown or empty aiBehavior maps to Default, which leaves the AI's
						// own state in charge.
						ctgAI.State newState = ctgAI.StateFromString(aiBehavior);
						if (newState != ctgAI.State.Default)
						{
							ai.SetStateOverride(newState);
						}


                        // In race games the AI ignores objects whose names share this ship's
                        // colour prefix.
                        if (currentGameType != null && currentGameType.teamType == "race")
						{
							SetIgnorePrefix(ai);
						}
					}
				}
				else
				{
					string[] instanceArray = instance.Split('\n');
					if (instanceArray.Length > 0)
					{
						instanceObjectName = instanceArray[0].Replace("|", String.Empty).Trim();
					}
					// Marker layouts: MISSION/SPAWN are [1] GUID, [2] name, [3] find-by tag, [4]
					// behaviour, [5] optional action; INSTANTFLEET/BACKUPFLEET are [1] find-by
					// tag, [2] name, [3] ignore prefix, [4] backup-for, [5] group; GMSPAWN is [2]
					// name, [3] tag, [4] find-by tag, [5] behaviour.
					if (instanceObjectName == "***GMSPAWN***" || instanceObjectName == "***MISSION***" || instanceObjectName == "***INSTANTFLEET***" || instanceObjectName == "***BACKUPFLEET***" || instanceObjectName == "***SPAWN***")
					{
						iAmNoPVP = false;
						stats.indestructible = false;
						if (instanceObjectName == "***SPAWN***")
						{
							isSpawn = true;
						}
						if (instanceObjectName == "***MISSION***" || instanceObjectName == "***SPAWN***")
						{
							missionGUID = instanceArray[1].Trim();

							instanceObjectName = instanceArray[2].Trim();
							if ((this.tag != "AIAlly") && (this.tag != "SpaceStation"))
							{
								this.tag = "AIEnemy";
							}

							ctgAI ai = this.GetComponent<ctgAI>();
							if (ai != null)
							{
								ai.SetFindByTag(instanceArray[3].Trim());
								ai.enabled = true;
								ai.targetPreference = ctgAI.TargetPreference.Closest;
								ai.useAIControllerTargeting = false;
								
								string aiBehavior = instanceArray[4].Trim();
								// Only the four listed behaviour words change the AI; any other
								// text leaves it at its default state.
								if (aiBehavior == "Ignore")
								{
									ai.SetStateOverride(ctgAI.State.Ignore);
								}
								if (aiBehavior == "Creep")
								{
									ai.SetStateOverride(ctgAI.State.Creep);
								}
								if (aiBehavior == "Attack")
								{
									ai.SetStateOverride(ctgAI.State.Attack);
								}
								if (aiBehavior == "Wander")
								{
									ai.SetStateOverride(ctgAI.State.Wander);
								}

                                if (currentGameType != null && currentGameType.teamType == "race")
								{
									SetIgnorePrefix(ai);
								}
							}

							// A sixth line is taken as a custom action only when it begins with
							// "http:".
							if (instanceArray.Length > 5)
							{
								string customAction = instanceArray[5];
								if (customAction.StartsWith("http:"))
								{
									stats.SetCustomAction(customAction.Trim());
								}
							}
						}
						if (instanceObjectName == "***INSTANTFLEET***" || instanceObjectName == "***BACKUPFLEET***")
						{
							if (instanceObjectName == "***BACKUPFLEET***")
							{
								isBackupFleet = true;
							}
							instantFleet = true;
							instanceObjectName = instanceArray[2].Trim();
							this.tag = "AIEnemy";

							ctgAI ai = this.GetComponent<ctgAI>();
							ai.SetFindByTag(instanceArray[1].Trim());
							ai.enabled = true;
							ai.SetIgnorePrefix(instanceArray[3].Trim());
							ai.targetPreference = ctgAI.TargetPreference.Closest;
							ai.useAIControllerTargeting = false;

							if (isBackupFleet)
							{
								ai.SetNewState(ctgAI.State.Ignore);
								if (instanceArray.Length > 4)
								{
									isBackupFor = instanceArray[4].Trim();
								}
								// "b|i" also reaches this object's own parser as a jump-warp "i"
								// command and is passed to the scene controller, because SendData
								// handles every "b|" message that way.
								SendData("b|i");
							}

							if (instanceArray.Length > 5)
							{
								group = instanceArray[5].Trim().ToLower();
							}
						}
						if (instanceObjectName == "***GMSPAWN***")
						{
							instanceObjectName = instanceArray[2].Trim();
							// Assigning a tag Unity does not know throws; the catch keeps the
							// previous tag.
							try
							{
								this.tag = instanceArray[3].Trim();
							}
							catch
							{
							}

							ctgAI ai = this.GetComponent<ctgAI>();
							if (ai != null)
							{
								ai.SetFindByTag(instanceArray[4].Trim());
								ai.enabled = true;
								ai.targetPreference = ctgAI.TargetPreference.Closest;
								ai.useAIControllerTargeting = false;
							
								string aiBehavior = instanceArray[5].Trim();
								// GM spawns treat "Sleep" the same as "Ignore".
								if (aiBehavior == "Ignore" || aiBehavior == "Sleep")
								{
									ai.SetStateOverride(ctgAI.State.Ignore);
								}
								if (aiBehavior == "Creep")
								{
									ai.SetStateOverride(ctgAI.State.Creep);
								}
								if (aiBehavior == "Attack")
								{
									ai.SetStateOverride(ctgAI.State.Attack);
								}
								if (aiBehavior == "Wander")
								{
									ai.SetStateOverride(ctgAI.State.Wander);
								}
							}
						}
					}
					else if (this.tag == "AIEnemy")
					{
						if (instanceArray.Length > 1)
						{
							string ai = instanceArray[1].Trim();
							ctgAI a = this.GetComponent<ctgAI>();
							if (a != null)
							{
								a.SetFindByTag(ai); 
							}
						}
					}

					// Persistent map objects (not spawns) that are stations or gate locks read [1]
					// instance ID, [2] faction, [3] max health, [4] current health; a faction of 0
					// or above turns PvP back on.
					if (!isSpawn && currentGameType.useMap)
					{
						// for instance objects we need to set the stats unique to the instance
						if ((this.tag == "SpaceStation") || (base.name.StartsWith("AlienGateLock")))
						{
							if (instanceArray.Length > 1)
							{
								stats.instanceObjectID = instanceArray[1].Trim();
							}
							if (instanceArray.Length > 2)
							{
								currentFaction = ctgGlobalVariables.CheckInt(instanceArray[2].Trim());
								if (currentFaction >= 0)
								{
									iAmNoPVP = false;
								}
							}
							if (instanceArray.Length > 3)
							{
								stats.healthMax = ctgGlobalVariables.CheckFloat(instanceArray[3].Trim());
							}
							if (instanceArray.Length > 4)
							{
								stats.healthCurrent = ctgGlobalVariables.CheckFloat(instanceArray[4].Trim());
							}
						}
					}

					stats.objectName = instanceObjectName;

					// Any name starting "SpaceTurretThings" becomes indestructible, overriding the
					// earlier reset.
					if (stats.objectName.StartsWith("SpaceTurretThings"))
					{
						stats.indestructible = true;
					}

					if (instanceObjectName != String.Empty)
					{
						// A name matching the local team tags the ship LocalPlayer; any other name
						// with a team entry takes that team's faction and PvP setting.
						if (instanceObjectName == tn)
						{
							this.tag = "LocalPlayer";
						}

						string objectName = instanceObjectName;
						ctgTeam team = ctgTeam.FindTeam(ctgNetProp, objectName);
						if (team != null)
						{
							currentFaction = team.faction;
							if (!team.pvp)
							{
								iAmNoPVP = true;
							}

							if (currentFaction >= 0 && instanceObjectName != tn)
							{
								// Set to TeamXXPlayer
								this.tag = "Team" + currentFaction.ToString() + "Player";

								SetTagOverride();
							}
						}
					}
				}
			}
		}
		if (netObj != null)
		{
			netObj.SetTurrets(turrets);
		}
		
		// A copy this client does not own asks the owner for current state; the owner answers
		// "a|u" with SendStatsUpdate to the sender.
		if (isConnected && !IControlThis())
		{
			SendData("a|u|" + stats.objectName);
		}

		periodicUpdateTimeLeft = 0.0f;
		healthLastUpdate = -1.0f;

		// The object name is appended only when the GameObject name does not already contain it,
		// so repeated calls do not stack suffixes.
		if ((this.stats.objectName != String.Empty) && (!((UnityEngine.Object)base.gameObject).name.Contains(this.stats.objectName)))
		{
            UnityEngine.Object targetGameObject = (UnityEngine.Object)base.gameObject;
            targetGameObject.name += "-" + this.stats.objectName;
		}

		initialized = true;
	}

	/// <summary>
	/// Race-mode helper; a name can start with only one of these prefixes, so at most one ignore
	/// prefix is set.
	/// </summary>
	public void SetIgnorePrefix(ctgAI ai)
	{
		if (originalResourceName.StartsWith("Ship-"))
		{
			ai.SetIgnorePrefix("Ship-");
		}
		if (originalResourceName.StartsWith("Yellow-"))
		{
			ai.SetIgnorePrefix("Yellow-");
		}
		if (originalResourceName.StartsWith("Red-"))
		{
			ai.SetIgnorePrefix("Red-");
		}
		if (originalResourceName.StartsWith("Green-"))
		{
			ai.SetIgnorePrefix("Green-");
		}
		if (originalResourceName.StartsWith("Blue-"))
		{
			ai.SetIgnorePrefix("Blue-");
		}
		if (originalResourceName.StartsWith("Alien-"))
		{
			ai.SetIgnorePrefix("Alien-");
		}
	}

	/// <summary>
	/// Applies a boost file line by line: each line is "component|what|factor", blank lines and
	/// lines starting with '#' are skipped, and lines without exactly three fields or naming an
	/// unknown component are ignored. With duplicate component names, the last one found wins the
	/// lookup.
	/// </summary>
	public void ProcessGlobalEx(string exFile)
	{
		exUsed = true;
		ctgShipComponent[] componentList = base.GetComponentsInChildren<ctgShipComponent>();
		Dictionary<string, ctgShipComponent> lookup = new Dictionary<string, ctgShipComponent>();
		foreach(ctgShipComponent c in componentList)
		{
			lookup[c.componentName] = c;
			ctgServer.Logger.Log(this.GetType().ToString(), "Added Component: " + c.componentName);
		}

		string[] lines = exFile.Split('\n');
		foreach (string s in lines)
		{
			if (s == String.Empty)
			{
				continue;
			}
			if (s.StartsWith("#"))
			{
				continue;
			}

			string[] q = s.Split('|');
			if (q.Length != 3)
			{
				continue;
			}

			string comp = q[0];
			if (lookup.ContainsKey(comp))
			{
				ProcessLine(lookup[comp], q[1].ToLower(), q[2]);
			}
		}
	}

	/// <summary>
	/// Maps a one-letter key to a boost field: r range, s strength, c cooldown, m shield
	/// frequency-change multiplier. Unknown letters do nothing; for "m" the cast throws if the
	/// component is not a ctgShield.
	/// </summary>
	void ProcessLine(ctgShipComponent sc, string what, string factor)
	{
		if (sc == null)
		{
			return;
		}
		if (what == "r") //range
		{
			sc.exBoostRange = ProcessFactor(sc.exBoostRange, factor);
		}
		else if (what == "s") //strength
		{
			sc.exBoostStrength = ProcessFactor(sc.exBoostStrength, factor);
		}
		else if (what == "c") //cooldown
		{
			sc.exBoostCoolDown = ProcessFactor(sc.exBoostCoolDown, factor);
		}
		else if (what == "m") //multiplier
		{
			ctgShield shield = (ctgShield) sc;
			shield.freqChangeMultiplier = ProcessFactor(shield.freqChangeMultiplier, factor);
		}
	}

	/// <summary>
	/// A factor starting with "+" or "-" is added to the current value, any other is taken as
	/// absolute, and the result is clamped to 0..10. Example: current 1.5 with "+0.5" gives 2.0,
	/// "-3" gives 0, "12" gives 10, and unparsable text parses as 0.
	/// </summary>
	float ProcessFactor(float current, string factor)
	{
		float f = CheckFloat(factor);
		if (factor.StartsWith("-") || factor.StartsWith("+"))
		{
			return Mathf.Clamp(current + f, 0.0f, 10.0f);
		}

		return Mathf.Clamp(f, 0.0f, 10.0f);
	}

	#region Setup

	public void CheckInitialized()
	{
		if (!initialized)
		{
			Initialize();
		}
	}

	/// <summary>
	/// Links every ship component to this interface and its stats, starts engines with the object's
	/// rigidbody, and caches each component type. GetComponentsInChildren returns an empty array
	/// when nothing matches, so the arrays are empty rather than null after this runs.
	/// </summary>
	void SetupComponents()
	{
		allComponents = base.GetComponentsInChildren<ctgShipComponent>();
		if (allComponents != null)
		{
			foreach(ctgShipComponent sc in allComponents)
			{
				sc.parentInterface = this;
				sc.parentStats = this.stats;
			}
		}

		cloaks = base.GetComponentsInChildren<ctgCloak>();

		engines = base.GetComponentsInChildren<ctgEngine>();
		if (engines != null)
		{
			foreach (ctgEngine engine in engines)
			{
				engine.parentInterface= this;
				engine.Startup(base.gameObject.rigidbody);
			}
		}
 
		weapons = base.GetComponentsInChildren<ctgWeapon>();
		shields = base.GetComponentsInChildren<ctgShield>();
		scanners = base.GetComponentsInChildren<ctgScanner>();
		teleporters = base.GetComponentsInChildren<ctgTeleport>();
		tractors = base.GetComponentsInChildren<ctgTractorBeam>();
		shieldTransfers = base.GetComponentsInChildren<ctgShieldTransfer>();
		repairBeams = base.GetComponentsInChildren<ctgRepairBeam>();
		hacks = base.GetComponentsInChildren<ctgHack>();
		dropAThings = base.GetComponentsInChildren<ctgDropAThing>();
		deflectors = base.GetComponentsInChildren<ctgDeflector>();
		rams = base.GetComponentsInChildren<ctgRam>();
		pushforces = base.GetComponentsInChildren<ctgPushForce>();
		multieffects = base.GetComponentsInChildren<ctgMultiEffectControl>();
		warpDrives = base.GetComponentsInChildren<ctgWarpDrive>();
		turrets = base.GetComponentsInChildren<ctgTurretController>();
	}
	#endregion

	#region Get
	public ctgStats GetStats()
	{
		return stats;
	}

	public string GetTag()
	{
		return this.tag;
	}

	public string ObjectID()
	{
		return stats.ObjectID();
	}

	public Vector3 GetPosition()
	{
		return this.transform.position;
	}

	/// <summary>
	/// Camera mounts are found under a child named "Cameras"; each getter returns null when that
	/// child or the named mount is missing.
	/// </summary>
	public Transform GetFollowCamera()
	{
		Transform cameras = this.transform.FindChild("Cameras");
		if (cameras == null)
		{
			return null;
		}
		return cameras.FindChild("Follow");
	}

    public Transform GetFrontCamera()
	{
		Transform cameras = this.transform.FindChild("Cameras");
		if (cameras == null)
		{
			return null;
		}
		return cameras.FindChild("Front");
	}

	public Transform GetBackCamera()
	{
		Transform cameras = this.transform.FindChild("Cameras");
		if (cameras == null)
		{
			return null;
		}
		return cameras.FindChild("Back");
	}

	public Transform GetLeftCamera()
	{
		Transform cameras = this.transform.FindChild("Cameras");
		if (cameras == null)
		{
			return null;
		}
		return cameras.FindChild("Left");
	}

	public Transform GetRightCamera()
	{
		Transform cameras = this.transform.FindChild("Cameras");
		if (cameras == null)
		{
			return null;
		}
		return cameras.FindChild("Right");
	}

	/// <summary>
	/// The turret view sits directly under the Turret or under its TurretGunContainer;
	/// turretController is null whenever no Turret is found.
	/// </summary>
	public Transform GetTurretCamera(out ctgTurretController turretController)
	{
		turretController = null;
		Transform turret = ctgGlobalVariables.FindChildTrandform(this.transform, "Turret");
		if (turret == null)
		{
			return null;
		}
		turretController = turret.GetComponent< ctgTurretController >();

		Transform turretView = turret.FindChild("TurretView");
		if (turretView == null)
		{
			Transform tgc = turret.FindChild("TurretGunContainer");
			if (tgc != null)
			{
				turretView = tgc.FindChild("TurretView");
			}
		}
		return turretView;
	}

	public Transform GetTurretFollowCamera(out Transform observingTransform)
	{
		observingTransform = null;
		Transform turret = ctgGlobalVariables.FindChildTrandform(this.transform, "Turret");
		if (turret == null)
		{
			return null;
		}
		observingTransform = turret;
		return turret.FindChild("TurretFollow");
	}

	public float GetBoostCoolDownLeft()
	{
		return stats.boostCoolDownLeft;
	}

	public int GetPowerUnitsLeft()
	{
		return stats.powerUnitsLeft;
	}

	public ctgWeapon[] GetWeapons()
	{
		return weapons;
	}

	/// <summary>
	/// Case-insensitive substring match on weapon component names; any exception during the search,
	/// such as a null argument, yields false.
	/// </summary>
	public bool HasWeapon(string contains)
	{
		if (weapons == null)
		{
			return false;
		}
		if (weapons.Length <= 0)
		{
			return false;
		}
		try
		{
			for (int n = 0; n < weapons.Length; n++)
			{
				if (weapons[n].componentName.ToLower().Contains(contains.ToLower()))
				{
					return true;
				}
			}
		}
		catch
		{

		}
		return false;
	}
	
	public ctgShield[] GetShields()
	{
		return shields;
	}

	public ctgEngine[] GetEngines()
	{
		return engines;
	}

	public ctgScanner[] GetScanners()
	{
		return scanners;
	}

	public ctgTeleport[] GetTeleporters()
	{
		return teleporters;
	}

	public ctgCloak[] GetCloaks()
	{
		return cloaks;
	}

	public ctgTractorBeam[] GetTractors()
	{
		return tractors;
	}

	public ctgShieldTransfer[] GetShieldTransfers()
	{
		return shieldTransfers;
	}

	public ctgRepairBeam[] GetRepairBeams()
	{
		return repairBeams;
	}

	public ctgHack[] GetHacks()
	{
		return hacks;
	}

	public ctgDropAThing[] GetDropAThings()
	{
		return dropAThings;
	}

	public ctgDeflector[] GetDeflectors()
	{
		return deflectors;
	}

	public ctgRam[] GetRams()
	{
		return rams;
	}

	public ctgPushForce[] GetPushForces()
	{
		return pushforces;
	}

	public ctgMultiEffectControl[] GetMultiEffects()
	{
		return multieffects;
	}

	public ctgWarpDrive[] GetWarpDrives()
	{
		return warpDrives;
	}

	#endregion

	#region Capabilities

	/// <summary>
	/// Switches every MeshRenderer under the Model child; without a Model child nothing changes.
	/// </summary>
	public void ToggleVisibile(bool visibile)
	{
		if (shipModel == null)
		{
			return;
		}
		MeshRenderer[] mr = shipModel.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer r in mr)
		{
			r.enabled = visibile;
		}
	}

	public bool HasWarp()
	{
		if (warpDrives == null)
		{
			return false;
		}
		if (warpDrives.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasShieldTransfer()
	{
		if (shieldTransfers == null)
		{
			return false;
		}
		if (shieldTransfers.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasTractor()
	{
		if (tractors == null)
		{
			return false;
		}
		if (tractors.Length < 1)
		{
			return false;
		}
		return true;
	}
	
	public bool HasScanner()
	{
		if (scanners == null)
		{
			return false;
		}
		if (scanners.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasTeleport()
	{
		if (teleporters == null)
		{
			return false;
		}
		if (teleporters.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasRam()
	{
		if (rams == null)
		{
			return false;
		}
		if (rams.Length < 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only when the first ram component's name begins with "Energy Shield".
	/// </summary>
	public bool HasEnergyShield()
	{
		if (rams == null)
		{
			return false;
		}
		if (rams.Length < 1)
		{
			return false;
		}
		if (rams[0].componentName.StartsWith("Energy Shield"))
		{
			return true;
		}
		return false;
	}

	public bool HasPushForce()
	{
		if (pushforces == null)
		{
			return false;
		}
		if (pushforces.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasMultiEffects()
	{
		if (multieffects == null)
		{
			return false;
		}
		if (multieffects.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasMultiEffect(string name)
	{
		if (multieffects == null)
		{
			return false;
		}
		if (multieffects.Length < 1)
		{
			return false;
		}
		foreach(ctgMultiEffectControl m in multieffects)
		{
			if (m.componentName == name)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasFireWall()
	{
		if (multieffects == null)
		{
			return false;
		}
		if (multieffects.Length < 1)
		{
			return false;
		}
		foreach(ctgMultiEffectControl m in multieffects)
		{
			if (m.componentName.StartsWith("Firewall"))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasDisruptCloak()
	{
		if (multieffects == null)
		{
			return false;
		}
		if (multieffects.Length < 1)
		{
			return false;
		}
		foreach(ctgMultiEffectControl m in multieffects)
		{
			if (m.componentName.StartsWith("Disrupt Cloak"))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasForceField()
	{
		if (deflectors== null)
		{
			return false;
		}
		if (deflectors.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasHack()
	{
		if (hacks == null)
		{
			return false;
		}
		if (hacks.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasDATBuster()
	{
		if (hacks == null)
		{
			return false;
		}
		if (hacks.Length < 1)
		{
			return false;
		}
		foreach(ctgHack h in hacks)
		{
			if (h.name == "DAT Buster")
			{
				return true;
			}
		}
		return false;
	}

	public bool HasDAT()
	{
		if (dropAThings == null)
		{
			return false;
		}
		if (dropAThings.Length < 1)
		{
			return false;
		}
		return true;
	}

	public bool HasCloak()
	{
		if (cloaks == null)
		{
			return false;
		}
		if (cloaks.Length < 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Any cloak of Invisible type counts here, whereas HasPhase and the activity checks look only
	/// at the first cloak.
	/// </summary>
	public bool HasInvisibleCloak()
	{
		if (cloaks == null)
		{
			return false;
		}
		if (cloaks.Length < 1)
		{
			return false;
		}
		foreach(ctgCloak c in cloaks)
		{
			if (c.cloakType == ctgCloak.CloakType.Invisible)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasPhase()
	{
		if (cloaks == null)
		{
			return false;
		}
		if (cloaks.Length < 1)
		{
			return false;
		}
		if (cloaks[0].cloakType == ctgCloak.CloakType.Phase)
		{
			return true;
		}
		return false;
	}

	public bool HasMines()
	{
		if (dropAThings == null)
		{
			return false;
		}
		if (dropAThings.Length < 1)
		{
			return false;
		}
		// Looks only at the first drop component, matching "mine" anywhere in its thing list,
		// case-insensitively.
		if (dropAThings[0].thingList.ToLower().Contains("mine"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A Phase cloak never counts as cloaked and an Invisible cloak never counts as phased; a cloak
	/// of any other type makes both checks return its activation state.
	/// </summary>
	public bool IsCloaked()
	{
		if (cloaks == null)
		{
			return false;
		}
		if (cloaks.Length <= 0)
		{
			return false;
		}
		if (cloaks[0].cloakType == ctgCloak.CloakType.Phase)
		{
			return false;
		}

		return cloaks[0].IsActivated();
	}

	public bool IsPhased()
	{
		if (cloaks == null)
		{
			return false;
		}
		if (cloaks.Length <= 0)
		{
			return false;
		}
		if (cloaks[0].cloakType == ctgCloak.CloakType.Invisible)
		{
			return false;
		}

		return cloaks[0].IsActivated();
	}

	public float GetSelfDestructTimeLeft()
	{
		return stats.selfDestructTimeLeft;
	}

	public void GetHealth(out float current, out float max, out int healing)
	{
		current = stats.healthCurrent;
		max = stats.healthMax;
		healing = stats.healing;
	}

	/// <summary>
	/// Safe to call before Start because it runs Initialize first; it returns an empty string if no
	/// stats component exists.
	/// </summary>
	public string GetObjectName()
	{
		if (!initialized)
		{
			Initialize();
		}

		if (stats == null)
		{
			return string.Empty;
		}
		return stats.objectName;
	}
	#endregion

	#region Send/Recv


	/// <summary>
	/// The overloads below join their fields with '|', so a field that itself contains '|' shifts
	/// every later field when the receiver splits the message.
	/// </summary>
	public void SendData(string system, string command, float x, float y, float z)
	{
		SendData(system + "|" + command + "|" + x.ToString() + "|" + y.ToString() + "|" + z.ToString());
	}

	public void SendData(string system, string command, string subsystem, int which, int howMuch)
	{
		SendData(system + "|" + command + "|" + subsystem + "|" + which.ToString() + "|" + howMuch.ToString());
	}

	public void SendData(string system, string command, string subsystem, string componentName)
	{
		SendData(system + "|" + command + "|" + subsystem + "|" + componentName);
	}

	public void SendData(string system, string command, string subsystem, string componentName, float amount)
	{
		SendData(system + "|" + command + "|" + subsystem + "|" + componentName + "|" + amount.ToString());
	}

	public void SendData(string system, string command, string subsystem, string componentName, string whatever)
	{
		SendData(system + "|" + command + "|" + subsystem + "|" + componentName + "|" + whatever);
	}

	public void SendData(string system, string command, float x, float y, float z, float w)
	{
		SendData(system + "|" + command + "|" + x.ToString() + "|" + y.ToString() + "|" + z.ToString() + "|" + w.ToString());
	}

	public void SendData(string system, string command, int i, string ObjectID)
	{
		SendData(system + "|" + command + "|" + i.ToString() + "|" + ObjectID);
	}
	
	public void SendData(string system, string command, int i, string ObjectID, string what)
	{
		SendData(system + "|" + command + "|" + i.ToString() + "|" + ObjectID + "|" + what);
	}

	public void SendData(string system, string command, float f)
	{
		SendData(system + "|" + command + "|" + f.ToString());
	}

	public void SendData(string system, string command, string val)
	{
		SendData(system + "|" + command + "|" + val);
	}

	/// <summary>
	/// Layout is system|command|what|amount|sender|tag; for a "d" damage message this lands as
	/// kind, which part, amount, attacker ID and attacker tag, in the positions the "d" handler
	/// reads.
	/// </summary>
	public void RemoteSendData(string fromWho, string system, string command, string what, float f, string tag)
	{
		// given data from another instance,
		// send that data to our instances with the same origin and pertinence as the other instance.
		// RemoteSendData means from a computer to our player's ship.
		// In this, SendData actually means send to MY ship.

		string msg = system + "|" + command + "|" + what + "|" + f.ToString() + "|" + fromWho + "|" + tag;
		SendData(msg);
	}

	public void RemoteSendData(string fromWho, string system, string command, string what, float f, string tag, string extra)
	{
		// given data from another instance,
		// send that data to our instances with the same origin and pertinence as the other instance.
		// RemoteSendData means from a computer to our player's ship.
		// In this, SendData actually means send to MY ship.

		string msg = system + "|" + command + "|" + what + "|" + f.ToString() + "|" + fromWho + "|" + tag + "|" + extra;
		SendData(msg);
	}

	

	public void RemoteSendData(string msg)
	{
		// given data from another instance,
		// send that data to our instances with the same origin and pertinence as the other instance.
		// RemoteSendData means from a computer to our player's ship.
		// In this, SendData actually means send to MY ship.

		SendData(msg);
	}

	public void SendData(string system, string command, string what, float f)
	{
		SendData(system + "|" + command + "|" + what + "|" + f.ToString());
	}

	public void SendData(string msg)
	{
		SendData(msg, false);
	}

	/// <summary>
	/// Order: pass scene-chain messages on, run ex lines locally, drop local-only or throttled
	/// messages from sending, transmit, and finally parse the message locally. The local parse runs
	/// whether or not anything was transmitted, so commands always take effect on this client.
	/// </summary>
	public void SendData(string msg, bool addToBuffer)
	{
		if (this.gameObject == null)
		{
			return;
		}

		// Log any SCS messages locally
		if (msg.StartsWith("a|v") || msg.StartsWith("a|d") || msg.StartsWith("a|a") || msg.StartsWith("a|i") || msg.StartsWith("b|"))
		{
			if ((stats != null) && (sceneController != null))
			{
				sceneController.ParseData(stats.objectName, this.gameObject.tag, msg);
			}
		}

		bool okToSend = true;


		// Ex is executed locally right away
		if (msg.StartsWith("ex|") || msg.StartsWith("targetex"))
		{
			exUsed = true;
			ProcessExLine(msg);
			return;
		}

		// Turn and turn-towards commands are applied locally but never transmitted.
		if (msg.StartsWith("e|t|"))
		{
			okToSend = false;
		}

		if (msg.StartsWith("e|u|"))
		{
			okToSend = false;
		}

		// While the local player holds non-zero joystick thrust, only one "e|f" in three is sent:
		// the counter goes 3, 2 (skip), 1 (skip), 0 (send, reset to 3). With zero thrust every
		// "e|f" is sent.
		if (msg.StartsWith("e|f|") && this.tag == "LocalPlayer" && joystick.joystickThrust!=0)
		{
			// Little check to reduce bandwidth, also see ParseData
			// we don't need to send the engine thrust every frame, we don't need it to be granular to the 
			// the human gamer
			efPacketIgnore--;
			if (efPacketIgnore <= 0)
			{
				okToSend = true;
				efPacketIgnore = 3;
			}
			else
			{
				okToSend = false;
			}
		}

		if (isConnected && okToSend)
		{
			if (ctgNetObj != null)
			{
				// Buffered messages wait for SendOutgoingBuffer at the end of PeriodicUpdate;
				// unbuffered ones go at once to all other clients.
				if (addToBuffer)
				{
					outgoingMessageBuffer += msg + "\n";
				}
				else
				{
					ctgNetObj.RPC("RPCSendData", PhotonTargets.Others, msg);
				}
			}
			else
			{
				if (UniqueID != string.Empty)
				{
					ctgNet.SendRPC("RPCSendObjectMessage", ctgNetworkController.NetworkTarget.Others, UniqueID, msg);
				}
			}
		}

		ParseData(MessageSource.Local, msg, (string) null);
	}

	void ClearOutgoingBuffer()
	{
		outgoingMessageBuffer = String.Empty;
	}

	/// <summary>
	/// The buffer only fills when a PhotonView exists, so an empty buffer returns before ctgNetObj
	/// is used; trimming removes the trailing newline.
	/// </summary>
	void SendOutgoingBuffer()
	{
		outgoingMessageBuffer = outgoingMessageBuffer.Trim();
		if (outgoingMessageBuffer == String.Empty)
		{
			return;
		}
		
		ctgNetObj.RPC("RPCSendDataMulti", PhotonTargets.Others, outgoingMessageBuffer);
		outgoingMessageBuffer = String.Empty;
	}


	/// <summary>
	/// Forwards the local player's gameplay messages to the event system and, on web-API maps, to
	/// the web API. Frequent state traffic (a|ch, a|s, a|h, lock, engine) is dropped, and so is
	/// every message starting with "d" except "d|s|" and "d|h|".
	/// </summary>
	void SendOutMessage(string msg)
	{
		if (this.tag != "LocalPlayer")
		{
			return;
		}

		bool okToGo = true;

		if (msg.StartsWith("a|ch") || msg.StartsWith("a|s") || msg.StartsWith("a|h") || msg.StartsWith("l|") ||
			msg.StartsWith("e|f") || msg.StartsWith("e|t|") || msg.StartsWith("e|u|"))
		{
			okToGo = false;
		}

		if (msg.StartsWith("d") && !msg.StartsWith("d|s|") && !msg.StartsWith("d|h|"))
		{
			okToGo = false;
		}

		if (!okToGo)
		{
			return;
		}

		if (gs == null)
		{
			return;
		}
		if (stats == null)
		{
			return;
		}

		gs.SendToEventSystem(this, msg);

		if ((currentGameType != null) && (currentGameType.map != null) && currentGameType.map.useWebAPI)
		{
			gs.WebAPI(msg, ObjectID(), this, string.Empty);
		}
	}

	/// <summary>
	/// Summarises the ship as text. Example: health 75 of 100, shield segments 50 and 100 of max
	/// 100, thrust factor 0.4, not cloaked gives "state|hull:75|shield:50,100|engine:40|cloak:off".
	/// Hull is rounded; segments and engine are rounded up.
	/// </summary>
	public string BuildStateString()
	{
		string msg = String.Empty;

		// Active Hull
		msg += "state";
		msg += "|hull:" + ((stats.healthCurrent / stats.healthMax) * 100.0f).ToString("0");

		// add in the shield strength
		ctgShield shield = GetTheShield();
		if (shield != null)
		{
			msg += "|shield:";
			float[] sh = shield.GetSegmentHealth();
			for (int i = 0; i < sh.Length; i++)
			{
				if (i > 0)
				{
					msg += ",";
				}
				msg += Mathf.CeilToInt((sh[i]/shield.shieldMax)*100.0f).ToString();
			}
		}

		// engine available
		ctgEngine engine = GetTheEngine();
		if (engine != null)
		{
			msg += "|engine:" + Mathf.CeilToInt(engine.GetThrustFactor()*100.0f).ToString();
		}

		// active cloak
		msg += "|cloak:";
		if (!IsCloaked())
		{
			msg += "off";
		}
		else
		{
			msg += this.cloakText.ToLower();
		}

		return msg;
	}

	/// <summary>
	/// Flushes summed damage reports first, then sends the state string only when it differs from
	/// the last one; objects without a name send nothing.
	/// </summary>
	public void SendStateString()
	{
		if (stats.objectName == String.Empty)
		{
			return;
		}

		if (pendingHullDamageMessage > 0.0f)
		{
			SendOutMessage("d|h|" + Mathf.CeilToInt(pendingHullDamageMessage).ToString());
			pendingHullDamageMessage = 0.0f;
		}

		if (pendingShieldDamageMessage > 0.0f)
		{
			// Amounts from several shield hits are summed, but only the segment letter of the
			// latest hit is reported.
			SendOutMessage("d|s|" + pendingShieldSegmentMessage + "|" + Mathf.CeilToInt(pendingShieldDamageMessage).ToString());
			pendingShieldDamageMessage = 0.0f;
			pendingShieldSegmentMessage = String.Empty;
		}

		string msg = BuildStateString();
		if (lastBuildString != msg)
		{
			lastBuildString = msg;
			gs.SendToEventSystem(this, msg);
		}
	}
	
	[PunRPC]
	public void RPCSendDataMulti(string msg, PhotonMessageInfo info)
	{
		string[] arr = msg.Split('\n');
		for (int i = 0; i < arr.Length; i++)
		{
			ParseData(MessageSource.Network, arr[i], info);
		}
	}

	[PunRPC]
	public void RPCSendData(string msg, PhotonMessageInfo info)
	{
		ParseData(MessageSource.Network, msg, info);
	}

	/// <summary>
	/// Sends a boost file to other clients only; the caller is responsible for applying it locally.
	/// </summary>
	void SendGlobalEx(string exFile)
	{
		ctgNetObj.RPC("RPCSendGlobalEx", PhotonTargets.Others, exFile);
	}

	[PunRPC]
	public void RPCSendGlobalEx(string exFile)
	{
		ProcessGlobalEx(exFile);
	}

	void SendEx(string exString)
	{
		if (exString == String.Empty)
		{
			return;
		}
		ctgNetObj.RPC("RPCSendEx", PhotonTargets.Others, exString);
	}

	[PunRPC]
	public void RPCSendEx(string exString)
	{
		if (exString == String.Empty)
		{
			return;
		}
		
		ParseExString (exString);
	}

	/// <summary>
	/// Expects the newline-separated "ex|component|key|value" lines that BuildExString produces;
	/// empty lines are dropped by the split.
	/// </summary>
	public void ParseExString(string exString)
	{
		string[] lines = exString.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		if (lines == null)
		{
			return;
		}
		if (lines.Length <= 0)
		{
			return;
		}
		foreach(string s in lines)
		{
			ProcessExLine(s);
		}
	}

	public bool ImAboardThisShip()
	{
		if (stats.objectName == ctgGlobal.Get("teamName"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Decides which client steers. Ownership decides for non-local objects, ships without a
	/// console, and Solo, Duet and Trio ships. On Quartet and Quintet ships the Helm console flies,
	/// and the Captain flies only when the team has no helm player or cannot be found.
	/// </summary>
	public bool ImFlyingThisCrazyThing()
	{
		if (this.tag != "LocalPlayer")
		{
			return IControlThis();
		}

		if (console == null)
		{
			return IControlThis();
		}

		if (interfaceType == InterfaceType.Solo)
		{
			return IControlThis();
		}

		if (interfaceType == InterfaceType.Duet)
		{
			return IControlThis();
		}

		if (interfaceType == InterfaceType.Trio)
		{
			return IControlThis();
		}

		if (interfaceType == InterfaceType.Quartet || interfaceType == InterfaceType.Quintet)
		{
			if (console.currentPlayerConsole == ShipConsole.ConsoleType.Helm)
			{
				return true;
			}
			if (console.currentPlayerConsole == ShipConsole.ConsoleType.Captain)
			{
				// If this Quartet Ship has no Helm player, then the Captain flies this crazy thing.
				ctgTeam team = ctgTeam.FindTeam(ctgNetProp, console.GetShipName());
				if (team == null)
				{
					return true; // Assume the captain flys the thing if we can't find our team for this crazy thing.
				}
				if (team.helm == String.Empty)
				{
					return true;
				}
			}
			return false;
		}

		return IControlThis();
	}

	/// <summary>
	/// Extracts the sender's nickname, which "a|u" needs to reply to the asker, and passes it on.
	/// </summary>
	void ParseData(MessageSource source, string msg, PhotonMessageInfo info)
	{
		string senderName = String.Empty;

		if (info.sender != null)
		{
			senderName = info.sender.NickName;
		}

		ParseData(source, msg, senderName);
	}

	/// <summary>
	/// Dispatches on the first '|' field, then on the second. Every exception inside is swallowed,
	/// so a message with too few fields simply stops at the first missing index.
	/// </summary>
	void ParseData(MessageSource source, string msg, string senderName)
	{
		try 
		{
			if (String.IsNullOrEmpty(msg))
			{
				return;
			}

			// Local messages always go to the event filter; network messages only when the game
			// service processes all ship messages.
			if (source == MessageSource.Local)
			{
				SendOutMessage(msg);
			}
			else
			{
				if ((gs != null) && (gs.processAllShipMessages > 0))
				{
					SendOutMessage(msg);
				}
			}

			if (debugAllIncomingMessages && source == MessageSource.Network)
			{
                ctgServer.Logger.Log(this.GetType().ToString(), msg);
			}

			if (debugMessages && !msg.StartsWith("a") && !msg.StartsWith("e|") && !msg.StartsWith("l|"))
			{
                try
                {
                    string sp = "";
                    if (!string.IsNullOrEmpty(senderName))
                    {
                        sp = senderName + " - ";
                    }
                    ctgServer.Logger.Log(this.GetType().ToString(), sp + base.name + ": " + msg);
                }
                catch
                {
                }
			}

			// Passed to weapon.Fire so it can tell replayed remote shots from local ones.
			bool asFromOutsideWorld = false;
			if (source == MessageSource.Network)
			{
				asFromOutsideWorld = true;
			}

			string[] args = msg.Split('|');
			string first = args[0];
			string second = String.Empty;
			if (args.Length > 1)
			{
				second = args[1];
			}

			// AI messages are applied only by copies this client does not own, and only when an
			// enabled ctgAI exists.
			if (first == "i") // AI Message
			{
				if (IControlThis())
				{
					return;
				}

				ctgAI ai = this.GetComponent< ctgAI >();
				if (ai == null)
				{
					return;
				}
				if (!ai.enabled)
				{
					return;
				}
				if (second == "a")
				{
					// Attach Flags

					if (CheckInt(args[2]) != 0)
					{
						ai.dontAttack = true;
					}
					else
					{
						ai.dontAttack = false;
					}
					
					if (CheckInt(args[3]) != 0)
					{
						ai.useAIControllerTargeting = true;
					}
					else
					{
						ai.useAIControllerTargeting = false;
					}
				}
				else if (second == "o")
				{
					GameObject target = FindByObjectID(args[2]);
					if (target != null)
					{
						ai.targetObject = target;
						ai.UpdateFromTargetObject();
					}
				}
				else if (second == "s")
				{
					// Set AI State
					int newState = CheckInt(args[2]);
					ai.state = (ctgAI.State) newState;
				}
				else if (second == "x")
				{
					int newState = CheckInt(args[2]);
					ai.state = (ctgAI.State) newState;
					ai.stateOverride = (ctgAI.State) newState;
				}
			}
			else if (first == "a") // Admin Message
			{
				if (second == "u")
				{
					// Only the owner answers a stats request, and only when the sender is known.
					if (IControlThis())
					{
						if (!String.IsNullOrEmpty(senderName))
						{
							SendStatsUpdate(senderName);
						}
						return;
					}
				}
				else if (second == "w")
				{
					// Waypoint commands

					string waypointCommand = args[2];
					if (waypointCommand == "i")
					{
						if (args.Length > 3)
						{
							stats.SetWaypointIndex(CheckInt(args[3]));
						}
					}
					else if (waypointCommand == "a")
					{
						if (args.Length > 3)
						{
							stats.RunWaypointAction(CheckInt(args[3]));
						}
						else
						{
							stats.RunWaypointAction();
						}
					}
				}
				else if (second == "c") // Commands
				{
					string what = args[2];

					// Distress calls run on every client; all other "a|c" commands run only on the
					// master and only with an enabled AI.
					if (what == "c")
					{
						// call for distress from another entity
						// needs to work in both client and server
						stats.StartDistressCall();
						return;
					}

					if (!ctgNetworkController.IsMaster())
					{
						return;
					}

					ctgAI ai = this.GetComponent< ctgAI >();
					if (ai == null)
					{
						return;
					}
					if (!ai.enabled)
					{
						return;
					}

					if (what == "i")
					{
						// Ignore
						ai.SetStateOverride(ctgAI.State.Ignore);
					}
					else if (what == "f")
					{
						// Follow
						ai.SetStateOverride(ctgAI.State.Creep);
					}
					else if (what == "a")
					{
						// Attack
						ai.SetStateOverride(ctgAI.State.Attack);
					}
					else if (what == "d")
					{
						// Default
						ai.SetStateOverride(ctgAI.State.Default);
					}
					else if (what == "w")
					{
						// Wander
						ai.SetStateOverride(ctgAI.State.Wander);
					}
					else if (what == "r")
					{
						// Release
						ai.targetObject = null;
					}
					else if (what == "t")
					{
						// "a|c|t|id" sets the AI target; an ID that is not found sets the target
						// to null.
						if (args.Length > 3)
						{
							string targetObjectID = args[3];
							GameObject target = FindByObjectID(targetObjectID);
							ai.targetObject = target;
							ai.UpdateTarget();
						}
					}

					return;
				}
				else if (second == "l") // Alert Level
				{
					int level = CheckInt(args[2]);
					ctgAlert a = this.GetComponentInChildren< ctgAlert >();
					if (a != null)
					{
						a.SetAlertStatus(level);
					}
				}
				else if (second == "d") // Destroyed / Dead
				{
					// "a|d" dies with every Die flag set; "a|i" first clears the attacker fields
					// so Die sees no last attacker; "a|v" dies with every flag cleared.
					stats.Die(msg, true, true, true);
					return;
				}
				else if (second == "i") // Killed by Questlog
				{
					stats.lastObjectIDThatDamagedMe = String.Empty;
					stats.lastObjectIDThatAttackedMe = String.Empty;
					stats.tagOfWhatDamagedMeLast = String.Empty;
					stats.Die(msg, true, true, true);
					return;
				}
				else if (second == "a") // Self-Destruct Control
				{
					string what = args[2];
					if (what == "b")
					{
						stats.StartSelfDesctruct();
					}
					else if (what == "e")
					{
						stats.StopSelfDestruct();
					}
					else if (what == "a")
					{
						stats.DoSelfDestruct();
					}
					return;
				}
				else if (second == "v") // Vaporized / Remove
				{
					stats.Die(msg, false, false, false);
					return;
				}

				// Position and rotation updates are used only when they come from the network;
				// local copies of those messages are ignored.
				if (source == MessageSource.Network)
				{
					if (second == "p") // Set Network Player Position
					{
						float x = CheckFloat(args[2]);
						float y = CheckFloat(args[3]);
						float z = CheckFloat(args[4]);
						netObj.SetPlayerPos(x,y,z);
					}
					else if (second == "r") // Set Network Player Rotation
					{
						float rx = CheckFloat(args[2]);
						float ry = CheckFloat(args[3]);
						float rz = CheckFloat(args[4]);
						float rw = CheckFloat(args[5]);
						netObj.SetPlayerRot(rx,ry,rz,rw);
					}
				}
				// The remaining admin fields replicate owner state, so the owner ignores them and
				// keeps its own values.
				if (IControlThis()) // Server Client Check !!
				{
					return;
				}
				if (second == "n") // Object Name
				{
					if (args.Length > 2)
					{
						stats.objectName = args[2];
					}
				}
				else if (second == "cbt")
				{
					if (args.Length > 2)
					{
						createdByTeam = args[2];
					}
				}
				else if (second == "f")
				{
					if (args.Length > 2)
					{
						if (currentFaction < 0) // Faction can only be set ONCE
						{
							currentFaction = ctgGlobalVariables.CheckInt(args[2]);
						}
					}
				}
				else if (second == "t")
				{
					if (args.Length > 2)
					{
						string whatTag = args[2];

						// TranslateTag receives this object's current tag, not the received one,
						// so the result is a Team, PVP or NOPVP tag only when the object is
						// already tagged LocalPlayer or EnemyPlayer; otherwise the current tag is
						// kept.
						if (whatTag == "LocalPlayer" || whatTag == "EnemyPlayer")
						{
							if (stats.objectName != ctgGlobal.Get("teamName"))
							{
								whatTag = TranslateTag(stats.objectName, this.GetTag());
								if (whatTag == "NOPVPPlayer" && ctgGlobalVariables.IsUnityEditor())
								{
									Debug.Log("Setting iAmNoPVP to true (tag==NOPVPPlayer)");
								}
							}
						}

						this.gameObject.tag = whatTag;
						SetTagOverride();
					}
				}
				else if (second == "h") // Health
				{
					float hv = CheckFloat(args[2]);
					stats.healthCurrent = hv;
				}
				else if (second == "m")
				{
					float hv = CheckFloat(args[2]);
					stats.healthMax = hv;
				}
				else if (second == "ch")
				{
					// Format matches PeriodicUpdate: "E0_0.5~S0_1~W0_0.25~". Pieces without
					// exactly one '_', such as the empty piece after the last '~', are skipped.
					string[] s = args[2].Split('~');
					for (int n = 0; n < s.Length; n++)
					{
						string[] s2 = s[n].Split('_');
						if (s2.Length != 2)
						{
							continue;
						}
						ctgShipComponent cc = GetFocusComponent(s2[0]);
						if (cc == null)
						{
							continue;
						}
						cc.SetDamageFactor (CheckFloat(s2[1]));
					}
				}
				else if (second == "s")
				{
					// Shield "s" Messages
					string shieldMessage = args[2];
					string  shieldName = args[3];

					foreach (ctgShield shield in shields)
					{
						if(shield.componentName == shieldName)
						{
						
							if(shieldMessage == "a") // shield active
							{
								if (CheckFloat (args[4]) >= 1.0f) 
								{
									shield.activated = true;
								} 
								else 
								{
									shield.activated = false;
								}
							}
							else if(shieldMessage == "f") // shield Frequency
							{
								shield.shieldFrequency = CheckInt (args[4]);
							}
							else if(shieldMessage == "l")
							{
								shield.UpdateFromHealthString(args[4]);
							}

							break;
						}
					}
				}
			}
			else if (first == "l") // Lock State
			{
				// Layout is "l|console|command|objectID|text"; only "t" retargets a console and
				// "h" sets the captain highlight, while the other commands just write to the
				// console log.
				string thisConsoleName = args[1];
				string lockCommand = args[2];
				
				string somethingObjectID = string.Empty;
				GameObject something = null;
				if (args.Length > 3)
				{
					somethingObjectID = args[3];
					something = FindByObjectID(somethingObjectID);
				}
				
				if (lockCommand == "t")
				{
					// try to move to follow target
					if (console != null)
					{
						console.SetTargetByConsoleName(thisConsoleName, something);
					}
				}
				else if (lockCommand == "h")
				{
					// for manual highlighting by the captain
					captainHighlightedTarget = something;
					if (something == null)
					{
						LogOurAction(thisConsoleName, "%1 turned off highlighting");
					}
					else
					{
						LogOurAction(thisConsoleName, "%1 highlighted %2", something);
					}
				}
				else if (lockCommand == "y")
				{
					// we don't need to do anything for the other ships but print it to the captain's log
					LogTheirAction(thisConsoleName, "%1 targeted %2", something);
				}
				else if (lockCommand == "v")
				{
					LogTheirAction(thisConsoleName, "%1 scanned %2", something);
				}
				else if (lockCommand == "ui")
				{
					LogTheirAction(thisConsoleName, "%1 pulled %2", something);
				}
				else if (lockCommand == "uo")
				{
					LogTheirAction(thisConsoleName, "%1 pushed %2", something);
				}
				else if (lockCommand == "write")
				{
					string whatWrite = String.Empty;
					if (args.Length > 4)
					{
						whatWrite = args[4];
					}
					LogTheirAction(thisConsoleName, whatWrite, something);
				}
			}
			else if (first == "w") // Weapon System
			{
				// Weapon commands need at least one weapon; t, f, q and z check the index and
				// ignore out-of-range values.
				if (weapons == null)
				{
					return;
				}
				if (weapons.Length < 1)
				{
					return;
				}

				if (second == "t") // Set Target
				{
					int which = CheckInt(args[2]);
					if (which >= weapons.Length || which < 0)
					{
                        return;
					}
					ctgWeapon weapon = weapons[which];
					GameObject target = FindByObjectID(args[3]);
					weapon.SetTargetObject(target, false);
				}
				else if (second == "f") // Fire!
				{
					int which = CheckInt(args[2]);
					if (which >= weapons.Length || which < 0)
					{
                        return;
					}
					ctgWeapon weapon = weapons[which];

					// Firing a self-destruct weapon destroys the ship instead of shooting.
					if (weapon.weaponType == ctgWeapon.WeaponType.SelfDestruct)
					{
						stats.DoSelfDestruct();
						return;
					}

					string target = string.Empty;
					if (args.Length > 3)
					{
						target = args[3];
						if (target != String.Empty)
						{
							weapon.SetTargetObject(FindByObjectID(target), true);
						}
					}

					// The shooter's name comes from the sixth field; when that field is absent
					// Fire receives an empty string.
					string who = string.Empty;
					if (args.Length > 5)
					{
						who = args[5];
					}
					weapon.Fire(asFromOutsideWorld, who);
				}
				else if (second == "q") // Set Next Frequency
				{
					int which = CheckInt(args[2]);
					if (which >= weapons.Length || which < 0)
					{
                        return;
					}
					ctgWeapon weapon = weapons[which];
					weapon.SetNextFrequency(CheckInt(args[3]));
				}
				else if (second == "z") // Focus Crosshairs
				{
					int which = CheckInt(args[2]);
					if (which >= weapons.Length || which < 0)
					{
						return;
					}
					ctgWeapon weapon = weapons[which];
					weapon.SetNextFocus(args[3]);
				}
				else if (second == "r")
				{
					// Rotate command rotates the weapon for manual aiming;
					int which = CheckInt(args[2]);
					float pitch = CheckFloat(args[3]);
					float yaw = CheckFloat(args[4]);
					float roll = CheckFloat(args[5]);

					// Turret rotation indexes the turret array, but it still needs at least one
					// weapon because of the emptiness check above.
					if (which >= turrets.Length || which < 0)
						return;
					ctgTurretController turret = turrets[which];
					turret.Turn(pitch, yaw, roll);
				}
				else if (second == "j")
				{
					if (weapons == null)
					{
						return;
					}					
					if (weapons.Length <= 0)
					{
						return;
					}
					float jamTimeLeft = CheckFloat(args[2]);
					// The loop stops at the first self-destruct weapon, so weapons after it get no
					// jam or lock time.
					foreach (ctgWeapon weapon in weapons)
					{
						if (weapon.weaponType == ctgWeapon.WeaponType.SelfDestruct)
						{
							return;
						}

						weapon.SetJamTimeLeft(jamTimeLeft);
					}
				}
				else if (second == "i")
				{
					if (weapons == null)
					{
						return;
					}
					if (weapons.Length <= 0)
					{
						return;
					}
					float instantLockTimeLeft = CheckFloat(args[2]);
					foreach (ctgWeapon weapon in weapons)
					{
						if (weapon.weaponType == ctgWeapon.WeaponType.SelfDestruct)
						{
							return;
						}
						
						weapon.SetInstantLockTimeLeft(instantLockTimeLeft);
					}
				}
			}
			else if (first == "e") // Engine System
			{
				if (engines == null)
				{
					return;
				}
				
				// assuming only one left here
				ctgEngine engine = engines[0];

				bool iFlyThisCrazyThing = ImFlyingThisCrazyThing();
				
				if (second == "f") // Force
				{
					float ff = CheckFloat(args[2]);
					if (ff > 0.0f)
					{
						engine.SetThrust(ctgEngine.EngineState.On);
					}
					else
					{
						engine.SetThrust(ctgEngine.EngineState.Off);
					}
					engine.SetThrustFactor(ff);

					if (!IControlThis())
					{
						if (console != null)
						{
							console.SetHelmDesiredSpeed(ff);
						}
					}
				}
				else if (second == "t" && (iFlyThisCrazyThing)) // Turn/Ang
				{
					float pitch = CheckFloat(args[2]);
					float yaw = CheckFloat(args[3]);
					float roll = CheckFloat(args[4]);

					engine.SetTurnDesiredFromConsole(pitch, yaw, roll);
				}
				else if (second == "u" && (iFlyThisCrazyThing))
				{
					Vector3 dtv = new Vector3(CheckFloat(args[2]), CheckFloat(args[3]), CheckFloat(args[4]));
					engine.TurnTowards(dtv, 0.005f);
				}
			}
			else if (first == "s") // Shield System
			{
				if (shields == null)
				{
					return;
				}
				if (shields.Length < 1)
				{
					return;
				}
				// Shield commands need at least four fields: "s|<a|f|n|r>|shieldName|value"; only
				// the first shield with that name is changed.
				if (args.Length < 4)
				{
					return;
				}
				string which = args[2];
				foreach(ctgShield shield in shields)
				{
					if (shield.componentName == which)
					{
						if (second == "a") // Active
						{
							if (CheckFloat(args[3]) >= 1.0f)
							{
								shield.activated = true;
							}
							else
							{
								shield.activated = false;
							}
						}
						else if (second == "f") // Frequency Player Command
						{
							shield.SetNextFrequency(CheckInt(args[3]), true);
						}
						else if (second == "n") // Frequency Network Command
						{
							shield.SetNextFrequency(CheckInt(args[3]), false);
						}
						else if (second == "r") // Focus
						{
							shield.SetFocus(CheckInt(args[3]));
						}
						break;
					}
				}
			}
			else if (first == "n") // Control System
			{
				if (second == "r") // Repair Command
				{
					// Layout is "n|r|what|x|amount": "c" sets healing to x, "r" adds amount
					// through UpdateHealth, "h" sets healing to 0 when amount is exactly 1 and to
					// -1 otherwise, including when amount is missing.
					string what = args[2];
					float repairAmount = 0;
					if (args.Length > 4)
					{
						repairAmount = CheckFloat(args[4]);
					}

					if (what == "c")
					{
						stats.healing = CheckInt(args[3]);
					}
					else if (what == "r") // Repair Amount
					{
						stats.UpdateHealth(repairAmount);
					}
					else if (what == "h") // Client Hull Healing Management
					{
						if (repairAmount == 1.0f)
						{
							stats.healing = 0;
						}
						else
						{
							stats.healing = -1;
						}
					}
				}
				else if (second == "p") // Power Reroute
				{
					string sys = args[2];
					int which = CheckInt(args[3]);
					int howMuch = CheckInt(args[4]);
					if (sys == "e")
					{
						engines[which].UpdatePowerInput(howMuch);
					}
					else if (sys == "w")
					{
						weapons[which].UpdatePowerInput(howMuch);
					}
					else if (sys == "s")
					{
						shields[which].UpdatePowerInput(howMuch);
					}
					// Power units are spent as they are rerouted: moving 2 units into a system
					// lowers powerUnitsLeft by 2, and a negative amount returns units.
					stats.powerUnitsLeft += -1 * howMuch;
				}
				else if (second == "f") // Firewall
				{
					float timeLeft = CheckFloat(args[2]);
					fireWallTimeLeft = timeLeft;
				}
				else if (second == "k") // kill comp
				{
					// An active firewall blocks component kills; a missing or non-positive
					// duration becomes 10 seconds.
					if (fireWallTimeLeft > 0.0f)
					{
						return;
					}

					string what = args[2];
					float factor = CheckFloat(args[3]);
					float timeLeft = 10.0f;
					if (args.Length > 4)
					{
						timeLeft = CheckFloat(args[4]);
					}
					if (timeLeft <= 0.0f)
					{
						timeLeft = 10.0f;
					}

					if (what == "e")
					{
						foreach(ctgEngine engine in engines)
						{
							engine.TempEffect(factor, timeLeft);
						}
					}
					else if (what == "w")
					{
						foreach(ctgWeapon weapon in weapons)
						{
							weapon.TempEffect(factor, timeLeft);
						}
					}
					else if (what == "s")
					{
						foreach(ctgShield shield in shields)
						{
							shield.TempEffect(factor, timeLeft);
						}
					}
					else if (what == "i")
					{
						if (HasTeleport())
						{
							foreach(ctgTeleport teleport in teleporters)
							{
								teleport.TempEffect(factor, timeLeft);
							}
						}
						if (HasWarp())
						{
							foreach(ctgWarpDrive warp in warpDrives)
							{
								warp.TempEffect(factor, timeLeft);
							}
						}
					}
					else if (what == "a")
					{
						// On owned objects whose name contains "Thing-", "a" sends "a|a|a", which
						// this object's own parser turns into DoSelfDestruct.
						if (this.name.Contains("Thing-"))
						{
							if (IControlThis())
							{
								SendData("a|a|a");
							}
						}
					}
				}
				else if (second == "tb") // this is now dedicated to tesla coils breaking engines
				{
					string what = args[2];
					if (what == "e")
					{
						foreach (ctgEngine engine in engines)
						{
							engine.TempEffect(1.0f, 5.0f);
							engine.coolDownLeft = engine.coolDown;
						}
					}
				}
				else if (second == "ebr")
				{
					// Resets every component's range boost to 1 and sets 2 on the which-th
					// component whose lowercase name matches. Example: two components named
					// "laser" with which=1 boosts the second; all others drop back to 1. The "ebs"
					// and "ebc" branches do the same for strength and cooldown.
					string what = args[2].ToLower();

					int count = 0;
					int which = 0;
					if (args.Length > 3)
					{
						which = CheckInt(args[3]);
					}
					ctgShipComponent[] all = base.GetComponentsInChildren<ctgShipComponent>();
					foreach(ctgShipComponent c in all)
					{
						c.engBoostRange = 1.0f;
						if (c.componentName.ToLower() == what)
						{
							if (count == which)
							{
								c.engBoostRange = 2.0f;
							}
							count++;
						}
					}
				}
				else if (second == "ebs")
				{
					string what = args[2].ToLower();
					
					int count = 0;
					int which = 0;
					if (args.Length > 3)
					{
						which = CheckInt(args[3]);
					}
					ctgShipComponent[] all = base.GetComponentsInChildren<ctgShipComponent>();
					foreach(ctgShipComponent c in all)
					{
						c.engBoostStrength = 1.0f;
						if (c.componentName.ToLower() == what)
						{
							if (count == which)
							{
								c.engBoostStrength = 2.0f;
							}
							count++;
						}
					}
				}
				else if (second == "ebc")
				{
					string what = args[2].ToLower();
					
					int count = 0;
					int which = 0;
					if (args.Length > 3)
					{
						which = CheckInt(args[3]);
					}
					ctgShipComponent[] all = base.GetComponentsInChildren<ctgShipComponent>();
					foreach(ctgShipComponent c in all)
					{
						c.engBoostCoolDown = 1.0f;
						if (c.componentName.ToLower() == what)
						{
							if (count == which)
							{
								c.engBoostCoolDown = 2.0f;
							}
							count++;
						}
					}
				}
				else if (second == "b")
				{
					string what = args[2];
					// "n|b|o|name" turns the permanent boost on for components with exactly that
					// name and off for all others.
					if (what == "o") // only
					{
						string comp = args[3];
						ctgShipComponent[] all = base.GetComponentsInChildren<ctgShipComponent>();
						foreach(ctgShipComponent c in all)
						{
							bool permaSet = false;
							if (c.componentName == comp)
							{
								permaSet = true;
							}
							c.SetPermaBoost(permaSet);
						}
						return;
					}				
					
					// Any other "n|b" restarts the shared boost cooldown and boosts one engine,
					// weapon or shield by index.
					int which = CheckInt(args[3]);
					stats.boostCoolDownLeft = stats.boostCoolDown;
					if (what == "e")
					{
						engines[which].Boost();
					}
					else if (what == "w")
					{
						weapons[which].Boost();
					}
					else if (what == "s")
					{
						shields[which].Boost();
					}
				}
			}
			else if (first == "c") // Scanner System
			{
				if (scanners == null)
				{
					return;
				}
				if (scanners.Length < 1)
				{
					return;
				}
				// Layout is "c|<t|a>|which|targetID"; "a" retargets and starts a scan.
				int which = CheckInt(args[2]);
				if (which >= scanners.Length || which < 0)
				{
                    return;
				}
				ctgScanner scanner = scanners [which];
				GameObject target = FindByObjectID(args[3]);

				if (second == "t")
				{
					scanner.SetTargetObject(target, false); 
				}
				if (second == "a")
				{
					scanner.SetTargetObject(target, false);
					scanner.StartScan();
				}
			}
			else if (first == "r") // Tractor
			{
				// A tractor push vector is scaled and added to the rigidbody only by the client
				// that flies the ship, and is ignored while phased.
				if (second == "v")
				{
					if (IsPhased())
					{
						return;
					}
					if (ImFlyingThisCrazyThing())
					{
						float x = CheckFloat(args[2]);
						float y = CheckFloat(args[3]);
						float z = CheckFloat(args[4]);

						Vector3 push = new Vector3(x, y, z) * tractorFactor;
						base.rigidbody.AddForce(push);
					}
					return;
				}

				if (tractors == null)
				{
					return;
				}
				if (tractors.Length < 1)
				{
					return;
				}
				// Beam commands are "r|<t|i|o>|which|targetID"; polarity -1 pulls and +1 pushes.
				int which = CheckInt(args[2]);
				if (which >= tractors.Length || which < 0)
				{
                    return;
				}
				ctgTractorBeam tractor = tractors [which];
				GameObject target = FindByObjectID(args[3]);

				if (second == "t")
				{
					tractor.SetTargetObject(target, false);
				}
				else if (second == "i")
				{
					tractor.polarity = -1.0f; // force pull
					tractor.SetTargetObject(target, false);
					tractor.EffectOn();
				}
				else if (second == "o")
				{
					tractor.polarity = 1.0f; // force push
					tractor.SetTargetObject(target, false);
					tractor.EffectOn();
				}
			}
			else if (first == "h") // Hack
			{
				if (hacks == null)
				{
					return;
				}
				if (hacks.Length < 1)
				{
					return;
				}
				int which = CheckInt(args[2]);
				if (which >= hacks.Length || which < 0)
				{
                    return;
				}
				ctgHack hack = hacks [which];
				GameObject target = FindByObjectID(args[3]);

				if (second == "t")
				{
					hack.SetTargetObject(target, false);
				}
				// A hack starts only when the target ID resolves; its fifth field says what the
				// hack does.
				if (second == "s" && target != null)
				{
					hack.what = args[4];
					hack.StartEffects(target);
				}
			}
			else if (first == "g") // Drop-A-Thing
			{
				if (dropAThings == null)
				{
					return;
				}
				if (dropAThings.Length < 1)
				{
					return;
				}
				int which = CheckInt(args[2]);
				if (which >= dropAThings.Length || which < 0)
				{
                    return;
				}
				ctgDropAThing dat = dropAThings [which];

				if (second == "s")
				{
					dat.what = args[3];
					dat.StartCoolDown();
				}
				// "g|s" starts the drop cooldown on every client, but only the master spawns the
				// object for "g|g".
				if (second == "g")
				{
					// only the server can actually do this
					if (ctgNetworkController.IsMaster())
					{
						dat.what = args[3];
						
						// The spawned thing uses the colour prefix of this object's name; later
						// checks override earlier ones and the default is "Green-".
						string prefix = "Green-";
						string objectName = this.gameObject.name;
						if (objectName.StartsWith("Ship-") || objectName.StartsWith("Human-") || objectName.StartsWith("White-"))
						{
							prefix = "Ship-";
						}
						if (objectName.StartsWith("Yellow-"))
						{
							prefix = "Yellow-";
						}
						if (objectName.StartsWith("Red-"))
						{
							prefix = "Red-";
						}
						if (objectName.StartsWith("Green-"))
						{
							prefix = "Green-";
						}
						if (objectName.StartsWith("Blue-"))
						{
							prefix = "Blue-";
						}
						if (objectName.StartsWith("Alien-"))
						{
							prefix = "Alien-";
						}

						string resource = ctgGlobalVariables.resourceThings + prefix + "Thing-" + dat.what;

						string nextObjectName = "(DAT) " + GetObjectName();
						// Picks the first free name. Example: what "mine" on ship "Alpha" tries
						// "(DAT-M0) Alpha", "(DAT-M1) Alpha" and so on; if all 100 are taken,
						// "(DAT-M99) Alpha" is used anyway. An empty what throws and the spawn is
						// abandoned.
						string firstLetter = dat.what.Substring(0, 1).ToUpper();
						for (int n = 0; n < 100; n++)
						{
							nextObjectName = "(DAT-" + firstLetter + n.ToString() + ") " + GetObjectName();
							GameObject g = FindByObjectID(nextObjectName);
							if (g == null)
							{
								break;
							}
						}

						// The thing hunts the good guys, AIEnemy and AIAlly by default, but copies
						// the find-by tag and state, override first, from this object's enabled
						// AI.
						string findByTag = ctgAI.allTheGoodGuys + "|AIEnemy|AIAlly";
						
						Vector3 offset = dat.generateOffset;

						string aiBehavior = "Default";
						ctgAI ai = this.GetComponent< ctgAI >();
						if (ai != null)
						{
							if (ai.enabled)
							{
								findByTag = ai.GetFindByTag();
								aiBehavior = ai.state.ToString();
								if (ai.stateOverride != ctgAI.State.Default)
								{
									aiBehavior = ai.stateOverride.ToString();
								}
							}
						}

						offset = dat.GenerateOffsetWithFudge();

						string deathAction = String.Empty;
						string useAction = String.Empty;
						string groupDeathAction = String.Empty;
						string despawnAction = String.Empty;

						// The JSON uses the keys that Initialize's JSON branch reads, so the
						// spawned object takes that path and becomes a spawn.
						string instance = "{ ";
						instance += "\"objectName\":\"" + ctgGameType.EncodeJSON(nextObjectName) + "\", ";
						instance += "\"findByTag\":\"" + ctgGameType.EncodeJSON(findByTag) + "\", ";
						instance += "\"aiBehavior\":\"" + ctgGameType.EncodeJSON(aiBehavior) + "\", ";
						instance += "\"pvp\":" + (!iAmNoPVP).ToString().ToLower() + ", ";
						instance += "\"currentFaction\":" + currentFaction.ToString() + ", ";
						instance += "\"createdByObjectName\":\"" + ctgGameType.EncodeJSON(GetObjectName()) + "\", ";
						instance += "\"createdByResource\":\"" + ctgGameType.EncodeJSON(originalResourceName) + "\", ";
						instance += "\"deathaction\":\"" + ctgGameType.EncodeJSON(deathAction) + "\", ";
						instance += "\"useaction\":\"" + ctgGameType.EncodeJSON(useAction) + "\", ";
						instance += "\"groupdeathaction\":\"" + ctgGameType.EncodeJSON(groupDeathAction) + "\", ";
						instance += "\"despawnaction\":\"" + ctgGameType.EncodeJSON(despawnAction) + "\" ";
						instance += " }";
						
						if (ctgGlobalVariables.IsUnityEditor())
						{
							Debug.Log(instance);
						}

						Vector3 generateVector = this.transform.TransformPoint(offset);

						// After creation the spawner also sets tag, name, faction, creator and AI
						// directly and pushes a stats update to every other player.
						GameObject o = ctgNetworkController.NetworkInstantiate(resource, instance, generateVector, this.transform.rotation, ctgNetworkController.NetworkLevels.AI, true);
						if (o != null)
						{
							o.transform.position = generateVector;
							o.transform.rotation = this.transform.rotation;
							
							o.tag = "AIEnemy";

							ctgStats os = o.GetComponent< ctgStats >();
							os.objectName = nextObjectName;
							ctgInterface oi = o.GetComponent< ctgInterface >();
							oi.currentFaction = this.currentFaction;
							oi.createdByTeam = this.GetObjectName();

							ctgAI oai = o.GetComponent< ctgAI >();
							oai.Initialize();
							oai.targetPreference = ctgAI.TargetPreference.Closest;
							oai.SetFindByTag(findByTag);
							oai.dontAttack = false;
							oai.useAIControllerTargeting = false;
							oai.targetInterface.SendStatsUpdateToAllBut(ctgNetworkController.GetPlayerName());
						}
					}
				}
			}
			else if (first == "v") // Repair Beam
			{
				if (repairBeams == null)
				{
					return;
				}
				if (repairBeams.Length < 1)
				{
					return;
				}
				int which = CheckInt(args[2]);
				if (which >= repairBeams.Length || which < 0)
				{
                    return;
				}
				ctgRepairBeam repairBeam = repairBeams [which];
				GameObject target = FindByObjectID(args[3]);

				if (second == "t")
				{
					repairBeam.SetTargetObject(target, false);
				}
				else if (second == "o")
				{
					repairBeam.SetTargetObject(target, false);
					repairBeam.EffectOn();
				}
			}
			else if (first == "m")
			{
				// "m|s|fromID|amount" is applied by the owner to its first shield when not phased;
				// any leftover goes back to fromID as "m|r|<thisID>|leftover", which that object's
				// owner adds to its own first shield.
				if (second == "s")
				{
					if (IControlThis())
					{
						if (IsPhased())
						{
							return;
						}
						
						float ffValue = CheckFloat(args[3]);
						foreach(ctgShield sShield in shields)
						{
							float leftOver = sShield.ShieldTransfer(ffValue);
							if (leftOver != 0.0f)
							{
								GameObject objectWhatGotIt = FindByObjectID(args[2]);
								ctgInterface whatGotIt = GetObjectInterface(objectWhatGotIt);
								if (whatGotIt != null)
								{
									whatGotIt.SendData("m", "r", this.stats.ObjectID(), leftOver);
								}
							}
							break;
						}
					}
					return;
				}
				else if (second == "r")
				{
					if (IControlThis())
					{
						float ffValue = CheckFloat(args[3]);
						foreach(ctgShield sShield in shields)
						{
							sShield.ShieldTransfer(ffValue);
							break;
						}
					}
				}
				// "m|t", "m|i" and "m|o" drive the shield-transfer beam like the tractor commands,
				// with the same polarity signs.
				if (shieldTransfers == null)
				{
					return;
				}
				if (shieldTransfers.Length < 1)
				{
					return;
				}
				int which = CheckInt(args[2]);
				if (which >= shieldTransfers.Length || which < 0)
				{
                    return;
				}
				ctgShieldTransfer sT = shieldTransfers [which];
				GameObject target = FindByObjectID(args[3]);

				if (second == "t")
				{
					sT.SetTargetObject(target, false);
				}
				else if (second == "i")
				{
					sT.polarity = -1.0f; // force pull
					sT.SetTargetObject(target, false);
					sT.EffectOn();
				}
				else if (second == "o")
				{
					sT.polarity = 1.0f; // force push
					sT.SetTargetObject(target, false);
					sT.EffectOn();
				}
			}
			else if (first == "p") // Phase Warp
			{
				if (teleporters == null)
				{
					return;
				}
				// Layout is "p|t|which|distance"; it sets the jump distance and then starts the
				// teleport.
				if (second == "t")
				{
					int which = CheckInt(args[2]);
					ctgTeleport teleportWarp = teleporters [which];
					teleportWarp.desiredDistance = CheckFloat(args[3]);
					teleportWarp.StartTeleport();
				}
			}
			else if (first == "k") // Cloak
			{
				if (cloaks == null)
				{
					return;
				}
				if (second == "a")
				{
					int which = CheckInt(args[2]);
					ctgCloak cloak = cloaks [which];
					cloak.EffectOn (); // initial start
				}
			}
			else if (first == "b") // Jump Warp
			{
				// do this for A.I.
				ctgAITransport xt = this.GetComponent< ctgAITransport >();
				if (xt != null)
				{
					if (second == "f")
					{
						xt.FakeWarp();
					}
					return;
				}

				if (warpDrives == null)
				{
					Debug.LogError(stats.objectName + ": No warp drive (" + second + ")");
					return;
				}

				ctgWarpDrive warp = warpDrives[0];
				if (second == "s")
				{
					warp.StartWarp();
				}
				else if (second == "j")
				{
					warp.Jump();
				}
				else if (second == "i")
				{
					warp.WarpIn();
				}
				else if (second == "f")
				{
					warp.FakeWarp();
				}
			}
			else if (first == "f") // Deflector
			{
				if (deflectors == null)
				{
					return;
				}
				if (second == "a")
				{
					int which = CheckInt(args[2]);
					ctgDeflector deflector = deflectors [which];
					deflector.EffectOn (); // initial start
				}
			}
			else if (first == "y") // Ram
			{
				if (rams== null)
				{
					return;
				}
				if (second == "a")
				{
					int which = CheckInt(args[2]);
					ctgRam ram = rams [which];
					ram.EffectOn (); // initial start
				}
			}
			else if (first == "o") // Push Force
			{
				if (pushforces == null)
				{
					return;
				}
				if (second == "a")
				{
					int which = CheckInt(args[2]);
					ctgPushForce pushforce = pushforces [which];
					pushforce.EffectOn (); // initial start
				}
			}
			else if (first == "q") // Multieffect
			{
				int which = 0;

				// "q|a|which" starts a multi-effect; "q|k" cuts the first cloak's running effect
				// to 0.01 seconds, leaving an inactive cloak alone.
				if (second == "a")
				{
					if (multieffects == null)
					{
						return;
					}

					which = CheckInt(args[2]);
					ctgMultiEffectControl multieffect = multieffects [which];
					multieffect.EffectOn (); // initial start
				}
				else if (second == "k")
				{
					if (!HasCloak())
					{
						return;
					}
					ctgCloak d = cloaks[0];
					if (d.effectTimeLeft > 0.0f)
					{
						d.effectTimeLeft = 0.01f;
					}
				}
			}
			else if (first == "d")
			{
				if (stats.indestructible)
				{
					return;
				}

				string which = args[2];
				float f = CheckFloat(args[3]);
				string fromObjectID = String.Empty;
				string whatTag = String.Empty;
				string faction = "00";

				if (args.Length > 4)
				{
					fromObjectID = args[4];
				}
				if (args.Length > 5)
				{
					whatTag = args[5];
				}
				if (args.Length > 6)
				{
					faction = args[6];
				}

				string iAmTag = GetTag();
				whatTag = TranslateTag(fromObjectID, whatTag);

				// Filter rules: NOPVP attackers cannot hurt players, players cannot hurt a NoPVP
				// object, and team players never hurt their own tag or faction. Example: attacker
				// "Team1Player" against an object with currentFaction 1 is ignored.
				if (whatTag == "NOPVPPlayer" && iAmTag.Contains("Player"))
				{
                    if (debugMessages)
                    {
                        Debug.Log("Ignored Damage from NOPVPPlayer");
                    }
                    return;
				}
				if (whatTag.Contains("Player") && iAmNoPVP)
				{
                    if (debugMessages)
                    {
                        Debug.Log("Ignored Damage because iAmNoPVP");
                    }
					return;
				}

				if (whatTag.StartsWith("Team") && whatTag.Contains("Player"))
				{
					if (whatTag == iAmTag)
					{
                        return;
					}

					int whatTeam = ctgGlobalVariables.CheckInt(whatTag.Replace("Team", string.Empty).Replace("Player", string.Empty));
					if (whatTeam == currentFaction)
					{
                        return;
					}
				}

				// Self-inflicted damage is not recorded as the last damager.
				if (fromObjectID != stats.objectName)
				{
					stats.tagOfWhatDamagedMeLast = whatTag;
					stats.lastObjectIDThatDamagedMe = fromObjectID;
				}

				string componentDamaged = String.Empty;

				if (second == "c") // maybe asteroids damage us generically
				{

				}
				else
				{
					int Modifier = -1;
					// For kind "b" the second character is the shield modifier and two characters
					// after '_' name a component. Example: "b3_W1" gives modifier 3 and component
					// "W1"; "b2_00" gives modifier 2 and no component.
					if (second.StartsWith("b"))
					{
						Modifier = CheckInt(second.Substring(1,1));

						int pos = second.IndexOf("_");
						if (pos > 0)
						{
							if (second.Length >= pos+2)
							{
								componentDamaged = second.Substring(pos+1,2);
								if (componentDamaged == "00")
								{
									componentDamaged = String.Empty;
								}
							}
						}
					}

					// While a ram or deflector mesh is visible, b, p and s damage is zeroed.
					if (second.StartsWith("b") || second.StartsWith("p") || second.StartsWith("s"))
					{
						if (HasRam() && which.StartsWith("Ram-"))
						{
							ctgRam x = rams[0];
							MeshRenderer mr = x.GetComponentInChildren< MeshRenderer >();
							if (mr != null)
							{
								if (mr.enabled)
								{
									f = 0.0f;
								}
							}
						}
						if (HasForceField())
						{
							ctgDeflector x = deflectors[0];
							MeshRenderer mr = x.GetComponentInChildren< MeshRenderer >();
							if (mr != null)
							{
								if (mr.enabled)
								{
									f = 0.0f;
								}
							}
						}
					}

					// Hits on deflector or ram parts do nothing, kind "s" skips shield absorption,
					// and a "Shield-" hit is absorbed only when the ship has exactly one shield;
					// whatever gets through continues to the component and hull steps.
					if (which.StartsWith("Deflector-"))
					{
						f = 0.0f;
					}
					else if (which.StartsWith("Ram-"))
					{
						f = 0.0f;
					}
					else if (second == "s")
					{
					}
					else if (which.StartsWith("Shield-"))
					{
						if (shields.Length == 1)
						{
							ctgShield shield = shields[0];
							
							float damageTaken = f;
							string key = String.Empty;
							f = shield.AbsorbDamage(shield.SegmentByName(which, out key), f, Modifier);
							
							if (damageTaken-f > 0.0f)
							{
								pendingShieldDamageMessage += (damageTaken-f);
								pendingShieldSegmentMessage = key.ToLower().Substring(0, 1);
							}
						}
					}
				}

				if (second != "c" && fromObjectID != stats.ObjectID())
				{
					stats.lastObjectIDThatAttackedMe = fromObjectID;
				}

				// Targeted component damage is multiplied by 4 and skips the hull. Ships whose
				// resource name has neither "-Solo" nor "-Duet" send untargeted damage ×7 to the
				// component coded in the faction field and still take hull damage. Example: 5
				// damage as "b1_E0" gives the engine 20 and the hull none.
				float preventFactor = 4.0f;
				bool usedMinimumDamageSize = false;
				if (f > 0.0f && componentDamaged == String.Empty)
				{
					if (originalResourceName.Contains("-Solo"))
					{
					}else if (originalResourceName.Contains("-Duet"))
					{
						
					}else{
						preventFactor = 7.0f;
						componentDamaged = faction;
						usedMinimumDamageSize = true;
					}
				}		
				
				if (f > 0.0f && componentDamaged != String.Empty && !stats.indestructible)
				{
					ctgShipComponent cc = GetFocusComponent(componentDamaged);
					if (cc != null)
					{
						cc.Damage(f * preventFactor);
						if (!usedMinimumDamageSize)
						{
							return;
						}
					}
				}
				
				// Hull damage is summed for the next state report; stats.Damage runs even when the
				// amount is zero.
				if (f > 0.0f)
				{
					pendingHullDamageMessage += f;
				}
				stats.Damage(f);
			}

		} 
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Maps damage codes to components: E0 first engine, S0 first shield, W0 to W2 by index, WR a
	/// random weapon (Range's upper bound is exclusive). Unknown, empty, "00" or missing parts give
	/// null.
	/// </summary>
	ctgShipComponent GetFocusComponent(string focus)
	{
		if (focus == String.Empty || focus == "00")
		{
			return null;
		}
		if (focus == "E0")
		{
			if (engines == null)
			{
				return null;
			}
			if (engines.Length <= 0)
			{
				return null;
			}
			return (ctgShipComponent) engines[0];
		}
		if (focus == "S0")
		{
			if (shields == null)
			{
				return null;
			}
			if (shields.Length <= 0)
			{
				return null;
			}
			return (ctgShipComponent) shields[0];
		}
		if (focus == "W0")
		{
			if (weapons == null)
			{
				return null;
			}
			if (weapons.Length <= 0)
			{
				return null;
			}
			return (ctgShipComponent) weapons[0];
		}
		if (focus == "W1")
		{
			if (weapons == null)
			{
				return null;
			}
			if (weapons.Length <= 1)
			{
				return null;
			}
			return (ctgShipComponent) weapons[1];
		}
		if (focus == "W2")
		{
			if (weapons == null)
			{
				return null;
			}
			if (weapons.Length <= 2)
			{
				return null;
			}
			return (ctgShipComponent) weapons[2];
		}
		if (focus == "WR") // random weapon
		{
			if (weapons == null)
			{
				return null;
			}
			if (weapons.Length <= 0)
			{
				return null;
			}
			return (ctgShipComponent) weapons[ UnityEngine.Random.Range(0, weapons.Length)];
		}
		return null;
	}

	#endregion

	#region Unity_StartUpdates
	void Start () 
	{
		if (!initialized)
		{
			Initialize();
		}
	}
	
	/// <summary>
	/// Each frame the connection state and the steering flag are refreshed, and the firewall timer
	/// is ticked down; only the owner runs periodic broadcasts and web-API keep-alives.
	/// </summary>
	void Update ()
	{
		if (!initialized)
		{
			Initialize();
		}

		isConnected = ctgNetworkController.IsConnected();

		if (netObj != null)
		{
			netObj.imFlying = ImFlyingThisCrazyThing();
		}

		fireWallTimeLeft = Mathf.Clamp(fireWallTimeLeft - Time.deltaTime, 0.0f, fireWallTime);
		
		if (IControlThis())
		{
			periodicUpdateTimeLeft = Mathf.Clamp(periodicUpdateTimeLeft - Time.deltaTime, 0.0f, periodicUpdate);
			if (periodicUpdateTimeLeft <= 0.0f)
			{
				PeriodicUpdate();
			}

			WebAPIUpdate(Time.deltaTime);
		}
	}

	/// <summary>
	/// Only the local player on a web-API map sends keep-alives.
	/// </summary>
	void WebAPIUpdate(float deltaTime)
	{
		if (this.tag != "LocalPlayer")
		{
			return;
		}
		if (currentGameType == null)
		{
			return;
		}
		if (currentGameType.map == null)
		{
			return;
		}
		if (!currentGameType.map.useWebAPI)
		{
			return;
		}

		webAPIUpdateTimeLeft = Mathf.Clamp(webAPIUpdateTimeLeft - deltaTime, 0.0f, webAPIUpdateTime);
		if (webAPIUpdateTimeLeft <= 0)
		{
			webAPIUpdateTimeLeft = webAPIUpdateTime;
			gs.WebAPI("KeepAlive", stats.objectName, this, string.Empty);
		}
	}

	/// <summary>
	/// Accepts "ex|", "targetex|" or bare "component|key|value". The component can be "all",
	/// "weapons" or an exact component name, which updates every component with that name. Example:
	/// "ex|weapons|s|+0.5" raises the strength boost of every weapon by 0.5. Before Initialize has
	/// run, allComponents is null and nothing happens.
	/// </summary>
	public void ProcessExLine(string exString)
	{
		exUsed = true;
		
		string q = exString;
		if (q.StartsWith("ex|"))
		{
			q = q.Substring(3);
		}
		else if (q.StartsWith("targetex|"))
		{
			q = q.Substring(9);
		}
		
		string[] args = q.Split('|');

		if (args.Length < 3)
		{
			return;
		}
		
		string comp = args[0];
		string what = args[1].ToLower();
		string factor = args[2];
		
		if (allComponents == null)
		{
			return;
		}
		
		if (comp.ToLower() == "all")
		{
			foreach(ctgShipComponent sc in allComponents)
			{
				ProcessLine(sc, what, factor);
			}
		}
		else if (comp.ToLower() == "weapons")
		{
			if (weapons == null)
			{
				return;
			}
			foreach(ctgShipComponent sc in weapons)
			{
				ProcessLine(sc, what, factor);
			}
		}
		else
		{
			foreach(ctgShipComponent sc in allComponents)
			{
				if (sc.componentName != comp)
				{
					continue;
				}
				ProcessLine(sc, what, factor);
			}
		}
	}

	/// <summary>
	/// Owner-only broadcast tick. Without a network system it just reschedules; outside a room it
	/// returns without resetting the timer, so Update retries every frame until a room is joined.
	/// </summary>
	void PeriodicUpdate()
	{
		if (ctgNet.networkSystem == ctgNetworkController.NetworkSystem.None)
		{
			periodicUpdateTimeLeft = periodicUpdate;
			return;
		}
		if (!ctgNet.InRoom())
		{
			return;
		}

		// BEGIN PERIODIC UPDATE SPEED CONTROL

		bool periodSend = false;
		// period100 wraps after TenSecondPeriods ticks, which also clears lastBuildString so the
		// next state string is sent even if it has not changed.
		period100++;
		if (period100 >= TenSecondPeriods)
		{
			period100 = 0;
			lastBuildString = String.Empty; // forces a refresh and resend to event chain after 10 second
		}
		periodsGoneBy++;
		// Every fourth tick forces a full resend and a state string: once a second at 0.25 s
		// ticks, every 4 seconds at 1.0 s ticks.
		if (periodsGoneBy == 4)
		{
			periodsGoneBy = 0;
			periodSend = true;
			SendStateString();
		}

		if (exUsed)
		{
			// Ex values go out every TenSecondPeriods ticks over the Internet (40 × 0.25 s = 10 s)
			// and twice as often on other network systems.
			int exWait = (int)TenSecondPeriods;
			if (ctgNet.networkSystem != ctgNetworkController.NetworkSystem.Internet)
			{
				exWait = (int)(TenSecondPeriods/2.0f);
			}
			periodEx++;
			if (periodEx >= exWait)
			{
				periodEx = 0;
				string exString = BuildExString();
				exLastUpdate = exString;
				SendEx(exString);
			}
		}

		// END PERIODIC UPDATE SPEED CONTROL

		ClearOutgoingBuffer();

		// Health, shield and component-health messages are buffered and go out together at the end
		// of the tick; each is sent when it has changed or when the tick forces a full resend.
		if (healthLastUpdate != stats.healthCurrent || periodSend)
		{
			SendData("a|h|" + stats.healthCurrent.ToString(), true);
			healthLastUpdate = stats.healthCurrent;
		}

		ctgShield doShield = GetTheShield();
		if (doShield != null)
		{
			if (doShield.shieldFrequency != shieldFreqLastUpdate || periodSend)
			{
				SendData("a|s|f|" + doShield.componentName + "|" + doShield.shieldFrequency, true);
				shieldFreqLastUpdate = doShield.shieldFrequency;
			}
			string str = doShield.SegmentHealthString();
			if (str != shieldLastUpdate || periodSend)
			{
				SendData("a|s|l|" + doShield.componentName + "|" + str, true);
				shieldLastUpdate = str;
			}
		}
		
		// Builds the "code_factor~" list that the "a|ch" handler reads, covering the first engine
		// and first shield and every weapon by index.
		string chs = String.Empty;
		ctgEngine ee = GetTheEngine();
		if (ee != null)
		{
			chs += "E0" + "_" + ee.GetDamagedFactor() + "~";
		}
		if (doShield != null)
		{
			chs += "S0" + "_" + doShield.GetDamagedFactor() + "~";
		}
		if (weapons != null && weapons.Length > 0)
		{
			for (int wp = 0; wp < weapons.Length; wp++)
			{
				ctgWeapon w = weapons[wp];
				chs += "W" + wp.ToString() + "_" + w.GetDamagedFactor() + "~";
			}
		}
		if (chs != componentHealthLastUpdate || periodSend)
		{
			componentHealthLastUpdate = chs;
			if (chs != String.Empty)
			{
				SendData("a|ch|" + chs, true);
			}
		}
		SendOutgoingBuffer();

		// If 20 ships in game, go to 1/second. Otherwise, 4/second
		periodicUpdate = 0.25f;
		TenSecondPeriods = 40.0f;
		try
		{
			if ((console != null) && (console.ObjectCount() >= 20))
			{
				periodicUpdate = 1.0f;
				TenSecondPeriods = 10.0f;
			}
		}
		catch
		{
		}

		periodicUpdateTimeLeft = periodicUpdate;
	}

	/// <summary>
	/// Three lines per component with two decimals; the shield multiplier set by "m" is not
	/// included.
	/// </summary>
	string BuildExString()
	{
		if (allComponents == null)
		{
			return String.Empty;
		}
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach(ctgShipComponent sc in allComponents)
		{
			sb.Append("ex|" + sc.componentName + "|r|" + sc.exBoostRange.ToString("0.00") + "\n");
			sb.Append("ex|" + sc.componentName + "|s|" + sc.exBoostStrength.ToString("0.00") + "\n");
			sb.Append("ex|" + sc.componentName + "|c|" + sc.exBoostCoolDown.ToString("0.00") + "\n");
		}
		return sb.ToString();
	}

	public ctgEngine GetTheEngine()
	{
		if (engines == null)
		{
			return null;
		}
		if (engines.Length <= 0)
		{
			return null;
		}
		return engines[0];
	}

	public ctgShield GetTheShield()
	{
		if (shields == null)
		{
			return null;
		}
		if (shields.Length <= 0)
		{
			return null;
		}
		return shields[0];
	}

	void FixedUpdate ()
	{
		if (!initialized)
		{
			Initialize();
		}
	}

	void LateUpdate()
	{
		if (!initialized)
		{
			Initialize();
		}
	}
	#endregion

	#region Misc
	/// <summary>
	/// Unparsable text yields 0 (and 0 for CheckInt), so malformed fields act as zero rather than
	/// failing.
	/// </summary>
	float CheckFloat(string s)
	{
		float f = 0.0f;
		float.TryParse(s, out f);
		return f;
	}

	int CheckInt(string s)
	{
		int i = 0;
		int.TryParse(s, out i);
		return i;
	}

	/// <summary>
	/// Checks the object and up to six ancestors for a ctgInterface, so hits on child colliders
	/// resolve to their ship.
	/// </summary>
	public static ctgInterface GetObjectInterface(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		
		int backOut = 7;
		GameObject current = go;
		
		for (int b = 0; b < backOut; b++)
		{
			if (current == null)
			{
				return null;
			}
			ctgInterface cti = current.GetComponent< ctgInterface >();
			if (cti != null)
			{
				return cti;
			}
			if (current.transform.parent == null)
			{
				return null;
			}
			current = current.transform.parent.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Offline, or without a PhotonView, this client counts as the owner.
	/// </summary>
	public bool IControlThis()
	{
		if (!isConnected)
		{
			return true;
		}
		if (ctgNetObj == null)
		{
			return true;
		}
		return ctgNetObj.isMine;
	}

	/// <summary>
	/// Scans every object carrying one of these tags on each call and returns the first whose
	/// ObjectID matches; objects with other tags are never found.
	/// </summary>
	public static GameObject FindByObjectID(string objectID)
	{
		string[] q = new string[] { "LocalPlayer", "AIEnemy", "AIAlly", "EnemyPlayer", "AllyPlayer", "SpaceStation", "Base", "Collectible", "PVPPlayer", "NOPVPPlayer", "Team0Player", "Team1Player", "Team2Player", "Team3Player", "Team4Player" };
		foreach(string tag in q)
		{
			GameObject[] go = GameObject.FindGameObjectsWithTag(tag);
			foreach (GameObject o in go)
			{
				ctgStats s = o.GetComponent< ctgStats >();
				if (s == null)
				{
					continue;
				}
				if (s.ObjectID() == objectID)
				{
					return o;
				}
			}
		}
		return null;
	}

	void SendToPlayer(string player, string a, string b, string c)
	{
		SendToPlayer(player, a + "|" + b + "|" + c);
	}
	void SendToPlayer(string player, string a, string b, string c, string which, int i)
	{
		SendToPlayer(player, a + "|" + b + "|" + c + "|" + which + "|" + i.ToString());
	}
	void SendToPlayer(string player, string a, string b, string c, string which, string whatever)
	{
		SendToPlayer(player, a + "|" + b + "|" + c + "|" + which + "|" + whatever);
	}
	
	void SendToPlayer(string player, string a, string b, string c, string which, float f)
	{
		SendToPlayer(player, a + "|" + b + "|" + c + "|" + which + "|" + f.ToString());
	}

	public void SendToPlayer(string player, string system, string command, float x, float y, float z)
	{
		SendToPlayer(player, system + "|" + command + "|" + x.ToString() + "|" + y.ToString() + "|" + z.ToString());
	}

	public void SendToPlayer(string player, string system, string command, float x, float y, float z, float w)
	{
		SendToPlayer(player, system + "|" + command + "|" + x.ToString() + "|" + y.ToString() + "|" + z.ToString() + "|" + w.ToString());
	}

	/// <summary>
	/// Sends to one named player through the view's RPC, or by name through the network controller
	/// when there is no view.
	/// </summary>
	void SendToPlayer(string player, string msg)
	{
		PhotonPlayer p = ctgNetworkController.FindPlayerByName(player);

		if (ctgNetObj != null)
		{
			ctgNetObj.RPC("RPCSendData", p, msg);
		}
		else
		{
			if (UniqueID != String.Empty)
			{
				ctgNet.SendRPC("RPCSendObjectMessage", player, UniqueID, msg);
			}
		}
	}

	public void SendStatsUpdateToAllBut(string player)
	{
		PhotonPlayer[] pl = ctgNetworkController.GetPlayerList();
		foreach(PhotonPlayer p in pl)
		{
			if (p.name == player)
			{
				continue;
			}
			SendStatsUpdate(p.name);
		}
	}

	/// <summary>
	/// Sends a full state snapshot to one player: name, tag, creator, faction, max health, thrust
	/// and every shield's state. Going through SendToPlayer, these bypass SendData's filters and
	/// are applied by the receiver's non-owner branches.
	/// </summary>
	public void SendStatsUpdate(string player)
	{
		// this.gameObject.tag should have already been set correctly, don't double map this translate
		string tag = GetTag();
		SendToPlayer(player, "a", "n", GetObjectName());
		SendToPlayer(player, "a", "t", tag);
		SendToPlayer(player, "a", "cbt", createdByTeam);
		SendToPlayer(player, "a", "f", currentFaction.ToString());
		SendToPlayer(player, "a", "m", stats.healthMax.ToString());
		// extra info needed for new players to camera camera nicely
		netObj.SendUpdate();
		if (engines != null && engines.Length > 0)
		{
			SendToPlayer(player, "e", "f", engines[0].GetThrustFactor().ToString());
		}
		if (shields != null)
		{
			foreach(ctgShield shield in shields)
			{
				if (shield.activated)
				{
					SendToPlayer(player, "a", "s", "a", shield.componentName, 1);
				}
				else
				{
					SendToPlayer(player, "a", "s", "a", shield.componentName, 0);
				}
				SendToPlayer(player, "a", "s", "f", shield.componentName, shield.shieldFrequency);
				SendToPlayer(player, "a", "s", "l", shield.componentName, shield.SegmentHealthString());
			}
		}

		// The AI also sends its own state when this client runs it.
		ctgAI ai = this.GetComponent< ctgAI >();
		if (ai != null)
		{
			if (ai.IControlThis() && ai.enabled)
			{
				ai.StatsUpdate();
			}
		}
	}

	public bool IsEscapePod()
	{
		if (base.name.StartsWith("Ship-EscapePod"))
		{
			return true;
		}
		return false;
	}

	void LogOurAction(string consoleName, string s)
	{
		ctgChatMessage a = new ctgChatMessage(s, Color.white, "You", Color.white, String.Empty, Color.white);
		a.consoleName = consoleName;
		if (console != null)
		{
			console.AddToConsoleLog(consoleName, a.ToHTML());
		}
	}

	void LogOurAction(string consoleName, string s, GameObject go)
	{
		if (go == null)
		{
			return;
		}
		ctgStats ctgs = go.GetComponent< ctgStats >();
		if (ctgs == null)
		{
			return;
		}
		ctgChatMessage a = new ctgChatMessage(s, Color.white, "You", Color.white, ctgs.objectName, UIHelper.TagColor(go.tag));
		a.consoleName = consoleName;
		if (console != null)
		{
			console.AddToConsoleLog(consoleName, a.ToHTML());
		}
	}

	/// <summary>
	/// A null or stats-less target still logs, using an empty name and tag.
	/// </summary>
	void LogTheirAction(string consoleName, string s, GameObject go)
	{
		string tag = String.Empty;
		string whoThisIsAbout = String.Empty;
		if (go != null)
		{
			tag = go.tag;
			ctgStats ctgs = go.GetComponent< ctgStats >();
			if (ctgs != null)
			{
				whoThisIsAbout = ctgs.objectName;
			}
		}
		try 
		{
			ctgChatMessage a = new ctgChatMessage(s, Color.white, whoThisIsAbout, UIHelper.TagColor(tag), "you", Color.white);
			a.consoleName = consoleName;
			if (console != null)
			{
				console.AddToConsoleLog(consoleName, a.ToHTML());
			}
		}
		catch 
		{ 
		}
	}

	/// <summary>
	/// True only when some shield has a positive maximum; empty shield slots do not count.
	/// </summary>
	public bool HasShields()
	{
		if (shields == null)
		{
			return false;
		}
		if (shields.Length == 0)
		{
			return false;
		}
		foreach(ctgShield shield in shields)
		{
			if (shield.shieldMax > 0.0f)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tags other than LocalPlayer and EnemyPlayer pass through. Otherwise no team gives
	/// NOPVPPlayer, a PvP team gives PVPPlayer, and games with two or more teams turn a faction of
	/// 0 or more into a team tag. Example: faction 3 with four teams gives "Team3Player".
	/// </summary>
	string TranslateTag(string teamName, string currentTag)
	{
		if (currentTag != "LocalPlayer" && currentTag != "EnemyPlayer") 
		{
			return currentTag;
		}

		ctgTeam team = ctgTeam.FindTeam(ctgNetProp, teamName);
		string whatTag = "NOPVPPlayer";
		if (team == null)
		{
			return whatTag;
		}
		if (team.pvp)
		{
			whatTag = "PVPPlayer";
		}

		if (currentGameType.numberOfTeams < 2)
		{
			return whatTag;
		}
		
		if (team.faction >= 0)
		{
			whatTag = "Team" + team.faction.ToString() + "Player";
		}
		return whatTag;
	}

	/// <summary>
	/// Substring checks on the ship type, first match wins; unrecognised types count as Solo.
	/// </summary>
	public static InterfaceType FromTeam(ctgTeam team)
	{
		string st = team.shipType.ToLower();
		if (st.Contains("solo"))
		{
			return InterfaceType.Solo;
		}
		if (st.Contains("duet"))
		{
			return InterfaceType.Duet;
		}
		if (st.Contains("trio"))
		{
			return InterfaceType.Trio;
		}
		if (st.Contains("quartet"))
		{
			return InterfaceType.Quartet;
		}
		if (st.Contains("quintet"))
		{
			return InterfaceType.Quintet;
		}
		return InterfaceType.Solo;
	}

	/// <summary>
	/// For "TeamNPlayer" tags, uses N as an index into the game's team colour list and applies that
	/// colour to the name tag and the locator arrow.
	/// </summary>
	void SetTagOverride()
	{
		if (!this.gameObject.tag.StartsWith("Team"))
		{
			return;
		}

		if (currentGameType == null)
		{
			return;
		}

		// set the locator arrow color
		string tc = this.gameObject.tag.Replace("Team", string.Empty).Replace("Player", string.Empty);
		int theTeam = ctgGlobalVariables.CheckInt(tc);
		if (currentGameType.teamColorList.Length > 0)
		{
			string hex = currentGameType.teamColorList[theTeam];
			Color col = UIHelper.HexToColor(hex);
			stats.tagColorOverride = col;
			LocatorHUD lc = GetComponent< LocatorHUD >();
			if (lc != null)
			{
				lc.SetupForArrow(col);
			}
		}
	}

	#endregion
}
