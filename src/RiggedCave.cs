using UnityEngine;

public class RiggedCave : MonoBehaviour {

	public Transform mesh;

	// Use this for initialization
	void Start () {
		Vector3 localScale = transform.localScale;
		// The mesh is baked at unit scale and the scale restored afterwards, so the collider gets
		// the transform's scale only once.
		transform.localScale = Vector3.one;

		Mesh bakedMesh = new Mesh();
		mesh.GetComponent<SkinnedMeshRenderer>().BakeMesh(bakedMesh);
		mesh.GetComponent<MeshCollider>().sharedMesh = bakedMesh;

		transform.localScale = localScale;
	}
	
	// Update is called once per frame
	void Update () {

	}
}
