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

	// Set in the scene: the card button each list item is made from, the count rings, the scroll
	// buttons and the list's area (its size, centred on the list).
	public GameObject cardButtonPrefab;
	public GameObject cardRingPrefab;
	public GameObject deviceCardRingPrefab;
	public UIButton scrollLeftButton;
	public UIButton scrollRightButton;
	public Vector2 listArea = new Vector2(40f, 10f);
	public float pageMoveTime = 0.3f;

	bool dragging;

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
		cardStorage = CardStorage.Instance;
		deckEditor = FindObjectOfType(typeof(DeckEditor)) as DeckEditor;
		// The items sit on the mover, which slides to show a page.
		mover = new GameObject("Mover").transform;
		mover.parent = transform;
		mover.localPosition = Vector3.zero;
		_dragTreshold = 1f;
	}

	public virtual void Clean() {
		ClearCardItemList();
		ClearCardCounts();
		currentPage = 0;
		activeButtonIndex = 0;
		ResetPagePosition();
	}

	public int GetCurrentPage() {
		return currentPage;
	}

	public bool IsPointOnListArea(Vector3 point) {
		Vector3 center = transform.position;
		return Mathf.Abs(point.x - center.x) <= listArea.x / 2f && Mathf.Abs(point.y - center.y) <= listArea.y / 2f;
	}

	#region list items
	public abstract Vector3 GetPositionForCardItem(int index);

	public abstract void MoveCard(int cardClass, int index);

	public abstract void RemoveCard(int cardClass, int index);

	public abstract void AddCard(int cardClass);

	public virtual GameObject GetCardItem(int cardClass) {
		foreach (GameObject cardItem in _cardItems) {
			if (GetCardClass(cardItem) == cardClass)
				return cardItem;
		}
		return null;
	}

	public virtual bool IsCardAvailable(int cardClass) {
		return GetCardCount(cardClass) > 0;
	}

	public virtual bool IsCardAvailable(GameObject cardItem) {
		return IsCardAvailable(GetCardClass(cardItem));
	}

	/// <summary>
	/// A copy of the card button showing the card; its presses come to this list.
	/// </summary>
	protected GameObject CreateCardButtonGameObject(Card card) {
		GameObject cardItem = (GameObject)Instantiate(cardButtonPrefab);
		cardItem.GetComponent<IfCard>().Card = card;
		cardItem.GetComponent<UIButton>().AddInputDelegate(CardItemInput);
		return cardItem;
	}

	protected GameObject CreateCardButtonGameObject(int cardClass) {
		return CreateCardButtonGameObject(CardManager.GetCopyOfCard(cardClass));
	}

	protected void AddCardItemToList(GameObject cardItem) {
		AddCardItemToList(cardItem, _cardItems.Count);
	}

	protected void AddCardItemToList(GameObject cardItem, int index) {
		cardItem.transform.parent = mover;
		_cardItems.Insert(index, cardItem);
		ResetCardIndexes(index);
		cardItem.transform.position = GetPositionForCardItem(index);
	}

	protected void RemoveCardItemFromList(int index) {
		GameObject cardItem = _cardItems[index];
		_cardItems.RemoveAt(index);
		Destroy(cardItem);
	}

	protected void ClearCardItemList() {
		foreach (GameObject cardItem in _cardItems) {
			Destroy(cardItem);
		}
		_cardItems.Clear();
	}

	protected int NumberOfCards() {
		return _cardItems.Count;
	}

	protected int GetCardClass(GameObject cardItem) {
		return GetCardFromCardItem(cardItem).CardClass;
	}

	protected Card GetCardFromCardItem(GameObject cardItem) {
		return cardItem.GetComponent<IfCard>().Card;
	}

	/// <summary>
	/// The item's place in the list, kept on its button's data.
	/// </summary>
	protected int GetCardIndex(GameObject cardItem) {
		return (int)cardItem.GetComponent<UIButton>().data;
	}

	protected void ResetCardIndexes() {
		ResetCardIndexes(0);
	}

	protected void ResetCardIndexes(int index) {
		for (int i = index; i < _cardItems.Count; i++) {
			_cardItems[i].GetComponent<UIButton>().data = i;
		}
	}

	protected void ResetCardPositions() {
		for (int i = 0; i < _cardItems.Count; i++) {
			_cardItems[i].transform.position = GetPositionForCardItem(i);
		}
	}
	#endregion

	#region card counts and rings
	public virtual void IncrementCardCount(int cardClass) {
		int count = 0;
		cardCounts.TryGetValue(cardClass, out count);
		cardCounts[cardClass] = count + 1;
		CardCountsChanged();
	}

	public virtual void DecrementCardCount(int cardClass) {
		if (cardCounts.ContainsKey(cardClass))
			cardCounts[cardClass]--;
		CardCountsChanged();
	}

	public virtual int GetCardCount(int cardClass) {
		int count = 0;
		cardCounts.TryGetValue(cardClass, out count);
		return count;
	}

	protected int GetCardCount(GameObject cardItem) {
		return GetCardCount(GetCardClass(cardItem));
	}

	protected void ClearCardCounts() {
		cardCounts.Clear();
	}

	/// <summary>
	/// A count reaching or leaving 0 can empty or fill a page.
	/// </summary>
	public virtual void CardCountsChanged() {
		UpdateScrollButtonAvailability();
	}

	public virtual void RefreshCardCountDisplay(GameObject go, int cardClass, int count, bool onlyNumber) {
		if (!onlyNumber)
			SetCardOffset(go, count);
	}

	/// <summary>
	/// The ring shows while a copy is left.
	/// </summary>
	public virtual void SetCardRingActive(GameObject go, int count) {
		go.transform.FindChild("DeckEditorCardRing(Clone)").gameObject.SetActive(count > 0);
	}

	/// <summary>
	/// The count ring under the card; devices have a ring of their own.
	/// </summary>
	protected void AddRingsToCard(GameObject cardItem, bool device) {
		GameObject prefab = device && deviceCardRingPrefab != null ? deviceCardRingPrefab : cardRingPrefab;
		GameObject ring = (GameObject)Instantiate(prefab);
		ring.name = "DeckEditorCardRing(Clone)";
		ring.transform.parent = cardItem.transform;
		ring.transform.localPosition = Vector3.zero;
	}

	protected void SetCardOffset(GameObject cardItem, int count) {
		SetCardRingActive(cardItem, count);
	}

	protected void SetCurrentCardOffset(GameObject cardItem) {
		SetCardOffset(cardItem, GetCardCount(cardItem));
	}
	#endregion

	#region pages
	public virtual void MoveLeft() {
		MoveListToPage(GetPage(-1), true);
	}

	public virtual void MoveRight() {
		MoveListToPage(GetPage(1), true);
	}

	protected int IndexIsOnPage(int index) {
		return index / cardItemsOnPage;
	}

	/// <summary>
	/// The page delta pages away, held between the first and the last page.
	/// </summary>
	protected int GetPage(int delta) {
		int lastPage = System.Math.Max(0, (_cardItems.Count - 1) / cardItemsOnPage);
		return System.Math.Min(System.Math.Max(currentPage + delta, 0), lastPage);
	}

	protected bool IsPageEmpty(int page) {
		return page * cardItemsOnPage >= _cardItems.Count;
	}

	/// <summary>
	/// Slides the mover so the page's first card sits where the first card of the list does.
	/// </summary>
	protected void MoveListToPage(int page, bool animate) {
		currentPage = page;
		float pageWidth = GetPositionForCardItem(cardItemsOnPage).x - GetPositionForCardItem(0).x;
		Vector3 position = new Vector3(-page * pageWidth, 0f, 0f);
		if (animate) {
			iTween.MoveTo(mover.gameObject, iTween.Hash("position", position, "time", pageMoveTime, "islocal", true));
		} else {
			mover.localPosition = position;
		}
		SetCardItemsActiveOnPage(page);
		UpdateScrollButtonAvailability();
	}

	protected void MoveListToCard(int cardClass) {
		GameObject cardItem = GetCardItem(cardClass);
		if (cardItem != null)
			MoveListToCardAtIndex(GetCardIndex(cardItem));
	}

	protected void MoveListToCardAtIndex(int index) {
		MoveListToPage(IndexIsOnPage(index), true);
	}

	protected void ResetPagePosition() {
		currentPage = 0;
		mover.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Only the page's cards are shown and take input.
	/// </summary>
	protected void SetCardItemsActiveOnPage(int page) {
		for (int i = 0; i < _cardItems.Count; i++) {
			_cardItems[i].SetActiveRecursively(IndexIsOnPage(i) == page);
		}
	}

	protected void UpdateScrollButtonAvailability() {
		if (scrollLeftButton != null)
			scrollLeftButton.SetControlState(currentPage > 0 ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		if (scrollRightButton != null)
			scrollRightButton.SetControlState(GetPage(1) > currentPage ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}
	#endregion

	#region buttons
	protected abstract void ButtonPressed(int index);

	/// <summary>
	/// An activated card goes over to the other list, while a copy of it is available.
	/// </summary>
	protected void ActivateButton(int index) {
		GameObject cardItem = _cardItems[index];
		if (IsCardAvailable(cardItem))
			MoveCard(GetCardClass(cardItem), index);
	}

	/// <summary>
	/// The world point under the finger, before the list by dragCardZOffset.
	/// </summary>
	protected Vector3 DragPointWithOffset(ref POINTER_INFO ptr) {
		Vector3 point = Camera.main.ScreenToWorldPoint(ptr.devicePos);
		return new Vector3(point.x, point.y + yOffset, mover.position.z + dragCardZOffset);
	}

	/// <summary>
	/// The EZ GUI input of every card button. A press picks the card; a finger moving far enough
	/// (BeginDrag) on an available card lifts a new button of its card, dragCard, which follows the finger
	/// until the release; a tap without drag presses the card.
	/// </summary>
	void CardItemInput(ref POINTER_INFO ptr) {
		switch (ptr.evt) {
			case POINTER_INFO.INPUT_EVENT.PRESS:
				activeButtonIndex = GetCardIndex(ptr.targetObj.gameObject);
				dragging = false;
				ButtonPress(ref ptr);
				break;
			case POINTER_INFO.INPUT_EVENT.DRAG:
				if (!dragging) {
					if (!IsCardAvailable(_cardItems[activeButtonIndex]) || !BeginDrag(ref ptr))
						break;
					dragging = true;
					dragCard = CreateCardButtonGameObject(GetCardFromCardItem(_cardItems[activeButtonIndex])).transform;
					ButtonDragFirstTime(ref ptr);
				}
				ButtonDrag(ref ptr);
				dragCard.position = followPoint;
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				if (dragging) {
					dragging = false;
					ButtonRelease(ref ptr);
					Destroy(dragCard.gameObject);
					dragCard = null;
				}
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
				if (!dragging) {
					ButtonTap(ref ptr);
					ButtonPressed(activeButtonIndex);
				}
				break;
		}
	}

	protected abstract bool BeginDrag(ref POINTER_INFO ptr);

	protected abstract void ButtonDragFirstTime(ref POINTER_INFO ptr);

	protected abstract void ButtonDrag(ref POINTER_INFO ptr);

	protected abstract void ButtonPress(ref POINTER_INFO ptr);

	protected abstract void ButtonRelease(ref POINTER_INFO ptr);

	protected abstract void ButtonTap(ref POINTER_INFO ptr);
	#endregion
}
