using System;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;


/// <summary>
/// Generalized communication with the server and bookkeeping of deck synchronisation with the server
/// </summary>
public abstract class DeckSelectHandler {

	/// <summary>
	/// Work done when starting to select a deck
	/// </summary>
	protected Action delegateStarting;
	
	/// <summary>
	/// Handles status message updates
	/// </summary>
	protected Action<string> delegateStatusUpdate;
	
	/// <summary>
	/// Call with when a deck select operation has been cancelled
	/// </summary>
	protected Action delegateCancelled;
	
	/// <summary>
	/// Call with error messages
	/// </summary>
	protected Action<string> delegateError;
	
	/// <summary>
	/// Deck currently under synchronization
	/// </summary>
	protected DeckData chosenDeck;

	/// <summary>
	/// Current state of syncronization
	/// </summary>
	protected enum STATE
	{
		NORMAL = 1,
		DECK_SYNC = 2,
		WAITING_FOR_MATCH = 3,
		CANCELLING = 4,
		READY_TO_START = 5,
		ERROR = 6
	}
	
	/// <summary>
	/// Current state of deck selection
	/// </summary>
	protected STATE currentState;


	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="delStarting">
	/// Called when deck selection starts
	/// </param>
	///
	/// <param name="delStatusUpdate">
	/// Called when status messages change
	/// </param>
	/// 
	/// <param name="delCancelled">
	/// Called when the process has been successfully cancelled
	/// </param>
	/// 
	/// <param name="delError">
	/// Called when the process encounters an error
	/// </param>
	public DeckSelectHandler(Action delStarting, 
							 Action<string> delStatusUpdate, 
							 Action delCancelled, 
							 Action<string> delError)
	{
		// All four callbacks are invoked without null checks later, so they are required here.
		if (delStarting==null ||
			delStatusUpdate==null ||
			delCancelled==null ||
			delError==null)
			throw new ArgumentNullException("null delegate not allowed");
			
		this.delegateStarting = delStarting;
		this.delegateStatusUpdate = delStatusUpdate;
		this.delegateCancelled = delCancelled;
		this.delegateError = delError;
		this.currentState = STATE.NORMAL; 
	}
	
	
	/// <summary>
	/// Select a deck and do whatever needed with it, like sync or matchmaking
	/// </summary>
	/// <param name="saveSlot">
	/// A <see cref="System.Int32"/>, save slot
	/// </param>
	public void SelectDeck(int saveSlot)
	{
		GlobalUIController.playSoundEffect();
			
		// Ignores presses while a sync, a wait or a cancel is in progress; only an idle or failed
		// handler starts again.
		if (this.currentState != STATE.NORMAL && 
			this.currentState != STATE.ERROR)
			return;
		
		delegateStarting();
		
		CardStorage cs = CardStorage.Instance;
		
		
		if( ! cs.IsDeckValidForPlaying(saveSlot) )
		{
			delegateError( Translations.GetString( Messages.YouNeedCardsToBuildDeck ) );
			return;
		}
		
		
		EventReporter.ReportEvent("ONLINE_MATCH_CHOSE_DECK", true, false, "Deck Name", CardManager.GetCopyOfCard(CardStorage.Instance.GetDeck(saveSlot).heroId).Name );
		Debug.Log("Selected Deck: "+saveSlot);
		this.SynchronizeDeck(saveSlot);
	}

	
	/// <summary>
	/// Synchronizes current deck, separated from SelectDeck for matchmaking reasons.
	/// </summary>
	public virtual void SynchronizeDeck(int saveSlot){
		
		CardStorage cs = CardStorage.Instance;


		chosenDeck = cs.GetDeck(saveSlot);
		if (chosenDeck==null)
			throw new System.Exception("Selected deck is null");

		bool isDeckModified = cs.IsDeckModified(saveSlot);

		// The state moves to DECK_SYNC only after the request has been sent. A Cancel during sync
		// does nothing, because Cancel acts only in WAITING_FOR_MATCH.
		MessageCreator._SynchroniseDeck(new DelegateDeck(this.Synchronized),
										chosenDeck,isDeckModified);
		currentState = STATE.DECK_SYNC;
	}
	
	/// <summary>
	/// Called when the server replies to deck synchronisation
	/// </summary>
	/// <param name="error">
	/// Any errors during sync;
	/// /// <c>string.IsNullOrEmpty()</c> means no errors.
	/// </param>
	/// 
	/// <param name="dd">
	/// A <see cref="DeckData"/>, deck data which has new id's assigned if it
	/// haven't been synchronized before
	/// </param>
	private void Synchronized(string error, DeckData dd)
	{
		// If a cancel happened while the sync was in flight, the reply is dropped: the deck is not
		// saved and matchmaking does not start.
		if (currentState == STATE.CANCELLING){
			this.delegateCancelled();
			return;
		}
		
		if (string.IsNullOrEmpty(error) )
		{
			this.delegateStatusUpdate( Translations.GetString(Messages.LookingForAMatch) );
			
			CardStorage cs = CardStorage.Instance;
			// The server reply can carry newly assigned ids, so it replaces the local copy before
			// Start reads chosenDeck.deckId.
			cs.SaveSynchronisedDeck(dd);
			this.chosenDeck = dd;

			Debug.LogError("Synchronized deck, id: " + this.chosenDeck.deckId);
			SaveManager.SetChosenDeck(dd.saveSlot);

			// The state is set before Start so that a Cancel made during the matchmaking request
			// is honoured.
			currentState = STATE.WAITING_FOR_MATCH;
			this.Start();
		}
		else
		{
			this.delegateError( Translations.GetString(Messages.SyncError) );
			currentState = STATE.NORMAL;
		}
	}

		
	/// <summary>
	/// Cancel the asynchronous operation to be matchmade
	/// </summary>
	/// <remarks>
	/// Not nescessarily possible to cancel it at the server end,
	/// but at least we've stopped listening to it.
	/// </remarks>
	public virtual void Cancel()
	{
		// Stopping the poll here only stops listening; subclasses send their own server cancel and
		// set CANCELLING.
		if (this.currentState != STATE.WAITING_FOR_MATCH)
			return;
			
		this.delegateStatusUpdate( Translations.GetString(Messages.AbortingMatchmaking) );
		ConnectionManager._StopPoll();
	}
	
	/// <summary>
	/// In case polling fails
	/// </summary>
	/// <param name="e">
	/// Exception A <see cref="string"/>
	/// </param>
	protected virtual void PollException(string e)
	{
		// Stops polling before reporting the error, so no further poll callbacks arrive after
		// ERROR.
		ConnectionManager._StopPoll();
		this.currentState = STATE.ERROR;
		this.delegateError(e);
	}


	/// <summary>
	/// Start the type of matchmaking
	/// </summary>
	/// <remarks>
	/// Used to differentiate between matchmaking initialization
	/// and synchronisation.
	/// This is called when synchronisation has succeeded.
	/// </remarks>
	protected abstract void Start();
}
