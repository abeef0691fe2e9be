using UnityEngine;

public class ctgHumanStation : MonoBehaviour {

	Transform Model;
	Transform transAntennae;
	private float antennaeRotateSpeed = 40f;

	// Use this for initialization
	void Start () {
		// A child "Model" with its own child "Antennae" must exist, or Update throws every frame.
		Model = transform.FindChild("Model");
		transAntennae = Model.FindChild("Antennae");
	}
	
	// Update is called once per frame
	void Update () {
		// Rotates 40 degrees per second about the local Y axis.
		transAntennae.Rotate(0f, antennaeRotateSpeed * Time.deltaTime, 0f);
	}
		
}
