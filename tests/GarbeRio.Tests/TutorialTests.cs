using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;
using PID = GarbeRio.GameEngine.Player.PLAYER_ID;

// The tutorial: the rules tutorials against TutorialOpponent, the tutorial's progress,
// skipping it, and the shop tutorial's free booster and elite card.
public class TutorialTests : IDisposable
{
	GameServer server = GameServer.Start(0);
	string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioTutorialTests-" + Guid.NewGuid().ToString("N"));
	const string Email = "pupil@example.org";

	public void Dispose()
	{
		// The other tests play no tutorial.
		TutorialUIController.Release();
		TutorialManager.GameStarted = false;
		TutorialManager.startedFromMenu = false;
		typeof(TutorialManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Customization.tutorialGameStarted = Customization.tutorialOne = Customization.tutorialTwo = Customization.tutorialThree = false;
		MainSupport.boosterChosen = false;
		Host.Reset();
		server.Stop();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	// A fresh install started; the ShopScreen scene holds the shop tutorial's props.
	void Boot(params TutorialManager.TutorialProgress[] done)
	{
		Game.Release();
		TutorialUIController.Release();
		typeof(TutorialManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		TutorialManager.GameStarted = false;
		TutorialManager.startedFromMenu = false;
		ConnectionManager.ResetSession();
		typeof(StateMachine).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(StateMachine).GetField("changingState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		StateMachine.currentState = STATES.Null;
		StateMachine.currentStateObject = null;
		TestSupport.Boot(server.URL, dataFolder);
		SaveManager.TutorialsDone = done.Select(t => (int)t).ToList();
		Assert.True(Player.Press("buttonPressedForward"));
		Host.RunFrames(50);
	}

	void LogIn()
	{
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = Email, password = MessageCreator.HashString("pw") }));
		LoginReply login = (LoginReply)server.Reply(MessageSerializer.serialize(new LoginMessage { email = Email, password = MessageCreator.HashString("pw"), clientVersion = VersionNumber.VERSION_NUMBER }));
		ConnectionManager.SessionId = login.newSessionId;
	}

	static bool RunUntil(Func<bool> done, int seconds = 20)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done() && DateTime.Now < end)
		{
			Host.Tick();
			System.Threading.Thread.Sleep(5);
		}
		return done();
	}

	// A card's view, by the name the tutorial's steps look it up with.
	static UIButton View(string name)
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<UIButton>();
	}

	// The card the tutorial points at is tapped, then the node it goes to.
	static void Play(string view, Node node)
	{
		Assert.True(RunUntil(() => View(view) != null), view);
		Host.RunFrames(2);
		Assert.True(View(view).Tap());
		Host.RunFrames(16);
		Assert.True(MainGameUIController.Instance.grid.IfNodes.First(n => n.node == node).GetComponent<UIButton3D>().Tap());
	}

	static bool AtStep(Game game, int turn, int part)
	{
		return Host.Exceptions.Count > 0 || game.TurnNumber == turn && TutorialUIController.Instance.TurnPart == part;
	}

	static void Step(Game game, int turn, int part, int seconds = 20)
	{
		Assert.True(RunUntil(() => AtStep(game, turn, part), seconds));
	}

	// A button or card view the tutorial points at, by its name.
	static void Tap(string name)
	{
		Assert.True(RunUntil(() => GameObject.Find(name) != null), name);
		Host.RunFrames(2);
		Assert.True(GameObject.Find(name).GetComponent<UIButton>().Tap());
		Host.RunFrames(5);
	}

	static void TapNode(Node node)
	{
		Assert.True(MainGameUIController.Instance.grid.IfNodes.First(n => n.node == node).GetComponent<UIButton3D>().Tap());
	}

	// RULES_1 played from its first step to its victory step.
	static void PlayRules1(Game game)
	{
		// The column of the board: the enemy stronghold, the middle node, the own stronghold.
		Node enemyStronghold = game.Grid.GetNode(2, 1), middle = game.Grid.GetNode(2, 2), stronghold = game.Grid.GetNode(2, 3);

		// Turn 1: the card the tutorial draws is deployed, then moved to the middle.
		Play("Card70(Clone)", stronghold);
		Assert.True(RunUntil(() => AtStep(game, 1, 3)));
		Play("miniCard70(Clone)", middle);
		Assert.True(RunUntil(() => AtStep(game, 1, 5)));
		Assert.True(GameObject.Find("EndTurnButton").GetComponent<UIButton>().Tap());

		// Turn 2: TutorialOpponent deploys the same card and attacks; both die, and the board goes on.
		Assert.True(RunUntil(() => AtStep(game, 3, 1)));
		Assert.Empty(game.Grid.GetAllCreatures());
		Assert.Equal(70, game.LocalPlayer.Graveyard.cards.Single().CardClass);
		Assert.False(MainGameUIController.Instance.OngoingFight);

		// Turn 3: the next drawn card goes the same way.
		Play("Card76(Clone)", stronghold);
		Assert.True(RunUntil(() => AtStep(game, 3, 2)));
		Play("miniCard76(Clone)", middle);
		Assert.True(RunUntil(() => AtStep(game, 3, 3)));
		Assert.True(GameObject.Find("EndTurnButton").GetComponent<UIButton>().Tap());

		// Turn 4: the opponent's attacker dies against it; turn 5: it takes the enemy stronghold.
		Assert.True(RunUntil(() => AtStep(game, 5, 4), 30));
		Assert.Equal(PID.P1, middle.Card.Owner);
		Assert.Empty(game.Grid.GetCreaturesForPlayer(PID.P2));
		Play("miniCard76(Clone)", enemyStronghold);
		Assert.True(game.IsGameOver());
		Assert.True(RunUntil(() => AtStep(game, 5, 5)));
	}

	// RULES_2 on its board: the own stronghold, the resource location left of the column, the
	// deployment location above it, and the column up to the enemy stronghold.
	static void PlayRules2(Game game)
	{
		Node stronghold = game.Grid.GetNode(2, 4), resource = game.Grid.GetNode(1, 3), deployment = game.Grid.GetNode(1, 2);
		Node[] column = Enumerable.Range(0, 4).Select(y => game.Grid.GetNode(2, y)).ToArray();

		// Turns 1 and 3: the drawn creature goes forward, then onto the resource location.
		Play("Card17(Clone)", stronghold);
		Step(game, 1, 3);
		Play("miniCard17(Clone)", column[3]);
		Step(game, 1, 4);
		Tap("EndTurnButton");
		Step(game, 3, 1);
		Play("miniCard17(Clone)", resource);
		Step(game, 3, 2);
		Tap("EndTurnButton");

		// Turn 5: the next creature's ability weakens the enemy in the middle; the first takes the
		// deployment location.
		Step(game, 5, 1);
		Play("Card15(Clone)", stronghold);
		Step(game, 5, 2);
		Play("miniCard15(Clone)", column[3]);
		Step(game, 5, 4);
		Tap("miniCard15(Clone)");
		Tap("AbilityButton");
		Step(game, 5, 5);
		TapNode(column[2]);
		Step(game, 5, 6);
		Assert.Equal(1, ((CreatureStats)((Creature)column[2].Card).GetActiveStats()).strength);
		Play("miniCard17(Clone)", deployment);
		Step(game, 5, 7);
		Tap("EndTurnButton");

		// Turn 6: the opponent's spell destroys both; turn 7: the new creature, deployed on the
		// deployment location, beats the weakened enemy.
		Step(game, 7, 1);
		Assert.Empty(game.Grid.GetCreaturesForPlayer(PID.P1));
		Play("Card10(Clone)", deployment);
		Step(game, 7, 2);
		Play("miniCard10(Clone)", column[2]);
		Step(game, 7, 3);
		Assert.Empty(game.Grid.GetCreaturesForPlayer(PID.P2));
		Tap("EndTurnButton");

		// Turn 9: a spell on it, then it beats the creature the opponent brought; turn 11: it takes
		// the enemy stronghold.
		Step(game, 9, 1);
		Tap("Card59(Clone)");
		Tap("AbilityButton");
		Step(game, 9, 2);
		TapNode(column[2]);
		Step(game, 9, 3);
		Play("miniCard10(Clone)", column[1]);
		Step(game, 9, 4);
		Assert.Equal(PID.P1, column[1].Card.Owner);
		Tap("EndTurnButton");
		Step(game, 11, 2);
		Play("miniCard10(Clone)", column[0]);
		Assert.True(game.IsGameOver());
		Step(game, 11, 3);
	}

	// RULES_3 on a single column from the own stronghold (y 4) to the enemy's (y 0).
	static void PlayRules3(Game game)
	{
		Node[] column = Enumerable.Range(0, 5).Select(y => game.Grid.GetNode(2, y)).ToArray();

		// Turn 1: two cards drawn; the one the hero's loyalty pays for goes forward, the other is
		// deployed behind it; turn 3 both go forward.
		Step(game, 1, 3);
		Play("Card28(Clone)", column[4]);
		Step(game, 1, 4);
		Play("miniCard28(Clone)", column[3]);
		Step(game, 1, 5);
		Play("Card27(Clone)", column[4]);
		Step(game, 1, 6);
		Tap("EndTurnButton");
		Step(game, 3, 1);
		Play("miniCard28(Clone)", column[2]);
		Step(game, 3, 2);
		Play("miniCard27(Clone)", column[3]);
		Step(game, 3, 3);
		Tap("EndTurnButton");

		// Turn 5: the hero's ability destroys the enemy the opponent brought; both go forward; turn
		// 7: the enemy stronghold is taken.
		Step(game, 5, 1);
		Tap("HeroButton");
		Step(game, 5, 2);
		Tap("AbilityButton");
		Step(game, 5, 3);
		TapNode(column[1]);
		Step(game, 5, 5);
		Assert.Empty(game.Grid.GetCreaturesForPlayer(PID.P2));
		Play("miniCard28(Clone)", column[1]);
		Step(game, 5, 6);
		Play("miniCard27(Clone)", column[2]);
		Step(game, 5, 7);
		Tap("EndTurnButton");
		Step(game, 7, 1);
		Play("miniCard28(Clone)", column[0]);
		Assert.True(game.IsGameOver());
		Step(game, 7, 2);
	}

	// A tap after the victory: the tutorial is done and the tutorial screen follows; its play
	// button opens the next tutorial match.
	static Game NextTutorial(Game game, TutorialManager.TutorialProgress done)
	{
		Host.RunFrames(40);
		Assert.True(MainGameUIController.Instance.TutorialClickDisabler.GetComponent<UIButton3D>().Tap());
		Assert.True(RunUntil(() => Application.loadedLevelName == "Tutorial"));
		Assert.True(TutorialManager.Instance.IsTutorialDone(done));
		Tap("StartTutorialButton");
		Assert.True(RunUntil(() => Application.loadedLevelName == "MainGame" && Game.Instance != game && Game.Instance.TurnNumber == 1));
		return Game.Instance;
	}

	[Fact]
	public void AFreshInstallPlaysTheFirstRulesTutorialAgainstTheScriptedOpponentThenTheNextOpens()
	{
		Boot();
		Assert.Equal(STATES.Tutorial, StateMachine.currentState);

		// The tutorial screen's play button.
		Tap("StartTutorialButton");
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainGame && Game.Instance.TurnNumber == 1));
		Game game = Game.Instance;
		Assert.Equal(Game.GameType.TUTORIAL, game.Type);
		Assert.IsType<TutorialOpponent>(game.OpposingPlayer);
		Assert.Equal(TutorialManager.TutorialProgress.RULES_1, TutorialManager.Instance.CurrentTutorial);
		Assert.True(Customization.tutorialOne);
		// Its first step: the bird greets the player.
		Assert.Equal(1, TutorialUIController.Instance.TurnPart);
		Assert.Contains(Translations.GetString(1461).ToUpper(), MainGameUIController.Instance.TutorialBird.bubbleTextGO.GetComponent<SpriteText>().Text);
		PlayRules1(game);

		// A tap goes on: RULES_1 is done, the tutorial screen follows and its play button opens RULES_2.
		NextTutorial(game, TutorialManager.TutorialProgress.RULES_1);
		Assert.Equal(TutorialManager.TutorialProgress.RULES_2, TutorialManager.Instance.CurrentTutorial);
		Assert.True(Customization.tutorialTwo);
		Assert.Equal(1, TutorialUIController.Instance.TurnPart);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheTutorialChosenInTheHelpMenuPlays()
	{
		// The first tutorial done; the tutorial screen's Back opens the help menu.
		Boot(TutorialManager.TutorialProgress.RULES_1);
		Assert.True(Player.Press("buttonPressedBack"));
		Host.RunFrames(50);
		// The row "Tutorial 3", then the tutorial screen's play button: RULES_3, not the next one not done.
		Assert.True(GameObject.Find("HelpList").GetComponent<UIScrollList>().GetItem(2).gameObject.GetComponentInChildren<UIButton>().Tap());
		Host.RunFrames(50);
		Tap("StartTutorialButton");
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainGame && Game.Instance.TurnNumber == 1));
		Assert.Equal(TutorialManager.TutorialProgress.RULES_3, TutorialManager.Instance.CurrentTutorial);
		Assert.True(Customization.tutorialThree);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheThreeRulesTutorialsThenTheStarterMatchWonEndTheTutorialForGood()
	{
		Boot();
		LogIn();
		Tap("StartTutorialButton");
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainGame && Game.Instance.TurnNumber == 1));
		Game game = Game.Instance;
		PlayRules1(game);
		game = NextTutorial(game, TutorialManager.TutorialProgress.RULES_1);
		Assert.True(Customization.tutorialTwo);
		PlayRules2(game);
		game = NextTutorial(game, TutorialManager.TutorialProgress.RULES_2);
		Assert.True(Customization.tutorialThree);
		PlayRules3(game);
		game = NextTutorial(game, TutorialManager.TutorialProgress.RULES_3);
		Assert.Equal(TutorialManager.TutorialProgress.AI_STARTER, TutorialManager.Instance.CurrentTutorial);
		Assert.IsType<AIOpponent>(game.OpposingPlayer);
		Assert.False(Customization.tutorialOne || Customization.tutorialTwo || Customization.tutorialThree);

		// The AI leaves: won, the starter match is done; the result screen goes on to the tutorial.
		game.PlayController.Forfeit(PID.P2);
		MenuHandler menus = UnityEngine.Object.FindObjectOfType<MenuHandler>();
		Assert.True(RunUntil(() => menus.CurrentState == MenuHandler.GAMEMENU_STATES.RESULT && !UIManager.instance.blockInput));
		Assert.True(GameObject.Find("BackToMenuButton").GetComponent<UIButton>().Tap());
		Assert.True(RunUntil(() => Application.loadedLevelName == "Tutorial" && server.TutorialOf(Email).Done.Contains((int)TutorialManager.TutorialProgress.AI_STARTER)));
		// All four are done, on the device and on the server.
		foreach (TutorialManager.TutorialProgress done in new[] { TutorialManager.TutorialProgress.RULES_1, TutorialManager.TutorialProgress.RULES_2, TutorialManager.TutorialProgress.RULES_3, TutorialManager.TutorialProgress.AI_STARTER })
		{
			Assert.True(TutorialManager.Instance.IsTutorialDone(done));
			Assert.Contains((int)done, server.TutorialOf(Email).Done);
		}

		// Nothing is left: the login screen, and so on every later start.
		Tap("StartTutorialButton");
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.LoginScreen));
		Assert.False(TutorialManager.GameStarted);
		NextStartGoesToTheLoginScreen();
	}

	// A new start of the program: past the splash, the login screen.
	void NextStartGoesToTheLoginScreen()
	{
		Player.Boot(server.URL, dataFolder);
		Assert.True(Player.Press("buttonPressedForward"));
		Host.RunFrames(50);
		Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SkippingTheTutorialTellsTheServerAndTheLoginScreenFollowsFromThenOn()
	{
		Boot();
		LogIn();
		Assert.Equal(STATES.Tutorial, StateMachine.currentState);

		// The tutorial screen's skip button.
		Tap("SkipTutorialButton");
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.LoginScreen && server.TutorialOf(Email).Skipped));

		// The next start goes to the login screen.
		NextStartGoesToTheLoginScreen();
	}

	// The match, once it takes input, given up: the result screen's button goes on to that scene.
	static void GiveUp(string scene)
	{
		MenuHandler menus = null;
		Assert.True(RunUntil(() => (menus = UnityEngine.Object.FindObjectOfType<MenuHandler>()) != null && Game.Instance.TurnNumber > 0
			&& menus.CurrentState == MenuHandler.GAMEMENU_STATES.NONE && !UIManager.instance.blockInput, 60));
		Game.Instance.PlayController.Forfeit(Game.Instance.LocalPlayerID);
		Assert.True(RunUntil(() => menus.CurrentState == MenuHandler.GAMEMENU_STATES.RESULT && !UIManager.instance.blockInput));
		Assert.True(GameObject.Find("BackToMenuButton").GetComponent<UIButton>().Tap());
		Assert.True(RunUntil(() => Application.loadedLevelName == scene));
	}

	[Fact]
	public void AfterTheFirstTutorialMatchAndALobbyMatchBackFromTheLobbyGoesToThePlayMenu()
	{
		// A fresh install plays the first tutorial match, skips to the login and logs in; the new
		// account chooses its starter deck.
		Boot();
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = Email, password = MessageCreator.HashString("pw") }));
		Tap("StartTutorialButton");
		GiveUp("Tutorial");
		Tap("SkipTutorialButton");
		Player.Type("AccountName", Email);
		Player.Type("Password", "pw");
		Tap("LoginButton");
		Tap("ChooseDeckButton");
		Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));

		// A match against the lobby's first opponent, given up; the lobby's Back goes to the play menu,
		// though the history still holds the tutorial's match (the Tutorial state keeps no state value).
		Assert.True(Player.Press("buttonMainMenuPlay"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "PlayMenu"));
		Assert.True(Player.Press("buttonMainMenuOffline"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "SinglePlayerLobby"));
		Tap("EnemyTabNormal(Clone)");
		Assert.True(DeckSelection.DeckSelectionView.GetComponentsInChildren<UIButton>().First(b => b.data is int).Tap());
		GiveUp("SinglePlayerLobby");
		Assert.True(Player.Press("buttonPressedBack"));
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.PlayMenu));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheShopTutorialGivesTheFreeBoosterAndTheTutorialEliteCard()
	{
		Boot();
		LogIn();
		CardStorage.Instance.InitializeCards(server.PoolOf(Email).Select(e => new CardCountData(e.Key, e.Value)).ToList(), new System.Collections.Generic.List<DeckData>());
		int before = server.PoolOf(Email).Values.Sum();
		// Chosen in the help menu's tutorial list, then the tutorial screen leads to the shop.
		TutorialManager.startedFromMenu = true;
		TutorialManager.Instance.CurrentTutorial = TutorialManager.TutorialProgress.SHOP_BOOSTER;
		StateMachine.Trigger(SM_EVENTS.ShopScreen);

		// The free booster joins the pool, once.
		Assert.True(RunUntil(() => server.TutorialOf(Email).BoosterChosen && CardStorage.Instance.GetCardPool().Values.Sum() == before + 10));
		Assert.Equal(before + 10, server.PoolOf(Email).Values.Sum());
		Assert.True(MainSupport.boosterChosen);

		// The elite card the player picks joins it too.
		Card elite = CardManager.GetCopyOfCard(CardManager.NormalToElite.First(e => !(CardManager.GetReferenceCard(e.Key) is Hero)).Value);
		int had;
		CardStorage.Instance.GetCardPool().TryGetValue(elite.CardClass, out had);
		TutorialUIController.Instance.SetFreeEliteCard(elite);
		// The booster may have brought a copy already: one more is the server's answer.
		Assert.True(RunUntil(() => CardStorage.Instance.GetCardPool().TryGetValue(elite.CardClass, out int now) && now > had));
		Assert.Equal(elite.CardClass, server.TutorialOf(Email).FreeElite);

		// A tap goes on: the booster tutorial is done and the tutorial screen follows.
		Host.RunFrames(40);
		Assert.True(Shop.Instance.TutorialClickDisabler.GetComponent<UIButton3D>().Tap());
		Assert.True(RunUntil(() => Application.loadedLevelName == "Tutorial"));
		Assert.True(TutorialManager.Instance.IsTutorialDone(TutorialManager.TutorialProgress.SHOP_BOOSTER));
		Assert.Empty(Host.Exceptions);
	}
}
