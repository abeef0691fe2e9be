/*
 * Base class for one game screen. It is a plain object, not a component, and a scene controller
 * drives it through its virtual Awake/Start/Update/OnGUI/ShutDown hooks. LoadBasics fetches the
 * shared per-scene services through their static getters and clears leftover debris. Two tweens
 * share overlayAlpha: FadeIn drives it toward 0, FadeToExit drives it toward 1 and sets isExiting
 * once it reaches 1. OnGUI paints a black overlay at that alpha.
 */
using UnityEngine;

public class ctgScene
{
    // screen
    public UIHelper ctgUIHelper;
    public ctgAudioController ctgAudio;
    public ctgNetworkController ctgNet;
    public ctgNetworkProperties ctgNetProp;
    public ctgGlobalVariables ctgGlobal;
    public ctgOptions options;
    public ctgVersion version;
    public ctgGameService gs;
    public ctgUIBuilder uiBuilder;  // main ui builder
    public ctgJoystick joystick;

    /// <summary>
    /// isExiting is polled by the controller each frame; when true it loads nextScene.
    /// </summary>
    public bool initialized = false;
    public bool isExiting = false;
    public bool isReady = false;
    public bool gameOver = false;

    public string nextScene = string.Empty;
    public ctgTween fadeIn = new ctgTween();
    public ctgTween fadeOut = new ctgTween();

    /// <summary>
    /// Starts at 1 so a new scene begins fully blacked out until FadeIn lowers it.
    /// </summary>
    public float overlayAlpha = 1.0f;
    private float fadeTime = 2.0f;

    public virtual void Initialize()
    {
        // Services must be fetched before initialized is set, so subclasses can rely on the
        // references once the flag is true.
        LoadBasics();
        initialized = true;
    }
    // common to all scenes, loaded at scene creation
    public void LoadBasics()
    {
        // basics
        isExiting = false;
        version = ctgVersion.GetSceneVersion();
        ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
        ctgGlobal.BackGroundLoad();
        options = ctgOptions.GetSceneOptions();
        options.leaveRoom = false;
        ctgAudio = ctgAudioController.GetSceneAudioController();
        ctgUIHelper = UIHelper.GetSceneUIHelper();
        ctgNet = ctgNetworkController.GetSceneNetworkController();
        ctgNetProp = ctgNetworkProperties.GetSceneNetworkProperties();
        gs = ctgGameService.GetSceneGameService();
        uiBuilder = ctgUIBuilder.GetSceneUIBuilder();
        joystick = ctgJoystick.GetSceneJoyStick();

        // remove debris lying around from last game
        RemoveStaleObject();
    }
    // for some reason space debris is still sticking around
    public void RemoveStaleObject()
    {
        // Any exception during the tag search or destruction is swallowed, so LoadBasics always
        // completes.
        try
        {
            GameObject[] staleObjects = GameObject.FindGameObjectsWithTag("SpaceDebris");
            if (staleObjects == null)
                return;
            if (staleObjects.Length <= 0)
                return;
            foreach (GameObject go in staleObjects)
            {
                if (go == null)
                    continue;
                Destroy(go);
            }
        }
        catch 
        {
        }
    }

    public void FadeToExit()
    {
        overlayAlpha = fadeOut.Float(0f, fadeTime, 0.0f, 1.0f);
        // The overlay must be fully opaque before isExiting is set, so the scene switch happens
        // behind black.
        if (overlayAlpha >= 1.0f)
            isExiting = true;
    }
    public void FadeIn()
    {
        overlayAlpha = fadeIn.Float(0f, fadeTime, 1.0f, 0.0f);
    }

    public virtual void Awake()
    {
    }
    public virtual void Start()
    {
    }
    public virtual void Update()
    {
    }
    public virtual void OnGUI()
    { 
        // Skip the draw entirely once fully faded in; lower GUI.depth draws on top, so -2 places
        // the overlay above default-depth GUI, and the old depth is restored for later GUI calls.
        if (!(overlayAlpha == 0)) {
            int oldGUIDepth = GUI.depth;
            GUI.depth = -2;
            ctgUIHelper.BlackOut(overlayAlpha);
            GUI.depth = oldGUIDepth;
        }
    }
    public virtual void ShutDown()
    {        
    }
    public void Destroy(GameObject go)
    {
        Object.Destroy(go);
    }
    public GameObject Instantiate(Object obj)
    {
        // The cast throws if obj does not instantiate to a GameObject.
        return (GameObject)Object.Instantiate(obj);
    }
    public virtual void ParseData(string sender, string senderTag, string msg) { return; }
}
