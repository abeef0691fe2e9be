using UnityEngine;

public class dalvevikScene
{
    // screen
    public UIHelper dalvevikUIHelper;
    public dalvevikAudioController dalvevikAudio;
    public dalvevikNetworkController dalvevikNet;
    public dalvevikNetworkProperties dalvevikNetProp;
    public dalvevikGlobalVariables dalvevikGlobal;
    public dalvevikOptions options;
    public dalvevikVersion version;
    public dalvevikGameService gs;
    public dalvevikUIBuilder uiBuilder;  // main ui builder
    public dalvevikJoystick joystick;

    public bool initialized = false;
    public bool isExiting = false;
    public bool isReady = false;
    public bool gameOver = false;

    public string nextScene = string.Empty;
    public dalvevikTween fadeIn = new dalvevikTween();
    public dalvevikTween fadeOut = new dalvevikTween();

    public float overlayAlpha = 1.0f;
    private float fadeTime = 2.0f;

    public virtual void Initialize()
    {
        LoadBasics();
        initialized = true;
    }
    // common to all scenes, loaded at scene creation
    public void LoadBasics()
    {
        // basics
        isExiting = false;
        version = dalvevikVersion.GetSceneVersion();
        dalvevikGlobal = dalvevikGlobalVariables.GetSceneGlobalVariables();
        dalvevikGlobal.BackGroundLoad();
        options = dalvevikOptions.GetSceneOptions();
        options.leaveRoom = false;
        dalvevikAudio = dalvevikAudioController.GetSceneAudioController();
        dalvevikUIHelper = UIHelper.GetSceneUIHelper();
        dalvevikNet = dalvevikNetworkController.GetSceneNetworkController();
        dalvevikNetProp = dalvevikNetworkProperties.GetSceneNetworkProperties();
        gs = dalvevikGameService.GetSceneGameService();
        uiBuilder = dalvevikUIBuilder.GetSceneUIBuilder();
        joystick = dalvevikJoystick.GetSceneJoyStick();

        // remove debris lying around from last game
        RemoveStaleObject();
    }
    // for some reason space debris is still sticking around
    public void RemoveStaleObject()
    {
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
        if (!(overlayAlpha == 0)) {
            int oldGUIDepth = GUI.depth;
            GUI.depth = -2;
            dalvevikUIHelper.BlackOut(overlayAlpha);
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
        return (GameObject)Object.Instantiate(obj);
    }
    public virtual void ParseData(string sender, string senderTag, string msg) { return; }
}
