/// <summary>
/// The screens of the game. A value's name is its scene's name, and its number is the scene's
/// build index, so the order follows the scene order in the build settings (scene 0 is Splash).
/// Null is no screen.
/// </summary>
public enum STATES
{
	Null = -1,
	Splash,
	LoadingScreen,
	LoginScreen,
	MainMenu,
	OptionsScreen,
	HelpMenu,
	AccountManagement,
	SinglePlayerLobby,
	Leaderboard,
	ShopScreen,
	MainGame,
	DeckManagement,
	DeckSelection,
	FriendMatch,
	PlayMenu,
	Tutorial,
	LinksMenu,
	LanguageMenu,
	RegisterScreen,
	QuestsMenu
}
