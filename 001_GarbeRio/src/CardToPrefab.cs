using UnityEngine;
using GarbeRio.GameEngine;

/// <summary>
/// Instantiates the prefab that shows a card.
/// </summary>
public static class CardToPrefab {

	public static GameObject GetMiniCardInstanceForMenus(Card card, bool first = false, bool second = false) {
		throw new System.NotImplementedException();
	}

	public static GameObject GetFullCardSprite(Card card) {
		throw new System.NotImplementedException();
	}

	public static GameObject GetZoomedCard(Card card) {
		throw new System.NotImplementedException();
	}

	public static GameObject getPrefabFor(Card card, bool first, bool second, bool third, bool fourth) {
		throw new System.NotImplementedException();
	}

	public static GameObject GetUIButtonInstance(Card card) {
		throw new System.NotImplementedException();
	}
}
