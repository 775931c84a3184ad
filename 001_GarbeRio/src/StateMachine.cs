/*
 * Runs the game's screen flow as a set of static members, where each scene corresponds to one
 * STATES value and one State object. The first access or scene load builds the card base and takes
 * the start state from the loaded scene's index. ChangeState records history, picks or reuses a
 * State object, loads the scene, and then refuses further changes until sceneLoaded clears
 * changingState and fires OnEnter. sceneUnloaded fires OnExit on the state that was left.
 * StartOnlineMatch builds a remote game from the server's reply and starts it once the match scene
 * is up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

public class StateMachine {
        private static StateMachine _instance = null; 
        /// <summary>
        /// Set by ChangeState and cleared by sceneLoaded or by a failed load. While it is set,
        /// ChangeState ignores every call.
        /// </summary>
        private static bool changingState = false;
        public static STATES currentState = STATES.Null;
        public static State currentStateObject = null;
        /// <summary>
        /// The state that was left, kept until sceneUnloaded sends it OnExit once and clears it.
        /// </summary>
        public static State stateForOnExit = null;
		/// <summary>
		/// Visited states, with the newest last. The capacity of 3 is only a starting size, and the
		/// list grows as needed.
		/// </summary>
		private static List<KeyValuePair<STATES,State>> previousStates = new List<KeyValuePair<STATES, State>>(3);
        public static event System.Action<State> StateChanged = a => {};

        /// <summary>
        /// When the next state needs async loading, this holds that state while the LoadingScreen
        /// scene is shown.
        /// </summary>
        public static STATES levelToLoadAsynchronously = STATES.Null;
        
        public StateMachine() {
        }
        public static StateMachine Instance { 
			get { 
				if (_instance == null) {
					InitStateMachine();
				}
				return _instance;
			} 
		} 
		
       	private static void InitStateMachine() {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
           	_instance = new StateMachine();
						
			#region Load CardBase
			TextAsset ta = Resources.Load("cards", typeof(TextAsset)) as TextAsset;
			string xmlData = ta.text;
			CardManager.Initialize (xmlData);
			#endregion

				
			// This requires the STATES enum order to match the scene build order, so scene index 2
			// must be the third enum value. The debug check below logs any name mismatch.
			STATES nextState = (STATES)Application.loadedLevel;

			if(Debug.isDebugBuild) {
				if(Application.loadedLevelName != nextState.ToString()) {
					Debug.LogError("invalid state: Scenes are in wrong order or enum names don't match: "+Application.loadedLevelName+" doesnt match "+nextState.ToString());
				}
			}
			AudioManager._PlayMusicForState(nextState);
			currentState = nextState;
			Debug.Log("Setting current state: "+currentState);
			// No State object is created while a change is in progress.
			if(!changingState) {
				currentStateObject = States.CreateState(currentState);
			}
			Input.multiTouchEnabled = false;
		}
        
        public static void StartOnlineMatch() {
            Game.GameType gameType = FriendMatch.friendlyMatchStarted ? Game.GameType.FRIEND_MATCH : Game.GameType.REMOTE;

            // The match before this one is over; only one game may exist at a time.
            Game.Release();
            Game game = new Game(null, null, gameType);
            RemotePlayController remote = new RemotePlayController(game);
            game.PlayController = remote;

            // The server names the sides, heroes, players (name and level), seed and board; the match
            // scene comes after, and the poll runs while the opponent plays.
            MessageCreator._InitPlayer(delegate(string error, InitPlayerData[] playerData, Player.PLAYER_ID playerId, int initTurn, int randomSeed, string boardLayout) {
                // playerData is indexed by player id minus one, so the player with id 1 reads
                // element 0.
                Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID(playerId);
                game.SetPlayerForID(new Player(playerId, game, remote), playerId);
                game.SetPlayerForID(new RemotePlayer(opponentId, game, remote, playerData[(int)opponentId - 1].deckSize), opponentId);
                game.LocalPlayerID = playerId;
                game.LocalPlayer.SetHeroCardWithClass(playerData[(int)playerId - 1].heroClass);
                // The local deck is the deck chosen for the match, in an order of its own: the server
                // deals its cards.
                List<Deck.CardInfo> cards = new List<Deck.CardInfo>();
                foreach (CardCountData card in CardStorage.Instance.GetDeck(SaveManager.GetLastChosenDeck()).cards) {
                    for (int i = 0; i < card.count; i++) {
                        cards.Add(new Deck.CardInfo(card.cardClass));
                    }
                }
                game.LocalPlayer.InitDeck(cards);
                game.OpposingPlayer.SetHeroCardWithClass(playerData[(int)opponentId - 1].heroClass);
                MainSupport.MyData = playerData[(int)playerId - 1];
                MainSupport.playerRating = MainSupport.MyData.rating;
                MainSupport.opponentName = playerData[(int)opponentId - 1].name;
                MainSupport.opponentLevel = playerData[(int)opponentId - 1].level;
                MainSupport.opponentRating = playerData[(int)opponentId - 1].rating;
                game.RandomSeed = randomSeed;
                game.InitGrid(boardLayout);
                // Whenever the turn passes to the opponent, polling restarts to wait for their
                // moves.
                game.TurnChangedEvent += delegate(Player.PLAYER_ID player) {
                    if (player != game.LocalPlayerID) {
                        MessageCreator._StartPoll();
                    }
                };
                ChangeState(STATES.MainGame);
                // StateMachine is not a MonoBehaviour, so the coroutine runs on ConnectionManager.
                ConnectionManager.Instance.StartCoroutine(StartOnlineGameWhenLoaded(game));
            });

            if (gameType == Game.GameType.REMOTE) {
                // Reporting
                ++MainSupport.RankedMatches;
                EventReporter.ReportEvent("ONLINE_MATCH_FOUND_HUMAN_OPPONENT");
            }
            else {
                FriendsOverlay.Instance.ReleaseFriendMatchHandler();
                ++MainSupport.FriendMatches;
                EventReporter.ReportEvent("FRIEND_MATCH_FOUND_GAME");
            }

            ConnectionManager._StopPoll();
        }
        
        /// <summary>
        /// The game starts on the first frame after the match scene loaded, so the scene's scripts
        /// see GameStarting.
        /// </summary>
        private static IEnumerator StartOnlineGameWhenLoaded(Game game) {
            // The loop waits for both conditions because the change may pass through the
            // LoadingScreen scene first. It also waits for sceneLoaded to have cleared
            // changingState.
            while (changingState || Application.loadedLevelName != STATES.MainGame.ToString()) {
                yield return null;
            }
            yield return null;
            game.InitGame();
        }
        
        public static void ChangeState(STATES nextState) {
			if(changingState) {
                return;
            }
			changingState = true;
			// After this call, currentState and currentStateObject already describe the target
			// state. Subscribers and the asyncLoadingRequired check therefore see the new state.
			SetHistory(nextState);
			
            if(StateChanged.Target != null) {
                StateChanged(currentStateObject);
            }
			try {
				AudioManager._ChangeMusicForState(nextState);
                if (currentStateObject.asyncLoadingRequired)
                {

					levelToLoadAsynchronously = nextState;
                    Application.LoadLevel(STATES.LoadingScreen.ToString());
                }
                else
                {
                    Application.LoadLevel(currentState.ToString());
                }

			}
			catch {
				Debug.Log("error: no such scene: "+nextState.ToString());
				changingState = false;
			}

			// These lines run whether or not the load succeeded.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
		
		public static void ChangeToPreviousState() {
			// With an empty history, PreviousState returns STATES.Null, and that value is passed
			// on.
			ChangeState(PreviousState);
		}
		
		/// <summary>
		/// If the instance already exists, a change was under way. Clearing the flag before OnEnter
		/// lets the entered state start another change right away.
		/// </summary>
		public static void sceneLoaded() {
			if(_instance == null) {
				InitStateMachine();
			}
			else {	
				changingState = false;
				currentStateObject.Trigger(SM_EVENTS.OnEnter);
			}
		}
		
		public static void sceneUnloaded() {
			if(stateForOnExit != null) {
				stateForOnExit.Trigger(SM_EVENTS.OnExit);
				stateForOnExit = null;
			}
		}

        public static void Trigger(SM_EVENTS eventType)
		{
            Debug.Log(currentStateObject.ToString() + ": " + eventType );
			currentStateObject.Trigger(eventType);
		}
		
		/// <summary>
		/// Returning to a state already in history reuses its object and drops that entry and all
		/// newer ones. For example, with history [A, B] and current C, going to A reuses A's object
		/// and empties the history. Going to a new state D instead pushes C, giving [A, B, C], and
		/// creates a new object for D.
		/// </summary>
		private static void SetHistory(STATES nextState) {

			Debug.Log("Changing to state: "+nextState);


			stateForOnExit = currentStateObject;
			KeyValuePair<STATES,State> v = new KeyValuePair<STATES,State>(currentState, currentStateObject);
			currentState = nextState;
			int index = previousStates.FindIndex( delegate (KeyValuePair<STATES,State> X) {
				return (X.Key == nextState && X.Value.state == nextState);
			});
			if( index >= 0 ) {
				Debug.Log("Current state exists in history, changing to "+previousStates[index].Value);
				currentStateObject = previousStates[index].Value;
				
				// This test holds whenever a match was found, so the range from index to the end
				// is always removed.
				if(index < previousStates.Count) {
					previousStates.RemoveRange( index, previousStates.Count - index );
				}
			}
			else {
				previousStates.Add(v);
				currentStateObject = States.CreateState(currentState);
			}
		}
					     
		/// <summary>
		/// Returns the key of the newest history entry, or STATES.Null when the history is empty.
		/// </summary>
		public static STATES PreviousState {
			get {
				if(previousStates.Count > 0) {
					return previousStates[previousStates.Count-1].Key;
				}
				return STATES.Null;
			}
		}
		
		public static State PreviousStateObject() {
			return PreviousStateObject<State>();
		}
		
		/// <summary>
		/// Returns null when the history is empty. A stored object that is not a T raises
		/// InvalidCastException.
		/// </summary>
		public static T PreviousStateObject<T>() where T : State {
			State so = null;
			if(previousStates.Count > 0) {
				so = previousStates[previousStates.Count-1].Value;
			}
			return (T)so;
		}
		
		/// <summary>
		/// Like the history accessor, this cast throws if the current object is not a T.
		/// </summary>
		public static T CurrentStateObject<T>() where T : State{
			return (T)currentStateObject;
		}	
}
