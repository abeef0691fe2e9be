/*
 * Turns the mesh inside out once at Start. It swaps the first and third index of each triangle to
 * reverse the winding order, mirrors the U texture coordinate, and negates every normal.
 */
using UnityEngine;

public class ctgInvertMesh : MonoBehaviour {

    // Use this for initialization
    void Start() {
        MeshFilter meshFilter = (transform.GetComponent("MeshFilter") as MeshFilter);
        Mesh loadedMesh = meshFilter.mesh;
        int[] triangles = loadedMesh.triangles;
        for (int i = 0, len = triangles.Length / 3; i < len; i++) {
            int temp = triangles[i * 3 + 0];
            triangles[i * 3 + 0] = triangles[i * 3 + 2];
            triangles[i * 3 + 2] = temp;
        }
        Vector2[] uv = loadedMesh.uv;
        for (int j = 0; j < uv.Length; j++) {
            // A U value of 0.25 becomes 0.75, and V is unchanged.
            uv[j] = new Vector2(1f - uv[j].x, uv[j].y);
        }
        Vector3[] normals = loadedMesh.normals;
        for (int k = 0; k < normals.Length; k++) {
            normals[k] = -normals[k];
        }
        // The mesh properties return copies of their arrays, so the edited arrays only take effect
        // once they are assigned back.
        loadedMesh.uv = uv;
        loadedMesh.triangles = triangles;
        loadedMesh.normals = normals;
    }

}
