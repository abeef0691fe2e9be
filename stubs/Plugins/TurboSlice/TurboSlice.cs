// Stand-in for TurboSlice (Noble Muffins' mesh slicer): shatter makes the pieces as copies of the object, the way TurboSlice makes its halves; the meshes are not cut.
using System.Collections.Generic;
using UnityEngine;

public class TurboSlice {
	public class InfillConfiguration {
		public Material material;
		public Rect regionForInfill;
	}

	public static readonly TurboSlice instance = new TurboSlice();

	// Each step slices every piece in two, so steps give 2^steps pieces; the original is destroyed.
	public List<GameObject> shatter (GameObject go, int steps) {
		List<GameObject> pieces = new List<GameObject>();
		Transform t = go.transform;
		for (int i = 0; i < 1 << steps; i++) {
			pieces.Add(Object.Instantiate(go, t.position, t.rotation) as GameObject);
		}
		Object.Destroy(go);
		return pieces;
	}
}
