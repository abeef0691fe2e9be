using UnityEngine;
using Xunit;

// Combat in a running Tutorial: the consoles' weapons and systems on the ship and its target, damage to shields
// and hull, destruction and what follows it.
public class CombatTests {

	/// <summary>
	/// Every combat test starts from the main menu as a guest, so each one launches its own scene.
	/// </summary>
	static GameObject Launch (string scenario, string shipType) {
		return StartTests.Launch("Getting Started", scenario, shipType);
	}

	// the player presses an element of the console's page, then frames run
	static void Press (string value, int frames) {
		Play.FindByValue(PowerUI.UI.document.html, value).OnMouseDown();
		EngineHost.Frame(frames);
	}

	static string Functions () {
		return PowerUI.UI.document.getElementById("primaryFunctions").innerHTML;
	}

	// one of the Tutorial's drones, brought ahead of the ship
	static GameObject Drone (GameObject ship, float distance) {
		GameObject drone = GameObject.FindGameObjectsWithTag("AIEnemy")[0];
		drone.transform.position = ship.transform.position + ship.transform.forward * distance;
		return drone;
	}

	// the station's systems take the closest enemy as their target
	static void TargetClosest () {
		// The axis is held for one frame and then released, so it counts as a single press. The
		// ten frames after it let the new target settle before anyone reads it.
		EngineHost.SetAxis("ClosestEnemyTarget", 1f);
		EngineHost.Frame(1);
		EngineHost.SetAxis("ClosestEnemyTarget", 0f);
		EngineHost.Frame(10);
	}

	// a Quintet's captain switches to another station
	static void Switch (string console) {
		// Thirty frames first, so the console the Quintet launched on is fully built before its
		// switch is pressed.
		EngineHost.Frame(30);
		Press("switch_" + console, 30);
	}

	static GameObject LaunchQuintet () {
		return Launch("Tutorial", "Quintet");
	}

	[Fact]
	public void LockedLaserTakesADronesShieldThenItsHullAndDestroysIt () {
		GameObject ship = Launch("Tutorial", "Solo");
		GameObject drone = Drone(ship, 300f);
		TargetClosest();
		ctgShield shield = drone.GetComponentInChildren<ctgShield>();
		ctgStats stats = drone.GetComponent<ctgStats>();
		// the laser on another frequency than the drone's shield, which lets a beam on its own through
		Press("functionID_componentButtonID_0_sub0_" + (shield.shieldFrequency + 1) % 5, 400);
		Assert.Equal(ctgWeapon.LockStatus.Locked, ship.GetComponentInChildren<ctgWeapon>().GetLockStatus());
		Assert.Contains("Locked", Functions());

		Press("functionID_componentButtonID_0", 30);
		// the beam is drawn to the drone
		Assert.True(ship.GetComponentInChildren<LineRenderer>().enabled);
		EngineHost.Frame(40);
		// Forty frames into the beam, the shield has taken damage and the hull has not.
		Assert.True(shield.GetSegmentHealth()[0] < 100f);
		Assert.Equal(300f, stats.healthCurrent);
		EngineHost.Frame(180);

		// The drone is refired every 250 frames, at most 60 times. Destroyed, it compares equal to
		// null.
		for (int i = 0; i < 60 && drone != null; i++) {
			Press("functionID_componentButtonID_0", 250);
			// This fails only while the drone is alive, its shield segment is at 0 and its hull is
			// still at 300. Once the shield is down, each beam must reach the hull.
			Assert.True(drone == null || stats.healthCurrent < 300f || shield.GetSegmentHealth()[0] > 0f);
		}
		Assert.True(drone == null);
		// Only the Tutorial's other AIEnemy is left.
		Assert.Single(GameObject.FindGameObjectsWithTag("AIEnemy"));
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.Equal(1, ctgTeam.FindTeam(ctgNetworkProperties.GetSceneNetworkProperties(), "USS Test").aiKills);
	}

	[Fact]
	public void ABeamOnTheShieldsOwnFrequencyGoesThroughToTheHull () {
		GameObject ship = Launch("Tutorial", "Solo");
		GameObject drone = Drone(ship, 300f);
		TargetClosest();
		ctgShield shield = drone.GetComponentInChildren<ctgShield>();
		Press("functionID_componentButtonID_0_sub0_" + shield.shieldFrequency, 400);

		Press("functionID_componentButtonID_0", 70);
		// On its own frequency the beam leaves the shield untouched.
		Assert.Equal(100f, shield.GetSegmentHealth()[0]);
		Assert.True(drone.GetComponent<ctgStats>().healthCurrent < 300f);
		// the config's dps of 10 takes at most 10 a second: 70 frames take less than 12
		Assert.True(drone.GetComponent<ctgStats>().healthCurrent > 288f);
	}

	[Fact]
	public void ThePlayersShipDestroyedByTheAliensRespawns () {
		// Station Defense gives a respawn (Target Practice's "dontdie" ends the game instead)
		GameObject ship = StartTests.Launch("Cooperative", "Station Defense", "Solo");
		// the aliens close in and fire until the ship is lost
		for (int i = 0; i < 300 && ship != null; i++) {
			EngineHost.Frame(60);
		}
		Assert.True(ship == null);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.Equal(1, ctgTeam.FindTeam(ctgNetworkProperties.GetSceneNetworkProperties(), "USS Test").deaths);

		// 330 frames, about 5.5 s, before the respawned ship is looked for.
		EngineHost.Frame(330);
		GameObject respawned = GameObject.FindWithTag("LocalPlayer");
		Assert.NotNull(respawned);
		Assert.True(respawned.GetComponent<ctgStats>().healthCurrent > 0f);
		Assert.Same(respawned.GetComponent<ctgInterface>(), ShipConsole.GetSceneShipConsole().GetTargetInterface());
	}

	[Fact]
	public void ScienceScansPullsModulatesAndCloaks () {
		GameObject ship = LaunchQuintet();
		ctgInterface self = ship.GetComponent<ctgInterface>();
		GameObject drone = Drone(ship, 300f);
		Switch("science");
		// without a target the tractor beam is refused: no button to press
		Assert.Null(Play.FindByValue(PowerUI.UI.document.html, "functionID_componentButtonID_2"));
		Assert.False(self.GetTractors()[0].CanActivate());
		TargetClosest();

		Press("functionID_componentButtonID_0", 400);
		Assert.Contains(drone.GetComponent<ctgStats>().ObjectID(), self.GetScanners()[0].scannedObjectList);

		Press("functionID_componentButtonID_2", 60);
		// A positive dot product means the drone moves toward the ship, so it is being pulled.
		Assert.True(Vector3.Dot(drone.rigidbody.velocity, ship.transform.position - drone.transform.position) > 0f);

		int frequency = self.GetTheShield().shieldFrequency;
		Press("functionID_componentButtonID_3", 30);
		Assert.NotEqual(frequency, self.GetTheShield().shieldFrequency);

		Press("functionID_componentButtonID_1", 30);
		Assert.True(self.IsCloaked());
	}

	[Fact]
	public void TacticalHacksTheDroneFiresATorpedoDropsAMineAndTurnsTheTurret () {
		GameObject ship = LaunchQuintet();
		GameObject drone = Drone(ship, 300f);
		Switch("tactical");
		TargetClosest();
		EngineHost.Frame(200);

		Press("functionID_componentButtonID_2", 300);
		// the hacked drone's laser has no power left and refuses to fire
		ctgWeapon droneLaser = drone.GetComponentInChildren<ctgWeapon>();
		// Effeciency is the component's own spelling.
		Assert.Equal(0f, droneLaser.Effeciency());
		Assert.False(droneLaser.CanFire());

		Press("functionID_componentButtonID_1", 60);
		Assert.True(drone.GetComponentInChildren<ctgShield>().GetSegmentHealth()[0] < 100f);

		Press("functionID_componentButtonID_3", 200);
		// The mine's name carries the launching team, "USS Test".
		Assert.NotNull(GameObject.Find("Ship-Thing-Mine(Clone)-(DAT-M0) USS Test"));

		// the tactical station's stick turns the turret
		EngineHost.SetAxis("Horizontal", 1f);
		EngineHost.Frame(30);
		EngineHost.SetAxis("Horizontal", 0f);
		Assert.True(ship.GetComponentInChildren<ctgTurretController>().transform.localEulerAngles.y > 0f);
	}

	[Fact]
	public void EngineeringDrainsTheDronesShieldAndRepairsItsHull () {
		GameObject ship = LaunchQuintet();
		GameObject drone = Drone(ship, 300f);
		ctgStats stats = drone.GetComponent<ctgStats>();
		Switch("engineering");
		TargetClosest();

		Press("functionID_componentButtonID_1", 300);
		Assert.True(drone.GetComponentInChildren<ctgShield>().GetSegmentHealth()[0] < 10f);

		// with its shield gone the laser takes the hull down
		Switch("tactical");
		TargetClosest();
		EngineHost.Frame(200);
		Press("functionID_componentButtonID_0", 70);
		float hull = stats.healthCurrent;
		Assert.True(hull < 300f);

		Switch("engineering");
		Press("functionID_componentButtonID_0", 300);
		Assert.True(stats.healthCurrent > hull);
	}

	[Fact]
	public void HelmRamsPushesRaisesTheDeflectorAndTeleports () {
		GameObject ship = LaunchQuintet();
		GameObject drone = Drone(ship, 60f);
		Switch("helm");
		TargetClosest();

		// the ram's field up, the ship runs into the drone: the drone's hull takes it, the ship's does not
		Press("functionID_componentButtonID_1", 10);
		// R is pressed every frame, for at most 240 frames, until the ram has hit the drone once.
		for (int i = 0; i < 240 && drone.GetComponent<ctgStats>().healthCurrent == 300f; i++) {
			EngineHost.Press(KeyCode.R);
			EngineHost.Frame(1);
		}
		Assert.True(drone.GetComponent<ctgStats>().healthCurrent < 300f);
		// The ship's hull stays at 2200, so the ram's field took the blow.
		Assert.Equal(2200f, ship.GetComponent<ctgStats>().healthCurrent);

		drone = Drone(ship, 150f);
		Press("functionID_componentButtonID_3", 30);
		// Here the dot product runs from the ship to the drone: a positive value means the drone
		// is pushed away.
		Assert.True(Vector3.Dot(drone.rigidbody.velocity, drone.transform.position - ship.transform.position) > 0f);

		Press("functionID_componentButtonID_2", 10);
		Assert.True(ship.GetComponentInChildren<ctgDeflector>().transform.FindChild("Deflector-Field").collider.enabled);

		Vector3 before = ship.transform.position;
		Press("functionID_componentButtonID_0", 250);
		// More than 4000 units, much further than the ship could fly in 250 frames.
		Assert.True(Vector3.Distance(before, ship.transform.position) > 4000f);
	}

	[Fact]
	public void ADronePulledIntoTheRamsFieldTakesTheDamage () {
		GameObject ship = LaunchQuintet();
		GameObject drone = Drone(ship, 300f);
		Switch("helm");
		Press("functionID_componentButtonID_1", 10);
		Switch("science");
		TargetClosest();

		// The pull carries the drone into the ram's field, and the log must show no exception
		// while that happens.
		string log = StartTests.Logged(() => Press("functionID_componentButtonID_2", 400));
		Assert.DoesNotContain("Exception", log);
		Assert.True(drone.GetComponent<ctgStats>().healthCurrent < 300f);
	}

	[Fact]
	public void CaptainRaisesTheAlert () {
		GameObject ship = LaunchQuintet();
		Press("functionID_componentButtonID_0_sub0_1", 30);
		Assert.Equal(1, ship.GetComponent<ctgStats>().alertStatus);
	}

	[Fact]
	public void CaptainsSelfDestructDamagesTheDroneNearby () {
		GameObject ship = LaunchQuintet();
		GameObject drone = Drone(ship, 100f);
		Press("functionID_selfdestruct", 30);
		Assert.True(ship.GetComponent<ctgStats>().selfDestructTimeLeft > 0f);

		// 660 frames, about 11 s, outlast the self-destruct countdown.
		EngineHost.Frame(660);
		Assert.True(ship == null);
		Assert.True(drone.GetComponent<ctgStats>().healthCurrent < 300f);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
	}
}
