/*
 * Reads a ship definition from a parsed JSON dictionary and applies it to a ship GameObject. The
 * constructor reads the ship-wide stats first. It then fills a list of mount points and a list of
 * per-component settings. AddComponents uses those lists to build mount objects, a center trigger,
 * a component container and one prefab per setting, and copies each setting's values onto the ship
 * component inside that prefab. Apply separately copies mass, hull, auto-heal, engine values and
 * the ship-level shield value onto the Rigidbody, ctgStats and ctgInterface found on the object.
 * AddComponents only reads the parsed settings and does not change them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ctgConfig
{
	public string               id = string.Empty;
	/// <summary>
	/// Raw value of the "consoles" key, handed unchanged to ctgInterface.consoleList by Apply.
	/// </summary>
	public string               consoleList = string.Empty;

	private float               hull;
	private float               autoHeal;
	private float               shieldMax;
	/// <summary>
	/// The constructor always overwrites this with the parsed "mass" value. A zero or negative
	/// result is only logged, and Apply still writes it to the Rigidbody.
	/// </summary>
	private float               mass = 1;
	private float               thrust;
	private float               rotate;
	private float               roll;

	/// <summary>
	/// Given to each shield component as its freqChangeMultiplier in AddComponents. The constructor
	/// turns a parsed value of exactly zero into 1.0 and keeps negative values.
	/// </summary>
	private float               modulateMultiplier = 1.0f;

	/// <summary>
	/// One entry per "components" item. Built by ParseComponents and walked in order by
	/// AddComponents.
	/// </summary>
	private List<ctgComponentSetting> componentSettings;
	private List<ctgMount> 		mountList;

	//############################################################
    public ctgConfig(Dictionary<string, object> configDict)
    {
		id				= ctgGameType.GetString(configDict, "id");
		consoleList		= ctgGameType.GetString(configDict, "consoles");
		
		hull			= ctgGameType.GetFloat(configDict, "hull");
		// The default of -1 means "not given". Apply only overwrites the shield's max when this is
		// zero or more.
		shieldMax		= ctgGameType.GetFloat(configDict, "shield", -1f);
		autoHeal		= ctgGameType.GetFloat(configDict, "autoHeal");
		
		mass			= ctgGameType.GetFloat(configDict, "mass");
		thrust			= ctgGameType.GetFloat(configDict, "thrust");
		rotate  		= ctgGameType.GetFloat(configDict, "rotate");
		roll   	 		= ctgGameType.GetFloat(configDict, "roll");

		if (mass <= 0)
		{
			Debug.LogError("Mass is zero!");
		}

		modulateMultiplier = ctgGameType.GetFloat(configDict, "modulateMultiplier");
		if (modulateMultiplier == 0)
		{
			modulateMultiplier = 1.0f;
		}
		
		ParseMounts(configDict);
		ParseComponents(configDict);
    }

	//############################################################
    private void ParseMounts(Dictionary<string, object> configDict)
    {
		// The list is created before the early returns, so it exists but stays empty when "mounts"
		// is missing or has no entries.
		mountList = new List<ctgMount>();
		
		var list = ctgGameType.GetList(configDict, "mounts");
		
		if (list == null)
			return;
		
		if (list.Count <= 0)
			return;
		
		for (int i = 0; i < list.Count; i++)
		{
			Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(list[i]);
			
			ctgMount mount 		= new ctgMount();
			mount.id 			= ctgGameType.GetString(dict, "id");
			
			string pos			= ctgGameType.GetString(dict, "position");
			string rot			= ctgGameType.GetString(dict, "rotation");
			
			// Mount position and rotation are stored as local values. AddMounts later assigns them
			// to the instantiated "Mount" prefab.
			mount.localPosition = ctgGameType.ParsePosition(pos, true);
			mount.localRotation = ctgGameType.ParseRotation(rot, true);
			
			mountList.Add(mount);
		}
    }

	//############################################################
    private void ParseComponents(Dictionary<string, object> configDict)
    {
		// Created before the early returns, so AddComponents can iterate it without a null check
		// even when "components" is absent.
		componentSettings = new List<ctgComponentSetting>();
		
		var list = ctgGameType.GetList(configDict, "components");
		
		if (list == null)
			return;
		
		if (list.Count <= 0)
			return;
		
		for (int i = 0; i < list.Count; i++)
		{
			Dictionary<string, object> dict = ctgGlobalVariables.GetDictionaryFromJsonObject(list[i]);
			
			ctgComponentSetting setting = new ctgComponentSetting();
			
			setting.resourceName			= ctgGameType.GetString(dict, "resourceName").Trim();
			setting.name	    			= ctgGameType.GetString(dict, "name").Trim();

			// Lowercased here so AddComponents can compare it against "captain", "helm" and the
			// other console names without regard to case.
			setting.console    	  			= ctgGameType.GetString(dict, "console").Trim().ToLower();
			setting.index		    		= ctgGameType.GetInt(dict, "index");

			// Negative indices are clamped to 0. Positive values are kept as given.
			if (setting.index < 0)
			{
				setting.index = 0;
			}

			// Falls back to the lowercased resource name. For example, resourceName "WeaponBeam"
			// with no "name" key gives "weaponbeam".
			if (setting.name == string.Empty)
			{
				setting.name = setting.resourceName.ToLower();
			}

			setting.mount	    			= ctgGameType.GetString(dict, "mount").Trim();
			setting.mountCycle				= ctgGameType.GetBool(dict, "mountCycle", false);

			setting.range					= ctgGameType.GetFloat(dict, "range", 1f);
			setting.strength				= ctgGameType.GetFloat(dict, "strength", 1f);
			setting.cooldown				= ctgGameType.GetFloat(dict, "cooldown", 1f);

			setting.dps						= ctgGameType.GetFloat		(dict, "dps"			, 1f);
			setting.duration				= ctgGameType.GetFloat		(dict, "duration"		, 1f);
			// Health defaults to 0. For shield components AddComponents uses it as the shield's
			// maximum.
			setting.health					= ctgGameType.GetFloat		(dict, "health"			, 0f);
			// Arc and lock time default to -1 as "unset" markers. AddComponents only applies each
			// one when it is zero or more.
			setting.arc						= ctgGameType.GetFloat		(dict, "arc"			, -1f);
			setting.timeForLock				= ctgGameType.GetFloat		(dict, "timeForLock"	, -1f);
			setting.color					= ctgGameType.GetString		(dict, "color"			).Trim();

			setting.subList					= ctgGameType.GetString		(dict, "subList"		).Trim();
			setting.dpsSubList				= ctgGameType.GetString		(dict, "dpsSubList"		).Trim();
			setting.cooldownSubList			= ctgGameType.GetString		(dict, "cooldownSubList").Trim();

			string pos						= ctgGameType.GetString		(dict, "position").Trim();
		
			// Position, rotation and scale are only parsed when a string is present. Otherwise the
			// setting keeps its own default, and AddComponents then leaves the prefab's transform
			// value alone when that default matches zero, identity or one.
			if (pos != string.Empty)
			{
				setting.position		= ctgGameType.ParsePosition(pos, true);
			}
			
			string rot						= ctgGameType.GetString		(dict, "rotation").Trim();
			
			if (rot != string.Empty)
			{
				setting.rotation		= ctgGameType.ParseRotation(rot, true);			
			}
			
			string scl						= ctgGameType.GetString		(dict, "scale").Trim();
			
			if (scl != string.Empty)
			{
				// Scale is read with ParsePosition, the same vector parser used for positions.
				setting.scale			= ctgGameType.ParsePosition(scl, true);			
			}
			
			componentSettings.Add(setting);
		}
    }

	//############################################################
	public void AddComponents(GameObject go)
	{
		// Holds one transform per mount in mountList order, or null when there are no mounts. It
		// is passed to every ship component's mount setup.
		Transform[] mountList		= AddMounts(go);
		
		// First check for the center trigger
		Transform centerTrigger		= go.FindTransform("CenterTrigger");
		// The center trigger is added only when the lookup finds none, so calling this again on
		// the same object does not create a second one.
		if (centerTrigger == null)
		{
			AddResource(go.transform, "CenterTrigger");
		}
		
		// if the ship component container object doesn't exist
		// then add it.
		Transform container			= go.transform.FindChild("ComponentContainer");
		
		// An existing container is reused, so repeated calls add further components to the same
		// parent.
		if (container == null)
		{
			container	= AddResource(go.transform, "ComponentContainer").transform;
		}
		
		// Counts only prefabs that were actually instantiated, so skipped or failed settings do
		// not use up a number.
		int objCount		  		= 0;
		
		foreach(ctgComponentSetting setting in componentSettings)
		{
			// A setting without a resource name creates no object at all.
			if (setting.resourceName == string.Empty)
			{
				continue;
			}
			
			// first add the resource prefab...
			
			GameObject resource = AddResource(container, setting.resourceName);
			
			if (resource == null)
			{
				continue;
			}
			
			if (setting.position != Vector3.zero)
			{
				resource.transform.localPosition	= setting.position;
			}
			
			if (setting.rotation != Quaternion.identity)
			{
				resource.transform.localRotation	= setting.rotation;
			}
			
			if (setting.scale != Vector3.one)
			{
				resource.transform.localScale		= setting.scale;
			}
			
			// Pads the counter to at least two digits so names sort in creation order: 3 gives
			// "03-Shield", 12 gives "12-Shield", and 100 stays "100-Shield".
			string num		 = objCount.ToString();
			if (num.Length <= 1)
			{
				num		= "0"+num;
			}
			
			resource.name	= num+"-"+resource.name;
			
			objCount++;
			
			
			// Special case for warp flash...
			if (resource.name.Contains("FlashingLight"))
			{
				// Flashing-light prefabs get only a light range and an optional hex color. Any
				// exception while doing this is swallowed, so one bad color string does not stop
				// the remaining components.
				try
				{
					Light light  = resource.GetComponent<Light>();
					if (light != null)
					{
						light.range		= setting.range;
						
						if (setting.color != string.Empty)
						{
							light.color = UIHelper.HexToColor(setting.color);
						}
					}
					else
					{
						ctgServer.Logger.Log(GetType().ToString(), "No Light Found!");
					}
				}
				catch {}
			}
			else
			{
			
				// Searches the prefab and its children. A prefab without a ctgShipComponent keeps
				// just its transform and name changes.
				ctgShipComponent shipComponent = resource.GetComponentInChildren<ctgShipComponent>();
				
				if (shipComponent == null)
				{
					continue;
				}
				
				// Set the shield max now
				if (shipComponent.componentName == "Shield")
				{
					ctgShield shield		= (ctgShield)shipComponent;
					shield.shieldMax		= setting.health;
					shield.freqChangeMultiplier = modulateMultiplier;
					shield.SetHealth();
				}
				
				// Only these two resource names are treated as weapons. The projectile list is
				// always replaced, even by an empty string, while the cooldown and DPS sub-lists
				// are replaced only when given.
				if (setting.resourceName == "WeaponCannon" || setting.resourceName == "WeaponMulti")
				{
					ctgWeapon weapon		= (ctgWeapon)shipComponent;
					
					weapon.projectileList	= setting.subList;
					
					if (setting.cooldownSubList != string.Empty)
					{
						weapon.projectileCoolDown = setting.cooldownSubList;
					}
					
					if (setting.dpsSubList != string.Empty)
					{
						weapon.projectileDPS = setting.dpsSubList;
					}	
				}
				
				
				// Range, strength, DPS and cooldown are written to every component, so the
				// defaults of 1 apply whenever the config omits them.
				shipComponent.configRange = setting.range;
				shipComponent.configStrength = setting.strength;
				shipComponent.dps = setting.dps;
				
				// Duration is used only for the beam weapon resource.
				if (setting.resourceName == "WeaponBeam")
				{
					shipComponent.effectTime = setting.duration;	
				}
				
				shipComponent.configCoolDown = setting.cooldown;
				
				if (setting.arc >= 0.0f)
				{
					shipComponent.firingArc = setting.arc;
				}
				
				// Giving any lock time of zero or more also switches auto lock-on on.
				if (setting.timeForLock >= 0.0f)
				{
					shipComponent.timeForLock  = setting.timeForLock;
					shipComponent.autoLockOn   = true;
				}
				
				// A console value that matches none of the five names leaves the prefab's own
				// consoleType unchanged.
				if (setting.console == "captain")
				{
					shipComponent.consoleType = ctgShipComponent.ConsoleType.Captain;
				}
				
				if (setting.console == "helm")
				{
					shipComponent.consoleType = ctgShipComponent.ConsoleType.Helm;
				}
				
				if (setting.console == "tactical")
				{
					shipComponent.consoleType = ctgShipComponent.ConsoleType.Tactical;
				}
				
				if (setting.console == "engineering")
				{
					shipComponent.consoleType = ctgShipComponent.ConsoleType.Engineering;
				}
				
				if (setting.console == "science")
				{
					shipComponent.consoleType = ctgShipComponent.ConsoleType.Science;
				}
				
				//  Set up the mounts...
				shipComponent.SetupMountsFromConfig(setting.mount, mountList, setting.mountCycle);
			}
		
		}
	}

	//############################################################
	public Transform[] AddMounts(GameObject go)
	{
		// Returns null rather than an empty array when there are no mounts. Otherwise it creates
		// one "Mount" prefab per entry, named "mount-" plus the entry's id.
		if (mountList == null)
			return null;
		
		if (mountList.Count <= 0)
			return null;
		
		Transform[] transformList = new Transform[mountList.Count];
		
		for (int i = 0; i < mountList.Count; i++)
		{
			ctgMount mount = mountList[i];
			
			GameObject mountPrefab				= AddResource(go.transform, "Mount");
			mountPrefab.transform.localPosition = mount.localPosition;
			mountPrefab.transform.localRotation = mount.localRotation;
			mountPrefab.transform.localScale	= Vector3.one;
			mountPrefab.name					= "mount-"+mount.id;

			transformList[i]					= mountPrefab.transform;
		}
		
		return transformList;
	}

	//############################################################
	private GameObject AddResource(Transform t, string s)
	{
		// Backslashes become forward slashes, and a bare name is looked up under "Components/".
		// For example, "Shield" becomes "Components/Shield", while "Ships\Mount" becomes
		// "Ships/Mount" and gets no prefix.
		string pName	= s.Replace("\\", "/");
		
		if (!pName.Contains("/"))
		{
			pName		= "Components/"+pName;
		}
		
		try
		{
			// If the resource cannot be loaded or is not a GameObject, the exception is caught
			// below, logged with the requested name, and the method returns null.
			GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(pName), Vector3.zero, Quaternion.identity);
			// The prefab is parented first and then reset to the parent's origin. Callers apply
			// any configured offsets afterwards.
			prefab.transform.parent   	  = t;
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localRotation = Quaternion.identity;
			// Strips Unity's "(Clone)" suffix so later name checks and the numbered prefixes work
			// on the prefab's own name.
			prefab.name					  = prefab.name.Replace("(Clone)", string.Empty).Trim();
			
			return prefab;
		}
		catch
		{
			Debug.LogError("Could not load resource: "+s);
		}
		
		return null;
	}

	//############################################################
	public void Apply(GameObject go)
	{
		// Each target component is optional. A missing Rigidbody or ctgStats only skips its own
		// values.
		Rigidbody rb		= go.GetComponent<Rigidbody>();
		
		if (rb != null)
		{
			rb.mass 		= this.mass;
		}
		
		ctgStats stats		= go.GetComponent<ctgStats>();
		
		if (stats != null)
		{
			stats.healthMax 			= this.hull;
			// Current health is reset to the full hull value along with the maximum.
			stats.healthCurrent 		= this.hull;
			stats.autoHeal 				= this.autoHeal;
		}
			
		ctgInterface inter  = go.GetComponent<ctgInterface>();
		
		// Without a ctgInterface, the console list, engine values and shield value are all left
		// unapplied.
		if (inter == null)
			return;

		inter.consoleList = consoleList;		
		
		ctgEngine[] engines = inter.GetEngines();
		
		// Only the first engine returned by the interface gets thrust, rotation and roll.
		if (engines != null && engines.Length > 0)
		{
			engines[0].thrustForce	= this.thrust;
			engines[0].rotateSpeed	= this.rotate;
			engines[0].rollFactor	= this.roll;
		}
		
		if (shieldMax >= 0.0f)
		{
			ctgShield shield = inter.GetTheShield();
			if (shield != null)
			{
				shield.shieldMax = shieldMax;
			}
		}
	}
}


/// <summary>
/// A single mount point parsed from "mounts". AddMounts turns each one into a positioned "Mount"
/// object.
/// </summary>
public class ctgMount
{
	public string				id;
	public Vector3				localPosition;
	public Quaternion			localRotation;
}
