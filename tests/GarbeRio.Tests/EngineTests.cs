using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using static TestSupport;
using PID = GarbeRio.GameEngine.Player.PLAYER_ID;

public class EngineTests
{
	readonly ITestOutputHelper output;
	public EngineTests(ITestOutputHelper output) { this.output = output; }

	// A fresh start of the player: no game, a state machine that has not run, the campaign flags off.
	static void Boot(string server = "http://127.0.0.1:9/")
	{
		TestSupport.Boot(server, Path.Combine(Path.GetTempPath(), "EngineTests-" + Guid.NewGuid()));
	}

	// What P1's simple play did in a match.
	class Play { public int deployed, moved, fights, heroAbilities, spells, drawn; public PID? winner; public Game.VictoryType? victory; }

	// One turn of P1 as a player would take it: hero ability, spells, a deploy, every unit one step
	// toward the enemy stronghold, end of turn.
	static void PlayP1Turn(Game game, Play play)
	{
		PlayController pc = game.PlayController;
		GarbeRio.GameEngine.Player p1 = game.PlayerWithID(PID.P1);
		Node target = game.PlayerWithID(PID.P2).Stronghold;
		if (Customization.CanActivateAbility(game, PID.P1, p1.HeroCard) && pc.ActivateAbility(PID.P1, p1.HeroCard))
			play.heroAbilities++;
		foreach (Spell spell in p1.HandCards.cards.OfType<Spell>().ToList())
		{
			if (game.IsGameOver() || !Customization.CanActivateAbility(game, PID.P1, spell)) continue;
			Ability.TARGET t = spell.Ability.targetType;
			Creature c = t == Ability.TARGET.PLAYER ? null : game.Grid.GetCreaturesForPlayer(t == Ability.TARGET.FRIENDLY_CREATURE ? PID.P1 : PID.P2).FirstOrDefault();
			if (t == Ability.TARGET.PLAYER ? pc.ActivateAbility(PID.P1, spell) : c != null && pc.ActivateAbilityWithTargetCreature(PID.P1, spell, c))
				play.spells++;
		}
		foreach (Creature c in p1.HandCards.cards.OfType<Creature>().ToList())
		{
			if (game.IsGameOver()) break;
			Node node = game.Grid.GetAllNodes().FirstOrDefault(n => Customization.CanDeployToNode(PID.P1, c, n));
			if (node != null && pc.DeployCreature(PID.P1, c, node)) { play.deployed++; break; }
		}
		foreach (Creature c in game.Grid.GetCreaturesForPlayer(PID.P1))
		{
			if (game.IsGameOver()) break;
			Node next = game.Grid.AdjacentNodesTo(c.HostNode).Where(n => Customization.CanEnterNode(c, n))
				.OrderBy(n => game.Grid.GetDistanceBetweenNodes(n, target)).FirstOrDefault();
			if (next != null && game.Grid.GetDistanceBetweenNodes(next, target) < game.Grid.GetDistanceBetweenNodes(c.HostNode, target)
				&& pc.MoveCreature(PID.P1, c, next))
				play.moved++;
		}
		if (!game.IsGameOver())
			pc.EndTurn(PID.P1);
	}

	// Taps the practice button (once the last match's result screen takes taps) and waits for the
	// match to start, its intro gone. Before it starts, P1 gets predefined deck 3 and the AI deck 4,
	// unshuffled, and the game a seed: the match takes the same course each time.
	static Game StartPractice()
	{
		WaitFor(() => !UIManager.instance.blockInput, 10);
		Assert.True(Player.Press("buttonMainMenuPractice"));
		Game game = Game.Instance;
		game.RandomSeed = 1;
		foreach (PID pid in new[] { PID.P1, PID.P2 })
		{
			int hero;
			game.PlayerWithID(pid).InitDeckWithoutShuffle(CardManager.GetDeck(pid == PID.P1 ? 3 : 4, out hero));
			game.PlayerWithID(pid).SetHeroCardWithClass(hero);
		}
		WaitFor(() => StateMachine.currentState == STATES.MainGame && game.TurnNumber > 0 && !UIManager.instance.blockInput, 10);
		return game;
	}

	static Play PlayOut(Game game)
	{
		Play play = new Play();
		game.PlayController.FightOverEvent += () => play.fights++;
		game.PlayerWithID(PID.P1).DrewCardFromDeckEvent += (p, c) => play.drawn++;
		game.GameOverEvent += (w, v) => { play.winner = w; play.victory = v; };
		while (!game.IsGameOver())
		{
			Assert.True(game.TurnNumber < 120, "no end");
			if (game.PlayerIDWithTurn == PID.P1) PlayP1Turn(game, play);
			PlayAITurn(game);
		}
		return play;
	}

	// The AI's turn, a frame a search: each frame runs once the AI's last search (on its own thread)
	// has ended, so none races it. A turn of more than 200 searches does not end.
	static void PlayAITurn(Game game)
	{
		AIOpponent ai = (AIOpponent)game.PlayerWithID(PID.P2);
		for (int searches = 0; !game.IsGameOver() && game.PlayerIDWithTurn == PID.P2; searches++)
		{
			Assert.True(searches < 200, "the AI's turn does not end");
			if (ai.AIThread != null)
				ai.AIThread.Join();
			Host.Tick();
			Assert.Empty(Host.Exceptions);
		}
	}

	static int Domination(Game game, PID pid) { return (int)(game.PlayerWithID(pid).GetPlayerStats() as PlayerStats).domination; }

	[Fact]
	public void CardBaseLoads()
	{
		Boot();
		// The state machine loaded the resource "cards" on the first scene.
		Assert.IsType<Creature>(CardManager.GetReferenceCard(33));
		Assert.IsType<Spell>(CardManager.GetReferenceCard(11));
		Assert.Equal(11, CardManager.GetAllHeroes().Count);
		int elite = CardManager.EliteVersionOf(35);
		Assert.True(CardManager.IsElite(elite));
		Assert.Equal(35, CardManager.NormalVersionOf(elite));
		Assert.Equal(CardManager.GetReferenceCard(35).LoyaltyCost - 1, CardManager.GetReferenceCard(elite).LoyaltyCost);
		foreach (int deckId in new[] { 1, 2, 3, 4, 99996, 99997, 99998, 99999 })
		{
			int hero;
			foreach (Deck.CardInfo info in CardManager.GetDeck(deckId, out hero))
				Assert.NotNull(CardManager.GetReferenceCard(info.CardClass));
			Assert.IsType<Hero>(CardManager.GetReferenceCard(hero));
		}
		Assert.IsType<Hero>(CardManager.GetReferenceCard(Card.CARD_ID.HERO_ANZAN_ABILITY_TEST));
		Assert.IsType<Spell>(CardManager.GetReferenceCard(Card.CARD_ID.TRACTATE_OF_SHADOW_1));
		Assert.Equal(3, NodeGrid.GetLayoutCount());
		Assert.Equal(50, NodeGrid.GetLayout(1).Length);
	}

	[Fact]
	public void PracticeMatchesEndByConquestForfeitAndDomination()
	{
		Boot();
		int spells = 0, abilities = 0;
		Action<Card, PID> used = (card, owner) => { if (card is Spell) spells++; else abilities++; };
		Ability.AbilityActivated += used;
		try
		{
			Game game = StartPractice();
			Assert.Equal(7, game.PlayerWithID(PID.P1).HandSize);
			Play play = PlayOut(game);
			Assert.True(play.deployed > 0 && play.moved > 0 && play.fights > 0 && play.drawn > 0, "deploy, move, fight, draw");
			Assert.True(spells > 0 && abilities > 0, "a spell and an ability");
			// On each of the three boards, the AI conquers P1's stronghold first.
			Assert.Equal(Game.VictoryType.Conquer, play.victory);
		}
		finally
		{
			Ability.AbilityActivated -= used;
		}

		// The next practice match: P1 gives up.
		Game forfeited = StartPractice();
		Game.VictoryType? how = null;
		forfeited.GameOverEvent += (w, v) => how = v;
		forfeited.PlayController.Forfeit(PID.P1);
		Assert.Equal(Game.VictoryType.Forfeit, how);

		// And one won by domination: P1 one point short of the limit, the stronghold's income at its
		// next turn reaches it.
		Game dominated = StartPractice();
		PID? winner = null;
		dominated.GameOverEvent += (w, v) => { winner = w; how = v; };
		GarbeRio.GameEngine.Player p1 = dominated.PlayerWithID(PID.P1);
		p1.ApplyPlayerEffect(Customization.CreateResourceChange(0, 59 - Domination(dominated, PID.P1)), null);
		Assert.False(dominated.IsGameOver());
		dominated.PlayController.EndTurn(PID.P1);
		PlayAITurn(dominated);
		Assert.Equal(PID.P1, winner);
		Assert.Equal(Game.VictoryType.Domination, how);
	}

	[Fact]
	public void AIPlaysAWholeMatchAgainstTheAI()
	{
		Boot();
		Assert.True(Player.Press("buttonMainMenuPractice"));
		// Before the match scene starts the game, P1 is made an AI too.
		Game game = Game.Instance;
		game.SetPlayerForID(new AIOpponent(PID.P1, game, game.PlayController), PID.P1);
		PID? winner = null;
		game.GameOverEvent += (w, v) => winner = w;
		WaitFor(() => game.IsGameOver(), 600);
		Assert.NotNull(winner);
		Assert.True(game.TurnNumber > 2);
	}

	// The rules under a match, in a practice game whose P1 deck is known (as a save slot's deck would
	// make it).
	[Fact]
	public void RulesOfDeployMoveAbilityFightLoyaltyAndTriggers()
	{
		Boot();
		Assert.True(Player.Press("buttonMainMenuPractice"));
		Game game = Game.Instance;
		GarbeRio.GameEngine.Player p1 = game.PlayerWithID(PID.P1);
		p1.SetHeroCardWithClass(62);
		List<Deck.CardInfo> deck = Enumerable.Repeat(16, 23).Concat(new[] { 33, 35, 34, 15, 36, 37, 11 }).Select(c => new Deck.CardInfo(c)).ToList();
		p1.InitDeckWithoutShuffle(deck);
		WaitFor(() => game.TurnNumber > 0, 10);
		PlayController pc = game.PlayController;
		Creature c33 = (Creature)p1.HandCards.cards.First(c => c.CardClass == 33);
		Card c35 = p1.HandCards.cards.First(c => c.CardClass == 35);
		Node own = p1.Stronghold, enemy = game.PlayerWithID(PID.P2).Stronghold;

		// Deploying to the enemy's stronghold is refused and the card stays in hand.
		Assert.False(pc.DeployCreature(PID.P1, c33, enemy));
		Assert.Contains(c33, p1.HandCards.cards);
		// The loyalty cost of 35 (2) is lowered by the hero of its faction, then by 33 on the board.
		Assert.Equal(1, Customization.CalculateLoyaltyCost(game, c35, PID.P1));
		Assert.True(pc.DeployCreature(PID.P1, c33, own));
		Assert.Equal(0, Customization.CalculateLoyaltyCost(game, c35, PID.P1));
		// The hero's ability once a turn: the second use is refused.
		Assert.True(pc.ActivateAbility(PID.P1, p1.HeroCard));
		Assert.False(pc.ActivateAbility(PID.P1, p1.HeroCard));

		pc.EndTurn(PID.P1);
		WaitFor(() => game.IsGameOver() || game.PlayerIDWithTurn == PID.P1, 300);
		// The hero's ability is ready again in P1's next turn.
		Assert.True(pc.ActivateAbility(PID.P1, p1.HeroCard));
		Creature c34 = (Creature)p1.HandCards.cards.First(c => c.CardClass == 34);
		Assert.Equal(3, (int)(c34.GetActiveStats() as CreatureStats).strength);
		// 33, ready now, may step one node but not two.
		Node far = game.Grid.GetAllNodes().First(n => game.Grid.GetDistanceBetweenNodes(own, n) == 2 && n.Card == null && (n.GetActiveStats() as NodeStats).inactive != true);
		Assert.False(pc.MoveCreature(PID.P1, c33, far));
		Assert.True(pc.MoveCreature(PID.P1, c33, game.Grid.AdjacentNodesTo(own).First(n => Customization.CanEnterNode(c33, n))));
		// 34's passive ability fires when it is deployed: strength 3 becomes 4. The deploy is one
		// move for the effects that last a number of moves (a next card free: 1 becomes 0).
		PlayerStats stats = (PlayerStats)p1.GetPlayerStats();
		stats.nextCardFree = 1;
		Assert.True(pc.DeployCreature(PID.P1, c34, own));
		Assert.Equal(4, (int)(c34.GetActiveStats() as CreatureStats).strength);
		Assert.Equal(0, stats.nextCardFree);

		// Fights: strength 4 and 2 hit points against 1 and 1, and equals.
		Creature strong = (Creature)CardManager.GetCopyOfCard(game, 35, 50000, PID.P1);
		Creature weak = (Creature)CardManager.GetCopyOfCard(game, 32, 50001, PID.P2);
		Creature weak2 = (Creature)CardManager.GetCopyOfCard(game, 32, 50002, PID.P1);
		Customization.FightEventHelper a, d;
		Assert.Equal(Customization.FIGHT_RESULT.ATTACKER_WINS, Customization.CheckFightResult(strong, weak, out a, out d, true));
		Assert.Equal(Customization.FIGHT_RESULT.DEFENDER_WINS, Customization.CheckFightResult(weak, strong, out a, out d, true));
		Assert.Equal(Customization.FIGHT_RESULT.TIE, Customization.CheckFightResult(weak2, weak, out a, out d, true));
	}

	// The lobby's opponent tabs in their order.
	static EnemyTab[] Tabs()
	{
		return UnityEngine.Object.FindObjectsOfType<EnemyTab>().OrderBy(t => (int)t.GetComponent<UIButton>().Data).ToArray();
	}

	// The way back to the lobby after a match, as the result screen takes it.
	static void BackToLobby()
	{
		StateMachine.Trigger(SM_EVENTS.OfflineGame);
		WaitFor(() => Application.loadedLevelName == "SinglePlayerLobby" && Tabs().Length > 0, 10);
		Assert.False(SinglePlayerGame.gameStarted);
		Assert.Null(SinglePlayerGame.Instance.gameWon);
	}

	// The deck the player saved in slot 0 (a hero and 30 cards), as the deck editor keeps it on the device.
	static void SaveDeck(int hero)
	{
		typeof(CardStorage).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		List<GarbeRio.Extraordinaries.Server.CardCountData> cards = new[] { 11, 15, 16, 32, 33, 34, 35, 36, 37, 48 }
			.Select(c => new GarbeRio.Extraordinaries.Server.CardCountData(c, 3)).ToList();
		CardStorage.Instance.SaveDeckLocally(new GarbeRio.Extraordinaries.Server.DeckData(-1, 0, hero, cards, DateTime.Now));
	}

	// Taps the opponent's tab (AIOpponentSelected), then in the deck list that comes up the saved deck;
	// the match starts once it is the player's turn (the AI may begin).
	static Game PlayAgainst(EnemyTab tab)
	{
		EnemyScenario scenario = tab.scenario;
		Assert.True(tab.GetComponent<UIButton>().Tap());
		Assert.Same(scenario, SinglePlayerGame.Instance.chosenEnemy);
		Assert.True(DeckSelection.Visible);
		Host.Tick();
		UIButton deck = DeckSelection.DeckSelectionView.GetComponentsInChildren<UIButton>().Single(b => b.data is int);
		Assert.Equal(0, deck.data);
		Assert.True(deck.Tap());
		WaitFor(() => StateMachine.currentState == STATES.MainGame && Game.Instance.TurnNumber > 0 && Game.Instance.PlayerIDWithTurn == PID.P1 && !UIManager.instance.blockInput, 300);
		Assert.Equal(191, Game.Instance.PlayerWithID(PID.P1).HeroCard.CardClass);
		return Game.Instance;
	}

	[Fact]
	public void CampaignMatchChosenInTheLobbyGivesStarsAndXP()
	{
		GameServer server = GameServer.Start(0);
		try
		{
			Boot(server.URL);
			SaveDeck(191);
			// Logged in: a campaign played with a session earns XP.
			server.Reply(GenericServer.MessageSerializer.serialize(new GenericServer.RegisterMessage { email = "sp@example.org", password = MessageCreator.HashString("pw") }));
			MessageCreator._LogIn(error => Assert.Null(error), "sp@example.org", "pw");
			WaitFor(() => ConnectionManager.SessionId != -1, 10);

			// The play menu's single player button opens the lobby; at level 1 it offers two opponents of
			// level 1 and one of level 2 or 3, each with one star and a hero of its own.
			StateMachine.ChangeState(STATES.PlayMenu);
			WaitFor(() => Application.loadedLevelName == "PlayMenu", 10);
			Assert.True(Player.Press("buttonMainMenuOffline"));
			WaitFor(() => Application.loadedLevelName == "SinglePlayerLobby" && Tabs().Length > 0, 10);
			EnemyTab[] tabs = Tabs();
			Assert.Equal(3, tabs.Length);
			Assert.Equal(new[] { 1, 1 }, tabs.Take(2).Select(t => t.scenario.level));
			Assert.Contains(tabs[2].scenario.level, new[] { 2, 3 });
			Assert.All(tabs, t => Assert.Equal(1, t.scenario.starRating));
			Assert.Equal(3, tabs.Select(t => t.scenario.hero.CardClass).Distinct().Count());

			// The match is on the scenario's board against its hero's deck, elite cards for its stars
			// (none for one). Given up, it is lost with no XP, and the lobby offers the same opponent again.
			EnemyScenario chosen = tabs[0].scenario;
			Game game = PlayAgainst(tabs[0]);
			GarbeRio.GameEngine.Player ai = game.PlayerWithID(PID.P2);
			Assert.Equal(EnemyScenario.GetLayout(chosen.scenarioType), game.BoardLayout);
			Assert.Equal(chosen.hero.CardClass, ai.HeroCard.CardClass);
			Deck aiDeck = (Deck)typeof(GarbeRio.GameEngine.Player).GetField("deck", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai);
			Assert.Equal(0, ai.HandCards.cards.Concat(aiDeck.cards).Count(c => CardManager.IsElite(c.CardClass)));
			game.PlayController.Forfeit(PID.P1);
			Assert.False(SinglePlayerGame.Instance.gameWon);
			Assert.Equal(0, XPManager.Instance.XPGained);
			BackToLobby();
			Assert.Same(chosen, Tabs()[0].scenario);

			// Played again and won by domination after the AI's turn (P1 one point short of the limit, the
			// stronghold's income at its next turn reaches it):
			// level 1 with one star on a first scenario gives 100 * 7 - 2 * 25 XP, and the lobby offers
			// new opponents.
			game = PlayAgainst(Tabs()[0]);
			game.PlayerWithID(PID.P1).ApplyPlayerEffect(Customization.CreateResourceChange(0, 59 - Domination(game, PID.P1)), null);
			game.PlayController.EndTurn(PID.P1);
			WaitFor(() => game.IsGameOver(), 30);
			Assert.True(SinglePlayerGame.Instance.gameWon);
			Assert.Equal(650, XPManager.Instance.XPGained);
			BackToLobby();
			Assert.DoesNotContain(chosen, Tabs().Select(t => t.scenario));
		}
		finally
		{
			server.Stop();
			ConnectionManager.ResetSession();
		}
	}

	// Offline, the level comes from the experience kept on the device: at level 20 the opponents have four
	// stars and the AI's deck nine elite cards; the lobby says once that play is offline, and a won match
	// is recorded without XP.
	[Fact]
	public void OfflineCampaignAtItsSavedLevelGivesNoXP()
	{
		Boot();
		SaveDeck(191);
		typeof(SinglePlayerManager).GetField("offlineModePopupShow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		SaveManager.SetSPexperience(SPConfig.XPRequirement(19));
		StateMachine.ChangeState(STATES.PlayMenu);
		WaitFor(() => Application.loadedLevelName == "PlayMenu", 10);
		Assert.True(Player.Press("buttonMainMenuOffline"));
		WaitFor(() => Application.loadedLevelName == "SinglePlayerLobby" && Tabs().Length > 0, 10);
		EnemyTab[] tabs = Tabs();
		Assert.Equal(new[] { 19, 20, 20 }, tabs.Take(3).Select(t => t.scenario.level));
		Assert.All(tabs, t => Assert.Equal(4, t.scenario.starRating));
		Assert.Equal(Translations.GetString(1165), UnityEngine.Object.FindObjectOfType<SimplePopup>().Message.Text);

		Game game = PlayAgainst(tabs[1]);
		GarbeRio.GameEngine.Player ai = game.PlayerWithID(PID.P2);
		Deck aiDeck = (Deck)typeof(GarbeRio.GameEngine.Player).GetField("deck", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai);
		Assert.Equal(9, ai.HandCards.cards.Concat(aiDeck.cards).Count(c => CardManager.IsElite(c.CardClass)));
		game.PlayerWithID(PID.P1).ApplyPlayerEffect(Customization.CreateResourceChange(0, 59 - Domination(game, PID.P1)), null);
		game.PlayController.EndTurn(PID.P1);
		WaitFor(() => game.IsGameOver(), 30);
		Assert.True(SinglePlayerGame.Instance.gameWon);
		Assert.Null(XPManager.Instance.XPGained);
		Assert.Equal(SPConfig.XPRequirement(19), SaveManager.GetSPexperience());
	}

	[Fact]
	public void DeckRestrictionsCountTheCards()
	{
		Boot();
		Deck deck = new Deck();
		foreach (Deck.CardInfo info in CardManager.GetSingleplayerAIDeck(50, 1))
			deck.Add(CardManager.GetCopyOfCard(info.CardClass));
		Assert.Equal(DECK_ERROR.NONE, deck.checkRestrictions());
		deck.cards.RemoveRange(0, 2);
		Assert.Equal(DECK_ERROR.NOT_ENOUGH_CARDS, deck.checkRestrictions());
	}
}
