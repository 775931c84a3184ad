using UnityEngine;
using GarbeRio.GameEngine;

/// <summary>
/// Instantiates the prefab that shows a card. The prefabs are under Resources/Cards by card class
/// ("Cards/Mini/12", "Cards/Zoomed/12", "Cards/12"); the scripts a view needs are put on the copy.
/// </summary>
public static class CardToPrefab {

	/// <summary>
	/// button: the mini card takes taps (a UIButton). large: the bigger picture of the menus.
	/// </summary>
	public static GameObject GetMiniCardInstanceForMenus(Card card, bool button = false, bool large = false) {
		GameObject go = Load(large ? "Cards/" : "Cards/Mini/", card);
		if (button) {
			go.AddComponent<UIButton>();
		}
		return go;
	}

	public static GameObject GetFullCardSprite(Card card) {
		return Load("Cards/", card);
	}

	/// <summary>
	/// The zoomed card with the texts and sprites IfZoomedCard fills for the card.
	/// </summary>
	public static GameObject GetZoomedCard(Card card) {
		GameObject go = Load("Cards/Zoomed/", card);
		go.SetActive(false);
		IfZoomedCard zoomed = go.AddComponent<IfZoomedCard>();
		zoomed.fadeParent = Child(go, "Picture").transform;
		zoomed.txtName = Child(go, "Name").AddComponent<SpriteText>();
		zoomed.txtAbilityDescription = Child(go, "AbilityDescription").AddComponent<SpriteText>();
		zoomed.txtDescription = Child(go, "Description").AddComponent<SpriteText>();
		zoomed.txtStrength = Child(go, "Strength").AddComponent<SpriteText>();
		zoomed.txtCost = Child(go, "Cost").AddComponent<SpriteText>();
		zoomed.spriteStrengthBg = Child(go, "StrengthBg").AddComponent<PackedSprite>();
		zoomed.spriteCostBgElite = Child(go, "CostBgElite").AddComponent<PackedSprite>();
		zoomed.heroFactionIcon = Child(go, "FactionIcon").AddComponent<PackedSprite>();
		zoomed.heroFactionIcon2 = Child(go, "FactionIcon2").AddComponent<PackedSprite>();
		zoomed.spriteLoyaltyCostHolder = Child(go, "LoyaltyCost");
		zoomed.spriteLoyaltyCost1 = Child(zoomed.spriteLoyaltyCostHolder, "LoyaltyCost1").AddComponent<PackedSprite>();
		zoomed.spriteLoyaltyCost2 = Child(zoomed.spriteLoyaltyCostHolder, "LoyaltyCost2").AddComponent<PackedSprite>();
		zoomed.spriteLoyaltyCost3 = Child(zoomed.spriteLoyaltyCostHolder, "LoyaltyCost3").AddComponent<PackedSprite>();
		go.SetActive(true);
		zoomed.Card = card;
		return go;
	}

	/// <summary>
	/// mini: the board's small card, else the hand's. inMatch: the card takes part in the match
	/// (IfMainGameCard or IfMiniCard, with its button). zoomed: the zoomed picture. button: a
	/// UIButton on a card outside the match. The copy is named as Unity names a prefab's copy
	/// ("Card12(Clone)", "miniCard12(Clone)"): the tutorial finds the views by these names.
	/// </summary>
	public static GameObject getPrefabFor(Card card, bool mini, bool inMatch, bool zoomed, bool button) {
		if (zoomed) {
			return GetZoomedCard(card);
		}
		GameObject go = Load(mini ? "Cards/Mini/" : "Cards/", card);
		go.name = (mini ? "miniCard" : "Card") + card.CardClass + "(Clone)";
		if (inMatch) {
			go.SetActive(false);
			go.AddComponent<UIButton>();
			IfMainGameCard view;
			if (mini) {
				IfMiniCard miniCard = go.AddComponent<IfMiniCard>();
				Child(Child(go, "CardFlashPrefab(Clone)"), "Flash").AddComponent<PackedSprite>();
				miniCard.testEffect = Resources.Load("CardStuff/Highlight", typeof(GameObject)) as GameObject;
				miniCard.NumberDisplayPrefab = Resources.Load("CardStuff/NumberDisplay", typeof(GameObject)) as GameObject;
				view = miniCard;
			}
			else {
				view = go.AddComponent<IfMainGameCard>();
			}
			view.Card = card;
			go.SetActive(true);
		}
		else if (button) {
			go.AddComponent<UIButton>();
		}
		return go;
	}

	public static GameObject GetUIButtonInstance(Card card) {
		return getPrefabFor(card, false, false, false, true);
	}

	private static GameObject Load(string folder, Card card) {
		GameObject go = (GameObject)Object.Instantiate(Resources.Load(folder + card.CardClass, typeof(GameObject)));
		go.name = card.Name;
		TextureManager.Instance.LoadTextureForGameObject(go);
		return go;
	}

	private static GameObject Child(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
