using UnityEngine;

public class SinglePlayerLobby : State
{
	public SinglePlayerLobby()
	{
		state = STATES.SinglePlayerLobby;
		_allowBattle = false;
	}

	/// <summary>
	/// The player picks the deck to play the chosen opponent with; the deck list starts the match.
	/// </summary>
	protected override void Trigger_AIOpponentSelected()
	{
		DeckSelection.Show(null, Translations.GetString(1149));
	}

	protected override void Trigger_Back()
	{
		StateMachine.ChangeState(STATES.PlayMenu);
	}
}
