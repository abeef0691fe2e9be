/*
 * Places the backdrop by reseeding Unity's shared Random and drawing positions and sizes in a
 * fixed order, so the same seed rebuilds the same sky. The star, sun and asteroid objects are made
 * once and only moved on later calls. DisplayWithSeed hides the asteroid field, so
 * DisplayAsteroids must be called after it for asteroids to show.
 */
using UnityEngine;

// The backdrop of a scene: stars, a sun and an asteroid field, placed from a seed so that a scenario always looks the same.
public class ctgUniverse : MonoBehaviour {
	public int starCount = 64;
	public float starDistance = 9000.0f;
	public int asteroidCount = 32;
	public float asteroidFieldRadius = 3000.0f;

	private GameObject stars = null;
	private GameObject sun = null;
	private GameObject asteroidField = null;

	public void DisplayWithSeed (int seed, bool includeSun) {
		// Later Random calls anywhere in the game continue from this seed.
		Random.seed = seed;

		if (stars == null) {
			stars = MakeGroup("Stars", "Star", starCount);
		}
		// Stars take their position, then their size, in child order, and the sun draws after
		// them; changing either order changes the layout for a seed.
		for (int i = 0; i < stars.transform.childCount; i++) {
			Transform star = stars.transform.GetChild(i);
			star.position = Random.onUnitSphere * starDistance;
			float size = Random.Range(5.0f, 40.0f);
			star.localScale = new Vector3(size, size, size);
		}

		if (sun == null) {
			sun = new GameObject("Sun");
			sun.tag = "Sun";
			sun.transform.parent = transform;
		}
		sun.transform.position = Random.onUnitSphere * starDistance;
		sun.SetActive(includeSun);

		// Hidden here so only a following DisplayAsteroids shows the field.
		if (asteroidField != null) {
			asteroidField.SetActive(false);
		}
	}

	public void DisplayAsteroids (int seed) {
		Random.seed = seed;

		// The group keeps the asteroidCount it was built with; changing asteroidCount later adds
		// or removes nothing.
		if (asteroidField == null) {
			asteroidField = MakeGroup("Asteroid Field", "Asteroid", asteroidCount);
		}
		asteroidField.SetActive(true);
		for (int i = 0; i < asteroidField.transform.childCount; i++) {
			Transform asteroid = asteroidField.transform.GetChild(i);
			asteroid.position = Random.insideUnitSphere * asteroidFieldRadius;
			asteroid.rotation = Random.rotation;
			float size = Random.Range(20.0f, 200.0f);
			asteroid.localScale = new Vector3(size, size, size);
		}
	}

	private GameObject MakeGroup (string groupName, string itemName, int count) {
		GameObject group = new GameObject(groupName);
		group.transform.parent = transform;
		for (int i = 0; i < count; i++) {
			GameObject item = new GameObject(itemName);
			item.transform.parent = group.transform;
		}
		return group;
	}
}
