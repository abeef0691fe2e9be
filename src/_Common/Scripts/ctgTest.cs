/*
 * Animates a line renderer's texture tiling on its own material copy, shrinking the scale by 0.5
 * per second from 3, past zero after six seconds and into negative values.
 */
using UnityEngine;

public class ctgTest : MonoBehaviour 
{
    private Material newMaterial;
    private LineRenderer lineRenderer;
    private float dir = 1;
	// Use this for initialization
	void Start () 
    {
        lineRenderer = this.GetComponent<LineRenderer>();

        newMaterial = new Material(lineRenderer.material);
        lineRenderer.material = newMaterial;

        newMaterial.mainTextureScale = new Vector2(4, 4);
	}
	
	// Update is called once per frame
	void Update () 
    {
        newMaterial.mainTextureScale = new Vector2(4f - dir, 4f - dir);
        dir += 0.5f * Time.deltaTime;
	}
}
