// Stand-in for the FlashingLight script (blinks the Light beside it): a component the game finds and enables or disables; nothing is lit.
using UnityEngine;

public class FlashingLight : MonoBehaviour {
}
