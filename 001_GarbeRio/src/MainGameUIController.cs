using UnityEngine;
using System;
using System.Collections.Generic;
using GarbeRio.GameEngine;

/// <summary>
/// The in-match board UI on the GameObject "MainGameUIController": selection, UI mode, zoom view,
/// pause and the tutorial props.
/// </summary>
public class MainGameUIController : MonoBehaviour {

	/// <summary>
	/// The targeting modes mirror Ability.TARGET.
	/// </summary>
	public enum UI_MODE {
		STANDARD,
		CARD_INSPECT,
		UNIT_DEPLOY,
		ABILITY_ACTIVATION,
		HERO_SELECTION,
		ENEMY_HERO_SELECTION,
		ENEMY_CREATURE_SELECTION,
		FRIENDLY_CREATURE_SELECTION,
		ANY_CREATURE_SELECTION,
		ADJACENT_ENEMY_SELECTION,
		ADJACENT_FRIENDLY_SELECTION,
		ANY_ADJACENT_SELECTION,
		ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION,
		ADJACENT_NODE_OR_ENEMY_CREATURE,
		ADJACENT_NODE_OR_ANY_CREATURE,
		SACRIFICE_SELECTION,
		SACRIFICE_ADJ_EMPTY_NODE_SELECTION,
		ANY_NODE_SELECTION,
		NEUTRAL_NODE_SELECTION,
		FRIENDLY_NODE_SELECTION,
		ALL_FRIENDLY_NODES_SELECTION,
		ADJACENT_EMPTY_NODE,
		ZOOMED_CARD_VIEW,
		ZOOMED_CARD_VIEW_NON_BATCHED,
		GAME_OVER
	}

	public delegate void UIModeChangedHandler(UI_MODE newMode, UI_MODE oldMode);

	public static event UIModeChangedHandler UIModeChanged;

	public event Action<IfCard> SelectedCardChangedEvent;

	private static MainGameUIController _instance;

	public static MainGameUIController Instance {
		get {
			return _instance;
		}
	}

	public TutorialBird TutorialBird;
	public TutorialArrow TutorialArrow;
	public TutorialArrowBig TutorialArrowBig;
	public BlinkingText BlinkingText;
	public TutorialCardStats TutorialCardstats;
	public GameObject TutorialClickDisabler;

	public GameObject playerBar;
	public GameObject opponentBar;
	public MainGameGrid grid;

	/// <summary>
	/// The scene's board node (an IfNode with its children and a UIButton3D that calls Click), one
	/// copy for each node of the game's grid.
	/// </summary>
	public GameObject nodePrefab;
	/// <summary>
	/// Where the local player's hand cards are laid out.
	/// </summary>
	public Transform handParent;

	public bool AllowNextTutorial;
	public bool continueTutorial;
	public bool OngoingFight;
	public bool dontUpdate;
	public bool isPauseMenuOpen;
	public bool AllowCardSelection = true;

	// Translation ids of the result screen's title and reason.
	private const int TXT_VICTORY = 1183;
	private const int TXT_DEFEAT = 1185;
	private const int TXT_CONQUERED = 1184;
	private const int TXT_DOMINATED = 1186;
	private const int TXT_FORFEITED = 1187;
	private const int TXT_TIMED_OUT = 1188;
	private const int TXT_CONNECTION_LOST = 1189;

	private UI_MODE _previousMode = UI_MODE.STANDARD;
	private Card _selectedCard;
	private float _idleTime;
	private bool _handlersRegistered;
	private bool _abilityHandlersRegistered;
	private Game _game;
	private readonly Dictionary<Card, GameObject> _handCards = new Dictionary<Card, GameObject>();
	private readonly Dictionary<Card, GameObject> _miniCards = new Dictionary<Card, GameObject>();

	public UI_MODE UIMode { get; private set; }
	public Card AbilityCard { get; private set; }
	public Card HeroCard { get; private set; }
	public Card ZoomedCard { get; private set; }

	private void Awake() {
		_instance = this;
	}

	/// <summary>
	/// The game is made before the scene loads; the board is built from its grid.
	/// </summary>
	private void Start() {
		_game = Game.Instance;
		foreach (Node node in _game.Grid.GetAllNodes()) {
			GameObject go = (GameObject)Instantiate(nodePrefab);
			go.transform.parent = grid.transform;
			IfNode ifNode = go.GetComponent<IfNode>();
			ifNode.SetNode(node);
			grid.IfNodes.Add(ifNode);
		}
		HeroCard = _game.LocalPlayer.HeroCard;
		RegisterEventHandlers(false);
	}

	/// <summary>
	/// The intro shows both heroes when the game starts (the scene's scripts have all started by
	/// then); an online opponent is named as the server named it, against the AI by its hero (the
	/// game holds no opponent's name); a single-player match shows both levels, others both ratings.
	/// </summary>
	private void HandleGameStarting() {
		MatchIntroView intro = FindObjectOfType(typeof(MatchIntroView)) as MatchIntroView;
		if (intro != null) {
			bool sp = _game.Type == Game.GameType.LOCAL_AI;
			bool levels = SinglePlayerGame.gameStarted;
			intro.BringIn(HeroCard.CardClass, MainSupport.playerNick, levels ? XPManager.Instance.currentLevel : MainSupport.playerRating,
				_game.OpposingPlayer.HeroCard.CardClass, _game.OpposingPlayer is RemotePlayer ? MainSupport.opponentName : null, levels ? MainSupport.opponentLevel : MainSupport.opponentRating, sp);
		}
	}

	private void OnDestroy() {
		UnregisterEventHandlers(false);
		if (_instance == this) {
			_instance = null;
		}
	}

	/// <summary>
	/// The hand and the board follow the game: a card gets its view when it reaches the local hand
	/// or a node and loses it when it leaves. The idle timer runs in the local player's turn.
	/// </summary>
	private void Update() {
		if (_game == null || OngoingFight || dontUpdate) {
			return;
		}
		SyncViews();

		if (_game.IsGameOver() || isPauseMenuOpen || _game.PlayerIDWithTurn != _game.LocalPlayerID || TutorialManager.GameStarted) {
			return;
		}
		_idleTime += Time.deltaTime;
		TimeOutView timeOutView = FindObjectOfType(typeof(TimeOutView)) as TimeOutView;
		if (timeOutView != null) {
			timeOutView.UpdateTimeLeft(GameConstants.IDLE_TIME_LIMIT - _idleTime);
		}
		if (_idleTime >= GameConstants.IDLE_TIME_LIMIT) {
			_game.GameOver(Game.OpponentOfPlayerID(_game.LocalPlayerID), Game.VictoryType.Time_Out);
		}
	}

	private void SyncViews() {
		List<Card> hand = _game.LocalPlayer.HandCards.cards;
		List<Creature> board = _game.Grid.GetCreaturesForPlayer(Player.PLAYER_ID.P1);
		board.AddRange(_game.Grid.GetCreaturesForPlayer(Player.PLAYER_ID.P2));

		foreach (Card card in new List<Card>(_handCards.Keys)) {
			if (!hand.Contains(card)) {
				Destroy(_handCards[card]);
				_handCards.Remove(card);
			}
		}
		foreach (Card card in new List<Card>(_miniCards.Keys)) {
			if (!board.Contains(card as Creature)) {
				Destroy(_miniCards[card]);
				_miniCards.Remove(card);
			}
		}
		for (int i = 0; i < hand.Count; i++) {
			if (!_handCards.ContainsKey(hand[i])) {
				GameObject go = CardToPrefab.getPrefabFor(hand[i], false, true, false, false);
				go.transform.parent = handParent;
				_handCards[hand[i]] = go;
			}
			_handCards[hand[i]].transform.localPosition = new Vector3(i * 4f, 0f, 0f);
		}
		foreach (Creature creature in board) {
			if (!_miniCards.ContainsKey(creature)) {
				GameObject go = CardToPrefab.getPrefabFor(creature, true, true, false, false);
				_miniCards[creature] = go;
			}
			IfNode ifNode = grid.IfNodes.Find(n => n.node == creature.HostNode);
			_miniCards[creature].transform.parent = ifNode.transform;
		}
	}

	/// <summary>
	/// UIModeChanged is raised only when the mode really changes; the mode left is kept for
	/// ReturnToPreviousMode.
	/// </summary>
	private void ChangeUIMode(UI_MODE newMode) {
		if (newMode == UIMode) {
			return;
		}
		UI_MODE oldMode = UIMode;
		_previousMode = oldMode;
		UIMode = newMode;
		if (UIModeChanged != null) {
			UIModeChanged(newMode, oldMode);
		}
	}

	public Card SelectedCard() {
		return _selectedCard;
	}

	/// <summary>
	/// A tap on a card. While an ability waits for its target or sacrifice, the card is that target
	/// (or nothing happens). A selected creature of the local player moves into a fight with a
	/// tapped enemy creature. Otherwise the card is selected: a creature in the hand for deploying,
	/// a spell in the hand for its ability, a card on the board for inspecting.
	/// </summary>
	public void SelectCard(IfMainGameCard ifCard) {
		if (!AllowCardSelection || UIMode == UI_MODE.GAME_OVER) {
			return;
		}
		_idleTime = 0f;
		Card card = ifCard.Card;
		Creature creature = card as Creature;

		if (AbilityCard != null) {
			if (creature != null && creature.HostNode != null) {
				if (UIMode == UI_MODE.SACRIFICE_SELECTION) {
					ChooseSacrifice(creature);
				}
				else if (TargetsNodes()) {
					UseAbilityOn(creature.HostNode);
				}
				else if (PlayController.Instance.ActivateAbilityWithTargetCreature(_game.LocalPlayerID, AbilityCard, creature)) {
					DeselectAll();
				}
			}
			return;
		}

		if (UIMode == UI_MODE.CARD_INSPECT && creature != null && creature.HostNode != null && card.Owner != _game.LocalPlayerID) {
			if (PlayCreatureTo(creature.HostNode)) {
				DeselectAll();
				return;
			}
		}

		_selectedCard = card;
		if (SelectedCardChangedEvent != null) {
			SelectedCardChangedEvent(ifCard);
		}
		if (!_game.LocalPlayer.HandCards.cards.Contains(card)) {
			ChangeUIMode(UI_MODE.CARD_INSPECT);
		}
		else if (creature != null) {
			ChangeUIMode(UI_MODE.UNIT_DEPLOY);
		}
		else {
			ChangeUIMode(UI_MODE.ABILITY_ACTIVATION);
		}
	}

	/// <summary>
	/// A tap on a node: the selected creature is deployed or moved there, or the waiting ability
	/// takes it (or the creature on it) as its target. True when the tap did something.
	/// </summary>
	public bool SelectNode(Node node) {
		if (UIMode == UI_MODE.GAME_OVER) {
			return false;
		}
		_idleTime = 0f;
		if (AbilityCard != null) {
			if (UIMode == UI_MODE.SACRIFICE_SELECTION) {
				return node.Card != null && ChooseSacrifice(node.Card);
			}
			if (TargetsNodes()) {
				return UseAbilityOn(node);
			}
			if (node.Card != null && PlayController.Instance.ActivateAbilityWithTargetCreature(_game.LocalPlayerID, AbilityCard, node.Card)) {
				DeselectAll();
				return true;
			}
			return false;
		}
		if (PlayCreatureTo(node)) {
			DeselectAll();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the selection and the pending ability and goes back to the standard mode.
	/// </summary>
	public void DeselectAll() {
		_selectedCard = null;
		if (AbilityCard != null && AbilityCard.Ability != null) {
			AbilityCard.Ability.chosenSacrifice = null;
		}
		AbilityCard = null;
		if (SelectedCardChangedEvent != null) {
			SelectedCardChangedEvent(null);
		}
		ChangeUIMode(UI_MODE.STANDARD);
	}

	/// <summary>
	/// Deploys the selected hand creature to the node, or moves the selected creature on the board
	/// there (into a fight when an enemy holds it), through PlayController.PlayCard, which tells the
	/// quests.
	/// </summary>
	public bool PlayCreatureTo(Node node) {
		Creature creature = _selectedCard as Creature;
		if (creature == null) {
			return false;
		}
		if (UIMode == UI_MODE.UNIT_DEPLOY || (UIMode == UI_MODE.CARD_INSPECT && creature.HostNode != null)) {
			bool deployed;
			return PlayController.Instance.PlayCard(_game.LocalPlayerID, creature, node, out deployed);
		}
		return false;
	}

	/// <summary>
	/// Uses the card's ability. One that needs a target or a sacrifice first turns the UI into its
	/// selection mode (the ability's events) and returns false.
	/// </summary>
	public bool UseAbility(Card card) {
		_idleTime = 0f;
		return PlayController.Instance.ActivateAbility(_game.LocalPlayerID, card);
	}

	/// <summary>
	/// Called by name from the ability button: the selected card's ability (the hero's when the hero
	/// is selected).
	/// </summary>
	private void AbilityButtonPressed() {
		if (_selectedCard != null && UseAbility(_selectedCard)) {
			DeselectAll();
		}
	}

	/// <summary>
	/// Called by name from the local hero's button: the hero is selected for its ability.
	/// </summary>
	private void HeroButtonPressed() {
		if (UIMode == UI_MODE.GAME_OVER) {
			return;
		}
		_idleTime = 0f;
		DeselectAll();
		_selectedCard = HeroCard;
		ChangeUIMode(UI_MODE.HERO_SELECTION);
	}

	/// <summary>
	/// Called by name from the end turn button.
	/// </summary>
	private void EndTurnPressed() {
		if (_game.PlayerIDWithTurn != _game.LocalPlayerID || UIMode == UI_MODE.GAME_OVER) {
			return;
		}
		DeselectAll();
		PlayController.Instance.EndTurn(_game.LocalPlayerID);
	}

	/// <summary>
	/// Called by name from the pause button.
	/// </summary>
	private void PausePressed() {
		MenuHandler menuHandler = FindObjectOfType(typeof(MenuHandler)) as MenuHandler;
		menuHandler.InitializeState(MenuHandler.GAMEMENU_STATES.PAUSEMENU);
		isPauseMenuOpen = true;
	}

	private bool TargetsNodes() {
		return UIMode == UI_MODE.SACRIFICE_ADJ_EMPTY_NODE_SELECTION
			|| AbilityCard.Ability.GetTargetingType() == Ability.TargetingType.Node;
	}

	private bool UseAbilityOn(Node node) {
		if (PlayController.Instance.ActivateAbilityWithTargetNode(_game.LocalPlayerID, AbilityCard, node)) {
			DeselectAll();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The sacrifice chosen, the ability is used again: it resolves, or waits for its target.
	/// </summary>
	private bool ChooseSacrifice(Creature creature) {
		Card card = AbilityCard;
		card.Ability.chosenSacrifice = creature;
		if (!Customization.ValidateAbilitySacrifice(_game, card)) {
			card.Ability.chosenSacrifice = null;
			return false;
		}
		AbilityCard = null;
		if (PlayController.Instance.ActivateAbility(_game.LocalPlayerID, card)) {
			DeselectAll();
		}
		return true;
	}

	private void HandleTargetingRequired(Card card) {
		if (card.Owner != _game.LocalPlayerID) {
			return;
		}
		AbilityCard = card;
		ChangeUIMode(ModeForTarget(card.Ability.targetType));
	}

	private void HandleSacrificeRequired(Card card) {
		if (card.Owner != _game.LocalPlayerID) {
			return;
		}
		AbilityCard = card;
		ChangeUIMode(UI_MODE.SACRIFICE_SELECTION);
	}

	private static UI_MODE ModeForTarget(Ability.TARGET target) {
		switch (target) {
			case Ability.TARGET.ENEMY_CREATURE:
				return UI_MODE.ENEMY_CREATURE_SELECTION;
			case Ability.TARGET.FRIENDLY_CREATURE:
				return UI_MODE.FRIENDLY_CREATURE_SELECTION;
			case Ability.TARGET.SINGLE_ADJACENT_ENEMY:
				return UI_MODE.ADJACENT_ENEMY_SELECTION;
			case Ability.TARGET.SINGLE_ADJACENT_FRIENDLY:
				return UI_MODE.ADJACENT_FRIENDLY_SELECTION;
			case Ability.TARGET.ANY_ADJACENT_UNIT:
				return UI_MODE.ANY_ADJACENT_SELECTION;
			case Ability.TARGET.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION:
				return UI_MODE.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION;
			case Ability.TARGET.SINGLE_SACRIFICE_ADJACENT_NODE:
				return UI_MODE.SACRIFICE_ADJ_EMPTY_NODE_SELECTION;
			case Ability.TARGET.NEUTRAL_NODE:
				return UI_MODE.NEUTRAL_NODE_SELECTION;
			case Ability.TARGET.FRIENDLY_NODE:
				return UI_MODE.FRIENDLY_NODE_SELECTION;
			case Ability.TARGET.ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD:
				return UI_MODE.ALL_FRIENDLY_NODES_SELECTION;
			case Ability.TARGET.ANY_ADJACENT_NODE:
				return UI_MODE.ADJACENT_EMPTY_NODE;
			case Ability.TARGET.ADJACENT_NODE_OR_ENEMY_CREATURE:
				return UI_MODE.ADJACENT_NODE_OR_ENEMY_CREATURE;
			case Ability.TARGET.ADJACENT_NODE_OR_ANY_CREATURE:
				return UI_MODE.ADJACENT_NODE_OR_ANY_CREATURE;
			case Ability.TARGET.ENEMY_NODE:
			case Ability.TARGET.ANY_NODE:
				return UI_MODE.ANY_NODE_SELECTION;
			default:
				return UI_MODE.ANY_CREATURE_SELECTION;
		}
	}

	/// <summary>
	/// The zoom view follows the mode change.
	/// </summary>
	public void ShowZoomedViewOf(Card card) {
		ZoomedCard = card;
		ChangeUIMode(UI_MODE.ZOOMED_CARD_VIEW);
	}

	public void ShowZoomedViewOfNonBatched(Card card) {
		ZoomedCard = card;
		ChangeUIMode(UI_MODE.ZOOMED_CARD_VIEW_NON_BATCHED);
	}

	/// <summary>
	/// An ended match stays over (the zoom view goes back when the game ends).
	/// </summary>
	public void ReturnToPreviousMode() {
		if (UIMode != UI_MODE.GAME_OVER) {
			ChangeUIMode(_previousMode);
		}
	}

	public void Forfeit() {
		PlayController.Instance.Forfeit(_game.LocalPlayerID);
	}

	public void ResetIdleTimer() {
		_idleTime = 0f;
	}

	/// <summary>
	/// abilityEventsOnly: the AI takes the ability events off while it searches (its game copies
	/// must not reach the board) and gives them back; false also covers the game's own events.
	/// </summary>
	public void RegisterEventHandlers(bool abilityEventsOnly) {
		if (!_abilityHandlersRegistered) {
			Ability.TargetingRequiredEvent += HandleTargetingRequired;
			Ability.SacrificeRequiredEvent += HandleSacrificeRequired;
			_abilityHandlersRegistered = true;
		}
		if (!abilityEventsOnly && !_handlersRegistered) {
			_game.GameStarting += HandleGameStarting;
			_game.TurnChangedEvent += HandleTurnChanged;
			_game.GameOverEvent += HandleGameOver;
			_game.PlayController.FightStartingEvent += HandleFightStarting;
			Customization.FightEvent += HandleFightOver;
			_game.LocalPlayer.DrewCardFromDeckEvent += HandleDrewCard;
			_handlersRegistered = true;
		}
	}

	public void UnregisterEventHandlers(bool abilityEventsOnly) {
		if (_abilityHandlersRegistered) {
			Ability.TargetingRequiredEvent -= HandleTargetingRequired;
			Ability.SacrificeRequiredEvent -= HandleSacrificeRequired;
			_abilityHandlersRegistered = false;
		}
		if (!abilityEventsOnly && _handlersRegistered) {
			_game.GameStarting -= HandleGameStarting;
			_game.TurnChangedEvent -= HandleTurnChanged;
			_game.GameOverEvent -= HandleGameOver;
			_game.PlayController.FightStartingEvent -= HandleFightStarting;
			Customization.FightEvent -= HandleFightOver;
			_game.LocalPlayer.DrewCardFromDeckEvent -= HandleDrewCard;
			_handlersRegistered = false;
		}
	}

	/// <summary>
	/// The AI's search leaves the ability events off; the local player's turn needs them.
	/// </summary>
	private void HandleTurnChanged(Player.PLAYER_ID player) {
		_idleTime = 0f;
		DeselectAll();
		if (player == _game.LocalPlayerID) {
			RegisterEventHandlers(true);
		}
	}

	private void HandleFightStarting() {
		OngoingFight = true;
	}

	/// <summary>
	/// A fight is over when the engine has resolved it (FightOverEvent comes only when the
	/// attacker moves on).
	/// </summary>
	private void HandleFightOver(Creature attacker, Customization.FightEventHelper attackerDamage, Creature defender, Customization.FightEventHelper defenderDamage) {
		OngoingFight = false;
	}

	/// <summary>
	/// A drawn card has its view at once: the tutorial looks it up right after the draw.
	/// </summary>
	private void HandleDrewCard(Player.PLAYER_ID player, Card card) {
		SyncViews();
	}

	/// <summary>
	/// The result screen tells who won, why, and the XP the match gained (an online match's XP is
	/// counted here, a campaign match's by its scenario; the XP bar of the menu adds it up).
	/// </summary>
	private void HandleGameOver(Player.PLAYER_ID winner, Game.VictoryType victoryType) {
		OngoingFight = false;
		SyncViews();
		_selectedCard = null;
		AbilityCard = null;
		ChangeUIMode(UI_MODE.GAME_OVER);

		bool won = winner == _game.LocalPlayerID;
		if (_game.Type == Game.GameType.REMOTE) {
			XPManager.Instance.FinishedOnlineMatch(MainSupport.opponentLevel, won, victoryType);
		}
		else if (_game.Type == Game.GameType.FRIEND_MATCH) {
			XPManager.Instance.FinishedFriendMatch(MainSupport.opponentLevel, won, victoryType);
		}

		ResultScreen resultScreen = FindObjectOfType(typeof(ResultScreen)) as ResultScreen;
		if (resultScreen == null) {
			return;
		}
		int xp = XPManager.Instance.XPGained.HasValue ? XPManager.Instance.XPGained.Value : 0;
		bool levelUp = SPConfig.GetLevelWithXP(XPManager.Instance.Experience + xp) > XPManager.Instance.currentLevel;
		resultScreen.BringIn(won ? TXT_VICTORY : TXT_DEFEAT, ResultReason(victoryType), won, _game.Type == Game.GameType.LOCAL_AI,
			ConnectionManager.SessionId == -1, xp, levelUp);
	}

	private static int ResultReason(Game.VictoryType victoryType) {
		switch (victoryType) {
			case Game.VictoryType.Conquer:
				return TXT_CONQUERED;
			case Game.VictoryType.Domination:
				return TXT_DOMINATED;
			case Game.VictoryType.Forfeit:
				return TXT_FORFEITED;
			case Game.VictoryType.Time_Out:
				return TXT_TIMED_OUT;
			default:
				return TXT_CONNECTION_LOST;
		}
	}

	/// <summary>
	/// The tutorial moves on by itself after delay seconds, unless it has moved on meanwhile.
	/// </summary>
	public void DelayedForward(float delay) {
		StartCoroutine(DelayedForwardStart(delay, _game.TurnNumber, TutorialUIController.Instance.TurnPart));
	}

	private System.Collections.IEnumerator DelayedForwardStart(float delay, int turn, int turnPart) {
		yield return new WaitForSeconds(delay);
		if (TutorialManager.GameStarted && _game.TurnNumber == turn && TutorialUIController.Instance.TurnPart == turnPart) {
			TutorialUIController.Instance.GoForward();
		}
	}

	/// <summary>
	/// After delay seconds a tap on the tutorial click disabler moves the tutorial on.
	/// </summary>
	public void DelayedAllowInput(float delay) {
		StartCoroutine(DelayedAllowInputStart(delay));
	}

	private System.Collections.IEnumerator DelayedAllowInputStart(float delay) {
		yield return new WaitForSeconds(delay);
		TutorialUIController.Instance.DelayedAllowInput();
	}

	public void NextTutorialDelay() {
		if (continueTutorial) {
			continueTutorial = false;
			TutorialUIController.Instance.SetTutorialUI();
		}
	}

	/// <summary>
	/// Invoked by name from the tutorial click disabler.
	/// </summary>
	public void NextTutorialTurnPart() {
		if (AllowNextTutorial && TutorialUIController.WaitForUserInput) {
			AllowNextTutorial = false;
			TutorialUIController.Instance.SetTutorialUI();
		}
	}
}
