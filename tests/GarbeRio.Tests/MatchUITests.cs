using System;
using System.IO;
using System.Linq;
using GarbeRio.GameEngine;
using GenericServer;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;
using Xunit;
using static TestSupport;
using PID = GarbeRio.GameEngine.Player.PLAYER_ID;
using UI_MODE = MainGameUIController.UI_MODE;

public class MatchUITests
{
	// A fresh start of the player.
	static void Boot(string server)
	{
		TestSupport.Boot(server, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MatchUITests-" + Guid.NewGuid()));
	}

	// Frames run until the match has started and its board is built.
	static Game WaitForMatch()
	{
		WaitFor(() => StateMachine.currentState == STATES.MainGame && Game.Instance != null && Game.Instance.TurnNumber > 0 && ui != null && ui.grid.IfNodes.Count > 0);
		// The intro shows the heroes, then goes (input is locked meanwhile).
		MenuHandler menus = UnityEngine.Object.FindObjectOfType<MenuHandler>();
		WaitFor(() => menus.CurrentState == MenuHandler.GAMEMENU_STATES.NONE && !UIManager.instance.blockInput, 10);
		// A card's first tap within 0.3 s of the start counts as a double tap (zoom).
		Host.RunFrames(20);
		return Game.Instance;
	}

	static Game StartPractice()
	{
		Boot("http://127.0.0.1:9/");
		Assert.True(Player.Press("buttonMainMenuPractice"));
		return WaitForMatch();
	}

	static MainGameUIController ui { get { return MainGameUIController.Instance; } }

	static UIButton Tappable(Card card)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(IfMainGameCard)).Cast<IfMainGameCard>().First(v => v.Card == card).GetComponent<UIButton>();
	}

	internal static void TapNode(Node node)
	{
		Assert.True(ui.grid.IfNodes.First(n => n.node == node).GetComponent<UIButton3D>().Tap());
		Host.RunFrames(2);
	}

	internal static void TapCard(Card card)
	{
		Assert.True(Tappable(card).Tap());
		// Two taps on a card within 0.3 s zoom it.
		Host.RunFrames(16);
	}

	static UIButton Button(string name)
	{
		return GameObject.Find(name).GetComponent<UIButton>();
	}

	// A hand creature that can be deployed now, and a node for it.
	internal static Tuple<Creature, Node> Deployable(Game game)
	{
		foreach (Creature c in game.LocalPlayer.HandCards.cards.OfType<Creature>())
		{
			Customization.DEPLOYABLE_REASON reason;
			Node node = game.Grid.GetAllNodes().FirstOrDefault(n => Customization.CanDeployToNode(PID.P1, c, n, out reason)
				&& Customization.PlayerDeploysCreature(game, PID.P1, c, n, true, reason));
			if (node != null) return Tuple.Create(c, node);
		}
		return null;
	}

	[Fact]
	public void PlayATurnByHandAgainstTheAI()
	{
		Game game = StartPractice();
		Assert.Equal(PID.P1, game.PlayerIDWithTurn);

		// Select a hand creature, then a node: it is deployed there.
		(game.LocalPlayer.GetPlayerStats() as PlayerStats).resources = 20;
		Put(game, 9, PID.P1, null);
		Host.RunFrames(2);
		var deploy = Deployable(game);
		TapCard(deploy.Item1);
		Assert.Equal(UI_MODE.UNIT_DEPLOY, ui.UIMode);
		Assert.Same(deploy.Item1, ui.SelectedCard());
		TapNode(deploy.Item2);
		Assert.Same(deploy.Item2, deploy.Item1.HostNode);
		Assert.Equal(UI_MODE.STANDARD, ui.UIMode);
		Assert.DoesNotContain(deploy.Item1, game.LocalPlayer.HandCards.cards);

		// End the turn; the AI plays its turn and gives it back.
		Assert.True(Button("EndTurnButton").Tap());
		Assert.Equal(PID.P2, game.PlayerIDWithTurn);
		WaitFor(() => game.PlayerIDWithTurn == PID.P1 || game.IsGameOver(), 300);
		Assert.Equal(3, game.TurnNumber);
	}

	// A card of the card base put into the match for a side: on a node, or in the hand.
	static Card Put(Game game, int cardClass, PID owner, Node node)
	{
		Card card = CardManager.GetCopyOfCard(game, cardClass, 9000 + cardClass + (int)owner * 500, owner);
		if (node != null) (card as Creature).HostNode = node;
		else game.PlayerWithID(owner).HandCards.cards.Add(card);
		return card;
	}

	[Fact]
	public void FightAbilityAndSpellOnAChosenTarget()
	{
		Game game = StartPractice();
		(game.LocalPlayer.GetPlayerStats() as PlayerStats).resources = 20;
		Node[] free = game.Grid.GetAllNodes().Where(n => n.Card == null && (n.GetActiveStats() as NodeStats).type != NodeStats.NODE_TYPE.STRONGHOLD).ToArray();
		Node from = free.First(n => game.Grid.AdjacentNodesTo(n).Any(a => a.Card == null && free.Contains(a)));
		Node to = game.Grid.AdjacentNodesTo(from).First(a => a.Card == null && free.Contains(a));
		Card attacker = Put(game, 3, PID.P1, from);
		Card defender = Put(game, 4, PID.P2, to);
		Node[] rest = free.Where(n => n != from && n != to && n.Card == null).ToArray();
		Card dragon = Put(game, 183, PID.P1, rest[0]);
		Card target = Put(game, 6, PID.P2, rest[1]);
		Card other = Put(game, 7, PID.P2, rest[2]);
		Card spell = Put(game, 186, PID.P1, null);
		int fights = 0;
		game.PlayController.FightOverEvent += () => fights++;
		Host.RunFrames(3);

		// Select a creature, then tap an enemy next to it: it moves into a fight.
		TapCard(attacker);
		Assert.Equal(UI_MODE.CARD_INSPECT, ui.UIMode);
		TapCard(defender);
		Assert.Equal(1, fights);
		Assert.Equal(UI_MODE.STANDARD, ui.UIMode);

		// A creature's ability: selected, the ability button, its target mode, then the target.
		TapCard(dragon);
		Assert.True(Button("AbilityButton").Tap());
		Assert.Equal(UI_MODE.ANY_CREATURE_SELECTION, ui.UIMode);
		Assert.Same(dragon, ui.AbilityCard);
		// A hand card is no target: the tap does nothing.
		TapCard(spell);
		Assert.Equal(UI_MODE.ANY_CREATURE_SELECTION, ui.UIMode);
		TapCard(target);
		Assert.True(dragon.Ability.usedThisTurn);
		Assert.Equal(UI_MODE.STANDARD, ui.UIMode);

		// A spell from the hand on a chosen enemy, by tapping the node it stands on.
		TapCard(spell);
		Assert.Equal(UI_MODE.ABILITY_ACTIVATION, ui.UIMode);
		Assert.True(Button("AbilityButton").Tap());
		Assert.Equal(UI_MODE.ENEMY_CREATURE_SELECTION, ui.UIMode);
		TapNode(rest[2]);
		Assert.DoesNotContain(spell, game.LocalPlayer.HandCards.cards);
		Assert.Equal(UI_MODE.STANDARD, ui.UIMode);

		// The hero's ability: the hero button, then the ability button.
		Assert.True(Button("HeroButton").Tap());
		Assert.Equal(UI_MODE.HERO_SELECTION, ui.UIMode);
		Assert.True(Button("AbilityButton").Tap());
		Assert.True(game.LocalPlayer.HeroCard.Ability.usedThisTurn);
		Assert.Equal(UI_MODE.STANDARD, ui.UIMode);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ZoomACardAndGoBack()
	{
		Game game = StartPractice();
		Card card = game.LocalPlayer.HandCards.cards[0];
		TapCard(card);
		UI_MODE selected = ui.UIMode;

		// A second tap on the selected card zooms it; the view's tap takes it back.
		Assert.True(Tappable(card).Tap());
		Host.RunFrames(20);
		Assert.Equal(UI_MODE.ZOOMED_CARD_VIEW_NON_BATCHED, ui.UIMode);
		Assert.Equal(card.CardClass, ZoomedCardView.Instance.DisplayedCard.CardClass);
		Assert.True(ZoomedCardView.Visible);
		Assert.True(Button("DismissButton").Tap());
		Host.RunFrames(40);
		Assert.False(ZoomedCardView.Visible);
		Assert.Null(ZoomedCardView.Instance.DisplayedCard);
		Assert.Equal(selected, ui.UIMode);

		// Zoomed again, then the match ends: the view goes and the match stays over.
		Assert.True(Tappable(card).Tap());
		Host.RunFrames(20);
		ui.Forfeit();
		Assert.Equal(UI_MODE.GAME_OVER, ui.UIMode);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OnlineAIMatchTellsTheServerItsStartAndWinner()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			Boot(server.URL);
			ConnectionManager.SessionId = Register(server, "ann@example.org");
			StateMachine.ChangeState(STATES.PlayMenu);
			Host.RunFrames(2);
			StateMachine.Trigger(SM_EVENTS.OnlineAIGame);
			Game game = WaitForMatch();
			GameServer.AIMatch match = Assert.Single(server.AIMatches);
			Assert.Equal(match.AIHero, game.OpposingPlayer.HeroCard.CardClass);
			Assert.Null(match.Winner);

			ui.Forfeit();
			WaitFor(() => match.Winner != null, 10);
			Assert.Equal(WinnerInfo.Opponent, match.Winner);
			WaitFor(() => ConnectionManager.isEmptyBuffer(), 10);
		}
		finally { server.Stop(); }
	}

	static void RunUntilInputFree(MenuHandler menus, MenuHandler.GAMEMENU_STATES state)
	{
		WaitFor(() => menus.CurrentState == state && !UIManager.instance.blockInput, 10);
	}

	[Fact]
	public void PauseForfeitAndTheResultScreenBackToTheMenu()
	{
		Game game = StartPractice();
		MenuHandler menus = UnityEngine.Object.FindObjectOfType<MenuHandler>();

		// The pause menu, then its forfeit button: the AI wins.
		Assert.True(Button("PauseButton").Tap());
		RunUntilInputFree(menus, MenuHandler.GAMEMENU_STATES.PAUSEMENU);
		Assert.True(ui.isPauseMenuOpen);
		Assert.True(Button("menuForfeitButton").Tap());
		Assert.True(game.IsGameOver());
		Assert.Equal(UI_MODE.GAME_OVER, ui.UIMode);

		// The result screen: a loss by forfeit, no XP; its button leads back to the main menu.
		RunUntilInputFree(menus, MenuHandler.GAMEMENU_STATES.RESULT);
		Assert.Equal("DEFEAT", GameObject.Find("LabelTitle").GetComponent<SpriteText>().Text);
		Assert.Equal("A PLAYER FORFEITED THE MATCH.", GameObject.Find("LabelSubTitle").GetComponent<SpriteText>().Text);
		// Played offline: no XP is counted.
		Assert.Equal("-", GameObject.Find("LocalPlayerStats").transform.FindChild("XP").FindChild("Change").GetComponent<SpriteText>().Text);
		Assert.True(Button("BackToMenuButton").Tap());
		WaitFor(() => StateMachine.currentState == STATES.MainMenu, 10);
	}

	[Fact]
	public void ResultScreenOfACampaignWinShowsItsXP()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			Boot(server.URL);
			ConnectionManager.SessionId = Register(server, "bob@example.org");
			StateMachine.ChangeState(STATES.SinglePlayerLobby);
			WaitFor(() => Application.loadedLevelName == "SinglePlayerLobby", 10);
			// The opponent the lobby offers and the player picks (as in EngineTests).
			SinglePlayerGame.Instance.chosenEnemy = new EnemyScenario(EnemyScenario.ScenarioType.Territory, (Hero)CardManager.GetCopyOfCard(50), 20, SinglePlayerGame.GetStarRatingForLevel(20), 0);
			SinglePlayerGame.gameStarted = true;
			GridTest.StartOfflineGame(false);
			Game game = WaitForMatch();
			MenuHandler menus = UnityEngine.Object.FindObjectOfType<MenuHandler>();
			// The intro shows the player's level and the AI's as the lobby offered it.
			Assert.Equal(new[] { "Level 1", "Level 20" }, UnityEngine.Object.FindObjectsOfType<SpriteText>().Where(t => t.name == "Player rating").Select(t => t.Text).OrderBy(t => t).ToArray());

			// The AI leaves: a win, with the scenario's XP and the new level.
			game.PlayController.Forfeit(PID.P2);
			RunUntilInputFree(menus, MenuHandler.GAMEMENU_STATES.RESULT);
			Assert.Equal("VICTORY", GameObject.Find("LabelTitle").GetComponent<SpriteText>().Text);
			Transform local = GameObject.Find("LocalPlayerStats").transform;
			Assert.Equal("+" + SinglePlayerGame.Instance.GetXPGainFromScenario(), local.FindChild("XP").FindChild("Change").GetComponent<SpriteText>().Text);
			Assert.StartsWith(Translations.GetString(1377) + " ", local.FindChild("LocalHero").FindChild("ResultScreenLocalHeroInfo(Clone)").FindChild("Player level").GetComponent<SpriteText>().Text);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<SpriteText>(), t => t.name == "Player level" && t.Text == "Level 20");

			// Back to the campaign's lobby.
			Assert.True(Button("BackToMenuButton").Tap());
			WaitFor(() => StateMachine.currentState == STATES.SinglePlayerLobby && ConnectionManager.isEmptyBuffer(), 10);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void AnIdlePlayerIsAskedThenTimedOut()
	{
		Game game = StartPractice();
		MenuHandler menus = UnityEngine.Object.FindObjectOfType<MenuHandler>();
		Game.VictoryType? end = null;
		game.GameOverEvent += (w, v) => end = v;

		// No tap in the player's turn: the timeout view asks (in the last 12 s), its button gives
		// the time back.
		Host.RunFrames((int)((GameConstants.IDLE_TIME_LIMIT - 10f) / Host.FrameTime));
		Assert.Equal(MenuHandler.GAMEMENU_STATES.TIMEOUT, menus.CurrentState);
		// Paused then, the timeout asks over the pause menu, and its button gives that menu back;
		// asked again once the menu is closed, it gives play back.
		Assert.True(Button("PauseButton").Tap());
		Host.RunFrames(50);
		Assert.Equal(MenuHandler.GAMEMENU_STATES.TIMEOUT, menus.CurrentState);
		Assert.True(Button("StillPlayingButton").Tap());
		Host.RunFrames(50);
		Assert.Equal(MenuHandler.GAMEMENU_STATES.PAUSEMENU, menus.CurrentState);
		Assert.True(Button("menuBackButton").Tap());
		Host.RunFrames((int)((GameConstants.IDLE_TIME_LIMIT - 10f) / Host.FrameTime));
		Assert.Equal(MenuHandler.GAMEMENU_STATES.TIMEOUT, menus.CurrentState);
		Assert.True(Button("StillPlayingButton").Tap());
		Assert.Equal(MenuHandler.GAMEMENU_STATES.NONE, menus.CurrentState);
		Host.RunFrames((int)(60f / Host.FrameTime));
		Assert.Null(end);

		// Still idle: the match is lost on time.
		Host.RunFrames((int)(31f / Host.FrameTime));
		Assert.Equal(Game.VictoryType.Time_Out, end);
		Assert.Empty(Host.Exceptions);
		RunUntilInputFree(menus, MenuHandler.GAMEMENU_STATES.RESULT);
		Assert.Equal("THE TIME RAN OUT.", GameObject.Find("LabelSubTitle").GetComponent<SpriteText>().Text);
	}
}
