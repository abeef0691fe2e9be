/*
 * Persistent controller that owns the active screen object, switches between screens by name and
 * sets up the 3D backdrop for each numbered environment. GetSceneController finds or creates one
 * instance, which Awake keeps alive across level loads. Each frame Update fades the current screen
 * in, updates it once it reports ready, and replaces it with its nextScene when it reports
 * exiting. OnGUI blacks out the view while a screen is loading, absent or not ready. SwitchOnScene
 * links named level objects once, sets sun-shaft post effects, draws the seeded universe, then
 * activates only that environment's objects and applies camera, fog and ambient settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class ctgSceneController : MonoBehaviour {

    public static bool bannerOnBotton = false;

    private string currentSceneName = string.Empty;
    private ctgScene currentScene = null;
    private ctgGlobalVariables ctgGlobal = null;
    private ctgGameService gs = null;
    private ctgUniverse universe = null;
    private UIHelper ctgUIHelper = null;
    private bool showMobileAds = false;

    /// <summary>
    /// The default "startup" matches none of the names LoadScene knows, so loading it leaves no
    /// current screen and OnGUI keeps the view black.
    /// </summary>
    public string firstScene = "startup";
    private ctgScene lastScene = null;

    private bool loadingScene = false;
    private bool loadedAssets = false;

    /// <summary>
    /// Names of level objects per environment number, resolved by LinkSceneObjects into the
    /// parallel sceneNGameObjects arrays at the same indices. The same name can appear in several
    /// lists, so one object can sit in several arrays.
    /// </summary>
    string[] scene0Objects = new string[] { "DirectionalLight", "DefaultSpawningPointContainer" };
    string[] scene1Objects = new string[] { "DefaultSpawningPointContainer" };
    string[] scene2Objects = new string[] { "DirectionalLight", "DefaultSpawningPointContainer" };
    string[] scene3Objects = new string[] { "Narucki" };
    string[] scene4Objects = new string[] { string.Empty };
    string[] scene5Objects = new string[] { "DirectionalLight", "DefaultSpawningPointContainer" };

    GameObject[] scene0GameObjects = null;
    GameObject[] scene1GameObjects = null;
    GameObject[] scene2GameObjects = null;
    GameObject[] scene3GameObjects = null;
    GameObject[] scene4GameObjects = null;
    GameObject[] scene5GameObjects = null;

    Color nebulaColor = new Color(0.58f, 0.21f, 0.25f, 1.0f);
    Color darkNebulaColor = new Color(0.50f, 0.08f, 0.11f, 1.0f);

    bool hasLinkedBefore = false;

    /// <summary>
    /// Default universe seeds indexed by environment number, used by SwitchOnScene when it is
    /// passed a zero seed.
    /// </summary>
    public int[] seeds;
    #region Creation
    // ---------------------------------------------------------------------
    // Create as needed, call DontDestroyOnLoad only during creation
    //
    public static GameObject GetSceneControllerGameObject()
    {
        return GetSceneController().gameObject;
    }
    public static ctgSceneController GetSceneController()
    {
        // Lookup order: the scene-placed object, then one created by Instantiate (which appends
        // "(Clone)"), and only if both are missing a new instance from Resources, so repeated
        // calls reuse a single controller.
        GameObject sceneController = GameObject.Find("SceneController");
        
        if (sceneController == null)
            sceneController = GameObject.Find("SceneController(Clone)");
        
        if (sceneController == null)
            sceneController = (GameObject)Instantiate(Resources.Load(ctgGlobalVariables.resourceSceneController));
        
        return sceneController.GetComponent<ctgSceneController>();
    }

    void Awake()
    {
        // Keeps the controller and its components, including the universe, alive when Unity loads
        // another level.
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        ctgServer.Logger.Log(GetType().ToString(), "Start()");

        universe = GetComponent<ctgUniverse>();

        ctgUIHelper = UIHelper.GetSceneUIHelper();
        ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
        gs = ctgGameService.GetSceneGameService();
        gs.AutoLogin();
        
        // The flag is constant true, so on mobile devices the first screen is always the main
        // menu.
        bool mainScreenMode = true;
        if(ctgGlobalVariables.IsMobileDevice() && mainScreenMode)
            firstScene = "mainMenu";

        ctgServer.Logger.Log(GetType().ToString(), "Start() Complete");
    }
    #endregion Creation
    public void LoadFirstScene()
    {
        ctgServer.Logger.Log(GetType().ToString(), "LoadFirstScene: " + firstScene);
        LoadScene(firstScene);
    }
    private void LoadScene(string sceneName)
    {
        // While set, Update skips the screen and OnGUI draws a full blackout.
        loadingScene = true;
        
        if(currentScene != null)
            currentScene.ShutDown();

        ctgServer.Logger.Log(GetType().ToString(), "LoadScene: " + sceneName);
        
        // load new scene
        if (sceneName == "mainMenu")
        {
            currentScene = new ctgMainMenu();
            ClearLeftOvers();
        }
        else if (sceneName == "gamePlay")
            currentScene = new ctgGamePlay();
        else if (sceneName == "score")
            currentScene = new ctgScore();
        else {
            // Unknown names, including an empty nextScene, leave no active screen;
            // currentSceneName keeps its previous value.
            currentScene = null;
            loadingScene = false;
            return;
        }

        // Only Start is called here; the new screen's own Start decides what else it sets up.
        currentScene.Start();
        loadingScene = false;
        currentSceneName = sceneName;

        Screen.showCursor = true;
    }
    public string GetCurrentScene()
    {
        return currentSceneName;
    }
    public void SetGameOver(string finalGameStatus)
    {
        // The status is stored in the globals even when no screen is active.
        ctgGlobal.Set("finalGameStatus", finalGameStatus);
        if (currentScene == null)
            return;
        currentScene.gameOver = true;
    }
    public void ParseData(string sender, string senderTag, string msg)
    {
        if (currentScene != null)
            currentScene.ParseData(sender, senderTag, msg);
    }
    public bool CurrentSceneIsExiting()
    {
        if (currentScene == null)
            return false;
        
        return currentScene.isExiting;
    }

    void Update()
    {

        if (!loadedAssets)
        {
            // loadedAssets is set before the async call so the "Assets" level is requested only
            // once, on the first frame it reports loadable, and is added without unloading the
            // current level.
            if (Application.CanStreamedLevelBeLoaded("Assets"))
            {
                loadedAssets = true;
                ctgServer.Logger.Log(GetType().ToString(), "LoadLevelAdditiveAsync Assets Calling...");
                Application.LoadLevelAdditiveAsync("Assets");
                ctgServer.Logger.Log(GetType().ToString(), "LoadLevelAdditiveAsync Assets Called");
            }
        }

        if (loadingScene)
            return;

        if (currentScene != null)
        {
            
            // FadeIn runs every frame, even before the screen is ready, so the overlay starts
            // clearing right away.
            currentScene.FadeIn();
            
            if (currentScene.isReady)
                currentScene.Update();
            
            if (currentScene.isExiting)
                LoadScene(currentScene.nextScene);

        }
    }
    public void ResetShipType(string s)
    {
        if (currentSceneName == "gamePlay")
            ((ctgGamePlay)currentScene).ResetShipType(s);
    }
    void OnApplicationPause(bool pause)
    {
    }
    void OnGUI()
    {
        if (loadingScene)
        {
            ctgUIHelper.BlackOut(1f);
            return;
        }

        if (currentScene == null)
        {
            ctgUIHelper.BlackOut(1f);
            return;
        }

        if (!currentScene.isReady)
        {
            ctgUIHelper.BlackOut(1f);
            return;
        }

        currentScene.OnGUI();
    }
    public void LinkSceneObjects()
    {
        // This method is being called multiple times thereby corrupting the array objects which give error
        if (hasLinkedBefore == true)
        {
            return;
        }

        // After the first call the arrays are frozen. GameObject.Find returns only active objects,
        // so anything inactive at that moment stays null and is skipped by every later activate or
        // deactivate loop. scene4Objects is not linked, so environment 4 activates no named
        // objects.
        hasLinkedBefore = true;
        int number = 0;
        number = scene0Objects.Length;
        if (scene0GameObjects == null)
        {
            scene0GameObjects = new GameObject[number];
        }

        for (int i = 0; i < number; i++)
        {
            if (scene0GameObjects[i] == null)
                scene0GameObjects[i] = GameObject.Find(scene0Objects[i]);
        }

        number = scene1Objects.Length;
        if (scene1GameObjects == null)
        {
            scene1GameObjects = new GameObject[number];
        }

        for (int i = 0; i < number; i++)
        {
            if (scene1GameObjects[i] == null)
                scene1GameObjects[i] = GameObject.Find(scene1Objects[i]);
        }

        number = scene2Objects.Length;
        if (scene2GameObjects == null)
        {
            scene2GameObjects = new GameObject[number];
        }

        for (int i = 0; i < number; i++)
        {
            if (scene2GameObjects[i] == null)
                scene2GameObjects[i] = GameObject.Find(scene2Objects[i]);
        }

        number = scene3Objects.Length;
        if (scene3GameObjects == null)
        {
            scene3GameObjects = new GameObject[number];
        }

        for (int i = 0; i < number; i++)
        {
            if (scene3GameObjects[i] == null)
                scene3GameObjects[i] = GameObject.Find(scene3Objects[i]);
        }

        number = scene5Objects.Length;
        if (scene5GameObjects == null)
        {
            scene5GameObjects = new GameObject[number];
        }

        for (int i = 0; i < number; i++)
        {
            if (scene5GameObjects[i] == null)
                scene5GameObjects[i] = GameObject.Find(scene5Objects[i]);
        }
    }
    Dictionary<string, GameObject> GetAllObjectsInScene()
    {
        Dictionary<string, GameObject> allObjectsInScene = new Dictionary<string, GameObject>();
        // Unlike GameObject.Find this also returns inactive objects and assets; the hide-flag test
        // drops asset and internal objects. Only the first object per name is kept in the
        // dictionary.
        Object[] objects = Resources.FindObjectsOfTypeAll(typeof(GameObject));

        foreach (var o in objects)
        {
            GameObject go = (GameObject)o;
            
            // skip assets and internal objects
            if (go.hideFlags == HideFlags.NotEditable || go.hideFlags == HideFlags.HideAndDontSave)
                continue;

            // find our scene objects
            bool hasObject = false;
            for (int n = 0; n < scene0Objects.Length; n++) {
                if (scene0Objects[n] == go.name)
                    hasObject = true;
            }
            for (int n = 0; n < scene1Objects.Length; n++) {
                if (scene1Objects[n] == go.name)
                    hasObject = true;
            }
            for (int n = 0; n < scene2Objects.Length; n++) {
                if (scene2Objects[n] == go.name)
                    hasObject = true;
            }
            for (int n = 0; n < scene3Objects.Length; n++) {
                if (scene3Objects[n] == go.name)
                    hasObject = true;
            }
            for (int n = 0; n < scene5Objects.Length; n++) {
                if (scene5Objects[n] == go.name)
                    hasObject = true;
            }

            if (hasObject && !allObjectsInScene.ContainsKey(go.name))
            {
                ctgServer.Logger.Log(GetType().ToString(), "Adding: " + go.name);
                allObjectsInScene.Add(go.name, go);
            }
        }
        return allObjectsInScene;
    }

    public void PostEffects(int sceneNumber)
    {
        GameObject gObj;
        //main camera
        gObj = GameObject.FindGameObjectWithTag("MainCamera");
        if (gObj == null) return;

        //is SunShafts script found attached to it?
        SunShafts sc = gObj.GetComponent<SunShafts>();
        if (sc == null) return;

        // Environments 0 and 1 aim the shafts at a named object, falling back to a tagged one, and
        // return without changes if neither exists. Environments 2 to 5 clear the sun transform,
        // and any other number leaves the effect as it was.
        if (sceneNumber == 0)
        {
            gObj = GameObject.Find("SunPrefabSimple");
            if (gObj == null)
                gObj = GameObject.FindGameObjectWithTag("Sun");

            if (gObj == null) return;

            sc.sunTransform = gObj.transform;
            sc.sunColor = new Color(0.05f, 0.13f, 0.27f, 1.0f);
        }
        else if (sceneNumber == 1)
        {
            gObj = GameObject.Find("SpaceAnomoly");
            if (gObj == null)
                gObj = GameObject.FindGameObjectWithTag("SpaceStation");

            if (gObj == null) return;

            sc.sunTransform = gObj.transform;
            sc.sunColor = darkNebulaColor;
        }
        else if (sceneNumber == 2)
        {
            sc.sunTransform = null;
        }
        else if (sceneNumber == 3)
        {
            sc.sunTransform = null;
        }
        else if (sceneNumber == 4)
        {
            sc.sunTransform = null;
        }
        else if (sceneNumber == 5)
        {
            sc.sunTransform = null;
        }
    }

    public void SwitchOnScene(int sceneNumber, int universeSeed, int asteroidSeed, Color ambientLight)
    {
        int n = 0;

        // Linking must come first, because the deactivate and activate loops below index the
        // linked arrays.
        LinkSceneObjects();

        // PostEffects and the seed lookup both use the number before it is clamped to 5 further
        // down.
        PostEffects(sceneNumber);

        // display the universe
        bool includeSun = true;
        if (sceneNumber == 4)
            includeSun = false;

        // A zero seed picks the environment default, for example SwitchOnScene(2, 0, ...) draws
        // seeds[2]. Negative environments keep seed 0.
        if (universeSeed == 0 && sceneNumber >= 0)
            universeSeed = seeds[sceneNumber];

        universe.DisplayWithSeed(universeSeed, includeSun);

        if (asteroidSeed != 0)
            universe.DisplayAsteroids(asteroidSeed);

        // Depth-only clearing lets the universe drawing show through; environment 3 switches to
        // solid colour inside SetupFog.
        if (Camera.main != null)
            Camera.main.clearFlags = CameraClearFlags.Depth;

        // Negative numbers show a bare environment: everything is turned off, then only the first
        // environment-0 object (the "DirectionalLight" entry) is re-activated and its Light is
        // enabled.
        if (sceneNumber < 0)
        {
            DeativateAllSceneObjects();

            if (Camera.main != null)
                Camera.main.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            RenderSettings.fog = false;
            RenderSettings.ambientLight = ambientLight;

            if (scene0GameObjects[0] != null) scene0GameObjects[0].SetActive(true);
            GameObject lightObject = GameObject.Find("DirectionalLight");
            if (lightObject != null)
                lightObject.GetComponent<Light>().enabled = true;


            return;
        }
        if (sceneNumber > 5)
            sceneNumber = 5;

        if (sceneNumber == 0)
        {
            DeativateAllSceneObjects("|Asteroid Field|Asteroid Field Combined|");
            for (n = 0; n < scene0Objects.Length; n++)
            {
                GameObject go = scene0GameObjects[n];
                if (go != null) go.SetActive(true);
            }
            if (Camera.main != null)
                Camera.main.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            RenderSettings.fog = false;
            RenderSettings.ambientLight = ambientLight;
        }
        else if (sceneNumber == 1)
        {
            // Deactivate-all followed by activating this list means an object shared between
            // lists, such as the spawning-point container, stays on if it belongs to the target
            // environment.
            DeativateAllSceneObjects();

            for (n = 0; n < scene1Objects.Length; n++)
            {
                GameObject go = scene1GameObjects[n];
                if (go != null) go.SetActive(true);
            }
            if (Camera.main != null)
                Camera.main.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            RenderSettings.fog = false;
            RenderSettings.ambientLight = ambientLight;
        }
        else if (sceneNumber == 2)
        {
            DeativateAllSceneObjects();
            for (n = 0; n < scene2Objects.Length; n++)
            {
                GameObject go = scene2GameObjects[n];
                if (go != null) go.SetActive(true);
            }
            if (Camera.main != null)
                Camera.main.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

            RenderSettings.fog = false;
            RenderSettings.ambientLight = ambientLight;
        }
        else if (sceneNumber == 3)
        {
            DeativateAllSceneObjects();
            for (n = 0; n < scene3Objects.Length; n++)
            {
                GameObject go = scene3GameObjects[n];
                if (go != null) go.SetActive(true);
            }
            if (Camera.main != null)
            {
                Camera.main.backgroundColor = new Color(0f, 0f, 0f, 0.0f);
                // Environment 3 moves the camera to a fixed position with no rotation before
                // fogging the view.
                Camera.main.transform.position = new Vector3(0f, -20000.0f, -500.0f);
                Camera.main.transform.rotation = Quaternion.identity;
            }
            RenderSettings.fog = false;
            SetupFog(Color.black, 6000f);

            // Set after SetupFog so the caller's ambient light replaces the grey that SetupFog
            // applies.
            RenderSettings.ambientLight = ambientLight;
        }
        else if (sceneNumber == 4)
        {
            // No named objects are activated here, and the universe was drawn without its sun.
            DeativateAllSceneObjects();
            if (Camera.main != null)
                Camera.main.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            RenderSettings.fog = false;
            RenderSettings.ambientLight = ambientLight;
        }
        else if (sceneNumber == 5)
        {
            DeativateAllSceneObjects();
            for (n = 0; n < scene5Objects.Length; n++)
            {
                GameObject go = scene5GameObjects[n];
                if (go != null) go.SetActive(true);
            }

            if (Camera.main != null)
                Camera.main.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

            RenderSettings.fog = false;
            RenderSettings.ambientLight = ambientLight;
        }
    }
    void DeativateAllSceneObjects()
    {
        DeativateAllSceneObjects(string.Empty);
    }
    /// <summary>
    /// Relies on LinkSceneObjects having allocated the arrays; scene 4 has none and is not visited.
    /// </summary>
    void DeativateAllSceneObjects(string exceptionList)
    {
        int n;
        for (n = 0; n < scene0Objects.Length; n++)
        {
            GameObject go = scene0GameObjects[n];
            if (go != null) go.SetActive(false);
        }

        for (n = 0; n < scene1Objects.Length; n++)
        {
            GameObject go = scene1GameObjects[n];
            if (go != null) go.SetActive(false);
        }

        for (n = 0; n < scene2Objects.Length; n++)
        {
            GameObject go = scene2GameObjects[n];
            if (go != null) go.SetActive(false);
        }

        for (n = 0; n < scene3Objects.Length; n++)
        {
            GameObject go = scene3GameObjects[n];
            if (go != null) go.SetActive(false);
        }
        
        for (n = 0; n < scene5Objects.Length; n++)
        {
            GameObject go = scene5GameObjects[n];
            if (go != null) go.SetActive(false);
        }
    }
    void ClearLeftOvers()
    {
    }
    void ClearByTag(string tagToFind)
    {
        // Destroys every active object carrying the tag; the destruction itself takes place at the
        // end of the frame.
        GameObject[] foundObjects = GameObject.FindGameObjectsWithTag(tagToFind);
        if (foundObjects != null && foundObjects.Length > 0)
        {
            for (int index = 0; index < foundObjects.Length; index++)
            {
                GameObject go = foundObjects[index];
                if (go != null)
                    Destroy(go);
            }
        }
    }
    /// <summary>
    /// Requires a main camera. The solid background matches the fog colour, so geometry fades into
    /// it between 0 and distance units. fogDensity does not affect linear fog, and ambient light is
    /// set to a dim grey that callers may override.
    /// </summary>
    void SetupFog(Color fogColor, float distance)
    {
        Camera.main.backgroundColor = fogColor;
        Camera.main.clearFlags = CameraClearFlags.Color;
        RenderSettings.fog = true;
        RenderSettings.ambientLight = new Color(0.1f, 0.1f, 0.1f, 1.0f);
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogDensity = 1.0f;
        RenderSettings.fogStartDistance = 0f;
        RenderSettings.fogEndDistance = distance;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fog = true;
    }
}
