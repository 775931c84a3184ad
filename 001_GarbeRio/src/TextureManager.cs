using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads the textures of the sprite atlases when they are first needed. A material's texture is
/// Resources "Textures/" plus the material's name, loaded once and kept.
/// </summary>
public class TextureManager : MonoBehaviour {

	private static TextureManager _instance;

	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	public static TextureManager Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject("_TextureManager").AddComponent<TextureManager>();
				DontDestroyOnLoad(_instance);
			}
			return _instance;
		}
	}

	public void LoadTextureForGameObject(GameObject go) {
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>()) {
			LoadTextureForMaterial(r.sharedMaterial);
		}
	}

	public void LoadTextureForMaterial(Material material) {
		if (material == null || textures.ContainsKey(material.name)) {
			return;
		}
		textures[material.name] = Resources.Load("Textures/" + material.name, typeof(Texture2D)) as Texture2D;
	}
}
