/*
 * Act replaces the base flying. The ship cruises straight ahead at transportSpeed with no turning
 * and fires at any target it has; once DistanceUntilWarp reaches 0, it sends "b|f" on every frame
 * that is not yet warping. FakeWarp starts the warp: full thrust with boost for warpTime seconds,
 * then "a|v" is sent once and Act does nothing more.
 */
using UnityEngine;

// A transport's AI: flies straight on from where it appeared and, once it has covered
// warpDistance, warps out ("b|f" to everyone, then "a|v" from the controlling client).
public class ctgAITransport : ctgAI {
	public float warpDistance = 20000f;
	public float transportSpeed = 0.5f;
	public float warpTime = 2f;

	private Vector3 startPosition;
	private bool warping;
	private bool warpedOut;
	private float warpTimeLeft;

	public override void Initialize() {
		base.Initialize();
		// Distance is measured in a straight line from here: with warpDistance 20000, a ship 15000
		// from its start has 5000 left.
		startPosition = transform.position;
	}

	public float DistanceUntilWarp() {
		if (!initialized) {
			Initialize();
		}
		return Mathf.Max(0f, warpDistance - Vector3.Distance(startPosition, transform.position));
	}

	public void FakeWarp() {
		if (warping || warpedOut) {
			return;
		}
		if (!initialized) {
			Initialize();
		}
		warping = true;
		warpTimeLeft = warpTime;
		ctgServer.Logger.Log(GetType().ToString(), name + " warps out");
		ctgEngine engine = targetInterface.GetTheEngine();
		if (engine != null) {
			engine.SetBoost(true);
		}
	}

	protected override void Act() {
		if (warpedOut) {
			return;
		}
		if (warping) {
			Steer(Vector3.zero, 1f);
			warpTimeLeft -= Time.deltaTime;
			if (warpTimeLeft <= 0f) {
				warping = false;
				warpedOut = true;
				targetInterface.SendData("a|v");
			}
			return;
		}
		// Only an Ignore or Idle override stops the ship; its own state is not consulted.
		if (stateOverride == State.Ignore || stateOverride == State.Idle) {
			Steer(Vector3.zero, 0f);
			return;
		}
		Steer(Vector3.zero, transportSpeed);
		if (!dontAttack) {
			FireAtTarget();
		}
		if (DistanceUntilWarp() <= 0f) {
			targetInterface.SendData("b|f");
		}
	}
}
