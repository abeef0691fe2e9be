  /*
   * Builds and runs the PowerUI interface for a ShipConsole. Initialize loads the HTML and CSS
   * resources, waits until the network controller reports a room, then starts PowerUI, sets the
   * default or PlayerPrefs-saved document and caches element references by id. Each frame Update
   * decays a shared click cooldown, purges dead object labels once a second, shows or hides the UI
   * from the console and places one label per registered ctgStats. Clicks enter through static
   * handlers that find this component in the scene and route the lowercased element value to
   * ShipConsole and chat calls or into an inputState map read by InputDown and InputUp.
   */
  using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PowerUI;
using PowerUI.Css;

//UIBuilder handles all html and UI interactions for the ShipConsole class.
public class ctgUIBuilder : MonoBehaviour
{
  //set the UI Update Rate
  private const int UPDATE_RATE = 30;

  //game objects that control this script
  private ctgGlobalVariables ctgGlobal;
  /// <summary>
  /// Scene components fetched by Initialize through their static GetScene accessors. ctgGlobal
  /// supplies the text cache. ctgUIHelper supplies scale, margins, the language filter and the
  /// builder switches. ctgNet answers the room check.
  /// </summary>
  private ctgOptions options;
  private ctgChat chat;
  private UIHelper ctgUIHelper;
  private ctgClientController clientController;
  private ctgNetworkController ctgNet;
  private ctgSceneController sceneController;

  //overhead vars
  private string UIStyle = string.Empty;
  /// <summary>
  /// UIStyle/UIHtml and defaultCSS/defaultHTML receive the same resource text in Initialize. The
  /// defaults are the fallback when a saved skin is empty, and GetDefaultHTML and GetDefaultCSS
  /// return them.
  /// </summary>
  private string UIHtml = string.Empty;
  /// <summary>
  /// Scale handed to PowerUI as twice ctgUIHelper.GetScale(), so a helper scale of 1.5 gives 3.
  /// </summary>
  private float resolution = 1f;
  /// <summary>
  /// Copied into PowerUI.Css.RoundCorner.Resolution during Initialize, so a later change takes
  /// effect only on the next Initialize.
  /// </summary>
  public int roundCorderResolution = 4;
  /// <summary>
  /// Set true only at the very end of Initialize. An early return while not in a room leaves it
  /// false, and CheckInitialized tries again.
  /// </summary>
  private bool initialized;
  private string defaultHTML = string.Empty;
  private string defaultCSS = string.Empty;
  /// <summary>
  /// Full markup last sent to UI.document, with the style block first, as assembled by SetDocument.
  /// </summary>
  private string lastHTML = string.Empty;
  /// <summary>
  /// Supplied by SetShipConsole. While it is null, clicks are ignored and Update stops before
  /// showing the UI or labels.
  /// </summary>
  private ShipConsole shipConsole;
  private StringBuilder sb;

  //used to cleanup dead objects
  private float cleanupTime = 1f;
  /// <summary>
  /// Counts down in Update. At zero Cleanup runs and the timer resets to cleanupTime, giving one
  /// purge per second.
  /// </summary>
  private float cleanupTimeLeft;
  // public variables that control the graphical state
  public int visibleLabels;
  /// <summary>
  /// visibleLabels above is written by Cleanup as the count of visible registered labels. This flag
  /// makes UseGUILabels always choose the HTML labels.
  /// </summary>
  public bool forceUIBuilderLabels;
  /// <summary>
  /// One-shot flags. Update clears each one before acting: reload re-runs Initialize and
  /// forceVisible calls SetVisible(true).
  /// </summary>
  public bool reload;
  public bool forceVisible;
  /// <summary>
  /// Number of visible labels at which HTML labels replace GUI labels. FindElements resets it to
  /// 10, or to 5 on iOS and Android.
  /// </summary>
  private int useObjectLabelThreshold = 5;

  //UI Elements
  private PowerUI.Element divConsole; // "#console"
  /// <summary>
  /// Parent of every object label div. RegisterObjectLabel appends to it, and Cleanup and
  /// RemoveObejctLabel remove from it.
  /// </summary>
  private PowerUI.Element divLabels; // "#labels"
  
  /// <summary>
  /// FindElements refills these references after each document is set. An id missing from the
  /// document leaves its field null. divScenarioInfo is looked up as lowercase "scenarioinfo".
  /// </summary>
  public PowerUI.Element divShipName; // "#shipname"
  public PowerUI.Element divConsoleName; // "#consolename"
  public PowerUI.Element divStats; // "#stats" 
  public PowerUI.Element divStatsContainer; // "#statscontainer" 
  public PowerUI.Element divStatsBackground; // "#statsbackground" 
  public PowerUI.Element divScenarioInfo; // "#scenarioInfo"
  public PowerUI.Element divLogContainer;// "#logContainer"
  // "#targetContainer" --> "#consoleTargets"
  public PowerUI.Element consoleTargets;
  public PowerUI.Element consoleTargetsHeading; // "#consoleTargetsHeading"
  public PowerUI.Element consoleTargetsConsoles; // "#consoleTargetsConsoles"
  public PowerUI.Element consoleTargetsTargets; // "#consoleTargetsTargets"
  // "#targetSwitchContainer" --> "#consoleIDContainer"
  public PowerUI.Element consoleIDContainer; // "#consoleIDContainer"
  // "#consoleSwitchContainer"
  public PowerUI.Element consoleSwitchContainer; 
  public PowerUI.Element consoleSwitchNames; // "#consoleSwitchNames"
  public PowerUI.Element consoleSwitchPlayers; // "#consoleSwitchPlayers"
  public PowerUI.Element consoleSwitchSwitches; // "#consoleSwitchSwitches"
  public PowerUI.Element consoleSwitchEjects;  // currently not used.
  // "#targetsTargetContainer" ---> "#targetContainer"
  public PowerUI.Element targetContainer; // "#targetContainer"
  // "#targetsTargetInfoContainer" --> "#targetInfoContainer"
  public PowerUI.Element targetInfoContainer; // "#targetInfoContainer"
  public PowerUI.Element targetInfo; // "#targetInfo"
  public PowerUI.Element targetInfoArrow; // "#targetInfoArrow"
  public PowerUI.Element targetNames; // "#targetNames"
  public PowerUI.Element targetDistances; // "#targetDistances"
  public PowerUI.Element targetButtons; // "#targetButtons"
  // "#ConsoleMenu" ---> "#menu"
  public PowerUI.Element menuView; // "#menuView"
  public PowerUI.Element menuToggleUI; // "#menuToggleUI"
  public PowerUI.Element menuOptions; // "#menuOptions"
  public PowerUI.Element menuControls; // "#menuControls"
  public PowerUI.Element menuMap; // "#menuMap"
  public PowerUI.Element menuGM; // "#menuGM"
  public PowerUI.Element menuButtonGM; // "#menuButtonGM"
  // "#HelmMenu" --> "#"helmControls"
  public PowerUI.Element helmControls; // "#helmControls"
  public PowerUI.Element helmControlSpeedLabel; // "#helmControlSpeedLabel"
  // "#velocity" --> "#helmControlSpeedPercent"
  public PowerUI.Element helmControlSpeedPercent; // "#helmControlSpeedPercent"
  // "#helm_down" -->"#helmSpeedDown"
  public PowerUI.Element helmSpeedDown; // "#helmSpeedDown"
  // "#helm_up" ---> "#helmSpeedUp"
  public PowerUI.Element helmSpeedUp; // "#helmSpeedUp"
  // "#helm_stop" ---> "#helmSpeedStop"
  public PowerUI.Element helmSpeedStop; // "#helmSpeedStop"
  // "#helm_rollLeft" ---> "#helmRollLeft"
  public PowerUI.Element helmRollLeft; // "#helmRollLeft"
  // "#helm_rollRight" --> "#helmRollRight"
  public PowerUI.Element helmRollRight; // "#helmRollRight"
  // "#speedBar" --> "#helmSpeedBar"
  public PowerUI.Element helmSpeedBar; // "#helmSpeedBar"
  public PowerUI.Element repairContainer; // "#repairContainer"
  public PowerUI.Element repairNames; // "#repairNames"
  public PowerUI.Element repairInfo; // "#repairInfo"
  public PowerUI.Element repairButtons; // "#repairButtons"
  public PowerUI.Element focusContainer; // "#focusContainer"
  public PowerUI.Element focusNames; // "#focusNames" 
  public PowerUI.Element focusInfo0; // "#focusInfo0"
  public PowerUI.Element focusInfo1; // "#focusInfo1"
  public PowerUI.Element focusInfo2; // "#focusInfo2"
  public PowerUI.Element frequencyChange; // "#frequencyChange"
  public PowerUI.Element frequencyChangeButton; // "#frequencyChangeButton"
  public PowerUI.Element focusButtons; // "#focusButtons"
  // "#hijackingContainer" --> "#boostContainer"
  public PowerUI.Element boostContainer; // "#boostContainer"
  // "#hijackingInfo" -->  "#boostNames"
  public PowerUI.Element boostNames; // "#boostNames"
  // "#hijackingButtons" --> "#boostButtons0"
  public PowerUI.Element boostButtons0; // "#boostButtons0"
  // "#cloakingButtons" --> "#boostButtons1"
  public PowerUI.Element boostButtons1; // "#boostButtons1"
  // "#tractorButtons" --> "#boostButtons2"
  public PowerUI.Element boostButtons2; // "#boostButtons2"
  // "#ChatanConsole"
  public PowerUI.Element chatContainer; // "chatContainer"
  public PowerUI.Element chatChannels; // "chatChannels"
  public PowerUI.Element chatSend; // "chatSend"
  public PowerUI.Element chatQuickChat; // "chatQuickChat"
  public PowerUI.Element chatVoiceComm; // "chatVoiceComm"
  public PowerUI.Element chatPushToTalk; // "chatPushToTalk"
  public PowerUI.Element chatText; // "chatText" 
  public PowerUI.Element chatScroller; // "chatScroller"
  /// <summary>
  /// Not found by id: InitScrollers takes it from chatScroller.VerticalScrollbar and renames its
  /// parts chatScrollbar_0, chatScrollbar_1 and so on.
  /// </summary>
  public PowerUI.Element chatScollbar; // dynamic
  // "#LogContainer"
  public PowerUI.Element logName; // "#logName"
  public PowerUI.Element logConsole; // "#logConsole"

  /// <summary>
  /// Containers for function rows. ClearFunctionLists empties their markup, and AddFunction appends
  /// rows copied from functionTemplate.
  /// </summary>
  private PowerUI.Element primaryFunctions; // "primaryFunctions"
  private PowerUI.Element secondaryFunctions; // "secondaryFunctions"
  private PowerUI.Element functionTemplate; // "functionTemplate"

  //dynamic UI Elements
  private PowerUI.Element targetScrollbar;  // dynamic
  /// <summary>
  /// InitScrollers derives targetScrollbar above from this element's VerticalScrollbar, and
  /// logScrollbar from logScroller in the same way.
  /// </summary>
  private PowerUI.Element targetScroller;  // "#targetScroller"
  public PowerUI.Element logScroller; // "#logScroller"
  public PowerUI.Element logScrollbar; // dynamic
  // "#sortLabel
  public PowerUI.Element sortLabel; // "#sortLabel"
  public PowerUI.Element sortName; // "#sortName"
  public PowerUI.Element sortDefault; // "#sortDefault"
  public PowerUI.Element sortDistance; // "#sortDistance"

  //Stats
  public bool pendingUpdate;
  /// <summary>
  /// Read from PlayerPrefs. Any nonzero value makes LoadFromPrefs replace the default document with
  /// the saved uiHTML and uiCSS.
  /// </summary>
  public int uiSkinningEnabled;

  //PowerUI Rendermanger
  private Renderman renderer;
  //Show HTML debug
  public bool showDebug;

  //control how quickly a user can click a UI element
  private float quickTick = 0.5f;
  /// <summary>
  /// Seconds left before another throttled click or GetButton press is accepted. Update lowers it
  /// each frame and clamps it between 0 and quickTick.
  /// </summary>
  private float quickTickLeft;
  /// <summary>
  /// While true, SetElement3 does nothing and leaves the elements it would write unchanged.
  /// </summary>
  public bool noNumber3;

  /// <summary>
  /// Function row elements keyed by "functionID_" plus the id, one map per list. DisplayFunction
  /// and HideFunction look rows up here.
  /// </summary>
  private Dictionary<string, PowerUI.Element> primaryFunctionList;
  private Dictionary<string, PowerUI.Element> secondaryFunctionList;
  /// <summary>
  /// Per-key input flags holding "down", "up" or empty after a read. UIHandlerProcessor fills them,
  /// and InputDown and InputUp consume them.
  /// </summary>
  private Dictionary<string, string> inputState;
  /// <summary>
  /// Registered ctgStats and their label divs, both keyed by localGUID.ToString().
  /// RegisterObjectLabel adds to both maps, and Cleanup drops keys from both.
  /// </summary>
  private Dictionary<string, ctgStats> statsList;
  private Dictionary<string, PowerUI.Element> labelList;
  /// <summary>
  /// Copy of the live document markup captured by ShowDebug.
  /// </summary>
  public string currentHTML = string.Empty;

  // GetSceneUIBuilder returns the UIBuilder class (ctgUIBuilder) 
  // in the current scene.
  public static ctgUIBuilder GetSceneUIBuilder()
  {
    // Get the clientScene object.
    GameObject clientScene =
                ctgSceneController.GetSceneControllerGameObject();
    // check that is not null...
    if (clientScene == null)
    {
      // No scene controller object means no builder. The static handlers treat a null result as
      // nothing to do.
      return null;
    }
    // get the ctgUIBuilder script...
    ctgUIBuilder uiBuilder = clientScene.GetComponent<ctgUIBuilder>();
    // return the ctgUIBuilder script
    return uiBuilder;
  }

  // SetshipConsole allows passing of the shipConsole class into the UIBuilder
  // before it initializes.
  public void SetShipConsole(ShipConsole shipConsole)
  {
    // Runs the full Initialize on every call, even when already initialized, so the UI is
    // restarted and the document reset before the console is stored.
    Initialize();
    this.shipConsole = shipConsole;
  }
  // CheckInitialized will init if not already initialized (or reinit if 
  // initialized = false)
  public void CheckInitialized()
  {
    // A completed initialization is not repeated here, but a run that stopped before joining a
    // room is retried.
    if (initialized == true)
    {
      return;
    }
    Initialize();
  }

  // SetDocument sets the UI with the HTML and CSS given...
  private void SetDocument(string HTML, string CSS)
  {
    // check for missing style tags... (wrap only if needed)
    string fullCSS = CSS;
    // Plain CSS gets a <style> wrapper: "body{}" becomes "<style>body{}</style>". Text that
    // already contains "<style" is used as given.
    if (fullCSS.Contains("<style") == false)
    {
      fullCSS = "<style>" + fullCSS + "</style>";
    }
    // set the variables..
    lastHTML = fullCSS + HTML;
    // try to set it..
    try
    {
      // PowerUI parses the combined style and markup. A thrown exception is caught and only
      // logged, and callers such as Initialize continue to FindElements regardless.
      UI.document.innerHTML = lastHTML;
    }
    // if it fails (invalid HTML/CSS), log an error
    catch
    {
      Debug.LogError("Invalid HTML/CSS");
    }
  }

  // Initialize sets up the UI
  public void Initialize()
  { 
    // Scene components are fetched before the room check, so they are available even while
    // initialization is still pending.
    ctgServer.Logger.Log(GetType().ToString(),"Initializing UIBuilder");
    uiSkinningEnabled = PlayerPrefs.GetInt("uiSkinningEnabled",0);
    sceneController = ctgSceneController.GetSceneController();
    ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
    ctgUIHelper = UIHelper.GetSceneUIHelper();
    chat = ctgChat.GetSceneChat();
    options = ctgOptions.GetSceneOptions();
    ctgNet = ctgNetworkController.GetSceneNetworkController();
    clientController = ctgClientController.GetSceneClientController();

    // grab the resources from the script...
    TextAsset UIStyleTextAsset = 
       (TextAsset)Resources.Load("UIBuilder/UIStyle");
    // Both resource texts load before the room check, so the default getters work before the UI
    // starts. A missing resource gives a null cast result, and the .text access then throws.
    UIStyle = UIStyleTextAsset.text;
    defaultCSS = UIStyleTextAsset.text;
    TextAsset UIHtmlTextAsset = 
       (TextAsset)Resources.Load("UIBuilder/UIHtml");
    UIHtml = UIHtmlTextAsset.text;
    defaultHTML = UIHtmlTextAsset.text;

    // Pause initialization until we are in a room.
    if (ctgNet.InRoom() == false)
    {
      // Not yet in a room: return with initialized still false, so the next CheckInitialized or
      // SetShipConsole call starts over.
      return;
    }

    // create the StringBuilder...
    sb = new StringBuilder();

    // start the UI...
    UI.Start();

    ctgServer.Logger.Log(GetType().ToString(),"UI Started");
    // set the UI style.. adjust based on the user scale...
    PowerUI.Css.RoundCorner.Resolution = roundCorderResolution;
    // SetMargins sizes the document while the resolution is 1. Only afterwards is the resolution
    // set to twice the helper's scale.
    UI.Resolution = new ResolutionInfo(1f);
    SetMargins();
    resolution = ctgUIHelper.GetScale()*2f;
    UI.Resolution = new ResolutionInfo(resolution);
    // Point filtering samples text textures without smoothing when they are scaled.
    UI.TextFilterMode = FilterMode.Point;
    UI.SetRate(UPDATE_RATE);

    // get a renderer (used for power UI world/browser 2d transformations
    renderer = UI.GetRenderer();

    // set the document..
    ctgServer.Logger.Log(GetType().ToString(),"UI SetDocument");
    // The default document is set first, and LoadFromPrefs may replace it with a saved skin.
    // FindElements must come last so the references point at the final document.
    SetDocument(UIHtml, UIStyle);
    LoadFromPrefs();
    FindElements();
    initialized = true;
  }

  // FindElements gets the elements of the document just set and resets
  // what is dynamic (a new document has new elements).
  private void FindElements()
  {
    // get all the elements...
    ctgServer.Logger.Log(GetType().ToString(),"UI getElements");
    // Every lookup is by id in the current document, so the results hold only until the next
    // SetDocument.
    divLabels = UI.document.getElementById("labels");
    divConsole = UI.document.getElementById("console");

    // Masthead Elements
    divShipName = UI.document.getElementById("shipname");
    divConsoleName = UI.document.getElementById("consolename");

    // Stats Panel
    divStats = UI.document.getElementById("stats");
    divStatsContainer = UI.document.getElementById("statscontainer");
    divStatsBackground = UI.document.getElementById("statsbackground");

    // Scenario Info
    divScenarioInfo = UI.document.getElementById("scenarioinfo");

    // Targets Navigation
    consoleIDContainer = UI.document.getElementById("consoleIDContainer");
    consoleSwitchContainer = UI.document.getElementById("consoleSwitchContainer");
    consoleTargets = UI.document.getElementById("consoleTargets");
    consoleTargetsHeading = UI.document.getElementById("consoleTargetsHeading");
    consoleTargetsConsoles = UI.document.getElementById("consoleTargetsConsoles");
    consoleTargetsTargets = UI.document.getElementById("consoleTargetsTargets");
    consoleSwitchNames = UI.document.getElementById("consoleSwitchNames");
    consoleSwitchPlayers = UI.document.getElementById("consoleSwitchPlayers");
    consoleSwitchSwitches = UI.document.getElementById("consoleSwitchSwitches");
    consoleSwitchEjects = UI.document.getElementById("consoleSwitchEjects"); // currently not used.
    targetScroller = UI.document.getElementById("targetScroller");
    targetContainer = UI.document.getElementById("targetContainer");
    targetInfoContainer = UI.document.getElementById("targetInfoContainer");
    targetInfo = UI.document.getElementById("targetInfo");
    targetInfoArrow = UI.document.getElementById("targetInfoArrow");
    targetNames = UI.document.getElementById("targetNames");
    targetDistances = UI.document.getElementById("targetDistances");
    targetButtons = UI.document.getElementById("targetButtons");

    // Menu
    menuView = UI.document.getElementById("menuView");
    menuToggleUI = UI.document.getElementById("menuToggleUI");
    menuOptions = UI.document.getElementById("menuOptions");
    menuControls = UI.document.getElementById("menuControls");
    menuMap = UI.document.getElementById("menuMap");
    menuGM = UI.document.getElementById("menuGM");
    menuButtonGM = UI.document.getElementById("menuButtonGM");

    // Primary and Secondary Functions 
    primaryFunctions = UI.document.getElementById("primaryFunctions");
    secondaryFunctions = UI.document.getElementById("secondaryFunctions");

    // Helm Elements
    helmControls = UI.document.getElementById("helmControls");
    helmControlSpeedLabel = UI.document.getElementById("helmControlSpeedLabel");
    helmControlSpeedPercent = UI.document.getElementById("helmControlSpeedPercent");
    helmSpeedDown = UI.document.getElementById("helmSpeedDown");
    helmSpeedUp = UI.document.getElementById("helmSpeedUp");
    helmSpeedStop = UI.document.getElementById("helmSpeedStop");
    helmRollLeft = UI.document.getElementById("helmRollLeft");
    helmRollRight = UI.document.getElementById("helmRollRight");
    helmSpeedBar = UI.document.getElementById("helmSpeedBar");

    // Repair Containers
    repairContainer = UI.document.getElementById("repairContainer");
    repairNames = UI.document.getElementById("repairNames");
    repairInfo = UI.document.getElementById("repairInfo");
    repairButtons = UI.document.getElementById("repairButtons");

    // Focus Containers
    focusContainer = UI.document.getElementById("focusContainer");
    focusNames = UI.document.getElementById("focusNames");
    focusInfo0 = UI.document.getElementById("focusInfo0");
    focusInfo1 = UI.document.getElementById("focusInfo1");
    focusInfo2 = UI.document.getElementById("focusInfo2");
    frequencyChange = UI.document.getElementById("frequencyChange");
    frequencyChangeButton = UI.document.getElementById("frequencyChangeButton");
    focusButtons = UI.document.getElementById("focusButtons");

    // Boost Containers
    boostContainer = UI.document.getElementById("boostContainer");
    boostNames = UI.document.getElementById("boostNames");
    boostButtons0 = UI.document.getElementById("boostButtons0");
    boostButtons1 = UI.document.getElementById("boostButtons1");
    boostButtons2 = UI.document.getElementById("boostButtons2");

    // Chat Containers
    chatContainer = UI.document.getElementById("chatContainer");
    chatChannels = UI.document.getElementById("chatChannels");
    chatSend = UI.document.getElementById("chatSend");
    chatText = UI.document.getElementById("chatText");
    chatQuickChat = UI.document.getElementById("chatQuickChat");
    chatVoiceComm = UI.document.getElementById("chatVoiceComm");
    chatPushToTalk = UI.document.getElementById("chatPushToTalk");
    chatScroller = UI.document.getElementById("chatScroller");

    // Log Container
    divLogContainer = UI.document.getElementById("logContainer");
    logScroller = UI.document.getElementById("logScroller");
    logConsole = UI.document.getElementById("logConsole");
    logName = UI.document.getElementById("logName");

    // Sort Controls
    sortLabel = UI.document.getElementById("sortLabel");
    sortName = UI.document.getElementById("sortName");
    sortDefault = UI.document.getElementById("sortDefault");
    sortDistance = UI.document.getElementById("sortDistance");

    //Functions
    functionTemplate = UI.document.getElementById("functionTemplate");

    //Call refresh function lists...
    ctgServer.Logger.Log(GetType().ToString(),"UI ClearLists");
    // A new document holds no function rows, so the row maps, input flags and the text cache used
    // by NeedsUpdate are reset along with it.
    ClearFunctionLists();
    ClearInputState();

    //clear cache...
    ctgGlobal.ClearCache();

    //initialize lists...
    ctgServer.Logger.Log(GetType().ToString(),"UI statsList");
    statsList = new Dictionary<string, ctgStats>();
    ctgServer.Logger.Log(GetType().ToString(),"UI labelList");
    labelList = new Dictionary<string, Element>();
    // The desktop threshold is 10 visible labels and mobile uses 5, so mobile switches to HTML
    // labels sooner.
    useObjectLabelThreshold = 10;
    if (ctgGlobalVariables.IsIOS() == true ||
        ctgGlobalVariables.IsAndroid() == true)
    {
      useObjectLabelThreshold = 5;
    }

    //Make the elements that need to be accessed more complicated locations
    ctgServer.Logger.Log(GetType().ToString(),"UI InitScrollers");
    // InitScrollers needs the scroller elements found above. If PowerUI has not built a scrollbar
    // yet, it only logs, and later UpdateScroller calls try again.
    InitScrollers(); // must be done after the scroller names parts have been added.

    // And we're done init'ing.
    UI.RedrawNow();
    ctgServer.Logger.Log(GetType().ToString(),"UI Init Complete");
  }

  // SwitchConsole get run after a console is switched after kill... 
  public void SwitchConsole()
  {
    // Unlike SetDocumentSimple, this keeps the document and element references. Only function
    // rows, input flags and cached texts go, so the new console rebuilds its rows through
    // DisplayFunction.
    ClearFunctionLists();
    ClearInputState();
    ctgGlobal.ClearCache();
  }

  //set Documents simple forces a reset of everything that's dynamic...
  public void SetDocumentSimple(string html, string css)
  {
    // FindElements already clears rows, input state, cache and both label maps, so the calls below
    // repeat that work.
    SetDocument(html, css);
    FindElements();
    
    ClearFunctionLists();
    ctgGlobal.ClearCache();
    statsList = new Dictionary<string, ctgStats>();
    labelList = new Dictionary<string, Element>();
  }
  /// <summary>
  /// Keeps the chat view at the newest content; UpdateScroller decides when it moves.
  /// </summary>
  public void UpdateChatScroller(bool forceUpdate)
  {
    UpdateScroller(chatScollbar, chatScroller, forceUpdate);
  }
  public void UpdateLogScroller(bool forceUpdate)
  {
    UpdateScroller(logScrollbar, logScroller, forceUpdate);
  }
  /// <summary>
  /// The caller reads the scrollbar argument before InitScrollers runs here. A scrollbar first
  /// found by this call is therefore used only on the next one.
  /// </summary>
  private void UpdateScroller(Element scrollbar, Element scroller,
                              bool forceUpdate)
  {
    InitScrollers();
    if (scrollbar == null)
    {
      return;
    }
    if (scroller == null)
    {
      return;
    }
    if (scrollbar.childNodes == null)
    {
      return;
    }

    // get the child element of the scrollbar.

    Element s0 = scrollbar.childNodes[1];
    // Child 1 of the scrollbar is the part tested for hover. While the pointer is over it,
    // automatic scrolling is held back so the user's own position is not overridden.
    bool DidMouseOver = s0.IsMousedOver();
    bool NewDataPresent = false;

    //get scrollbar info... 
    int s0Height = ctgGlobalVariables.CheckInt(s0.style.height.Replace("px", string.Empty));
    int s0H = s0.scrollHeight;
    //get scroller info...
    int s1Height = ctgGlobalVariables.CheckInt(scroller.style.height.Replace("px", string.Empty));
    // contentHeight larger than scrollHeight counts as new data to scroll to.
    int s1scrollheight = scroller.scrollHeight;
    int s1innerHeight = scroller.contentHeight;

    // check if we have new data...
    if (s1innerHeight > s1scrollheight)
    {
      NewDataPresent = true;
    }

    // check for update critera...
    if (forceUpdate || (NewDataPresent && DidMouseOver == false))
    {
      // Scrolls past the overflow by one pixel: content 500 and scroll height 300 give scrollTop
      // 201. Abs keeps the value positive when forceUpdate runs with no overflow, so 280 and 300
      // give 21.
      scroller.scrollTop =
        Mathf.Abs(s1innerHeight - s1scrollheight) + 1;
    }
  }

  /// <summary>
  /// Runs from FindElements and before each scroller update. For each of the target, log and chat
  /// scrollers, it fetches PowerUI's vertical scrollbar and gives it and each child a numbered
  /// class, such as logScrollbar_0 and logScrollbar_1, for the stylesheet to target.
  /// </summary>
  public void InitScrollers()
  {
    //target Scroller Scrollbar 
    if (targetScroller != null)
    { 
      InputTag v1 = targetScroller.VerticalScrollbar;
      // PowerUI may not have built the scrollbar yet. The field keeps its previous value, and the
      // next call tries again.
      if (v1 == null) // Bug ID: 9416"Playerpref icons Gauges error"
      {
        Debug.Log("targetScroller.VerticalScrollbar is null");
        // we will try again next movement...
      }
      else
      { 
        targetScrollbar = v1.Element;
      
        if (targetScrollbar != null)
        {
          // SetClassName writes only when the name differs, so running this often does not
          // reassign classes.
          SetClassName(targetScrollbar, "targetScrollbar");
          for (int i = 0; i < targetScrollbar.childNodes.Count; i++)
          {
            PowerUI.Element e = targetScrollbar.childNodes[i];
            SetClassName(e, "targetScrollbar_" + i);
          }
        }
      }
    }
    else
    {
    }

    //Log Scroller Scrollbar 
    if (logScroller != null)
    {
      InputTag v2 = logScroller.VerticalScrollbar;
      if (v2 == null) // Bug ID: 9416"Playerpref icons Gauges error"
      {
        Debug.Log("logScroller.VerticalScrollbar is null");
        // we will try again next movement...
      }
      else
      { 
        logScrollbar = v2.Element;
        if (logScrollbar != null)
        {
          SetClassName(logScrollbar, "logScrollbar");
          for (int i = 0; i < logScrollbar.childNodes.Count; i++)
          {
            PowerUI.Element e = logScrollbar.childNodes[i];
            SetClassName(e, "logScrollbar_" + i);
          }
        }
      }
    }
    else
    {
    }
      
    //chat Scroller Scrollbar 
    if (chatScroller != null)
    {
      InputTag v3 = chatScroller.VerticalScrollbar;
      if (v3 == null) // Bug ID: 9416"Playerpref icons Gauges error"
      {
        Debug.Log("chatSCroller.VeritcalScrollbar is null");
        // we will try again next movement...
      }
      else
      { 
        chatScollbar = v3.Element;
      
        if (chatScollbar != null)
        {
          SetClassName(chatScollbar, "chatScrollbar");
          for (int i = 0; i < chatScollbar.childNodes.Count; i++)
          {
            PowerUI.Element e = chatScollbar.childNodes[i];
            SetClassName(e, "chatScrollbar_" + i);
          }
        }
      }
    }
    else
    {
    }
  }
  /// <summary>
  /// Called by Initialize after the default document is set. With skinning off (0, the PlayerPrefs
  /// default) it leaves that document alone.
  /// </summary>
  public void LoadFromPrefs()
  {
    ctgServer.Logger.Log(GetType().ToString(),"UI LoadFromPrefs");
    uiSkinningEnabled = PlayerPrefs.GetInt("uiSkinningEnabled",0);
    if (uiSkinningEnabled == 0)
    {
      return;
    }

    // Saved values are trimmed. Empty HTML falls back to the default markup, and empty CSS or a
    // bare "<style></style>" falls back to the default stylesheet, so HTML and CSS are replaced
    // independently.
    string html = PlayerPrefs.GetString("uiHTML", string.Empty).Trim();
    string css = PlayerPrefs.GetString("uiCSS", string.Empty).Trim();
    if (html == string.Empty)
    {
      html = defaultHTML;
    }
    if (css == string.Empty || css == "<style></style>")
    {
      css = defaultCSS;
    }
    SetDocument(html, css);
  }

  public string GetDefaultHTML()
  {
    return defaultHTML;
  }

  public string GetDefaultCSS()
  {
    return defaultCSS;
  }

  /// <summary>
  /// Offsets the root html element by the helper's left and top margins and sizes it to the screen
  /// minus all four margins. Width 1920 with left 10 and right 20 gives 1890fpx. Does nothing when
  /// the document has no html element.
  /// </summary>
  private void SetMargins()
  {
    Element html = UI.document.html;
    if (html != null)
    {
      html.style.left = ctgUIHelper.masterMarginLeft.ToString() + "fpx";
      html.style.top = ctgUIHelper.masterMarginTop.ToString() + "fpx";
      int width = Screen.width;
      width = width - ctgUIHelper.masterMarginLeft;
      width = width - ctgUIHelper.masterMarginRight;
      int height = Screen.height;
      height = height - ctgUIHelper.masterMarginTop;
      height = height - ctgUIHelper.masterMarginBottom;
      html.style.width = width.ToString() + "fpx";
      html.style.height = height.ToString() + "fpx";
    }
  }

  /// <summary>
  /// Unity calls Start once before the first Update. If not yet in a room, initialization stays
  /// pending.
  /// </summary>
  private void Start()
  {
    CheckInitialized();
  }

  // UseGUILables returns if we should use the GUI labels instead of the
  // builder labels...
  public bool UseGUILabels()
  {
    // forceUIBuilderLabels overrides both tests. Otherwise GUI labels are used when the helper
    // disallows builder labels or fewer labels are visible than the threshold. For example, 7
    // visible labels gives true on desktop (threshold 10) and false on mobile (threshold 5).
    if (forceUIBuilderLabels == true)
    {
      return false;
    }
    // if we don't allow object labels return true
    if (ctgUIHelper.useBuilderLabels == false)
    {
      return true;
    }
    // if we don't have the threshold for building object labels...
    if (visibleLabels < useObjectLabelThreshold)
    {
      return true;
    }
    return false;
  }
  // Update is called once per frame
  private void Update()
  {
    // lower the click delay...
    quickTickLeft = Mathf.Clamp(quickTickLeft - Time.deltaTime,
                                0, quickTick);

    // handle debug output to console
    if (reload == true)
    {
      // The flag is cleared before acting so the reload happens once, rebuilding the document from
      // the resources.
      reload = false;
      Initialize();
    }
    if (showDebug == true)
    {
      showDebug = false;
      ShowDebug();
    }
    if (forceVisible == true)
    {
      forceVisible = false;
      SetVisible(true);
    }
    // update cleanup cooldown...
    cleanupTimeLeft = Mathf.Clamp(cleanupTimeLeft - Time.deltaTime, 0f, cleanupTime);
    // clean up when ready
    if (cleanupTimeLeft <= 0)
    {
      // The timer resets before Cleanup runs, so an exception in Cleanup, which is only logged,
      // does not make it run every frame.
      cleanupTimeLeft = cleanupTime;
      try
      {
        Cleanup();
      }
      catch (Exception e)
      {
        ctgServer.Logger.Log(GetType().ToString(),"Cleanup had an error: " + e.Message);
      }
    }

    // immedately return if we are not using the builder...
    if (ctgUIHelper.useBuilder == false)
    {
      return;
    }

    // Visibility follows shipConsole.HideUI every frame. If the console is missing, disabled,
    // uninitialized or in warp mode, Update stops here and leaves the UI and labels as they were.
    if (UseShipConsole() == true)
    {
      if (shipConsole.HideUI() == true)
      {
        SetVisible(false);
      }
      else
      {
        SetVisible(true);
      }
    }
    else
    {
      return;
    }

    bool forceHide = false;
    // When GUI labels are in use, every builder label is still updated but kept hidden.
    if (UseGUILabels() == true)
    {
      forceHide = true;
    }

    if (statsList == null)
    {
      return;
    }

    // Each registered ctgStats is placed every frame. UpdateObjectLabel expects labelList to hold
    // the same key, which RegisterObjectLabel provides by adding both entries together.
    foreach (string key in statsList.Keys)
    {
      ctgStats stats = statsList[key];
      if (stats == null)
      {
        continue;
      }
      UpdateObjectLabel(stats,forceHide);
    }
  }
  /// <summary>
  /// Keys are collected first and deleted afterwards, because a Dictionary cannot change while its
  /// keys are enumerated. A key goes when its stats entry is null, its label is null, or its label
  /// has no stats entry.
  /// </summary>
  private void Cleanup()
  {
    List<string> toRemove = new List<string>();
    int visible = 0; // count the visible labels...
    if (statsList != null)
    {
      foreach (string key in statsList.Keys)
      {
        ctgStats stats = statsList[key];
        if (stats == null)
        {
          toRemove.Add(key);
        } 
        else
        {
          if (stats.labelIsVisible == true)
          {
            visible = visible + 1;
          }
        }
      }
    }
    //update the number of visible labels
    visibleLabels = visible;
    if (labelList != null)
    {
      foreach (string key in labelList.Keys)
      {
        PowerUI.Element label = labelList[key];
        if (label == null)
        {
          toRemove.Add(key);
        }
        else // purge the missing stats for a label
        {
          // A label with no stats entry under the same key is dropped as well.
          if (statsList.ContainsKey(key) == false)
          {
            toRemove.Add(key);
          }
        }
      }
    }

    if (toRemove.Count <= 0)
    {
      return;
    }
    foreach (string key in toRemove)
    {
      if (statsList.ContainsKey(key) == true)
      {
        statsList.Remove(key);
      }
      if (labelList.ContainsKey(key) == true)
      {
        PowerUI.Element p = labelList[key];

        try
        {
          if (p != null)
          {
            // The label's value is its cache key in UpdateObjectLabel, so its cached name is
            // dropped with the element. Removal errors are swallowed so the remaining keys are
            // still processed.
            ctgGlobal.RemoveCache(p.value);
            divLabels.removeChild(p);
          }
        }
        catch
        {
          
        }
        labelList.Remove(key);
      }
    }
  }
  private void ShowDebug()
  {
    if (UI.document == null)
    {
      return;
    }
    // The markup is stored in currentHTML as well as written to the log.
    currentHTML = UI.document.innerHTML;
    Debug.Log(UI.document.innerHTML);
  }
	
	// SetVisible toggles the visibilty of the builder UI.
	public static void SetVisible(bool b)
  { 
    // If the UI doesn't load correctly... don't try to make it visible..
    if (UI.document == null)
    {
      return;
    }
    // same for null html...
    if (UI.document.html == null)
    {
      return;
    }
    // return if we alrady are set visible/hidden...
    if (b == false)
    {
      // Display is written only when it changes, so calling this every frame from Update costs no
      // redraw once the state settles. A fresh document whose display is neither value is set on
      // the first call.
      if (UI.document.html.style.display == "none")
      {
        return;
      }
      SetDisplay(UI.document.html,"none");
    }
    else
    {
      if (UI.document.html.style.display == "block")
      {
        return;
      }
      SetDisplay(UI.document.html,"block");
    }
    // A change is pushed out with an immediate redraw.
    UI.RedrawNow(); 
  }
  /// <summary>
  /// Null-safe and change-only: innerHTML is assigned only when it differs, so the element's
  /// children are not replaced with identical ones.
  /// </summary>
  public void SetElement(PowerUI.Element e, string s)
  { 
    if (e == null)
    {
      return;
    }
    if (e.innerHTML == s)
    {
      return;
    }
    e.innerHTML = s;
  }
  /// <summary>
  /// SetElement1 and SetElement2 behave exactly like SetElement.
  /// </summary>
  public void SetElement1(PowerUI.Element e, string s)
  { 
    if (e == null)
    {
      return;
    }
    if (e.innerHTML == s)
    {
      return;
    }
    e.innerHTML = s;
  }
  public void SetElement2(PowerUI.Element e, string s)
  { 
    if (e == null)
    {
      return;
    }
    if (e.innerHTML == s)
    {
      return;
    }
    e.innerHTML = s;
  }
  /// <summary>
  /// Same as SetElement, but it does nothing while noNumber3 is true.
  /// </summary>
  public void SetElement3(PowerUI.Element e, string s)
  { 
    if (noNumber3 == true)
    {
      return;
    }
    if (e == null)
    {
      return;
    }
    if (e.innerHTML == s)
    {
      return;
    }
    e.innerHTML = s;
  }
	/// <summary>
	/// True while the chat input has focus. The button and key helpers below then report no input,
	/// so keystrokes typed into chat are not read as controls.
	/// </summary>
	public bool TextBoxFocused()
	{
    if (chatText == null)
    {
      return false;
    }
    return chatText.focused;
	}
  // GetButton does a quick tick and returns state in a single instance...
  public bool GetButton(string name, float qtFactor)
  {
    if (TextBoxFocused() == true)
    {
      return false;
    }
    if (quickTickLeft > 0f)
    {
      return false;
    }
    bool b = Input.GetButton(name);
    if (b == true)
    {
      // A press starts the shared cooldown scaled by qtFactor, so 0.5 gives 0.25 seconds. Clicks
      // routed through UIHandlerProcessor share the same cooldown.
      quickTickLeft = ( quickTick * qtFactor);
    }
    return b;
  }

  // GetKeyDown returns state in a single instance...
  public bool GetKeyDown(KeyCode k)
  {
    // GetKeyDown, GetKey and GetKeyUp have no cooldown; they only defer to the chat box.
    if (TextBoxFocused() == true)
    {
      return false;
    }
    return Input.GetKeyDown(k);
  } 
  // GetKey returns state in a single instance...
  public bool GetKey(KeyCode k)
  {
    if (TextBoxFocused() == true)
    {
      return false;
    }
    return Input.GetKey(k);
  } 
  // GetKeyUp returns state in a single instance...
  public bool GetKeyUp(KeyCode k)
  {
    if (TextBoxFocused() == true)
    {
      return false;
    }
    return Input.GetKeyUp(k);
  } 

  // UIHandlerUP processes the up event and dispatches it onward to the 
  // UIHandlerProcessor, if the UIBuilder class is found in the scene.
  public static void UIHandlerUP(UIEvent mouseEvent)
  {
    // Static so the HTML can name it as an event handler. It passes "up" as the state.
    ctgUIBuilder b = GetSceneUIBuilder();
    if (b != null)
    {
      b.UIHandlerProcessor(mouseEvent,"up");
    }
  }
  /// <summary>
  /// The form data is not used. Submitting calls the scene chat's HandleChatSend, the same call as
  /// the chatsend button but without the click cooldown.
  /// </summary>
  public static void HandleChatFormSubmit(FormData formData)
  {
    ctgChat c = ctgChat.GetSceneChat();
    if (c == null)
    {
      return;
    }
    c.HandleChatSend();
  }

  // UIHandler processes the mouse down event and dispatches it onward to the
  // UIHandlerProcessor, if the UIBuilder class is found in the scene.
  public static void UIHandler(UIEvent mouseEvent)
  {
    // This is the handler string that DisplayFunction, ButtonListToSubText and RegisterObjectLabel
    // write into onmousedown attributes. It passes "down".
    ctgUIBuilder b = GetSceneUIBuilder();
    if (b != null)
    {
      b.UIHandlerProcessor(mouseEvent,"down");
    }
  }
  // UIHandlerProcessor processes the UI Events caused from clicking...
  public void UIHandlerProcessor(UIEvent mouseEvent, string state)
  { 
    string v = string.Empty;

    // inputState may be null if no document has been set yet, so it is created here before the
    // state writes below.
    if (inputState == null)
    {
      ClearInputState();
    }

    try
    {
      // The element's value attribute names the action and is lowercased, so "functionID_Fire"
      // arrives as "functionid_fire" and every comparison below uses lowercase. If reading it
      // throws, the event is ignored.
      v = mouseEvent.target["value"].ToString().ToLower();
    }
    catch
    {
      return;
    }

    // if there is no text in the value, this wasn't a valid UIEvent...
    if (v == string.Empty)
    {
      return;
    }

    // if the ship console is null, don't go on...
    if (shipConsole == null)
    {
      return; 
    }

    ///////////////////////////////////////////////////////////////////////
    // V0 ELEMENTS
    ///////////////////////////////////////////////////////////////////////
    // if its view (switch to using action map)...
    if (v == "view")
    {
      // Most branches share one cooldown: an accepted click sets quickTickLeft to quickTick (0.5
      // s), and throttled clicks are dropped until Update runs it down.
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      shipConsole.HandleClickedView();
    }
    // if its toggle UI
    else if (v == "toggleui")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      shipConsole.HandleHideUI(true);
    }
    // if its options...
    else if (v == "options")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      shipConsole.HandleClickedOptions();
    }
    // if its controls...
    else if (v == "controls")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      shipConsole.HandleClickedControls();
    }
    // if its map
    else if (v == "map")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      shipConsole.HandleClickedMap();
    }
    // if its show gm
    else if (v == "gm")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      shipConsole.HandleClickedGM();
    }
    // if its a label...
    else if (v.StartsWith("objectlabel_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick; 
      // Label values are "objectLabel_" plus the GUID. The lowercased GUID text still parses, and
      // a malformed or empty GUID is ignored.
      string guid = v.Replace("objectlabel_",string.Empty);
      try
      {
        Guid guidObj = new Guid(guid);
        if (guidObj == Guid.Empty)
        {
          return;
        }
        ProcessLabelClick(guidObj);
      }
      catch
      {
      }
    }
    // if its a function...
    else if (v.StartsWith("functionid_"))
    {
      // Function rows carry "functionID_" plus their id, and sub buttons append "_sub", the row,
      // "_" and the index. So "functionid_fire_sub0_2" reaches HandleFunctionClick as
      // "fire_sub0_2".
      string functionid = v.Replace("functionid_",string.Empty);

      // if its a complex type...
      if (functionid.StartsWith("componentbuttonid_"))
      {
        // Component buttons are stored, not dispatched: "componentbuttonid_x" becomes key
        // "buttonid_x" holding "down" or "up", for polling with InputDown or InputUp. They bypass
        // the cooldown.
        functionid = functionid.Replace("componentbuttonid_",
                                        "buttonid_");
        inputState[functionid] = state.ToLower();
      }
      // just handle it normally...
      else
      {
        if (quickTickLeft > 0f)
        {
          return;
        }
        quickTickLeft = quickTick;
        shipConsole.HandleFunctionClick(functionid);
      }
    }
    // if its a target switch click...
    else if (v.StartsWith("switch_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string id = v.Replace("switch_",string.Empty);
      shipConsole.HandleSwitch(id);
    }
    // if its an eject click...
    else if (v.StartsWith("eject_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string id = v.Replace("eject_", string.Empty);
      shipConsole.HandleEject(id);
    }
    // if its a lock click...
    else if (v.StartsWith("lock_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string id = v.Replace("lock_",string.Empty);
      shipConsole.HandleLock(id);
    }
    // if its a unlock click...
    else if (v.StartsWith("unlock_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string id = v.Replace("unlock_",string.Empty);
      shipConsole.HandleUnlock(id);
    }
    // if its a Target Button "Touch". 
    else if (v.StartsWith("target_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string id = v.Replace("target_",string.Empty);
      shipConsole.HandleTarget(id);
    }
    // if its a radio for sort naming...
    else if (v.StartsWith("sort_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string s = v.Replace("sort_",string.Empty);
      shipConsole.HandleSort(s);
    }
    ///////////////////////////////////////////////////////////////////////
    // V1 ELEMENTS
    ///////////////////////////////////////////////////////////////////////
    // ...this is a HTML post back object...
    // the shipConsole does not process the variables in one frame exactly
    // but they need to be persistent, hence the inputState is not cleared here.
    else if (v.StartsWith("helm_"))
    {
      // if its one of the helm's use mousedown...
      string id = v.Replace("helm_",string.Empty);
      // Helm presses are stored, not dispatched, and have no cooldown. "helm_up" on mouse down
      // sets inputState["up"] to "down".
      inputState[id] = state.ToLower();

      if (shipConsole.shipConsoleHelm != null)
      {
        shipConsole.shipConsoleHelm.PlayClickSometimes();
      }
    }
    else if (v.StartsWith("repair_"))
    {
      // Repair, boost and focus clicks go straight to the console with no cooldown.
      string id = v.Replace("repair_",string.Empty);
      shipConsole.HandleRepair(id);
    }
    else if (v.StartsWith("boost_"))
    {
      string id = v.Replace("boost_",string.Empty);
      shipConsole.HandleBoost(id);
    }
    else if (v.StartsWith("focus_"))
    {
      string id = v.Replace("focus_",string.Empty);
      shipConsole.HandleFocus(id);
    }
    else if (v.StartsWith("chatchannel_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string s = v.Replace("chatchannel_",string.Empty);
      ctgChat c = ctgChat.GetSceneChat();
      if (c != null)
      {
        // The channel number is parsed with CheckInt from the text after the prefix, so
        // "chatchannel_2" selects channel 2.
        c.SetCurrentChannel(ctgGlobalVariables.CheckInt(s));
      }
    }
    else if (v == "chatquickchat")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      ctgChat c = ctgChat.GetSceneChat();
      if (c != null)
      {
        c.HandleQuickChat();
      }
    }
    else if (v == "chatvoicecomm")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      ctgChat c = ctgChat.GetSceneChat();
      if (c != null)
      {
        c.HandleVoiceComm();
      }
    }
    else if (v == "chatsend")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      ctgChat c = ctgChat.GetSceneChat();
      if (c != null)
      {
        c.HandleChatSend();
      }
    }
    else if (v.StartsWith("frequencychange_"))
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      string id = v.Replace("frequencychange_", string.Empty);
      shipConsole.HandleFrequencyChange();
    }
    // This test stands apart from the chain above. No earlier branch matches "chatpushtotalk", so
    // it is reached only for that value.
    if (v == "chatpushtotalk")
    {
      if (quickTickLeft > 0f)
      {
        return;
      }
      quickTickLeft = quickTick;
      clientController.SetPushToTalk();
    }
  }
  /// <summary>
  /// Scans for the stats with this localGUID and calls TouchTarget on the first match. An unknown
  /// GUID does nothing.
  /// </summary>
  public void ProcessLabelClick(Guid guid)
  {
    foreach (string key in statsList.Keys)
    {
      ctgStats stats = statsList[key];
      if (stats == null)
      {
        continue;
      }
      if (stats.localGUID != guid)
      {
        continue;
      }
      stats.TouchTarget();
      return;
    }
  }
  /// <summary>
  /// Loops over a copy of the keys so values can be reset inside the loop. Matching keys are set to
  /// empty rather than removed, and the key equal to exclude is kept.
  /// </summary>
  public void ClearByPrefix(string prefix, string exclude)
  {
    foreach (string key in new List<string>(inputState.Keys))
    {
      if (key == exclude)
      {
        continue;
      }
      if (key.StartsWith(prefix) == true)
      {
        inputState[key] = string.Empty;
      }
    }
  }
  /// <summary>
  /// Creates the key if it is absent, leaving it empty.
  /// </summary>
  public void ClearByKey(string key)
  {
    inputState[key] = string.Empty;
  }
  /// <summary>
  /// Polling read for a stored "down". With flushIfTrue (the default), a true result also empties
  /// the entry, so each press is reported once. Passing false keeps reporting it until an "up" or a
  /// clear replaces it.
  /// </summary>
  public bool InputDown(string key, bool flushIfTrue = true)
  {
    if (inputState == null)
    {
      return false;
    }
    if (inputState.ContainsKey(key) == false)
    {  
      return false;
    }
    if (inputState[key] == "down")
    {
      if (flushIfTrue == true)
      {
        inputState[key] = string.Empty;
      }
      return true;
    }
    return false;
  }
  /// <summary>
  /// Mirror of InputDown for "up", except that flushIfTrue has no default.
  /// </summary>
  public bool InputUp(string key, bool flushIfTrue)
  {
    if (inputState == null)
    {
      return false;
    }
    if (inputState.ContainsKey(key) == false)
    {  
      return false;
    }
    if (inputState[key] == "up")
    {
      if (flushIfTrue == true)
      {
        inputState[key] = string.Empty;
      }
      return true;
    }
    return false;
  }
  private void ClearInputState()
  {
    ctgServer.Logger.Log(GetType().ToString(),"UI ClearInputState");
    inputState = new Dictionary<string, string>();
  }

  // ClearFunctionLists removes all the rows from the UI... and clears the
  // function groups list.
  private void ClearFunctionLists()
  {
    ctgServer.Logger.Log(GetType().ToString(),"UI ClearFunctionLists");
    // New maps plus emptied container markup remove every row, so the next DisplayFunction call
    // for an id rebuilds it from the template.
    primaryFunctionList = new Dictionary<string, Element>();
    secondaryFunctionList = new Dictionary<string, Element>();
    if (primaryFunctions != null)
    {
      primaryFunctions.innerHTML = string.Empty;
    }
    if (secondaryFunctions != null)
    {
      secondaryFunctions.innerHTML = string.Empty;
    }
  }

  // HideFunction... hides the desired function element...
  public void HideFunction(string functionID)
  {
    // Rows stay in the document and the maps, with only display set to none. The next
    // DisplayFunction for the id shows the row again, and unknown ids are ignored.
    string fkey = "functionID_" + functionID;
    if (primaryFunctionList != null)
    {
      if (primaryFunctionList.ContainsKey(fkey) == true)
      {
        SetDisplay(primaryFunctionList[fkey],"none");
      }
    }
    if (secondaryFunctionList != null)
    {
      if (secondaryFunctionList.ContainsKey(fkey) == true)
      {
        SetDisplay(secondaryFunctionList[fkey],"none");
      }
    }
  }
  // DisplayFunction creates a function in in the specified function group 
  // list if it doesn't currently exist, and updates the functions info texts..
  public void DisplayFunction(int list, bool available, string functionID,
                              string infoText, string buttonText)
  {
    // Short form: a Default-type row with no title sub text, sub text or sub buttons.
    DisplayFunction(list,FunctionType.Default,available, functionID,
                    infoText,buttonText,string.Empty,string.Empty,
                    null ,string.Empty,null);
  }
  public void DisplayFunction(int list, FunctionType functionType, bool available,
                              string functionID, string infoText, 
                              string buttonText,
                              string titleSubText,
                              string subText, List<SubButton> subButtonList,
                              string subTextSecondary = "",
                              List<SubButton> subButtonListSecondary = null)
  {
    // The key matches the value written onto the row's button, so a click reaches
    // UIHandlerProcessor as "functionid_" plus the id. A list of 0 means primary and any other
    // number secondary.
    string fkey = "functionID_" + functionID;

    PowerUI.Element f = null;
    if (list == 0)
    {
      if (primaryFunctionList.ContainsKey(fkey) == true)
      {
        f = primaryFunctionList[fkey];
      }
    }
    else
    {
      if (secondaryFunctionList.ContainsKey(fkey) == true)
      {
        f = secondaryFunctionList[fkey];
      }
    }
    // The first use of an id creates its row. AddFunction returns null when the document has no
    // functionTemplate, and then nothing is drawn.
    if (f == null)
    {
      f = AddFunction(list, functionType, fkey);
    }
    if (f == null)
    {
      return;
    }

    SetDisplay(f, "block");

    // Texts pass through the language filter and are checked against ctgGlobal's cache under
    // per-row keys such as "functionID_fire_infoText" before anything is written.
    string cacheKey = fkey + "_infoText";
    string input = ctgUIHelper.LanguageFilter(infoText);
    if (ctgGlobal.NeedsUpdate(cacheKey, input) == true)
    { 
      SetElement(FindFunctionTitle(f),input); 
    }

    cacheKey = fkey + "_buttonText";
    input = ctgUIHelper.LanguageFilter(buttonText);
    if (ctgGlobal.NeedsUpdate(cacheKey, input) == true)
    { 
      SetElement(FindFunctionButtonText(f),input); 
    }

    // TITLE SUB TEXT
    //
    PowerUI.Element e0 = FindFunctionTitleSubText(f);
    if (e0 != null)
    {
      // Title sub text is hidden when empty. Unlike the other texts, it is written without the
      // language filter.
      if (titleSubText == string.Empty)
      {
        SetDisplay(e0,"none");
      }
      else
      {
        SetDisplay(e0,"block");
        cacheKey = fkey + "_titleSubText";
        input = titleSubText;
        if (ctgGlobal.NeedsUpdate(cacheKey, input) == true)
        {
          e0.innerHTML = input;
        }
      }
    }
     
    // Sub Text Elements
    //
    PowerUI.Element e1 = FindFunctionSubText(f);
    if (e1 != null)
    {
      bool useButtonList = false;
      // A non-empty sub button list replaces subText with generated button markup for row 0. The
      // secondary section below does the same for row 1.
      if (subButtonList != null)
      {
        if (subButtonList.Count > 0)
        {
          useButtonList = true;
        }
      }
      if (useButtonList == true)
      {
        subText = ButtonListToSubText(fkey, subButtonList, 0);
      }
      if (subText == string.Empty)
      {
        SetDisplay(e1,"none");
      }
      else
      {
        SetDisplay(e1,"block");
        cacheKey = fkey + "_subText";
        input = ctgUIHelper.LanguageFilter(subText);
        if (ctgGlobal.NeedsUpdate(cacheKey, input) == true)
        {
          e1.innerHTML = input;
        }
      }
    }
    
    // Sub Text Elements (Secondary)
    //
    PowerUI.Element e2 = FindFunctionSubTextSecondary(f);
    if (e2 != null)
    {
      bool useButtonList = false;
      if (subButtonListSecondary != null)
      {
        if (subButtonListSecondary.Count > 0)
        {
          useButtonList = true;
        }
      }
      if (useButtonList == true)
      {
        subTextSecondary = ButtonListToSubText(fkey,subButtonListSecondary,1);
      }
      if (subTextSecondary == string.Empty)
      {
        SetDisplay(e2,"none");
      }
      else
      {
        SetDisplay(e2,"block");
        cacheKey = fkey + "_subTextSecondary";
        input = ctgUIHelper.LanguageFilter(subTextSecondary);
        if (ctgGlobal.NeedsUpdate(cacheKey, input) == true)
        {
          e2.innerHTML = input;
        }
      }
    }

    // Stlying and Input Handling...
    // =============================
    //
    PowerUI.Element e = FindFunctionButton(f);
    if (e != null)
    {
      // The button keeps the "function" class in every branch, so FindFunctionButton still finds
      // it later. Unavailable and NotUsed buttons get no handler and an empty value, which
      // UIHandlerProcessor ignores. The other types share handler and value and differ only in
      // class.
      if (available == false) // gray
      {
        SetClassName(e,"function functionNA");
        e["onmousedown"] = string.Empty;
        e.value = string.Empty;
      }
      else if (functionType == FunctionType.Default) // blue
      {
        SetClassName(e,"function functionDefault");
        e["onmousedown"] = "ctgUIBuilder.UIHandler";
        e.value = fkey;
      }
      else if (functionType == FunctionType.Weapon) // preset checks
      {
        SetClassName(e,"function functionWeapon");
        e["onmousedown"] = "ctgUIBuilder.UIHandler";
        e.value = fkey;
      }
      else if (functionType == FunctionType.Yellow) // preset checks
      {
        SetClassName(e,"function functionYellow");
        e["onmousedown"] = "ctgUIBuilder.UIHandler";
        e.value = fkey;
      }
      else if (functionType == FunctionType.Red) // preset checks
      {
        SetClassName(e,"function functionRed");
        e["onmousedown"] = "ctgUIBuilder.UIHandler";
        e.value = fkey;
      }
      else if (functionType == FunctionType.NotUsed) // orange
      {
        SetClassName(e,"function functionNotUsed");
        e["onmousedown"] = string.Empty;
        e.value = string.Empty;  
      }
    }
  }
  /// <summary>
  /// Assigns className only when it differs from the current one.
  /// </summary>
  public void SetClassName(Element e, string className)
  { 
    if (e.className.Equals(className) == true)
    {
      return;
    }
    e.className = className;  
  }
  /// <summary>
  /// More than four buttons use the small style with the functionSubButton0 class throughout. Up to
  /// four get per-index classes, unless the text is red or yellow. A selected button repeats its
  /// class with "Selected". Example: three buttons with the second active and labelled "Auto", key
  /// "functionID_fire", row 0, give class "functionSubButton functionSubButton1
  /// functionSubButton1Selected" and value "functionID_fire_sub0_1".
  /// </summary>
  private string ButtonListToSubText(string key,List<SubButton> subButtonList, int row)
  {
    string subText = string.Empty;
    for (int j = 0; j < subButtonList.Count; j++)
    { 
      SubButton sb = subButtonList[j];
      string s = string.Empty;
      if (subButtonList.Count > 4)
      {
        s = s + "<div class=\"" + "functionSubButtonSmall";
        s = s + " functionSubButton0";
        if (sb.active == true)
        {
          s = s + " functionSubButton0Selected";
        }
      }
      else
      {
        s = s + "<div class=\"" + "functionSubButton";
        string addon = " functionSubButton" + j;

        if (sb.text.ToLower() == "red")
        {
          addon = " functionSubButtonRed";
        }
        else if (sb.text.ToLower() == "yellow")
        {
          addon = " functionSubButtonYellow";
        }
        s = s + addon;
        if (sb.active == true)
        {
          s = s + addon + "Selected";
        }
      }

      s = s + "\"";

      // if we have method...
      s = s + " onmousedown" + "=\"ctgUIBuilder.UIHandler\"";
        s = s + " value=\"" + key + "_sub" + row + "_" + j + "\"";

      s = s + ">";

      s = s + ctgUIHelper.LanguageFilter(sb.text);
      s = s + "</div>";
      subText = subText + s;
    }
    return subText;
  }

  /// <summary>
  /// Builds a div whose id is the key, copies the template's inner markup into it, and appends it
  /// to the chosen container and map. The map's Add throws on a duplicate key, so callers check the
  /// map first, as DisplayFunction does.
  /// </summary>
  private Element AddFunction(int list, FunctionType functionType, string key)
  { 
    if (functionTemplate == null)
    {
      return null;
    }

    // create the div element...
    string html = "<div id=\"" + key + "\" />";
    PowerUI.Element e = new Element(html);
    e.className = "functionTemplate";

    // copy the other elements into it...
    e.innerHTML = functionTemplate.innerHTML;
      
    // insert it in the appropriate location...
    if (list == 0)
    {
      primaryFunctions.AppendNewChild(e);
      primaryFunctionList.Add(key, e);
    }
    else
    {
      secondaryFunctions.AppendNewChild(e);
      secondaryFunctionList.Add(key, e);
    }

    // return it...
    return e;
  }
  /// <summary>
  /// Each Find helper returns the first descendant carrying one class, or null when there is none.
  /// </summary>
  private Element FindFunctionTitle(Element function)
  {
    List<Element> elements = function.getElementsByClassName("functionTitle");
    if (elements == null)
    {
      return null;
    }
    if (elements.Count <= 0)
    {
      return null;
    }
    return elements[0];
  }
  private Element FindFunctionTitleSubText(Element function)
  {
    List<Element> elements = function.getElementsByClassName("functionTitleSubText");
    if (elements == null)
    {
      return null;
    }
    if (elements.Count <= 0)
    {
      return null;
    }
    return elements[0];
  }
  private Element FindFunctionSubText(Element function)
  {
    List<Element> elements = function.getElementsByClassName("functionSubText");
    if (elements == null)
    {
      return null;
    }
    if (elements.Count <= 0)
    {
      return null;
    }
    return elements[0];
  }
  private Element FindFunctionSubTextSecondary(Element function)
  {
    List<Element> elements = 
      function.getElementsByClassName("functionSubTextSecondary");
    if (elements == null)
    {
      return null;
    }
    if (elements.Count <= 0)
    {
      return null;
    }
    return elements[0];
  }
  private Element FindFunctionButtonText(Element function)
  {
    List<Element> elements = function.getElementsByClassName("functionText");
    if (elements == null)
    {
      return null;
    }
    if (elements.Count <= 0)
    {
      return null;
    }
    return elements[0];
  }
  private Element FindFunctionButton(Element function)
  {
    // Matches any element carrying the "function" class, which every button style keeps.
    List<Element> elements = function.getElementsByClassName("function");
    if (elements == null)
    {
      return null;
    }
    if (elements.Count <= 0)
    {
      return null;
    }
    return elements[0];
  }

  /// <summary>
  /// Static, null-safe setter that writes display only when it differs. Rows, labels and the root
  /// element all use it.
  /// </summary>
  public static void SetDisplay(PowerUI.Element e, string display)
  { 
    if (e == null)
    {
      return;
    }
    if (e.style == null)
    {
      return;
    }
    if (e.style.display != display)
    {
      e.style.display = display;
    }
  }
  /// <summary>
  /// Drops the stats and label entries for this GUID, then looks the label up in the document by id
  /// "objectLabel_" plus the GUID. If no element is found, nothing more is done.
  /// </summary>
  public void RemoveObejctLabel(ctgStats stats)
  {
    if (stats == null)
    {
      return;
    }
    string key = stats.localGUID.ToString();
    statsList.Remove(key);
    labelList.Remove(key); 
    string s = "objectLabel_" + key;
    PowerUI.Element e = UI.document.getElementById(s);

    // lets not get carried away...
    if (e == null)
    {
      return;
    }
    divLabels.removeChild(e);
  }
  /// <summary>
  /// Registering again replaces the stored stats but keeps the existing label div. Before
  /// FindElements has run, divLabels and statsList are null and the call does nothing.
  /// </summary>
  public void RegisterObjectLabel(ctgStats stats)
  {
    if (stats == null)
    {
      return;
    }
    if (divLabels == null)
    {
      return;
    }
    if (statsList == null)
    {
      return;
    }
    string key = stats.localGUID.ToString();
		if (statsList.ContainsKey(key) == false)
		{
			statsList.Add(key,stats);
		}
		else
		{
			statsList[key] = stats;
		}
    if (labelList.ContainsKey(key) == false)
    {
      string s = "objectLabel_" + key;
      // The new label's id and value are both "objectLabel_" plus the GUID. UIHandlerProcessor
      // parses the value on a click, and UpdateObjectLabel uses it as the text cache key.
      PowerUI.Element e = new PowerUI.Element("<div id=\"" + s + "\" />");
      e.className = "objectLabel";
      e["onmousedown"] = "ctgUIBuilder.UIHandler";
      e["style"] = "translate:0;";
      e.value = s;
      divLabels.AppendNewChild(e);
      labelList.Add(key, e);
    }
    else
    {
    }
  }
  private void UpdateObjectLabel(ctgStats stats, bool forcehide)
  {
    if (stats == null)
    {
      return;
    }

    //find the matching UI Element
    string key = stats.localGUID.ToString();
    Element v = labelList[key];

    //if it doesn't exist, display an error... likely ctgNetwork error...
    if (v == null)
    {
      ctgServer.Logger.Log(GetType().ToString(),"Label not found!");
      return;
    }

    // Rewritten each frame so the click value and cache key stay "objectLabel_" plus the GUID.
    v.value = "objectLabel_" + key;

    // update visible...
    if (stats.labelIsVisible == false)
    {
      SetDisplay(v, "none");
      return;
    }
    if (forcehide == true)
    {
      SetDisplay(v, "none");
      return;
    }

    // Visible labels display inline, tinted with the stats' label color. The name is written only
    // when the cache reports a change.
    SetDisplay(v, "inline");
    v.style.colorOverlay = stats.labelColor;

    string cacheKey = v.value;
    string input = stats.objectName;
    if (ctgGlobal.NeedsUpdate(cacheKey, input) == true)
    {
      v.innerHTML = input;
    }
    // The label's screen pixel position is truncated to int, converted by the PowerUI renderer
    // into world units, and applied as a transform translate. The conversion is logged on each
    // call.
    int x = (int)stats.labelRect.x;
    int y = (int)stats.labelRect.y;
    Vector3 uv = renderer.PixelToWorldUnit(x, y, 0f);
    ctgServer.Logger.Log(GetType().ToString(),"x: " + x + " y: " + y + " renderer.PixelToWorldUnit(x,y,0) = " + uv);
    PowerUI.Css.ComputedStyle cs = v.style.Computed;
    // Perform a translate... Element#1
    cs.Transform.Translate = uv;
    cs.RequestTransform();
  }
  /// <summary>
  /// The console is used only when it is set, enabled, initialized and not in warp mode.
  /// </summary>
  private bool UseShipConsole()
  {
    if (shipConsole == null)
    {
      return false;
    }
    if (shipConsole.enabled == false)
    {
      return false;
    }
    if (shipConsole.initialized == false)
    {
      return false;
    }
    if (shipConsole.warpMode == true)
    {
      return false;
    }
    return true;
  }
  /// <summary>
  /// Chooses the button class in DisplayFunction. NotUsed buttons are inert, like unavailable ones.
  /// </summary>
  public enum FunctionType { Default, Weapon, NotUsed, Yellow, Red };

  /// <summary>
  /// Rewrites Unity rich-text color tags into spans, but only for the exact listed color values.
  /// Any other &lt;color=...&gt; opening tag is left unchanged, while every &lt;/color&gt; becomes
  /// &lt;/span&gt;.
  /// </summary>
  public static string UnityToHtml(string unityGuiString)
  {
    string htmlString = unityGuiString.Replace("</color>","</span>");
    htmlString = htmlString.Replace("<color=#ffffff>","<span style=\"color:#ffffff;\">");
    htmlString = htmlString.Replace("<color=#888888>","<span style=\"color:#888888;\">");
    htmlString = htmlString.Replace("<color=#666666>","<span style=\"color:#666666;\">");
    htmlString = htmlString.Replace("<color=#444444>","<span style=\"color:#444444;\">");
    htmlString = htmlString.Replace("<color=#00c6ff>","<span style=\"color:#00c6ff;\">");
    htmlString = htmlString.Replace("<color=#ff0000>","<span style=\"color:#ff0000;\">");
    htmlString = htmlString.Replace("<color=#ffff00>","<span style=\"color:#ffff00;\">");
    htmlString = htmlString.Replace("<color=#00ff00>","<span style=\"color:#00ff00;\">");
    htmlString = htmlString.Replace("<color=#aa0000>","<span style=\"color:#aa0000;\">");
    htmlString = htmlString.Replace("<color=#00aa00>","<span style=\"color:#00aa00;\">");
    htmlString = htmlString.Replace("<color=#aaaa00>","<span style=\"color:#aaaa00;\">");
    htmlString = htmlString.Replace("<color=#aa00aa>","<span style=\"color:#aa00aa;\">");
    return htmlString;
  }

  /// <summary>
  /// Emits an image block and, over the same rect, a centered text div. Image closes the image's
  /// own div, and this method closes the text div.
  /// </summary>
  public static string Button(Rect r, string image, Color imageColor, 
                              string text, string textStyle)
  {
    string s = string.Empty;
    s = s + Image(r,image, imageColor);
    s = s + DivFromRect(r,"text-align:center;vertical-align:center;" + textStyle);
    s = s + text;
    s = s + "</div>";
    return s;
  }
  public static string Image(Rect r, string image, Color c)
  { 
    // Any alpha other than 1 adds opacity with two decimals, so alpha 0.5 gives "opacity:0.50;".
    // Full alpha adds none.
    string extraStyle = "color-overlay:" + UIHelper.ColorToHex(c) + ";";
    if (c.a != 1f)
    {
      extraStyle = extraStyle + "opacity:" + c.a.ToString("0.00") + ";";
    }
    return Image(r,image,extraStyle);
  }
  
  /// <summary>
  /// Same img tag as Image, but without the fixed-position wrapper div, so it flows with the
  /// surrounding markup.
  /// </summary>
  public static string ImageInline(Rect r, string image, string extraStyle)
  { 
    string s = string.Empty;
    s = s + "<img src=\"" + image + "\" ";
    s = s + "style=\"width:" + (int)r.width + "px;height:" 
                             + (int)r.height + "px;"  
                             + extraStyle + "\" />";
    return s; 
  }

  /// <summary>
  /// Wraps the img in a fixed-position div built from the rect. Sizes are truncated to whole
  /// pixels.
  /// </summary>
  public static string Image(Rect r, string image, string extraStyle)
  {
    string s = string.Empty;
    s = s + DivFromRect(r,string.Empty);
    s = s + "<img src=\"" + image + "\" ";
    s = s + "style=\"width:" + (int)r.width + "px;height:" 
                             + (int)r.height + "px;"  
                             + extraStyle + "\" />";
    s = s + "</div>";
    return s;
  }

  public static string DivFromRect(Rect r, string extraStyle)
  {
    return DivFromRect(r,string.Empty, extraStyle);
  }
  /// <summary>
  /// Returns only the opening tag, so the caller must close it with "&lt;/div&gt;". Coordinates are
  /// truncated, so x 10.7 gives left:10px. The class attribute is left out when cssClass is empty.
  /// </summary>
  public static string DivFromRect(Rect r, string cssClass, string extraStyle)
  {
    string s = "<div ";
    if (cssClass != string.Empty)
    {
      s = s + "class=\"" + cssClass + "\" ";
    }
    s = s + "style=\"position:fixed;";
    s = s + "left:" + (int)r.x + "px;";
    s = s + "top:" + (int)r.y + "px;";
    s = s + "width:" + (int)r.width + "px;";
    s = s + "height:" + (int)r.height + "px;";
    if (extraStyle != string.Empty)
    {
      s = s + extraStyle;
    }
    s = s + "\">";
    return s;
  }

} // eol
