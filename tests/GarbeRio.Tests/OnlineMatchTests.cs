using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;
using static TestSupport;
using PID = GarbeRio.GameEngine.Player.PLAYER_ID;

// Deck selection before a match, the quick match and the online match it starts. The client keeps its
// state in statics (one client a process), so one real client runs here; its opponent is scripted: the
// test sends the serialized messages a second client would send, over HTTP to the server stand-in.
public class OnlineMatchTests : IDisposable
{
	GameServer server = GameServer.Start(0);

	public void Dispose()
	{
		ConnectionManager._StopPoll();
		ConnectionManager.ResetSession();
		server.Stop();
	}

	// The scripted second client.
	class Opponent
	{
		static readonly HttpClient http = new HttpClient();
		readonly string url;
		int session, sequence;

		public Opponent(GameServer server, string email, int hero)
		{
			url = server.URL;
			Send(new RegisterMessage { email = email, password = MessageCreator.HashString("pw") });
			session = ((LoginReply)Send(new LoginMessage { email = email, password = MessageCreator.HashString("pw"), clientVersion = VersionNumber.VERSION_NUMBER })).newSessionId;
			Deck = ((ChooseDefaultDeckReply)Send(new ChooseDefaultDeckMessage { heroId = hero })).deck;
		}

		public DeckData Deck;

		// The reply (a reply with an error too).
		public Message Send(Message msg)
		{
			if (msg is ToServerMessage && !(msg is LoginMessage) && !(msg is RegisterMessage)) ((ToServerMessage)msg).sessionId = session;
			msg.sequence = sequence++;
			string text = http.PostAsync(url, new StringContent(MessageSerializer.serialize(msg), Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result;
			try { return MessageDeserializer.deserialize(text); }
			catch (MessageErrorException e) { return e.msg; }
		}

		// Polls until the server pushes a message.
		public Message Poll()
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (DateTime.Now < end)
			{
				Message msg = Send(new PollMessage());
				if (!(msg is PollReply)) return msg;
				System.Threading.Thread.Sleep(10);
			}
			throw new TimeoutException("nothing pushed");
		}
	}

	// The player started and its session on the server.
	void Boot(string email)
	{
		TestSupport.Boot(server.URL, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "OnlineMatchTests-" + Guid.NewGuid()));
		server.BoardLayout = NodeGrid.GetRandomLayout();

		ConnectionManager.SessionId = Register(server, email);
	}

	// A deck of 30 cards of the account's pool for hero 62, saved on the device (slot 0) and not yet on
	// the server.
	static DeckData LocalDeck()
	{
		var cards = new[] { 11,4, 15,4, 16,4, 34,5, 32,3, 36,3, 51,3, 58,3, 55,1 };
		DeckData deck = new DeckData(-1, 0, 62, Enumerable.Range(0, cards.Length / 2).Select(i => new CardCountData(cards[2 * i], cards[2 * i + 1])).ToList(), DateTime.Now);
		CardStorage.Instance.SaveDeckLocally(deck);
		return deck;
	}

	// The play menu's quick challenge: the deck list comes up; its row of that slot.
	static UIButton QuickChallengeDeck(int slot)
	{
		StateMachine.ChangeState(STATES.PlayMenu);
		Assert.True(RunUntil(() => Application.loadedLevelName == "PlayMenu", 30, 2));
		StateMachine.Trigger(SM_EVENTS.QuickChallenge);
		Host.Tick();
		Assert.True(DeckSelection.Visible);
		return DeckSelection.DeckSelectionView.GetComponentsInChildren<UIButton>().Single(b => b.data is int && (int)b.data == slot);
	}

	// The loader the deck list shows while it works.
	static LoaderIcon Loader()
	{
		DeckScrollList list = DeckSelection.DeckSelectionView.GetComponentInChildren<DeckScrollList>();
		return (LoaderIcon)typeof(DeckScrollList).GetField("loader", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
	}

	static string LoaderText()
	{
		if (Host.Exceptions.Count > 0) throw new Exception("script threw", Host.Exceptions[0]);
		return Loader().transform.FindChild("Feedback").GetComponent<SpriteText>().Text;
	}

	[Fact]
	public void DeckSelectionRefusesADeckNotValidForPlayAndSynchronisesTheChosenOneFirst()
	{
		Boot("ann@example.org");
		DeckData deck = LocalDeck();
		// A second deck, far too short.
		CardStorage.Instance.SaveDeckLocally(new DeckData(-1, 1, 13, new List<CardCountData> { new CardCountData(7, 2) }, DateTime.Now));

		UIButton shortDeck = QuickChallengeDeck(1);
		Assert.Equal(new object[] { 0, 1 }, DeckSelection.DeckSelectionView.GetComponentsInChildren<UIButton>().Where(b => b.data is int).Select(b => b.data).ToArray());
		Assert.True(shortDeck.Tap());
		Assert.Equal(Translations.GetString(Messages.YouNeedCardsToBuildDeck), LoaderText());
		// The player reads the error until the loader goes, then picks another deck.
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LoaderIcon>() == null));
		Assert.True(ConnectionManager.isEmptyBuffer());

		// The deck the server doesn't hold yet: it is uploaded before the match is looked for with it.
		Assert.Empty(server.CollectionOf("ann@example.org").Decks);
		Assert.True(QuickChallengeDeckRow(0).Tap());
		Assert.True(RunUntil(() => LoaderText() == Translations.GetString(Messages.LookingForAMatch) && ConnectionManager.isEmptyBuffer(), 30, 2));
		Assert.Equal(30, server.CollectionOf("ann@example.org").Decks[0].cards.Sum(c => c.count));
		Assert.False(CardStorage.Instance.IsDeckModified(0));
		var opponent = new Opponent(server, "bob@example.org", 13);
		opponent.Send(new WaitForQuickMatchMessage { deckId = opponent.Deck.deckId, clientVersion = VersionNumber.VERSION_NUMBER });
		Assert.IsType<StartGameMessage>(opponent.Poll());
		InitPlayerReply init = (InitPlayerReply)opponent.Send(new InitPlayerMessage());
		Assert.Equal(30, init.playerData[0].deckSize);
		Assert.Equal(62, init.playerData[0].heroClass);
	}

	static UIButton QuickChallengeDeckRow(int slot)
	{
		return DeckSelection.DeckSelectionView.GetComponentsInChildren<UIButton>().Single(b => b.data is int && (int)b.data == slot);
	}

	[Fact]
	public void CancelledWaitIsNotPaired()
	{
		Boot("ann@example.org");
		LocalDeck();
		UIButton deck = QuickChallengeDeck(0);
		Assert.True(deck.Tap());
		Assert.True(RunUntil(() => LoaderText() == Translations.GetString(Messages.LookingForAMatch) && ConnectionManager.isEmptyBuffer(), 30, 2));

		// The loader's cancel: the server takes the client off its queue.
		Assert.True(Loader().transform.FindChild("Cancel").GetComponent<UIButton>().Tap());
		Assert.True(RunUntil(() => ConnectionManager.isEmptyBuffer(), 30, 2));

		// The deck tapped again at once: the cancelled wait's loader goes, the new wait's stays.
		LoaderIcon cancelled = Loader();
		Assert.True(deck.Tap());
		Assert.True(RunUntil(() => LoaderText() == Translations.GetString(Messages.LookingForAMatch) && ConnectionManager.isEmptyBuffer(), 30, 2));
		Host.RunFrames(100);
		Assert.True(cancelled == null);
		Assert.Equal(Translations.GetString(Messages.LookingForAMatch), LoaderText());
		Assert.True(Loader().transform.FindChild("Cancel").GetComponent<UIButton>().Tap());
		Assert.True(RunUntil(() => ConnectionManager.isEmptyBuffer(), 30, 2));
		var opponent = new Opponent(server, "bob@example.org", 13);
		opponent.Send(new WaitForQuickMatchMessage { deckId = opponent.Deck.deckId, clientVersion = VersionNumber.VERSION_NUMBER });
		Assert.IsType<PollReply>(opponent.Send(new PollMessage()));
		Assert.Empty(server.OnlineMatches);
	}

	// The client waits with its starter deck, the opponent joins: both are paired; the client's
	// match runs until its turn 1 hand is dealt.
	Tuple<Game, Opponent> QuickMatch()
	{
		Boot("ann@example.org");
		LocalDeck();
		Assert.True(QuickChallengeDeck(0).Tap());
		Assert.True(RunUntil(() => LoaderText() == Translations.GetString(Messages.LookingForAMatch) && ConnectionManager.isEmptyBuffer(), 30, 2));
		var opponent = new Opponent(server, "bob@example.org", 13);
		opponent.Send(new WaitForQuickMatchMessage { deckId = opponent.Deck.deckId, clientVersion = VersionNumber.VERSION_NUMBER });
		Assert.IsType<StartGameMessage>(opponent.Poll());
		Assert.Equal(2, ((InitPlayerReply)opponent.Send(new InitPlayerMessage())).myPlayerId);

		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainGame && Game.Instance != null && Game.Instance.TurnNumber > 0
			&& Game.Instance.LocalPlayer.HandCards.cards.Count == 7 && MainGameUIController.Instance != null, 30, 2));
		MenuHandler menus = UnityEngine.Object.FindObjectOfType<MenuHandler>();
		Assert.True(RunUntil(() => menus.CurrentState == MenuHandler.GAMEMENU_STATES.NONE && !UIManager.instance.blockInput, 30, 2));
		Host.RunFrames(20);
		Game game = Game.Instance;
		Assert.Equal(PID.P1, game.LocalPlayerID);
		Assert.IsType<RemotePlayer>(game.OpposingPlayer);
		Assert.Equal(13, game.OpposingPlayer.HeroCard.CardClass);
		Assert.Equal(PID.P1, game.PlayerIDWithTurn);
		return Tuple.Create(game, opponent);
	}

	// A hand creature of that side deployable now, and its node.
	static Tuple<Creature, Node> Deployable(Game game, PID side, IEnumerable<Card> hand)
	{
		(game.PlayerWithID(side).GetPlayerStats() as PlayerStats).resources = 20;
		foreach (Creature c in hand.OfType<Creature>())
		{
			Customization.DEPLOYABLE_REASON reason;
			Node node = game.Grid.GetAllNodes().FirstOrDefault(n => Customization.CanDeployToNode(side, c, n, out reason)
				&& Customization.PlayerDeploysCreature(game, side, c, n, true, reason));
			if (node != null) return Tuple.Create(c, node);
		}
		return null;
	}

	static void Tap(Component c)
	{
		Assert.True(c.GetComponent<UIButton>() != null ? c.GetComponent<UIButton>().Tap() : c.GetComponent<UIButton3D>().Tap());
		Host.RunFrames(16);
	}

	static UIButton CardView(Card card)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(IfMainGameCard)).Cast<IfMainGameCard>().First(v => v.Card == card).GetComponent<UIButton>();
	}

	static void DeployByHand(Creature card, Node node)
	{
		Tap(CardView(card));
		Tap(MainGameUIController.Instance.grid.IfNodes.First(n => n.node == node));
	}

	[Fact]
	public void QuickMatchPairsTwoClientsWhoPlayEachOthersMovesUntilOneLeaves()
	{
		var paired = QuickMatch();
		Game game = paired.Item1;
		Opponent opponent = paired.Item2;
		// The local deck is the chosen deck less the cards drawn.
		Assert.Equal(23, game.LocalPlayer.DeckSize);

		// The client's deploy and end of turn reach the opponent's poll.
		var deploy = Deployable(game, PID.P1, game.LocalPlayer.HandCards.cards);
		DeployByHand(deploy.Item1, deploy.Item2);
		Assert.Same(deploy.Item2, deploy.Item1.HostNode);
		Assert.True(RunUntil(() => ConnectionManager.isEmptyBuffer(), 30, 2));
		DeployCreatureMessage deployed = Assert.IsType<DeployCreatureMessage>(opponent.Poll());
		Assert.Equal(deploy.Item1.CardID, deployed.card.id);
		Assert.Equal(game.Grid.GetIndexFromReference(deploy.Item2), new KeyValuePair<int, int>(deployed.coordinate.x, deployed.coordinate.y));
		Assert.True(GameObject.Find("EndTurnButton").GetComponent<UIButton>().Tap());
		Host.RunFrames(5);
		Assert.IsType<EndTurnMessage>(opponent.Poll());

		// The opponent's hand as the server deals it; its deploy and end of turn are played on the
		// client's board.
		CardData[] hand = ((CurrentHandReply)opponent.Send(new CurrentHandMessage())).cards;
		Assert.Equal(7, hand.Length);
		var theirs = Deployable(game, PID.P2, hand.Select(c => CardManager.GetCopyOfCard(game, c.cardClass, c.id, PID.P2)));
		var at = game.Grid.GetIndexFromReference(theirs.Item2);
		Assert.IsType<DeployCreatureReply>(opponent.Send(new DeployCreatureMessage { card = new CardData(theirs.Item1.CardID, theirs.Item1.CardClass), coordinate = new CoordinateData(at.Key, at.Value) }));
		Assert.IsType<EndTurnReply>(opponent.Send(new EndTurnMessage()));
		Assert.True(RunUntil(() => game.PlayerIDWithTurn == PID.P1 && game.TurnNumber == 3, 30, 2));
		// The opponent's first turn drew its 7 cards and no more.
		Assert.Equal(23, game.OpposingPlayer.DeckSize);
		Assert.Equal(theirs.Item1.CardID, theirs.Item2.Card.CardID);
		Assert.Equal(PID.P2, theirs.Item2.Card.Owner);
		Assert.True(RunUntil(() => ConnectionManager.isEmptyBuffer(), 30, 2));
		Assert.Equal(7, game.LocalPlayer.HandCards.cards.Count);
		Assert.Equal(22, game.LocalPlayer.DeckSize);

		// The client ends its turn; the opponent leaves in its own: the client wins.
		Assert.True(GameObject.Find("EndTurnButton").GetComponent<UIButton>().Tap());
		Host.RunFrames(5);
		Assert.IsType<EndTurnMessage>(opponent.Poll());
		PID? winner = null;
		game.GameOverEvent += (w, v) => winner = w;
		Assert.IsType<ForfeitReply>(opponent.Send(new ForfeitMessage()));
		Assert.True(RunUntil(() => game.IsGameOver(), 30, 2));
		Assert.Equal((PID?)PID.P1, winner);
		Assert.Empty(Host.Exceptions);
	}

	// The opponent leaves in the client's turn: the client's next move brings the match's end.
	[Fact]
	public void AnOpponentWhoLeavesInTheClientsTurnLosesAtItsNextMove()
	{
		var paired = QuickMatch();
		PID? winner = null;
		paired.Item1.GameOverEvent += (w, v) => winner = w;
		Assert.IsType<ForfeitReply>(paired.Item2.Send(new ForfeitMessage()));
		Assert.True(GameObject.Find("EndTurnButton").GetComponent<UIButton>().Tap());
		Assert.True(RunUntil(() => paired.Item1.IsGameOver(), 30, 2));
		Assert.Equal((PID?)PID.P1, winner);
		Assert.Empty(Host.Exceptions);
	}

	// The intro shows the opponent by the name and rating the server tells, the result screen by its level.
	[Fact]
	public void TheOpponentIsShownByNameAndLevel()
	{
		Register(server, "bob@example.org");
		server.ProgressOf("bob@example.org").Experience = 6500;
		server.SetRating("bob@example.org", 1620);
		QuickMatch();
		string[] texts = UnityEngine.Object.FindObjectsOfType<SpriteText>().Select(t => t.name + ": " + t.Text).ToArray();
		Assert.Contains("Player name: BOB@EXAMPLE.ORG", texts);
		Assert.Contains("Player rating: Rating 1620", texts);
		Assert.Contains("Player level: Level 4", texts);
	}

	// Back in the menu after a won match, its XP is added to the player's and the server's experience
	// (the menu's user information, which tells the server's, comes while the gain is being added).
	[Fact]
	public void AWonMatchsXPIsAddedBackInTheMenu()
	{
		var paired = QuickMatch();
		Assert.True(GameObject.Find("EndTurnButton").GetComponent<UIButton>().Tap());
		Host.RunFrames(5);
		Assert.IsType<EndTurnMessage>(paired.Item2.Poll());
		Assert.IsType<ForfeitReply>(paired.Item2.Send(new ForfeitMessage()));
		Assert.True(RunUntil(() => paired.Item1.IsGameOver(), 30, 2));
		// The test's session came with no login screen, which would have set the game online.
		SinglePlayerGame.offlineGame = false;
		UIButton back = GameObject.Find("BackToMenuButton").GetComponent<UIButton>();
		Assert.True(RunUntil(() => back.Tap(), 30, 2));
		int gain = SPConfig.XpFromWinning(1);
		Assert.True(RunUntil(() => server.ProgressOf("ann@example.org").Experience == gain, 30, 2));
		Assert.Equal(gain, XPManager.Instance.Experience);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AMoveTheServerCallsIllegalRaisesTheDesyncPath()
	{
		Game game = QuickMatch().Item1;
		int desyncs = 0;
		Action desync = () => desyncs++;
		MessageReplyHandler.DesyncronizedEvent += desync;
		try
		{
			// A creature in the hand that the server never dealt.
			Creature stray = (Creature)CardManager.GetCopyOfCard(game, 3, 9003, PID.P1);
			game.LocalPlayer.HandCards.cards.Add(stray);
			Host.RunFrames(3);
			var deploy = Deployable(game, PID.P1, new[] { stray });
			DeployByHand(stray, deploy.Item2);
			Assert.True(RunUntil(() => desyncs > 0, 30, 2));
			Assert.Contains(Host.Exceptions, e => e is InvalidOperationException && e.Message.StartsWith("Client and server desynchronized"));
		}
		finally { MessageReplyHandler.DesyncronizedEvent -= desync; }
	}
}
