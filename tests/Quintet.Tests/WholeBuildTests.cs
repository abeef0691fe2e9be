using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's own classes that the first commit used and lacked, through the code that calls them.
public class WholeBuildTests {

	[Fact]
	public void InfoBlinkFadesDownToItsFloorAndBackUp () {
		// ShipConsole's infoBlink: new ctgFadeInOut(2, 0.3f), updated once a frame.
		ctgFadeInOut blink = new ctgFadeInOut(2, 0.3f);
		for (int frame = 0; frame < 10; frame++) {
			blink.UpdateFade();
		}
		Assert.Equal(1f - 20f / 60f, blink.GetAlpha(), 3);

		for (int frame = 0; frame < 20; frame++) {
			blink.UpdateFade();
		}
		Assert.Equal(0.6f, blink.GetAlpha(), 1);
	}

	[Fact]
	public void ShipConsoleKeepsEachConsolesLogLines () {
		EngineHost.Reset();
		GameObject go = new GameObject("ShipConsoleController");
		go.SetActive(false);
		ShipConsole console = go.AddComponent<ShipConsole>();

		console.AddToConsoleLog(" Helm ", "Shields up");
		console.AddToConsoleLog("helm", "Hull breach<br/>");

		Assert.Equal("Shields up<br/>Hull breach<br/>", console.GetConsoleLog("HELM"));
		Assert.Equal(string.Empty, console.GetConsoleLog("science"));
		console.ClearAllConsoleLogs();
		Assert.Equal(string.Empty, console.GetConsoleLog("helm"));
	}

	[Fact]
	public void LoggerWritesTheLogAndKeepsItsRecentLines () {
		TextWriter stdout = Console.Out;
		StringWriter captured = new StringWriter();
		Console.SetOut(captured);
		try {
			ctgServer.Logger.Log("ctgTest", "hello");
			ctgServer.Logger.LogError("ctgTest", "bad");
		}
		finally {
			Console.SetOut(stdout);
		}

		Assert.Equal("[ctgTest] hello" + Environment.NewLine + "Error: [ctgTest] bad" + Environment.NewLine, captured.ToString());
		Assert.EndsWith("[ctgTest] hello\n[ctgTest] bad", ctgServer.Logger.LogToString());
	}

	[Fact]
	public void AudioVolumesAreKeptAcrossARestartOfTheController () {
		EngineHost.Reset();
		GameObject first = new GameObject("SceneController");
		first.AddComponent<ctgSceneController>();
		ctgAudioController audio = first.AddComponent<ctgAudioController>();
		audio.SetMusicVolume(0.25f);
		audio.SetSoundEffectsVolume(2f);
		UnityEngine.Object.DestroyImmediate(first);

		GameObject second = new GameObject("SceneController");
		second.AddComponent<ctgSceneController>();
		second.AddComponent<ctgAudioController>();
		ctgAudioController restarted = ctgAudioController.GetSceneAudioController();

		Assert.NotSame(audio, restarted);
		Assert.Equal(0.25f, restarted.GetMusicVolume());
		Assert.Equal(1f, restarted.GetSoundEffectsVolume());
		Assert.Equal(1f, restarted.GetVoiceChatVolume());
	}
}
