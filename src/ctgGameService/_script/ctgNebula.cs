using UnityEngine;

// Marks a "SpaceStation"-tagged object as a nebula: ctgGameType leaves such objects out of its object list.
public class ctgNebula : MonoBehaviour {
}
