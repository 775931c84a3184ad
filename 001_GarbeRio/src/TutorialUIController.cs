/*
 * Runs the in-match and shop tutorials as a step machine. SetTutorialUI undoes what the previous
 * step set up (arrows, covers, lifted objects, highlights), increments TurnPart, then runs the
 * script for the current tutorial, which switches on the game's TurnNumber and on TurnPart. The
 * constructor subscribes game and shop events, and their handlers call SetTutorialUI only when the
 * player does the action the waiting step asks for; a tap on the click disabler invokes
 * NextTutorialTurnPart on MainGameUIController or Shop instead. TurnChangedHandler zeroes
 * TurnPart, so every turn starts again at part 1. The singleton binds to a match or the shop
 * depending on the screen active when it is first read, and Release drops it so a later read binds
 * afresh.
 */
using UnityEngine;
using System.Collections.Generic;
using GarbeRio.GameEngine;
using System;

/// <summary>
/// A plain class reached through Instance. Besides its own scripts, it offers checks
/// (IsValidMovementTargetForCreature, CanDeployToNode, ValidateTarget) that narrow what the player
/// may do in scripted turns.
/// </summary>
public class TutorialUIController {

	/// <summary>
	/// Step counter within the current turn. SetTutorialUI increments it before dispatching and
	/// TurnChangedHandler sets it to 0, so the first step run in each turn is part 1.
	/// </summary>
	private int _turnPart;
	
	/// <summary>
	/// Far-off point used to park the click disabler, bird and background darkener when they should
	/// be neither seen nor hit.
	/// </summary>
	private Vector3 hiddenPosition = new Vector3(200, 200, 200);
	private TutorialBird _bird;
	private TutorialArrow _arrow;
	private TutorialArrowBig _arrowBig;
	private BlinkingText _blinkingText;
	/// <summary>
	/// Z given to SetupArrow for every arrow placed by the scripts.
	/// </summary>
	private float _zPos = -18.0f;
	/// <summary>
	/// How far addAndMoveObject shifts a lifted object toward negative z; ResetMovedGameObjects
	/// puts it back.
	/// </summary>
	private float _moveAmount = 12.0f;
	private ShopListItem _currentShopListItem;
	/// <summary>
	/// Last creature reported by UnitMovedToNode this turn, used to drop repeated reports for it;
	/// TurnChangedHandler clears it.
	/// </summary>
	private Creature previouslyMovedCreature;
	/// <summary>
	/// Set once the starter deck step has run, so later switches to the STARTER_DECKS sub-state do
	/// not advance the shop tutorial again.
	/// </summary>
	private bool starterDecksShown=false;
	/// <summary>
	/// Whether ValidateAbilityTarget has already lifted a target's mini card this turn;
	/// TurnChangedHandler clears it.
	/// </summary>
	private bool abilityHax = false;
	/// <summary>
	/// First card passed to SetFreeEliteCard. Part 11 of the collection tutorial shows its name, so
	/// it must be set before that part runs.
	/// </summary>
	private GarbeRio.GameEngine.Card freeEliteCard;
	/// <summary>
	/// Public flag. It is set at the ability-button steps and on every step of the AI starter
	/// match, and cleared by each in-match SetTutorialUI.
	/// </summary>
	public bool abilityButtonAnimate;
	private bool matchHandlers; // The match events were subscribed, so ReleaseHandlers removes them.
	/// <summary>
	/// Object name of the hand card the current step lifts. SelectedCardChangedHandler uses it to
	/// restore and re-lift that card; an empty string means no card is tracked.
	/// </summary>
	public string handCardHax = string.Empty;
	/// <summary>
	/// Faction found in collection part 3 and reused in the text of part 4; it is MYSTICS until
	/// then.
	/// </summary>
	private GarbeRio.GameEngine.GameConstants.Faction fac = GarbeRio.GameEngine.GameConstants.Faction.MYSTICS;
	/// <summary>
	/// Name of the last mini card passed to limitMovement with miniCard true; every in-match step
	/// clears it.
	/// </summary>
	public string limitedMiniCard = string.Empty;
	/// <summary>
	/// Groups of covers over the player and enemy bars. CoverAllInformation shows them all, and
	/// RemoveCover slides one group away.
	/// </summary>
	private enum COVERS { 
		FACTION, HERO_AND_ABILITY, RESOURCE, DOMINATION, DECK, DISCARD, END_TURN
	};
	/// <summary>
	/// Picks its mode from the screen active at the first read of Instance. In a running match it
	/// takes the match UI helpers and subscribes ten match events. On the shop screen it binds only
	/// the shop bird, blinking text and sub-state event, and the arrows stay null. On any other
	/// screen nothing is bound.
	/// </summary>
	private TutorialUIController() {
		if (TutorialManager.GameStarted) {
			matchHandlers = true;
			_bird = MainGameUIController.Instance.TutorialBird;
			_arrow = MainGameUIController.Instance.TutorialArrow;
			_arrowBig = MainGameUIController.Instance.TutorialArrowBig;
			_blinkingText = MainGameUIController.Instance.BlinkingText;
			Game.Instance.TurnChangedEvent += new Action<Player.PLAYER_ID>(TurnChangedHandler);
			Game.Instance.GameOverEvent += GameOverHandler;
			PlayController.Instance.PlayerDeployedCreatureToNodeEvent += new Action<Player.PLAYER_ID, Node>(PlayerDeployedUnitHandler);
			Customization.UnitMovedToNode += PlayerMovedUnitHandler;
			Ability.TargetingRequiredEvent += TargetingHandler;
			Ability.AbilityActivated += AbilityActivatedHandler;
			MainGameUIController.UIModeChanged += UIModeChangedHandler;
			MainGameUIController.Instance.SelectedCardChangedEvent += SelectedCardChangedHandler;
			IfMainGameCard.DragStopped += DragStoppedHandler;
			Card.CardDestroyedEvent += CardDestroyedHandler;

		} else if (StateMachine.currentState == STATES.ShopScreen) {
			_bird = Shop.Instance.TutorialBird;
			_blinkingText = Shop.Instance.BlinkingText;
			Shop.SubStateChangeEvent += new Action<Shop.SUB_STATE>(SubStateChangeHandler);
		}

	}

	
	~TutorialUIController() {
		ReleaseHandlers();
	}

	/// <summary>
	/// Detaches every handler the constructor added. In C#, removing a handler that is not attached
	/// leaves the event unchanged, so calls from endTutorialPart and then Release do nothing extra.
	/// The null checks skip singletons that are already gone at teardown.
	/// </summary>
	private void ReleaseHandlers() {
		if (matchHandlers) {
			if (Game.Instance != null) {
				// The new Action built here equals the one added in the constructor, because C#
				// compares delegates by target and method, so this removes that subscription.
				Game.Instance.TurnChangedEvent -= new Action<Player.PLAYER_ID>(TurnChangedHandler);
				Game.Instance.GameOverEvent -= GameOverHandler;
			}
			if (PlayController.Instance != null) {
				PlayController.Instance.PlayerDeployedCreatureToNodeEvent -= new Action<Player.PLAYER_ID, Node>(PlayerDeployedUnitHandler);
			}
			Customization.UnitMovedToNode -= PlayerMovedUnitHandler;
			Ability.TargetingRequiredEvent -= TargetingHandler;
			Ability.AbilityActivated -= AbilityActivatedHandler;
			MainGameUIController.UIModeChanged -= UIModeChangedHandler;
			if (MainGameUIController.Instance != null) {
				MainGameUIController.Instance.SelectedCardChangedEvent -= SelectedCardChangedHandler;
			}
			IfMainGameCard.DragStopped -= DragStoppedHandler;
			Card.CardDestroyedEvent -= CardDestroyedHandler;
		}
		if (StateMachine.currentState == STATES.ShopScreen) {
			Shop.SubStateChangeEvent -= new Action<Shop.SUB_STATE>(SubStateChangeHandler);
		}
	}
	
	
	
	private static TutorialUIController _instance;
	/// <summary>
	/// Created lazily on first read, and the constructor fixes its match or shop mode at that
	/// moment. A read on a new screen binds to that screen only after Release has cleared the old
	/// instance.
	/// </summary>
	public static TutorialUIController Instance {
		get {
			if (_instance == null) {
				_instance = new TutorialUIController();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Detaches handlers and drops the instance. The next Instance read builds a fresh controller
	/// with TurnPart 0 and empty per-tutorial state.
	/// </summary>
	public static void Release() {
		if (_instance != null) {
			_instance.ReleaseHandlers();
		}
		_instance = null;
		System.GC.Collect();
	}

	// ----- SHOW RESOURCES -----
	public static event Action ShowResourcesEvent = delegate {};
	
	
	//---------------------------------Highlighter methods start

	#region StarthighlightNodes
	public static event Action<GarbeRio.GameEngine.NodeStats.NODE_TYPE> StartNodeAnimationEvent = delegate(GarbeRio.GameEngine.NodeStats.NODE_TYPE a){};
	/// <summary>
	/// Paired with StartNodeAnimationEvent; StopNodeAnimations raises it for five node types at
	/// every in-match step. Both events start with empty delegates, so they can be raised with no
	/// subscriber.
	/// </summary>
	public static event Action<GarbeRio.GameEngine.NodeStats.NODE_TYPE> StopNodeAnimationEvent = delegate(GarbeRio.GameEngine.NodeStats.NODE_TYPE a){};
	#endregion
	
	#region StartFlashingEvents
	/// <summary>
	/// Stat counters asked to flash keep flashing until StopContinuousFlashing raises the stop
	/// event for four stats at the next in-match step.
	/// </summary>
	public static event Action<IfStatCounter.STATS> StartContinuousFlashingEvent = delegate(IfStatCounter.STATS a){};
	public static event Action<IfStatCounter.STATS> StopContinuousFlashingEvent = delegate(IfStatCounter.STATS a){};

	#endregion
	
	#region StartTutorialParticles
	/// <summary>
	/// Particle show and hide requests by type. TriggerShowTutorialParticles raises the show event
	/// for the callbacks queued on the delay helper.
	/// </summary>
	public static event Action<TutorialParticles.PARTICLE> ShowTutorialParticlesEvent = delegate(TutorialParticles.PARTICLE a){};
	public static event Action<TutorialParticles.PARTICLE> HideTutorialParticlesEvent = delegate(TutorialParticles.PARTICLE a){};
	#endregion
	
	//---------------------------------Highlighter methods end

	#region StartActions
	public static event Action<GameObject> ShowTargetingHighlightEvent = delegate(GameObject a){};

	//----- Highlighting on sell button ------
	public static event Action<bool> SellButtonHighlight;
	
	//----- Highlighting on upgrade button ------
	public static event Action<bool> UpgradeButtonHighlight;
	#endregion
	
	#region StartTurnPart
	/// <summary>
	/// Handlers read it through Instance to tell which step is waiting for the player's action.
	/// </summary>
	public int TurnPart {
		get {
			return _turnPart;
		}
		
		set {
			_turnPart = value;
		}
	}
	#endregion
	
	#region StartSetTutorialUI
	
	/// <summary>
	/// Advances the tutorial by one step. It first clears what the last step left on the active
	/// screen, then increments TurnPart, hides the click disabler and runs the script for the
	/// current tutorial, which reads the new TurnPart. A tutorial value with no case here still
	/// gets the cleanup and increment, but no new step. Several steps call this method again
	/// themselves, so one call can run more than one part.
	/// </summary>
	public void SetTutorialUI() {
		if (TutorialManager.GameStarted) {
			if (GameObject.Find("MainGameUIController") != null) {
				// Points the disabler's button at NextTutorialTurnPart on the match UI, so a tap
				// on it reaches that method.
				SetClickDisablerMethodToInvoke(GameObject.Find("MainGameUIController").GetComponent<MainGameUIController>(), "NextTutorialTurnPart");
			}
			if (_arrow != null) {
				_arrow.HideArrow();
			}
			if (_arrowBig != null) {
				_arrowBig.HideArrow();
			}
			if (_blinkingText != null) {
				_blinkingText.Stop();
			}
			MainGameUIController.Instance.AllowNextTutorial = true;
			MainGameUIController.Instance.continueTutorial = true;

			if (TutorialManager.Instance.IsOneOfTheFirstThreeTutorials) {
				MainGameUIController.Instance.TutorialClickDisabler.transform.position = new Vector3(0.0f, 0.0f, -1.5f);
			} else {
				MainGameUIController.Instance.TutorialClickDisabler.transform.position = hiddenPosition;
			}
			// Clears every highlight a step can leave: node animations, stat flashing, particles,
			// and lifted objects, which go back to their stored positions.
			StopNodeAnimations();
			StopContinuousFlashing();
			StopParticles(null);
			// This also parks the match click disabler, through enableMovement.
			ResetMovedGameObjects(null);

			//Remove all hax data relevant to game 1
			//--------------------------------------
			handCardHax = string.Empty;
			limitedMiniCard = string.Empty;
			abilityButtonAnimate = false;
			// Calls UnlockInput until blockInput reads false, so the step starts with input
			// unlocked however many locks were taken.
			while (UIManager.instance.blockInput) {
				UIManager.instance.UnlockInput(false);
			}
		} else if (StateMachine.currentState == STATES.ShopScreen) {
			if (GameObject.Find("Shop") != null) {
				SetClickDisablerMethodToInvoke(GameObject.Find("Shop").GetComponent<Shop>(), "NextTutorialTurnPart");
			}

			// TutorialUIController is now a wrapper for both Shop and MainGameUI so need to make sure that the blinking text is disabled
			if (_blinkingText != null) {
				_blinkingText.Stop();
			}
			// Puts the list item that the last shop step brought forward back at local z 0.
			if (_currentShopListItem != null) {
				Vector3 currentItemPos = _currentShopListItem.transform.localPosition;
				currentItemPos.z = 0.0f;
				_currentShopListItem.transform.localPosition = currentItemPos;
			}

			DeactivateBackground();

			if(_bird == null)
				_bird = Shop.Instance.TutorialBird;
		}

		// TurnPart is 0 after a turn change, so this makes the step about to run part 1.
		TurnPart++;

		// Also clears WaitForUserInput; any step that wants a tap sets the disabler up again.
		DeactivateClickDisabler();
		switch (TutorialManager.Instance.CurrentTutorial) {
		case TutorialManager.TutorialProgress.RULES_1:
			TutorialGame1();
			break;
		case TutorialManager.TutorialProgress.RULES_2:
			TutorialGame2();
			break;
		case TutorialManager.TutorialProgress.RULES_3:
			TutorialGame3();
			break;
		case TutorialManager.TutorialProgress.SHOP_STARTER:
			TutorialShopStarter();
			break;
		case TutorialManager.TutorialProgress.AI_STARTER:
			TutorialGame5();
			break;
		case TutorialManager.TutorialProgress.SHOP_BOOSTER:
			TutorialShopBooster();
			break;
		case TutorialManager.TutorialProgress.MY_COLLECTION:
			TutorialShopMyCollection();
			break;

		}
	}
	
	#endregion

	/// <summary>
	/// Detaches the match handlers before reporting completion and firing the TutorialGame state
	/// event, so no later match event can call this controller's steps.
	/// </summary>
	private void endTutorialPart() {
		ReleaseHandlers();
		TutorialManager.Instance.TutorialCompleted();
		StateMachine.Trigger(SM_EVENTS.TutorialGame);
	}
	
	
	// -------- BURNING TRAP ---------
	private void TutorialGame1() {
		switch (Game.Instance.TurnNumber) {
		// ----- TURN 1, START NEW TUTORIAL GAME 1 -----
		case 1:
			switch (TurnPart) {
			case 1:
				// Covers every bar element. Later steps uncover END_TURN (turn 1 part 5), DISCARD
				// (turn 2 part 4) and RESOURCE (turn 5 part 1).
				CoverAllInformation();
				ActivateForward(1.5f);
				_bird.SetupBird(Translations.GetString(1461), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(0.0f, 5.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 2:
				// Queues lifting the named hand card for 0.8 s later, after the draw below has put
				// it in the hand.
				limitMovement("Card70(Clone)", false);
				// Recorded so that a change of selected card restores and re-lifts this card.
				handCardHax = "Card70(Clone)";
				Game.Instance.PlayController.DrawCards(Game.Instance.PlayerIDWithTurn, 1, false, true);
				_arrowBig.ShowArrow(GameObject.Find("Card70(Clone)").transform, new Vector3(0.0f, -1.0f, -14.0f));			
				_bird.SetupBird(Translations.GetString(1461), Translations.GetString(1479), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 3:
				// After the deploy, the node holding the new mini card is lifted 0.2 s later.
				limitMovement("miniCard70(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, 0.7f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 4:
				ActivateForward(0.5f);
				break;
			case 5:
				RemoveCover(COVERS.END_TURN, true);
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_bird.SetupBird(Translations.GetString(1465), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		case 2: // ----- TURN 2 ------
			switch (TurnPart) {
			case 1:
				ActivateForward(0.5f);
				break;

			case 2:
				ActivateForward(1.7f);
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.CARD_POWER);
				_bird.SetupBird(Translations.GetString(1467), TutorialBird.BirdPosition.LEFT_UP);
				break;

			case 3:
				ActivateForward(1.3f);
				break;

			case 4:
				ActivateForward(1.3f);
				RemoveCover(COVERS.DISCARD, true);
				StartContinuousFlashingEvent(IfStatCounter.STATS.GRAVEYARD);
				_bird.SetupBird(Translations.GetString(1469), TutorialBird.BirdPosition.LEFT_UP);
				break;

			case 5:
				ActivateForward(0.5f);
				break;

			case 6:
				// Ends the opposing player's turn, hides the bubble and calls SetTutorialUI at
				// once instead of waiting for a tap.
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_bird.HideBubble();
				_instance.SetTutorialUI();
				break;
			}
			break;

		case 3: // ----- TURN 3 -----
			switch (TurnPart) {
			case 1:
				limitMovement("Card76(Clone)", false);
				handCardHax = "Card76(Clone)";
				// Applies a resource change built from (1, 0) to the local player before the card
				// is drawn.
				Game.Instance.LocalPlayer.ApplyPlayerEffect(Customization.CreateResourceChange(1, 0), Game.Instance.LocalPlayer, false);
				Game.Instance.PlayController.DrawCards(Game.Instance.PlayerIDWithTurn, 1, false, true);
				_arrowBig.ShowArrow(GameObject.Find("Card76(Clone)").transform, new Vector3(0.0f, -1.0f, -14.0f));
				_bird.SetupBird(Translations.GetString(1471), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 2:
				limitMovement("miniCard76(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, 0.7f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 3:
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_bird.SetupBird(Translations.GetString(1472), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// ----- TURN 4 ------
		case 4:
			switch (TurnPart) {
			// Parts 1 and 2 each call SetTutorialUI again, so entering at part 1 runs on to part 3
			// in the same call.
			case 1:
				SetTutorialUI();
				break;

			case 2:
				SetTutorialUI();
				break;
			
			case 3:
				TutorialOpponent.Instance.showTutorialText = true;
				ActivateForward(1.3f);
				break;

			case 4:
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_bird.HideBubble();
				_instance.SetTutorialUI();
				break;
			}
			break;
		
		// ----- TURN 5 ------
		case 5:
			switch (TurnPart) {
			case 1:
				// This event is raised without a null check; it starts with an empty delegate.
				ShowResourcesEvent();
				// Uncovers the resource counters, shows their particles half a second later, then
				// goes straight on to part 2.
				RemoveCover(COVERS.RESOURCE, true);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_RESOURCE, (TutorialCallback)TriggerShowTutorialParticles, 0.5f);			
				_instance.SetTutorialUI();
				break;
			case 2:
				// SetTutorialUI runs first, so part 3 runs nested and its setup comes before this
				// RESOURCES flash request.
				_instance.SetTutorialUI();
				StartContinuousFlashingEvent(IfStatCounter.STATS.RESOURCES);
				break;
			case 3:
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.HANDCARD_RESOURCE_HAX, (TutorialCallback)TriggerShowTutorialParticles, 0.5f);
				ActivateForward(3.0f);
				StartContinuousFlashingEvent(IfStatCounter.STATS.RESOURCES);
				_bird.SetupBird(Translations.GetString(1476), TutorialBird.BirdPosition.LEFT_UP);
				// Places the disabler at z -20.15 and allows input after the same 3 s as the
				// forward request above.
				ActivateClickDisabler(3.0f, -20.15f);			
				break;
			case 4:
				limitMovement("miniCard76(Clone)", true);
				HideTutorialParticlesEvent(TutorialParticles.PARTICLE.HANDCARD_RESOURCE_HAX);
				_arrow.SetupArrow(new Vector3(0.0f, 5.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				_bird.SetupBird(Translations.GetString(1477), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 5:
				// Victory step: the disabler comes up, the stronghold is animated and the victory
				// bird appears after 0.8 s. The next part ends the tutorial.
				ActivateClickDisabler(0.5f, -20.15f);
				StartNodeAnimationEvent(NodeStats.NODE_TYPE.STRONGHOLD);
				TutorialDelayHelper.Instance.DelayedShowVictoryBird(Translations.GetString(1478), Translations.GetString(1589), true, 0.8f);
				break;
			case 6:
				endTutorialPart();
				TutorialDelayHelper.Instance.DelayedSetupBlinkingText(0.5f, Translations.GetString(1589), true);
				break;
			}
			break;

		// Turns with no script only raise the click disabler, with input allowed after 1 s.
		default:
			ActivateClickDisabler(1.0f, -20.15f);
			break;
		}
	}
	
	// --------------- TRAITOR'S KISS ----------
	private void TutorialGame2() {
		switch (Game.Instance.TurnNumber) {
		// ----- TURN 1 -----
		case 1:
			switch (TurnPart) {
			case 1:
				// Uncovers only RESOURCE, DISCARD and END_TURN, with no animation. FACTION,
				// HERO_AND_ABILITY, DOMINATION and DECK stay covered until turn 5 part 4 uncovers
				// HERO_AND_ABILITY.
				CoverAllInformation();
				RemoveCover(COVERS.RESOURCE, false);
				RemoveCover(COVERS.DISCARD, false);
				RemoveCover(COVERS.END_TURN, false);
				ActivateForward(0.5f);
				ActivateClickDisabler(0.5f, -20.15f);
				StartContinuousFlashingEvent(IfStatCounter.STATS.RESOURCES);
				_bird.SetupBird(Translations.GetString(1484), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 2:
				limitMovement("Card17(Clone)", false);
				handCardHax = "Card17(Clone)";
				Game.Instance.PlayController.DrawCards(Game.Instance.PlayerIDWithTurn, 1, false, true);
				TriggerShowTutorialParticles(TutorialParticles.PARTICLE.NODE_STRONGHOLD);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.HANDCARD_RESOURCE_HAX, (TutorialCallback)TriggerShowTutorialParticles, 0.5f);
				_arrowBig.ShowArrow(GameObject.Find("Card17(Clone)").transform, new Vector3(0.0f, -6.0f, -14.0f));
				break;
			case 3:
				limitMovement("miniCard17(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, -3.8f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 4:
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// ------ TURN 2 ------
		case 2:
			switch (TurnPart) {
			case 1:
				TutorialOpponent.Instance.showTutorialText = false;
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_instance.SetTutorialUI();
				break;
			}
			break;
		// ------- TURN 3 -------
		case 3:
			switch (TurnPart) {
			case 1:
				limitMovement("miniCard17(Clone)", true);
				_arrow.SetupArrow(new Vector3(-1.5f, -1.0f, _zPos), TutorialArrow.ArrowDirection.LEFT);
				_bird.SetupBird(Translations.GetString(1487), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 2:
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				StartNodeAnimationEvent(NodeStats.NODE_TYPE.RESOURCE_1);
				TriggerShowTutorialParticles(TutorialParticles.PARTICLE.NODE_STRONGHOLD);
				TriggerShowTutorialParticles(TutorialParticles.PARTICLE.NODE_RESOURCE);
				_bird.SetupBird(Translations.GetString(1488), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// ------- TURN 4 -------
		case 4:
			switch (TurnPart) {
			case 1:
				TutorialOpponent.Instance.showTutorialText = false;
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_instance.SetTutorialUI();
				break;
			}
			break;
		// ------- TURN 5 -------
		case 5:
			switch (TurnPart) {
			case 1:
				limitMovement("Card15(Clone)", false);
				handCardHax = "Card15(Clone)";
				_arrowBig.ShowArrow(GameObject.Find("Card15(Clone)").transform, new Vector3(0.0f, -6.0f, -14.0f));
				_bird.SetupBird(Translations.GetString(1489), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 2:
				limitMovement("miniCard15(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, -4.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 3:
				limitMovement("miniCard15(Clone)", true);
				_arrow.SetupArrow(new Vector3(3.2f, -1.0f, _zPos), TutorialArrow.ArrowDirection.LEFT);
				_bird.SetupBird(Translations.GetString(1490), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 4:
				// Lifts the ability button and flags its animation. TargetingHandler moves on to
				// part 5 when targeting starts, and AbilityActivatedHandler to part 6 when the
				// ability fires.
				limitMovement("Ability-button", false);
				abilityButtonAnimate = true;
				RemoveCover(COVERS.HERO_AND_ABILITY, true);
				_arrow.SetupArrow(new Vector3(-6.5f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				_bird.SetupBird(Translations.GetString(1491), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 5:
				_arrow.SetupArrow(new Vector3(0.0f, 1.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				_bird.SetupBird(null, Translations.GetString(1613), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 6:
				limitMovement("miniCard17(Clone)", true);
				_arrow.SetupArrow(new Vector3(-4.7f, 0.8f, _zPos), TutorialArrow.ArrowDirection.UP);
				_bird.SetupBird(Translations.GetString(1492), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 7:
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				StartNodeAnimationEvent(NodeStats.NODE_TYPE.DEPLOY);
				_bird.SetupBird(Translations.GetString(1493), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// -------- TURN 6 ---------
		case 6:
			switch (TurnPart) {
			case 1:
				ActivateForward(2.75f);
				_bird.SetupBird(Translations.GetString(1494), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 2:
				// A null name makes the delayed limitMovement(object) return at its type check, so
				// the only effect is placing the disabler at z -1.5.
				limitMovement(null, false);
				TutorialOpponent.Instance.showTutorialText = false;
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_instance.SetTutorialUI();
				break;
			}
			break;
		// --------- TURN 7 --------
		case 7:
			switch (TurnPart) {
			case 1:
				limitMovement("Card10(Clone)", false);
				handCardHax = "Card10(Clone)";
				Game.Instance.PlayController.DrawCards(Game.Instance.PlayerIDWithTurn, 1, false, true);
				_arrowBig.ShowArrow(GameObject.Find("Card10(Clone)").transform, new Vector3(-4.8f, 3.8f, -14.0f));
				_bird.SetupBird(Translations.GetString(1495), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 2:
				limitMovement("miniCard10(Clone)", true);
				_bird.HideBubble();
				_arrow.SetupArrow(new Vector3(-2.7f, 3.8f, _zPos), TutorialArrow.ArrowDirection.RIGHT);
				break;
			case 3:
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// --------- TURN 8 ---------
		case 8:
			switch (TurnPart) {
			case 1:
				ActivateForward(0.5f);
				break;
			case 2:
				TutorialOpponent.Instance.showTutorialText = false;
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_instance.SetTutorialUI();
				break;
			}
			break;
		// --------- TURN 9 ---------
		case 9:
			switch (TurnPart) {
			case 1:
				limitMovement("Card59(Clone)", false);
				handCardHax = "Card59(Clone)";
				Game.Instance.PlayController.DrawCards(Game.Instance.PlayerIDWithTurn, 1, false, true);
				_bird.SetupBird(Translations.GetString(1497), TutorialBird.BirdPosition.LEFT_UP);
				_arrowBig.ShowArrow(GameObject.Find("Card59(Clone)").transform, new Vector3(0.0f, 3.8f, -14.0f));
				break;
			case 2:
				// Reached from TargetingHandler once the card asks for a target. It records the
				// same hand card again and points at it again; AbilityActivatedHandler then moves
				// on to part 3.
				handCardHax = "Card59(Clone)";
				_arrowBig.ShowArrow(GameObject.Find("Card59(Clone)").transform, new Vector3(0.0f, 3.8f, -14.0f));
				break;
			case 3:
				limitMovement("miniCard10(Clone)", true);
				Game.Instance.LocalPlayer.ApplyPlayerEffect(Customization.CreateResourceChange(1, 0), Game.Instance.LocalPlayer, false);
				_arrow.SetupArrow(new Vector3(0.0f, 5.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				_bird.SetupBird(Translations.GetString(1498), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 4:
				_bird.HideBubble();
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// --------- TURN 10 ---------
		case 10:
			switch (TurnPart) {
			case 1:
				TutorialOpponent.Instance.showTutorialText = false;
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_instance.SetTutorialUI();
				break;
			}
			break;
		// -------- TURN 11 ---------
		case 11:
			switch (TurnPart) {
			case 1:
				// Goes straight on, so turn 11's first real step is part 2.
				_instance.SetTutorialUI();
				break;
			case 2:
				limitMovement("miniCard10(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, 10.4f, _zPos), TutorialArrow.ArrowDirection.UP);
				_bird.SetupBird(Translations.GetString(1500), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 3:
				ActivateClickDisabler(0.5f, -20.15f);
				StartNodeAnimationEvent(NodeStats.NODE_TYPE.STRONGHOLD);
				TutorialDelayHelper.Instance.DelayedShowVictoryBird(Translations.GetString(1501), Translations.GetString(1589), true, 0.8f);
				break;
			case 4:
				endTutorialPart();
				TutorialDelayHelper.Instance.DelayedSetupBlinkingText(0.5f, Translations.GetString(1589), true);
				break;
			}
			break;
		default:
			ActivateClickDisabler(1.0f, -20.15f);
			break;
		}
	}
	
	// --------------- AMBUSH -------------
	private void TutorialGame3() {
		switch (Game.Instance.TurnNumber) {
		// ------- TURN 1 -------
		case 1:
			switch (TurnPart) {
			case 1:
				ActivateClickDisabler(0.1f, -20.15f);
				// Leaves only DOMINATION and DECK covered. HERO_AND_ABILITY slides away with
				// animation; the other covers jump away.
				CoverAllInformation();
				RemoveCover(COVERS.DISCARD, false);
				RemoveCover(COVERS.RESOURCE, false);
				RemoveCover(COVERS.END_TURN, false);
				RemoveCover(COVERS.FACTION, false);
				RemoveCover(COVERS.HERO_AND_ABILITY, true);
				ActivateForward(0.1f);
				break;
			case 2:
				ActivateClickDisabler(2.5f, -20.15f);
				// Draws two cards here; parts 3 and 5 then lift them one at a time.
				Game.Instance.PlayController.DrawCards(Game.Instance.PlayerIDWithTurn, 2, false, true);
				_bird.SetupBird(Translations.GetString(1966), TutorialBird.BirdPosition.LEFT_UP);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.2f);
				ActivateForward(2.5f);
				break;
			case 3:
				limitMovement("Card28(Clone)", false);
				handCardHax = "Card28(Clone)";
				ShowTargetingHighlightEvent(GameObject.Find("Card28(Clone)"));
				_bird.SetupBird(Translations.GetString(1967), Translations.GetString(1968), TutorialBird.BirdPosition.LEFT_UP);
				_arrowBig.ShowArrow(GameObject.Find("Card28(Clone)").transform, new Vector3(0.0f, -6.0f, -14.0f));
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_GREY_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.1f);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.HERO_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.1f);
				break;
			case 4:
				limitMovement("miniCard28(Clone)", true);
				_bird.SetupBird(Translations.GetString(1968), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(0.0f, -4.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.3f);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_GREY_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.3f);
				break;
			case 5:
				limitMovement("Card27(Clone)", false);
				handCardHax = "Card27(Clone)";
				ShowTargetingHighlightEvent(GameObject.Find("Card27(Clone)"));
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.3f);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_GREY_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.3f);
				_arrowBig.ShowArrow(GameObject.Find("Card27(Clone)").transform, new Vector3(0.0f, -6.0f, -14.0f));
				break;
			case 6:
				_bird.HideBubble();
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f , _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// -------- TURN 2 --------
		case 2:
			switch (TurnPart) {
			case 1:
				ActivateForward(0.0f);
				break;
			case 2:
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_bird.HideBubble();
				_instance.SetTutorialUI();
				break;
			}
			break;
		// -------- TURN 3 --------
		case 3:
			switch (TurnPart) {
			case 1:
				limitMovement("miniCard28(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, 0.5f, _zPos), TutorialArrow.ArrowDirection.UP);
				_bird.SetupBird(Translations.GetString(1529), TutorialBird.BirdPosition.LEFT_UP);
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.HANDCARD_LOYALTY, (TutorialCallback)TriggerShowTutorialParticles, 0.5f);
				break;
			case 2:
				_bird.HideBubble();
				limitMovement("miniCard27(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, -4.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 3:
				_bird.HideBubble();
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f , _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// -------- TURN 4 --------
		case 4:
			switch (TurnPart) {
			case 1:
				TutorialOpponent.Instance.showTutorialText = false;
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_instance.SetTutorialUI();
				break;
			}
			break;
		// -------- TURN 5 --------
		case 5:
			switch (TurnPart) {
			case 1:
				// Part 1 waits on UIModeChangedHandler, which at this turn and part moves on at
				// any mode change. Parts 2 and 3 wait on TargetingHandler and
				// AbilityActivatedHandler.
				limitMovement("Hero-button", false);
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.HERO_BUTTON);
				_bird.SetupBird(Translations.GetString(1969), Translations.GetString(1624), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(-6.5f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			case 2:
				limitMovement("Ability-button", false);
				abilityButtonAnimate = true;
				_arrow.SetupArrow(new Vector3(-6.5f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				_bird.SetupBird(null, Translations.GetString(1612), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 3:
				_arrow.SetupArrow(new Vector3(3.2f, 8.6f, _zPos), TutorialArrow.ArrowDirection.LEFT);
				_bird.SetupBird(null, Translations.GetString(1613), TutorialBird.BirdPosition.LEFT_UP);
				break;
			case 4:
				ActivateClickDisabler(0.1f, -20.15f);
				_bird.SetupBird(Translations.GetString(1531), TutorialBird.BirdPosition.LEFT_UP);
				ActivateForward(0.1f);
				break;
			case 5:
				limitMovement("miniCard28(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, 5.6f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 6:
				limitMovement("miniCard27(Clone)", true);
				_arrow.SetupArrow(new Vector3(0.0f, 1.2f, _zPos), TutorialArrow.ArrowDirection.UP);
				_bird.HideBubble();
				break;
			case 7:
				ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
				_arrow.SetupArrow(new Vector3(11.8f, -7.0f, _zPos), TutorialArrow.ArrowDirection.DOWN);
				break;
			}
			break;
		// -------- TURN 6 -------
		case 6:
			switch (TurnPart) {
			case 1:
				_bird.HideBubble();
				TutorialOpponent.Instance.showTutorialText = false;
				PlayController.Instance.EndTurn(Game.Instance.OpposingPlayer.PlayerID);
				_instance.SetTutorialUI();
				break;
			}
			break;
		// --------- TURN 7 -------
		case 7:
			switch (TurnPart) {
			case 1:
				limitMovement("miniCard28(Clone)", true);
				_bird.SetupBird(Translations.GetString(1682), TutorialBird.BirdPosition.LEFT_UP);
				_arrow.SetupArrow(new Vector3(0.0f, 10.4f, _zPos), TutorialArrow.ArrowDirection.UP);
				break;
			case 2:
				ActivateClickDisabler(0.5f, -20.15f);
				StartNodeAnimationEvent(NodeStats.NODE_TYPE.STRONGHOLD);
				TutorialDelayHelper.Instance.DelayedShowVictoryBird(Translations.GetString(1535), Translations.GetString(1589), true, 0.8f);
				break;
			case 3:
				endTutorialPart();
				TutorialDelayHelper.Instance.DelayedSetupBlinkingText(0.5f, Translations.GetString(1589), true);
				break;
			}
			break;
		default:
			ActivateClickDisabler(1.0f, -20.15f);
			break;
		}
	}
	
	// -----------------------------
	private void TutorialShopStarter() {
		switch(TurnPart) {
		case 1:
			_currentShopListItem = Shop.Instance.GetShopListItem(Shop.SUB_STATE.STARTER_DECKS);
			// Keeps SubStateChangeHandler from advancing again on later STARTER_DECKS changes.
			starterDecksShown = true;
			// Toggles the item's local z between 0 and -8; an item at 0 ends at -8.
			RepositionCurrentShopListItem();
			ScrollShopList(0f);
			UnityEngine.Object.FindObjectOfType<ShopInfluenceCounter>().Hide();
			Shop.Instance.DisableNetherItems();
			this._bird.transform.position = hiddenPosition;
			break;
		case 2:
			ReleaseHandlers();
			TutorialManager.Instance.TutorialCompleted();
			StateMachine.Trigger(SM_EVENTS.TutorialScreen);
			break;
		}
	}
	
	// ---------------------------
	List<string> birdTexts;
	#region StartTutorial5
	/// <summary>
	/// The AI starter match has one scripted step, at turn 1 part 1. Every later call only checks
	/// the ending and failure flags, so the next SetTutorialUI after Tutorial5Ending or
	/// Tutorial5Failed either ends the tutorial or fires the TutorialGame state event.
	/// </summary>
	private void TutorialGame5() {
		if(birdTexts == null)
			birdTexts = new List<string>();
		abilityButtonAnimate = true;
		
		switch (Game.Instance.TurnNumber) {
		case 1:
			switch (TurnPart) {
			case 1:
				birdTexts.Clear();
				// Clears the record of which card traits were explained, so a replayed match
				// explains them again.
				tutorialFiveIsEnding = false;
				slow = false;
				fast = false;
				tough = false;
				stamina = false;
				domination1 = false;		
				// The opening message hides itself after 10 s through hideBird(object), which then
				// clears the one-entry buffer.
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1537), TutorialBird.BirdPosition.LEFT_UP);
				birdTexts.Add(Translations.GetString(1537));
				break;
			}
			break;
		}
		if (tutorialFiveIsEnding) {
			endTutorialPart();
		} else if (tut5failed) {
			// Cleared before the state event, so a later step does not fire it a second time.
			tut5failed = false;
			StateMachine.Trigger(SM_EVENTS.TutorialGame);
		}
	}
	
	
	private bool tut5failed = false;
	/// <summary>
	/// Detaches the match handlers, marks the failure for TutorialGame5, raises the disabler and
	/// shows the bird with string 1591 after 0.8 s. It then unlocks input until blockInput reads
	/// false.
	/// </summary>
	public void Tutorial5Failed() {
		ReleaseHandlers();
		tut5failed = true;
		ActivateClickDisabler(0.5f, -20.15f);
		TutorialDelayHelper.Instance.DelayedShowVictoryBird(Translations.GetString(1591), true, 0.8f);
		while (UIManager.instance.blockInput) {
			UIManager.instance.UnlockInput(false);
		}
	}
	
	private bool tutorialFiveIsEnding = false;
	/// <summary>
	/// If any of the four traits was never explained, the victory text lists the missing ones and
	/// the stat panel shows them, and TutorialGame5 ends the tutorial on the next step. Otherwise
	/// the tutorial ends now. Example: with fast and tough already seen, the text is string 1542, a
	/// blank line, string 1539, a blank line, then string 1541.
	/// </summary>
	public void Tutorial5Ending() {
		if (!fast || !slow || !tough || !stamina) {
			string victoryText =
				Translations.GetString(1542) + 
				(fast ? string.Empty : "\n\n" + Translations.GetString(1538)) + 
				(slow ? string.Empty : "\n\n" + Translations.GetString(1539)) + 
				(tough ? string.Empty : "\n\n" + Translations.GetString(1540)) + 
				(stamina ? string.Empty : "\n\n" + Translations.GetString(1541));
			tutorialFiveIsEnding = true;
			
			ActivateClickDisabler(0.5f, -20.15f);		
			TutorialDelayHelper.Instance.DelayedShowVictoryBird(victoryText, Translations.GetString(1589), true, 0.8f);
			// Fetched here because tutorial5CardInfo may not have run yet in this match.
			if(tutorialCardStats == null)
				tutorialCardStats = MainGameUIController.Instance.TutorialCardstats;
			tutorialCardStats.transform.position = Vector3.zero;
			tutorialCardStats.DelayedShowStatsAtEnd(!fast, !slow, !tough, !stamina, 0.8f);
			
		} else {
			endTutorialPart();
		}
	}
	/// <summary>
	/// Joins the buffer with blank lines between entries, so [A, B] gives "A\n\nB". bString starts
	/// as null, and C# string concatenation treats null as empty, so the first entry gets no
	/// leading separator.
	/// </summary>
	private void displayBirdBuffer() {
		string bString = null;
		for (int i = 0; i < birdTexts.Count; i++) {
			bString = bString + (i > 0 ? "\n\n" : string.Empty) + birdTexts[i];
		}
		if(_bird == null)
			_bird = MainGameUIController.Instance.TutorialBird;
		_bird.SetupBird(bString, TutorialBird.BirdPosition.LEFT_UP);
	}
	
	/// <summary>
	/// Parks the bird and leaves the buffer as it is.
	/// </summary>
	public void hideBird() {
		_bird.transform.position = hiddenPosition;
	}
	
	/// <summary>
	/// Timer callback, called 10 s after a message. It parks the bird, then either drops the oldest
	/// entry and shows what is left, or clears the last entry. Example: after DominationPart2 the
	/// buffer is [1533, 1532], so 1532 is dropped and 1533 is shown again.
	/// </summary>
	public void hideBird(object param) {
		_bird.transform.position = hiddenPosition;
		if (birdTexts.Count>1) {
			birdTexts.RemoveAt(birdTexts.Count-1);
			displayBirdBuffer();
		} else { 
			birdTexts.Clear();
		}
	}
	
	/// <summary>
	/// Puts string 1533 in front of the buffer and shows both messages, with its own 10 s hide
	/// timer.
	/// </summary>
	public void DominationPart2() {
		birdTexts.Insert(0, Translations.GetString(1533));
		TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
		displayBirdBuffer();
	}
	
	/// <summary>
	/// Explains at most one card trait per event, and only while no message is shown, since any
	/// entry in the buffer makes it return at once. Branches are tried in this order: fast, slow,
	/// toughness, stamina, card class 13, then the first P1 domination. Each is explained once per
	/// match through its flag. The ability handler passes a null node, so only the cardClass tests
	/// can match then; the deploy and move handlers pass cardClass 0.
	/// </summary>
	private void tutorial5CardInfo(Player.PLAYER_ID playerID, Node node, int cardClass) {
		if(birdTexts.Count>=1) {
			return;
		}
		if(tutorialCardStats == null)
			tutorialCardStats = MainGameUIController.Instance.TutorialCardstats;
		if(birdTexts == null)
			birdTexts = new List<string>();
		bool flag=true;
		// A card class of 79 counts as fast even without a node.
		if ((node!=null && ((CreatureStats)node.Card.GetActiveStats()).actsFirstWhenAttacking==true || cardClass==79) && !fast) {
			fast = true;
			birdTexts.Insert(0, Translations.GetString(1538));
			TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_FASTATK, (TutorialCallback)TriggerShowTutorialParticles, 2.5f);
			// Particles appear 2.5 s in and are cleared at 6 s, while the stat panel stays for 10
			// s.
			TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(StopParticles), 6.0f);
			tutorialCardStats.ShowFastAttack(10.0f);
		} else if (node!=null && ((CreatureStats)node.Card.GetActiveStats()).actsLastWhenAttacking==true && !slow) {
			slow = true;
			birdTexts.Insert(0, Translations.GetString(1539));
			TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_SLOWATK, (TutorialCallback)TriggerShowTutorialParticles, 2.5f);
			TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(StopParticles), 6.0f);
			tutorialCardStats.ShowSlowAttack(10.0f);
		} else if (node!=null && ((CreatureStats)node.Card.GetActiveStats()).toughness>0 && !tough) {
			tough = true;
			birdTexts.Insert(0, Translations.GetString(1540));
			TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_TOUGHNESS, (TutorialCallback)TriggerShowTutorialParticles, 2.5f);
			TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(StopParticles), 6.0f);
			tutorialCardStats.ShowTougness(10.0f);
		} else if (node!=null && ((CreatureStats)node.Card.GetActiveStats()).stamina>0 && !stamina) {
			stamina = true;
			birdTexts.Insert(0, Translations.GetString(1541));
			tutorialCardStats.ShowStamina(10.0f);
		} else if (cardClass==13 && (!stamina || !tough)) {
			if (!stamina) {
				birdTexts.Insert(0, Translations.GetString(1541));
				tutorialCardStats.ShowStamina(10.0f);
				stamina = true;
			} else if (!tough) {
				birdTexts.Insert(0, Translations.GetString(1540));
				TutorialDelayHelper.Instance.DelayedEvent(TutorialParticles.PARTICLE.CARD_TOUGHNESS, (TutorialCallback)TriggerShowTutorialParticles, 2.5f);
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(StopParticles), 6.0f);
				tutorialCardStats.ShowTougness(10.0f);
				tough = true;
			}
		} else if (!domination1 && playerID == Player.PLAYER_ID.P1) {
			domination1 = true;
			birdTexts.Insert(0, Translations.GetString(1532));
			TutorialDelayHelper.Instance.DelayedShowDominationPart2();
			StartContinuousFlashingEvent(IfStatCounter.STATS.DOMINATION);
			ActivateForward(10.0f);
		} else {
			flag = false;
		}
		// Every branch that explained something shows the buffer and starts a 10 s hide timer; an
		// event that matches nothing leaves the bubble as it was.
		if (flag) {
			displayBirdBuffer();
			TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
		}
	}
	#endregion
	
	// ----------------------------
	private bool slow=false;
	/// <summary>
	/// slow, fast, tough, stamina and domination1 record which explanations the AI starter match
	/// has shown. Turn 1 part 1 clears them, and Tutorial5Ending lists the four traits still false.
	/// </summary>
	private bool fast=false;
	private bool tough=false;
	private bool stamina=false;
	private bool tutorialSevenIsEnding=false;
	private bool domination1 = false;
	private int currVisBird;
	/// <summary>
	/// Stat panel from MainGameUIController, fetched the first time it is needed.
	/// </summary>
	private TutorialCardStats tutorialCardStats;
	
	/// <summary>
	/// Part 1 asks MessageCreator to choose the free booster, with BoosterChosen as callback; the
	/// next tap runs part 2, which reports completion.
	/// </summary>
	private void TutorialShopBooster() {
		switch(TurnPart) {
		case 1:
			MessageCreator._ChooseBooster(BoosterChosen);
			break;
		case 2:
			ReleaseHandlers();
			TutorialManager.Instance.TutorialCompleted();
			StateMachine.Trigger(SM_EVENTS.TutorialScreen);
			break;
		}
	}
	
	/// <summary>
	/// The free booster's cards are in the pool now; a tap then ends the booster tutorial.
	/// </summary>
	private void BoosterChosen(string error) {
		// Records success only; a non-null error string leaves it false.
		MainSupport.boosterChosen = error == null;
		Shop.Instance.UpdateCardsFromServer();
		ActivateClickDisabler(0.5f, -48.0f);
	}

	/// <summary>
	/// Twelve-part tour of the collection screen. Parts 2 to 4 darken the background and bring
	/// forward a list item: the My Collection entry, then the entry of the faction with the most
	/// cards, then the first item the user owns. Parts 5 to 7 and part 9 make the disabler call
	/// NextTutorialTurnPart on Shop and set WaitForUserInput, while the sell and upgrade highlights
	/// change. Part 11 needs SetFreeEliteCard to have run; part 12 sets progress to DONE and
	/// returns to the main menu.
	/// </summary>
	private void TutorialShopMyCollection() {
		switch(TurnPart) {
		case 1:
			break;
		case 2:
			_bird.SetupBird(Translations.GetString(1761), Translations.GetString(1762), TutorialBird.BirdPosition.LEFT_UP);
			ActivateBackground(false, true);
			_currentShopListItem = Shop.Instance.GetShopListItem(Shop.SUB_STATE.MY_COLLECTION);
			// Repositioned through the shop's delay helper with a zero delay instead of directly.
			Shop.Instance.RepositionWithDelay(new Shop.MyCollectionDelayHelper(RepositionCurrentShopListItem), 0.0f);
			break;
		case 3:
			ActivateBackground(false, true);
			// Kept in fac so that part 4 names the same faction.
			fac = GetFactionWithMostCards();
			_bird.SetupBird(Translations.GetString(1763, Translations.GetString(FactionTranslationId(fac))), true, TutorialBird.BirdPosition.LEFT_UP);
			_currentShopListItem = Shop.Instance.GetShopListItem(fac.ToString());
			RepositionCurrentShopListItem();
			break;
		case 4:
			ActivateBackground(false, true);
			_currentShopListItem = Shop.Instance.GetFirstShopListItemOwnedByUser();
			// The second text is string 1763 again, this time filled with the owned item's Title.
			_bird.SetupBird(Translations.GetString(1764, Translations.GetString(FactionTranslationId(fac))), Translations.GetString(1763, _currentShopListItem.Title), TutorialBird.BirdPosition.LEFT_DOWN);
			Shop.Instance.RepositionWithDelay(new Shop.MyCollectionDelayHelper(RepositionCurrentShopListItem), 0.2f);
			break;
		case 5:
			_bird.SetupBird(Translations.GetString(1765), Translations.GetString(1589), TutorialBird.BirdPosition.LEFT_DOWN, true);
			ActivateClickDisabler(1.3f, -48.0f);
			SetClickDisablerMethodToInvoke(GameObject.Find("Shop").GetComponent<Shop>(), "NextTutorialTurnPart");
			WaitForUserInput = true;
			// Sell is highlighted in part 5, swapped for upgrade in part 6, and upgrade is cleared
			// in part 7.
			SellButtonHighlight(true);
			Shop.Instance.DarkenZoomViewCard(true);
			break;
		case 6:
			_bird.SetupBird(Translations.GetString(1766), Translations.GetString(1589), TutorialBird.BirdPosition.LEFT_DOWN, true);
			ActivateClickDisabler(1.3f, -48.0f);
			SetClickDisablerMethodToInvoke(GameObject.Find("Shop").GetComponent<Shop>(), "NextTutorialTurnPart");
			WaitForUserInput = true;
			SellButtonHighlight(false);
			UpgradeButtonHighlight(true);
			break;
		case 7:
			_bird.SetupBird(Translations.GetString(1767), Translations.GetString(1589), TutorialBird.BirdPosition.LEFT_DOWN, true);
			ActivateClickDisabler(1.3f, -48.0f);
			SetClickDisablerMethodToInvoke(GameObject.Find("Shop").GetComponent<Shop>(), "NextTutorialTurnPart");
			WaitForUserInput = true;
			UpgradeButtonHighlight(false);
			break;
		case 8:
			hideBird();
			Shop.Instance.ChangeSubStateToMyCollection();
			// Input stays locked across the sub-state change until part 9 unlocks it once.
			UIManager.instance.LockInput();
			break;
		case 9:
			UIManager.instance.UnlockInput(false);
			ActivateClickDisabler(1.5f, -45.0f);
			SetClickDisablerMethodToInvoke(GameObject.Find("Shop").GetComponent<Shop>(), "NextTutorialTurnPart");
			WaitForUserInput = true;
			_bird.SetupBird(Translations.GetString(1768) + "\n\n" + Translations.GetString(1770), Translations.GetString(1589), TutorialBird.BirdPosition.LEFT_DOWN, true);
			break;
		case 10:
			hideBird();
			break;
		case 11:
			string cardName = Translations.GetString(freeEliteCard.NameKey);
			_bird.SetupBird(Translations.GetString(1769, cardName), Translations.GetString(1589), TutorialBird.BirdPosition.CENTER);
			// Completion is reported here and again in part 12.
			TutorialManager.Instance.TutorialCompleted();
			ActivateClickDisabler(0.5f, -20.15f);
			ActivateBackground(true, true);
			break;
		case 12:
			ReleaseHandlers();
			TutorialManager.Instance.TutorialCompleted();
			TutorialManager.Instance.CurrentTutorial = TutorialManager.TutorialProgress.DONE;
			StateMachine.ChangeState(STATES.MainMenu);
			break;
		}
	}
	
	
	// ---------------------------
	private bool tut7failed = false;
	private void tutorialGame7() {
		switch(Game.Instance.TurnNumber) {
		case 1:
			switch (TurnPart) {
			case 1:
				tutorialSevenIsEnding = false;
				currVisBird++;
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1544), TutorialBird.BirdPosition.LEFT_UP);
				break;
			}
			break;
		case 3:
			switch (TurnPart) {
			case 1:
				currVisBird++;
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1545), TutorialBird.BirdPosition.LEFT_UP);
				StartNodeAnimationEvent(NodeStats.NODE_TYPE.RESOURCE_1);
				break;
			}
			break;
		case 5:
			switch (TurnPart) {
			case 1:
				currVisBird++;
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1546), TutorialBird.BirdPosition.LEFT_UP);
				break;
			}
			break;
		case 7:
			switch (TurnPart) {
			case 1:
				currVisBird++;
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1547), TutorialBird.BirdPosition.LEFT_UP);
				break;
			}
			break;
		case 9:
			switch (TurnPart) {
			case 1:
				currVisBird++;
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1548), TutorialBird.BirdPosition.LEFT_UP);
				StartNodeAnimationEvent(NodeStats.NODE_TYPE.DEPLOY);
				break;
			}
			break;
		case 11:
			switch (TurnPart) {
			case 1:
				currVisBird++;
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1549), TutorialBird.BirdPosition.LEFT_UP);
				break;
			}
			break;
		case 13:
			switch (TurnPart) {
			case 1:
				currVisBird++;
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(hideBird), 10.0f);
				_bird.SetupBird(Translations.GetString(1550), TutorialBird.BirdPosition.LEFT_UP);
				break;
			}
			break;
		}
		if (tutorialSevenIsEnding) {
			endTutorialPart();
		} 
		if (tut7failed) {
			tut7failed = false;
			ReleaseHandlers();
			StateMachine.Trigger(SM_EVENTS.TutorialGame);
		} 
	}
	
	public void Tutorial7Failed() {
		tut7failed = true;
		ActivateClickDisabler(0.5f, -20.15f);
		TutorialDelayHelper.Instance.DelayedShowVictoryBird(Translations.GetString(1591), true, 0.8f);
		while (UIManager.instance.blockInput) {
			UIManager.instance.UnlockInput(false);
		}	
	}
	
	public void Tutorial7Ending() {
		tutorialSevenIsEnding = true;
		ActivateClickDisabler(0.5f, -20.15f);
		TutorialDelayHelper.Instance.DelayedShowVictoryBird( 
		                                                    Translations.GetString(1573) + "\n\n" + Translations.GetString(1574) + "\n\n" + Translations.GetString(1575),
		                                                    Translations.GetString(1589),
		                                                    true,
		                                                    0.8f);
	}
	
	// ---------------------------
	
	public void addAndMoveObject(GameObject obj) {
		// Lifts an object once. Its current position is stored in movedObjects and its z is
		// reduced by _moveAmount, so an object at z 0 goes to -12 and ResetMovedGameObjects later
		// puts it back at 0. An object already in the list is left alone, so a second call neither
		// moves it further nor overwrites the stored position.
		Vector3 objPos = obj.transform.position;
		Vector3 newObjPos = objPos;
		KeyValuePair<GameObject, Vector3> go = new KeyValuePair<GameObject, Vector3>(obj, objPos);
		foreach (KeyValuePair<GameObject, Vector3> tempobj in movedObjects) {
			if (tempobj.Key == obj) {
				return;
			}			
		}
		movedObjects.Add(go);
		newObjPos.z -= _moveAmount;
		obj.transform.position = newObjPos;
	}
	
	/// <summary>
	/// Lifted objects, each paired with the position to restore; emptied at every in-match step.
	/// </summary>
	private List<KeyValuePair<GameObject, Vector3>> movedObjects = new List<KeyValuePair<GameObject, Vector3>>();
	
	/// <summary>
	/// Places the match disabler at z -1.5 at once and queues the lift. A mini card name lifts the
	/// card's parent object after 0.2 s; any other name lifts that object after 0.8 s. An object
	/// lifted from z 0 ends at -12, beyond the disabler's -1.5.
	/// </summary>
	private void limitMovement(string data, bool miniCard) {
		MainGameUIController.Instance.TutorialClickDisabler.transform.position = new Vector3(0.0f, 0.0f, -1.5f);

		if (miniCard) {
			limitedMiniCard = data;
			TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(limitMovementNode), 0.2f, data);
		} else {
			TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(limitMovement), 0.8f, data);
		}
	}
	
	/// <summary>
	/// Runs when the timer fires; a name that matches no object at that moment is skipped.
	/// </summary>
	private void limitMovement(object data) {
		if (!(data is string)) {
			return;
		}
		GameObject obj = GameObject.Find((string)data);
		if (obj != null) 
			addAndMoveObject(obj);
	}
	
	/// <summary>
	/// Lifts the parent of the named mini card, not the card itself.
	/// </summary>
	private void limitMovementNode(object data) {
		if (!(data is string)) {
			return;
		}
		GameObject card = GameObject.Find((string)data);		
		GameObject obj = card.transform.parent.gameObject;
		if (obj != null)
			addAndMoveObject(obj);
	}
	
	/// <summary>
	/// Parks the match click disabler.
	/// </summary>
	private void enableMovement() {
		MainGameUIController.Instance.TutorialClickDisabler.transform.position = hiddenPosition;
	}

	/// <summary>
	/// Resets the per-turn step state, including the moved-creature and ability-lift guards. When
	/// the turn passes away from the local player it also hides the end turn particles and the
	/// arrow. The first three tutorials also hide the bubble and the blinking text; other tutorials
	/// except the AI starter park the bird, and the AI starter match leaves its timed messages
	/// alone.
	/// </summary>
	private void TurnChangedHandler(Player.PLAYER_ID playerID) {
		previouslyMovedCreature = null;
		abilityHax = false;
		_turnPart = 0;
		if (playerID != Game.Instance.LocalPlayerID) {
			HideTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
			if (TutorialManager.Instance.IsOneOfTheFirstThreeTutorials) {
				_bird.HideBubble();
				MainGameUIController.Instance.BlinkingText.Stop();
			} else if (TutorialManager.Instance.CurrentTutorial != TutorialManager.TutorialProgress.AI_STARTER) {
				_bird.transform.position = hiddenPosition;
			}
			
			_arrow.HideArrow();
		}
	}

	/// <summary>
	/// Advances one step when a deploy happens in one of the listed tutorial turns, whatever the
	/// part. In the AI starter match the deploy goes to tutorial5CardInfo with card class 0.
	/// Example: in RULES_1 turn 1, part 2 points at the drawn card, and deploying it starts part 3,
	/// which points at the mini card on the board.
	/// </summary>
	private void PlayerDeployedUnitHandler(Player.PLAYER_ID playerID, Node node) {
		if (((TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1 &&
		      Game.Instance.TurnNumber == 1)
		     || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1 &&
		     Game.Instance.TurnNumber == 3)
		     || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 1)
		     || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 5)
		     || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 7)
		     || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		     Game.Instance.TurnNumber == 1))) {
			Instance.SetTutorialUI();
		} else if (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.AI_STARTER) { 
			tutorial5CardInfo(playerID, node, 0);
		} 
	}

	private void PlayerMovedUnitHandler(Creature creature, Node node, Node.NodeOwner nOwner) {
		// Drops a report about the same creature as the last one this turn. Reports for A, then B,
		// then A all pass, since only consecutive repeats are dropped.
		if (previouslyMovedCreature != null && creature == previouslyMovedCreature) {
			return;
		}
		previouslyMovedCreature = creature;
		// Each listed part lifts a mini card and points where it should go, so moving it advances
		// the tutorial. For example, a move in RULES_2 turn 3 part 1 leads to part 2's end turn
		// hints.
		if ((TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1 &&
		     Game.Instance.TurnNumber == 1 &&
		     Instance.TurnPart == 3)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1 &&
		    Game.Instance.TurnNumber == 3 &&
		    Instance.TurnPart == 2)
		    
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		    Game.Instance.TurnNumber == 1 &&
		    Instance.TurnPart == 3)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		    Game.Instance.TurnNumber == 3 &&
		    Instance.TurnPart == 1)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		    Game.Instance.TurnNumber == 5 &&
		    Instance.TurnPart == 2)		    
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		    Game.Instance.TurnNumber == 5 &&
		    Instance.TurnPart == 6) 
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		    Game.Instance.TurnNumber == 7 &&
		    Instance.TurnPart == 2)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		    Game.Instance.TurnNumber == 9 &&
		    Instance.TurnPart == 3)
		    
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		    Game.Instance.TurnNumber == 1 &&
		    Instance.TurnPart == 4)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		    Game.Instance.TurnNumber == 3 &&
		    Instance.TurnPart == 1)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		    Game.Instance.TurnNumber == 3 &&
		    Instance.TurnPart == 2)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		    Game.Instance.TurnNumber == 5 &&
		    Instance.TurnPart == 3)		    
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		    Game.Instance.TurnNumber == 5 &&
		    Instance.TurnPart == 5)
		    || (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		    Game.Instance.TurnNumber == 5 &&
		    Instance.TurnPart == 6)
		    
		    ) {
			Instance.SetTutorialUI();
		} else if (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.AI_STARTER) { 
			tutorial5CardInfo(creature.Owner, node, 0);
		}  
	}

	/// <summary>
	/// Starting a target choice advances from the steps that point at an ability: RULES_2 turn 5
	/// part 4, RULES_2 turn 9 part 1 and RULES_3 turn 5 part 2.
	/// </summary>
	private void TargetingHandler(Card card) {
		if ((TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 5 &&
		     Instance.TurnPart == 4) ||
		    (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 9 &&
		     Instance.TurnPart == 1) ||
		     (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		     Game.Instance.TurnNumber == 5 &&
		     Instance.TurnPart == 2)) { 
			Instance.SetTutorialUI();
		}
	}

	/// <summary>
	/// Activation advances from the part just after each targeting step. In the AI starter match
	/// the card's class goes to tutorial5CardInfo with no node.
	/// </summary>
	private void AbilityActivatedHandler(Card card, Player.PLAYER_ID playerID) {
		if ((TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 5 &&
		     Instance.TurnPart == 5) ||
		    (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 9 &&
		     Instance.TurnPart == 2) ||
		     (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		     Game.Instance.TurnNumber == 5 &&
		     Instance.TurnPart == 3)) {
			Instance.SetTutorialUI();
		} else if (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.AI_STARTER) { 
			tutorial5CardInfo(playerID, null, card.CardClass);
		}
	}
	
	/// <summary>
	/// RULES_2 turn 5 part 3 advances only when the mode returns to STANDARD; RULES_3 turn 5 part 1
	/// advances on any mode change.
	/// </summary>
	private void UIModeChangedHandler(MainGameUIController.UI_MODE newMode, MainGameUIController.UI_MODE oldMode) {
		if (   (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		     Game.Instance.TurnNumber == 5 &&
		     Instance.TurnPart == 3
		     && newMode == MainGameUIController.UI_MODE.STANDARD)
			|| 
		    (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_3 &&
		     Game.Instance.TurnNumber == 5 &&
		     Instance.TurnPart == 1)
		    ) { 
			Instance.SetTutorialUI();
		}
	}
	
	/// <summary>
	/// Starts the starter deck step the first time the user opens STARTER_DECKS.
	/// </summary>
	private void SubStateChangeHandler(Shop.SUB_STATE state) {
		if (state == Shop.SUB_STATE.STARTER_DECKS && !starterDecksShown) {
			Instance.SetTutorialUI();
		}
	}

	/// <summary>
	/// In RULES_1 turn 4 part 2, a destroyed card advances the tutorial after 2 s, through the
	/// delay helper.
	/// </summary>
	private void CardDestroyedHandler(Card card) {
		if (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_1 &&
			Game.Instance.TurnNumber == 4 &&
			Instance.TurnPart == 2) {
			TutorialDelayHelper.Instance.DelayedSetTutorialUI(2.0f);
		}
	}

	private void DragStoppedHandler() {
	}

	/// <summary>
	/// A rules tutorial won goes on to its victory steps. The starter match against the AI is done
	/// when the player wins it; a lost one is played again, as the result screen goes on to the
	/// tutorial.
	/// </summary>
	private void GameOverHandler(Player.PLAYER_ID winner, Game.VictoryType victoryType) {
		if (winner != Game.Instance.LocalPlayerID) {
			return;
		}
		if (TutorialManager.Instance.IsOneOfTheFirstThreeTutorials) {
			Instance.SetTutorialUI();
		} else if (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.AI_STARTER) {
			TutorialManager.Instance.TutorialCompleted();
		}
	}
	
	/// <summary>
	/// When the selection changes, the tracked hand card goes back to its stored position and is
	/// lifted again 2 s later. Its entry is removed first, so the new lift stores a fresh position.
	/// </summary>
	private void SelectedCardChangedHandler(IfCard ifCard) {
		if (handCardHax != string.Empty) {
			if (GameObject.Find(handCardHax) != null) {
				ResetSingleGameObjectPosition(GameObject.Find(handCardHax));
				TutorialDelayHelper.Instance.DelayedEvent(new TutorialCallback(limitMovement), 2.0f, handCardHax);
			}
		}
	}

	
	#region StartButtonFunctions
	
	/// <summary>
	/// Does nothing outside a running match.
	/// </summary>
	private void ActivateForward(float delay = 0.5f) {
		if (TutorialManager.GameStarted) {
			MainGameUIController.Instance.DelayedForward(delay);
		}
	}
	
	/// <summary>
	/// Places the disabler of the active screen at z posZ and asks that screen to allow input after
	/// the delay; on any other screen nothing happens.
	/// </summary>
	private void ActivateClickDisabler(float delay = 0.5f, float posZ = -20.15f) {
		if (TutorialManager.GameStarted) {
			MainGameUIController.Instance.TutorialClickDisabler.transform.position = new Vector3(0.0f, 0.0f, posZ);
			MainGameUIController.Instance.DelayedAllowInput(delay);
		} else if (StateMachine.currentState == STATES.ShopScreen) {
			Shop.Instance.TutorialClickDisabler.transform.position = new Vector3(0.0f, 0.0f, posZ);
			Shop.Instance.DelayedAllowInput(delay);
		}
	}
	
	private void DeactivateClickDisabler() {
		if (TutorialManager.GameStarted) {
			MainGameUIController.Instance.TutorialClickDisabler.transform.position = hiddenPosition;
		} else if (StateMachine.currentState == STATES.ShopScreen) {
			Shop.Instance.TutorialClickDisabler.transform.position = hiddenPosition;
		}
		WaitForUserInput = false;
	}
	
	/// <summary>
	/// Sets which component and method the disabler's UIButton3D calls when tapped; skipped when
	/// the active screen has no disabler.
	/// </summary>
	private void SetClickDisablerMethodToInvoke(MonoBehaviour script, string methodToInvoke) {
		if (TutorialManager.GameStarted) {
			if (MainGameUIController.Instance.TutorialClickDisabler != null) {
				MainGameUIController.Instance.TutorialClickDisabler.GetComponent<UIButton3D>().scriptWithMethodToInvoke = script;
				MainGameUIController.Instance.TutorialClickDisabler.GetComponent<UIButton3D>().methodToInvoke = methodToInvoke;
			}
		} else if (StateMachine.currentState == STATES.ShopScreen) {
			if (Shop.Instance.TutorialClickDisabler != null) {
				Shop.Instance.TutorialClickDisabler.GetComponent<UIButton3D>().scriptWithMethodToInvoke = script;
				Shop.Instance.TutorialClickDisabler.GetComponent<UIButton3D>().methodToInvoke = methodToInvoke;
			}
		}
	}


	#endregion


	/// <summary>
	/// Brings the shop darkener to z -6. With positionHax the blinking text moves to z -8, past the
	/// darkener in the same direction.
	/// </summary>
	private void ActivateBackground(bool lastTime, bool positionHax) {
		Shop.Instance.TutorialBGDarkener.transform.position = new Vector3(0.0f, 0.0f, -6.0f);
		if (positionHax && _blinkingText != null) {
			Vector3 blinkPos = _blinkingText.transform.position;
			blinkPos.z = -8.0f;
			_blinkingText.transform.position = blinkPos;
		}
	}
	
	private void DeactivateBackground() {
		Shop.Instance.TutorialBGDarkener.transform.position = hiddenPosition;
	}
	
	/// <summary>
	/// Static, so it outlives Release. DeactivateClickDisabler clears it at each step; the steps
	/// that need a tap, DelayedAllowInput and GoForward set it.
	/// </summary>
	public static bool WaitForUserInput {
		get {
			return _waitForUserInput;
		}
		set {
			_waitForUserInput = value;
		}
	}
	
	private static bool _waitForUserInput = false;
	
	public void DelayedAllowInput() {
		WaitForUserInput = true;
	}
	
	/// <summary>
	/// Sets the flag and asks the match UI for its next tutorial delay.
	/// </summary>
	public void GoForward() {
		WaitForUserInput = true;
		MainGameUIController.Instance.NextTutorialDelay();
	}

	/// <summary>
	/// Shows each cover sprite and places it at a fixed local x on its bar, at z -2.8. The enemy
	/// bar has no end turn cover.
	/// </summary>
	private void CoverAllInformation() {
		// ------ FACTION COVER -----
		(MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-FactionCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-FactionCover").localPosition = new Vector3(-12.16f, 0.0f, -2.8f);
		(MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-FactionCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-FactionCover").localPosition = new Vector3(-12.16f, 0.0f, -2.8f);
		// -------- HERO COVER --------
		(MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-HeroCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-HeroCover").localPosition = new Vector3(-6.624604f, 0.0f, -2.8f);
		(MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-HeroCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-HeroCover").localPosition = new Vector3(-6.624604f, 0.0f, -2.8f);
		// -------- RESOURCE COVER --------
		(MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-ResCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-ResCover").localPosition = new Vector3(-0.6230401f, 0.0f, -2.8f);
		(MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-ResCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-ResCover").localPosition = new Vector3(-0.6230401f, 0.0f, -2.8f);
		// -------- DOMINATION COVER --------
		(MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DomCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DomCover").localPosition = new Vector3(2.459634f, 0.0f, -2.8f);
		(MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DomCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DomCover").localPosition = new Vector3(2.459634f, 0.0f, -2.8f);
		// -------- DECK COVER --------
		(MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DeckCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DeckCover").localPosition = new Vector3(5.521247f, 0.0f, -2.8f);
		(MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DeckCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DeckCover").localPosition = new Vector3(5.521247f, 0.0f, -2.8f);
		// -------- DISCARD COVER --------
		(MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DPCover").GetComponentInChildren <PackedSprite>()).Hide(false);
		MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DPCover").localPosition = new Vector3(8.63132f, 0.0f, -2.8f);
		(MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DPCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DPCover").localPosition = new Vector3(8.63132f, 0.0f, -2.8f);
		// --------- END TURN COVER -----
		(MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-EndTurnCover").GetComponentInChildren<PackedSprite>()).Hide(false);
		MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-EndTurnCover").localPosition = new Vector3(11.73f, 0.0f, -2.8f);		
	}

	/// <summary>
	/// Slides both sides of a cover group by a fixed world offset: over 1 s with iTween's
	/// easeInExpo when animation is true, otherwise at once. The offset is relative, so removing
	/// the same cover twice moves it twice as far. END_TURN has only the player side.
	/// </summary>
	private void RemoveCover(COVERS cover, bool animation) {
		GameObject obj = null;
		GameObject enemyObj = null;
		Vector3 amountToMove = Vector3.zero;
		switch (cover) {
		case COVERS.FACTION:
			obj = MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-FactionCover").gameObject;
			enemyObj = MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-FactionCover").gameObject;
			amountToMove = new Vector3(-20.0f, 0.0f, -1.0f);
			break;
		case COVERS.HERO_AND_ABILITY:
			obj = MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-HeroCover").gameObject;
			enemyObj = MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-HeroCover").gameObject;
			amountToMove = new Vector3(-40.0f, 0.0f, -1.0f);
			break;
		case COVERS.RESOURCE:
			obj = MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-ResCover").gameObject;
			enemyObj = MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-ResCover").gameObject;
			amountToMove = new Vector3(-30.0f, 0.0f, -1.0f);
			break;
		case COVERS.DOMINATION:
			obj = MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DomCover").gameObject;
			enemyObj = MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DomCover").gameObject;
			amountToMove = new Vector3(40.0f, 0.0f, -1.0f);
			break;			
		case COVERS.DECK:
			obj = MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DeckCover").gameObject;
			enemyObj = MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DeckCover").gameObject;
			amountToMove = new Vector3(35.0f, 0.0f, -1.0f);
			break;			
		case COVERS.DISCARD:
			obj = MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-DPCover").gameObject;
			enemyObj = MainGameUIController.Instance.opponentBar.transform.FindChild("enemyBar-DPCover").gameObject;
			amountToMove = new Vector3(20.0f, 0.0f, -1.0f);
			break;				
		case COVERS.END_TURN:
			obj = MainGameUIController.Instance.playerBar.transform.FindChild("playerBar-EndTurnCover").gameObject;
			amountToMove = new Vector3(20.0f, 0.0f, -1.0f);
			break;				
		}
		if (animation) {
			if(obj != null)
				iTween.MoveBy(obj, iTween.Hash("amount", amountToMove, "time", 1.0f, "easetype", iTween.EaseType.easeInExpo));
			if(enemyObj != null)
				iTween.MoveBy(enemyObj, iTween.Hash("amount", amountToMove, "time", 1.0f, "easetype", iTween.EaseType.easeInExpo));
		} else {
			if (obj != null) {
				obj.transform.position = obj.transform.position + amountToMove;
			}
			if (enemyObj != null) {
				enemyObj.transform.position = enemyObj.transform.position + amountToMove;			
			}
		}
	}

	private void StopNodeAnimations() {
		StopNodeAnimationEvent(NodeStats.NODE_TYPE.DOMINATION_1);
		StopNodeAnimationEvent(NodeStats.NODE_TYPE.DEPLOY);
		StopNodeAnimationEvent(NodeStats.NODE_TYPE.RESOURCE_1);
		StopNodeAnimationEvent(NodeStats.NODE_TYPE.RESOURCE_2);
		StopNodeAnimationEvent(NodeStats.NODE_TYPE.STRONGHOLD);
	}

	private void StopContinuousFlashing() {
		StopContinuousFlashingEvent(IfStatCounter.STATS.RESOURCES);
		StopContinuousFlashingEvent(IfStatCounter.STATS.DOMINATION);
		StopContinuousFlashingEvent(IfStatCounter.STATS.DECK);
		StopContinuousFlashingEvent(IfStatCounter.STATS.GRAVEYARD);
	}
	
	/// <summary>
	/// Called directly with null and also as a timer callback; the parameter is not read.
	/// </summary>
	private void StopParticles(object param) {
		if (TutorialDelayHelper.Instance != null) {
			TutorialDelayHelper.Instance.DestroyParticles();
		}
		HideTutorialParticlesEvent(TutorialParticles.PARTICLE.HERO_BUTTON);
	}
	
	/// <summary>
	/// Restores every lifted object that still exists, empties the list and parks the disabler.
	/// </summary>
	private void ResetMovedGameObjects(object data) {
		foreach (KeyValuePair<GameObject, Vector3> go in movedObjects) {
			GameObject obj = go.Key;
			Vector3 pos = go.Value;

			if(obj != null)
				obj.transform.position = pos;
		}
		movedObjects.Clear();
		enableMovement();
	}
	
	/// <summary>
	/// Accepts either a stored pair or a GameObject. For a GameObject, the matching entry is
	/// restored and removed, and the loop stops right after the removal so enumeration does not go
	/// on over the changed list. An object that is not in the list changes nothing.
	/// </summary>
	private void ResetSingleGameObjectPosition(object data) {
		if (data!=null && data is KeyValuePair<GameObject, Vector3>) {
			KeyValuePair<GameObject, Vector3> moObj = (KeyValuePair<GameObject, Vector3>)data;
			GameObject obj = moObj.Key;
			Vector3 pos = moObj.Value;
			if (obj==null) {
				movedObjects.Remove(moObj);
				return;
			}
			obj.transform.position = pos;
			movedObjects.Remove(moObj);
		} else if (data!=null && data is GameObject) {
			foreach (KeyValuePair<GameObject, Vector3> go in movedObjects) {
				if (go.Key==(GameObject)data) {
					GameObject obj = go.Key;
					Vector3 pos = go.Value;
					if (obj==null) {
						return;
					}
					obj.transform.position = pos;
					movedObjects.Remove(go);
					break;
				}
			}
		}
	}
	
	private void ClearMovedObjects(object data) {
		movedObjects.Clear();
	}

	/// <summary>
	/// The parameter must be a boxed PARTICLE; the unboxing cast throws for anything else.
	/// </summary>
	public void TriggerShowTutorialParticles(object param) {
		ShowTutorialParticlesEvent((TutorialParticles.PARTICLE)param);
	}
	
	public void TriggerShowUpgradeHighlight() {
		UpgradeButtonHighlight(true);
	}
	
	/// <summary>
	/// Plays the win sound when victory is set, shows the bird's background and the blinking text
	/// at (0, 19.6, -15), centres the bird, then releases input locks.
	/// </summary>
	public void ShowVictoryBird(string tweet, bool victory) {
		if (victory) {
			AudioManager._PlaySfx(SFX.WinningCoda);
		}
		_bird.ShowBackground();
		_blinkingText.GetComponentInChildren<SpriteText>().Hide(false);
		_blinkingText.transform.position = new Vector3(0.0f, 19.6f, -15.0f);
		_bird.SetupBird(tweet, TutorialBird.BirdPosition.CENTER);
		while (UIManager.instance.blockInput) {
			UIManager.instance.UnlockInput(false);
		}
	}
	

	/// <summary>
	/// Same as the one-text overload, with a grey second text.
	/// </summary>
	public void ShowVictoryBird(string tweet, string grayTweet, bool victory) {
		if (victory) {
			AudioManager._PlaySfx(SFX.WinningCoda);
		}
		_bird.ShowBackground();
		_blinkingText.GetComponentInChildren<SpriteText>().Hide(false);
		
		_blinkingText.transform.position = new Vector3(0.0f, 19.6f, -15.0f);
		_bird.SetupBird(tweet, grayTweet, TutorialBird.BirdPosition.CENTER);
		while (UIManager.instance.blockInput) {
			UIManager.instance.UnlockInput(false);
		}
				
	}
	
	public void ShowEndTurn() {
		ShowTutorialParticlesEvent(TutorialParticles.PARTICLE.END_TURN);
	}
	
	public void SetupBlinkingText(string text, bool blinking) {
		if (_blinkingText != null) {
			_blinkingText.Setup(text, blinking);
		}
	}

	/// <summary>
	/// Checks a candidate node for the selected creature. Rules for scripted tutorial turns are
	/// applied first, then the general rules: the node is active, at least one movement point is
	/// left, the creature is not exhausted, no card of its owner is on the node, the creature is on
	/// the grid, and the distance is exactly 1. In the first three tutorials a node that passes is
	/// also lifted, so checking the nodes marks the allowed ones.
	/// </summary>
	public bool IsValidMovementTargetForCreature(Node node) {
		// Always true, so each comparison with it tests a flag for true.
		bool noResources = true;
		Creature creature = MainGameUIController.Instance.SelectedCard() as Creature;
		if (creature == null) {
			return false;
		}
		CreatureStats activeStats = creature.GetActiveStats() as CreatureStats;
		NodeStats nodeStats = node.GetActiveStats() as NodeStats;
		switch (TutorialManager.Instance.CurrentTutorial) {
		case TutorialManager.TutorialProgress.RULES_1:
			if (Game.Instance.TurnNumber == 5) {
				// In RULES_1 turn 5, a stronghold that is deployable for P1 is refused.
				if (nodeStats.type == NodeStats.NODE_TYPE.STRONGHOLD && nodeStats.deployableForP1 == noResources) {
					return false;
				}
			}
			break;
		case TutorialManager.TutorialProgress.RULES_2:
			switch (Game.Instance.TurnNumber) {
			case 3:
				if (nodeStats.type != NodeStats.NODE_TYPE.RESOURCE_1) {
					return false;
				}
				break;
			case 7:
				if (nodeStats.type == NodeStats.NODE_TYPE.RESOURCE_1) {
					return false;
				}
				break;
			case 9:
				// The int? comparison is false when controlledBy is null, so a node with no
				// controller is allowed.
				if ((int?)nodeStats.controlledBy == (int)creature.Owner) {
					return false;
				}
				break;
			case 11:
				if ((int?)nodeStats.controlledBy == (int)creature.Owner) {
					return false;
				}
				break;
			}
			break;
		case TutorialManager.TutorialProgress.RULES_3:
			if (Game.Instance.TurnNumber == 5) {
				if (nodeStats.type == NodeStats.NODE_TYPE.STRONGHOLD) {
					return false;
				}
			}
			break;
		}
		
		if (nodeStats.inactive == noResources) {
			return false; 
		}
		
		// Example: movementPoints 2 with movementPointsUsed 2 leaves 0, so the node is refused.
		if (activeStats.movementPoints - activeStats.movementPointsUsed < 1) {
			return false;
		}
		
		if (activeStats.exhausted == noResources) {
			return false;
		}
		
		if (node.Card != null && node.Card.Owner == creature.Owner) {
			return false;
		}
		if (creature.HostNode == null) {
			return false;
		}
		
		int distance = creature.HostNode.Grid.GetDistanceBetweenNodes(creature.HostNode, node);
		if (distance != 1) {
			return false;  //Must be adjacent to current location
		}
		
		if (TutorialManager.Instance.IsOneOfTheFirstThreeTutorials) {
			foreach (IfNode n in MainGameUIController.Instance.grid.IfNodes) {
				if (n.node == node) {
					addAndMoveObject(n.gameObject);
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// In RULES_2 turn 7 strongholds are refused before the usual Customization rules, whose reason
	/// is not passed on. In the first three tutorials a deployable node is lifted.
	/// </summary>
	public bool CanDeployToNode(Player.PLAYER_ID player, Creature critter, Node toNode) {
		if (TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.RULES_2 &&
		    Game.Instance.TurnNumber == 7 &&
		    toNode is Stronghold) {
			return false;
		}

		Customization.DEPLOYABLE_REASON reason;
		bool deployable = Customization.CanDeployToNode(player, critter, toNode, out reason);
		if (TutorialManager.Instance.IsOneOfTheFirstThreeTutorials) {
			if (deployable) { 
				foreach (IfNode n in MainGameUIController.Instance.grid.IfNodes) {
					if (n.node == toNode) {
						addAndMoveObject(n.gameObject);
					}
				}
			}
		} 
		return deployable;
	}

	
	
	/// <summary>
	/// Only the six creature-selection modes are checked, against the UI's AbilityCard and its
	/// owner; every other mode refuses the target.
	/// </summary>
	public bool ValidateTarget(MainGameUIController.UI_MODE mode, Game game, Card card, object target) {
		Card cardToBeTargeted = MainGameUIController.Instance.AbilityCard;
		switch (mode) {
		case MainGameUIController.UI_MODE.ENEMY_CREATURE_SELECTION:
		case MainGameUIController.UI_MODE.FRIENDLY_CREATURE_SELECTION:
		case MainGameUIController.UI_MODE.ANY_CREATURE_SELECTION:
		case MainGameUIController.UI_MODE.ADJACENT_ENEMY_SELECTION:
		case MainGameUIController.UI_MODE.ADJACENT_FRIENDLY_SELECTION:
		case MainGameUIController.UI_MODE.ANY_ADJACENT_SELECTION:
			return ValidateAbilityTarget(Game.Instance, cardToBeTargeted.Owner, cardToBeTargeted, target);
		default: //No valid selection mode
			break;
		}
		return false;  //No valid ability target if not in target selection mode
	}
	
	/// <summary>
	/// In scripted turns it refuses creatures of one side: P1 in RULES_2 turn 5 and RULES_3 turn 5,
	/// P2 in RULES_2 turn 9. Everything else is accepted. In the first three tutorials, the first
	/// accepted target of a turn also has its mini card lifted above a disabler at z -1.5;
	/// abilityHax makes this happen once per turn.
	/// </summary>
	public static bool ValidateAbilityTarget(Game game, Player.PLAYER_ID playerID, Card card, object target) {
		Creature targetCreature = target as Creature;
		Node node = target as Node;
		NodeStats nodeStats = null;
		if (node != null) {
			nodeStats = node.GetActiveStats() as NodeStats;
		}
		switch(TutorialManager.Instance.CurrentTutorial) {
		case TutorialManager.TutorialProgress.RULES_2:
			switch (Game.Instance.TurnNumber) {
			case 5:
				if (targetCreature != null && targetCreature.Owner == Player.PLAYER_ID.P1) {
					return false;
				}
				break;
			case 9:
				if (targetCreature != null && targetCreature.Owner == Player.PLAYER_ID.P2) {
					return false;
				}
				break;
			}
			break;
		case TutorialManager.TutorialProgress.RULES_3:
			if (Game.Instance.TurnNumber == 5) {
				if (targetCreature != null && targetCreature.Owner == Player.PLAYER_ID.P1) {
					return false;
				}
			}
			break;
		}
		
		if (TutorialManager.Instance.IsOneOfTheFirstThreeTutorials) {
			foreach (IfNode n in MainGameUIController.Instance.grid.IfNodes)  {
				if (n.node == targetCreature.HostNode && !Instance.abilityHax) {
					MainGameUIController.Instance.TutorialClickDisabler.transform.position = new Vector3(0.0f, 0.0f, -1.5f);
					Instance.addAndMoveObject(n.GetComponentInChildren<IfMiniCard>().gameObject);
					Instance.abilityHax = true;
				}
			}
		}
		return true; //No checks done to this creature forbid targeting ability
		
	}
	
	//--------------
	//Shop methods
	//--------------

	/// <summary>
	/// Repositions the shop list item.
	/// </summary>
	private void RepositionCurrentShopListItem() {
		// Toggles the item's local z: -8 becomes 0 and 0 becomes -8, and any other value is left
		// as it is. Two calls return the item to where it started.
		if (_currentShopListItem == null) {
			return;
		}
		Vector3 localPosition = _currentShopListItem.transform.localPosition;
		if (localPosition.z == -8.0f) {
			localPosition.z = 0.0f;
		} else if (localPosition.z == 0.0f) {
			localPosition.z = -8.0f;
		}
		
		_currentShopListItem.transform.localPosition = localPosition;
	}
	
	/// <summary>
	/// Scrolls to the given position (0 in the starter step), then disables the nether items again.
	/// </summary>
	private void ScrollShopList(float pos) {
		Shop.Instance.GetScrollList().ScrollList.ScrollListTo(pos);
		Shop.Instance.DisableNetherItems();
	}
	
	/// <summary>
	/// The list item the current shop step works on, or null.
	/// </summary>
	public ShopListItem GetSomethingToDo() {
		return _currentShopListItem;
	}
	
	/// <summary>
	/// Adds up owned copies per faction, skipping heroes, and returns the faction with the largest
	/// total. Only a strictly larger total replaces the leader, so a tie goes to whichever faction
	/// the dictionary yields first. An empty pool, or one with all counts at zero, gives MYSTICS.
	/// Example: 3 COVENANT and 7 UBERMEN give UBERMEN.
	/// </summary>
	private GameConstants.Faction GetFactionWithMostCards() {

		Dictionary<GameConstants.Faction, int> factionSums = new Dictionary<GameConstants.Faction, int>();
		Dictionary<int, int> pool = CardStorage.Instance.GetCardPool();
		
		foreach (KeyValuePair<int, int> kvp in pool) {
			int id = kvp.Key;
			int amount = kvp.Value;
			Card refCard = CardManager.GetReferenceCard(id);
			
			if (refCard is Hero) {
				continue;
			}
			factionSums.AddOrIncrement(refCard.Faction, amount);
		}
		int greatest = 0;
		GameConstants.Faction factionWithMost = GameConstants.Faction.MYSTICS;
		foreach (KeyValuePair<GameConstants.Faction, int> kvp in factionSums) {
			if(kvp.Value > greatest) {
				greatest = kvp.Value;
				factionWithMost = kvp.Key;
			}
		}
		return factionWithMost;
	}

	/// <summary>
	/// Maps a faction to the string id of its name; a faction not listed gives 0.
	/// </summary>
	private int FactionTranslationId(GameConstants.Faction faction) {
		switch (faction) {
		case GameConstants.Faction.ALCHEMISTS:
			return 1225;
		case GameConstants.Faction.COVENANT:
			return 1224;
		case GameConstants.Faction.DRAGON:
			return 1228;
		case GameConstants.Faction.MYSTICS:
			return 1223;
		case GameConstants.Faction.OSIRIS:
			return 1227;
		case GameConstants.Faction.UBERMEN:
			return 1226;
		}
		return 0;
	}


	/// <summary>
	/// Keeps only the first card; later calls are ignored. The server is told of the choice, and
	/// the shop's cards are refreshed when it answers, whether or not it returns an error.
	/// </summary>
	public void SetFreeEliteCard(GarbeRio.GameEngine.Card card) {
		if (freeEliteCard == null) {
			freeEliteCard = card;
			MessageCreator._ChooseTutorialElite(delegate(string error) { Shop.Instance.UpdateCardsFromServer(); }, card.CardClass);
		}
	}
}
