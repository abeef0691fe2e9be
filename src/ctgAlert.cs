/*
 * Tracks a ship's alert level (0, 1 or 2, matching the labels None, Yellow and Red) and draws it
 * as a selectable control. HandleUpdate runs two timers: a lockout that limits how often a level
 * can be requested, and a blink toggle used while the level is 1 or 2. In Draw, a press on one of
 * the sub-buttons goes through SelectByNumber, which sends a request through the target interface
 * instead of changing the level locally. SetAlertStatus stores the level in the parent interface's
 * stats, and it plays a sound only when that interface is the console's current target.
 */
using UnityEngine;

public class ctgAlert : ctgShipComponent {
	
	/// <summary>
	/// flipDown is the length of one blink phase and canUseCountDown is the lockout after a
	/// request, both in seconds.
	/// </summary>
	private float flipDown = 1.0f;
	private float canUseCountDown = 2.0f;
	private float flipDownLeft;
	private float canUseCountDownLeft;
	
	/// <summary>
	/// Labels separated by pipes, where each index is the alert level. Draw splits this string on
	/// every call.
	/// </summary>
	private string textList = "None|Yellow|Red";
	private bool flipper;
	
	private Color[] colorList;
	/// <summary>
	/// Indexed by alert level. A null entry means that level plays no sound.
	/// </summary>
	public AudioClip[] alertList;
	
	private ShipConsole shipConsole; 
	
	public override void Initialize() {
		
		shipConsole = ShipConsole.GetSceneShipConsole();
		
		LoadBasics();
	
		colorList = new Color[3];
		colorList[0] = ctgUIHelper.colorGreen;
		colorList[1] = ctgUIHelper.colorYellow;
		colorList[2] = ctgUIHelper.colorRed;
		
		initialized = true;
	}
	
	public override void HandleUpdate() {
		base.HandleUpdate();
		
		// Clamped, so the lockout stops at 0 and never goes negative.
		canUseCountDownLeft = Mathf.Clamp( canUseCountDownLeft - Time.deltaTime, 0, canUseCountDown);
		
		flipDownLeft = Mathf.Clamp( flipDownLeft - Time.deltaTime, 0, flipDown);
		
		// The exact comparison with zero works because Clamp pins the value to 0 once the
		// decrement passes it. The toggle flips once per second, so one full blink lasts two
		// seconds.
		if (flipDownLeft == 0) {
			flipDownLeft = flipDown;
			flipper = !flipper;
		}
	}
	
	public void SetAlertStatus(int i) {
		
		
		if (shipConsole == null) {
			//no more console - we're dead
			return;
		}
		// Restarts the inherited cool-down on every call, remote ships included.
		coolDownLeft = coolDown;
		
		//Set alert status on remote ship interface
		parentInterface.GetStats().alertStatus = i;
		
		//return if we don't have the ability to do anything ... we may be just setting the value for the remote ship
		//only sounds and user interface stuff go beyond this point
		if (parentInterface != shipConsole.GetTargetInterface()) {
			return;
		}
		
		//out of bounds - just return
		if (i >= alertList.Length) {
			return;
		}
		
		// Starts the blink in its lit phase, so a new alert shows at once.
		flipper = true;
		AudioClip clip = alertList[i];
		if (clip == null) {
			return;
		}
		shipConsole.PlaySoundEffect(clip);
		
	}
	
	public override bool Draw (ctgInterface targetInterface,int which,float xScale, float yScale,int buttonID) {
		
		if (!initialized) {
			Initialize();
		}
		
		if (ctgUIHelper == null) {
			return false;
		}
		
		string metaphoreText = string.Empty;
		Color metaphoreColor = ctgUIHelper.colorBlue;
		bool showActive = false;
		if (CanActivate()) {
			showActive = true;
		}
		
		string name = componentName;
		string value = string.Empty;
		Color valueColor = ctgUIHelper.colorGreen;
		bool showMeter = false;
		// With "None|Yellow|Red" this makes three sub-buttons with ids 0 to 2 and input ids such
		// as "buttonid_5_sub0_2".
		string[] textArray = textList.Split('|');
		
		int i = parentInterface.GetStats().alertStatus;
		
		int x = 0;
		
		string subID = string.Empty;
		
		System.Collections.Generic.List<SubButton> buttons = null;
		if (textArray.Length > 1) {
			buttons = new System.Collections.Generic.List<SubButton>();
			for (x = 0; x < textArray.Length; x++) {
				subID = "buttonid_" + buttonID + "_sub0_" + x;
				if (uiBuilder.InputDown(subID, true)) {
					SelectByNumber(targetInterface,x);
				}
				SubButton subButton = new SubButton();
				subButton.id = x.ToString();
				subButton.text = textArray[x];
				subButton.active = false;
				// Only the button matching the stored level is highlighted.
				if (i == x) {
					subButton.active = true;
				}
				buttons.Add(subButton);
			}
		}
		
		string mLabel = string.Empty;
		ctgUIBuilder.FunctionType functionType = ctgUIBuilder.FunctionType.Default;
		showActive = false;
		// Levels 1 and 2 pick a coloured style and blink with flipper. Level 0 keeps the default
		// style and never blinks.
		if (i == 1) {
			functionType = ctgUIBuilder.FunctionType.Yellow;
			showActive = flipper;
		}
		
		if (i == 2) {
			functionType = ctgUIBuilder.FunctionType.Red;
			showActive = flipper;
		}
		
		uiBuilder.DisplayFunction(0,functionType,showActive,"componentButtonID_"+buttonID,name,value,mLabel,metaphoreText,buttons,string.Empty,null);
		
		if (uiBuilder.InputDown("buttonid_"+buttonID, true)) {
			
		}
		return true;
	}
	
	private void SelectByNumber(ctgInterface targetInterface, int i) {
		// During the two-second lockout, further presses are dropped.
		if (canUseCountDownLeft > 0) {
			return;
		}
		canUseCountDownLeft = canUseCountDown;
		// Message format is "a|l|" followed by the level, for example "a|l|2" for red.
		targetInterface.SendData("a|l|" + i.ToString());
	}
}
