using UnityEngine;

/// <summary>
/// Loads the textures of the sprite atlases when they are first needed.
/// </summary>
public class TextureManager : MonoBehaviour {

	private static TextureManager _instance;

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
		throw new System.NotImplementedException();
	}

	public void LoadTextureForMaterial(Material material) {
		throw new System.NotImplementedException();
	}
}
