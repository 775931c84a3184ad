using UnityEngine;
using System;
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

	public bool AllowNextTutorial;
	public bool continueTutorial;
	public bool OngoingFight;
	public bool dontUpdate;
	public bool isPauseMenuOpen;
	public bool AllowCardSelection = true;

	private UI_MODE _previousMode = UI_MODE.STANDARD;
	private Card _selectedCard;

	public UI_MODE UIMode { get; private set; }
	public Card AbilityCard { get; private set; }
	public Card HeroCard { get; private set; }
	public Card ZoomedCard { get; private set; }

	private void Awake() {
		_instance = this;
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

	public void SelectCard(IfMainGameCard card) {
		throw new System.NotImplementedException();
	}

	public bool SelectNode(Node node) {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Clears the selection and the pending ability and goes back to the standard mode.
	/// </summary>
	public void DeselectAll() {
		_selectedCard = null;
		AbilityCard = null;
		if (SelectedCardChangedEvent != null) {
			SelectedCardChangedEvent(null);
		}
		ChangeUIMode(UI_MODE.STANDARD);
	}

	public bool PlayCreatureTo(Node node) {
		throw new System.NotImplementedException();
	}

	public bool UseAbility(Card card) {
		throw new System.NotImplementedException();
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

	public void ReturnToPreviousMode() {
		ChangeUIMode(_previousMode);
	}

	public void Forfeit() {
		throw new System.NotImplementedException();
	}

	public void ResetIdleTimer() {
		throw new System.NotImplementedException();
	}

	public void RegisterEventHandlers(bool aiTurn) {
		throw new System.NotImplementedException();
	}

	public void UnregisterEventHandlers(bool aiTurn) {
		throw new System.NotImplementedException();
	}

	public void DelayedForward(float delay) {
		throw new System.NotImplementedException();
	}

	public void DelayedAllowInput(float delay) {
		throw new System.NotImplementedException();
	}

	public void NextTutorialDelay() {
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Invoked by name from the tutorial click disabler.
	/// </summary>
	public void NextTutorialTurnPart() {
		throw new System.NotImplementedException();
	}
}
