// Stand-in for the OUYA console SDK (OuyaSDK, IOuyaController, XBox360Controller, OuyaExampleCommon): no controller is attached; listeners register and hear nothing; reads return rest values.
using System.Collections.Generic;

public class OuyaSDK {
	public enum OuyaPlayer { unknown = 0, player1 = 1, player2, player3, player4, player5, player6, player7, player8 }

	public enum KeyEnum { BUTTON_O, BUTTON_U, BUTTON_Y, BUTTON_A, BUTTON_L1, BUTTON_R1, BUTTON_L2, BUTTON_R2, BUTTON_L3, BUTTON_R3, DPAD_UP, DPAD_DOWN, DPAD_LEFT, DPAD_RIGHT, AXIS_LS_X, AXIS_LS_Y, AXIS_RS_X, AXIS_RS_Y }

	public interface IMenuButtonUpListener {
		void OuyaMenuButtonUp ();
	}

	public interface IMenuAppearingListener {
		void OuyaMenuAppearing ();
	}

	public interface IPauseListener {
		void OuyaOnPause ();
	}

	public interface IResumeListener {
		void OuyaOnResume ();
	}

	// The names of the attached joysticks: none.
	public static string[] Joysticks = new string[0];

	static readonly List<IMenuButtonUpListener> menuButtonUpListeners = new List<IMenuButtonUpListener>();
	static readonly List<IMenuAppearingListener> menuAppearingListeners = new List<IMenuAppearingListener>();
	static readonly List<IPauseListener> pauseListeners = new List<IPauseListener>();
	static readonly List<IResumeListener> resumeListeners = new List<IResumeListener>();

	/// <summary>
	/// Always leaves the list empty, whereas the SDK refills it from the joystick names Unity
	/// reports, so code that looks a player's controller up by joystick name finds none here.
	/// </summary>
	public static void UpdateJoysticks () {
		Joysticks = new string[0];
	}

	public static IOuyaController GetSupportedController (OuyaPlayer player) {
		return null;
	}

	public static void registerMenuButtonUpListener (IMenuButtonUpListener listener) {
		if (!menuButtonUpListeners.Contains(listener)) menuButtonUpListeners.Add(listener);
	}

	public static void unregisterMenuButtonUpListener (IMenuButtonUpListener listener) {
		menuButtonUpListeners.Remove(listener);
	}

	public static void registerMenuAppearingListener (IMenuAppearingListener listener) {
		if (!menuAppearingListeners.Contains(listener)) menuAppearingListeners.Add(listener);
	}

	public static void unregisterMenuAppearingListener (IMenuAppearingListener listener) {
		menuAppearingListeners.Remove(listener);
	}

	public static void registerPauseListener (IPauseListener listener) {
		if (!pauseListeners.Contains(listener)) pauseListeners.Add(listener);
	}

	public static void unregisterPauseListener (IPauseListener listener) {
		pauseListeners.Remove(listener);
	}

	public static void registerResumeListener (IResumeListener listener) {
		if (!resumeListeners.Contains(listener)) resumeListeners.Add(listener);
	}

	public static void unregisterResumeListener (IResumeListener listener) {
		resumeListeners.Remove(listener);
	}
}

public interface IOuyaController {
}

public class XBox360Controller : IOuyaController {
}

public class OuyaExampleCommon {
	public static OuyaSDK.OuyaPlayer Player = OuyaSDK.OuyaPlayer.player1;

	public static bool GetButton (OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player) {
		return false;
	}

	public static bool GetButton (int button, OuyaSDK.OuyaPlayer player) {
		return false;
	}

	public static float GetAxis (OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player) {
		return 0f;
	}
}
