using System;
using UnityEngine;

/// <summary>
/// Quick match matchmaking handler
/// </summary>
public class QuickMatchHandler : DeckSelectHandler {

	/// <summary>
	/// Called when AI timer is running out
	/// </summary>
	Action<int> delegateAITimer;

	/// <summary>
	/// Constructor, identical to base except this adds a new delegate
	/// </summary>
	/// <param name="delAITimer">
	/// Handles AI timer
	/// </param>
	public QuickMatchHandler(Action delStarting, 
							Action<string> delStatusUpdate, 
							Action delCancelled, 
							Action<string> delError,
							Action<int> delAITimer) : base(delStarting,delStatusUpdate,delCancelled,delError)
	{
		if (delAITimer==null)
			throw new ArgumentNullException("null delegate not allowed");
		
		this.delegateAITimer = delAITimer;
	}
	

	/// <summary>
	/// After synchronisation...
	/// </summary>
	protected override void Start()
	{
		// The reply carries the AI wait time, which goes to delegateAITimer once the search is
		// under way.
		MessageCreator._QuickMatch(new DelegateWaitForQuickMatch(this.QuickMatchReply),
								   chosenDeck.deckId);
	}

	/// <summary>
	/// Waiting for match...
	/// </summary>
	/// <param name="error">
	/// Any errors during matchmaking process or synchronisation;
	/// /// <c>null</c> means no errors.
	/// </param>
	/// <param name="AIwaitTime">
	/// A <see cref="System.Int32"/>, timer relevant to AI start...
	/// </param>
	private void QuickMatchReply(string error, int AIwaitTime)
	{		
		// A null error means success; any other value, including an empty string, is treated as a
		// failure and leaves the handler in ERROR.
		if (error == null)
		{
			MessageCreator._StartPoll(new DelegateResult(this.PollException));
			this.currentState = STATE.WAITING_FOR_MATCH;
			
			this.delegateStatusUpdate( Translations.GetString(Messages.LookingForAMatch) );
			this.delegateAITimer(AIwaitTime);
			
			
		}
		else
		{
			this.currentState = STATE.ERROR;
			this.delegateError(error);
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
		// The server cancel is sent only while waiting. CANCELLING makes the later reply decide
		// whether to return to NORMAL or resume waiting.
		if (this.currentState != STATE.WAITING_FOR_MATCH)
			return;
		
		base.Cancel();
		EventReporter.ReportEvent("ONLINE_MATCH_PRESSED_BACK_WHILE_WAITING", true, false);
		MessageCreator._CancelQuickMatch(new DelegateResult(this.QuickMatchCancelled));
		currentState = STATE.CANCELLING;
	}
	
	
	/// <summary>
	/// Called with the reply to the cancel request.
	/// </summary>
	/// <param name="error">
	/// Any errors during cancelling process;
	/// /// <c>null</c> means no errors.
	/// </param>
	private void QuickMatchCancelled(string error)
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
			// The server declined the cancel, so polling restarts and the handler keeps waiting
			// for a match.
			MessageCreator._StartPoll(new DelegateResult(this.PollException));
			this.currentState = STATE.WAITING_FOR_MATCH;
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
