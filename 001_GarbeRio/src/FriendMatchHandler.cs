using System;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;




/// <summary>
/// Friend match system handler
/// </summary>
public class FriendMatchHandler : DeckSelectHandler {

	/// <summary>
	/// Handles game code creation when waiting for match
	/// </summary>
	private Action<int> delegateGameCode;
	
	/// <summary>
	/// Id of the friend to challenge
	/// </summary>
	private int _friendId=-1;
	
	/// <summary>
	/// Constructor, identical to base except this adds a new delegate
	/// </summary>
	/// <param name="delCode">
	/// Handles game code creation when waiting for match
	/// </param>
	public FriendMatchHandler(Action delStarting, 
							  Action<string> delStatusUpdate, 
							  Action delCancelled, 
							  Action<string> delError,
							  Action<int> delCode) : base(delStarting,delStatusUpdate,delCancelled,delError)
	{
		if (delCode==null)
			throw new ArgumentNullException("null delegate not allowed");
		
		this.delegateGameCode = delCode;
	}
	
	/// <summary>
	/// Sets friend to challenge when making a challenge
	/// </summary>
	public void SetFriendToChallenge(int friendId)
	{
		_friendId = friendId;
	}

	/// <summary>
	/// Called when synchronisation is successful.
	/// </summary>
	protected override void Start ()
	{
		Debug.LogError("Trying to start friend match with deck "+chosenDeck.deckId);
		FriendMatch.friendlyMatchStarted = true;
		
		// FriendMatch.joining decides between joining an existing game by its code and creating a
		// new game aimed at _friendId. _friendId is -1 unless SetFriendToChallenge was called.
		if (FriendMatch.joining)
			MessageCreator._JoinFriendGame(new DelegateResult(this.JoinGame),
										   chosenDeck.deckId,
										   FriendMatch.joinCode);
		else
			MessageCreator._CreateFriendGame(new DelegateCreateFriendGame(this.CreateGame),
											 chosenDeck.deckId,
											 _friendId);

	}

	/// <summary>
	/// Called when the server replies to a friend challenge
	/// </summary>
	/// <param name="error">
	/// Any errors during challenge creation;
	/// /// <c>string.IsNullOrEmpty()</c> means no errors.
	/// </param>
	/// <param name="gameCode">
	/// A <see cref="System.Int32"/>, game code to send to the friend being challenged
	/// </param>
	private void CreateGame(string error, int gameCode)
	{
		Debug.LogError("Creating friend match...");
		
		// Polling starts only after a game code exists, and the code is stored in
		// FriendMatch.joinCode as well as passed to the UI.
		if (string.IsNullOrEmpty(error))
		{
			MessageCreator._StartPoll(new DelegateResult(this.PollException));
			FriendMatch.joinCode = gameCode;
			
			Debug.Log("gameCode: "+gameCode);
			this.delegateStatusUpdate( Translations.GetString(Messages.WaitingForFriend) );
			this.delegateGameCode(gameCode);
			
			currentState = STATE.WAITING_FOR_MATCH;	
		}
		else
			this.delegateError(error);
		
		// Runs on both success and error, so the quest trigger also receives gameCode when
		// creation failed.
		QuestManager.Instance.Trigger(QuestManager.Triggers.CHALLENGE, gameCode);
			
	}
	
	/// <summary>
	/// Called after inputting a game code.
	/// </summary>
	/// <param name="error">
	/// Any errors during join attempt;
	/// /// <c>null</c> means no errors.
	/// </param>
	private void JoinGame(string error)
	{
		Debug.LogError("Joining friend match...");
		FriendsOverlay.Instance.HideChallengePopup();
		
		// A join succeeds only on a null error; an empty string counts as a failure here, unlike
		// in CreateGame.
		if (error==null)
		{
			FriendsOverlay.Instance.Hide();
			StateMachine.Trigger(SM_EVENTS.StartOnlineGame);
		}
		else
		{
			// On failure, all friend-match state is torn down and the handler is released before
			// the error is reported.
			ConnectionManager._StopPoll();
			FriendMatch.Reset();
			DeckSelection.Hide(true);
			FriendsOverlay.Instance.ReleaseFriendMatchHandler();
			this.delegateError( error );
		}
	}
	
	/// <summary>
	/// Cancel the asynchronous operation to be matchmade
	/// </summary>
	/// <remarks>
	/// Not nescessarily possible to cancel it at the server end,
	/// but at least we've stopped listening to it.
	/// </remarks>
	public override void Cancel()
	{
		// Cleared even when there is nothing to cancel, so leaving the screen always marks the
		// friendly match as not started.
		FriendMatch.friendlyMatchStarted = false;
		if (this.currentState != STATE.WAITING_FOR_MATCH)
			return;
		
		base.Cancel ();

		EventReporter.ReportEvent("FRIEND_PRESSED_BACK_WHILE_WAITING", true, false);		
		// CANCELLING makes a late Synchronized reply call delegateCancelled instead of starting a
		// match. -1 is passed as the game argument.
		currentState = STATE.CANCELLING;
		
		MessageCreator._CancelFriendGame(new DelegateResult(this.MatchCancelled),-1);
	}
	
	/// <summary>
	/// Called with the reply to the cancel request.
	/// </summary>
	/// <param name="error">
	/// Any errors during cancelling friend handling;
	/// /// <c>null</c> means no errors.
	/// </param>
	private void MatchCancelled(string error)
	{
		if (error == null)
		{
			this.delegateCancelled();
			currentState = STATE.NORMAL;
		}
		else
		{
			Debug.Log(error);
			this.delegateStatusUpdate(error);
			// The server refused the cancel, so the handler resumes listening and goes back to
			// waiting.
			MessageCreator._StartPoll(new DelegateResult(this.PollException));
			currentState = STATE.WAITING_FOR_MATCH;	
		}
	}
	
	/// <summary>
	/// In case polling fails
	/// </summary>
	/// <param name="e">
	/// Exception A <see cref="string"/>
	/// </param>
	protected override void PollException (string e)
	{
		base.PollException (e);
	}
}
