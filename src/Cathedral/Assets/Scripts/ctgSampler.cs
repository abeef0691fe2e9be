/*
 * Builds a hidden catalogue of ship prefabs at start, keyed by resource name and parented under
 * the scene's _Sampler object. SwitchSampler shows one ship at a time and RotateSelected spins it.
 * Inspector toggles run one-off reports over every loaded ship. Most reports go to the server
 * logger as pipe-separated or JSON-like text. GenerateHTML instead fills the public HTML string
 * with one stats table per race.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ctgSampler : MonoBehaviour
{
	private Dictionary<string,GameObject> samplerList;
	/// <summary>
	/// headers, raceNames, raceColors and racePrefixes are read in parallel by race index r and
	/// class index h. The key is racePrefixes[r]+headers[h], for example "Red-"+"Trio" gives
	/// "Red-Trio".
	/// </summary>
	private string[] headers = new string[]{ "Solo",
											"Duet",
											"Trio",
											"Quartet",
											"Quintet"};
	private string[] raceNames = new string[]{ "Human",
											   "Zurna",
											   "Davul",
											   "Santoor",
											   "Udu" };
	private string[] raceColors = new string[]{ "#cccccc",
												"#aaaa00",
												"#aa0000",
												"#00aa00",
												"#00cfff"};

	private string[] racePrefixes = new string[]{ "Ship-",
												  "Yellow-",
												  "Red-",
												  "Green-",
												  "Blue-"};
	private string[] whiteList = new string[]{ "Ship-Solo",
											   "Ship-Duet",
											   "Ship-Trio",
											   "Ship-Quartet",
											   "Ship-Quintet" };
	private string[] yellowList = new string[]{ "Yellow-Solo",
											    "Yellow-Duet",
											    "Yellow-Trio",
											    "Yellow-Quartet",
											    "Yellow-Quintet" };
	private string[] redList = new string[]{ "Red-Solo",
											 "Red-Duet",
											 "Red-Trio",
											 "Red-Quartet",
											 "Red-Quintet" };
	private string[] greenList = new string[]{ "Green-Solo",
											   "Green-Duet",
											   "Green-Trio",
											   "Green-Quartet",
											   "Green-Quintet" };
	private string[] blueList = new string[]{ "Blue-Solo",
											  "Blue-Duet",
											  "Blue-Trio",
											  "Blue-Quartet",
											  "Blue-Quintet" };
	private string[] alienList = new string[]{ "Alien-Solo",
		                                       "Alien-Duet",
		                                       "Alien-Trio",
		                                       "Alien-Quartet",
		                                       "Alien-Quintet",
		                                       "Alien-Sentry",
		                                       "Alien-SentryII",
		                                       "Alien-Mothership"};
	public bool genList = false;
	public bool genHTML = false;
	public bool genMountList = false;
	public bool genLightList = false;
	public bool genShieldList = false;
	public bool genComponentList = false;

	public string HTML = string.Empty;
	
	void Start()
	{
		BuildSampler();
	}

	/// <summary>
	/// Each flag is cleared before its report runs, so one tick in the inspector produces one
	/// report.
	/// </summary>
	void Update()
	{
		if (genComponentList)
		{
			genComponentList = false;
			ComponentList();
		}
		if (genList)
		{
			genList = false;
			GenerateList();
		}
		if (genHTML)
		{
			genHTML = false;
			GenerateHTML();
		}
		if (genMountList)
		{
			genMountList = false;
			GenerateMountList();
		}
		if (genLightList)
		{
			genLightList = false;
			GenerateLightList();
		}
		if (genShieldList)
		{
			genShieldList = false;
			GenerateShieldList();
		}
	}

	/// <summary>
	/// Logs one block per ship: the ship name without Unity's "(Clone)" suffix, then a
	/// type|name|range|damage|cooldown line per component.
	/// </summary>
	private void ComponentList()
	{
		StringBuilder Buffer = new StringBuilder();

		foreach (GameObject go in samplerList.Values)
		{
			Buffer.Append(go.name.Replace("(Clone)", string.Empty) + "||||\n");

			ctgShipComponent[] components = go.GetComponentsInChildren<ctgShipComponent>();

			foreach (ctgShipComponent component in components)
			{
				string type = component.GetType().ToString();
				string name = component.componentName;
				string range = component.CalculatedRange().ToString("0");
				string damage = string.Empty;
				string cooldown = component.CalculatedCoolDownInSeconds().ToString("0");

				// Types are matched by exact class name, so each case only blanks or replaces the
				// columns that don't apply to that type. The damage column holds thrust for
				// engines, shield strength for shields and force for tractor beams.
				if (type == "ctgDropAThing")
				{
					range = string.Empty;
				}

				if (type == "ctgEngine")
				{
					range = string.Empty;
					cooldown = string.Empty;
					damage = ((ctgEngine) component).thrustForce.ToString("0");
				}

				if (type == "ctgWarpDrive")
				{
					range = string.Empty;
					damage = string.Empty;
				}

				if (type == "ctgTeleport")
				{
					// A teleport's range is its last listed distance.
					float[] distances = ((ctgTeleport) component).GetDistances();
					range = distances[distances.Length - 1].ToString("0");
					damage = string.Empty;
				}

				if (type == "ctgShield")
				{
					range = string.Empty;
					cooldown = string.Empty;
					damage = ((ctgShield) component).shieldMax.ToString("0");
				}

				if (type == "ctgCloak")
				{
					range = string.Empty;
				}

				if (type == "ctgWeapon")
				{
					damage = ((ctgWeapon) component).CalculatedDamagePerSecond().ToString("0");
				}

				if (type == "ctgTractorBeam")
				{
					damage = ((ctgTractorBeam) component).force.ToString("0");
				}
				
				Buffer.Append(type + "|" + component.componentName + "|" + range + "|" + damage + "|" + cooldown + "\n");
			}

			Buffer.Append("\n");
		}

		ctgServer.Logger.Log(GetType().ToString(), Buffer.ToString());
	}

	/// <summary>
	/// Builds five race sections, each with a header coloured from raceColors and a table with one
	/// row per ship class, in header order.
	/// </summary>
	private void GenerateHTML()
	{
		StringBuilder Buffer = new StringBuilder();

		for (int r = 0; r < 5; r++)
		{
			Buffer.Append("<div class=\"AdminHeader\" style=\"color:" + raceColors[r] + ";\">" + raceNames[r] + "</div>\n");

			Buffer.Append("<table class=\"StatTable\">\n");
			Buffer.Append("<tr class=\"StatTableRow\"><td><b>Type</b></td><td><b>Hull</b></td><td><b>Engines</b></td><td><b>Shield</b></td><td><b>Weapons</b></td><td nowrap><b>Ability 1</b></td><td nowrap><b>Ability 2</b></td><td nowrap><b>Ability 3</b></td><td nowrap><b>Ability 4</b></td><td nowrap><b>Ability 5</b></td><td nowrap><b>Ability 6</b></td></tr>\n");

			for (int h = 0; h < 5; h++)
			{
				GameObject go = samplerList[racePrefixes[r] + headers[h]];
				if (go == null)
					continue;

				Buffer.Append("<tr><td><b>" + headers[h] + "</b></td>" + ShipHTML(go) + "</tr>\n");
			}

			Buffer.Append("</table>\n");
			Buffer.Append("<br>\n\n");
		}

		HTML = Buffer.ToString();
	}

	/// <summary>
	/// Returns the cells after the Type column. The Shield cell is max strength times segment
	/// count, for example "50x4". Weapons are joined by line breaks.
	/// </summary>
	private string ShipHTML(GameObject go)
	{
		string result = string.Empty;

		ctgStats stats = go.GetComponent<ctgStats>();
		result = result + "<td>" + stats.healthMax.ToString() + "</td>";

		ctgEngine engine = go.GetComponentInChildren<ctgEngine>();
		result = result + "<td>" + engine.thrustForce.ToString() + "</td>";

		ctgShield shield = go.GetComponentInChildren<ctgShield>();
		string[] shieldSegmentNames = shield.GetSegmentNames();
		result = result + "<td>" + shield.shieldMax.ToString() + "x" + shieldSegmentNames.Length.ToString() + "</td>";

		ctgInterface scriptInterface = go.GetComponent<ctgInterface>();

		string weapons = string.Empty;
		ctgWeapon[] interfaceWeapons = scriptInterface.GetWeapons();
		if (interfaceWeapons != null)
		{
			for (int i = 0; i < interfaceWeapons.Length; i++)
			{
				ctgWeapon weapon = interfaceWeapons[i];

				if (i > 0)
					weapons += "<br>";

				weapons += weapon.componentName;
			}
		}

		result = result + "<td>" + weapons + "</td>";

		string abilities = string.Empty;
		int abilityCount = 0;
		Transform weaponComponentContainer = scriptInterface.transform.FindChild("ComponentContainer");
		if (weaponComponentContainer != null)
		{
			ctgShipComponent[] components = weaponComponentContainer.GetComponentsInChildren<ctgShipComponent>();
			if (components != null)
			{
				for (int x = 0; x < components.Length; x++)
				{
					ctgShipComponent component = components[x];
					// Warp drive, shield and weapon-like components (torpedoes, lasers, cannons)
					// are left out, so the remaining components fill the Ability columns.
					if (component.componentName == "Warp Drive")
					{
						continue;
					}

					if (component.componentName == "Shield")
					{
						continue;
					}

					if (component.componentName.Contains("Torpedo"))
					{
						continue;
					}

					if (component.componentName.Contains(" Laser"))
					{
						continue;
					}

					if (component.componentName.Contains(" Cannon"))
					{
						continue;
					}

					abilities = abilities + "<td>" + component.componentName + "</td>";
					abilityCount++;
				}
			}
			ctgDropAThing dat = weaponComponentContainer.GetComponentInChildren<ctgDropAThing>();
			if (dat != null)
			{
				// Spells out what the drop component carries. For example, a thing list "A|B"
				// turns "D.A.T." into "D.A.T. (A, B)".
				abilities = abilities.Replace("D.A.T.", "D.A.T. (" + dat.thingList.Replace("|", ", ") + ")");
			}
		}

		// Pads with empty cells up to six abilities so rows line up with the six Ability headers.
		for (int j = abilityCount; j < 6; j++)
		{
			abilities += "<td></td>";
		}
		result = result + abilities;

		return result;
	}
	
	/// <summary>
	/// Logs, for each ship with a PrimaryWeapon under Weapons, a mounts entry giving the front
	/// mount's local position.
	/// </summary>
	void GenerateMountList()
	{
		string results = string.Empty;
		
		foreach (GameObject go in samplerList.Values)
		{
			Transform weaponsContainer = go.transform.FindChild("Weapons");
			if (weaponsContainer == null)
				continue;
				
			if (weaponsContainer.childCount == 0)
				continue;
				
			string result = go.name + "\n";
			
			result += "\"mounts\":[ { \"id\":\"front\", ";
			
			Transform primaryWeapon = weaponsContainer.FindChild("PrimaryWeapon");
			if (primaryWeapon == null)
				continue;
			
			Vector3 primaryWeaponPos = weaponsContainer.FindChild("PrimaryWeapon").localPosition;
			
			result += "\"position\":\"" + SmartToString(primaryWeaponPos.x) + "," + SmartToString(primaryWeaponPos.y) + "," + SmartToString(primaryWeaponPos.z) + "\"";
			
			result += " }";
			
			result += " ],\n\n";
			
			results += result;
		}
		
		ctgServer.Logger.Log(GetType().ToString(), results);
	}
	
	/// <summary>
	/// Logs the first flashing light per ship with its local position and range rounded to whole
	/// numbers and its colour as hex.
	/// </summary>
	void GenerateLightList()
	{
		string results = string.Empty;
		
		foreach (GameObject go in samplerList.Values)
		{
			FlashingLight flash = go.GetComponentInChildren<FlashingLight>();
			if (flash == null)
				continue;
				
			Light light = flash.GetComponent<Light>();
			if (light == null)
				continue;
				
			string result = go.name + "\n";
			
			result += "{ \"resourceName\":\"FlashingLight\"";
			result += ", \"position\":\"" + flash.transform.localPosition.x.ToString("0") + "," + flash.transform.localPosition.y.ToString("0") + "," + flash.transform.localPosition.z.ToString("0") + "\"";
			result += ", \"range\":" + light.range.ToString("0");
			result += ", \"color\":\"" + UIHelper.ColorToHex(light.color) + "\"";
			result += " }\n\n";
			
			results += result;
		}
		
		ctgServer.Logger.Log(GetType().ToString(), results);
	}
	
	/// <summary>
	/// Logs a shield entry per ship using the position and scale of the shield's parent container,
	/// rounded to whole numbers, with health fixed at 20.
	/// </summary>
	void GenerateShieldList()
	{
		string results = string.Empty;
		
		foreach (GameObject go in samplerList.Values)
		{
			ctgShield shield = go.GetComponentInChildren<ctgShield>();
			Transform shieldContainer = shield.transform.parent;
			
			string result = go.name.Replace("(Clone)", string.Empty);
			
			string pre = result + "\n";
			
			// Solo and other ships fall back to Shield-Full. The Mother and Transport checks come
			// last, so they override any class suffix.
			string resourceName = "Shield-Full";
			
			if (result.EndsWith("-Duet"))
				resourceName = "Shield-Two";
				
			if (result.EndsWith("-Trio"))
				resourceName = "Shield-Four";
				
			if (result.EndsWith("-Quartet"))
				resourceName = "Shield-Four";
				
			if (result.EndsWith("-Quintet"))
				resourceName = "Shield-Six";
				
			if (result.Contains("Mother"))
				resourceName = "Shield-Six";
				
			if (result.Contains("Transport"))
				resourceName = "Shield-Six";
			
			pre = pre + "{ \"resourceName\":\"" + resourceName + "\"";
			pre = pre + ", \"health\":20";
			pre = pre + ", \"position\":\"" + shieldContainer.localPosition.x.ToString("0") + "," + shieldContainer.localPosition.y.ToString("0") + "," + shieldContainer.localPosition.z.ToString("0") + "\"";
			pre = pre + ", \"scale\":\"" + shieldContainer.localScale.x.ToString("0") + "," + shieldContainer.localScale.y.ToString("0") + "," + shieldContainer.localScale.z.ToString("0") + "\"";
			pre = pre + " }\n\n";
			
			result = pre;
			
			results = results + result;
		}
		
		ctgServer.Logger.Log(GetType().ToString(), results);
	}

	/// <summary>
	/// Drops trailing zeros one decimal at a time. For example, 1.25 stays "1.25", 1.5 gives "1.50"
	/// then "1.5", and 2 gives "2".
	/// </summary>
	private string SmartToString(float f)
	{
		string result = f.ToString("0.00");
		if (!result.EndsWith("0"))
		{
			return result;
		}
		result = f.ToString("0.0");
		if (!result.EndsWith("0"))
		{
			return result;
		}
		return f.ToString("0");
	}

	/// <summary>
	/// Logs each distinct component name in sorted order, with three lines per name tagged r, s and
	/// c, each at 1.0.
	/// </summary>
	void GenerateList()
	{
		List<string> components = new List<string>();
		foreach (GameObject go in samplerList.Values)
		{
			ctgShipComponent[] cscs = go.GetComponentsInChildren<ctgShipComponent>();
			foreach (ctgShipComponent csc in cscs)
			{
				if (components.Contains(csc.componentName))
					continue;

				components.Add(csc.componentName);
			}
		}
		components.Sort();

		string result = string.Empty;
		foreach (string s in components)
		{
			result = result + s + "|r|1.0" + "\n";
			result = result + s + "|s|1.0" + "\n";
			result = result + s + "|c|1.0" + "\n";
		}

		ctgServer.Logger.Log(GetType().ToString(), result);
	}

	public void HideAllSampler()
	{
		foreach (GameObject go in samplerList.Values)
		{
			if (! go.activeSelf)
				continue;

			go.SetActive(false);
		}
	}

	/// <summary>
	/// Hides every ship, then shows the named one at a fixed viewing angle. It returns null for an
	/// empty or unknown name, leaving all ships hidden.
	/// </summary>
	public GameObject SwitchSampler(string resourceName)
	{
		HideAllSampler();

		if (resourceName == string.Empty)
			return null;

		if (! samplerList.ContainsKey(resourceName))
			return null;

		samplerList[resourceName].SetActive(true);

		samplerList[resourceName].transform.rotation = Quaternion.identity;
		samplerList[resourceName].transform.Rotate(10,-140,0);

		ctgStats stats = samplerList[resourceName].GetComponent<ctgStats>();
		if (stats != null)
		{
			stats.SamplerEngines();
		}

		return samplerList[resourceName];
	}

	/// <summary>
	/// Needs an object named _Sampler in the scene. It adds a point light 100 units up and loads
	/// the 25 white, yellow, red, green and blue ships.
	/// </summary>
	private void BuildSampler()
	{
		samplerList = new Dictionary<string, GameObject>();
		
		GameObject sampler = GameObject.Find("_Sampler");
		DontDestroyOnLoad(sampler);
		
		GameObject sampleLightGO = new GameObject("Point Light");
		sampleLightGO.transform.parent = sampler.transform;
		sampleLightGO.transform.position = new Vector3(0,100,0);
		sampleLightGO.transform.rotation = Quaternion.identity;
		
		Light sampleLight = sampleLightGO.AddComponent<Light>();
		sampleLight.range = 500;
		sampleLight.type = LightType.Point;

		foreach (string resourceName in whiteList)
		{
			AddResourceToSampler(sampler, resourceName);
		}
		
		foreach (string resourceName in yellowList)
		{
			AddResourceToSampler(sampler, resourceName);
		}
		
		foreach (string resourceName in redList)
		{
			AddResourceToSampler(sampler, resourceName);
		}
		
		foreach (string resourceName in greenList)
		{
			AddResourceToSampler(sampler, resourceName);
		}
		
		foreach (string resourceName in blueList)
		{
			AddResourceToSampler(sampler, resourceName);
		}

		// Moved after loading, so all children go with the container to x 30000.
		sampler.transform.position = new Vector3(30000,0,0);
	}

	/// <summary>
	/// Picks the Resources folder from the name prefix, with Ships/ as the default. The ship is set
	/// up in sampler mode, registered and then deactivated.
	/// </summary>
	private void AddResourceToSampler(GameObject _sampler, string resourceName)
	{
		string directory = "Ships/";
		if (resourceName.StartsWith("Blue-"))
			directory = "Blues/";
		if (resourceName.StartsWith("Red-"))
			directory = "Reds/";
		if (resourceName.StartsWith("Green-"))
			directory = "Greens/";
		if (resourceName.StartsWith("Yellow-"))
			directory = "Yellows/";
		if (resourceName.StartsWith("Alien-"))
			directory = "Aliens/";

		GameObject shipGO = (GameObject)GameObject.Instantiate(Resources.Load(directory + resourceName));
		if (shipGO == null)
			return;

		ctgStats stats = shipGO.GetComponent<ctgStats>();
		stats.SetupSamplerMode();

		shipGO.transform.parent = _sampler.transform;

		// Dictionary.Add throws on a repeated name, so each resource name may appear only once
		// across the lists.
		samplerList.Add(resourceName, shipGO);
		shipGO.SetActive(false);
	}

	/// <summary>
	/// Turns the ship 15 degrees per second about Y when called every frame.
	/// </summary>
	public void RotateSelected(string selected)
	{
		if (! samplerList.ContainsKey(selected))
			return;

		GameObject go = samplerList[selected];

		if (go != null)
		{
			go.transform.Rotate(0,Time.deltaTime * 15,0);
		}
	}
}
