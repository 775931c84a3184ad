/*
 * Handles menu and screen button presses for the game's UI. Most handlers follow one pattern: log
 * the handler name, play the shared click sound, then fire an SM_EVENTS event on StateMachine or
 * jump to a state with StateMachine.ChangeState. Some handlers work on other objects instead: the
 * DeckEditor singleton, LoginHandler components found by GameObject name, or external pages opened
 * through GoToUrl. Confirmation popups are built with SimplePopup and given a bool callback that
 * acts only when the answer is true.
 */
using System;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

public class GlobalUIController : MonoBehaviour
{
	private string output = string.Empty;
	private static string myLog = string.Empty;
	
	/// <summary>
	/// Plays the SelectUnit effect through AudioManager. Handlers call this before acting, so the
	/// click is heard even when the action that follows changes screens.
	/// </summary>
	public static void playSoundEffect()
	{
		// Play button sound
		AudioManager._PlaySfx(SFX.SelectUnit);
	}

	/// <summary>
	/// Fires the Default event. The state machine, not this class, decides which state counts as
	/// forward from the current one.
	/// </summary>
	void buttonPressedForward()
	{
		Debug.Log("buttonPressedForward");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Default);
	}
	
	void buttonPressedBack()
	{
		Debug.Log("buttonPressedBack");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Back);
	}
	
	void buttonPressedYes()
	{
		Debug.Log("buttonPressedYes");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Yes);
	}
	
	void buttonPressedNo()
	{
		Debug.Log("buttonPressedNo");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.No);
	}

	/// <summary>
	/// Builds a small popup with No and Yes labels and QuitDelegate as its callback. The two
	/// position changes run after Initialize, so they are the last values set here. They move the
	/// No button to local x -5 and the message to local y 4.3, keeping the other coordinates.
	/// </summary>
	public static void ShowQuitDialog()
	{
		SimplePopup dialog = SimplePopup._PopupSmall();
		dialog.Initialize (QuitDelegate, string.Empty, Translations.GetString(TranslationIndices.GameLobby_AreYouSureQuit), true, -49f, true, Translations.GetString(TranslationIndices.Chat_No), true, Translations.GetString(TranslationIndices.Chat_Yes), true, true);
		Vector3 pos = dialog.ButtonNo.transform.localPosition;
		Vector3 msgPos = dialog.Message.transform.localPosition;
		dialog.ButtonNo.transform.localPosition = new Vector3(-5f, pos.y, pos.z);
		dialog.Message.transform.localPosition = new Vector3(msgPos.x, 4.3f, msgPos.z);
	}

	/// <summary>
	/// Receives the popup answer. False returns with no effect; true calls Application.Quit, which
	/// does nothing when running inside the Unity editor.
	/// </summary>
	public static void QuitDelegate(bool quit)
	{
		if(!quit) return;
		Application.Quit();
	}

	/// <summary>
	/// The main-menu login button fires the generic Back event rather than a dedicated login event.
	/// </summary>
	void buttonMainMenuLogin()
	{
		Debug.Log("buttonMainMenuLogin");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Back);
	}
	
	/// <summary>
	/// Skips the event table and goes straight to RegisterScreen through ChangeState.
	/// </summary>
	void buttonMainMenuRegister()
	{
		playSoundEffect();
		StateMachine.ChangeState(STATES.RegisterScreen);
	}
	
	/// <summary>
	/// Quits at once, with no click sound and no confirmation, unlike ShowQuitDialog.
	/// </summary>
	void buttonMainMenuExitGame()
	{
		Debug.Log("buttonMainMenuExitGame");

		Application.Quit();
	}
	
	/// <summary>
	/// Quick challenge is locked below level 3. For example, currentLevel 2 shows the tooltip
	/// popup, while 3 or higher plays the click and fires QuickChallenge. The locked branch plays
	/// no sound.
	/// </summary>
	void buttonMainMenuQuickChallenge()
	{
		if (XPManager.Instance.currentLevel < 3)
		{
			SimplePopup dialog = SimplePopup._PopupSmall();
			// string.Replace changes every "5" in the translated tooltip to "3", not just the
			// first one.
			string tips = Translations.GetString(TranslationIndices.QuickChallenge_Tooltip).Replace("5",3.ToString());
			dialog.Initialize(string.Empty, tips, true, -45f);
			// Shrinks the child named TextBoxBG to 75% height, then moves and resizes the message
			// to fit the smaller box.
			dialog.transform.FindChild("TextBoxBG").localScale = new Vector3(1f, 0.75f, 1f);
			dialog.Message.transform.localPosition = new Vector3(0f, 1f, -0.02f);
			dialog.Message.SetCharacterSize(1.5f);
		}
		else
		{
			Debug.Log("buttonMainMenuQuickChallenge");
			playSoundEffect();
			StateMachine.Trigger(SM_EVENTS.QuickChallenge);
		}
	}
	
	void buttonMainMenuOnline()
	{
		Debug.Log("buttonMainMenuOnline");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.OnlineGame);
	}
	
	void buttonMainMenuOffline()
	{
		Debug.Log("buttonMainMenuOffline");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.OfflineGame);
	}
	
	void buttonMainMenuFriendMatch()
	{
		Debug.Log("buttonMainMenuFriendMatch");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.FriendMatch);
	}
	
	void buttonMainMenuDeckManager()
	{
		Debug.Log("buttonMainMenuDeckManager");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.DeckManager);
	}

	void buttonMainMenuHelpMenu()
	{
		Debug.Log("buttonMainMenuHelpMenu");
		
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.HelpMenu);
	}

	void buttonMainMenuShop()
	{
		Debug.Log("buttonMainMenuShop");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.ShopScreen);
	}
	
	void buttonMainMenuCreateGame()
	{
		Debug.Log("buttonGameLobbyCreateGame");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.CreateGame);
	}
	
	void buttonMainMenuJoinGame()
	{
		Debug.Log("buttonGameLobbyJoinGame");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.JoinGame);
	}
	
	void buttonMainMenuObserveGame()
	{
		Debug.Log("buttonGameLobbyObserveGame");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.ObserveGame);
	}
	
	void buttonMainMenuLeaderboards()
	{
		Debug.Log("buttonGameLobbyLeaderboards");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Leaderboards);
	}
	
	void buttonMainMenuQuests()
	{
		Debug.Log("buttonGameLobbyQuests");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.QuestsMenu);
	}
	
	void buttonMainMenuAccountManagement()
	{
		Debug.Log("buttonMainMenuAccountManagement");
		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.AccountManager);
	}
	
	/// <summary>
	/// Only logs and plays the click; no state change follows.
	/// </summary>
	void buttonMainMenuStatistics()
	{
		Debug.Log("buttonMainMenuStatistics");

		playSoundEffect();
	}
	
	/// <summary>
	/// Fires the same HelpMenu event as buttonMainMenuHelpMenu, so both buttons lead to the same
	/// transition.
	/// </summary>
	void buttonMainMenuTutorial()
	{
		Debug.Log("buttonMainMenuTutorial");

		playSoundEffect();
		// switch to the help menu.
		StateMachine.Trigger(SM_EVENTS.HelpMenu);
	}
	
	void buttonTutorialStart()
	{
		Debug.Log("buttonTutorialStart");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.TutorialGame);
	}
	
	void buttonTutorialSkip()
	{
		Debug.Log("buttonTutorialSkip");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.TutorialExit);
	}
	
	void buttonMainMenuOptions()
	{
		Debug.Log("buttonMainMenuOptions");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.Options);
	}
	
	void buttonMainMenuLanguages()
	{
		Debug.Log("buttonMainMenuLanguages");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.LanguageMenu);
	}
	
	void buttonMainMenuLinks()
	{
		Debug.Log("buttonMainMenuLinks");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.LinksMenu);
	}
	
	void buttonMainMenuPlay()
	{
		Debug.Log("buttonMainMenuPlay");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.PlayMenuScreen);
	}
	
	void buttonMainMenuKickstarter()
	{
		Debug.Log("buttonMainMenuKickstarter");

		playSoundEffect();
		KickstarterHandler.KickstarterLinkPressed();
	}
	
	void buttonMainMenuPractice()
	{
		Debug.Log("buttonMainMenuPractice");

		playSoundEffect();

		// Starts the offline game directly through GridTest with a false argument, without going
		// through the state machine.
		GridTest.StartOfflineGame(false);
	}
	
	/// <summary>
	/// Looks up the GameObject named RegisterMenu and the LoginHandler on that same object, then
	/// passes it the entered name, password and email. If no object has that name, Find returns
	/// null and GetComponent throws. No click sound plays.
	/// </summary>
	void buttonRegisterRegister()
	{
		RegisterMenu rm = GameObject.Find("RegisterMenu").GetComponent<RegisterMenu>();
		LoginHandler lh = rm.GetComponent<LoginHandler>();
		lh.SetUserDetails(rm.AccountName(), rm.Password(), rm.Email());
	}
	
	/// <summary>
	/// Returns to MainMenu through ChangeState, with no sound.
	/// </summary>
	void buttonRegisterCancel()
	{
		StateMachine.ChangeState(STATES.MainMenu);
	}

	/// <summary>
	/// Asks for confirmation with useExistingConfirm as the callback. The message text reuses the
	/// GameLobby_AreYouSureQuit translation.
	/// </summary>
	void buttonRegisterUseExisting()
	{
		SimplePopup dialog = SimplePopup._PopupSmall ();
		dialog.Initialize (useExistingConfirm, string.Empty, Translations.GetString(TranslationIndices.GameLobby_AreYouSureQuit), true, -20f, true, true, false, true);
	}

	/// <summary>
	/// Sets the logged-out flag and clears the stored login data before changing to LoginScreen, so
	/// the login screen opens after that data is already gone.
	/// </summary>
	void useExistingConfirm(bool confirm)
	{
		if (!confirm)
			return;
		SaveManager.LoggedOut = true;
		SaveManager.CleanLoginInfo();
		StateMachine.ChangeState(STATES.LoginScreen);
	}
	
	/// <summary>
	/// Reads the account name, password and remember-me choice from the object named LoginMenu and
	/// hands them to the LoginHandler on that object.
	/// </summary>
	void buttonLoginLogin()
	{
		playSoundEffect();

		LoginMenu lm = GameObject.Find("LoginMenu").GetComponent<LoginMenu>();
		LoginHandler lh = lm.GetComponent<LoginHandler>();
		lh.Login(lm.AccountName(), lm.Password(), lm.RememberMe());
	}
	
	/// <summary>
	/// Uses the same LoginMenu lookup as buttonLoginLogin, but starts the Facebook flow instead;
	/// the log line is written after the call returns.
	/// </summary>
	void buttonLoginFacebook() {

		playSoundEffect();
		
		LoginMenu lm = GameObject.Find("LoginMenu").GetComponent<LoginMenu>();
		LoginHandler lh = lm.GetComponent<LoginHandler>();
		lh.FacebookLogin();
		Debug.Log("Facebook login pressed");
	}
	
	void buttonRegisterFacebook()
	{
		playSoundEffect();
		
		RegisterMenu rm = GameObject.Find("RegisterMenu").GetComponent<RegisterMenu>();
		LoginHandler lh = rm.GetComponent<LoginHandler>();
		lh.FacebookRegistration();
		Debug.Log("Facebook register pressed");
	}
	
	/// <summary>
	/// Offline mode is started by a static LoginMenu method, so no menu object lookup is needed.
	/// </summary>
	void buttonLoginPlayOffline()
	{
		playSoundEffect();

		LoginMenu.StartOfflineMode();
	}
	
	void buttonLoginPrivacy()
	{
		Debug.Log("buttonLoginPrivacy");
		playSoundEffect();
		
		// Platforms other than the two below leave url null. Those players hear the click, but
		// no page opens.
		string url = null;
		PLATFORM platform = MessageCreator.GetPlatform();
		if(platform == PLATFORM.ANDROID)
		{ 
			url = "http://www.publisher-two.example/privacy-policy-android/"; 
		}
		else if(platform == PLATFORM.IOS)
		{ 
			url = "http://www.publisher-three.example/privacy-policy-ios/"; 
		}
		
		if(url != null) 
			GoToUrl(url);
	}
	
	void toggleRememberMe()
	{
		
	}
	
	/// <summary>
	/// Only logs and plays the click.
	/// </summary>
	void buttonDeckManagerManage()
	{
		Debug.Log("buttonDeckManagerManage");
		playSoundEffect();
	}
	
	void buttonDeckManagerShop()
	{
		Debug.Log("buttonDeckManagerShop");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.ShopScreen);
	}
	
	void buttonDeckManagerCreateDeck()
	{
		Debug.Log("buttonDeckManagerCreateDeck");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.CreateNewDeck);
	}
	
	void buttonDeckManagerSymbolSelected()
	{
		Debug.Log("buttonDeckManagerSymbolSelected");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.SymbolSelected);
	}
	
	public void buttonDeckManagerEditDeck()
	{
		playSoundEffect();

		StateMachine.Trigger(SM_EVENTS.EditDeck);
	}
	
	void buttonDeckManagerDelete()
	{
		Debug.Log("buttonDeckManagerDelete");

		playSoundEffect();
		StateMachine.Trigger(SM_EVENTS.DeleteDeck);
	}
	
	/// <summary>
	/// The four scroll handlers move either the card pool view or the deck view on
	/// DeckEditor.Instance. They need a live DeckEditor instance.
	/// </summary>
	void buttonDeckManagerCardpoolScrollLeft()
	{
		playSoundEffect();

		DeckEditor.Instance.cardPoolEdit.MoveLeft();
	}
	
	void buttonDeckManagerCardpoolScrollRight()
	{
		playSoundEffect();

		DeckEditor.Instance.cardPoolEdit.MoveRight();
	}
	
	void buttonDeckManagerDeckScrollLeft()
	{
		playSoundEffect();

		DeckEditor.Instance.deckEdit.MoveLeft();
	}
	
	void buttonDeckManagerDeckScrollRight()
	{
		playSoundEffect();

		DeckEditor.Instance.deckEdit.MoveRight();
	}
	
	/// <summary>
	/// Sort, Stats and Done switch DeckEditor's own sub state and do not touch the global
	/// StateMachine.
	/// </summary>
	void buttonDeckManagerSort()
	{
		Debug.Log("buttonDeckManagerSort");

		playSoundEffect();
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.SORT);
	}
	
	void buttonDeckManagerStats()
	{
		Debug.Log("buttonDeckManagerStats");

		playSoundEffect();
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.STATS);
	}
	
	void buttonDeckManagerEditDone()
	{
		Debug.Log("buttonDeckManagerEditDone");

		playSoundEffect();
		DeckEditor.ChangeSubState(DeckEditor.SUB_STATE.MAIN);
	}
	
	/// <summary>
	/// Each press advances the card pool to its next faction filter; the card-type button does the
	/// same for card types.
	/// </summary>
	void buttonDeckManagerChangeFactionFilter()
	{
		playSoundEffect();

		DeckEditor.Instance.cardPoolEdit.ChangeToNextFactionFilter();
	}
	
	void buttonDeckManagerChangeCardTypeFilter()
	{
		playSoundEffect();

		DeckEditor.Instance.cardPoolEdit.ChangeToNextCardTypeFilter();
	}
	
	void buttonDeckManagerExitMenu()
	{
		playSoundEffect();

		DeckEditor.Instance.ExitMenu();
	}

	void buttonDeckManagerExit()
	{
		// use the same back animation as the global back button
		buttonPressedBack();
	}

	/// <summary>
	/// Saving and leaving are both handled inside DeckEditor.ExitAndSave.
	/// </summary>
	void buttonDeckManagerExitAndSave()
	{
		playSoundEffect();
		
		DeckEditor DE = DeckEditor.Instance;
		DE.ExitAndSave();
	}
	
	void buttonDeckManagerTrashMenu()
	{
		playSoundEffect();

		DeckEditor.Instance.TrashMenu();
	}
	
	void buttonDeckManagerClearDeck()
	{
		playSoundEffect();

		DeckEditor.Instance.ClearDeck();
	}
	
	void buttonDeckManagerDeleteDeck()
	{
		playSoundEffect();
		
		DeckEditor DE = DeckEditor.Instance;
		DE.DeleteDeck();
	}
	
	void buttonDeckManagerHideConfirmMenus()
	{
		playSoundEffect();

		DeckEditor.Instance.HideConfirmMenus();
	}
	
	/// <summary>
	/// Searches the scene for a SinglePlayerManager. If none exists, the as-cast yields null and
	/// the next call throws.
	/// </summary>
	void buttonSPLobbyInfo()
	{
		Debug.Log("buttonSPLobby Info");
		playSoundEffect();
		
		SinglePlayerManager SPLobbyManager = FindObjectOfType(typeof(SinglePlayerManager)) as SinglePlayerManager;
		SPLobbyManager.OpenScenarioInfoPopup();
	}
	
	/// <summary>
	/// Single route for every external link in this class; all of them pass through
	/// MainSupport.OpenURL.
	/// </summary>
	void GoToUrl(String url)
	{
		MainSupport.OpenURL(url);
	}
	
	void buttonLinksWebsite()
	{
		Debug.Log("buttonLinksWebsite");
		playSoundEffect();
		
		GoToUrl("http://www.game-site.example/");
	}

	void buttonLinksForum()
	{
		Debug.Log("buttonLinksForum");
		playSoundEffect();

		GoToUrl("http://www.game-site.example/forum/");
	}

	void buttonLinksFacebook()
	{
		Debug.Log("buttonLinksFacebook");
		playSoundEffect();

		GoToUrl("http://www.facebook.com/ExampleGamePage");
	}

	void buttonLinksGooglePlus()
	{
		Debug.Log("buttonLinksGooglePlus");
		playSoundEffect();
		
		GoToUrl("https://plus.google.com/+ExampleGamePage");
	}

	void buttonLinksTwitter()
	{
		Debug.Log("buttonLinksTwitter");
		playSoundEffect();

		GoToUrl("http://twitter.com/examplegamepage");
	}
	
	/// <summary>
	/// Like buttonLinksCustomerService, this only logs and plays the click; no page opens.
	/// </summary>
	void buttonLinksMoreGames()
	{
		Debug.Log("buttonLinksMoreGames");
		playSoundEffect();
	}
	
	void buttonLinksCustomerService()
	{
		Debug.Log("buttonLinksCustomerService");
		playSoundEffect();

	}
	
	void buttonLinksGameCircle()
	{

	}
}
