/*
 * Launches scenarios through StartTests.Launch or LaunchEscort and checks what the AI and the
 * spawned world objects do to the player's ship. MoveTo places the ship at a chosen spot at rest
 * and runs frames, so a test can bring the ship within or out of an object's reach. Aliens
 * collects the ctgAI components of objects tagged "AIEnemy". Results are checked by polling state
 * over bounded runs of frames, by Unity's null comparison for destroyed objects, or by console
 * text captured with StartTests.Logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The AI in play and the world objects: what the scenarios spawn, and what it does to the player's ship.
public class WorldTests {

	// the host puts the ship there, at rest, and runs a second
	static void MoveTo (GameObject ship, Vector3 position) {
		// Both the rigidbody and the transform are set, and the velocity zeroed, so the ship
		// begins the 60 frames at rest at that spot.
		ship.rigidbody.position = ship.transform.position = position;
		ship.rigidbody.velocity = Vector3.zero;
		EngineHost.Frame(60);
	}

	static ctgAI[] Aliens () {
		List<ctgAI> list = new List<ctgAI>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("AIEnemy")) {
			// An object with the tag but no ctgAI adds a null entry, since GetComponent returns
			// null then.
			list.Add(go.GetComponent<ctgAI>());
		}
		return list.ToArray();
	}

	[Fact]
	public void TargetPracticeDronesFindCloseOnAndFireAtTheShip () {
		GameObject ship = StartTests.Launch("Getting Started", "Target Practice");
		ctgAI[] drones = Aliens();
		Assert.NotEmpty(drones);
		float before = Vector3.Distance(drones[0].transform.position, ship.transform.position);

		bool fired = false;
		// Polls up to 60 times 60 frames and stops at the first check where any drone's first
		// weapon has cooldown left, which counts as having fired.
		for (int i = 0; i < 60 && !fired; i++) {
			EngineHost.Frame(60);
			foreach (ctgAI ai in drones) {
				fired |= ai.GetComponent<ctgInterface>().GetWeapons()[0].coolDownLeft > 0f;
			}
		}

		Assert.True(fired);
		foreach (ctgAI ai in drones) {
			Assert.Same(ship, ai.targetObject);
			Assert.Equal(ctgAI.State.Attack, ai.state);
		}
		// The first drone must have closed in by more than 1000 units from where it started.
		Assert.True(Vector3.Distance(drones[0].transform.position, ship.transform.position) < before - 1000f);
	}

	[Fact]
	public void AScenarioScriptStandsTheDronesDown () {
		StartTests.Launch("Getting Started", "Target Practice");
		ctgGameType game = ctgGlobalVariables.GetSceneGlobalVariables().GetGameType();
		// A new action is added to the running game type's actionList as a JSON command and then
		// run by its key.
		game.actionList["stand-down"] = "{\"command\":\"ai\",\"behavior\":\"ignore\"}";

		ctgAction.GetSceneActionController().ParseActionAtCurrentLocation("stand-down");
		EngineHost.Frame(120);

		foreach (ctgAI ai in Aliens()) {
			// Both the override and the current state must be Ignore, and the target cleared.
			Assert.Equal(ctgAI.State.Ignore, ai.stateOverride);
			Assert.Equal(ctgAI.State.Ignore, ai.state);
			Assert.Null(ai.targetObject);
		}
	}

	[Fact]
	public void MinesAndJammersActOnAShipInRangeAndNotOnOneOutOfRange () {
		GameObject ship = StartTests.Launch("Created By Other Players", "Minefield");
		ctgWeapon laser = ship.GetComponent<ctgInterface>().GetWeapons()[0];

		// the near mine went off at the ship, the near jammer jammed its weapons; the far ones wait
		Assert.Null(ctgInterface.FindByObjectID("Mine-Near"));
		Assert.NotNull(ctgInterface.FindByObjectID("Mine-Far"));
		// Checked straight after launch: the jam already has more than 5 seconds left.
		Assert.True(laser.jamTimeLeft > 5f);

		// out of the jammers' range the jam runs out and is not renewed, and the far mine stays
		ship.rigidbody.position = ship.transform.position = new Vector3(0f, 0f, -20000f);
		ship.rigidbody.velocity = Vector3.zero;
		EngineHost.Frame(900);
		Assert.Equal(0f, laser.jamTimeLeft);
		Assert.NotNull(ctgInterface.FindByObjectID("Mine-Far"));
	}

	// Transport Escort is paid for: the test's own setting of the service's answer opens it
	static GameObject LaunchEscort () {
		StartTests.ToScenarioTypes();
		ctgGameService.GetSceneGameService().isUpdated = true;
		StartTests.Step("Cooperative", 30);
		StartTests.Step("Transport Escort", 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
		StartTests.Step("Launch!", 300);
		// The escort's transport is the object tagged "AIAlly".
		return GameObject.FindWithTag("AIAlly");
	}

	[Fact]
	public void TheTransportWarpsOutAndTheEscortSucceeds () {
		GameObject transport = LaunchEscort();
		Assert.NotNull(transport.GetComponent<ctgAITransport>());

		string log = StartTests.Logged(() => EngineHost.Frame(3000));

		// Unity's overloaded == reports a destroyed object as null, which a plain Assert.Null on
		// the reference would not see.
		Assert.True(transport == null);
		Assert.Contains("TransportShip(Clone)-Transport-Ship warps out", log);
		Assert.Contains("RPCSetGameOver: Success", log);
	}

	[Fact]
	public void TheEscortFailsWhenTheTransportIsDestroyed () {
		GameObject transport = LaunchEscort();
		ctgGameType game = ctgGlobalVariables.GetSceneGlobalVariables().GetGameType();

		// The "a|d" string goes straight to the transport's interface; within 600 frames the game
		// must be over with "Failure".
		transport.GetComponent<ctgInterface>().SendData("a|d");
		EngineHost.Frame(600);

		Assert.True(game.IsGameOver());
		Assert.Equal("Failure", game.finalGameStatus);
	}

	[Fact]
	public void AFlagIsPickedUpCarriedHomeAndScores () {
		GameObject ship = StartTests.Launch("Created By Other Players", "Flag Run");
		GameObject flag = GameObject.FindWithTag("Collectible");
		ctgCollectible collectible = flag.GetComponent<ctgCollectible>();
		// The team is found by the ship's name, "USS Test", and starts with no points.
		ctgTeam team = ctgTeam.FindTeam(ctgNetworkProperties.GetSceneNetworkProperties(), "USS Test");
		Assert.Equal(0, team.points);

		// picked up where it lies, ahead of the ship
		Assert.Equal(new Vector3(0f, 0f, 150f), flag.transform.position);
		// Moving onto the flag's spot attaches it to the ship; moving on to z 400 then shows it
		// carried along at the ship's position.
		MoveTo(ship, flag.transform.position);
		Assert.True(collectible.isAttached);
		Assert.Same(ship, collectible.attachedToObject);
		MoveTo(ship, new Vector3(0f, 0f, 400f));
		Assert.Equal(ship.transform.position, flag.transform.position);

		// Placed 60 units along -x from the base; the flag is then destroyed and the team, looked
		// up afresh, has 1 point.
		MoveTo(ship, GameObject.FindWithTag("Base").transform.position + new Vector3(-60f, 0f, 0f));
		Assert.True(flag == null);
		team = ctgTeam.FindTeam(ctgNetworkProperties.GetSceneNetworkProperties(), "USS Test");
		Assert.Equal(1, team.points);
	}

	[Fact]
	public void TheTeleportGateAndTheRiftRingMoveAShipThatMeetsThem () {
		GameObject ship = StartTests.Launch("Created By Other Players", "Proving Grounds");
		Vector3 gateB = ctgInterface.FindByObjectID("Gate-B").transform.position;

		// Placed 40 units short of Gate-A along z; after the frames the ship must be within 50
		// units of Gate-B.
		MoveTo(ship, ctgInterface.FindByObjectID("Gate-A").transform.position + new Vector3(0f, 0f, -40f));
		Assert.True(Vector3.Distance(ship.transform.position, gateB) < 50f);

		// Same 40-unit approach to the rift ring; the ship must then move along +z faster than
		// 100.
		MoveTo(ship, ctgInterface.FindByObjectID("Rift").transform.position + new Vector3(0f, 0f, -40f));
		Assert.True(ship.rigidbody.velocity.z > 100f);
	}

	[Fact]
	public void TheGravityWellPullsAShipInAndTheRockKillsOneThatTouchesIt () {
		GameObject ship = StartTests.Launch("Created By Other Players", "Proving Grounds");
		Vector3 well = GameObject.Find("GravityWell(Clone)").transform.position;

		// Placed 1000 units along +z from the well; a z velocity below -10 means it is moving back
		// toward the well.
		MoveTo(ship, well + new Vector3(0f, 0f, 1000f));
		Assert.True(ship.rigidbody.velocity.z < -10f);

		// Placed 100 units short of the rock; after MoveTo's 60 frames the ship must be destroyed.
		MoveTo(ship, ctgInterface.FindByObjectID("Rock").transform.position + new Vector3(0f, 0f, -100f));
		Assert.True(ship == null);
	}

	[Fact]
	public void TheWatcherDestroysAShipInItsSight () {
		GameObject ship = null;
		// The ship is assigned inside the lambda so the launch and the 300 frames after it are
		// both logged.
		string log = StartTests.Logged(() => {
			ship = StartTests.Launch("Created By Other Players", "Dead Zone");
			EngineHost.Frame(300);
		});

		Assert.True(ship == null);
		Assert.Contains("Pew! Pew! Pew!", log);
		Assert.Contains("[ctgStats] Die: a|i", log);
	}

	[Fact]
	public void TheRadarShowsTheWorldObjectsTheStationsTurnAndTheReactorHums () {
		StartTests.Launch("Created By Other Players", "Proving Grounds");
		Transform outpost = ctgInterface.FindByObjectID("Outpost").transform;
		Transform antennae = ctgInterface.FindByObjectID("Science Station").transform.FindChild("Model").FindChild("Antennae");
		float turned = outpost.eulerAngles.y;
		float antennaeTurned = antennae.eulerAngles.y;
		EngineHost.Frame(60);

		// Over 60 frames the outpost turns 10 degrees and the antennae 40, each checked to one
		// decimal place.
		Assert.Equal(10f, outpost.eulerAngles.y - turned, 1);
		Assert.Equal(40f, antennae.eulerAngles.y - antennaeTurned, 1);
		Assert.True(ctgInterface.FindByObjectID(ctgGameType.reactorName).GetComponent<AudioSource>().isPlaying);
		// a blip for each of the gates, the rift ring, the rock, the outpost, the station, the anomaly and the reactor
		int blips = 0;
		// Only children of "_radar" whose names start with "RadarBlip" are counted.
		foreach (Transform t in GameObject.Find("_radar").transform.Children()) {
			blips += t.name.StartsWith("RadarBlip") ? 1 : 0;
		}
		Assert.Equal(8, blips);
	}

	// the station's engine boost wave, made as ctgMultiEffectControl and ctgProjectile make one, spreads to the ship
	[Fact]
	public void AnEngineBoostWaveBoostsTheShipWithinItsReach () {
		GameObject ship = StartTests.Launch("Getting Started", "Tutorial");
		ctgInterface station = GameObject.FindWithTag("SpaceStation").GetComponent<ctgInterface>();
		ctgEngine engine = ship.GetComponent<ctgInterface>().GetTheEngine();

		// A wave 600 units ahead leaves the engine's boost at zero; one 300 units ahead leaves
		// more than 5 seconds of boost.
		Wave(station, ship.transform.position + new Vector3(0f, 0f, 600f));
		Assert.Equal(0f, engine.GetTempBoostLengthLeft());

		Wave(station, ship.transform.position + new Vector3(0f, 0f, 300f));
		Assert.True(engine.GetTempBoostLengthLeft() > 5f);
	}

	static void Wave (ctgInterface from, Vector3 position) {
		// Made from the Resources prefab at the given spot, tied to the station with
		// SetMultiEffect, then given 90 frames to spread.
		GameObject wave = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Environment/MultiEffect-EngineBoost"), position, Quaternion.identity);
		wave.GetComponent<ctgMultiEffect>().SetMultiEffect(from, 500f);
		EngineHost.Frame(90);
	}

	[Fact]
	public void AShipComesBackAtASpawningPointThatIsFree () {
		StartTests.Launch("Created By Other Players", "Arena");
		// At launch Point-2 is taken and Point-1 free; after 600 frames the ship must stand at
		// Point-1, which is then no longer free.
		ctgSpawningPoint taken = GameObject.Find("Point-2").GetComponent<ctgSpawningPoint>();
		ctgSpawningPoint free = GameObject.Find("Point-1").GetComponent<ctgSpawningPoint>();
		Assert.False(taken.isOK);
		Assert.True(free.isOK);

		EngineHost.Frame(600);

		GameObject ship = GameObject.FindWithTag("LocalPlayer");
		Assert.Equal(free.transform.position, ship.transform.position);
		Assert.False(free.isOK);
	}

	[Fact]
	public void TheFriendlyAnomalyBoostsAShipInItsRange () {
		GameObject ship = StartTests.Launch("Created By Other Players", "Proving Grounds");
		ctgShipComponent[] systems = ship.GetComponentsInChildren<ctgShipComponent>();

		bool boosted = false;
		// Polls up to 45 times 60 frames and stops once any ship component has boost time left.
		for (int i = 0; i < 45 && !boosted; i++) {
			EngineHost.Frame(60);
			foreach (ctgShipComponent system in systems) {
				boosted |= system.GetTempBoostLengthLeft() > 0f;
			}
		}

		Assert.True(boosted);
	}
}
