// Stand-in for the Concave Collider asset's component (builds convex hull colliders for a mesh): a marker component; no hulls are built.
using UnityEngine;

public class ConcaveCollider : MonoBehaviour {
}
