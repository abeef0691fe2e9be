// Stand-in for TurboSlice's Sliceable component (marks a mesh that can be sliced): keeps its slicing settings.
using UnityEngine;

public class Sliceable : MonoBehaviour {
	public bool refreshColliders = true;
	public TurboSlice.InfillConfiguration[] infillers = new TurboSlice.InfillConfiguration[0];
}
