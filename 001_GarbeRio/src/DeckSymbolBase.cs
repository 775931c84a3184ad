using UnityEngine;
using GarbeRio.GameEngine;

/// <summary>
/// Base script for the deck symbol.  It initializes the symbol prefab as a
/// child of this gameobject.  The SetSymbol method is used to
/// change the symbol sprite to one of the other symbol sprites in the symbol animations.
/// </summary>
public class DeckSymbolBase : MonoBehaviour
{
	/// <summary>
	/// The animation whose frames hold the deck symbols; SetSymbol chooses one frame by index.
	/// </summary>
	private const string symbolAnim = "Symbols";
	public GameObject symbolPrefab;
	protected PackedSprite symbolSprite;
	protected Vector3 symbolPosition = new Vector3(0, 0, 0);

	protected virtual void Awake()
	{
		// The symbol becomes a child of this object so it moves along with it; subclasses can
		// change symbolPosition before calling base Awake.
		GameObject symbolObj = (GameObject)Instantiate(symbolPrefab, symbolPosition, Quaternion.identity);
		symbolObj.transform.parent = gameObject.transform;
		symbolObj.transform.localPosition = symbolPosition;
		symbolSprite = symbolObj.GetComponent<PackedSprite>();
	}

	public void SetSymbol(int symbolIndex)
	{
		// Plays the animation at the chosen frame and then pauses it, so a single symbol stays on
		// screen.
		symbolSprite.PlayAnim(symbolAnim, symbolIndex);
		symbolSprite.PauseAnim();
	}
}
