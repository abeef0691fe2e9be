using UnityEngine;
using Xunit;

// ctgOptions' panels, the chat and the end of a game, from the program's start.
public class OptionsTests {

	static ctgOptions Options () {
		return ctgOptions.GetSceneOptions();
	}

	static void Click (params string[] texts) {
		foreach (string text in texts) {
			EngineHost.Click(text);
		}
		EngineHost.Frame(5);
	}

	[Fact]
	public void EachPanelsSettingsHoldAfterARestart () {
		StartTests.Boot();
		EngineHost.Frame(200);
		StartTests.Step("Options", 5);
		Click("low", "es", "5%", "0.75", "4");
		// the first "On" is the planet atmosphere's (on already), then anti-aliasing and bloom
		Click("On", "On", "On");
		Click("Off");
		StartTests.Step("Sound", 5);
		Click("low", "low", "low");
		StartTests.Step("Controls", 5);
		Click("Off", "Off", "0.10", "0.10");
		StartTests.Step("UI Skin", 5);
		Click("Yes");
		StartTests.Step("Kiosk", 5);
		EngineHost.Type("txtDeviceID", "Bridge1");
		Click("Labels");
		StartTests.Step("OK", 5);

		Play.Restart();
		EngineHost.Frame(200);

		UIHelper ui = UIHelper.GetSceneUIHelper();
		ctgCamera cam = Camera.main.GetComponent<ctgCamera>();
		ctgAudioController audio = ctgAudioController.GetSceneAudioController();
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal("es", ui.language);
		Assert.Equal(2, ui.TVAdjust);
		Assert.Equal(0.75f, ui.GetScale());
		Assert.Equal(4, QualitySettings.antiAliasing);
		Assert.True(cam.bloom);
		Assert.Equal(4f, cam.posSpeed);
		Assert.False(Options().drawPlanetAtmosphere);
		Assert.Equal(0.25f, audio.GetMusicVolume());
		Assert.Equal(0.25f, audio.GetSoundEffectsVolume());
		Assert.Equal(0.25f, audio.GetVoiceChatVolume());
		Assert.Equal(1, Options().helmYAxis);
		Assert.Equal(1, Options().tacticalYAxis);
		Assert.Equal(0.10f, ctgJoystick.GetSceneJoyStick().joystickDeadZone);
		Assert.Equal(0.10f, ctgJoystick.GetSceneJoyStick().joystickDeadZoneRoll);
		Assert.Equal(1, ctgUIBuilder.GetSceneUIBuilder().uiSkinningEnabled);
		Assert.Equal("Bridge1", ctgGlobalVariables.GetSceneGlobalVariables().Get("deviceid"));
		Assert.Equal(1, Options().currentViewScreenSetting);
	}
}
