/*
 * Builds a flat disc mesh as a triangle fan and textures it with the round part of a sprite's UV
 * rectangle. CreateFromGO reads the UV rect and half-width from a UIButton's first state and
 * frame, passes them to Create, then puts the mesh and the button's material on a new copy of a
 * template.
 */
using UnityEngine;

public class CircularMesh {

	public static int sectorCount = 24;


	public static GameObject CreateFromGO (GameObject sourcePrefab, GameObject template)
	{
		UIButton b = sourcePrefab.GetComponent<UIButton>();
		
		Rect uvs = b.States[0].spriteFrames[0].uvs;
		
		float radius = b.width/2.0f;
		
		Mesh GOMesh = CircularMesh.Create(uvs, radius, sectorCount);
		
		GameObject go = Object.Instantiate( template ) as GameObject;
		
		go.GetComponent<MeshFilter>().sharedMesh = GOMesh;
		go.renderer.sharedMaterial = sourcePrefab.renderer.sharedMaterial;
		
		return go;	
	}

	public static Mesh Create(Rect sourceUVs, float radius, int sectorCount)
	{
		Mesh mesh = new Mesh();
		
		float currentAngle = 0f;
		float sectorAngle = Mathf.PI*2.0f / sectorCount;

		int vertexCount = sectorCount + 1;	// sectorCount + center vertex
		Vector3[] vertices = new Vector3[vertexCount];
		
		int indicesCount = sectorCount*3;
		int[] indices = new int[indicesCount];
		
		Vector2[] uvs = new Vector2[vertexCount];
		
		
		vertices[0] = new Vector3(0,0,0);
		for (int i = 1; i < vertexCount; i++){
			vertices[i] = new Vector3(Mathf.Cos(currentAngle) * radius, Mathf.Sin(currentAngle) * radius, 0f);
			currentAngle += sectorAngle;
		}

		
		int index = 0;
		for (int i = 0; i < sectorCount; i++){
			indices[index]=0;
			// Each triangle is centre, next rim vertex, current rim vertex, so the rim wraps
			// around; with 24 sectors i=0 gives 0,3,2 and i=23 gives 0,2,1.
			indices[index+1]=(i + 2) % sectorCount + 1;
			indices[index+2]=(i + 1) % sectorCount + 1;
			index+=3;
		}

		
		float uvx = sourceUVs.center.x;
		float uvy = sourceUVs.center.y;
		
		for ( int i = 0; i < uvs.Length; i++ ){
			
			// Scales each vertex's offset to half the rect's size around its centre, so the centre
			// vertex maps to the rect centre and the rim vertex at angle 0 maps to its right edge.
			float x = uvx + (vertices[i].x / radius * sourceUVs.width / 2);
			float y = uvy + (vertices[i].y / radius * sourceUVs.height / 2);
			uvs[i] = new Vector2(x,y);
			
		}

		
		mesh.vertices = vertices;
		mesh.triangles = indices;
		mesh.uv = uvs;
		
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		return mesh;
	}
}
