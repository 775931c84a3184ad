/*
 * Concrete states of the menu flow, each built by the States factory and driven through
 * State.Trigger. Constructors mostly set the state's STATES value and whether matches may start
 * from it. Overrides mostly call StateMachine.ChangeState, and Back handlers choose their target
 * from the previous state, the login status or the current sub-screen. Some states prepare data
 * for the next one: DeckManagement records editor positions before the shop, PlayMenuState sets
 * the shop's starting sub-screen, and FriendMatch keeps static flags that DeckSelectionState
 * clears on exit.
 */
using System;



using GarbeRio.Extraordinaries.Server;

using UnityEngine;


using GarbeRio.GameEngine;

public class Splash : State 
{
	public Splash()
	{
		state = STATES.Splash;
		_allowBattle = false;

		// Ads are started as soon as the splash state object is created, before any trigger runs.
		Ads.Instance.Start(false);
	}
	
	protected override void Trigger_Default()
	{
		// A fresh install goes to the tutorial first; otherwise the flow goes straight to login.
		StateMachine.ChangeState(SaveManager.IsFreshInstall() ? STATES.Tutorial : STATES.LoginScreen);
	}
}

public class LoadingScreen : State 
{
	public LoadingScreen()
	{
		state = STATES.LoadingScreen;
		_allowBattle = false;
	}

	protected override void Trigger_OnEnter()
	{
		// The scene is loaded by the enum value's name, so scene names must match STATES member
		// names. The field is reset to Null afterwards, so a second enter without a new target
		// logs an error instead of reloading.
		if(StateMachine.levelToLoadAsynchronously != STATES.Null)
		{
			Debug.Log("loading " + StateMachine.levelToLoadAsynchronously);
			Application.LoadLevelAsync(StateMachine.levelToLoadAsynchronously.ToString());
			StateMachine.levelToLoadAsynchronously = STATES.Null;
		}
		else
		{
			DebugSupport.TNE("Error: Dont know what to load!");
		}
	}
}

public class LoginScreen : State 
{

	public LoginScreen()
	{
		state = STATES.LoginScreen;
		_allowBattle = false;
	}

	protected override void Trigger_Back()
	{
		// On a fresh install Back returns to the tutorial; otherwise it offers to quit.
		if (SaveManager.IsFreshInstall()) {
			StateMachine.ChangeState(STATES.Tutorial);
		} else {
			GlobalUIController.ShowQuitDialog();
		}
	}

	protected override void  Trigger_Default()
	{
		StateMachine.ChangeState(STATES.MainMenu);
	}

	protected override void Trigger_TutorialScreen()
	{
		StateMachine.ChangeState(STATES.Tutorial);
	}
}

public class MainMenu : State 
{
	public bool showingPlayMenu = false;

	public MainMenu()
	{
		state = STATES.MainMenu;
	}

	protected override void Trigger_PlayMenuScreen()
	{
		StateMachine.ChangeState(STATES.PlayMenu);
	}

	protected override void Trigger_DeckManager()
	{
		StateMachine.ChangeState(STATES.DeckManagement);
	}

	protected override void Trigger_AccountManager()
	{
		StateMachine.ChangeState(STATES.AccountManagement);
	}

	protected override void Trigger_Options()
	{
		StateMachine.ChangeState( STATES.OptionsScreen );
	}

	protected override void Trigger_ShopScreen()
	{
		StateMachine.ChangeState(STATES.ShopScreen); 
	}

	protected override void Trigger_LinksMenu()
	{
		StateMachine.ChangeState( STATES.LinksMenu );
	}

	/// <summary>
	/// Back resolves in priority order. An open news view is only closed. An offline session is
	/// torn down and sent to login without asking. An online session asks through a popup whose
	/// answer reaches HandleLogOutConfirmation. SinglePlayerGame.ResetState runs before the
	/// offlineGame check.
	/// </summary>
	protected override void Trigger_Back()
	{
		SinglePlayerGame.ResetState();

		MainMenuManager mainMenu = UnityEngine.Object.FindObjectOfType<MainMenuManager>();

		if (mainMenu.NewsView.Visible) {
			mainMenu.NewsView.Hide();
		}
		else if (SinglePlayerGame.offlineGame)
		{
			ConnectionManager.ResetSession();
			XPManager.CleanXPManager();
			ConnectionManager.Instance.disableConnections = false;
			StateMachine.ChangeState(STATES.LoginScreen);
		}
		else
		{
			SimplePopup popup = SimplePopup._PopupSmall();
			
			popup.Initialize( new DelegatePopup(HandleLogOutConfirmation), string.Empty, Translations.GetString(1787), true, -40, true, true, false, true);
		}
	}

	protected override void Trigger_LanguageMenu()
	{
		StateMachine.ChangeState(STATES.LanguageMenu);

	}

	/// <summary>
	/// A declined popup changes nothing. On confirm, an account with a saved password is marked
	/// logged out and sent to login, and the friends overlay is removed after the switch. Without a
	/// saved password, the player is sent to the register screen.
	/// </summary>
	void HandleLogOutConfirmation(bool logout)
	{
		if(!logout) {
			return;
		}
		
		ConnectionManager.ResetSession();
		
		XPManager.CleanXPManager();
		
		if(SaveManager.GetPasswordSet())
		{
			SaveManager.LoggedOut = true;
			StateMachine.ChangeState( STATES.LoginScreen );
			
			FriendsOverlay.DeleteFriendOverlay();
		}
		else
		{
			StateMachine.ChangeState( STATES.RegisterScreen );
		}
	}
}

public class PlayMenuState : State 
{
	public PlayMenuState()
	{
		state = STATES.PlayMenu;

		// Entering the play menu clears any friend-match flag left from an earlier visit.
		FriendMatch.friendlyMatchStarted = false;
	}

	protected override void Trigger_OnlineAIGame()
	{
		GridTest.StartOfflineGame(true);
	}

	protected override void Trigger_QuickChallenge()
	{
		DeckSelection.Show(null, Translations.GetString(1144));
	}

	protected override void Trigger_OfflineGame()
	{
		StateMachine.ChangeState( STATES.SinglePlayerLobby );
	}

	protected override void Trigger_Leaderboards()
	{
		StateMachine.ChangeState(STATES.Leaderboard);
	}

	protected override void Trigger_HelpMenu()
	{
		StateMachine.ChangeState( STATES.HelpMenu );
	}

	protected override void Trigger_Back()
	{
		_allowBattle = true;
		StateMachine.ChangeState( STATES.MainMenu );
	}

	protected override void Trigger_FriendMatch()
	{
		StateMachine.ChangeState( STATES.FriendMatch );
	}

	protected override void Trigger_ShopScreenInfluence()
	{
		// Relies on ChangeState having already made the new ShopScreen the current state object;
		// otherwise the as-cast yields null. The shop is set to open on its INFLUENCE sub-screen.
		StateMachine.ChangeState( STATES.ShopScreen );
		ShopScreen shopScreen = StateMachine.currentStateObject as ShopScreen;
		shopScreen.InitWithSubstate = Shop.SUB_STATE.INFLUENCE;
	}

	protected override void Trigger_TutorialScreen()
	{
		TutorialUIController.Release();
		StateMachine.ChangeState(STATES.Tutorial);
	}

	protected override void Trigger_QuestsMenu()
	{
		StateMachine.ChangeState(STATES.QuestsMenu);
	}

	protected override void Trigger_OnEnter() {
		Ads.Instance.ShowAdIfNeeded();
	}
}

public class Options : State 
{
	public Options()
	{
		state = STATES.OptionsScreen;
	}

	protected override void Trigger_Back()
	{
		StateMachine.ChangeState( STATES.MainMenu );
	}
	
	protected override void Trigger_LanguageMenu()
	{
		StateMachine.ChangeState(STATES.LanguageMenu);
	}
}

public class HelpMenu : State 
{
	public HelpMenu()
	{
		state = STATES.HelpMenu;
		_allowBattle = false;
	}

	protected override void Trigger_Back()
	{
		StateMachine.ChangeState(STATES.PlayMenu);
	}

	protected override void Trigger_TutorialScreen()
	{
		StateMachine.ChangeState(STATES.Tutorial);
	}
}

public class AccountManagement : State 
{
	public AccountManagement()
	{
		state = STATES.AccountManagement;
	}

	protected override void Trigger_Back()
	{
		// With no recorded previous state, Back falls back to login.
		if(StateMachine.PreviousState == STATES.Null) {
			StateMachine.ChangeState(STATES.LoginScreen);
		}
		else {
			StateMachine.ChangeState(StateMachine.PreviousState);
		}
	}
}

public class ShopScreen : State
{
	public Shop.SUB_STATE InitWithSubstate;
	public ShopScreen()
	{
		state = STATES.ShopScreen;
	}
	
	protected override void Trigger_Back()
	{
		// Back walks the shop's sub-screens toward MAIN. Most pages go straight to MAIN.
		// FACTION_SHOP returns to MY_COLLECTION, DECK_VIEW to STARTER_DECKS, and both booster
		// views to BOOSTER. Any sub-state without a case throws, so a new SUB_STATE needs an entry
		// here.
		switch (Shop.Instance.SubState)
		{
			case Shop.SUB_STATE.MAIN :
				// On the main page the shop is released and left. If the shop was entered from the
				// tutorial, keyboard input is re-enabled and the main menu opens instead of
				// returning into the tutorial.
				Shop.Release();
				if(StateMachine.PreviousState == STATES.Tutorial) {
					KeyboardInput.allowInput = true;
					StateMachine.ChangeState( STATES.MainMenu );
					
				}
				else if (StateMachine.PreviousState != STATES.Null)
				{
					StateMachine.ChangeState(StateMachine.PreviousState);
				} 
				else
				{
					StateMachine.ChangeState(STATES.MainMenu);
				}
			break;
			case Shop.SUB_STATE.INFLUENCE:
			case Shop.SUB_STATE.BOOSTER:
			case Shop.SUB_STATE.STARTER_DECKS:
			case Shop.SUB_STATE.CARD_SHOP:
			case Shop.SUB_STATE.HERO_SHOP:
			case Shop.SUB_STATE.PLAYSETS:
			case Shop.SUB_STATE.VOUCHERS:
			case Shop.SUB_STATE.SUBSCRIPTION_SHOP:
			case Shop.SUB_STATE.CARD_MARKET:
			case Shop.SUB_STATE.EXTRAS:
				Shop.ChangeSubState(Shop.SUB_STATE.MAIN);
			break;
			case Shop.SUB_STATE.FACTION_SHOP:
				Shop.ChangeSubState(Shop.SUB_STATE.MY_COLLECTION);
			break;
			case Shop.SUB_STATE.DECK_VIEW:
				Shop.ChangeSubState(Shop.SUB_STATE.STARTER_DECKS);
				break;
			case Shop.SUB_STATE.BOOSTER_OPEN:
				Shop.ChangeSubState(Shop.SUB_STATE.BOOSTER);
				break;
			case Shop.SUB_STATE.BOOSTER_LIST:
				Shop.ChangeSubState(Shop.SUB_STATE.BOOSTER);
				break;
			case Shop.SUB_STATE.MY_COLLECTION:
				Shop.ChangeSubState(Shop.SUB_STATE.MAIN);
				break;
			default:
				throw new System.NotImplementedException();
		}
	}

	protected override void Trigger_TutorialScreen()
	{
		TutorialUIController.Release();
		StateMachine.ChangeState(STATES.Tutorial);
	}

	protected override void Trigger_TutorialExit()
	{
			// Keyboard input is restored and the tutorial UI released before moving to the main
			// menu.
			KeyboardInput.allowInput = true;
			TutorialUIController.Release();
			StateMachine.ChangeState(STATES.MainMenu);
	}
}

public class Leaderboard : State 
{
	public System.Collections.Generic.List<LeaderboardPlayerData> leaderboard;

	public Leaderboard()
	{
		state = STATES.Leaderboard;
	}

	protected override void Trigger_OnEnter()
	{
		// Requests leaderboards asynchronously. The leaderboard field keeps its old value, null on
		// a new object, until the reply arrives, and the reply is stored whatever its error string
		// says.
		MessageCreator._GetLeaderboards(GetLeaderboardsReply, false, 0);
	}

	void GetLeaderboardsReply(string error, System.Collections.Generic.List<LeaderboardPlayerData> leaderboards)
	{
		leaderboard = leaderboards;
	}

	protected override void Trigger_Back()
	{
		StateMachine.ChangeState(STATES.PlayMenu);
	}
}

public class LinksMenu : State 
{
	public LinksMenu()
	{
		state = STATES.LinksMenu;
	}

	protected override void Trigger_Back()
	{
		StateMachine.ChangeState(STATES.MainMenu);
	}
}

public class LanguageMenu : State 
{
	public LanguageMenu()
	{
		state = STATES.LanguageMenu;
	}

	protected override void Trigger_Back()
	{
		if(MainSupport.IsLoggedIn()) {
			StateMachine.ChangeState(STATES.MainMenu);
		}
		else {
			StateMachine.ChangeState(STATES.Tutorial);
		}
	}

}

public class DeckManagement : State 
{
	/// <summary>
	/// deckEditViewPage, cardPoolViewPage, buyInfluence and selectedCard are filled just before
	/// switching to the shop. -1 is their initial value, and the plain shop route resets
	/// selectedCard to -1.
	/// </summary>
	public DeckData deckBeingEdited = null;
	public bool buyInfluence = false;
	public int deckEditViewPage = -1;
	public int cardPoolViewPage = -1;
	public int selectedCard = -1;
	
	public DeckManagement()
	{
		state = STATES.DeckManagement;
	}

	protected override void Trigger_Back()
	{
		// Back steps out of the editor's sub-screens. CREATE_NEW and DELETE return to MAIN,
		// EDITING is handed to the editor's ExitMenu, and MAIN releases the editor and leaves for
		// the previous state or the main menu. Other sub-states do nothing.
		switch(DeckEditor.Instance.SubState)
		{
			case DeckEditor.SUB_STATE.MAIN :
				DeckEditor.Release();
				if(StateMachine.PreviousState != STATES.Null)
				{
					StateMachine.ChangeToPreviousState();
				}
				else
				{
					StateMachine.ChangeState(STATES.MainMenu);
				}
				break;
			case DeckEditor.SUB_STATE.CREATE_NEW:
				DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.MAIN);
				break;
			case DeckEditor.SUB_STATE.EDITING:
				DeckEditor.Instance.ExitMenu();
				break;
			case DeckEditor.SUB_STATE.DELETE:
				DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.MAIN);
				break;
		}
	}

	protected override void Trigger_CreateNewDeck()
	{
		DeckEditor.ChangeSubState( DeckEditor.SUB_STATE.CREATE_NEW );
	}

	protected override void Trigger_SymbolSelected()
	{
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.EDITING);
	}

	protected override void Trigger_EditDeck()
	{
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.EDITING);
	}

	protected override void Trigger_DeleteDeck()
	{
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.DELETE);
	}

	protected override void Trigger_ShopScreen()
	{
		deckEditViewPage = DeckEditor.Instance.deckEdit.GetCurrentPage();
		cardPoolViewPage = DeckEditor.Instance.cardPoolEdit.GetCurrentPage();
		buyInfluence = false;
		selectedCard = -1;
		DeckEditor.Instance.deckEdit.IsDeckChanged();
		StateMachine.ChangeState(STATES.ShopScreen);
	}

	protected override void Trigger_ShopScreenInfluence()
	{
		deckEditViewPage = DeckEditor.Instance.deckEdit.GetCurrentPage();
		cardPoolViewPage = DeckEditor.Instance.cardPoolEdit.GetCurrentPage();
		
		buyInfluence = true;
		// Saves the card class of the card currently shown zoomed in the editor.
		selectedCard = DeckEditor.Instance.zoomedCardView.DisplayedCard.CardClass;
		DeckEditor.Instance.deckEdit.IsDeckChanged();
		StateMachine.ChangeState(STATES.ShopScreen);
	}
}

public class DeckSelectionState : State 
{
	public DeckSelectionState()
	{
		state = STATES.DeckSelection;
	}

	protected override void Trigger_Back()
	{
		// In debug builds only, returning to any state other than MainMenu, SinglePlayerLobby,
		// FriendMatch, PlayMenu or none throws. Release builds skip this check.
		if(Debug.isDebugBuild && StateMachine.PreviousState != STATES.MainMenu &&
			StateMachine.PreviousState != STATES.SinglePlayerLobby &&
			StateMachine.PreviousState != STATES.Null && 
			StateMachine.PreviousState != STATES.FriendMatch && 
			StateMachine.PreviousState != STATES.PlayMenu)
		{
			throw new System.Exception("DeckSelection: invalid return state ");
		}
		
		if(StateMachine.PreviousState != STATES.Null)
		{
			StateMachine.ChangeToPreviousState();
		}
		else
		{
			StateMachine.ChangeState(STATES.MainMenu);
		}
	}

	protected override void Trigger_Default()
	{
		StateMachine.ChangeState(STATES.MainGame);
	}

	protected override void Trigger_OnExit()
	{
		// Clears the friend-match flags set by FriendMatch; joinCode keeps its value.
		FriendMatch.Reset();
	}
}

public class FriendMatch : State 
{
	/// <summary>
	/// Static, so the flags survive the switch to DeckSelectionState, which clears them on exit.
	/// </summary>
	public static bool friendlyMatchStarted = false;
	public static bool joining = false;
	public static int joinCode = 0;

	public static void Reset() {
		friendlyMatchStarted = false;
		joining = false;
	}
	
	public FriendMatch()
	{
		state = STATES.FriendMatch;
		_allowBattle = true;
	}

	protected override void Trigger_Back()
	{
		// Back clears only friendlyMatchStarted; joining keeps its value.
		friendlyMatchStarted = false;
		StateMachine.ChangeToPreviousState();
	}

	protected override void Trigger_CreateGame()
	{
		// CreateGame and JoinGame differ only in the joining flag, and both open the same deck
		// selection.
		joining = false;
		friendlyMatchStarted = true;
		DeckSelection.Show(null, Translations.GetString(1148));
	}

	protected override void Trigger_JoinGame()
	{
		joining = true;
		friendlyMatchStarted = true;
		DeckSelection.Show(null, Translations.GetString(1148));
	}

	
}


public class Tutorial : State 
{
	public Tutorial()
	{
		_allowBattle = false;
	}
	
	protected override void Trigger_Back()
	{
		// On the tutorial's first screen, Back offers to quit. On later screens, the tutorial is
		// marked UNDONE and the help menu opens.
		if(TutorialManager.Instance.CurrentTutorial == TutorialManager.TutorialProgress.FIRST_SCREEN) {
			GlobalUIController.ShowQuitDialog();
		} else {
			TutorialManager.Instance.CurrentTutorial = TutorialManager.TutorialProgress.UNDONE;
			StateMachine.ChangeState(STATES.HelpMenu);
		}
	}

	protected override void Trigger_ShopScreen()
	{
		StateMachine.ChangeState(STATES.ShopScreen);
	}

	/// <summary>
	/// A tutorial match that was played is over here.
	/// </summary>
	protected override void Trigger_OnEnter()
	{
		// A single chained assignment clears both tutorial-game flags.
		TutorialManager.GameStarted = Customization.tutorialGameStarted = false;
	}

	protected override void Trigger_TutorialGame()
	{
		TutorialUIController.Release();
		TutorialManager.Instance.StartNextTutorial();
	}

	protected override void Trigger_TutorialExit()
	{
		KeyboardInput.allowInput = true;
		TutorialManager.Instance.TutorialSkipped();
			// The exit target depends on where the tutorial was started: the main menu if it was
			// started from a menu, otherwise login.
			StateMachine.ChangeState(TutorialManager.startedFromMenu ? STATES.MainMenu : STATES.LoginScreen);
	}
	
	protected override void Trigger_LanguageMenu()
	{
		StateMachine.ChangeState(STATES.LanguageMenu);
	}
}

public class Register : State
{
	public Register()
	{
		_allowBattle = false;
	}
	
	/// <summary>
	/// Back from registration offers to quit instead of returning to a previous state.
	/// </summary>
	protected override void Trigger_Back()
	{
		GlobalUIController.ShowQuitDialog();
	}
	
	protected override void Trigger_Default()
	{
		StateMachine.ChangeState(STATES.MainMenu);
	}
}

public class QuestsScreen : State
{	

	/// <summary>
	/// Only the constructor is defined, so every trigger uses the base behavior, with Back
	/// returning to the previous state.
	/// </summary>
	public QuestsScreen()
	{
		state = STATES.QuestsMenu;
	}
}
