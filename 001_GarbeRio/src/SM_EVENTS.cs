/// <summary>
/// The events of the state machine. State.Trigger calls the method named "Trigger_" plus the
/// event's name, so each name equals its method's.
/// </summary>
public enum SM_EVENTS
{
	Null,
	Default,
	OnEnter,
	OnExit,
	Back,
	Yes,
	No,
	StartOnlineGame,
	TutorialScreen,
	TutorialGame,
	TutorialExit,
	SymbolSelected,
	Statistics,
	ShopScreenInfluence,
	ShopScreen,
	QuickChallenge,
	PlayMenuScreen,
	Options,
	OnlineGame,
	OnlineAIGame,
	OfflineGame,
	ObserveGame,
	LinksMenu,
	Leaderboards,
	QuestsMenu,
	LanguageMenu,
	JoinGame,
	HelpMenu,
	GameOver,
	FriendMatch,
	EditDeck,
	DeleteDeck,
	DeckManager,
	CreateNewDeck,
	CreateGame,
	AIOpponentSelected,
	AccountManager
}
