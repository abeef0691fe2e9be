using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// Voice chat: the game's client (ctgClientController) with the voice server stand-in, from the program's start.
public class VoiceTests {

	static ctgClientController Client () {
		return ctgClientController.GetSceneClientController();
	}

	// An account (the panel tells a guest to log in) launches the Tutorial in USS Test and opens the console's voice panel.
	static string LaunchSignedIn (string voiceServer = null) {
		string name = WebServiceTests.SignUp(voiceServer: voiceServer);
		EngineHost.Type("txtShipName", "USS Test");
		EngineHost.Frame(30);
		StartTests.Step("Next >", 30);
		StartTests.Step("Getting Started", 30);
		StartTests.Step("Tutorial", 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
		EngineHost.Click("Launch!");
		// Frames run until the ship exists rather than a fixed count. The voice panel is then
		// opened from the console.
		MissionsTests.FramesUntil(() => GameObject.FindWithTag("LocalPlayer") != null);
		Play.FindByValue(PowerUI.UI.document.html, "chatvoicecomm").OnMouseDown();
		EngineHost.Frame(2);
		return name;
	}

	// what the panel lists under a channel's button
	static List<string> Under (string channel) {
		List<string> drawn = EngineHost.Drawn;
		List<string> lines = new List<string>();
		// Collects the lines after the channel's button, up to the next "Your Ship" or "Close".
		// IndexOf gives -1 when the button is missing, so i starts at 0 and the list stays empty.
		for (int i = drawn.IndexOf("Button: " + channel) + 1; i > 0 && i < drawn.Count && drawn[i] != "Button: Your Ship" && drawn[i] != "Button: Close"; i++) {
			lines.Add(drawn[i]);
		}
		return lines;
	}

	// another user of the voice server, a connection of the test's own
	static StreamWriter Connect (TcpClient other, string name) {
		// The address is host:port, split at the colon.
		string[] address = GameService.voiceChatServer.Split(':');
		other.Connect(address[0], int.Parse(address[1]));
		// Each command is one tab-separated line ending in \n, flushed at once.
		StreamWriter writer = new StreamWriter(other.GetStream()) { AutoFlush = true, NewLine = "\n" };
		writer.WriteLine("login\t" + name);
		return writer;
	}

	[Fact]
	public void ThePanelListsTheScenarioAndShipChannelsWithThePlayerInTheShipsThenSwitchesAndLeaves () {
		string name = LaunchSignedIn();
		string me = "Label:  " + name;
		MissionsTests.FramesUntil(() => Under("Your Ship").Contains(me));
		Assert.Contains("Label: Connected to server.", EngineHost.Drawn);
		Assert.Equal(new[] { "Label: (empty)" }, Under("Scenario"));
		Assert.Equal(new[] { me }, Under("Your Ship"));

		EngineHost.Click("Scenario");
		MissionsTests.FramesUntil(() => Under("Scenario").Contains(me));
		Assert.Equal(new[] { me }, Under("Scenario"));
		Assert.Equal(new[] { "Label: (empty)" }, Under("Your Ship"));

		EngineHost.Click("Scenario");
		MissionsTests.FramesUntil(() => !Under("Scenario").Contains(me));
		Assert.Equal(new[] { "Label: (empty)" }, Under("Scenario"));
		Assert.Equal(new[] { "Label: (empty)" }, Under("Your Ship"));
	}

	[Fact]
	public void AnotherUserInTheChannelIsListedDrawnTalkingWhileItsVoiceArrivesAndIsMutedAndBefriended () {
		string name = LaunchSignedIn();
		ctgAudioController.GetSceneAudioController().SetVoiceChatVolume(0.25f);
		using (TcpClient other = new TcpClient()) {
			StreamWriter wingman = Connect(other, "Wingman");
			wingman.WriteLine("join\tquintet_ship|USS Test");
			MissionsTests.FramesUntil(() => Under("Your Ship").Contains("Button:  Wingman"));
			Assert.Equal(new[] { "Label:  " + name, "Button:  Wingman" }, Under("Your Ship"));

			MissionsTests.FramesUntil(() => {
				// Sent again on every check until the name is drawn talking. 320 bytes are 160
				// 16-bit samples, the clip length checked below.
				wingman.WriteLine("voice\t" + Convert.ToBase64String(new byte[320]));
				return EngineHost.Drawn.Contains("Button: •Wingman");
			});
			Assert.Contains("Button: •Wingman", EngineHost.Drawn);
			// played at the Voice Chat Volume
			Assert.Contains(Client().GetComponents<AudioSource>(), s => s.clip != null && s.clip.samples == 160 && s.volume == 0.25f);
			// Normalize incoming audio: on, a packet's loudest sample (a quarter of full scale) plays at full scale; off, as it came
			AudioSource voice = Array.Find(Client().GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "voice");
			float LoudestPlayed (int autoGain) {
				Client().SetVoiceChatAutoGain(autoGain);
				// Cleared so only a packet played after the gain change is read.
				voice.clip = null;
				float[] played = new float[2];
				MissionsTests.FramesUntil(() => {
					// 16-bit samples 8192 and 4096
					wingman.WriteLine("voice\t" + Convert.ToBase64String(new byte[] { 0, 0x20, 0, 0x10 }));
					return voice.clip != null && voice.clip.GetData(played, 0) && played.Max() > 0;
				});
				return played.Max();
			}
			// 8192 of 32768 is 0.25. With auto gain it is scaled to 1; without it, it stays 0.25.
			Assert.Equal(1f, LoudestPlayed(1), 3);
			Assert.Equal(0.25f, LoudestPlayed(0), 3);
			// and no longer talking a quarter second after the last
			MissionsTests.FramesUntil(() => EngineHost.Drawn.Contains("Button:  Wingman"));
			Assert.Contains("Button:  Wingman", EngineHost.Drawn);

			// The button's text begins with a space, as drawn.
			StartTests.Step(" Wingman", 2);
			Assert.Contains("Label: Mute Audio", EngineHost.Drawn);
			// Yes on both rows: Mute Audio, On friends list
			EngineHost.Click("Yes");
			EngineHost.Click("Yes");
			EngineHost.Frame(2);
			ctgGameService gs = ctgGameService.GetSceneGameService();
			Assert.True(gs.IsMuted("Wingman"));
			Assert.True(gs.IsFriend("Wingman"));
		}
	}

	[Fact]
	public void RangeDrillCountsItsTargetsOnTheVoiceServerAndAComparisonTakesItsBranch () {
		using (TcpClient other = new TcpClient()) {
			// the count outlives the sessions: another player clears it first
			StreamWriter range = Connect(other, "Range Officer");
			range.WriteLine("nvp\t1\tc1008|targets\t");
			// Reads time out after five seconds instead of blocking the test.
			other.ReceiveTimeout = 5000;
			StreamReader reader = new StreamReader(other.GetStream());
			// what the server sent at the login (the pairs, then the users) is read past
			while (!reader.ReadLine().StartsWith("users")) {
			}
			StartTests.Launch("Created By Other Players", "Range Drill");
			Assert.True(Client().IsConnected());
			// Empty, as the other player set it before the launch.
			Assert.Equal(string.Empty, Client().GetNVPValue("c1008|targets"));
			// 480 frames bring the target in before it is sent "a|d".
			EngineHost.Frame(480);
			MissionsTests.Named("Target").RemoteSendData("a|d");
			EngineHost.Frame(30);

			Assert.Equal("1", Client().GetNVPValue("c1008|targets"));
			// the server told the other player
			string line;
			// Every line before the update is skipped. The stream ending first fails the test.
			while ((line = reader.ReadLine()) != "nvp\tc1008|targets\t1") {
				Assert.NotNull(line);
			}
			// "gte 1" ran its action: the mission text, its @0 the count
			Assert.Contains("Targets down: 1", PowerUI.UI.document.getElementById("scenarioinfo").innerHTML);

			// a mission text's @0 and @1: each its own variable's value
			range.WriteLine("nvp\t1\tc1008|hits\t7");
			range.WriteLine("nvp\t1\tc1008|misses\t3");
			MissionsTests.FramesUntil(() => Client().GetNVPValue("c1008|misses") == "3");
			// "hits" fills @0 and "misses" fills @1.
			ctgNetworkController.GetSceneNetworkController().MissionText("Hits: @0, misses: @1", "all", "hits", "misses", "");
			MissionsTests.FramesUntil(() => PowerUI.UI.document.getElementById("scenarioinfo").innerHTML.Contains("Hits:"));
			Assert.Contains("Hits: 7, misses: 3", PowerUI.UI.document.getElementById("scenarioinfo").innerHTML);
		}
	}

	[Fact]
	public void AVoiceServerWhereNothingListensLeavesThePanelConnectingThenNotConnected () {
		string log = StartTests.Logged(() => {
			// Nothing listens there, so the connection must fail with no exception logged.
			LaunchSignedIn("127.0.0.1:1");
			Assert.Contains("Label: Connecting to server...", EngineHost.Drawn);
			EngineHost.Frame(400);
		});
		Assert.DoesNotContain("Label: Connecting to server...", EngineHost.Drawn);
		Assert.DoesNotContain("Label: Connected to server.", EngineHost.Drawn);
		Assert.Contains("Label: Voice Communications", EngineHost.Drawn);
		Assert.False(Client().IsConnected());
		Assert.DoesNotContain("Exception", log);
	}
}
