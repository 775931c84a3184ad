using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using PID = GarbeRio.GameEngine.Player.PLAYER_ID;

public class EngineTests
{
	readonly ITestOutputHelper output;
	public EngineTests(ITestOutputHelper output) { this.output = output; }

	// A fresh start of the player: no game, a state machine that has not run, the campaign flags off.
	static void Boot()
	{
		Game.Release();
		SinglePlayerGame.ResetState();
		typeof(StateMachine).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(StateMachine).GetField("changingState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		StateMachine.currentState = STATES.Null;
		StateMachine.currentStateObject = null;
		Player.Boot("http://127.0.0.1:9/", Path.Combine(Path.GetTempPath(), "EngineTests-" + Guid.NewGuid()));
	}

	// Frames run until the condition holds (the AI thinks on its own thread).
	static void RunUntil(Func<bool> done, int seconds = 60)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Host.Tick();
			Assert.Empty(Host.Exceptions);
			System.Threading.Thread.Sleep(5);
		}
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

	// Taps the main menu's practice button and waits for the match to start.
	static Game StartPractice()
	{
		Assert.True(Player.Press("buttonMainMenuPractice"));
		RunUntil(() => StateMachine.currentState == STATES.MainGame && Game.Instance.TurnNumber > 0, 10);
		return Game.Instance;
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
			RunUntil(() => game.IsGameOver() || game.PlayerIDWithTurn == PID.P1, 60);
		}
		return play;
	}

	static int Domination(Game game, PID pid) { return (int)(game.PlayerWithID(pid).GetPlayerStats() as PlayerStats).domination; }

	[Fact]
	public void CardBaseLoads()
	{
		Boot();
		// The state machine loaded the resource "cards" on the first scene.
		Assert.IsType<Creature>(CardManager.GetReferenceCard(33));
		Assert.IsType<Spell>(CardManager.GetReferenceCard(11));
		Assert.Equal(10, CardManager.GetAllHeroes().Count);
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
			// Random decks: the AI may reach the domination limit before P1 conquers.
			Assert.True(play.victory == Game.VictoryType.Conquer || play.victory == Game.VictoryType.Domination, "won: " + play.victory);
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
		RunUntil(() => dominated.IsGameOver() || dominated.PlayerIDWithTurn == PID.P1);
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
		RunUntil(() => game.IsGameOver(), 300);
		Assert.NotNull(winner);
		Assert.True(game.TurnNumber > 2);
	}

	// The rules under a match, in a practice game whose P1 deck is known (as a save slot's deck would
	// make it; the saved decks are issue 7's).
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
		RunUntil(() => game.TurnNumber > 0, 10);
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
		RunUntil(() => game.IsGameOver() || game.PlayerIDWithTurn == PID.P1);
		// The hero's ability is ready again in P1's next turn.
		Assert.True(pc.ActivateAbility(PID.P1, p1.HeroCard));
		Creature c34 = (Creature)p1.HandCards.cards.First(c => c.CardClass == 34);
		Assert.Equal(3, (int)(c34.GetActiveStats() as CreatureStats).strength);
		// 33, ready now, may step one node but not two.
		Node far = game.Grid.GetAllNodes().First(n => game.Grid.GetDistanceBetweenNodes(own, n) == 2 && n.Card == null && (n.GetActiveStats() as NodeStats).inactive != true);
		Assert.False(pc.MoveCreature(PID.P1, c33, far));
		Assert.True(pc.MoveCreature(PID.P1, c33, game.Grid.AdjacentNodesTo(own).First(n => Customization.CanEnterNode(c33, n))));
		// 34's passive ability fires when it is deployed: strength 3 becomes 4.
		Assert.True(pc.DeployCreature(PID.P1, c34, own));
		Assert.Equal(4, (int)(c34.GetActiveStats() as CreatureStats).strength);

		// Fights: strength 4 and 2 hit points against 1 and 1, and equals.
		Creature strong = (Creature)CardManager.GetCopyOfCard(game, 35, 50000, PID.P1);
		Creature weak = (Creature)CardManager.GetCopyOfCard(game, 32, 50001, PID.P2);
		Creature weak2 = (Creature)CardManager.GetCopyOfCard(game, 32, 50002, PID.P1);
		Customization.FightEventHelper a, d;
		Assert.Equal(Customization.FIGHT_RESULT.ATTACKER_WINS, Customization.CheckFightResult(strong, weak, out a, out d, true));
		Assert.Equal(Customization.FIGHT_RESULT.DEFENDER_WINS, Customization.CheckFightResult(weak, strong, out a, out d, true));
		Assert.Equal(Customization.FIGHT_RESULT.TIE, Customization.CheckFightResult(weak2, weak, out a, out d, true));
	}

	[Fact]
	public void CampaignMatchAgainstTheScenariosDeckGivesItsResult()
	{
		Boot();
		StateMachine.ChangeState(STATES.SinglePlayerLobby);
		RunUntil(() => Application.loadedLevelName == "SinglePlayerLobby", 10);
		// The opponent the lobby offers and the player picks, as EnemyTab.Init and
		// SinglePlayerManager.EnemySelected make it (their prefabs are not in the stand-in).
		EnemyScenario scenario = new EnemyScenario(EnemyScenario.ScenarioType.Territory, (Hero)CardManager.GetCopyOfCard(50), 20, SinglePlayerGame.GetStarRatingForLevel(20), 0);
		SinglePlayerGame.Instance.chosenEnemy = scenario;
		SinglePlayerGame.gameStarted = true;
		Assert.Equal(4, scenario.starRating);
		// What SPMatchHandler does once a deck is chosen (without the save slot: the saved decks are issue 7's).
		GridTest.StartOfflineGame(false);
		RunUntil(() => StateMachine.currentState == STATES.MainGame && Game.Instance.TurnNumber > 0, 10);
		Game game = Game.Instance;
		GarbeRio.GameEngine.Player ai = game.PlayerWithID(PID.P2);
		Assert.Equal(EnemyScenario.GetLayout(EnemyScenario.ScenarioType.Territory), game.BoardLayout);
		Assert.Equal(50, ai.HeroCard.CardClass);
		Deck aiDeck = (Deck)typeof(GarbeRio.GameEngine.Player).GetField("deck", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai);
		List<Card> aiCards = ai.HandCards.cards.Concat(aiDeck.cards).ToList();
		Assert.Equal(31, aiCards.Count);
		Assert.Equal(9, aiCards.Count(c => CardManager.IsElite(c.CardClass)));

		Play play = PlayOut(game);
		Assert.Equal(play.winner == PID.P1, SinglePlayerGame.Instance.gameWon);
		// A win at level 20 (four stars) on Territory: (19 * 4 + 100) * 7, one star over three, bonus 5.
		Assert.Equal(1232 + 25 + 5 * 15, SinglePlayerGame.Instance.GetXPGainFromScenario());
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

	// The rating screen: both players at 1500, P1 wins, then P2 wins.
	[Fact]
	public void RatingsMoveWithEachResult()
	{
		Host.Reset();
		RatingTest screen = new GameObject("RatingTest").AddComponent<RatingTest>();
		Func<string, double> value = name => (double)typeof(RatingTest).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
		Host.Tick();
		Host.PressButton("Calculate");
		Host.Tick();
		Assert.True(value("p1Rating") > 1500 && value("p2Rating") < 1500);
		Assert.True(value("p1RD") < 300 && value("p2RD") < 300);
		Assert.Equal(3000, value("p1Rating") + value("p2Rating"), 6);
		double p1AfterWin = value("p1Rating");
		Host.PressButton("Right");
		Host.Tick();
		Host.PressButton("Calculate");
		Host.Tick();
		Assert.True(value("p1Rating") < p1AfterWin);
		Assert.True(value("p2Rating") > 3000 - p1AfterWin);
	}
}
