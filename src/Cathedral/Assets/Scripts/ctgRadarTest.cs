/*
 * Test helper that logs, every frame, where the target (by default the object named UtilSphere)
 * appears on the main camera's screen and its offset from the local player. Logging starts once a
 * LocalPlayer-tagged object is found.
 */
using UnityEngine;

public class ctgRadarTest : MonoBehaviour
{
	public GameObject targetObject;
	public GameObject localPlayer;

	// Use this for initialization
	void Start()
	{
		if (targetObject == null)
		{
			targetObject = GameObject.Find("UtilSphere");
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (targetObject == null)
			return;

		// Retried each frame until a LocalPlayer-tagged object exists.
		if (localPlayer == null)
		{
			localPlayer = GameObject.FindGameObjectWithTag("LocalPlayer");
		}

		if (localPlayer == null)
			return;

		Vector3 pos = Camera.mainCamera.WorldToScreenPoint(targetObject.transform.position);
		Vector3 vec = targetObject.transform.position - localPlayer.transform.position;
		ctgServer.Logger.Log(GetType().ToString(), "WorldToScreen: " + pos.ToString());
		ctgServer.Logger.Log(GetType().ToString(), "direction: " + vec.ToString());
	}
}
