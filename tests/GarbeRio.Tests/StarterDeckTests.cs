/*
 * Tests the starter deck choice a new account meets after logging in through the login screen:
 * DefaultDeckSelection appears while the state is still LoginScreen, the choice goes to the
 * server, and the deck stored there in slot 0 shows up in CardStorage before the main menu opens.
 * Set-up on the server side (registering, logging in, choosing on another session) goes through
 * server.Reply with serialized messages, bypassing the client. Dispose resets the session before
 * stopping the server and deleting the data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;
using static TestSupport;

public class StarterDeckTests : IDisposable {

	const string Email = "new@example.org";
	GameServer server = GameServer.Start(0);
	string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioStarterDeckTests-" + Guid.NewGuid().ToString("N"));

	public void Dispose() {
		ConnectionManager.ResetSession();
		server.Stop();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	// The program started, the account logged in through the login screen.
	void LogIn() {
		// Set back to zero so a count left by an earlier test does not carry into this one.
		MessageCreator.autoReloginCount = 0;
		TestSupport.Boot(server.URL, dataFolder);
		StateMachine.ChangeState(STATES.LoginScreen);
		Host.RunFrames(2);
		Player.Type("AccountName", Email);
		Player.Type("Password", "pw");
		// Pressing login only starts it; callers wait for the screen the reply leads to.
		Assert.True(Player.Press("LoginButton"));
	}

	static DefaultDeckSelection Selection() {
		return UnityEngine.Object.FindObjectOfType<DefaultDeckSelection>();
	}

	// A hero of the screen, by the faction index its button holds.
	static void TapHero(int index) {
		// Hero buttons are found by a name starting with "Card " and an int data equal to the
		// faction index.
		Assert.True(UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.data is int && (int)b.data == index && b.name.StartsWith("Card ")).Tap());
	}

	[Fact]
	public void AFreshAccountChoosesItsStarterDeckThenReachesTheMainMenu() {
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = Email, password = MessageCreator.HashString("pw") }));
		LogIn();
		Assert.True(RunUntil(() => Selection() != null));
		Host.RunFrames(2);
		Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
		Assert.False(MainSupport.defaultDeckChosen);

		// The four heroes the screen offers are heroes of the card base; the first one is selected.
		var factions = (List<FactionData>)typeof(DefaultDeckSelection).GetField("factions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Selection());
		Assert.Equal(4, factions.Count);
		Assert.All(factions, f => Assert.IsType<Hero>(CardManager.GetReferenceCard(f.HeroId)));
		Assert.Equal("Mystics", Selection().factionName.Text);

		// Index 3 selects the Ubermen, whose name and description the screen then shows.
		TapHero(3);
		Assert.Equal("Ubermen", Selection().factionName.Text);
		Assert.Equal("Strong soldiers who never give up.", Selection().factionDescription.Text);
		Assert.True(Player.Press("ChooseDeckButton"));

		// The server holds the starter deck in the first slot, so does the client; then the main menu.
		Assert.True(RunUntil(() => CardStorage.Instance.GetDeck(0) != null));
		DeckData held = server.CollectionOf(Email).Decks[0];
		Assert.Equal(65, held.heroId);
		// The client's deck in slot 0 has the same deckId the server stored, and it is valid for
		// playing.
		Assert.Equal(held.deckId, CardStorage.Instance.GetDeck(0).deckId);
		Assert.True(CardStorage.Instance.IsDeckValidForPlaying(0));
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnAccountThatChoseGoesStraightToTheMainMenuWithItsDecks() {
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = Email, password = MessageCreator.HashString("pw") }));
		var login = (LoginReply)server.Reply(MessageSerializer.serialize(new LoginMessage { email = Email, password = MessageCreator.HashString("pw") }));
		// The deck is chosen on the server before the client logs in, so the client's login skips
		// the selection screen.
		Assert.Null(((ChooseDefaultDeckReply)server.Reply(MessageSerializer.serialize(new ChooseDefaultDeckMessage(login.newSessionId) { heroId = 13 }))).error);

		LogIn();
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
		Assert.Null(Selection());
		Assert.True(MainSupport.defaultDeckChosen);
		Assert.Equal(13, CardStorage.Instance.GetDeck(0).heroId);
		// After login the client's count for class 11 equals the server's.
		Assert.Equal(server.CollectionOf(Email).Pool[11], CardStorage.Instance.GetCardPool()[11]);
	}

	[Fact]
	public void ARefusedChoiceShowsTheErrorAndStaysOnTheScreen() {
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = Email, password = MessageCreator.HashString("pw") }));
		LogIn();
		Assert.True(RunUntil(() => Selection() != null));
		Host.RunFrames(2);
		// Meanwhile the account chose on another device.
		var login = (LoginReply)server.Reply(MessageSerializer.serialize(new LoginMessage { email = Email, password = MessageCreator.HashString("pw") }));
		server.Reply(MessageSerializer.serialize(new ChooseDefaultDeckMessage(login.newSessionId) { heroId = 62 }));

		Assert.True(Player.Press("ChooseDeckButton"));
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LoaderIcon>() != null && UnityEngine.Object.FindObjectOfType<LoaderIcon>().GetComponentInChildren<SpriteText>().Text == "Choosing the deck failed. Please try again."));
		// The error stays in a LoaderIcon that is gone after 110 frames; the screen remains and
		// slot 0 stays empty.
		Host.RunFrames(110);
		Assert.Null(UnityEngine.Object.FindObjectOfType<LoaderIcon>());
		Assert.NotNull(Selection());
		Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
		Assert.Null(CardStorage.Instance.GetDeck(0));
		Assert.Empty(Host.Exceptions);
	}
}
