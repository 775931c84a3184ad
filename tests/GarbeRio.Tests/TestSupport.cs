using System;
using System.Reflection;
using System.Threading;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;

// What the test classes share: the player started afresh, an account on the stand-in server, frames
// run until something holds, and the private fields a test reads or sets.
public static class TestSupport
{
	// The player started as a new process would be: no game, match, deck choice, card storage,
	// managers or session left from the test before.
	public static void Boot(string server, string dataFolder)
	{
		Game.Release();
		SinglePlayerGame.ResetState();
		ConnectionManager.ResetSession();
		XPManager.CleanXPManager();
		FriendMatch.Reset();
		foreach (string field in new[] { "_deckSelectionView", "_deckScrollList", "_backButtonDelegate" })
			SetStatic(typeof(DeckSelection), field, null);
		SetStatic(typeof(CardStorage), "_instance", null);
		SetStatic(typeof(QuestManager), "_instance", null);
		SetStatic(typeof(SaveManager), "loggedOut", false);
		ChallengePopup.Visible = false;
		typeof(ProfileCard).GetProperty("Visible").SetValue(null, false);
		Player.Boot(server, dataFolder);
	}

	// An account registered and logged in on the server, under a name if given; its session.
	public static int Register(GameServer server, string email, string name = null)
	{
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = email, password = MessageCreator.HashString("pw") }));
		int session = ((LoginReply)server.Reply(MessageSerializer.serialize(new LoginMessage { email = email, password = MessageCreator.HashString("pw"), clientVersion = VersionNumber.VERSION_NUMBER }))).newSessionId;
		if (name != null)
			server.Reply(MessageSerializer.serialize(new SetUserNameMessage { sessionId = session, newUserName = name }));
		return session;
	}

	// The account logged in by the program (the login message it sends).
	public static void LogIn(string email)
	{
		string error = "none";
		MessageCreator._LogIn(e => error = e, email, "pw");
		Assert.True(RunUntil(() => error != "none"));
		Assert.Null(error);
	}

	// Frames run (requests are on the wire) until the condition holds or the time is up; a pause of
	// that many milliseconds after each frame.
	public static bool RunUntil(Func<bool> done, int seconds = 10, int pause = 1)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done() && DateTime.UtcNow < end)
		{
			Host.Tick();
			Thread.Sleep(pause);
		}
		return done();
	}

	// Frames run until the condition holds (the AI thinks on its own thread), none throwing.
	public static void WaitFor(Func<bool> done, int seconds = 60)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done())
		{
			Assert.True(DateTime.Now < end, "timed out");
			Host.Tick();
			Assert.Empty(Host.Exceptions);
			Thread.Sleep(5);
		}
	}

	// A tap on that GlobalUIController handler's button, and a second of frames after it.
	public static void Tap(string handler)
	{
		Assert.True(Player.Press(handler), handler);
		Host.RunFrames(50);
	}

	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	public static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
	}
}
