/*
 * Holds the state of a two-player match: the two players, a 5x5 node grid, whose turn it is, the
 * turn count, a game-over flag and a seeded random generator. The public constructor registers the
 * newest game as a static instance; outside SERVER games it throws if one already exists, and
 * Release clears it. The expected order is construction, an optional InitGrid, then InitGame,
 * which hands the first turn to P1 through ChangeTurn. ChangeTurn sends start-of-turn triggers to
 * grid cards and both heroes and raises events. EvaluationFunction and SumRatingForPlayer score a
 * position for the AI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GarbeRio.GameEngine
{
    public class Game
	{

		public enum GameType { LOCAL_HOTSEAT, LOCAL_AI, REMOTE, SERVER, FRIEND_MATCH, TUTORIAL };

		/// <summary>
		/// Always two slots: index 0 is filled for P1 and index 1 for P2 by the constructor and
		/// SetPlayerForID, and PlayerWithTurn reads them by index.
		/// </summary>
		protected Player[] players;
		protected NodeGrid grid;
		protected Player.PLAYER_ID playerWithTurn;
		/// <summary>
		/// Starts at 0 and is raised only in ChangeTurn, so the first turn after InitGame on a new
		/// game is turn 1.
		/// </summary>
		protected int turnNumber;
		protected bool gameOver;
		protected Player.PLAYER_ID localPlayerID;
		protected string boardLayout;
        protected System.Random randomizer;
        protected int randomSeed;
    	protected GameType type;

        /// <summary>
        /// Weights used by SumRatingForPlayer; the winning-move score is large enough to outweigh
        /// any sum of the other terms.
        /// </summary>
        public const int AI_SCORE_FOR_WINNING_MOVE = 100000;
        public const int AI_DISTANCE_FROM_STRONGHOLD_COEFFICIENT = 6;
        public const int AI_PLAYERSTATS_RESOURCE_MULTIPLIER = 4;
        public const int AI_PLAYERSTATS_DOMINATION_MULTIPLIER = 1;
        public const int AI_HANDCARD_COUNT_MULTIPLIER = 2;
        public const int AI_HERO_ABILITY_NOT_USED_SCORE = 2;
        
		public enum VictoryType {Domination, Conquer, Forfeit, Time_Out, Lost_Connection};
		/// <summary>
		/// Each event starts with an empty delegate, so it can be invoked without a null check.
		/// </summary>
		public event Action<Player.PLAYER_ID> TurnChangedEvent = delegate { };
		public event Action<Player.PLAYER_ID, VictoryType> GameOverEvent = delegate { };
		public event Action GameStarting = delegate { };

        /// <summary>
        /// When true, GameOver and ChangeTurn skip the QuestManager triggers.
        /// </summary>
        public bool AI_COPY = false;

        protected PlayController playController;


		#region Constructor, singleton implementation
		/// <summary>
		/// Set by the public constructor and cleared only through Release.
		/// </summary>
		private static Game _instance;
		
		/// <summary>
		/// Allocates only the player slots; grid, randomizer, type and the static instance stay
		/// unset.
		/// </summary>
		protected Game ()
		{
			players = new Player[2];
		}
		
		public Game (Player p1, Player p2, GameType gameType)
		{
			players = new Player[2];
			
			// SERVER games may be created while another game exists, and each one overwrites the
			// static instance.
			if ( (_instance != null) && (gameType != GameType.SERVER))
			{
			   throw new System.InvalidOperationException("A game has already been created");
			}
			
			grid = new NodeGrid(5,5);
			players[0] = p1;
			players[1] = p2;
            type = gameType;
            // The tick-count seed is kept so it can be read through RandomSeed and used to seed
            // another generator.
            randomSeed = System.Environment.TickCount;
            randomizer = new System.Random(randomSeed);
	
            _instance = this;
		}

        public static Game Instance
        {
            get
            {
                return _instance;
            }
        }

        public string getGameTypeDescription()
        {
            string ret = string.Empty;
		    switch ( type ) {
            case GameType.FRIEND_MATCH:
                ret = "Friend Match";
                break;
    
    		case GameType.LOCAL_AI:
                ret = "Local AI";
                break;
    
    		case GameType.LOCAL_HOTSEAT:
                ret = "Local Hotseat";
                break;
    
    		case GameType.REMOTE:
                ret = "Net Match";
                break;
    
    		case GameType.SERVER:
                ret = "Server Match";
                break;
    
            case GameType.TUTORIAL:
                ret = "Tutorial";
                break;
    
    		default:
                ret = "unknown type";
                break;
    		}
            return ret;
        }
        // Provides a way for the user to specify a board layout different from the default.
		public void InitGrid(string boardDefinition)
		{
			// The definition string is stored before the grid is filled so that BoardLayout can
			// return it later.
			boardLayout = boardDefinition;

			NodeGridInitializer.InitFromString(grid, boardDefinition);
        }

		// provides one mechanism for initializing a Game to support all 3 game modes.
		public void InitGame()
		{
            if (AIExtensions.OkToFireEvents())
            {
                this.GameStarting();
            }

			// Setting P2 first makes ChangeTurn flip the turn to P1, so P1 always moves first.
			playerWithTurn = Player.PLAYER_ID.P2;
            ChangeTurn();
		}
		#endregion
        #region Play and Randomizer properties
        public PlayController PlayController
        {
            get
            {
                return playController;
            }
            set
            {
                playController = value;
            }
        }

        public System.Random Randomizer
        {
            get
            {
                return randomizer;
            }
        }

		public string BoardLayout
		{
			get
			{
				return boardLayout;
			}
		}

        public int RandomSeed
        {
            get
            {
                return randomSeed;
            }
            set
            {
                // A SERVER game ignores this setter and keeps its own seed. Any other game gets a
                // new generator, which restarts its random sequence from the given seed.
                if (this.type != GameType.SERVER)
                {
                    randomSeed = value;
                    randomizer = new System.Random(randomSeed);
                }
            }
        }

        public GameType Type
        {
            get
            {
                return type;
            }
        }

        protected Creature previousUnitDeployed;
        public Creature PreviousUnitDeployed
        {
            get
            {
                return previousUnitDeployed;
            }
            set
            {
                previousUnitDeployed = value;
            }
        }

        #endregion
		#region Game mechanics methods
        /// <summary>
        /// Does nothing when no game is registered.
        /// </summary>
        public static void Release()
		{
            if ( _instance != null )
            {
                _instance.ReleaseAndClearEvents();
            }
		}

        private void ReleaseAndClearEvents()
        {
            // Clearing the instance lets the next non-server Game be constructed without the
            // constructor throwing.
            _instance = null;

            GameStarting = null;
            GameOverEvent = null;
            TurnChangedEvent = null;
        }
        public void GameOver(Player.PLAYER_ID winner,VictoryType vt)
		{
			// Makes the call idempotent: a second result, such as a forfeit after a conquer, fires
			// no further events or quest triggers.
			if (gameOver)
			{
				return;	
			}

			gameOver = true;

            if (AIExtensions.OkToFireEvents())
            {
                GameOverEvent(winner, vt);
                if (!AI_COPY) {
                    QuestManager.Instance.Trigger(QuestManager.Triggers.GAME_OVER, winner, vt);
                    QuestManager.Instance.Trigger(QuestManager.Triggers.MATCH_END);
                }
            }
		}
		
		public bool IsGameOver()
		{
			return gameOver;
		}
		
		public void ChangeTurn()
		{
			// Once the game is over, the turn and turn number stop changing.
			if (gameOver)
			{
				return;	
			}
			
			turnNumber++;
			playerWithTurn = (playerWithTurn == Player.PLAYER_ID.P1)? Player.PLAYER_ID.P2 : Player.PLAYER_ID.P1;

            // Runs before any trigger, with the turn number already raised.
            Customization.NewTurn(this, turnNumber);
			
			GameConstants.Trigger earlyTrigger, lateTrigger;
			if ( playerWithTurn == Player.PLAYER_ID.P1 )
			{
				earlyTrigger = GameConstants.Trigger.START_OF_TURN_P1_EARLY;
				lateTrigger = GameConstants.Trigger.START_OF_TURN_P1_LATE;
	        }
			else
			{
				earlyTrigger = GameConstants.Trigger.START_OF_TURN_P2_EARLY;
				lateTrigger = GameConstants.Trigger.START_OF_TURN_P2_LATE;
			}
			
			// Order is early then late: grid cards first, then the hero of the player with the
			// turn, then the opponent's hero.
			grid.RelayTriggerToAllCards(earlyTrigger);
            grid.RelayTriggerToAllCards(lateTrigger);

            PlayerWithID(playerWithTurn).HeroCard.Trigger(earlyTrigger);
            PlayerWithID(playerWithTurn).HeroCard.Trigger(lateTrigger);
            PlayerWithID(OpponentOfPlayerID(playerWithTurn)).HeroCard.Trigger(earlyTrigger);
	        PlayerWithID(OpponentOfPlayerID(playerWithTurn)).HeroCard.Trigger(lateTrigger);

            if (AIExtensions.OkToFireEvents())
            {
                TurnChangedEvent(playerWithTurn);
            }
			// save the current player as the localplayer so that we keep track of the player's perspective
			if ( type == GameType.LOCAL_HOTSEAT )
				LocalPlayerID = playerWithTurn;

            if (!AI_COPY) {
                QuestManager.Instance.Trigger(QuestManager.Triggers.END_TURN);
            }
		}
		#endregion
		#region Game state methods

		public NodeGrid Grid
		{
			get
			{
				return grid;
			}
            set
            {
                grid = value;
            }
		}
		
		// Currently only used when initializing the game (instead of just having local players pass to constructor)
		public void SetPlayerForID(Player player, Player.PLAYER_ID pID)
		{
			// Any ID other than P1 or P2 is ignored and leaves both slots unchanged.
			if ( pID == Player.PLAYER_ID.P1 )
			{
			    players[0] = player;
			}
			else if ( pID == Player.PLAYER_ID.P2 )
			{
			    players[1] = player;
			}
		}
        public Player[] Players
        {
            get
            {
                return players;
            }
        }
		public Player.PLAYER_ID PlayerIDWithTurn
		{
			get
			{
				return playerWithTurn;
			}
		}

        public Player.PLAYER_ID PlayerIDNotWithTurn
        {
            get
            {
                return OpponentOfPlayerID(PlayerIDWithTurn);
            }
        }
		/// <summary>
		/// Picks by slot index, not by each player's own PlayerID as PlayerWithID does.
		/// </summary>
		public Player PlayerWithTurn()
		{
			if ( playerWithTurn == Player.PLAYER_ID.P1)
			{
				return players[0];
			}
			else
			{
				return players[1];
			}
		}
		
		public Player.PLAYER_ID LocalPlayerID
		{
			get
			{
				return localPlayerID;
			}
			set
			{
				localPlayerID = value;
			}
		}

        public Player LocalPlayer
		{
			get
			{
                return this.PlayerWithID( localPlayerID );
			}
		}
	
		public Player OpposingPlayer
		{
			get
			{
                return this.PlayerWithID(OpponentOfPlayerID(localPlayerID));
			}
		}
		
		/// <summary>
		/// Linear search over both slots that returns null when no player carries the ID;
		/// LocalPlayer and OpposingPlayer return that null as well.
		/// </summary>
		public Player PlayerWithID(Player.PLAYER_ID id)
		{
			for ( int i = 0 ; i < players.Length ; i++ )
			{
				if ( players[i].PlayerID == id )
				{
					return players[i];	
				}	
			}
			
			return null;
		}

		/// <summary>
		/// Every value other than P1 maps to P1.
		/// </summary>
		public static Player.PLAYER_ID OpponentOfPlayerID(Player.PLAYER_ID pID)
		{
			if ( pID == Player.PLAYER_ID.P1)
			{
				return Player.PLAYER_ID.P2;
			}else {
				return Player.PLAYER_ID.P1;
			}
		}
		
		public int TurnNumber
		{
			get
			{
                return turnNumber;
			}
		}
        #endregion
        #region AI methods

		// positive scores favor P2, negative scores favor P1.
        public int EvaluationFunction()
        {
            // Both players are rated the same way. For example, P2 at 120 and P1 at 90 gives 30. A
            // creature standing on the enemy stronghold makes that side's rating 100000, which
            // dominates the difference.
            int p1_score = this.SumRatingForPlayer(Player.PLAYER_ID.P1);
            int p2_score = this.SumRatingForPlayer(Player.PLAYER_ID.P2);

            return p2_score - p1_score;
        }

        public int SumRatingForPlayer(Player.PLAYER_ID playerID)
        {
            // Adds up a rating from the player's stronghold, creature scores and distances, grid
            // score, resources, domination, hand size and hero ability.
            List<Creature> alliedCreatures = this.Grid.GetCreaturesForPlayer(playerID);

            int rating = 0;
            int creature_score = 0;

            Player player = this.PlayerWithID(playerID);

            Node friendlyStrongholdNode = player.Stronghold;

            Player opponent = this.PlayerWithID(Game.OpponentOfPlayerID(playerID));
            Node opponentStrongholdNode = opponent.Stronghold;

            // An empty friendly stronghold adds 3.
            if (friendlyStrongholdNode.Card == null)
            {
                // add a rating for unoccupied stronghold.

                rating += 3;
            }

            // Having no creatures on the grid costs 10 instead of any creature terms.
            if (alliedCreatures.Count == 0)
            {
                creature_score -= 10;
            }
            else
            {
                foreach (Creature creature in alliedCreatures)
                {
                    creature_score += creature.GetCurrentScore();
                    int distance = this.Grid.GetDistanceBetweenNodes(creature.HostNode, opponentStrongholdNode);
                    if (distance == 0)
                    {
                        // Distance 0 means a creature stands on the opponent's stronghold, so the
                        // winning score is returned at once and the other terms are skipped.
                        return Game.AI_SCORE_FOR_WINNING_MOVE;
                    }
                    // Closeness bonus of 6 minus the distance: distance 2 adds 4, and any distance
                    // above 6 subtracts.
                    rating += (Game.AI_DISTANCE_FROM_STRONGHOLD_COEFFICIENT - distance) * 1;

                }
            }

            rating += creature_score;

            int nodegrid_score = this.Grid.GetNodeGridScoreForPlayer(player);
            rating += nodegrid_score;

            // Resources count four times, domination once and each hand card twice. For example, 3
            // resources, 5 domination and 4 cards add 12 + 5 + 8 = 25.
            int resources = (player.GetPlayerStats() as PlayerStats).resources.Value;

            rating += resources * Game.AI_PLAYERSTATS_RESOURCE_MULTIPLIER;

            int domination = (player.GetPlayerStats() as PlayerStats).domination.Value;

            rating += domination * Game.AI_PLAYERSTATS_DOMINATION_MULTIPLIER;

            rating += player.HandSize * Game.AI_HANDCARD_COUNT_MULTIPLIER;

            // extra score for a ready to play Hero Ability
            if (Customization.HeroCanActivateAbility(player.HeroCard))
            {
                rating += Game.AI_HERO_ABILITY_NOT_USED_SCORE;
            }

            return rating;
        }
        #endregion
	}
	
}
