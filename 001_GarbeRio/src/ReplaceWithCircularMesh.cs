using UnityEngine;


/// <summary>
/// Replaces the current object with a circular object with the same
/// dimensions as the SpriteRoot's width. Removes the quad and inserts
/// a circular mesh.
/// </summary>
public class ReplaceWithCircularMesh : MonoBehaviour
{	
	public int sectorCount = 24;
	
	// Use this for initialization
	void Start ()
	{
		SpriteRoot sr = gameObject.GetComponent<SpriteRoot>();
		// The circle's radius is half the sprite width.
		float halfWidth = sr.width / 2;
		Mesh circularMesh = CircularMesh.Create(sr.GetUVs(), halfWidth, sectorCount);
		
		// Destroy is deferred to the end of the frame, so the material is still readable below.
		Destroy(gameObject.renderer);
		GameObject obj = new GameObject("Circular mesh replacement");
		obj.transform.parent = transform;
		obj.transform.localPosition = Vector3.zero;
		MeshFilter mf = obj.AddComponent<MeshFilter>();
		mf.sharedMesh = circularMesh;
		obj.AddComponent<MeshRenderer>();
		obj.renderer.sharedMaterial = renderer.sharedMaterial;
	}
}
