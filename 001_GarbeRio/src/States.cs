/*
 * Factory that turns a STATES value into a new State object. Each call builds a fresh instance, so
 * instance fields start from their defaults.
 */
using System;
using UnityEngine;
using GarbeRio.Extraordinaries.Server;

public class States {

	public static State CreateState(STATES currentState)
	{
		// Enum names and class names differ in places: OptionsScreen gives Options, RegisterScreen
		// gives Register, and QuestsMenu gives QuestsScreen.
		switch (currentState) 
		{
			case STATES.Splash:				return new Splash();
			case STATES.LoadingScreen:		return new LoadingScreen();
			case STATES.LoginScreen:		return new LoginScreen();
			case STATES.MainMenu:			return new MainMenu();
			case STATES.OptionsScreen:		return new Options();
			case STATES.HelpMenu:			return new HelpMenu();
			case STATES.AccountManagement:	return new AccountManagement();
			case STATES.SinglePlayerLobby:	return new SinglePlayerLobby();
			case STATES.Leaderboard:		return new Leaderboard();
			case STATES.ShopScreen:			return new ShopScreen();
			case STATES.MainGame:			return new MainGame();
			case STATES.DeckManagement:		return new DeckManagement();
			case STATES.DeckSelection:		return new DeckSelectionState();
			case STATES.FriendMatch:		return new FriendMatch();
			case STATES.PlayMenu:			return new PlayMenuState();
			case STATES.Tutorial:			return new Tutorial();
			case STATES.LinksMenu:			return new LinksMenu();
			case STATES.LanguageMenu:		return new LanguageMenu();
			case STATES.RegisterScreen:		return new Register();
			case STATES.QuestsMenu:			return new QuestsScreen();
		}
		
		// Values without a case, including STATES.Null, throw, with the value appended to the
		// message.
		throw new Exception("error: no such scene" + currentState);
	}
}
