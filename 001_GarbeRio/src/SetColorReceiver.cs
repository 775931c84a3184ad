using UnityEngine;

public class SetColorReceiver : MonoBehaviour
{
	public Color color = Color.white;
	private Color oldColor = Color.white;
	
	// Sets color on the mesh for this object. Assumes a MeshFilter component
	// is present and that it has a shared mesh.
	public void SetColor( Color newColor )
	{
		// An unchanged color skips the vertex rewrite. Because oldColor starts white, a first call
		// with white does nothing.
		if (oldColor == newColor)
		{
			return;
		}
		oldColor = newColor;
		// The shared mesh is changed, so every object using it changes color.
		Mesh m = GetComponent<MeshFilter>().sharedMesh;
		
		Color[] colors = new Color[m.vertexCount];
        for (int i = 0; i < colors.Length; i++)
			colors[i] = newColor;
		
        m.colors = colors;
	}
}
