// Stand-in for Unity's SunShafts image effect (Standard Assets): keeps the sun it shines from and its colour, draws nothing.
using UnityEngine;

public class SunShafts : MonoBehaviour {
	public Transform sunTransform;
	public Color sunColor = Color.white;
}
