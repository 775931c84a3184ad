using System;
using System.IO;
using System.Linq;
using System.Threading;
using GarbeRio.Extraordinaries.Server;
using GenericServer;
using UnityEngine;
using Xunit;
using static TestSupport;

// Friends, chat and profiles with two players. The client's statics (state machine, session, the
// overlay's singleton) hold one player a process, so the program plays Ann and Bob's side is driven
// through the server stand-in with his own session and messages, as his client would send them.
public class FriendTests : IDisposable
{
	GameServer server = GameServer.Start(0);
	string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioFriendTests-" + Guid.NewGuid().ToString("N"));
	int bob;

	public void Dispose()
	{
		ConnectionManager._StopPoll();
		GarbeRio.GameEngine.Game.Release();
		server.Stop();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	// ---- the start: accounts, Ann logged in by the program and on the main menu, Bob by the server ----

	void Start(string annName = "Ann")
	{
		Register(server, "ann@example.org", annName);
		bob = Register(server, "bob@example.org", "Bob");

		TestSupport.Boot(server.URL, dataFolder);
		server.BoardLayout = GarbeRio.GameEngine.NodeGrid.GetRandomLayout();
		LogIn("ann@example.org");
		SinglePlayerGame.Init();
		StateMachine.ChangeState(STATES.MainMenu);
		Assert.True(RunUntil(() => Overlay() != null && Overlay().OverlayTitle.Text == "FRIEND LIST"));
		Tap(Overlay().OpenButton.GetComponent<UIButton>());
	}

	static FriendsListHelper Overlay()
	{
		return UnityEngine.Object.FindObjectOfType<FriendsListHelper>();
	}

	// A frame passes before the finger taps.
	static void Tap(UIButton button)
	{
		Host.RunFrames(1);
		Assert.True(button.Tap(), button.name);
		Host.RunFrames(2);
	}

	static UIButton Button(Component under, string name)
	{
		return under.GetComponentsInChildren<UIButton>(true).First(b => b.name == name);
	}

	static void Type(UITextField field, string text)
	{
		int at = 0;
		field.SetInputText(text, ref at);
	}

	static FriendsListItem Row(string name)
	{
		return Overlay()._friendsScrollList.GetComponentsInChildren<FriendsListItem>(true).FirstOrDefault(i => i.playerName == name);
	}

	static string Status(string name)
	{
		FriendsListItem row = Row(name);
		return row == null ? null : Get<SpriteText>(row, "statusText").Text;
	}

	T Bob<T>(ToServerMessage msg) where T : Message
	{
		return As<T>(bob, msg);
	}

	T As<T>(int session, ToServerMessage msg) where T : Message
	{
		msg.sessionId = session;
		return (T)server.Reply(MessageSerializer.serialize(msg));
	}

	// Bob asks Ann and she accepts, through the server (Ann's side as her client would send it).
	void MakeFriends()
	{
		FriendInformation request = Bob<AddFriendReply>(new AddFriendMessage { friendNameOrEmail = "Ann" }).friend;
		As<ConfirmFriendRequestsReply>(ConnectionManager.SessionId, new ConfirmFriendRequestsMessage { senderId = request.senderId, receiverId = request.receiverId, status = FriendRequestStatus.Accepted });
		Assert.True(RunUntil(() => Status("Bob") == "Online"));
	}

	static int Unread(string name)
	{
		return Get<NotificationIndicator>(Row(name), "_chatMessageIndicator").Notifications;
	}

	// ---- jobs ----

	// Ann asks Bob by his name; Bob accepts; Ann sees him online, then removes him. A name no
	// account has is refused.
	[Fact]
	public void AddAFriendByNameTheOtherAcceptsThenRemoveHim()
	{
		Start();
		Type(Overlay()._addFriendTextField, "Bob");
		Tap(Button(Overlay(), "AddFriendButton"));
		Assert.True(RunUntil(() => Status("Bob") == "Pending"));
		Assert.Equal("", Overlay()._addFriendTextField.Text);

		FriendInformation request = Bob<GetFriendsReply>(new GetFriendsMessage()).friends.Single();
		Assert.Equal(FriendRequestStatus.Pending, request.status);
		Assert.Equal("Ann", request.username);
		Assert.Null(Bob<ConfirmFriendRequestsReply>(new ConfirmFriendRequestsMessage { senderId = request.senderId, receiverId = request.receiverId, status = FriendRequestStatus.Accepted }).error);
		Assert.True(RunUntil(() => Status("Bob") == "Online"));
		Assert.True(Button(Row("Bob"), "ChatButton").controlIsEnabled);
		Assert.Equal("1", Overlay().OnlineCountText.Text);

		Tap(Button(Row("Bob"), "RemoveButton"));
		SimplePopup popup = UnityEngine.Object.FindObjectOfType<SimplePopup>();
		Assert.Contains("Bob", popup.Message.Text);
		Host.RunFrames(50);
		Tap(popup.ButtonYes);
		Assert.True(RunUntil(() => Row("Bob") == null));
		Assert.Empty(Bob<GetFriendsReply>(new GetFriendsMessage()).friends);

		Type(Overlay()._addFriendTextField, "Nobody");
		Tap(Button(Overlay(), "AddFriendButton"));
		Assert.True(RunUntil(() => ConnectionManager.isEmptyBuffer()));
		Host.RunFrames(10);
		Assert.Equal(0, Overlay()._friendsScrollList.Count);
		Assert.Empty(server.Friendships);
		Assert.Empty(Host.Exceptions);
	}

	// An account registered under its e-mail alone (no name) asks a friend just as well.
	[Fact]
	public void AnAccountWithoutANameAddsAFriend()
	{
		Start(null);
		Type(Overlay()._addFriendTextField, "Bob");
		Tap(Button(Overlay(), "AddFriendButton"));
		Assert.True(RunUntil(() => Status("Bob") == "Pending"));
		Assert.Empty(Host.Exceptions);
	}

	// Bob asks Ann by her e-mail: the request shows with its badge, and Ann accepts it; Carl's
	// request Ann ignores: it leaves her list, while Carl still sees it pending.
	[Fact]
	public void TheAskedOneAcceptsOrIgnoresTheRequest()
	{
		Start();
		Assert.Null(Bob<AddFriendReply>(new AddFriendMessage { friendNameOrEmail = "ann@example.org" }).error);
		Assert.True(RunUntil(() => Status("Bob") == "Pending"));
		Assert.True(Get<GameObject>(Row("Bob"), "pendingContainer").activeSelf);
		Assert.Equal(1, Overlay().NotificationIndicator.Notifications);
		Assert.True(Overlay().NotificationIndicator.gameObject.activeSelf);

		Tap(Button(Row("Bob"), "AcceptButton"));
		Assert.True(RunUntil(() => Status("Bob") == "Online"));
		Assert.Equal(FriendRequestStatus.Accepted, Bob<GetFriendsReply>(new GetFriendsMessage()).friends.Single().status);
		Assert.Equal(0, Overlay().NotificationIndicator.Notifications);

		int carl = Register(server, "carl@example.org", "Carl");
		As<AddFriendReply>(carl, new AddFriendMessage { friendNameOrEmail = "Ann" });
		Assert.True(RunUntil(() => Status("Carl") == "Pending"));
		Tap(Button(Row("Carl"), "DeclineButton"));
		Assert.True(RunUntil(() => Row("Carl") == null));
		Assert.NotNull(Row("Bob"));
		Assert.Equal(FriendRequestStatus.Pending, As<GetFriendsReply>(carl, new GetFriendsMessage()).friends.Single().status);
		Assert.Empty(Host.Exceptions);
	}

	// Bob writes: the line arrives, Bob's row and the overlay count it; opening the chat shows it and
	// clears the count; Ann's answer reaches Bob; a line while the chat is open counts nothing.
	[Fact]
	public void ChatWithAFriend()
	{
		Start();
		MakeFriends();
		int ann = MainSupport.userId;
		Assert.Null(Bob<ChatReply>(new ChatMessage { chatMessage = new ChatMessageData { receiverId = ann, message = "hello" } }).error);
		Assert.True(RunUntil(() => Unread("Bob") == 1));
		Assert.Equal(1, Overlay().NotificationIndicator.Notifications);
		Assert.True(Overlay().NotificationIndicator.gameObject.activeSelf);

		Tap(Button(Row("Bob"), "ChatButton"));
		Assert.Equal("BOB", Overlay().OverlayTitle.Text);
		Assert.Equal(0, Unread("Bob"));
		Assert.False(Overlay().NotificationIndicator.gameObject.activeSelf);
		ChatListItem line = Overlay()._chatScrollList.GetItem(0).gameObject.GetComponent<ChatListItem>();
		Assert.Equal("Bob", Get<SpriteText>(line, "_senderName").Text);
		Assert.Equal("hello", Get<SpriteText>(line, "_message").Text);

		Type(Overlay()._chatTextField, "hi Bob");
		Tap(Button(Overlay(), "ChatSendButton"));
		Assert.True(RunUntil(() => Overlay()._chatScrollList.Count == 2));
		ChatMessageData answer = Bob<GetChatReply>(new GetChatMessage()).messagess.Single();
		Assert.Equal("hi Bob", answer.message);
		Assert.Equal(ann, answer.senderId);

		Bob<ChatReply>(new ChatMessage { chatMessage = new ChatMessageData { receiverId = ann, message = "again" } });
		Assert.True(RunUntil(() => Overlay()._chatScrollList.Count == 3));
		Assert.Equal(0, Unread("Bob"));
		Tap(Button(Overlay(), "FriendsBackButton"));
		Assert.Equal("FRIEND LIST", Overlay().OverlayTitle.Text);
		Assert.Empty(Host.Exceptions);
	}

	// Bob's profile from his row, Ann's own from the overlay's button.
	[Fact]
	public void OpenAFriendsProfile()
	{
		Start();
		MakeFriends();
		Assert.Equal(Color.white, Button(Row("Bob"), "ProfileButton").Color);
		Tap(Button(Row("Bob"), "ProfileButton"));
		Assert.True(RunUntil(() => ProfileCard.Visible));
		Assert.Equal("Bob", Get<SpriteText>(ProfileCard.Instance, "_username").Text);
		Assert.Equal("Level 1", Get<SpriteText>(ProfileCard.Instance, "_level").Text);
		Assert.Equal("1500", Get<SpriteText>(ProfileCard.Instance, "_rating").Text);
		Tap(Button(Overlay(), "ProfileCloseButton"));
		Assert.False(ProfileCard.Visible);

		Tap(Button(Overlay(), "ProfileSelfButton"));
		Assert.True(RunUntil(() => ProfileCard.Visible));
		Assert.Equal("Ann", Get<SpriteText>(ProfileCard.Instance, "_username").Text);
		Assert.Empty(Host.Exceptions);
	}

	// The list is sorted (requests to Ann, then friends online first, then by name; Ann's own
	// requests last) and its rows are reused by place: an unread count stays with its friend.
	[Fact]
	public void RowsFollowTheOrderAndKeepTheirFriendsUnreadCount()
	{
		Start();
		MakeFriends();
		Bob<ChatReply>(new ChatMessage { chatMessage = new ChatMessageData { receiverId = MainSupport.userId, message = "hello" } });
		Assert.True(RunUntil(() => Unread("Bob") == 1));
		Register(server, "carl@example.org", "Carl");
		Type(Overlay()._addFriendTextField, "Carl");
		Tap(Button(Overlay(), "AddFriendButton"));
		int dave = Register(server, "dave@example.org", "Dave");
		As<AddFriendReply>(dave, new AddFriendMessage { friendNameOrEmail = "Ann" });

		Assert.True(RunUntil(() => Row("Dave") != null && Row("Carl") != null));
		string[] order = Enumerable.Range(0, Overlay()._friendsScrollList.Count).Select(i => Overlay()._friendsScrollList.GetItem(i).gameObject.GetComponent<FriendsListItem>().playerName).ToArray();
		Assert.Equal(new[] { "Dave", "Bob", "Carl" }, order);
		Assert.False(Button(Row("Carl"), "ChatButton").controlIsEnabled);
		Assert.False(Get<GameObject>(Row("Carl"), "pendingContainer").activeSelf);
		Assert.Equal(1, Unread("Bob"));
		Assert.Equal(0, Unread("Dave"));
		Assert.Equal(2, Overlay().NotificationIndicator.Notifications);
		Assert.Empty(Host.Exceptions);
	}

	// ---- friend matches ----

	// Ann and Bob have chosen their starter deck; Ann's program has loaded hers (as the deck manager does).
	void Decks()
	{
		Assert.Null(As<ChooseDefaultDeckReply>(ConnectionManager.SessionId, new ChooseDefaultDeckMessage { heroId = 62 }).error);
		Assert.Null(Bob<ChooseDefaultDeckReply>(new ChooseDefaultDeckMessage { heroId = 62 }).error);
		bool loaded = false;
		MessageCreator._GetDecksAndCardPool((error, pool, decks) => { CardStorage.Instance.InitializeCards(pool, decks); loaded = true; });
		Assert.True(RunUntil(() => loaded));
	}

	static void ChooseDeck()
	{
		Assert.True(RunUntil(() => DeckSelection.Visible && UnityEngine.Object.FindObjectOfType<DeckListItem>() != null));
		Tap(UnityEngine.Object.FindObjectOfType<DeckListItem>().GetComponentInChildren<UIButton>());
	}

	static string Loader()
	{
		LoaderIcon loader = UnityEngine.Object.FindObjectsOfType<LoaderIcon>().LastOrDefault();
		return loader == null ? null : Get<SpriteText>(loader, "_feedbackLabel").Text;
	}

	void ToFriendMatchScreen()
	{
		StateMachine.ChangeState(STATES.PlayMenu);
		Host.RunFrames(5);
		Assert.True(Player.Press("buttonMainMenuFriendMatch"));
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<FriendMatchMenu>() != null));
		Host.RunFrames(2);
	}

	// Ann creates a game, the code shows; Bob joins with it and his deck, and Ann's match starts.
	// A wrong code is refused.
	[Fact]
	public void FriendMatchByCode()
	{
		Start();
		Decks();
		ToFriendMatchScreen();
		FriendMatchMenu menu = UnityEngine.Object.FindObjectOfType<FriendMatchMenu>();
		Type(menu.codeField, "99x9");
		Assert.Equal("999", menu.codeField.Text);
		Tap(Button(menu, "JoinGameButton"));
		Assert.True(RunUntil(() => Loader() == "Unable to join your friend's game."));
		Assert.Equal(STATES.FriendMatch, StateMachine.currentState);

		Tap(Button(menu, "CreateGameButton"));
		ChooseDeck();
		Assert.True(RunUntil(() => server.FriendGames.Count == 1 && Loader() != null && Loader().Contains(server.FriendGames[0].Data.gameCode.ToString())));
		int code = server.FriendGames[0].Data.gameCode;
		Assert.Equal(-1, server.FriendGames[0].Data.receiverId);

		Assert.Null(Bob<JoinFriendGameReply>(new JoinFriendGameMessage { gameCode = code }).error);
		Assert.Null(Bob<JoinFriendGameReply>(new JoinFriendGameMessage { gameCode = code, deckID = server.CollectionOf("Bob").Decks[0].deckId }).error);
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainGame), StateMachine.currentState + "|" + Loader() + "|" + string.Join("\n", Host.Exceptions));
		Assert.Equal(GarbeRio.GameEngine.Game.GameType.FRIEND_MATCH, GarbeRio.GameEngine.Game.Instance.Type);
		Assert.Equal(MainSupport.userId, server.StartedFriendMatches.Single().senderId);
		Assert.Equal(new[] { "Ann", "Bob" }, server.OnlineMatches.Single().Players.Select(p => p.UserName));
		Assert.True(RunUntil(() => GarbeRio.GameEngine.Game.Instance.TurnNumber > 0 && GarbeRio.GameEngine.Game.Instance.LocalPlayer.HandCards.cards.Count > 0));
		Host.RunFrames(20);
		Assert.Empty(Host.Exceptions);
	}

	FriendMatchData BobChallengesAnn()
	{
		FriendMatchData data = Bob<CreateFriendGameReply>(new CreateFriendGameMessage { data = new FriendMatchData { receiverId = MainSupport.userId, senderLevel = 3, senderDeckId = server.CollectionOf("Bob").Decks[0].deckId } }).data;
		Assert.True(RunUntil(() => ChallengePopup.Visible));
		return data;
	}

	// Bob challenges Ann from his list: her popup names him, she accepts, chooses her deck and the
	// match starts for both.
	[Fact]
	public void AcceptAFriendsChallenge()
	{
		Start();
		MakeFriends();
		Decks();
		BobChallengesAnn();
		Assert.Equal("Bob challenges you to a match!", Get<SpriteText>(Overlay().ChallengePopup, "_challengeText").Text);
		Assert.Equal("Level 3", Get<SpriteText>(Overlay().ChallengePopup, "_levelText").Text);
		Tap(Button(Overlay(), "ChallengeAcceptButton"));
		Assert.False(ChallengePopup.Visible);
		ChooseDeck();
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainGame), StateMachine.currentState + "|" + Loader() + "|" + string.Join("\n", Host.Exceptions));
		Assert.Equal(GarbeRio.GameEngine.Game.GameType.FRIEND_MATCH, GarbeRio.GameEngine.Game.Instance.Type);
		Assert.False(Bob<StartGameMessage>(new PollMessage()).cancelled);
		Assert.Equal(MainSupport.userId, server.StartedFriendMatches.Single().receiverId);
		Assert.Equal(new[] { "Bob", "Ann" }, server.OnlineMatches.Single().Players.Select(p => p.UserName));
		Assert.True(RunUntil(() => GarbeRio.GameEngine.Game.Instance.LocalPlayer != null && GarbeRio.GameEngine.Game.Instance.LocalPlayer.PlayerID == GarbeRio.GameEngine.Player.PLAYER_ID.P2));
		Assert.Empty(Host.Exceptions);
	}

	// A challenge called off leaves Ann's screen; one she declines ends Bob's wait; one Bob declines
	// ends hers; one she calls off is gone for Bob.
	[Fact]
	public void AChallengeDeclinedOrCancelledEndsForBoth()
	{
		Start();
		MakeFriends();
		Decks();
		BobChallengesAnn();
		Assert.Null(Bob<CancelFriendGameReply>(new CancelFriendGameMessage { friendId = -1 }).error);
		Assert.True(RunUntil(() => !ChallengePopup.Visible));

		BobChallengesAnn();
		Tap(Button(Overlay(), "ChallengeDeclineButton"));
		Assert.False(ChallengePopup.Visible);
		Assert.True(RunUntil(() => server.FriendGames.Count == 0));
		Assert.True(Bob<StartGameMessage>(new PollMessage()).cancelled);

		Tap(Button(Row("Bob"), "ChallengeButton"));
		ChooseDeck();
		Assert.True(RunUntil(() => server.FriendGames.Count == 1 && Loader() != null && Loader().StartsWith("Waiting for your friend")));
		FriendMatchData anns = Bob<GetFriendsReply>(new GetFriendsMessage()).friendMatches.Single();
		Assert.Null(Bob<CancelFriendGameReply>(new CancelFriendGameMessage { friendId = anns.senderId }).error);
		Assert.True(RunUntil(() => Loader() == "Your friend declined the match."));

		Host.RunFrames(150);
		Tap(Button(Row("Bob"), "ChallengeButton"));
		ChooseDeck();
		Assert.True(RunUntil(() => server.FriendGames.Count == 1 && Loader() != null && Loader().StartsWith("Waiting for your friend")));
		UnityEngine.Object.FindObjectsOfType<LoaderIcon>().Last().TriggerCancel();
		Assert.True(RunUntil(() => server.FriendGames.Count == 0));
		Assert.Empty(Bob<GetFriendsReply>(new GetFriendsMessage()).friendMatches);
		Assert.Empty(Host.Exceptions);
	}
}
