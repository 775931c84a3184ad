using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;

/// <summary>
/// Starts the matches played on this device against the AI (practice, the campaign and the online
/// AI match) and plays the AI's turns. The match is built before the match scene loads; the object
/// outlives that load, starts the game once the scene is there and goes when a later scene loads.
/// </summary>
public class GridTest : MonoBehaviour
{
	private Game game;
	private bool onlineAI;
	private bool started;
	// The turn whose AI search has been started, so BeginTurn runs once per AI turn.
	private int aiTurn;

	public static void StartOfflineGame(bool onlineAI)
	{
		StartOfflineGame(onlineAI, -1);
	}

	/// <summary>
	/// saveSlot -1 keeps the local player's predefined deck. The online AI match waits for the
	/// server's reply, which names the AI's hero and level.
	/// </summary>
	public static void StartOfflineGame(bool onlineAI, int saveSlot)
	{
		if (onlineAI)
		{
			MessageCreator._StartedAIMatchMessage(delegate(string error, InitPlayerData playerData)
			{
				if (error == null)
					StartGame(true, saveSlot, playerData.heroClass, playerData.level);
			});
		}
		else if (SinglePlayerGame.gameStarted)
		{
			EnemyScenario scenario = SinglePlayerGame.Instance.chosenEnemy;
			StartGame(false, saveSlot, scenario.hero.CardClass, scenario.level);
		}
		else
		{
			// Practice keeps the AI's predefined deck and plays at the player's own level.
			StartGame(false, saveSlot, -1, SPConfig.GetLevelWithXP(SaveManager.GetSPexperience()));
		}
	}

	private static void StartGame(bool onlineAI, int saveSlot, int aiHero, int aiLevel)
	{
		// The match before this one is over; only one game may exist at a time.
		Game.Release();
		MainSupport.opponentLevel = aiLevel;

		Game game = new Game(null, null, Game.GameType.LOCAL_AI);
		PlayController pc = new PlayController(game);
		game.PlayController = pc;

		Player player = new Player(Player.PLAYER_ID.P1, game, pc);
		AIOpponent ai = new AIOpponent(Player.PLAYER_ID.P2, game, pc);
		game.SetPlayerForID(player, Player.PLAYER_ID.P1);
		game.SetPlayerForID(ai, Player.PLAYER_ID.P2);
		game.LocalPlayerID = Player.PLAYER_ID.P1;

		if (saveSlot != -1)
		{
			DeckData deck = CardStorage.Instance.GetDeck(saveSlot);
			List<Deck.CardInfo> cards = new List<Deck.CardInfo>();
			foreach (CardCountData card in deck.cards)
			{
				for (int i = 0; i < card.count; i++)
				{
					cards.Add(new Deck.CardInfo(card.cardClass));
				}
			}
			player.SetHeroCardWithClass(deck.heroId);
			player.InitDeck(cards);
		}

		if (aiHero != -1)
		{
			ai.SetHeroCardWithClass(aiHero);
			ai.InitDeck(CardManager.GetSingleplayerAIDeck(aiHero, SinglePlayerGame.GetStarRatingForLevel(aiLevel)));
		}
		ai.SetLevel(aiLevel);

		// A campaign match is played on its scenario's board.
		string layout = SinglePlayerGame.GetLayout();
		game.InitGrid(layout != null ? layout : NodeGrid.GetRandomLayout());

		GridTest gridTest = new GameObject("GridTest").AddComponent<GridTest>();
		gridTest.game = game;
		gridTest.onlineAI = onlineAI;
		game.GameOverEvent += gridTest.GameOver;
		DontDestroyOnLoad(gridTest.gameObject);

		StateMachine.ChangeState(STATES.MainGame);
	}

	/// <summary>
	/// The game starts once the match scene is loaded, on the next frame, when the scene's scripts
	/// have started and listen for it (GameStarting). Any scene loaded after that ends this match's
	/// driver.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (started)
		{
			Destroy(gameObject);
		}
		else if (Application.loadedLevelName == STATES.MainGame.ToString())
		{
			started = true;
		}
	}

	/// <summary>
	/// Plays the turn of an AI side: the search starts when its turn starts, each move found is
	/// made, and the turn ends when MakeMove says it is over.
	/// </summary>
	void Update()
	{
		if (!started || game.IsGameOver())
		{
			return;
		}

		if (game.TurnNumber == 0)
		{
			game.InitGame();
			return;
		}

		AIOpponent ai = game.PlayerWithTurn() as AIOpponent;
		if (ai == null)
		{
			return;
		}

		if (aiTurn != game.TurnNumber)
		{
			aiTurn = game.TurnNumber;
			ai.BeginTurn();
		}
		else if (ai.IsAIMoveReady() && ai.MakeMove())
		{
			game.PlayController.EndTurn(ai.PlayerID);
		}
	}

	private void GameOver(Player.PLAYER_ID winner, Game.VictoryType victoryType)
	{
		bool won = winner == game.LocalPlayerID;

		if (SinglePlayerGame.gameStarted)
		{
			SinglePlayerGame.Instance.SetResult(won, victoryType == Game.VictoryType.Forfeit);
		}

		if (onlineAI)
		{
			MessageCreator._FinishedAIMatchMessage(delegate(string error) { }, won ? WinnerInfo.Self : WinnerInfo.Opponent);
		}
	}
}
