using System.Collections.Generic;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

/// <summary>
/// Base of the two deck editor lists: a paged, dragable row of card buttons driven by EZ GUI
/// pointer input. cardCounts holds the count of each card class in the list.
/// </summary>
public abstract class EditorScrollList : MonoBehaviour {
	protected Dictionary<int, int> cardCounts = new Dictionary<int, int>();
	protected List<GameObject> _cardItems = new List<GameObject>();
	protected CardStorage cardStorage;
	protected DeckEditor deckEditor;

	protected Transform dragCard;
	protected Transform mover;
	protected Vector3 followPoint;
	protected float _dragTreshold;
	protected float yOffset;
	protected float dragCardZOffset;

	protected int cardItemsOnPage;
	protected int currentPage;
	protected int activeButtonIndex;

	public List<CardCountData> CardCounts {
		get {
			List<CardCountData> list = new List<CardCountData>();
			foreach (KeyValuePair<int, int> kvp in cardCounts) {
				list.Add(new CardCountData(kvp.Key, kvp.Value));
			}
			return list;
		}
	}

	protected virtual void Awake() {
		throw new System.NotImplementedException();
	}

	public virtual void Clean() {
		throw new System.NotImplementedException();
	}

	public int GetCurrentPage() {
		return currentPage;
	}

	public bool IsPointOnListArea(Vector3 point) {
		throw new System.NotImplementedException();
	}

	#region list items
	public abstract Vector3 GetPositionForCardItem(int index);

	public abstract void MoveCard(int cardClass, int index);

	public abstract void RemoveCard(int cardClass, int index);

	public abstract void AddCard(int cardClass);

	public virtual GameObject GetCardItem(int cardClass) {
		throw new System.NotImplementedException();
	}

	public virtual bool IsCardAvailable(int cardClass) {
		throw new System.NotImplementedException();
	}

	public virtual bool IsCardAvailable(GameObject cardItem) {
		throw new System.NotImplementedException();
	}

	protected GameObject CreateCardButtonGameObject(Card card) {
		throw new System.NotImplementedException();
	}

	protected GameObject CreateCardButtonGameObject(int cardClass) {
		throw new System.NotImplementedException();
	}

	protected void AddCardItemToList(GameObject cardItem) {
		throw new System.NotImplementedException();
	}

	protected void AddCardItemToList(GameObject cardItem, int index) {
		throw new System.NotImplementedException();
	}

	protected void RemoveCardItemFromList(int index) {
		throw new System.NotImplementedException();
	}

	protected void ClearCardItemList() {
		throw new System.NotImplementedException();
	}

	protected int NumberOfCards() {
		return _cardItems.Count;
	}

	protected int GetCardClass(GameObject cardItem) {
		throw new System.NotImplementedException();
	}

	protected Card GetCardFromCardItem(GameObject cardItem) {
		throw new System.NotImplementedException();
	}

	protected int GetCardIndex(GameObject cardItem) {
		throw new System.NotImplementedException();
	}

	protected void ResetCardIndexes() {
		throw new System.NotImplementedException();
	}

	protected void ResetCardIndexes(int index) {
		throw new System.NotImplementedException();
	}

	protected void ResetCardPositions() {
		throw new System.NotImplementedException();
	}
	#endregion

	#region card counts and rings
	public virtual void IncrementCardCount(int cardClass) {
		throw new System.NotImplementedException();
	}

	public virtual void DecrementCardCount(int cardClass) {
		throw new System.NotImplementedException();
	}

	public virtual int GetCardCount(int cardClass) {
		int count = 0;
		cardCounts.TryGetValue(cardClass, out count);
		return count;
	}

	protected int GetCardCount(GameObject cardItem) {
		throw new System.NotImplementedException();
	}

	protected void ClearCardCounts() {
		cardCounts.Clear();
	}

	public virtual void CardCountsChanged() {
		throw new System.NotImplementedException();
	}

	public virtual void RefreshCardCountDisplay(GameObject go, int cardClass, int count, bool onlyNumber) {
		throw new System.NotImplementedException();
	}

	public virtual void SetCardRingActive(GameObject go, int count) {
		throw new System.NotImplementedException();
	}

	protected void AddRingsToCard(GameObject cardItem, bool device) {
		throw new System.NotImplementedException();
	}

	protected void SetCardOffset(GameObject cardItem, int count) {
		throw new System.NotImplementedException();
	}

	protected void SetCurrentCardOffset(GameObject cardItem) {
		throw new System.NotImplementedException();
	}
	#endregion

	#region pages
	public virtual void MoveLeft() {
		throw new System.NotImplementedException();
	}

	public virtual void MoveRight() {
		throw new System.NotImplementedException();
	}

	protected int IndexIsOnPage(int index) {
		throw new System.NotImplementedException();
	}

	protected int GetPage(int delta) {
		throw new System.NotImplementedException();
	}

	protected bool IsPageEmpty(int page) {
		throw new System.NotImplementedException();
	}

	protected void MoveListToPage(int page, bool animate) {
		throw new System.NotImplementedException();
	}

	protected void MoveListToCard(int cardClass) {
		throw new System.NotImplementedException();
	}

	protected void MoveListToCardAtIndex(int index) {
		throw new System.NotImplementedException();
	}

	protected void ResetPagePosition() {
		throw new System.NotImplementedException();
	}

	protected void SetCardItemsActiveOnPage(int page) {
		throw new System.NotImplementedException();
	}

	protected void UpdateScrollButtonAvailability() {
		throw new System.NotImplementedException();
	}
	#endregion

	#region buttons
	protected abstract void ButtonPressed(int index);

	protected void ActivateButton(int index) {
		throw new System.NotImplementedException();
	}

	protected Vector3 DragPointWithOffset(ref POINTER_INFO ptr) {
		throw new System.NotImplementedException();
	}

	protected abstract bool BeginDrag(ref POINTER_INFO ptr);

	protected abstract void ButtonDragFirstTime(ref POINTER_INFO ptr);

	protected abstract void ButtonDrag(ref POINTER_INFO ptr);

	protected abstract void ButtonPress(ref POINTER_INFO ptr);

	protected abstract void ButtonRelease(ref POINTER_INFO ptr);

	protected abstract void ButtonTap(ref POINTER_INFO ptr);
	#endregion
}
