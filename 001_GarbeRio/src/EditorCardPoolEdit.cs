/*
 * Runs the scrollable card-pool side of a deck editor: it holds how many copies of each card class
 * remain available and shows one button per card that passes the current faction and card-type
 * filters. Initialize or Refresh build the pool. Elite classes are folded into their normal class,
 * with elite copies tracked separately in eliteCounts, and cards already in the deck are
 * subtracted. CreateFilteredCardList then builds buttons from the allCards snapshot. Dragging or
 * moving a card changes cardCounts and eliteCounts and hands the card to the deck editor's
 * deckEdit, and availability is judged from both lists together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

public class EditorCardPoolEdit : EditorScrollList {
	const float yVariation = 4f;
	const float xVariation = 4.5f;
	
	GameConstants.Faction filterFaction;
	CardStorage.CardType filterCardType;
	/// <summary>
	/// Faction and card-type cycling walks these arrays; Awake fills them before base.Awake runs.
	/// </summary>
	GameConstants.Faction[] factionOrder = new GameConstants.Faction[7];
	CardStorage.CardType[] cardTypeOrder = new CardStorage.CardType[2];
	int factionIndex = 0;
	bool disableFactionFilter = false;
	int cardTypeIndex = 0;
	/// <summary>
	/// Keyed by elite card class; each value is how many elite copies are still in the pool. The
	/// same copies are also counted under the normal class in cardCounts.
	/// </summary>
	public Dictionary<int, int> eliteCounts = null;
	/// <summary>
	/// Snapshot of the pool taken in Initialize before deck cards are subtracted, so a card whose
	/// every copy is in the deck still gets a button, shown with its count and availability from
	/// cardCounts.
	/// </summary>
	Dictionary<int, int> allCards;
	/// <summary>
	/// Non-zero only while a pool card is being dragged; IsCardAvailable then treats one copy as
	/// already moved into the deck.
	/// </summary>
	int cardBeingDragged = 0;

	protected override void Awake() {
		factionOrder[0] = GameConstants.Faction.ALCHEMISTS;
		factionOrder[1] = GameConstants.Faction.COVENANT;
		factionOrder[2] = GameConstants.Faction.MYSTICS;
		factionOrder[3] = GameConstants.Faction.UBERMEN;
		factionOrder[4] = GameConstants.Faction.DRAGON;
		factionOrder[5] = GameConstants.Faction.OSIRIS;
		factionOrder[6] = GameConstants.Faction.NEUTRAL;

		cardTypeOrder[0] = CardStorage.CardType.Creature;
		cardTypeOrder[1] = CardStorage.CardType.Spell;

		base.Awake();
	}

	public override void Clean() {
		factionIndex = 0;
		disableFactionFilter = false;
		cardTypeIndex = 0;
		base.Clean();
	}

	/// <summary>
	/// Elites are split out before allCards is copied, so the snapshot holds only normal classes.
	/// The deck is subtracted after the copy and after eliteCounts exists, because
	/// SyncDeckCardPoolAndDeck reduces elite counts too.
	/// </summary>
	public void Initialize(bool newDeck, GameConstants.Faction faction, CardStorage.CardType cardType, Dictionary<int, int> cardPool, List<CardCountData> deckCards) {
		Clean();
		cardItemsOnPage = 5;
		dragCardZOffset = -10.0f;
		cardCounts = cardPool;
		eliteCounts = GetElitesFromCardPool(cardPool);

		faction = CheckFaction(faction);
		allCards = new Dictionary<int, int>(cardCounts);
		
		if (newDeck) {
			disableFactionFilter = true;
			// A new deck starts on hero selection, showing heroes from every faction.
			filterCardType = CardStorage.CardType.Hero;
		} else {
			disableFactionFilter = false;
			// subtract the cards that are in the deck from the card pool
			SyncDeckCardPoolAndDeck( cardCounts, deckCards );
			filterCardType = CardStorage.CardType.AllExceptHero;
		}
		filterFaction = faction;
		CreateFilteredCardList();

		factionIndex = GetFactionOrderIndexForFaction(faction);
		SetToggleStates();
		
		ResetPagePosition();
		SetCardItemsActiveOnPage( 0 );
		UpdateScrollButtonAvailability();
	}

	public void SeparateElites(Dictionary<int, int> cardPool) {
		eliteCounts = GetElitesFromCardPool(cardPool);
	}

	/// <summary>
	/// Modifies cardPool in place and returns the elites removed from it. Example: pool {N:2, E:1},
	/// where E is the elite of N, returns {E:1} and leaves the pool as {N:3}.
	/// </summary>
	Dictionary<int, int> GetElitesFromCardPool(Dictionary<int, int> cardPool) {
		Dictionary<int, int> elites = new Dictionary<int, int>();
		foreach (var kvp in cardPool) {
			int cardClass = kvp.Key;
			int cardCount = kvp.Value;
			if (CardManager.IsElite(cardClass)) {
				elites.Add(cardClass, cardCount);
			}
		}

		// order of the key-value pair doesn't change while iterating
		foreach (var kvp in elites) {
			int normalCardClass = CardManager.NormalVersionOf(kvp.Key);
			int eliteCardClass = kvp.Key;
			int cardCount = kvp.Value;

			cardPool.Remove(eliteCardClass);
			if (cardPool.ContainsKey(normalCardClass)) {
				cardPool[normalCardClass] += cardCount;
			} else {
				cardPool.Add(normalCardClass, cardCount);
			}
		}

		return elites;
	}

	/// <summary>
	/// The filter state is kept as it is: a Hero filter means hero selection is still open, so the
	/// rebuild runs as a new deck. The page index is saved before Initialize resets it.
	/// </summary>
	public void Refresh( List<CardCountData> deckCards ) {
		var page = currentPage;
		bool newDeck = filterCardType == CardStorage.CardType.Hero;
		Initialize(newDeck, filterFaction, filterCardType, CardStorage.Instance.GetCardPool(), deckCards);
		MoveListToPage(page, false);
	}

	public void SetHeroSelection() {
		// Replaces the reference with a new pool from storage, leaving the caller's dictionary
		// untouched, and folds its elites into their normal class.
		cardCounts = cardStorage.GetCardPool();
		eliteCounts = GetElitesFromCardPool(cardCounts);
		ChangeCardTypeFilter(CardStorage.CardType.Hero);
		MoveListToPage(0, true);
	}

	/// <summary>
	/// Subtracts from cardCounts, keyed by normal class, and, for elite deck entries, also from
	/// eliteCounts. Example: pool N:3 and deck E:1 leave N:2 and E reduced by 1. It throws when the
	/// deck holds more copies than the pool.
	/// </summary>
	public void SyncDeckCardPoolAndDeck(Dictionary<int, int> cardPool, List<CardCountData> deckCards ) {
		foreach ( CardCountData cardCountData in deckCards ) {
			int count = 0;
			int card = CardManager.NormalVersionOf( cardCountData.cardClass );
 			cardCounts.TryGetValue( card, out count);

			count -= cardCountData.count;

			if (count < 0)
				throw new Exception("Card count in pool cannot be negative! card class: " +cardCountData.cardClass);

			cardCounts[card] = count;

			if (card != cardCountData.cardClass) {
				eliteCounts[cardCountData.cardClass] -= cardCountData.count;
			}
		} 
	}

	/// <summary>
	/// Buttons zigzag: index 0 sits at x+0, y+4; index 1 at x+4.5, y-4; index 2 at x+9, y+4.
	/// </summary>
	public override Vector3 GetPositionForCardItem( int index ){
		Vector3 pos = mover.position;
		float yOffset = -1f;
		if( index % 2 == 0 )
			yOffset = 1f;
		return new Vector3( pos.x + xVariation * index, pos.y + yVariation * yOffset, pos.z );
	}
	
	public void ChangeCardTypeFilter( CardStorage.CardType cardType ) {
		// Hero selection ignores faction, because a new deck has no faction yet.
		disableFactionFilter = cardType == CardStorage.CardType.Hero;
		filterCardType = cardType;
		ClearCardItemList();
		CreateFilteredCardList();
	}

	/// <summary>
	/// Wraps around: with two entries, the index goes 0, 1, 0, …
	/// </summary>
	public void ChangeToNextCardTypeFilter() {
		if (cardTypeIndex + 1 < cardTypeOrder.Length)
			cardTypeIndex++;
		else
			cardTypeIndex = 0;
		
		ChangeCardTypeFilter(cardTypeOrder[cardTypeIndex]);
	}

	public void SetFactionOrderIndexForFaction(GameConstants.Faction faction) {
		factionIndex = GetFactionOrderIndexForFaction(faction);
	}

	/// <summary>
	/// Returns 0 (ALCHEMISTS) and logs when the faction is not in factionOrder; CheckFaction maps
	/// some factions onto listed ones before this is called.
	/// </summary>
	public int GetFactionOrderIndexForFaction(GameConstants.Faction faction) {
		for (int i = 0, size = factionOrder.Length; i < size; i++) {
			GameConstants.Faction testFaction = factionOrder[i];

			if (faction == testFaction)
				return i;
		}
		Debug.Log("faction not found");
		return 0;
	}

	public void SetCardTypeIndexForType(CardStorage.CardType cardType) {
		cardTypeIndex = GetCardTypeIndexForType(cardType);
	}

	public int GetCardTypeIndexForType(CardStorage.CardType cardType) {
		for (int i = 0, size = cardTypeOrder.Length; i < size; i++) {
			var testCardType = cardTypeOrder[i];

			if (cardType == testCardType)
				return i;
		}
		Debug.Log("card type not found");
		return 0;
	}

	/// <summary>
	/// Updates both filters and their cycle indices before the list is rebuilt once.
	/// </summary>
	public void ChangeFactionAndCardTypeFilter(GameConstants.Faction faction, CardStorage.CardType cardType) {
		faction = CheckFaction(faction);
		filterFaction = faction;
		disableFactionFilter = cardType == CardStorage.CardType.Hero;
		filterCardType = cardType;
		ClearCardItemList();
		SetFactionOrderIndexForFaction(faction);
		SetCardTypeIndexForType(cardType);
		SetToggleStates();
		
		CreateFilteredCardList();
	}

	public void ChangeFactionFilter(GameConstants.Faction faction) {
		faction = CheckFaction(faction);
		filterFaction = faction;
		ClearCardItemList();
		CreateFilteredCardList();
		SetFactionOrderIndexForFaction(faction);
		SetToggleStates();
	}

	public void SetToggleStates() {
	}

	/// <summary>
	/// Switches to the pair of the faction at the current index. ChangeFactionFilter then moves
	/// factionIndex to that pair's own position.
	/// </summary>
	public void ChangeToNextFactionFilter() {
		GameConstants.Faction faction = factionOrder[factionIndex];
		ChangeFactionFilter(cardStorage.FactionPair(faction));
	}

	/// <summary>
	/// A card passes the faction filter if it belongs to the filter faction, its pair, or NEUTRAL.
	/// The hero filter keeps only reference cards with Rarity -1. The type test runs on the card
	/// actually shown, which is the elite version when any elite copies remain. Counts always come
	/// from cardCounts under the normal class.
	/// </summary>
	public void CreateFilteredCardList() {
		GameConstants.Faction factionPair = cardStorage.FactionPair(filterFaction);
		int cardCount = 0;
		List<KeyValuePair<int, int>> list = new List<KeyValuePair<int, int>>(allCards);
		if (!disableFactionFilter) {
			list.RemoveAll(X => CardManager.GetReferenceCard(X.Key).Faction != filterFaction
				&& CardManager.GetReferenceCard(X.Key).Faction != factionPair
				&& CardManager.GetReferenceCard(X.Key).Faction != GameConstants.Faction.NEUTRAL);
		}
		if (filterCardType == CardStorage.CardType.Hero) {
			list.RemoveAll(X => CardManager.GetReferenceCard(X.Key).Rarity != -1);
		}
		list.Sort(CardListSorter);

		foreach (var kvp in list) {
			int eliteCardClass = CardManager.EliteVersionOf(kvp.Key);
			bool hasElite = eliteCounts.ContainsKey(eliteCardClass) && eliteCounts[eliteCardClass] > 0;

			Card referenceCard;
			if (hasElite) {
				referenceCard = CardManager.GetCopyOfCard(eliteCardClass);
			} else {
				referenceCard = CardManager.GetCopyOfCard(kvp.Key);
			}

			CardStorage.CardType referenceCardType = cardStorage.GetCardType(referenceCard);
			if (referenceCardType == filterCardType || filterCardType == CardStorage.CardType.All || (referenceCardType != CardStorage.CardType.Hero && filterCardType == CardStorage.CardType.AllExceptHero)) {

				// Missing keys leave cardCount at 0 rather than keeping the previous card's value,
				// since TryGetValue sets the out value to default on failure.
				cardCounts.TryGetValue(kvp.Key, out cardCount);
				GameObject cardItem = CreateCardButtonGameObject(referenceCard);
				Creature creature = referenceCard as Creature;
				AddRingsToCard(cardItem, creature != null && creature.deployment == Creature.DEPLOYMENT_STYLE.DEVICE);
				RefreshCardCountDisplay(cardItem, referenceCard.CardClass, cardCount, false);
				AddCardItemToList(cardItem);
				SetCardOffset(cardItem, cardCount);

				var cardIndicator = cardItem.GetComponentInChildren<CardStatIndicatorCommon>();
				cardIndicator.Card = referenceCard;

				SetCardAvailability(cardItem);
			}
		}

		SetAllCardsAvailability();
	}

    private int CardListSorter(KeyValuePair<int, int> x, KeyValuePair<int, int> y)
    {
        Card a = CardManager.GetReferenceCard(x.Key);
        Card b = CardManager.GetReferenceCard(y.Key);

        return DeckEditor.CardSorter(a, b);
    }

	/// <summary>
	/// Adds the card to the deck first and then decrements the pool. After a hero is placed, the
	/// list leaves hero selection and shows that hero's faction (after CheckFaction) with all
	/// non-hero cards, starting from page 0.
	/// </summary>
	public override void MoveCard(int cardClass, int index) {
		EditorDeckEdit deckEdit = DeckEditor.Instance.deckEdit;
		deckEdit.AddCard(cardClass);
		RemoveCard(cardClass, index);
		SetCardAvailability(index);

		if (filterCardType == CardStorage.CardType.Hero) {
			GameConstants.Faction cardFaction = cardStorage.GetCard(cardClass).Faction;
			CardStorage.CardType cardType = CardStorage.CardType.AllExceptHero;
			cardFaction = CheckFaction(cardFaction);
			ChangeFactionAndCardTypeFilter(cardFaction, cardType);
			MoveListToPage(0, true);
		}
	}

	/// <summary>
	/// Throws instead of letting a count go negative; the button's stack offset is then updated to
	/// the new count.
	/// </summary>
	public override void RemoveCard(int cardClass, int index) {
		int cardCount = GetCardCount(cardClass);
		if (cardCount > 0) {
			DecrementCardCount(cardClass);
		} else {
			throw new Exception("Cannot remove card when count is 0");
		}
		SetCardOffset(GetCardItem(cardClass), GetCardCount(cardClass));
	}

	/// <summary>
	/// Counts are always incremented, but the button is refreshed and scrolled into view only if it
	/// exists under the current filter.
	/// </summary>
	public override void AddCard(int cardClass) {
		IncrementCardCount(cardClass);
		GameObject cardItem = GetCardItem(cardClass);
		if (cardItem != null) {
			SetCardAvailability(cardItem);
			SetCardOffset(cardItem, GetCardCount(cardClass));
			MoveListToCard(cardClass);
		}
	}

	public void SetAllCardsAvailability() {
		for (int i = _cardItems.Count, j = 0; j < i; j++) {
			SetCardAvailability(j);
		}
	}

	public void SetCardAvailability(int index) {
		GameObject cardItem = _cardItems[index];
		SetCardAvailability(cardItem);
	}

	/// <summary>
	/// moveStarting counts one elite copy as already lifted, so when the last elite copy is dragged
	/// the button switches to the normal card. Example: eliteCount 1 with moveStarting gives 0, so
	/// the button shows the normal version.
	/// </summary>
	public void SetCardAvailability(GameObject cardItem, bool moveStarting = false) {
		if (cardItem == null) {
			return;
		}

		// reactivate cardItem if it's hiding
		cardItem.SetActiveRecursively(true);

		IfDisabledHandCard disableCover = cardItem.GetComponentInChildren<IfDisabledHandCard>();
		IfCard ifCard = cardItem.GetComponent<IfCard>();
		Card cardOnButton = ifCard.Card;
		int normalCardClassOfCard = CardManager.NormalVersionOf(cardOnButton.CardClass);
		int eliteCardClassOfCard = CardManager.EliteVersionOf(normalCardClassOfCard);

		bool isElite = eliteCounts.ContainsKey(eliteCardClassOfCard);
		int eliteCount = isElite ? eliteCounts[eliteCardClassOfCard] : 0;

		if (moveStarting)
			eliteCount--;

		if (eliteCount < 1) {
			isElite = false;
		}

		if (cardOnButton.IsElite != isElite) {
			int cardClass = isElite ? eliteCardClassOfCard : normalCardClassOfCard;
			ifCard.Card = CardManager.GetCopyOfCard(cardClass);
			CardStatIndicatorCommon cardIndicator = cardItem.GetComponentInChildren<CardStatIndicatorCommon>();
			cardIndicator.Card = ifCard.Card;
		}

		bool isAvailable = IsCardAvailable( normalCardClassOfCard );
		disableCover.HideDisableOverlay( isAvailable );
	}

	/// <summary>
	/// A button may show either the normal or the elite version, so both classes are tried, normal
	/// first.
	/// </summary>
	public override GameObject GetCardItem(int cardClass) {
		cardClass = CardManager.NormalVersionOf(cardClass);
		int eliteCardClass = CardManager.EliteVersionOf(cardClass);
		GameObject card = base.GetCardItem(cardClass);
		return card != null ? card : base.GetCardItem(eliteCardClass);
	}

	/// <summary>
	/// Counts normal and elite copies in the deck together against the per-card limit. Example: one
	/// copy left in the pool while it is being dragged gives cardCount 0, so the card shows as
	/// unavailable.
	/// </summary>
	public override bool IsCardAvailable(int cardClass) {
		cardClass = CardManager.NormalVersionOf(cardClass);
		int eliteCardClass = CardManager.EliteVersionOf(cardClass);
		int cardCount = GetCardCount(cardClass);
		int cardCountInDeck = deckEditor.deckEdit.GetCardCount(cardClass);
		cardCountInDeck += deckEditor.deckEdit.GetCardCount(eliteCardClass);

		if (cardBeingDragged != 0) {
			cardCount -= 1;
			cardCountInDeck += 1;
		}

		return cardCount > 0 && cardCountInDeck < GameConstants.MAX_NUMBER_OF_SAME_CARD_IN_DECK;
	}

	public override bool IsCardAvailable(GameObject cardItem) {
		return IsCardAvailable(GetCardClass(cardItem));
	}

	/// <summary>
	/// A press on a button outside the current page scrolls the list to that button's page instead
	/// of activating it.
	/// </summary>
	protected override void ButtonPressed(int index) {
		var moveToPage = IndexIsOnPage(index);
		if (moveToPage != currentPage) {
			MoveListToPage(moveToPage, true);
		} else {
			ActivateButton(index);
		}
	}

	/// <summary>
	/// Only upward movement past _dragTreshold in world space starts a drag; sideways or downward
	/// motion does not.
	/// </summary>
	protected override bool BeginDrag( ref POINTER_INFO ptr ) {
		Vector3 screenPoint = Camera.main.ScreenToWorldPoint( ptr.devicePos );
		Vector3 originalScreenPoint = Camera.main.ScreenToWorldPoint( ptr.origPos );
		if( screenPoint.y - ( originalScreenPoint).y > _dragTreshold)
			return true;
		return false;
	}

	/// <summary>
	/// Shows the lifted copy as gone before the drop: stack offset, availability and count label
	/// are all reduced by one, while the stored counts stay unchanged until ButtonRelease.
	/// </summary>
	protected override void ButtonDragFirstTime( ref POINTER_INFO ptr ) {
		GameObject cardItem = _cardItems[ activeButtonIndex ];
		Card card = GetCardFromCardItem( cardItem );
		int count = GetCardCount( cardItem );
		cardBeingDragged = card.CardClass;
		SetCardOffset( cardItem, count - 1 );
		SetCardAvailability( cardItem, true );
		RefreshCardCountDisplay( cardItem, card.CardClass, count - 1, true );

		followPoint = DragPointWithOffset( ref ptr );
	}

	protected override void ButtonDrag( ref POINTER_INFO ptr ) {
		Vector3 dragPoint = DragPointWithOffset( ref ptr );
		followPoint = dragPoint;
	}

	protected override void ButtonPress( ref POINTER_INFO ptr ) {
	}

	protected override void ButtonRelease( ref POINTER_INFO ptr ) {
		bool releasedOverDeck = false;
		releasedOverDeck = DeckEditor.Instance.deckEdit.IsPointOnListArea(this.dragCard.position);
		int cardClass = GetCardClass( dragCard.gameObject );
		int normalCardClass = CardManager.NormalVersionOf(cardClass);
		// Cleared before MoveCard, so availability checks after the drop use the real counts.
		cardBeingDragged = 0;

		if ( releasedOverDeck ) {
			MoveCard( cardClass, activeButtonIndex );
		} else {
			// A drop outside the deck restores the button from the unchanged stored counts.
			GameObject cardItem = _cardItems[activeButtonIndex];
			SetCurrentCardOffset( cardItem );
			SetCardAvailability( cardItem, false );
			RefreshCardCountDisplay( cardItem, normalCardClass, GetCardCount( cardItem ), false );
		}
	}
	
	protected override void ButtonTap( ref POINTER_INFO ptr ) {
		GameObject cardItem = _cardItems[ activeButtonIndex ];
		SetCurrentCardOffset( cardItem );
	}

	public override void SetCardRingActive( GameObject go, int count) {
		Transform ring = go.transform.FindChild("DeckEditorCardRing(Clone)");
		float yPos = -yOffset;
		if (count < 2) {
			yPos = 0f;
		} else if (count == 2) {
			yPos = 0f;
		}
		ring.localPosition = new Vector3(0, yPos, 0.0001f);
	}

	public override void RefreshCardCountDisplay( GameObject go, int cardClass, int count, bool onlyNumber ) {
		base.RefreshCardCountDisplay(go, cardClass, count, onlyNumber);
		
		Transform ring = go.transform.FindChild("DeckEditorCardRing(Clone)");
		DeckEditorCardCount text = ring.GetChild(0).GetComponent<DeckEditorCardCount>();
		text.UpdateCount(cardClass, count, onlyNumber);
	}

	/// <summary>
	/// Elite copies are tracked under their own class in eliteCounts and always under the normal
	/// class in cardCounts. A class missing from cardCounts is ignored, and the displays are not
	/// refreshed.
	/// </summary>
	public override void IncrementCardCount(int cardClass) {
		int normalCardClass = CardManager.NormalVersionOf(cardClass);
		
		if (eliteCounts.ContainsKey(cardClass)) {
			eliteCounts[cardClass]++;
			Debug.Log("Added elite: " + cardClass);
		}
		
		if (cardCounts.ContainsKey(normalCardClass)) {
			cardCounts[normalCardClass]++;
			CardCountsChanged();
		}
	}

	/// <summary>
	/// Unlike IncrementCardCount, this refreshes the count displays even when the normal class is
	/// not in cardCounts.
	/// </summary>
	public override void DecrementCardCount(int cardClass) {
		int normalCardClass = CardManager.NormalVersionOf(cardClass);
		
		if (eliteCounts.ContainsKey(cardClass)) {
			eliteCounts[cardClass]--;
		}
		
		if (cardCounts.ContainsKey(normalCardClass)) {
			cardCounts[normalCardClass]--;
		}
		CardCountsChanged();
	}

	/// <summary>
	/// Elite and normal classes report the same value, the combined count stored under the normal
	/// class; an unknown class gives 0.
	/// </summary>
	public override int GetCardCount(int cardClass) {
		int count = 0;
		int normalCardClass = CardManager.NormalVersionOf(cardClass);
		cardCounts.TryGetValue(normalCardClass, out count);
		return count;
	}

	/// <summary>
	/// An error on one button is logged and the loop continues, so the remaining buttons still
	/// refresh.
	/// </summary>
	public override void CardCountsChanged() {
		foreach (GameObject go in _cardItems) {
			try {
				var cardClass = CardManager.NormalVersionOf(GetCardClass(go));
				int cardCount = GetCardCount(go);
				cardCounts.TryGetValue(cardClass, out cardCount);
				RefreshCardCountDisplay(go, cardClass, cardCount, false);
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}
	}

	/// <summary>
	/// PRIMAL, DOMINION and NETHER are not in factionOrder, so they are mapped to ALCHEMISTS,
	/// MYSTICS and OSIRIS; any other faction passes through unchanged.
	/// </summary>
	GameConstants.Faction CheckFaction(GameConstants.Faction faction) {
		if (faction == GameConstants.Faction.PRIMAL) {
			faction = GameConstants.Faction.ALCHEMISTS;
		}
		if (faction == GameConstants.Faction.DOMINION) {
			faction = GameConstants.Faction.MYSTICS;
		}
		if (faction == GameConstants.Faction.NETHER) {
			faction = GameConstants.Faction.OSIRIS;
		}
		return faction;
	}
	
	void OnDestroy() {
	    
	}
}
