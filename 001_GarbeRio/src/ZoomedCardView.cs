/*
 * Shows one card or booster product enlarged over a darkened backdrop, sliding it in and out with
 * its fade items, and parks the object offscreen when idle. Awake registers the shared instance
 * and derives hidden and visible positions from the main camera. A bring-in holds
 * bringinInProgress until a timed BringInComplete. Dismiss sets dismissInProgress and fades the
 * zoomed object, whose fade-out calls MoveOffscreen by name; that clears the content and starts a
 * 0.4 second coroutine that clears the flag, notifies the optional delegate and shows the next
 * queued card. In the main game, UI mode changes drive both bring-in and dismissal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class ZoomedCardView : MonoBehaviour, IDismissable {
	/// <summary>
	/// Set by the most recently awoken instance; Instance and Visible read it.
	/// </summary>
	private static ZoomedCardView _instance;

	/// <summary>
	/// Faded in and out alongside the card on every transition.
	/// </summary>
	public GameObject[] fadeItems;
	
	private Transform cardPictureHolder;
	private Vector3 cardPictureHolderOrigPos;
	
	public float transitionTime;
	public iTween.EaseType movementEase;
	
	private SimpleSprite darkBackground; // just because it darkens more noticeably
	
	private Vector3 hiddenPosition;
	private Vector3 visiblePosition;
	
	/// <summary>
	/// Added to the camera position, together with a 20 unit z push and the iPad adjustment, to
	/// place the view while shown.
	/// </summary>
	public Vector3 offsetToNormalVisiblePosition;
	
	/// <summary>
	/// The card holder starts this far from its rest position on bring-in and slides back to it.
	/// </summary>
	public Vector3 fadeInOffset;
	
	/// <summary>
	/// True from Dismiss until the post-offscreen coroutine finishes; while set, new bring-ins are
	/// refused or queued.
	/// </summary>
	private bool dismissInProgress;
	/// <summary>
	/// True from a bring-in until BringInComplete runs transitionTime seconds later; blocks
	/// dismissal and further bring-ins.
	/// </summary>
	private bool bringinInProgress;
	private bool dismissAllowed = true;
	
	/// <summary>
	/// Batched cards requested during a transition; each completed dismissal shows only the first.
	/// </summary>
	List<Card> displayQueue = new List<Card>();
	/// <summary>
	/// Zoomed card or booster under the holder; its fade-out completion calls MoveOffscreen.
	/// </summary>
	private IfZoomedObject zoomedObject;
	
	/// <summary>
	/// Whether MainGameUIController existed at Start; gates the mode subscription and
	/// ReturnToPreviousMode.
	/// </summary>
	bool mainGame;
	
	/// <summary>
	/// Optional callback: called with false right after the view goes offscreen, with true once
	/// dismissal completes.
	/// </summary>
	DelegatePopup del;
	
	private Card displayedCard;
	private string displayedProduct;
	
	[SerializeField] private GameObject OpponentUsed;
	[SerializeField] private GameObject YourReward;
	
	static ZoomedCardView() {
	}

	public static ZoomedCardView Instance {
		get {
			return _instance;
		}
	}

	/// <summary>
	/// True from any bring-in, false as soon as Dismiss passes its checks.
	/// </summary>
	private static bool _visible;

	public static bool Visible {
		get {
			return _instance != null && _visible;
		}
	}
	
	void Awake() {
		_instance = this;
		
		cardPictureHolder = transform.FindChild("Card Picture");
		cardPictureHolderOrigPos = cardPictureHolder.transform.localPosition;
		
		darkBackground = transform.FindChild("Background darkener").GetComponent<SimpleSprite>();
		
		InitPositions();
		
		// Starts offscreen so nothing shows until a bring-in moves it to visiblePosition.
		gameObject.transform.position = hiddenPosition;
	}
	
	void Start() {
		mainGame = (MainGameUIController.Instance != null);
		
		if (mainGame) {
			// The event is static, so OnDisable must remove this handler.
			MainGameUIController.UIModeChanged += HandleUIModeChanged;
		}
	}
	
	public void InitPositions() {
		// Hidden x is twice the orthographic size (size 5 gives x 10), using the camera's y and
		// this object's own z.
		double iPadAdjust = Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();
		
		hiddenPosition = new Vector3(Camera.main.orthographicSize * 2f, Camera.main.transform.position.y, gameObject.transform.position.z);
		visiblePosition = Camera.main.transform.position + new Vector3(0f, (float)iPadAdjust, 20f) + offsetToNormalVisiblePosition;
	
		
	}
	
	void OnDisable() {
		if (mainGame) {
			MainGameUIController.UIModeChanged -= HandleUIModeChanged;
		}
	}
	
	/// <summary>
	/// Both zoom modes show a copy of the controller's ZoomedCard; if busy, the batched mode queues
	/// it and the non-batched one drops it.
	/// </summary>
	private void HandleUIModeChanged (MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode) {
		if (newMode == MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW) {
			// batched
			BringIn(CardManager.GetCopyOfCard(MainGameUIController.Instance.ZoomedCard.CardClass), true);
		} else if (newMode == MainGameUIController.UI_MODE.ZOOMED_CARD_VIEW_NON_BATCHED) {
			// non batched
			BringIn(CardManager.GetCopyOfCard(MainGameUIController.Instance.ZoomedCard.CardClass), false);
		} else if (newMode == MainGameUIController.UI_MODE.GAME_OVER) {
			// Game over closes any open zoom; Dismiss ignores this when nothing is shown.
			Dismiss();
		}
	}
	
	/// <summary>
	/// These overloads default to batched; the four-argument form does the work.
	/// </summary>
	public void BringIn(Card card, DelegatePopup del) {
		BringIn(card, true, del);
	}
	
	public void BringIn(Card card, bool batched) {
		BringIn (card, batched, null);
	}
	
	public void BringIn(Card card) {
		BringIn (card, true, null);
	}
	
	public void BringIn(Card card, float zOffset) {
		BringIn (card, true, null, zOffset);
	}
	
	public void BringIn(Card card, bool batched, DelegatePopup del, float zOffset = 0f) {
		// A null card is ignored; during either transition the card is queued only when batched.
		if (card == null) {
			return;
		}
		
		if (dismissInProgress || bringinInProgress) {
			if (batched) {
				displayQueue.Add(card);
			}
			return;
		}
		
		// Cleared only by BringInComplete, so a Dismiss before then returns without effect.
		bringinInProgress = true;
		
		displayedCard = card;
		this.del = del;
		
		AudioManager.Instance.PlaySfx(SFX.ZoomOnCard);
			
		// Setup replaces the holder's children and sets zoomedObject, which the FadeIn below
		// needs.
		Setup(card);
		
		iTween.Stop(gameObject);
		
		// zOffset shifts depth only, e.g. 5 places the view 5 units further along z.
		gameObject.transform.position = visiblePosition + new Vector3(0f, 0f, zOffset);
		
		// Alpha starts at zero so the fade runs from fully transparent.
		darkBackground.SetColor(new Color(1f, 1f, 1f, 0f));
		
		iTweenHelper.FadeInGameObject(darkBackground.gameObject, transitionTime);
		
		foreach (GameObject item in fadeItems) {
			iTweenHelper.FadeInGameObject(item, transitionTime);
		}
		
		// Holder starts displaced by fadeInOffset and eases to its rest position.
		cardPictureHolder.localPosition = cardPictureHolderOrigPos - fadeInOffset;
		iTween.MoveTo(
			cardPictureHolder.gameObject, 
			iTween.Hash(
				"position", cardPictureHolderOrigPos,
				"easetype", movementEase,
				"time", transitionTime,
				"islocal", true
				)
			);
		
		zoomedObject.FadeIn(transitionTime);
		
		Invoke("BringInComplete", transitionTime);
		
		BroadcastMessage("BecomingVisible", SendMessageOptions.DontRequireReceiver);
		
		_visible = true;
	}
	
	public void BringIn(GarbeRio.Extraordinaries.Server.BoosterProduct product) {
		// Unlike cards, products arriving while busy are dropped rather than queued, and no sound
		// plays.
		if (product == null || dismissInProgress || bringinInProgress) {
			return;
		}
		
		bringinInProgress = true;
		
		displayedProduct = product.productID;
		
		iTween.Stop(gameObject);
		
		gameObject.transform.position = visiblePosition;
		
		darkBackground.SetColor(new Color(1f, 1f, 1f, 0f));
		
		iTweenHelper.FadeInGameObject(darkBackground.gameObject, transitionTime);
		
		// A fresh booster prefab goes under the holder; MoveOffscreen removes it after dismissal.
		GameObject boosterGo = Object.Instantiate(Resources.Load("CardStuff/ZoomedBoosterPrefab")) as GameObject;
		zoomedObject = boosterGo.GetComponent<IfZoomedBooster>();
		boosterGo.transform.parent = cardPictureHolder;
		boosterGo.transform.localPosition = Vector3.zero;
		
		((IfZoomedBooster)zoomedObject).BoosterProduct = product;
		
		zoomedObject.fadeOutCompleteMethodName = "MoveOffscreen";
		zoomedObject.fadeOutCompleteHandlerScript = this;
		
		
		foreach (GameObject item in fadeItems) {
			iTweenHelper.FadeInGameObject(item, transitionTime);
		}
		
		// Boosters rest at local (0, 0, 1) instead of the recorded card position.
		cardPictureHolder.localPosition = new Vector3(0f, 0f, 1f) - fadeInOffset;
		iTween.MoveTo(
			cardPictureHolder.gameObject, 
			iTween.Hash(
				"position", new Vector3(0, 0, 1f),
				"easetype", movementEase,
				"time", transitionTime,
				"islocal", true
				)
			);
		
		zoomedObject.FadeIn(transitionTime);
		
		Invoke("BringInComplete", transitionTime);
		
		BroadcastMessage("BecomingVisible", SendMessageOptions.DontRequireReceiver);
		
		_visible = true;
	}
	
	private void Setup(Card card) {
		int i;
		// Destroy takes effect at frame end, so childCount stays fixed and every old child is
		// removed.
		for (i = 0; i < cardPictureHolder.childCount; i++) {
			Object.Destroy(cardPictureHolder.transform.GetChild(i).gameObject);
		}
		
		GameObject cardGo = CardToPrefab.GetZoomedCard(card);
		cardGo.transform.parent = cardPictureHolder.transform;
		cardGo.transform.localPosition = Vector3.zero;
		
		zoomedObject = cardGo.GetComponent<IfZoomedCard>();
		
		// Without this callback the view would never move offscreen or clear dismissInProgress.
		zoomedObject.fadeOutCompleteMethodName = "MoveOffscreen";
		zoomedObject.fadeOutCompleteHandlerScript = this;
	}
	
	private void BringInComplete() {
		bringinInProgress = false;
	}
	
	private void MoveOffscreen() {

		gameObject.transform.position = hiddenPosition;

		for (int i = 0; i < cardPictureHolder.childCount; i++) {
			Object.Destroy(cardPictureHolder.transform.GetChild(i).gameObject);
		}
		
		displayedCard = null;
		displayedProduct = null;
		
		// Frees assets left by the destroyed zoomed object.
		Resources.UnloadUnusedAssets();
		
		StartCoroutine(SetDismissNotInProgress());
	}
	
	IEnumerator SetDismissNotInProgress() {
		
		// The delegate sees false at once and true after the wait, when dismissal is over.
		if (del != null) {
			del(false);
		}
		
		yield return new WaitForSeconds(0.4f);
		
		dismissInProgress = false;
		
		if (del != null) {
			del(true);
		}
		
		if (displayQueue.Count > 0) {
			// In MainGame the card goes through the UI controller so the UI mode changes too;
			// later entries wait for the next dismissal.
			if (StateMachine.currentState == STATES.MainGame) {
				MainGameUIController.Instance.ShowZoomedViewOf(displayQueue[0]);
			} else {
				BringIn(displayQueue[0]);
			}
			displayQueue.RemoveAt(0);
		}	
		
	}
	
	public void Dismiss() {
		// Ignored during either transition, while disallowed, or with nothing displayed.
		if (dismissInProgress || !dismissAllowed || bringinInProgress || (displayedCard == null && DisplayedProduct == null)) {
			return;
		}
		
		dismissInProgress = true;

		// hide influence icons if normal popup types
		SetOpponentUsed(false);
		
		iTween.Stop(gameObject);
		
		if (mainGame) {
			MainGameUIController.Instance.ReturnToPreviousMode();
		}
		
		foreach (GameObject item in fadeItems) {
			iTweenHelper.FadeOutGameObject(item, transitionTime);
		}
		
		if (Shop.Instance != null && Shop.Instance.InfluenceCounter != null) {
			Shop.Instance.InfluenceCounter.HideBackground();
		}
		
		zoomedObject.FadeOut(transitionTime);
		
		iTweenHelper.FadeOutGameObject(darkBackground.gameObject, transitionTime);
		
		iTween.MoveTo(
			cardPictureHolder.gameObject, 
			iTween.Hash(
				"position", -fadeInOffset,
				"easetype", movementEase,
				"time", transitionTime,
				"islocal", true
				)
			);
		
		// Visible turns false immediately, though the view stays on screen until MoveOffscreen.
		_visible = false;
	}
	
	public Card DisplayedCard {
		get {
			return this.displayedCard;
		}
	}
	
	public string DisplayedProduct {
		get {
			return this.displayedProduct;
		}
		
		set {
			displayedProduct = value;
		}
	}
	
	public void SetDismissAllowed(bool allowed) {
		dismissAllowed = allowed;
	}
	
	public bool IsDismissInProgress() {
		return dismissInProgress;
	}
	
	// darken the topmost card or darken the zoomed card behind the topmost card (topmost will be lighter)
	public void DarkenShownCard(bool val) {
		// Tweens the grey level over 0.5 seconds: true goes 1 to 0.5, false goes 0.5 back to 1.
		float from = (val ? 1f : 0.5f);
		float to = (val ? 0.5f : 1f);
		
		Hashtable hash = new Hashtable();
		hash.Add("from", from);
		hash.Add("to", to);
		hash.Add("onupdate", "DarkenCardBase");
		hash.Add("time", 0.5f);
		iTween.ValueTo(gameObject, hash);
	}
	
	private void DarkenCardBase(float cVal) {
		// Called by iTween with each value; tints only the first SimpleSprite under the holder,
		// keeping alpha at 1.
		cardPictureHolder.GetComponentInChildren<SimpleSprite>().SetColor(new Color(cVal, cVal, cVal, 1f));
	}
	
	public void SetOpponentUsed(bool active) {
		if (OpponentUsed != null) {
			OpponentUsed.SetActive(active);
		}
	}
	
	public void SetYourReward(bool active) {
		if (YourReward != null) {
			YourReward.SetActive(active);
		}
	}
	
	public void IDismissable_Dismiss(float time) {
		// The time argument is ignored; nothing happens with no card or product shown.
		if (DisplayedCard != null || DisplayedProduct != null) {
			Dismiss();
		}
	}
}
