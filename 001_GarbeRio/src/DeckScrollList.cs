/*
 * Builds the scrolling list of saved decks and wires each entry either to a deck-select handler
 * for the active match mode or to the deck editor. LoadDeckList picks a handler once.
 * LoadDecksFromCardStorage then adds one button per stored deck and stores the deck's save slot in
 * the button data, which ListButtonPressed later passes to the selected delegate. The handler
 * reports back through Starting, UpdateLoaderFeedback, Cancelled and Error, which drive one shared
 * loader icon. For quickmatches a timer may call StartAIMatch, which cancels the queue and,
 * through Cancelled and StartedAIMatchReply, turns the wait into a match against the AI.
 */
using System.Collections;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;

public class DeckScrollList : MonoBehaviour
{
	[SerializeField]
	private MenuHeader _header;
	[SerializeField]
	private UIButton _backButton;

	public UIScrollList scrollList;
	public GameObject listItemPrefabNormal;
	public GameObject listItemPrefabLight;

	/// <summary>
	/// Receives the save slot of the pressed entry; it is set after the list is built and replaced
	/// on every load.
	/// </summary>
	private DelegateSelectDeck _delegate_DeckSelected;
	/// <summary>
	/// Chosen lazily in LoadDeckList; reset it to null before ReloadDeckList so the choice is made
	/// again for the current mode.
	/// </summary>
	private DeckSelectHandler deckSelectHandler;
	/// <summary>
	/// Shared by Starting, UpdateLoaderFeedback, Error and the delayed removal; only one loader is
	/// tracked at a time.
	/// </summary>
	private LoaderIcon loader;

	private string title = string.Empty;

	/// <summary>
	/// Only READY_TO_START is ever tested or assigned below.
	/// </summary>
	private QUICKMATCH_STATE currentState = QUICKMATCH_STATE.NORMAL;
	private bool playerSetOnQuickmatchQueue;
	/// <summary>
	/// Set by StartAIMatch before the handler is cancelled, so Cancelled can tell an AI start from
	/// a user cancel.
	/// </summary>
	private bool readyToStartAgainstAI;

	public bool PlayerSetOnQuickmatchQueue { get { return playerSetOnQuickmatchQueue; } }
	public UIButton BackButton { get { return _backButton; } }

	private enum QUICKMATCH_STATE
	{
		NORMAL = 1,
		DECK_SYNC,
		QUICKMATCH,
		WAIT_FOR_OPPONENT,
		CANCEL_QUICKMATCH,
		READY_TO_START,
		ERROR
	}

	public void SetHeaderText(string text)
	{
		_header.SetTitleText(text);
	}

	void Awake()
	{
	}

	void Start()
	{
		LoadDeckList();

		// Adjust viewable area of scrollist and position for iPad (ad/no-ad)
		scrollList.viewableArea -= new Vector2(0, -Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment() * 2);
		// The previous line grows the viewable height by twice the adjustment, and this line
		// lowers the list by the adjustment. For an adjustment of 1 that gives 2 extra units of
		// height and a shift of 1 down.
		scrollList.transform.localPosition -= new Vector3(0, Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment(), 0);
		scrollList.UpdateCamera();
	}

	public void SetDeckSelectionHandler(DeckSelectHandler handler)
	{
		deckSelectHandler = handler;
	}

	// Sets the deck editor's selected symbol to the targeted deck and opens the deck editor.
	public void DelegateEditDeck(int deckId)
	{
		// FindObjectOfType returns null when no DeckEditor is in the scene, so one must already
		// exist here.
		DeckEditor editor = FindObjectOfType(typeof(DeckEditor)) as DeckEditor;
		editor.SelectedSymbol = deckId;

		GlobalUIController uicontroller = GameObject.FindGameObjectWithTag("GlobalUIController").GetComponent<GlobalUIController>();
		uicontroller.buttonDeckManagerEditDeck();
	}

	public void AddDeckToList(int symbol, string name, int cards, int matches, bool prefabLight)
	{
		// A deck below the minimum card count gets its count text prefixed with the string form of
		// Color.red.
		bool shouldHaveCorrectNumCards = cards >= GarbeRio.GameEngine.GameConstants.MIN_NUMBER_OF_CARDS_IN_DECK;
		string correctNumCardsText = string.Empty;
		if (!shouldHaveCorrectNumCards)
		{
			correctNumCardsText += Color.red.ToString();
		}
		correctNumCardsText += Translations.GetString(1084, new object[] { cards });

		GameObject prefab = !prefabLight ? listItemPrefabNormal : listItemPrefabLight;
		GameObject obj = (GameObject)Instantiate(prefab, new Vector3(0, 0, -0.1f), Quaternion.identity);
		DeckListItem item = obj.GetComponent<DeckListItem>();
		item.SetSymbol(symbol);
		item.SetDeckName(name.ToUpper());
		item.SetDeckCards(correctNumCardsText);
		item.SetDeckMatches(string.Empty);

		// Setup button in this list item for events using same DecklistItem prebuilt button.
		UIButton obj_element = obj.GetComponentInChildren<UIButton>();
		// The symbol argument is the deck's save slot, so the button carries it to
		// ListButtonPressed.
		obj_element.data = symbol;
		obj_element.AddValueChangedDelegate(ListButtonPressed);

		scrollList.AddItem(obj);
	}

	public void LoadDecksFromCardStorage(DelegateSelectDeck del)
	{
		List<DeckData> decks = CardStorage.Instance.GetDeckList();

		// Flipped after each deck, so the rows alternate normal, light, normal and so on.
		bool isLight = false;
		foreach (DeckData deck in decks)
		{
			string deckHeroName = string.Empty;
			GarbeRio.GameEngine.Card deckHero = CardStorage.Instance.GetCard(deck.heroId);

			// A deck whose hero card isn't in storage is listed with an empty name.
			if (deckHero != null)
			{
				deckHeroName = Translations.GetString(deckHero.NameKey);
			}

			int deckTotalCards = 0;
			// The total is the sum of the per-card counts; 3 copies of one card and 2 of another
			// count as 5.
			foreach (CardCountData card in deck.cards)
			{
				deckTotalCards += card.count;
			}

			AddDeckToList(deck.saveSlot, deckHeroName, deckTotalCards, 0, isLight);
			isLight = !isLight;
		}

		SetDelegateSelectDeck(del);
	}

	public void LoadDeckList()
	{
		// Modes are checked in order (friendly match, deck management, single player) with
		// quickmatch as the fallback, and the first that applies wins.
		if (deckSelectHandler == null)
		{
			if (FriendMatch.friendlyMatchStarted)
			{
				title = Translations.GetString(1148);
				deckSelectHandler = FriendsOverlay.Instance.FriendMatchHandler;
			}
			else if (StateMachine.currentState == STATES.DeckManagement)
			{
				// Deck management routes presses to the editor and returns without setting a
				// handler, so the mode is checked again on the next load.
				LoadDecksFromCardStorage(DelegateEditDeck);
				return;
			}
			else if (SinglePlayerGame.gameStarted)
			{
				FriendMatch.Reset();

				title = Translations.GetString(1149);
				deckSelectHandler = new SPMatchHandler(Starting, UpdateLoaderFeedback, Cancelled, Error);
			}
			else
			{
				FriendMatch.Reset();

				title = Translations.GetString(1144);
				// The lambda only forwards feedback text; AIMatchTimer lets the handler schedule
				// the fallback AI match.
				deckSelectHandler = new QuickMatchHandler(Starting,
					(string text) =>
					{
						UpdateLoaderFeedback(text);
					},
					Cancelled,
					Error,
					AIMatchTimer);
			}
		}

		LoadDecksFromCardStorage(deckSelectHandler.SelectDeck);
	}

	public void ReloadDeckList()
	{
		// Clear old list completely
		scrollList.ClearList(true);

		LoadDeckList();
	}

	public void SetDelegateSelectDeck(DelegateSelectDeck del)
	{
		_delegate_DeckSelected = del;
	}

	private void ListButtonPressed(IUIObject uiObject)
	{
		UIButton uiButton = uiObject as UIButton;
		// The data was set to the deck's save slot in AddDeckToList.
		int selectedDeckSlot = (int)uiButton.data;

		if (_delegate_DeckSelected != null)
		{
			_delegate_DeckSelected(selectedDeckSlot);
		}
		else
		{
			Debug.Log("DeckScrollList: Missing DelegateSelectDeck!");
		}
	}

	private void Starting()
	{
		loader = LoaderIcon.Instantiate();
		// The loader's cancel button calls straight into the current handler.
		loader.EnableCancelButton(deckSelectHandler.Cancel);
	}

	private void UpdateLoaderFeedback(string text)
	{
		loader.SetFeedbackText(text);
	}

	private void Cancelled()
	{
		// Any scheduled fallback AI match is dropped before deciding how to react.
		CancelInvoke("StartAIMatch");

		// If Cancel() was called from StartAIMatch, start drone match as if no opponent was found.
		// The server will already have removed us from the quickmatch queue so we dont need to cancel
		if (readyToStartAgainstAI)
		{
			EventReporter.ReportEvent("ONLINE_MATCH_AGAINST_FAKE_OPPONENT");
			MessageCreator._StartedAIMatchMessage(StartedAIMatchReply);
			return;
		}

		RemoveLoader();
	}

	private void Error(string error)
	{
		CancelInvoke("StartAIMatch");

		// The translated error stays visible on the loader for the 1.5 second removal delay.
		error = MainSupport.TranslationFromError(error);
		loader.SetFeedbackText(error);
		RemoveLoader();
	}

	private void AIMatchTimer(int waitTime)
	{
		if (SaveManager.UseOnlineAI)
		{
			// waitTime is passed to Invoke as seconds.
			Invoke("StartAIMatch", waitTime);
		}
	}

	private void GameCode(int code)
	{
	}

	private void RemoveLoader()
	{
		scrollList.controlIsEnabled = true;
		StartCoroutine(DelayRemoveLoader());
	}

	private IEnumerator DelayRemoveLoader()
	{
		// Captures the current loader so that a newer loader created during the wait is neither
		// destroyed nor cleared.
		LoaderIcon oldLoader = loader;
		yield return new WaitForSeconds(1.5f);

		if (oldLoader != null && oldLoader.gameObject != null)
		{
			Destroy(oldLoader.gameObject);
		}

		if (loader == oldLoader)
		{
			loader = null;
		}
	}

	private IEnumerator DelayStateChange(SM_EVENTS trigger)
	{
		// Also stops any pending fallback AI match, since a state change is now under way.
		CancelInvoke("StartAIMatch");
		yield return new WaitForSeconds(2.0f);

		StateMachine.Trigger(trigger);
	}

	private void StartAIMatch()
	{
		// This must be set before Cancel, because Cancelled reads it to send the AI-match message
		// instead of removing the loader.
		readyToStartAgainstAI = true;
		deckSelectHandler.Cancel();

		UpdateLoaderFeedback(Translations.GetString(1344));
	}

	private void StartedAIMatchReply(string error, InitPlayerData playerData)
	{
		if (error != null)
		{
			// Clearing the flag first makes Cancelled take its normal path and remove the loader.
			readyToStartAgainstAI = false;
			Cancelled();
			return;
		}

		// A second successful reply is ignored, so the player data and the delayed state change
		// are applied only once.
		if (currentState == QUICKMATCH_STATE.READY_TO_START)
		{
			return; //Fix due to double update from server
		}

		MainSupport.playerNick = playerData.name;
		MainSupport.playerRating = playerData.rating;
		MainSupport.MyData = playerData;

		currentState = QUICKMATCH_STATE.READY_TO_START;
		StartCoroutine(DelayStateChange(SM_EVENTS.OnlineAIGame));
	}
}
