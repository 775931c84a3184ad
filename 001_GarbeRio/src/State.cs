

/*
 * Base class for each menu state. An event is dispatched by name through reflection to a Trigger_
 * method, and derived states override these methods to change state or open UI. Events a state
 * does not override only log their name. The exceptions are Back, which returns to the previous
 * state, and StartOnlineGame, which starts an online match only when _allowBattle is true.
 */
using GarbeRio.GameEngine;

public abstract class State
{
	/// <summary>
	/// Which STATES value this object represents. It starts as Null until a constructor sets it.
	/// </summary>
	public STATES state = STATES.Null;
	/// <summary>
	/// Checked by Trigger_StartOnlineGame. Constructors of states that must not start matches set
	/// it to false.
	/// </summary>
	public bool _allowBattle = true;
	public bool asyncLoadingRequired = true;
    Game _newGame;

    protected State()
    {}
    
    /// <summary>
    /// Looks up a non-public instance method named "Trigger_" plus the event name on the runtime
    /// type, so SM_EVENTS.Back calls Trigger_Back, including any derived override. The lookup is by
    /// string, so renaming an enum member or a handler without the other silently falls through to
    /// the not-implemented log. Handlers must take no parameters, because they are invoked with
    /// null arguments.
    /// </summary>
    public void Trigger(SM_EVENTS eventType)
    {
		System.Reflection.MethodInfo  methodInfo = GetType().GetMethod("Trigger_" + eventType.ToString(), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

		if(methodInfo != null)
		{
			methodInfo.Invoke(this, null);
		}
        else
        {
            NotImplemented();
        }
    }

	/// <summary>
	/// This is the only base handler with a guard: it logs an error instead of starting a match
	/// when the state disallows battles.
	/// </summary>
	protected virtual void Trigger_StartOnlineGame()
	{
		if(_allowBattle)
			StateMachine.StartOnlineMatch();
		else
			UnityEngine.Debug.LogError("Starting a battle is not allowed from this state.");
	}

	protected virtual void Trigger_Yes()
	{
		DefaultAction(SM_EVENTS.Yes);
	}

	protected virtual void Trigger_TutorialScreen()
	{
		DefaultAction(SM_EVENTS.TutorialScreen);
	}

	protected virtual void Trigger_TutorialGame()
	{
		DefaultAction(SM_EVENTS.TutorialGame);
	}

	protected virtual void Trigger_TutorialExit()
	{
		DefaultAction(SM_EVENTS.TutorialExit);
	}

	protected virtual void Trigger_SymbolSelected()
	{
		DefaultAction(SM_EVENTS.SymbolSelected);
	}

	protected virtual void Trigger_Statistics()
	{
		DefaultAction(SM_EVENTS.Statistics);
	}

	protected virtual void Trigger_ShopScreenInfluence()
	{
		DefaultAction(SM_EVENTS.ShopScreenInfluence);
	}

	protected virtual void Trigger_ShopScreen()
	{
		DefaultAction(SM_EVENTS.ShopScreen);
	}

	protected virtual void Trigger_QuickChallenge()
	{
		DefaultAction(SM_EVENTS.QuickChallenge);
	}

	protected virtual void Trigger_PlayMenuScreen()
	{
		DefaultAction(SM_EVENTS.PlayMenuScreen);
	}

	protected virtual void Trigger_Options()
	{
		DefaultAction(SM_EVENTS.Options);
	}

	protected virtual void Trigger_OnlineGame()
	{
		DefaultAction(SM_EVENTS.OnlineGame);
	}

	protected virtual void Trigger_OnlineAIGame()
	{
		DefaultAction(SM_EVENTS.OnlineAIGame);
	}

	protected virtual void Trigger_OnExit()
	{
		DefaultAction(SM_EVENTS.OnExit);
	}

	protected virtual void Trigger_OfflineGame()
	{
		DefaultAction(SM_EVENTS.OfflineGame);
	}

	protected virtual void Trigger_ObserveGame()
	{
		DefaultAction(SM_EVENTS.ObserveGame);
	}

	protected virtual void Trigger_Null()
	{
		DefaultAction(SM_EVENTS.Null);
	}

	protected virtual void Trigger_No()
	{
		DefaultAction(SM_EVENTS.No);
	}

	protected virtual void Trigger_LinksMenu()
	{
		DefaultAction(SM_EVENTS.LinksMenu);
	}

	protected virtual void Trigger_Leaderboards()
	{
		DefaultAction(SM_EVENTS.Leaderboards);
	}

	protected virtual void Trigger_QuestsMenu()
	{
		DefaultAction(SM_EVENTS.QuestsMenu);
	}

	protected virtual void Trigger_LanguageMenu()
	{
		DefaultAction(SM_EVENTS.LanguageMenu);
	}

	protected virtual void Trigger_JoinGame()
	{
		DefaultAction(SM_EVENTS.JoinGame);
	}

	protected virtual void Trigger_HelpMenu()
	{
		DefaultAction(SM_EVENTS.HelpMenu);
	}

	protected virtual void Trigger_GameOver()
	{
		DefaultAction(SM_EVENTS.GameOver);
	}

	protected virtual void Trigger_FriendMatch()
	{
		DefaultAction(SM_EVENTS.FriendMatch);
	}

	protected virtual void Trigger_EditDeck()
	{
		DefaultAction(SM_EVENTS.EditDeck);
	}

	protected virtual void Trigger_DeleteDeck()
	{
		DefaultAction(SM_EVENTS.DeleteDeck);
	}

	protected virtual void Trigger_DeckManager()
	{
		DefaultAction(SM_EVENTS.DeckManager);
	}

	protected virtual void Trigger_CreateNewDeck()
	{
		DefaultAction(SM_EVENTS.CreateNewDeck);
	}

	protected virtual void Trigger_CreateGame()
	{
		DefaultAction(SM_EVENTS.CreateGame);
	}

	protected virtual void Trigger_AIOpponentSelected()
	{
		DefaultAction(SM_EVENTS.AIOpponentSelected);
	}

	protected virtual void Trigger_AccountManager()
	{
		DefaultAction(SM_EVENTS.AccountManager);
	}

	protected virtual void Trigger_Default()
	{
		DefaultAction(SM_EVENTS.Default);
	}

	protected virtual void Trigger_OnEnter()
	{
		DefaultAction(SM_EVENTS.OnEnter);
	}

	/// <summary>
	/// Default for Back: returns to whichever state StateMachine recorded as previous.
	/// </summary>
	protected virtual void Trigger_Back()
	{
		StateMachine.ChangeToPreviousState();
	}

    /// <summary>
    /// Fallback for events with no specific handler: it logs the event name and changes nothing.
    /// </summary>
    private void DefaultAction( SM_EVENTS trigger )
    {
		UnityEngine.Debug.Log( "Trigger: " + trigger.ToString() );
    }

	/// <summary>
	/// Reached only when no Trigger_ method matches the event's name.
	/// </summary>
	void NotImplemented()
	{
		UnityEngine.Debug.Log("Trigger not implemented.");
	}
}
