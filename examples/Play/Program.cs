// The host's part of Quintet: builds the levels the Unity player would load, then runs the steps given on the command line.
using System;
using System.IO;
using ExitGames.Client.Photon;
using UnityEngine;

public static class Play {

	public const string startupLevel = "Startup";

	// Registers the game's three levels and loads the first one, as the player does at launch.
	public static void BuildScenes () {
		EngineHost.AddLevel(startupLevel, BuildStartup);
		EngineHost.AddLevel("Menu", BuildMenu);
		EngineHost.AddLevel("Assets", BuildAssets);
		EngineHost.LoadLevel(startupLevel);
	}

	// The maker's web services are the stand-in's (stubs/GameService), on a free port of this machine; so are the voice chat
	// server that the version reply names and the Hue bridge that Options finds.
	public static void StartGameService () {
		GameService.voiceChatServer = VoiceServer.Start();
		ctgGameService.serviceHost = GameService.Start(Path.Combine(AppContext.BaseDirectory, "GameService"));
		ctgOptions.hueDiscoveryURL = "http://" + HueBridge.Start() + "/api/nupnp";
	}

	// Another player's ship in the lobby (the step `ship`): the room its captain's game makes for the scenario, with
	// the room properties that ctgNetworkController writes there; a password makes it private.
	public static void AddShipOfAnotherPlayer (string shipName, string shipType, string scenario, string password) {
		string captain = "Captain of " + shipName;
		Hashtable properties = new Hashtable();
		properties["gameType"] = scenario;
		properties["playerList"] = "|" + captain + "|";
		properties["teamList"] = new ctgTeam(string.Empty, shipName, captain, shipType, password, false, -1, string.Empty, string.Empty, string.Empty).ToString();
		properties["roomState"] = ctgNetworkController.ROOMSTATE_READY;
		properties["customJSONSize"] = 0f;
		string[] listed = new string[] { "gameType", "playerList", "teamList", "roomState", "customJSON", "customJSONSize" };
		PhotonNetwork.AddRoomOfAnotherPlayer(ctgVersion.GetSceneVersion().RoomPrefix() + shipName + "_" + scenario, properties, listed);
	}

	// The player quits and starts the game again (the step `restart`): PlayerPrefs stay.
	public static void Restart () {
		EngineHost.Reset(true);
		PhotonNetwork.Disconnect();
		BuildScenes();
	}

	// Level 0: what ctgStartup and the classes it calls find by name.
	static void BuildStartup () {
		Place(ctgGlobalVariables.resourceUIController, "UIController");
		new GameObject("Camera").AddComponent<Camera>();
		new GameObject("Startup").AddComponent<ctgStartup>();
	}

	// Streamed by ctgStartup: the main camera, and the kickstart that opens the first scene of ctgSceneController.
	static void BuildMenu () {
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<ctgCamera>();
		new GameObject("SceneKickstart").AddComponent<ctgSceneKickstart>();
	}

	// Streamed by ctgSceneController: the scene objects that the scenes find by name.
	static void BuildAssets () {
		Place(ctgGlobalVariables.resourceRadar, "_radar");
		new GameObject("_Sampler").AddComponent<ctgSampler>();
		new GameObject("DirectionalLight").AddComponent<Light>().type = LightType.Directional;
		new GameObject("DefaultSpawningPointContainer");
		new GameObject("_spaceScene");
		ctgAssets music = new GameObject("Music").AddComponent<ctgAssets>();
		music.musicTheme = Clip("Music/Theme");
		music.musicGamePlay = Clip("Music/GamePlay");
		music.musicWin = Clip("Music/Win");
		music.musicLose = Clip("Music/Lose");
		music.musicWinShort = Clip("Music/WinShort");
		music.musicLoseShort = Clip("Music/LoseShort");
		GameObject spaceCamera = new GameObject("_spaceCamera");
		spaceCamera.AddComponent<Camera>();
		spaceCamera.AddComponent<ctgSpaceCamera>();
	}

	// A prefab placed in a level keeps the name it has there.
	static GameObject Place (string resource, string name) {
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(resource));
		go.name = name;
		return go;
	}

	static AudioClip Clip (string path) {
		return (AudioClip)Resources.Load(path, typeof(AudioClip));
	}

	public static int Main (string[] args) {
		if (args.Length == 0) {
			Console.Error.WriteLine("usage: Play STEP... (frames N | click TEXT | type NAME TEXT | key KEYCODE | axis NAME VALUE | ui VALUE | html ID | screen W H | ship NAME TYPE SCENARIO PASSWORD | restart)");
			return 1;
		}
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		int frame = 0;
		try {
			StartGameService();
			BuildScenes();
			// the game's Quit ends the player: the steps after it are not run
			for (int i = 0; i < args.Length && !EngineHost.HasQuit; i++) {
				string step = args[i];
				if (step == "frames" && i + 1 < args.Length) {
					int n = int.Parse(args[++i]);
					EngineHost.Frame(n);
					frame += n;
					stdout.WriteLine("--- frame " + frame + " ---");
					foreach (string line in EngineHost.Drawn) {
						stdout.WriteLine(line);
					}
					Flush(log, stdout);
				}
				else if (step == "click" && i + 1 < args.Length) {
					EngineHost.Click(args[++i]);
				}
				else if (step == "type" && i + 2 < args.Length) {
					Type(args[i + 1], args[i + 2]);
					i += 2;
				}
				else if (step == "screen" && i + 2 < args.Length) {
					Screen.SetResolution(int.Parse(args[i + 1]), int.Parse(args[i + 2]), false);
					i += 2;
				}
				else if (step == "ship" && i + 4 < args.Length) {
					AddShipOfAnotherPlayer(args[i + 1], args[i + 2], args[i + 3], args[i + 4]);
					i += 4;
				}
				else if (step == "restart") {
					Restart();
				}
				else if (step == "key" && i + 1 < args.Length) {
					EngineHost.Press((KeyCode)Enum.Parse(typeof(KeyCode), args[++i], true));
				}
				else if (step == "ui" && i + 1 < args.Length) {
					PowerUI.Element pressed = FindByValue(PowerUI.UI.document.html, args[++i]);
					if (pressed == null) {
						Console.Error.WriteLine("no element of the HTML UI has the value " + args[i]);
						return 1;
					}
					// held for one frame, as a click is
					pressed.OnMouseDown();
					EngineHost.Frame(1);
					frame++;
					pressed.OnMouseUp();
				}
				else if (step == "html" && i + 1 < args.Length) {
					string id = args[++i];
					PowerUI.Element shown = (PowerUI.UI.document == null) ? null : PowerUI.UI.document.getElementById(id);
					stdout.WriteLine("--- html " + id + " ---");
					if (shown != null) {
						// its computed style: the css that applies to it
						string style = "display:" + shown.Style.Computed.Display + "; inner size:" + shown.Style.Computed.InnerWidth + "x" + shown.Style.Computed.InnerHeight;
						foreach (System.Collections.Generic.KeyValuePair<PowerUI.Css.CssProperty, PowerUI.Css.Value> p in shown.Style.Computed.Properties) {
							style += "; " + p.Key.Name + ":" + p.Value.Text;
						}
						stdout.WriteLine("style: " + style);
					}
					stdout.WriteLine((shown == null) ? "(no such element)" : shown.innerHTML);
				}
				else if (step == "axis" && i + 2 < args.Length) {
					EngineHost.SetAxis(args[i + 1], float.Parse(args[i + 2], System.Globalization.CultureInfo.InvariantCulture));
					i += 2;
				}
				else {
					Console.Error.WriteLine("unknown step: " + step);
					return 1;
				}
			}
			if (EngineHost.HasQuit) {
				stdout.WriteLine("--- the player has quit ---");
			}
		}
		finally {
			Flush(log, stdout);
			Console.SetOut(stdout);
		}
		return 0;
	}

	// Typing: into the text field of the GUI named NAME (a field with no name: under the label NAME), or into the input of the HTML UI whose id is NAME (the chat's chatText).
	public static void Type (string name, string text) {
		PowerUI.Element input = (PowerUI.UI.document == null) ? null : PowerUI.UI.document.getElementById(name);
		if (input != null) {
			input.value = text;
			return;
		}
		EngineHost.Type(name, text);
	}

	// The element of PowerUI's page that carries the value (the ship console's buttons: switch_helm, ...).
	public static PowerUI.Element FindByValue (PowerUI.Element element, string value) {
		if (element == null || element.value == value) {
			return element;
		}
		foreach (PowerUI.Element child in element.childNodes) {
			PowerUI.Element found = FindByValue(child, value);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	// Prints what the game logged since the last print.
	static void Flush (StringWriter log, TextWriter stdout) {
		string text = log.ToString();
		if (text == string.Empty) {
			return;
		}
		stdout.WriteLine("--- log ---");
		stdout.Write(text);
		log.GetStringBuilder().Clear();
	}
}
