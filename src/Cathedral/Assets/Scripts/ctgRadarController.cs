/*
 * Shows a miniature radar: each tracked object gets a small model, or blip, placed around this
 * object's position, with a thin vertical line down to the radar's height. Update turns the radar
 * camera on or off from display and scans the ship console's object list for new objects carrying
 * a LocatorHUD. LateUpdate moves each blip and drops blips whose target has been destroyed. OnGUI
 * draws the target's label at the blip. All three share the blip-to-target dictionary, which is
 * built during lazy initialization.
 */
using UnityEngine;
using System.Collections.Generic;

public class ctgRadarController : MonoBehaviour
{
	/// <summary>
	/// Awake, Start and Update all call CheckInitialized, so setup runs exactly once, whichever of
	/// them runs first.
	/// </summary>
	private bool initialized = false;
	private ShipConsole sc;
	private Camera cam;
	public bool display = false;

	public GameObject blip;
	/// <summary>
	/// Key is the spawned blip and value is the object it tracks. Lookups by target scan the
	/// values.
	/// </summary>
	private Dictionary<GameObject,GameObject> blipToGameObject;
	private float checkForBlipsTime = 1.0f;
	private float checkForBlipsTimeLeft = 0.0f;

	private GameObject localPlayer;
	public float radarRange = 24000;

	void Initialize()
	{		
		// Keeps the radar and its child blips alive across scene loads.
		DontDestroyOnLoad(gameObject);
				
		sc = ShipConsole.GetSceneShipConsole();
		cam = GetComponentInChildren<Camera>();

		blipToGameObject = new Dictionary<GameObject, GameObject>();

		initialized = true;
	}

	void CheckInitialized()
	{
		if (initialized)
			return;

		Initialize();
	}

	void Awake()
	{
		CheckInitialized();
	}

	void Start()
	{
		CheckInitialized();
	}

	void Update()
	{
		CheckInitialized();

		// While hidden, the radar camera is switched off and no new targets are picked up.
		// LateUpdate and OnGUI also return early.
		if (! display)
		{
			cam.enabled = false;
			return;
		}
		else
		{
			cam.enabled = true;
		}

		if (sc == null)
		{
			return;
		}

		CheckForBlips();
	}

	/// <summary>
	/// Runs every displayed frame. It adds a blip for each non-null listed object that has a
	/// LocatorHUD and is not yet tracked, so an object is never given two blips.
	/// </summary>
	private void CheckForBlips()
	{
		if (sc.fullObjectList == null)
		{
			return;
		}
		else
		{
			if (sc.fullObjectList.Count == 0)
			{
				return;
			}
		}

		for (int i = 0; i < sc.fullObjectList.Count; i++)
		{
			GameObject go = sc.fullObjectList[i];

			if (go == null)
				continue;

			LocatorHUD hud = go.GetComponent<LocatorHUD>();

			if (hud == null)
				continue;

			if (GameObjectInList(go))
			{
				continue;
			}

			AddToList(go);
		}
	}

	/// <summary>
	/// Clones the blip prefab under the radar and copies the target's mesh and rotation onto the
	/// blip's Model child. It then tints the blip white, or the tag colour, or the object's
	/// override colour when that is not white.
	/// </summary>
	private void AddToList(GameObject go)
	{
		Color color = Color.white;

		GameObject newBlip = (GameObject)GameObject.Instantiate(blip);

		ctgStats stats = go.GetComponent<ctgStats>();
		
		if (stats != null)
		{
			newBlip.name = newBlip.name + "-" + stats.objectName;

			color = UIHelper.TagColor(go.tag);

			if (stats.tagColorOverride != Color.white)
				color = stats.tagColorOverride;
		}

		newBlip.transform.parent = transform;

		Transform modelContainer = newBlip.transform.FindChild("ModelContainer");

		Transform blipChild = modelContainer.transform.FindChild("Model");
		Transform model = go.transform.FindChild("Model");
		if (model != null)
		{
			MeshRenderer blipMeshRender = model.GetComponentInChildren<MeshRenderer>();

			if (blipMeshRender != null)
			{
				MeshFilter blipMeshFilter = blipChild.GetComponent<MeshFilter>();
				MeshFilter modelMeshFilter = blipMeshRender.GetComponent<MeshFilter>();
				if (blipMeshFilter != null && modelMeshFilter != null)
				{
					blipMeshFilter.mesh = modelMeshFilter.mesh;
					float scale = 0.01f;
					// Large objects are shrunk ten times more. For example, a station with local
					// scale 500 gives a blip of 0.5 instead of 5.
					if (go.tag == "SpaceStation" || go.name.Contains("Transport") || go.name.Contains("Ring") || go.tag == "Collectible")
						scale = 0.001f;
					blipChild.localScale = blipMeshRender.transform.localScale * scale;
					blipChild.rotation = blipMeshRender.transform.rotation;
				}
			}
		}

		// Each blip gets its own material copy, so tinting one blip does not recolour the others.
		// The same material goes to every mesh and to the line.
		Material radarBlipMaterial = new Material(blipChild.GetComponent<MeshRenderer>().material);

		radarBlipMaterial.SetColor("_TintColor", color);
		radarBlipMaterial.color = color;
		MeshRenderer[] mrs = newBlip.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in mrs)
		{
			mr.material = radarBlipMaterial;
		}

		LineRenderer lineRenderer = newBlip.GetComponent<LineRenderer>();
		lineRenderer.material = radarBlipMaterial;

		blipToGameObject.Add(newBlip, go);
	}

	private bool GameObjectInList(GameObject go)
	{
		foreach (GameObject key in blipToGameObject.Keys)
		{
			GameObject value = blipToGameObject[key];

			if (value == go)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Runs after Update so blips follow targets that have already moved this frame.
	/// </summary>
	void LateUpdate()
	{
		if (! display)
			return;

		// Removal happens after the loop because changing a dictionary while enumerating its keys
		// throws.
		List<GameObject> gameObjectsToRemove = new List<GameObject>();
		foreach (GameObject  key in blipToGameObject.Keys)
		{
			GameObject value = blipToGameObject[key];

			if (value == null)
			{
				gameObjectsToRemove.Add(key);
			}
			else
			{
				UpdateBlip(key, value);
			}
		}
		if (gameObjectsToRemove.Count == 0)
		{
			return;
		}

		foreach (GameObject go in gameObjectsToRemove)
		{
			blipToGameObject.Remove(go);
			Destroy(go);
		}
	}

	private void UpdateBlip(GameObject blipRef, GameObject go)
	{
		if (go == null)
			return;

		// Falls back to the radar's own transform until an object tagged LocalPlayer is found.
		// After that the player is cached.
		Transform localPlayerTransform = transform;
		if (localPlayer == null)
		{
			localPlayer = GameObject.FindGameObjectWithTag("LocalPlayer");
		}
		if (localPlayer != null)
		{
			localPlayerTransform = localPlayer.transform; 
		}

		Vector3 vec = go.transform.position - localPlayerTransform.transform.position;

		// Beyond radarRange the blip is parked far off at z 10000 and its line is hidden, instead
		// of being destroyed.
		if (vec.magnitude > radarRange)
		{
			blipRef.transform.position = new Vector3(0,0,10000);
			LineRenderer lineRenderer = blipRef.GetComponent<LineRenderer>();
			lineRenderer.enabled = false;
			return;
		}

		// Distance is scaled into 0..1 in the player's local frame. For example, a target 12000
		// units straight ahead gives an offset of (0,0,0.5) from the radar centre.
		Vector3 target = localPlayerTransform.InverseTransformDirection(vec).normalized * (vec.magnitude / radarRange);

		blipRef.transform.position = ctgGlobalVariables.Lerp(blipRef.transform.position, target + transform.position, Time.deltaTime * 3.5f);

		Transform modelContainer = blipRef.transform.FindChild("ModelContainer");
		modelContainer.localRotation = go.transform.rotation;

		Vector3 pos = blipRef.transform.position;
		// Same point as the blip but at the radar's height. The line below runs from the blip down
		// to it.
		pos.y = transform.position.y;

		Transform plane = blipRef.transform.FindChild("Plane");
		Vector3 planePos = plane.transform.position;
		planePos.y = transform.position.y;
		plane.transform.position = planePos;

		LineRenderer lr = blipRef.GetComponent<LineRenderer>();
		lr.SetWidth(0.005f,0.005f);
		lr.enabled = true;
		lr.SetPosition(0, blipRef.transform.position);
		lr.SetPosition(1, pos);
	}

	/// <summary>
	/// Draws labels only for live targets that have ctgStats, positioned at the blip through the
	/// radar camera.
	/// </summary>
	void OnGUI()
	{
		if (! display)
			return;

		foreach (GameObject key in blipToGameObject.Keys)
		{
			GameObject value = blipToGameObject[key];
			if (value == null)
			{
				continue;
			}

			ctgStats stats = value.GetComponent<ctgStats>();
			if (stats == null)
			{
				continue;
			}

			stats.DrawLabel(key.transform.position, cam);
		}
	}
}
