/*
 * Sets every background tile to white at a given alpha, applying the inspector Alpha on wake
 * unless it is 1.
 */
using UnityEngine;

public class MenuBackground : MonoBehaviour {
	
	public PackedSprite[] BackgroundTiles;
	
	public float Alpha = 1f;
	
	private void Awake() {
		if (Alpha != 1f) {
			SetBackgroundOpacity(Alpha);
		}
	}
	
	public void SetBackgroundOpacity(float opacity) {
		foreach (PackedSprite tile in BackgroundTiles) {
			tile.SetColor(new Color(1f, 1f, 1f, opacity));
		}
	}
}
