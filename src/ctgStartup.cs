/*
 * Runs the startup screen. Start sets quality, picks the network system from PlayerPrefs and
 * decides which prompts are pending; on OUYA these are overscan (asked once) and joystick choice
 * (when more than one is connected). OnGUI draws one prompt at a time, in the order fullscreen,
 * joystick, overscan; otherwise it shows loading text and a fade. Update watches the streaming
 * progress of the "Menu" level. After every prompt is answered, progress reaches 100 and a
 * two-second countdown ends, Update loads Menu additively. It destroys this object once the
 * countdown is zero and a main camera exists.
 */
using UnityEngine;

public class ctgStartup : MonoBehaviour {
	
	/// <summary>
	/// Pending prompts. While any of them is true, the Menu load waits.
	/// </summary>
	private bool	askingFullScreen = false;
	private bool	askingJoystick = false;
	private bool	askingOverscan = false;
	private bool	isExiting = false;
	
	private UIHelper ctgUIHelper;
	private ctgJoystick joystick;
	private ctgOptions options;
	
	private float	xScale = 1.0f;
	private float	yScale = 1.0f;
	
	private ctgGlobalVariables ctgGlobal;
	private ctgNetworkController ctgNet;
	private bool loadedAssets;
	
	/// <summary>
	/// Seconds to wait after streaming completes before loading Menu and finishing the fade.
	/// </summary>
	private float countDown = 2.0f;
	
	private string loadingString = string.Empty;
	
	/// <summary>
	/// Set by the fullscreen prompt and applied in Update only after every prompt is answered.
	/// </summary>
	private bool switchToFullScreen;
	
	public void Start() {
		
		ctgOptions.SetQualityLevel();
		options = ctgOptions.GetSceneOptions();
		
		ctgUIHelper = GameObject.Find("UIController").GetComponent<UIHelper>();
		ctgGlobal = ctgGlobalVariables.GetSceneGlobalVariables();
		ctgGlobal.SaveRes();
		ctgNet = ctgNetworkController.GetSceneNetworkController();
		// The stored int is cast to the enum, and the default applies when the key is unset.
		int which = PlayerPrefs.GetInt("networkSystem",ctgNetworkController.defaultNetworkSystem);
		ctgNet.SetNetworkSystem((ctgNetworkController.NetworkSystem)which);
		joystick = ctgJoystick.GetSceneJoyStick();
		
		isExiting = false;
		askingOverscan = false;
		askingFullScreen = false;
		
		// When the game already runs fullscreen, the setting is recorded and there is no prompt.
		if (Screen.fullScreen) {
			askingFullScreen = false;
			ctgGlobal.SetFullScreen();
		}
		
		if (ctgGlobalVariables.IsOUYA()) {
			ctgGlobal.SetFullScreen();
			askingFullScreen = false;
			askingJoystick = false;
			askingOverscan = false;
			// This stays 0 until OK is pressed in AskOverscan, so the overscan prompt appears only
			// until then.
			int haveAskedForOverscan = PlayerPrefs.GetInt("HaveAskedForOverscan",0);
			if (haveAskedForOverscan == 0) {
				askingOverscan = true;
			}
			string[] joystickList = ctgJoystick.JoystickList();
			if (joystickList != null) {
				ctgServer.Logger.Log(GetType().ToString(), "Joysticks found: " + joystickList.Length.ToString());
				if (joystickList.Length > 0) {
					for (int i = 0; i < joystickList.Length; i++) {
						ctgServer.Logger.Log(GetType().ToString(), joystickList[i]);
					}
					// One joystick needs no choice, so only two or more start the prompt.
					if (joystickList.Length > 1) {
						askingJoystick = true;
					}
				}
			}
		}
	}
	
	private void Update() {
		
		joystick.CheckJoystick();
		
		// Progress from 0 to 1, scaled and truncated. For example, 0.999 becomes 99, so
		// "Initializing..." appears only at exactly 1.0.
		int progress = (int)(Application.GetStreamProgressForLevel("Menu") * 100.0f);
		
		if (progress == 100) {
			loadingString = "Initializing...";
		}
		else {
			loadingString = "Loading..." + progress.ToString();
		}
		
		// Nothing here resets isExiting, so once set it stays true.
		if (!askingFullScreen && !askingJoystick && !askingOverscan) { 
			isExiting = true;
		}
		
		// Clearing the flag makes the switch happen once.
		if (isExiting && switchToFullScreen && !Screen.fullScreen) {
			switchToFullScreen = false;
			ctgGlobal.SetFullScreen();
		}
		
		if (progress == 100) {
			// The countdown runs only after streaming completes, going from 2 to 0 over two
			// seconds.
			countDown = Mathf.Clamp( countDown - Time.deltaTime, 0.0f, 2.0f);
			
			if (!loadedAssets) {
				// loadedAssets ensures LoadLevelAdditiveAsync is called only once.
				if (countDown == 0 && !askingJoystick && !askingFullScreen && !askingOverscan) {
					if (Application.CanStreamedLevelBeLoaded("Menu")) {
						loadedAssets = true;
						Application.LoadLevelAdditiveAsync("Menu");
					}
				}
			}
		}
		
		// Camera.main is the first enabled camera tagged MainCamera, so this object remains until
		// such a camera appears.
		if (countDown == 0 && Camera.main != null) {
			Destroy(gameObject);
		}
	}
	
	private void OnGUI() {
		
		ctgUIHelper.GetScale(out xScale, out yScale);
		// Paints a full black backdrop every frame, and prompts and text are drawn over it.
		ctgUIHelper.BlackOut(1.0f);
		
		if (askingFullScreen) {
			AskFullScreen();
		}
		else if (askingJoystick) {
			AskJoystick();
		}
		else if (askingOverscan) {
			AskOverscan();
		}
		else {
			ShowLoading();
			
			// In the last second a second BlackOut is drawn with a value rising toward 1. For
			// example, countDown 0.25 gives 0.75.
			if (countDown <= 1.0f) {
				ctgUIHelper.BlackOut(1.0f - countDown);
			}
		}
	}
	
	private void ShowLoading() {
		
		// On desktop there is no loading text, only the black backdrop.
		if (ctgGlobalVariables.IsDesktop()) {
			return;
		}
		
		GUILayout.BeginArea(new Rect(0,0,Screen.width,Screen.height));
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(loadingString,ctgUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	private void AskOverscan() {
		
		Rect drawArea = new Rect(0,0,Screen.width,Screen.height);
		Rect boxArea = new Rect(0,0,Screen.width,Screen.height);
		
		// The box is inset by the left and top margins on both opposite sides.
		boxArea.x += ctgUIHelper.masterMarginLeft;
		boxArea.width -= boxArea.x*2;
		boxArea.y += ctgUIHelper.masterMarginTop;
		boxArea.height -= boxArea.y*2;
		GUI.DrawTexture(boxArea,ctgUIHelper.whiteTex);
		// A black box 4 scaled pixels smaller is drawn on top, leaving a thin white frame whose
		// visibility shows the overscan setting.
		boxArea.x += 4.0f * xScale;
		boxArea.y += 4.0f * yScale;
		boxArea.width -= (4.0f * xScale* 2);
		boxArea.height -= (4.0f * yScale * 2);
		GUI.DrawTexture(boxArea,ctgUIHelper.blackTex);
		
		GUILayout.BeginArea(drawArea);
		GUILayout.BeginVertical();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Adjust for TV Overscan",ctgUIHelper.mainTitle);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Lower the settings as much as you can and still see the white box around the screen.",ctgUIHelper.mediumHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		

		float x = 40.0f * xScale;
		float w = 320.0f * xScale;
		float h = 30.0f * yScale;
		GUIStyle buttonStyle = new GUIStyle(ctgUIHelper.normalText);
		
		GUILayout.Space(20);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		options.OptionsAdjustForTV(x,h,buttonStyle,w,drawArea,true);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(40);

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// OK, the A button or the B button all confirm, and the stored flag stops the prompt from
		// appearing again.
		if (ctgUIHelper.GreenMediumButton("OK",drawArea) || joystick.AButtonPressed() || joystick.BButtonPressed()) {
			PlayerPrefs.SetInt("HaveAskedForOverscan",1);
			askingOverscan = false;
			ctgGlobal.PlayButtonSelect();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
	}
	
	private void AskJoystick() {
		
		string[] joystickList = ctgJoystick.JoystickList();
		// Rechecked every frame. If joysticks are unplugged down to one, the prompt closes itself.
		if (joystickList == null) {
			ctgServer.Logger.Log(GetType().ToString(), "List became null");
			askingJoystick = false;
			return; 
		}
		if (joystickList.Length <= 1) {
			ctgServer.Logger.Log(GetType().ToString(), "Less than 2 joysticks");
			askingJoystick = false;
			return;
		}
		Rect drawArea = new Rect(0,0,Screen.width,Screen.height);
		GUILayout.BeginArea(drawArea);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Multiple Joysticks",ctgUIHelper.mainTitle);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("It looks like you have more than one joystick connected.\nPress a button on the joystick you want to use.",ctgUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		
		
		// 0 means no joystick pressed anything this frame, so the prompt keeps waiting.
		OuyaSDK.OuyaPlayer joystickChoice = ctgJoystick.WhichPlayerPressedSomething();
		if (joystickChoice != 0) {
			
			joystick.SetCurrentPlayer(joystickChoice);
			askingJoystick = false;
			ctgGlobal.PlayButtonSelect();	
		}
	}
	
	private void AskFullScreen() {
		
		Rect drawArea = new Rect(0,0,Screen.width,Screen.height);
		GUILayout.BeginArea(drawArea);
		GUILayout.BeginVertical();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Go Fullscreen!",ctgUIHelper.largeHeading);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Fullscreen mode looks gorgeous with a much better frame rate.",ctgUIHelper.normalText);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(20);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// "No" only closes the prompt. "Fullscreen!" sets a flag that Update applies later instead
		// of switching inside OnGUI.
		if (ctgUIHelper.RedMediumButton("No",drawArea)) {
			askingFullScreen = false;
			switchToFullScreen = false;
			ctgGlobal.PlayButtonSelect();
		}
		GUILayout.Space(200);
		if (ctgUIHelper.GreenButton("Fullscreen!",ctgUIHelper.wideButton,true,drawArea)) {
			askingFullScreen = false;
			switchToFullScreen = true;
			ctgGlobal.PlayButtonSelect();
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.FlexibleSpace();
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
	}
}
