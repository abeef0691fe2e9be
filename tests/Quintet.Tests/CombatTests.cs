using UnityEngine;
using Xunit;

// Combat in a running Tutorial: the consoles' weapons and systems on the ship and its target, damage to shields
// and hull, destruction and what follows it.
public class CombatTests {

	static GameObject Launch (string shipType) {
		StartTests.ToScenarioTypes();
		StartTests.Step("Getting Started", 30);
		StartTests.Step("Tutorial", 30);
		StartTests.Step("Next >", 30);
		StartTests.Step("OK", 30);
		StartTests.Step(shipType, 30);
		StartTests.Step("Launch!", 300);
		return GameObject.FindWithTag("LocalPlayer");
	}

	static PowerUI.Element Find (PowerUI.Element element, string value) {
		if (element == null || element.value == value) {
			return element;
		}
		foreach (PowerUI.Element child in element.childNodes) {
			PowerUI.Element found = Find(child, value);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	// the player presses an element of the console's page, then frames run
	static void Press (string value, int frames) {
		Find(PowerUI.UI.document.html, value).OnMouseDown();
		EngineHost.Frame(frames);
	}

	static string Functions () {
		return PowerUI.UI.document.getElementById("primaryFunctions").innerHTML;
	}

	// one of the Tutorial's drones, ahead of the ship, targeted with the closest-enemy button
	static GameObject TargetDrone (GameObject ship, float distance) {
		GameObject drone = GameObject.FindGameObjectsWithTag("AIEnemy")[0];
		drone.transform.position = ship.transform.position + ship.transform.forward * distance;
		EngineHost.SetAxis("ClosestEnemyTarget", 1f);
		EngineHost.Frame(1);
		EngineHost.SetAxis("ClosestEnemyTarget", 0f);
		return drone;
	}

	[Fact]
	public void LockedLaserTakesADronesShieldThenItsHullAndDestroysIt () {
		GameObject ship = Launch("Solo");
		GameObject drone = TargetDrone(ship, 300f);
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
		Assert.True(shield.GetSegmentHealth()[0] < 100f);
		Assert.Equal(300f, stats.healthCurrent);
		EngineHost.Frame(180);

		for (int i = 0; i < 10 && drone != null; i++) {
			Press("functionID_componentButtonID_0", 250);
			Assert.True(drone == null || stats.healthCurrent < 300f || shield.GetSegmentHealth()[0] > 0f);
		}
		Assert.True(drone == null);
		Assert.Single(GameObject.FindGameObjectsWithTag("AIEnemy"));
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
		Assert.Equal(1, ctgTeam.FindTeam(ctgNetworkProperties.GetSceneNetworkProperties(), "USS Test").aiKills);
	}
}
