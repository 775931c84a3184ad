using UnityEngine;

public class MainGame : State
{
	public MainGame()
	{
		state = STATES.MainGame;
		_allowBattle = false;
	}

	protected override void Trigger_GameOver()
	{
		StateMachine.ChangeState(STATES.MainMenu);
	}

	/// <summary>
	/// A campaign match goes on in the campaign lobby.
	/// </summary>
	protected override void Trigger_OfflineGame()
	{
		StateMachine.ChangeState(STATES.SinglePlayerLobby);
	}

	/// <summary>
	/// A tutorial match goes on in the tutorial.
	/// </summary>
	protected override void Trigger_TutorialGame()
	{
		StateMachine.ChangeState(STATES.Tutorial);
	}
}
