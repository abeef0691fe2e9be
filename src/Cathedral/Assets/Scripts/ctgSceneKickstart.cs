/*
 * Hands control to the scene controller, which loads the first scene.
 */
using UnityEngine;

public class ctgSceneKickstart : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		ctgSceneController scene = ctgSceneController.GetSceneController ();

		scene.LoadFirstScene ();
	}
}
