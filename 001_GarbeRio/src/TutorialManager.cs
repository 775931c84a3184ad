using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// Which tutorial runs and which ones the player has completed.
	/// </summary>
	public class TutorialManager
	{
		/// <summary>
		/// RULES_1 to MY_COLLECTION are 1 to 7, in the order of the help menu's tutorial rows: the
		/// help list casts its row number to this enum.
		/// </summary>
		public enum TutorialProgress
		{
			UNDONE,
			RULES_1,
			RULES_2,
			RULES_3,
			SHOP_STARTER,
			AI_STARTER,
			SHOP_BOOSTER,
			MY_COLLECTION,
			DONE,
			FIRST_SCREEN
		}

		public static bool GameStarted;
		public static bool startedFromMenu;

		private static TutorialManager _instance;

		public static TutorialManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TutorialManager();
				}
				return _instance;
			}
		}

		private List<TutorialProgress> _completedTutorials = new List<TutorialProgress>();

		/// <summary>
		/// The tutorials done on this device so far.
		/// </summary>
		private TutorialManager()
		{
			foreach (int id in SaveManager.TutorialsDone)
			{
				_completedTutorials.Add((TutorialProgress)id);
			}
		}

		public TutorialProgress CurrentTutorial { get; set; }

		public bool IsOneOfTheFirstThreeTutorials
		{
			get
			{
				return CurrentTutorial == TutorialProgress.RULES_1
					|| CurrentTutorial == TutorialProgress.RULES_2
					|| CurrentTutorial == TutorialProgress.RULES_3;
			}
		}

		public bool IsTutorialDone(TutorialProgress tutorial)
		{
			return _completedTutorials.Contains(tutorial);
		}

		/// <summary>
		/// Marks the current tutorial as completed; CurrentTutorial itself stays as it is. It is kept
		/// on this device, and the server is told when the player is logged in.
		/// </summary>
		public void TutorialCompleted()
		{
			MarkCurrentTutorialDone();
			if (ConnectionManager.SessionId != -1)
			{
				MessageCreator._UserCompletedTutorial(delegate(string error) {}, (int)CurrentTutorial);
			}
		}

		/// <summary>
		/// The whole tutorial is over (DONE) and is not offered again; the server is told when the
		/// player is logged in.
		/// </summary>
		public void TutorialSkipped()
		{
			CurrentTutorial = TutorialProgress.DONE;
			MarkCurrentTutorialDone();
			if (ConnectionManager.SessionId != -1)
			{
				MessageCreator._UserSkippedTutorial(delegate(string error) {});
			}
		}

		private void MarkCurrentTutorialDone()
		{
			if (!_completedTutorials.Contains(CurrentTutorial))
			{
				_completedTutorials.Add(CurrentTutorial);
				SaveManager.TutorialsDone = _completedTutorials.ConvertAll(t => (int)t);
			}
		}

		/// <summary>
		/// The tutorial matches in their order: the three rules tutorials, then the match against the
		/// AI with a starter deck.
		/// </summary>
		private static readonly TutorialProgress[] _matches = { TutorialProgress.RULES_1, TutorialProgress.RULES_2, TutorialProgress.RULES_3, TutorialProgress.AI_STARTER };

		/// <summary>
		/// Starts the first tutorial match not done yet; coming from the help menu, the tutorial its row
		/// chose, a shop tutorial in the shop (the tutorial screen's ShopScreen). With all of them done
		/// the tutorial is over: the login screen follows, or the main menu for a player who came from
		/// the menu.
		/// </summary>
		public void StartNextTutorial()
		{
			bool chosen = StateMachine.PreviousState == STATES.HelpMenu;
			if (chosen && System.Array.IndexOf(_matches, CurrentTutorial) < 0)
			{
				StateMachine.Trigger(SM_EVENTS.ShopScreen);
				return;
			}
			foreach (TutorialProgress tutorial in _matches)
			{
				if (chosen ? tutorial == CurrentTutorial : !IsTutorialDone(tutorial))
				{
					CurrentTutorial = tutorial;
					StartTutorialGame((TutorialScenario.TutorialScenarioType)System.Enum.Parse(typeof(TutorialScenario.TutorialScenarioType), tutorial.ToString()));
					return;
				}
			}
			CurrentTutorial = TutorialProgress.DONE;
			TutorialCompleted();
			StateMachine.ChangeState(startedFromMenu ? STATES.MainMenu : STATES.LoginScreen);
		}

		/// <summary>
		/// The cards each rules tutorial has the player draw, in the order its steps draw them. The
		/// opponent draws the same, but in RULES_2, where TutorialOpponentMoves plays the card it
		/// drew last (the hand lists it first) as a spell on turn 6, one that destroys the player's
		/// creatures, and deploys a creature on turn 8.
		/// </summary>
		private static int[] ScriptedDraws(TutorialScenario.TutorialScenarioType scenario, bool opponent)
		{
			if (opponent && scenario == TutorialScenario.TutorialScenarioType.RULES_2)
			{
				return new int[] { 17, 17, 18, 17 };
			}
			switch (scenario)
			{
				case TutorialScenario.TutorialScenarioType.RULES_1:
					return new int[] { 70, 76 };
				case TutorialScenario.TutorialScenarioType.RULES_2:
					return new int[] { 17, 15, 10, 59 };
				case TutorialScenario.TutorialScenarioType.RULES_3:
					return new int[] { 28, 27 };
				default:
					return new int[0];
			}
		}

		/// <summary>
		/// The match is made before the match scene loads, as GridTest makes the AI's, on the
		/// scenario's board. A rules tutorial is played with the last predefined deck (its Dominion
		/// hero lowers every card's loyalty cost) under the cards its steps draw, unshuffled, against
		/// TutorialOpponent with the same deck; the starter match against the AI with the decks the
		/// players are given. TutorialDelayHelper plays it in the scene.
		/// </summary>
		private void StartTutorialGame(TutorialScenario.TutorialScenarioType scenarioType)
		{
			Game.Release();
			Game game = new Game(null, null, Game.GameType.TUTORIAL);
			PlayController pc = new PlayController(game);
			game.PlayController = pc;

			Player player = new Player(Player.PLAYER_ID.P1, game, pc);
			Player opponent = scenarioType == TutorialScenario.TutorialScenarioType.AI_STARTER
				? (Player)new AIOpponent(Player.PLAYER_ID.P2, game, pc)
				: new TutorialOpponent(Player.PLAYER_ID.P2, game, pc);
			game.SetPlayerForID(player, Player.PLAYER_ID.P1);
			game.SetPlayerForID(opponent, Player.PLAYER_ID.P2);
			game.LocalPlayerID = Player.PLAYER_ID.P1;
			if (opponent is TutorialOpponent)
			{
				// Each card is put on top of the deck, so the first draw goes in last.
				int heroId;
				foreach (Player side in new Player[] { player, opponent })
				{
					List<Deck.CardInfo> cards = CardManager.GetDeck(99999, out heroId);
					int[] draws = ScriptedDraws(scenarioType, side == opponent);
					for (int i = draws.Length - 1; i >= 0; i--)
					{
						cards.Add(new Deck.CardInfo(draws[i]));
					}
					side.SetHeroCardWithClass(heroId);
					side.InitDeckWithoutShuffle(cards);
				}
			}
			game.InitGrid(TutorialScenario.GetLayout(scenarioType));

			GameStarted = true;
			Customization.tutorialGameStarted = true;
			Customization.tutorialOne = scenarioType == TutorialScenario.TutorialScenarioType.RULES_1;
			Customization.tutorialTwo = scenarioType == TutorialScenario.TutorialScenarioType.RULES_2;
			Customization.tutorialThree = scenarioType == TutorialScenario.TutorialScenarioType.RULES_3;
			StateMachine.ChangeState(STATES.MainGame);
		}
	}
}
