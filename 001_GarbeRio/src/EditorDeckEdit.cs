/*
 * Shows one deck's cards as an overlapping, scrolling row in the deck editor and keeps the
 * per-card-class map cardCounts in step with the card items shown. Initialize builds the row from
 * a DeckData, AddCard, RemoveCard and MoveCard change it one card at a time, and IsDeckChanged
 * writes the counts back into the deck. The selected index sets where the row spreads apart, and
 * paging or tapping moves it. A card dragged downward and dropped on the card pool list goes back
 * to the pool, and removing the hero card empties the whole deck.
 */
using UnityEngine;
using System.Collections.Generic;

using GarbeRio;
using GarbeRio.Extraordinaries;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

public class EditorDeckEdit : EditorScrollList {
	public SpriteText labelDeckCardCount;
	
	private int selectedIndex;
	
	private DeckData deck;
	
	private float listXPadding = 2.5f;
	private float listZPadding = 0.5f;

	public void Initialize(DeckData deck) {
		cardItemsOnPage = 8;
		yOffset = 0;
		
		Clean();
		
		this.deck = deck;
		
		// A heroId of -1 means no hero. When a hero is present, it is placed first with a count of
		// 1, ahead of the sorted cards.
		if (deck.heroId >= 0) {
			Card hCard = cardStorage.GetCard(deck.heroId);
			AddCardItemToList(CreateCardButtonGameObject(hCard));
			cardCounts.Add(deck.heroId, 1);
		}
		
		List<CardCountData> cardsInDeck = deck.cards;
		
		// Sorting happens in place, so the order of the deck's own cards list changes too.
		cardsInDeck.Sort(CardCountDataSorter);
		
		foreach (CardCountData ccd in cardsInDeck) {
			cardCounts.Add(ccd.cardClass, ccd.count);
			Card card = cardStorage.GetCard(ccd.cardClass);
			
			for (int i=0; i<ccd.count; i++) {
				AddCardItemToList(CreateCardButtonGameObject(card));
			}
		}
		
		SetCardCountLabel(NumberOfCards());
		ResetPagePosition();
		SetCardItemsActiveOnPage(currentPage);
		UpdateScrollButtonAvailability();
	}
	
	public void ClearDeck() {
		var cardPool = DeckEditor.Instance.cardPoolEdit;
		
		ClearCardItemList();
		ClearCardCounts();
		
		deck.heroId = -1;
		deck.cards.Clear();
		
		cardPool.SetHeroSelection();
		
		
		SetCardCountLabel(NumberOfCards());
		
		MoveListToPage(0, true);
		
		// The field is read into the argument before Clean sets it to null, so Initialize restores
		// the same, now empty, DeckData.
		Initialize(deck);
	}
	
	public override void Clean() {
		deck = null;
		selectedIndex = 0;
		
		base.Clean();
	}
	
	/// <summary>
	/// Cards after the selected one get one extra padding step so the selection is uncovered. For
	/// example, with selectedIndex 2, index 2 sits at pos.x+5 and index 3 at pos.x+10 instead of
	/// pos.x+7.5. Each index also steps 0.5 back in z so the cards layer.
	/// </summary>
	public override Vector3 GetPositionForCardItem(int index) {
		var posY = 0f;
		var posX = 0f;
		
		var pos = mover.position;
		
		if (index > selectedIndex)
			posX = listXPadding;
		
		return new Vector3(pos.x+(listXPadding*index)+posX, pos.y+posY, pos.z-index*listZPadding);
	}
	
	public override void MoveCard(int cardClass, int index) {
		var cardPool = DeckEditor.Instance.cardPoolEdit;
		
		RemoveCard(cardClass, index);
		cardPool.AddCard(cardClass);
		
		// Taking out the hero card resets the deck to empty rather than leaving cards without a
		// hero.
		if (cardStorage.IsTypeOfCard(cardClass, CardStorage.CardType.Hero))
			ClearDeck();
		
		if (IsPageEmpty(currentPage))
			MoveLeft();
	}
	
	public override void RemoveCard(int cardClass, int index) {
		// The count is taken before DecrementCardCount so that the key can be dropped once the
		// last copy is gone.
		var count = GetCardCount(cardClass)-1;
		
		RemoveCardItemFromList(index);
		ResetCardIndexes(index);
		
		DecrementCardCount(cardClass);
		
		if (count <= 0)
			cardCounts.Remove(cardClass);
		
		SetCardCountLabel(NumberOfCards());
		SetCardItemsActiveOnPage(currentPage);
		UpdateScrollButtonAvailability();
	}
	
	public override void AddCard(int cardClass) {
		var cardItem = CreateCardButtonGameObject(cardClass);
		// The item is inserted at 0 and then moved into place by the sort. GetCardIndex reads its
		// final slot, which becomes the selection the list scrolls to.
		var index = 0;
		
		if (cardCounts.ContainsKey(cardClass))
			cardCounts[cardClass]++;
		else
			cardCounts.Add(cardClass, 1);
		
		if (cardStorage.IsTypeOfCard(cardClass, CardStorage.CardType.Hero))
			AddHeroCard(cardClass, cardItem);
		
		AddCardItemToList(cardItem, index);
		
		_cardItems.Sort(CardItemSorter);
		
		ResetCardIndexes();
		
		index = GetCardIndex(cardItem);
		
		selectedIndex = index;
		
		ResetCardPositions();
		MoveListToCardAtIndex(index);
		
		SetCardCountLabel(NumberOfCards());
		UpdateScrollButtonAvailability();
	}
	
	public void AddHeroCard(int cardClass, GameObject cardItem) {
		if (cardStorage.IsTypeOfCard(cardClass, CardStorage.CardType.Hero)) {
			deck.heroId = cardClass;
			DeckEditor.Instance.SetFactionIcons(cardStorage.GetCard(cardClass).Faction);
		}
	}
	
	public bool SaveDeck() {
		bool retVal = true;
		
		// A deck is only saved locally when it has a hero. Otherwise a popup is shown and false is
		// returned.
		if (deck.heroId < 0) {
			retVal = false;
			Debug.Log("Deck does not contain hero card, hero id: " + deck.heroId);
		}
		
		if (retVal) {
			cardStorage.SaveDeckLocally(deck);
		} else {
			var sp = SimplePopup._PopupSmall();
			sp.Initialize(Translations.GetString(1087), Translations.GetString(1088), true, -48);
		}
		
		return retVal;
	}
	
	public bool IsDeckChanged() {
		// deck.cards is rebuilt only here, because AddCard and RemoveCard change cardCounts alone.
		// The hero is left out since it is stored in heroId.
		var cardCountData = new List<CardCountData>();
		
		foreach (KeyValuePair<int, int> kvp in cardCounts) {
			if (kvp.Key != deck.heroId) {
				CardCountData ccd = new CardCountData(kvp.Key, kvp.Value);
				cardCountData.Add(ccd);
			}
		}
		
		deck.cards = cardCountData;
		
		return cardStorage.IsDeckChanged(deck);
	}
	
	public bool DeleteDeck() {
		deck.heroId = -1;
		deck.cards.Clear();
		deck.cards = null;
		
		// A negative deckId means there is nothing saved, so false is returned. The deck's cards
		// are still cleared and set to null either way.
		if (deck.deckId >= 0) {
			cardStorage.DeleteDeckLocally(deck.saveSlot);
			
			return true;
		} else {
			return false;
		}
	}
	
	public DeckData Deck {
		get { return deck; }
	}
	
	public void SetCardCountLabel(int count) {
		labelDeckCardCount.Text = count + "/30+ " + Translations.GetString(1333).ToUpper();
	}
	
	#region EditorScrollList overrides
	protected override void ButtonPressed(int index) {
		// The first tap on a card selects it and spreads the row around it, scrolling if needed.
		// Only a second tap on the same card activates it.
		if (selectedIndex != index) {
			selectedIndex = index;
			ResetCardPositions();
			
			int index2 = IndexIsOnPage(selectedIndex);
			
			if (index2 != currentPage) {
				MoveListToPage(index2, true);
			}
		} else {
			ActivateButton(index);
		}
	}
	
	public override void MoveLeft() {
		int page = GetPage(-1);
		
		if (page == currentPage)
			return;
		
		// The selection moves to the first card of the new page. For example, page 2 with 8 cards
		// per page selects index 16.
		selectedIndex = page * cardItemsOnPage;
		
		base.MoveLeft();
		ResetCardPositions();
	}
	
	public override void MoveRight() {
		int page = GetPage(1);
		
		if (page == currentPage)
			return;
		
		selectedIndex = page * cardItemsOnPage;
		
		base.MoveRight();
		ResetCardPositions();
	}
	#endregion
	
	#region EditorScrollList button override methods
	protected override bool BeginDrag(ref POINTER_INFO ptr) {
		var p1 = Camera.main.ScreenToWorldPoint(ptr.devicePos);
		var p2 = Camera.main.ScreenToWorldPoint(ptr.origPos);
		
		var p3 = p1 - p2;
		
		// A drag only starts once the pointer has moved downward past _dragTreshold in world
		// space.
		if (p3.y < -_dragTreshold)
			return true;
		
		return false;
	}
	
	protected override void ButtonDragFirstTime(ref POINTER_INFO ptr) {
		var card = _cardItems[activeButtonIndex];
		
		// The card in the row is hidden while its drag copy follows the pointer.
		card.SetActiveRecursively(false);
		
		followPoint = DragPointWithOffset(ref ptr);
	}
	
	protected override void ButtonDrag(ref POINTER_INFO ptr) {
		var p = DragPointWithOffset(ref ptr);
		
		followPoint = p;
	}
	
	protected override void ButtonPress(ref POINTER_INFO ptr) {}
	
	protected override void ButtonRelease(ref POINTER_INFO ptr) {
		var onArea = DeckEditor.Instance.cardPoolEdit.IsPointOnListArea(dragCard.position);
		
		// If the card is dropped on the pool list it moves there. Otherwise the hidden card is
		// shown again.
		if (onArea) {
			var cardClass = GetCardClass(dragCard.gameObject);
			
			MoveCard(cardClass, activeButtonIndex);
		} else {
			var card = _cardItems[activeButtonIndex];
			
			card.SetActiveRecursively(true);
		}
	}
	
	protected override void ButtonTap(ref POINTER_INFO ptr) {
		var card = _cardItems[activeButtonIndex];
		
		card.SetActiveRecursively(true);
	}
	#endregion
	
	#region custom sorter
	private int CardItemSorter(GameObject x, GameObject y) {
		var cardOne = x.GetComponent<IfCard>().Card;
		var cardTwo = y.GetComponent<IfCard>().Card;
		
		return DeckEditor.CardSorter(cardOne, cardTwo);
	}
	
	/// <summary>
	/// This method is static and matches Comparison&lt;CardCountData&gt;, so Initialize can pass it
	/// to List.Sort.
	/// </summary>
	public static int CardCountDataSorter(CardCountData x, CardCountData y) {
		Card cardOne = CardManager.GetReferenceCard(x.cardClass);
		Card cardTwo = CardManager.GetReferenceCard(y.cardClass);
		
		return DeckEditor.CardSorter(cardOne, cardTwo);
	}
	#endregion
}
