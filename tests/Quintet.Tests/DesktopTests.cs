using UnityEngine;
using Xunit;

// A Linux desktop player (UNITY_STANDALONE): Quit, Full Screen and Escape, from the program's start.
public class DesktopTests {

	[Fact]
	public void QuitEndsTheSessionWithTheServiceAndThenThePlayer () {
		string name = WebServiceTests.SignUp();
		StartTests.Step("Options", 5);
		StartTests.Step("Quit", 5);
		// the Quit panel's tab, then its Quit button
		EngineHost.Click("Quit");
		StartTests.Step("Quit", 120);
		Assert.True(EngineHost.HasQuit);

		// started again, a guest's user list no longer has the account that quit
		Play.Restart();
		EngineHost.Frame(200);
		StartTests.Step("Play as Guest", 490);
		// This only checks that the guest's user list was drawn at all, so the next assert is not
		// passing on an empty screen.
		Assert.Contains(EngineHost.Drawn, line => line.StartsWith("Label: US Server: "));
		Assert.DoesNotContain(EngineHost.Drawn, line => line.Contains(name));
	}

	[Fact]
	public void FullScreenOnThenOffBringsTheWindowBack () {
		StartTests.Boot();
		Screen.SetResolution(1280, 720, false);
		EngineHost.Frame(200);
		StartTests.Step("Options", 5);
		FourthOfTheGraphicsPanel("On");
		Assert.True(Screen.fullScreen);
		// Full screen takes the host display's width, 1920.
		Assert.Equal(1920, Screen.width);

		FourthOfTheGraphicsPanel("Off");
		Assert.False(Screen.fullScreen);
		// Going back to a window restores the 1280 × 720 set before full screen was turned on.
		Assert.Equal(1280, Screen.width);
		Assert.Equal(720, Screen.height);
	}

	// the fourth "On" or "Off" of the Graphics panel is Full Screen's (after atmosphere, anti-aliasing, bloom)
	static void FourthOfTheGraphicsPanel (string text) {
		for (int i = 0; i < 4; i++) {
			EngineHost.Click(text);
		}
		EngineHost.Frame(5);
	}

	static void Escape (bool optionsShown) {
		EngineHost.Press(KeyCode.Escape);
		EngineHost.Frame(5);
		Assert.Equal(optionsShown, EngineHost.Drawn.Contains("Label: Options"));
	}

	[Fact]
	public void EscapeOpensAndClosesTheOptionsInTheMenuAndOnTheConsole () {
		StartTests.Boot();
		EngineHost.Frame(200);
		Escape(true);
		Escape(false);

		// The same Escape pair is checked again on the ship console.
		StartTests.Launch("Getting Started", "Tutorial");
		Escape(true);
		Escape(false);
	}
}
