using UnityEngine;

// A blink: the alpha runs down from 1 to minAlpha and back up, at speed (alpha per second).
public class ctgFadeInOut {
	private float speed;
	private float minAlpha;
	private float alpha;
	private float direction;

	public ctgFadeInOut(float speed, float minAlpha) {
		this.speed = speed;
		this.minAlpha = Mathf.Clamp01(minAlpha);
		alpha = 1f;
		direction = -1f;
	}

	public float GetAlpha() {
		return alpha;
	}

	public void UpdateFade() {
		alpha += direction * speed * Time.deltaTime;
		if (alpha <= minAlpha) {
			alpha = minAlpha;
			direction = 1f;
		}
		else if (alpha >= 1f) {
			alpha = 1f;
			direction = -1f;
		}
	}
}
