using UnityEngine;

/// <summary>
/// Added to a sprite whose material was changed, so that its texture gets loaded.
/// </summary>
public class TextureLoader : MonoBehaviour {

	void Start() {
		TextureManager.Instance.LoadTextureForGameObject(gameObject);
	}
}
