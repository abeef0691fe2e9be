using System;
using System.IO;
using UnityEngine;
using Xunit;

// The gamePlay scene: the showroom's ships, the launched ship with its console, its stations and its flight.
public class PlayingTests {

	// What the game logs while the steps run.
	static string Logged (Action steps) {
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			steps();
		}
		finally {
			Console.SetOut(stdout);
		}
		return log.ToString();
	}

	// From the start, as a guest, to the Tutorial's ship picker.
	static void ToShipPicker () {
		StartTests.ToScenarioTypes();
		StartTests.Step("Getting Started", 30);
		StartTests.Step("Tutorial", 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
	}

	static GameObject Launch () {
		StartTests.Step("Launch!", 300);
		return GameObject.FindWithTag("LocalPlayer");
	}

	[Fact]
	public void ShowroomBuildsAtBoot () {
		string log = Logged(() => {
			StartTests.Boot();
			EngineHost.Frame(200);
		});

		Transform sampler = GameObject.Find("_Sampler").transform;
		// its light and the five races' five ships
		Assert.Equal(26, sampler.childCount);
		Assert.NotNull(sampler.FindChild("Blue-Quintet(Clone)"));
		Assert.DoesNotContain("Exception:", log);
	}

	[Fact]
	public void TutorialLaunchBringsTheShipWithItsConsoleAndItsAliensAndStation () {
		string log = Logged(() => {
			ToShipPicker();
			Launch();
		});

		GameObject ship = GameObject.FindWithTag("LocalPlayer");
		Assert.StartsWith("Ship-Solo", ship.name);
		Assert.Same(ship.GetComponent<ctgInterface>(), ShipConsole.GetSceneShipConsole().GetTargetInterface());
		ctgUIBuilder ui = ctgUIBuilder.GetSceneUIBuilder();
		Assert.Contains(">Captain<", ui.divConsoleName.innerHTML);
		// a Solo's captain has no helm station and steers the ship himself
		Assert.Equal("block", ui.helmControls.style.display);
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("AIEnemy").Length);
		Assert.Single(GameObject.FindGameObjectsWithTag("SpaceStation"));
		Transform radar = GameObject.Find("_radar").transform;
		Assert.NotNull(radar.FindChild("RadarBlip(Clone)-Drone-1"));
		Assert.NotNull(radar.FindChild("RadarBlip(Clone)-Drone-2"));
		Assert.DoesNotContain("Exception:", log);
		Assert.DoesNotContain("Error:", log);
	}

	[Fact]
	public void HelmThrottleAndTurnMoveTheShip () {
		ToShipPicker();
		GameObject ship = Launch();
		Vector3 start = ship.transform.position;

		EngineHost.SetAxis("Horizontal", 1f);
		for (int i = 0; i < 60; i++) {
			EngineHost.Press(KeyCode.R);
			EngineHost.Frame(1);
		}
		EngineHost.SetAxis("Horizontal", 0f);
		EngineHost.Frame(60);

		// each frame R adds 1% throttle; a second of full turn at the Solo's rotate 12
		Assert.Equal(0.6f, ShipConsole.GetSceneShipConsole().shipConsoleHelm.desiredSpeed, 3);
		Assert.Equal(12f, ship.transform.eulerAngles.y, 1);
		Vector3 moved = ship.transform.position - start;
		Assert.True(moved.magnitude > 50f);
		Assert.True(moved.x > 0f);
		// the chase camera follows, behind the ship
		Vector3 fromShip = Camera.main.transform.position - ship.transform.position;
		Assert.True(fromShip.magnitude < 80f);
		Assert.True(Vector3.Dot(fromShip, ship.transform.forward) < 0f);
	}
}
