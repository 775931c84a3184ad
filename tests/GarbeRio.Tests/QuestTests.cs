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
using PID = GarbeRio.GameEngine.Player.PLAYER_ID;

public class QuestTests : IDisposable
{
	GameServer server = GameServer.Start(0);
	string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioQuestTests-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		server.Stop();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	void Boot()
	{
		TestSupport.Boot(server.URL, dataFolder);
	}

	void LogIn()
	{
		Register(server, "ann@example.org");
		TestSupport.LogIn("ann@example.org");
	}

	static void Tap(string button)
	{
		Assert.True(UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.name == button).Tap(), button);
	}

	// ---- jobs ----

	// The quests screen lists the quest kinds; a kind opens to its quests with their progress.
	[Fact]
	public void QuestsScreenListsActiveAndDailyQuestsWithProgress()
	{
		Boot();
		LogIn();
		GameServer.Progress progress = server.ProgressOf("ann@example.org");
		progress.Quests[0].parts[0].progression = 2;
		QuestData claimed = progress.Quests[3];
		claimed.status = (int)QuestStatus.CLAIMED;
		progress.Quests[3] = claimed;
		StateMachine.ChangeState(STATES.PlayMenu);
		Host.RunFrames(2);
		Assert.True(Player.Press("buttonMainMenuQuests"));
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.QuestsMenu && UnityEngine.Object.FindObjectOfType<UIScrollList>() != null && UnityEngine.Object.FindObjectOfType<UIScrollList>().Count > 0));
		Host.RunFrames(2);
		Assert.Empty(Host.Exceptions);

		UIScrollList list = GameObject.Find("QuestsScrollList").GetComponent<UIScrollList>();
		Func<IEnumerable<string>> shown = () => Enumerable.Range(0, list.Count).Select(i => ((Component)list.GetItem(i)).GetComponent<QuestListItem>())
			.Select(q => Text(q, "_categoryNameText") + " " + Text(q, "_statusText"));
		Assert.Equal(new[] { "NOT IMPLEMENTED 0 / 0", "QUEST 0 / 2", "NOT IMPLEMENTED 0 / 0", "DAILY QUEST 1 / 2" }, shown());

		// The daily kind opens below its header: the claimed one last.
		((Component)list.GetItem(3)).transform.FindChild("Button").GetComponent<UIButton>().Tap();
		Assert.Equal(new[] { "DAILY QUEST 1 / 2", "PLAY 1 MATCH 0 / 1", "DESTROY 5 ENEMY UNITS 0 / 5" }, shown().Skip(3));
		// Another kind closes the first.
		((Component)list.GetItem(1)).transform.FindChild("Button").GetComponent<UIButton>().Tap();
		Assert.Equal(new[] { "QUEST 0 / 2", "DEPLOY 3 UNITS 2 / 3", "WIN 1 MATCH 0 / 1", "NOT IMPLEMENTED 0 / 0", "DAILY QUEST 1 / 2" }, shown().Skip(1));
		Assert.Empty(Host.Exceptions);

		// Left and opened again, with the quests loaded now, it lists them again.
		Assert.True(Player.Press("buttonPressedBack"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "PlayMenu"));
		Assert.True(Player.Press("buttonMainMenuQuests"));
		Assert.True(RunUntil(() => Application.loadedLevelName == "QuestsMenu"));
		Host.RunFrames(2);
		list = GameObject.Find("QuestsScrollList").GetComponent<UIScrollList>();
		Assert.Equal(new[] { "NOT IMPLEMENTED 0 / 0", "QUEST 0 / 2", "NOT IMPLEMENTED 0 / 0", "DAILY QUEST 1 / 2" }, shown());
		Assert.Empty(Host.Exceptions);
	}

	static string Text(QuestListItem item, string field)
	{
		return ((SpriteText)typeof(QuestListItem).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item)).Text;
	}

	// In a practice match the player's own deploys count and the AI's don't; at its end the
	// completed quests come up one after another and each claim gives its influence.
	[Fact]
	public void PlayingAMatchProgressesQuestsAndClaimingGivesTheReward()
	{
		Boot();
		LogIn();
		// The friends overlay, as the main menu starts it, holds the background blocker that the
		// quest popup turns on.
		FriendsOverlay.Instance.Init(Resources.Load<GameObject>("FriendsOverlay"));
		server.ProgressOf("ann@example.org").Quests[0].parts[0].progression = 2;
		QuestManager.Instance.Init();
		Assert.True(RunUntil(() => QuestManager.Instance.QuestsList.Count == 4));
		QuestManager.QuestPart deploy = QuestManager.Instance.QuestsList[0].questParts[0];

		Assert.True(Player.Press("buttonMainMenuPractice"));
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainGame && Game.Instance.TurnNumber > 0 && Game.Instance.PlayerIDWithTurn == PID.P1, 300));
		Game game = Game.Instance;
		// Neither a move the AI's search plays out on its thread nor the opponent's deploy counts.
		Thread search = new Thread(() => QuestManager.Instance.Trigger(QuestManager.Triggers.CREATURE_DEPLOYED, PID.P1, null, null)) { Name = "AI" };
		search.Start();
		search.Join();
		QuestManager.Instance.Trigger(QuestManager.Triggers.CREATURE_DEPLOYED, PID.P2, null, null);
		Assert.Equal(2, deploy.currentCount);
		// The AI's turn: its deploys are not the player's.
		game.PlayController.EndTurn(PID.P1);
		Assert.True(RunUntil(() => game.PlayerIDWithTurn == PID.P1, 300));
		Assert.NotEmpty(game.Grid.GetCreaturesForPlayer(PID.P2));
		Assert.Equal(2, deploy.currentCount);
		// The player plays a unit by taps, a hand card then a node (the card drawn this turn takes
		// taps from its second frame).
		Host.RunFrames(2);
		var unit = MatchUITests.Deployable(game);
		MatchUITests.TapCard(unit.Item1);
		// A tap on a node it can't go to deploys nothing and counts nothing.
		MatchUITests.TapNode(game.Grid.GetAllNodes().First(n => !Customization.CanDeployToNode(PID.P1, unit.Item1, n)));
		Assert.Equal(2, deploy.currentCount);
		MatchUITests.TapNode(unit.Item2);
		Assert.Same(unit.Item2, unit.Item1.HostNode);
		Assert.True(deploy.isComplete);

		// Giving up ends the match: the deploy quest and the daily "play a match" are done.
		game.PlayController.Forfeit(PID.P1);
		Assert.True(RunUntil(() => GameObject.Find("QuestName") != null && GameObject.Find("QuestName").activeInHierarchy && !UIManager.instance.blockInput));
		Assert.Equal("Deploy 3 units", GameObject.Find("QuestName").GetComponent<SpriteText>().Text);
		Assert.Equal("100", GameObject.Find("RewardAmount").GetComponent<SpriteText>().Text);
		Tap("QuestAcceptButton");
		Assert.True(RunUntil(() => server.InfluenceOf("ann@example.org") == 100));
		Assert.True(RunUntil(() => GameObject.Find("QuestName") != null && GameObject.Find("QuestName").GetComponent<SpriteText>().Text == "Play 1 match"));
		Tap("QuestAcceptButton");
		Assert.True(RunUntil(() => server.InfluenceOf("ann@example.org") == 150 && GameObject.Find("QuestName") == null));
		Assert.Equal((int)QuestStatus.CLAIMED, server.ProgressOf("ann@example.org").Quests[0].status);
		Assert.Equal(QuestStatus.CLAIMED, QuestManager.Instance.QuestsList[2].status);
		// The lost match's win quest stays where it was.
		Assert.Equal((int)QuestStatus.IN_PROGRESS, server.ProgressOf("ann@example.org").Quests[1].status);
		Assert.Empty(Host.Exceptions);
	}

	// The campaign's lobby, which a campaign match returns to, and its XP bar.
	static GameObject LobbyXPBar()
	{
		StateMachine.ChangeState(STATES.SinglePlayerLobby);
		Assert.True(RunUntil(() => Application.loadedLevelName == "SinglePlayerLobby"));
		Host.RunFrames(5);
		return GameObject.FindGameObjectWithTag("XPBarParent");
	}

	// A lost campaign match under a 24x multiplier gives 1200 XP: the bar fills, within level 2, the
	// server stores it and opens level 2's reward, whose view redraws a card once and accepts the cards.
	[Fact]
	public void XPAfterAMatchFillsTheBarAndANewLevelShowsItsRewardCards()
	{
		Boot();
		LogIn();
		server.ExperienceMultiplier = 24;
		SinglePlayerGame.ResetState();
		XPManager xp = XPManager.Instance;
		SinglePlayerGame.Instance.SetResult(false, false);
		GameObject bar = LobbyXPBar();

		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpView>() != null));
		Assert.Equal(1200, xp.Experience);
		Assert.Equal(2, xp.currentLevel);
		Assert.Equal(1200, server.ProgressOf("ann@example.org").Experience);
		Assert.True(bar.transform.FindChild("Bar").GetComponent<UIProgressBar>().Value > 0);
		Assert.Equal("Level 2", bar.transform.FindChild("XPBarPlayerLevel").GetComponent<SpriteText>().Text);
		// The count is drawn within the new level.
		Assert.Equal("200 / 2000 XP", bar.transform.FindChild("CurrentXPText").GetComponent<SpriteText>().Text);

		Transform view = UnityEngine.Object.FindObjectOfType<LevelUpView>().transform;
		Func<string, GameObject> part = name => view.FindChild(name).gameObject;
		RewardCards open = server.ProgressOf("ann@example.org").OpenRewardCards.Single();
		Assert.Equal(CardManager.GetReferenceCard(open.common.Value).Name, part("Card1").GetComponent<SpriteText>().Text);
		Assert.False(part("Redraw3").activeInHierarchy);

		// Redrawn once: a new common card, and the button takes no second tap.
		Tap("Redraw1");
		Assert.True(RunUntil(() => part("Card1").GetComponent<SpriteText>().Text != CardManager.GetReferenceCard(open.common.Value).Name));
		Assert.False(part("Redraw1").GetComponent<UIButton>().Tap());
		// The locked rare slot is unlocked.
		Tap("Unlock3");
		Assert.True(RunUntil(() => part("Card3").GetComponent<SpriteText>().Text != string.Empty));
		Assert.True(part("Redraw3").activeInHierarchy);
		RewardCards drawn = server.ProgressOf("ann@example.org").OpenRewardCards.Single();
		Assert.NotEqual(open.common, drawn.common);

		Host.Exceptions.Clear();
		Dictionary<int, int> before = server.PoolOf("ann@example.org");
		Tap("AcceptRewards");
		Assert.True(RunUntil(() => server.ProgressOf("ann@example.org").OpenRewardCards.Count == 0));
		Dictionary<int, int> after = server.PoolOf("ann@example.org");
		foreach (int card in new[] { drawn.common.Value, drawn.uncommon.Value, drawn.rare.Value })
			Assert.True(after[card] > (before.ContainsKey(card) ? before[card] : 0));
		Assert.Empty(server.ProgressOf("ann@example.org").OpenRewardCards);
		// The client takes the cards into its pool and the view closes.
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpView>() == null || Host.Exceptions.Count > 0));
		Assert.Empty(Host.Exceptions);
	}

	// Offline the XP comes from the local save, and nothing is asked of the server.
	[Fact]
	public void OfflineXPIsKeptLocallyAndNoRewardIsAsked()
	{
		Boot();
		SaveManager.SetSPexperience(1500);
		SinglePlayerGame.Instance.SetResult(true, false);
		XPManager xp = XPManager.Instance;
		Assert.Equal(1500, xp.Experience);
		Assert.Equal(2, xp.currentLevel);
		GameObject bar = LobbyXPBar();
		Assert.Equal("500 / 2000 XP", bar.transform.FindChild("CurrentXPText").GetComponent<SpriteText>().Text);
		Assert.Equal(0.25f, bar.transform.FindChild("Bar").GetComponent<UIProgressBar>().Value, 3);
		Assert.Null(UnityEngine.Object.FindObjectOfType<LevelUpView>());
		Assert.True(ConnectionManager.isEmptyBuffer());
		Assert.Empty(Host.Exceptions);
	}

	// Logged in, the player's experience is the server's: the main menu takes it from the user
	// information.
	[Fact]
	public void LoggedInTheExperienceComesFromTheServer()
	{
		Boot();
		LogIn();
		server.ProgressOf("ann@example.org").Experience = 5000;
		SinglePlayerGame.offlineGame = false;
		StateMachine.ChangeState(STATES.MainMenu);
		Assert.True(RunUntil(() => XPManager.Instance.Experience == 5000));
		Assert.Equal(SPConfig.GetLevelWithXP(5000), XPManager.Instance.currentLevel);
		Assert.Empty(Host.Exceptions);
	}
}
