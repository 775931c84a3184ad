using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GarbeRio.Extraordinaries.Server;
using GenericServer;
using UnityEngine;
using Xunit;
using static TestSupport;

// News, leaderboards, links, options, help, analytics and ads, the debug screens.
public class MiscScreenTests : IDisposable
{
	GameServer server = GameServer.Start(0);
	string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioMiscTests-" + Guid.NewGuid().ToString("N"));
	WebSite web;

	public void Dispose()
	{
		server.Stop();
		if (web != null) web.Stop();
		NewsManager.urlNewsXml = null;
		Screen.SetResolution(1024, 768, false);
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	// ---- the start, the scenes' objects ----

	static Action<string> extraScene;

	// The player started as it starts (a fresh process: offline until a login), the screens' scenes
	// holding their objects and the prefabs they load.
	void Boot(Action<string> scenes = null)
	{
		SinglePlayerGame.offlineGame = true;
		FlurryAndroid.Events.Clear();
		extraScene = scenes;
		TestSupport.Boot(server.URL, dataFolder);
		Action<string> everyScene = Host.SceneBuilder;
		Host.SceneBuilder = scene => { everyScene(scene); if (extraScene != null) extraScene(scene); };
	}

	// An earlier start stored remember-me: past Splash to the login, then offline to the main menu.
	void BootToMainMenu()
	{
		Boot();
		SaveManager.SetLoginRememberMe(true);
		Tap("buttonPressedForward");
		Tap("buttonLoginPlayOffline");
		Assert.Equal(STATES.MainMenu, StateMachine.currentState);
	}

	// Logged in through the program's own login call, then on to that screen.
	void LogIn(string account, STATES screen)
	{
		Boot();
		Register(server, account);
		TestSupport.LogIn(account);
		// What LoginHandler does next: the session decides offline play.
		SinglePlayerGame.ResetState();
		SinglePlayerGame.Init();
		StateMachine.ChangeState(screen);
		Host.RunFrames(50);
	}

	// What the program says on its log (standard error) while it does that.
	static string Said(Action action)
	{
		TextWriter old = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { action(); }
		finally { Console.SetError(old); }
		return log.ToString();
	}

	// A web site on loopback (a free port): path -> answer; a path it lacks answers 404.
	class WebSite
	{
		readonly HttpListener listener = new HttpListener();
		public readonly Dictionary<string, byte[]> Pages = new Dictionary<string, byte[]>();
		public readonly List<string> Asked = new List<string>();
		public string URL;

		public WebSite()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			URL = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(URL);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); }
				catch (Exception) { return; }
				byte[] page;
				lock (Pages)
				{
					Asked.Add(c.Request.Url.AbsolutePath);
					if (!Pages.TryGetValue(c.Request.Url.AbsolutePath, out page)) page = null;
				}
				if (page == null) c.Response.StatusCode = 404;
				else c.Response.OutputStream.Write(page, 0, page.Length);
				c.Response.Close();
			}
		}

		public void Stop() { listener.Close(); }
	}

	// ---- jobs ----

	const string NewsXml =
		"<?xml version=\"1.0\" encoding=\"utf-8\"?><news>"
		+ "<n datetime=\"2026-11-02 09:00:00\" url=\"http://127.0.0.1/patch\" image=\"{0}patch.png\""
		+ " title_en_US=\"Patch notes\" content_en_US=\"New cards are in.\" title_de_DE=\"Patchnotizen\" content_de_DE=\"Neue Karten.\"/>"
		+ "<n datetime=\"2026-12-01 18:30:00\" url=\"http://127.0.0.1/cup\" image=\"{0}cup.png\""
		+ " title_en_US=\"Winter cup\" content_en_US=\"Sign up now.\" title_de_DE=\"Winterpokal\" content_de_DE=\"Jetzt anmelden.\"/>"
		+ "</news>";

	static List<string> NewsTitles()
	{
		UIScrollList list = GameObject.Find("NewsList").GetComponent<UIScrollList>();
		return Enumerable.Range(0, list.Count).Select(i => list.GetItem(i).gameObject.GetComponent<NewsItem>())
			.Select(item => Get<SpriteText>(item, "_title").Text).ToList();
	}

	[Fact]
	public void NewsLoadsFromTheNewsAddressAndShowsInEnglish_AFailedFeedLeavesTheMenu()
	{
		web = new WebSite();
		web.Pages["/news.xml"] = Encoding.UTF8.GetBytes(string.Format(NewsXml, web.URL));
		web.Pages["/patch.png"] = new byte[] { 1, 2, 3 };
		NewsManager.urlNewsXml = web.URL + "news.xml";
		LogIn("ann@example.org", STATES.MainMenu);

		Assert.True(RunUntil(() => NewsTitles().Count == 2));
		Assert.Equal(new[] { "Winter cup", "Patch notes" }, NewsTitles());
		NewsItem first = GameObject.Find("NewsList").GetComponent<UIScrollList>().GetItem(0).gameObject.GetComponent<NewsItem>();
		Assert.Equal("Sign up now.", Get<SpriteText>(first, "_content").Text);
		Assert.Equal("Read more", Get<SpriteText>(first, "_url").Text);
		Assert.StartsWith("News from ", GameObject.Find("NewsStatus").GetComponent<SpriteText>().Text);
		// Each item's image comes from its address (one of them is missing: the item stays).
		Assert.True(RunUntil(() => { lock (web.Pages) return web.Asked.Contains("/patch.png") && web.Asked.Contains("/cup.png"); }));

		// The news button brings the view in; the link opens its address.
		Assert.Empty(Host.Exceptions);
		Assert.True(Player.Press("NewsButton"));
		Host.RunFrames(2);
		Assert.True(UnityEngine.Object.FindObjectOfType<MainMenuManager>().NewsView.Visible);
		Assert.Contains("OpenURL: http://127.0.0.1/cup", Said(() => first.GetComponentInChildren<UIButton>().Tap()));

		// The feed fails: the items stay, the status tells.
		lock (web.Pages) web.Pages.Remove("/news.xml");
		Assert.True(Player.Press("RefreshNewsButton"));
		Assert.True(RunUntil(() => GameObject.Find("NewsStatus").GetComponent<SpriteText>().Text.StartsWith("Could not load the news")));
		Assert.Equal(new[] { "Winter cup", "Patch notes" }, NewsTitles());
		Assert.Empty(Host.Exceptions);

		// An older entry with a title and no content in any language shows untitled; the others stay.
		lock (web.Pages) web.Pages["/news.xml"] = Encoding.UTF8.GetBytes(string.Format(NewsXml, web.URL)
			.Replace("</news>", "<n datetime=\"2026-10-01 08:00:00\" url=\"http://127.0.0.1/old\" image=\"" + web.URL + "cup.png\" title_en_US=\"Old\"/></news>"));
		Assert.True(Player.Press("RefreshNewsButton"));
		Assert.True(RunUntil(() => NewsTitles().Count == 3));
		Assert.Equal(new[] { "Winter cup", "Patch notes" }, NewsTitles().Take(2));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LeaderboardAndThePlayersRankComeFromTheServer()
	{
		foreach (string a in new[] { "bea@example.org", "cid@example.org" })
			server.Reply(MessageSerializer.serialize(new RegisterMessage { email = a, password = MessageCreator.HashString("pw") }));
		server.SetRating("bea@example.org", 1720);
		server.SetRating("cid@example.org", 1310);
		LogIn("ann@example.org", STATES.PlayMenu);

		// The play menu asks for the player's rank: second of three.
		Assert.True(RunUntil(() => GameObject.Find("RankLabel").GetComponent<SpriteText>().Text == "Rank 2"));
		Assert.Equal("Rating 1500", GameObject.Find("RatingLabel").GetComponent<SpriteText>().Text);
		Assert.Equal(2, MainSupport.playerRank);
		Assert.Equal(1500, MainSupport.playerRating);
		// At level 1 the online match is locked: its button only explains.
		Assert.True(Player.Press("OnlineMatch"));
		Assert.Equal("Quick Challenge unlocks at level 3.", UnityEngine.Object.FindObjectOfType<SimplePopup>().Message.Text);

		Tap("buttonMainMenuLeaderboards");
		Assert.Equal(STATES.Leaderboard, StateMachine.currentState);
		Leaderboard board = (Leaderboard)StateMachine.currentStateObject;
		Assert.True(RunUntil(() => board.leaderboard != null));
		Assert.Equal(new[] { "1 bea@example.org 1720", "2 ann@example.org 1500", "3 cid@example.org 1310" },
			board.leaderboard.Select(p => p.rank + " " + p.name + " " + p.rating));

		Tap("buttonPressedBack");
		Assert.Equal(STATES.PlayMenu, StateMachine.currentState);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LinksAndPrivacyReportTheAddressTheyWouldOpen()
	{
		BootToMainMenu();
		Tap("buttonMainMenuLinks");
		Assert.Equal(STATES.LinksMenu, StateMachine.currentState);
		Assert.Null(GameObject.Find("GameCircleButton"));

		Assert.Contains("OpenURL: http://www.game-site.example/forum/", Said(() => GameObject.Find("ForumButton").GetComponent<UIButton>().Tap()));
		Assert.Contains("OpenURL: http://twitter.com/examplegamepage", Said(() => GameObject.Find("TwitterButton").GetComponent<UIButton>().Tap()));
		// The privacy page exists for Android and iOS; this client says it is a web player, so
		// nothing opens, as the handler's comment says.
		Assert.DoesNotContain("OpenURL", Said(() => Player.Press("buttonLoginPrivacy")));

		Tap("buttonPressedBack");
		Assert.Equal(STATES.MainMenu, StateMachine.currentState);
		Assert.Empty(Host.Exceptions);
	}

	static HelpListItem HelpRow(int i)
	{
		return GameObject.Find("HelpList").GetComponent<UIScrollList>().GetItem(i).gameObject.GetComponent<HelpListItem>();
	}

	[Fact]
	public void HelpListsItsTopicsAndOpensOne()
	{
		BootToMainMenu();
		Tap("buttonMainMenuPlay");
		Tap("buttonMainMenuHelpMenu");
		Assert.Equal(STATES.HelpMenu, StateMachine.currentState);

		Assert.Equal(7, GameObject.Find("HelpList").GetComponent<UIScrollList>().Count);
		Assert.Equal("Tutorial 2", HelpRow(1).itemTitle.Text);
		Assert.Equal(new[] { "The basics", "Resources", "Loyalty", "Starter decks", "A match against the AI", "Boosters", "My Collection" },
			Enumerable.Range(0, 7).Select(i => HelpRow(i).itemSubTitle.Text));

		// Offline, the shop and AI topics are closed: a tap on one opens nothing.
		HelpRow(3).GetComponentInChildren<UIButton>().Tap();
		Host.RunFrames(50);
		Assert.Equal(STATES.HelpMenu, StateMachine.currentState);

		HelpRow(1).GetComponentInChildren<UIButton>().Tap();
		Host.RunFrames(50);
		Assert.Equal(STATES.Tutorial, StateMachine.currentState);
		Assert.Equal(GarbeRio.GameEngine.TutorialManager.TutorialProgress.RULES_2, GarbeRio.GameEngine.TutorialManager.Instance.CurrentTutorial);
		Assert.True(GarbeRio.GameEngine.TutorialManager.startedFromMenu);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnEventGoesToAnalyticsWithItsParameters_TheAdAskedForIsNotShown()
	{
		GarbeRio.GameEngine.Game.Release();
		BootToMainMenu();
		// The play menu asks for an ad; the start turned ads off.
		string said = Said(() => Tap("buttonMainMenuPlay"));
		Assert.Equal(STATES.PlayMenu, StateMachine.currentState);
		Assert.Contains("Ads: ads are off, no ad is shown", said);
		Assert.DoesNotContain("an ad would be shown", said);

		// The player's hero ability in a practice match is reported, with the hero's name and the
		// player's data.
		Assert.True(Player.Press("buttonMainMenuPractice"));
		GarbeRio.GameEngine.Game game = GarbeRio.GameEngine.Game.Instance;
		GarbeRio.GameEngine.Player p1 = game.PlayerWithID(GarbeRio.GameEngine.Player.PLAYER_ID.P1);
		p1.SetHeroCardWithClass(62);
		Assert.True(RunUntil(() => game.TurnNumber > 0));
		// The player's level, once the match's XP manager has read the saved one.
		EventReporter.SetPlayerData("PlayerLevel", 20);
		Assert.True(game.PlayController.ActivateAbility(GarbeRio.GameEngine.Player.PLAYER_ID.P1, p1.HeroCard));

		KeyValuePair<string, Dictionary<string, string>> e = FlurryAndroid.Events.Last();
		Assert.Equal("MATCH_USED_HERO_ABILITY", e.Key);
		Assert.False(string.IsNullOrEmpty(p1.HeroCard.Name));
		Assert.Equal(p1.HeroCard.Name, e.Value["Hero Name"]);
		Assert.Equal("Regular", e.Value["PlayerLevel"]);
		Assert.Empty(Host.Exceptions);
		GarbeRio.GameEngine.Game.Release();
	}

	// The debug login form in the login scene.
	void BootToLogInGUI()
	{
		Boot(scene => { if (scene == "LoginScreen") new GameObject("LogInGUI").AddComponent<LogInGUI>().loaderPrefab = (GameObject)Resources.Load("Support/Loader"); });
		SaveManager.SetLoginRememberMe(true);
		Tap("buttonPressedForward");
		Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
	}

	static void LogInThroughTheForm(string email, string password)
	{
		Host.TypeInto(0, email);
		Host.TypeInto(1, password);
		Host.PressButton("Log in / Register");
		Host.Tick();
	}

	[Fact]
	public void LogInGUIRegistersAnUnknownAccountAndLogsIn_AWrongPasswordIsRefused()
	{
		BootToLogInGUI();
		LogInThroughTheForm("dan@example.org", "pw5");
		Assert.True(RunUntil(() => StateMachine.currentState == STATES.MainMenu));
		Assert.NotEqual(-1, ConnectionManager.SessionId);
		Assert.False(SinglePlayerGame.offlineGame);
		Assert.IsType<LoginReply>(server.Reply(MessageSerializer.serialize(new LoginMessage { email = "dan@example.org", password = MessageCreator.HashString("pw5") })));

		BootToLogInGUI();
		LogInThroughTheForm("dan@example.org", "nope");
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<LoaderIcon>() != null && GameObject.Find("Feedback").GetComponent<SpriteText>().Text == "Login failed - wrong password"));
		// The form comes back after two seconds; the player stays at the login.
		Host.RunFrames(110);
		Assert.Null(UnityEngine.Object.FindObjectOfType<LoaderIcon>());
		Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
		Assert.Equal(-1, ConnectionManager.SessionId);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RatingTestComputesNewRatingsFromItsFields()
	{
		// The debug screen in the first scene.
		Boot();
		RatingTest test = new GameObject("RatingTest").AddComponent<RatingTest>();
		Host.Tick();
		Assert.Equal(1500d, Get<double>(test, "p1Rating"));

		// P1 1600 beats P2 1500: P1 rises, P2 falls, by the rating calculator's rule.
		Host.TypeInto(0, "1600");
		Host.Tick();
		double p1 = 1600, p1RD = 300, p1DeckRD = 50, p2 = 1500, p2RD = 300, p2DeckRD = 50;
		GarbeRio.Extraordinaries.Server.RatingCalculatorTest.UpdateRatings(ref p1, ref p1RD, ref p1DeckRD, ref p2, ref p2RD, ref p2DeckRD);
		Host.PressButton("Calculate");
		Host.Tick();
		Assert.Equal(p1, Get<double>(test, "p1Rating"));
		Assert.Equal(p2, Get<double>(test, "p2Rating"));
		Assert.True(p1 > 1600 && p2 < 1500);

		// Right wins the next one; Reset puts both back at 1500.
		Host.PressButton("Right");
		Host.PressButton("Calculate");
		Host.Tick();
		Assert.True(Get<double>(test, "p2Rating") > p2);
		Host.PressButton("Reset");
		Host.Tick();
		Assert.Equal(1500d, Get<double>(test, "p1Rating"));
		Assert.Equal(1500d, Get<double>(test, "p2Rating"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheResolutionAndAnOptionAreChosenAndKeptForTheNextStart()
	{
		// A tall desktop screen; the first start reports itself.
		Screen.SetResolution(1536, 2048, false);
		Boot();
		// The first scene's resolution choice has turned on its splashes and gone.
		Host.Tick();
		Assert.True(GameObject.Find("Splashes").activeSelf);
		Assert.Null(GameObject.Find("ResolutionSelect"));
		Assert.Equal("GAME_FIRST_LOADED", FlurryAndroid.Events.Single().Key);
		Assert.True(Screen.fullScreen);
		Assert.Equal(new[] { 1536, 2048 }, new[] { MainSupport.ChosenScreenWidth, MainSupport.ChosenScreenHeight });

		// Out of fullscreen into a smaller window: the chosen size comes back.
		Screen.fullScreen = false;
		Screen.width = 800;
		Screen.height = 600;
		Host.Tick();
		Assert.Equal(new[] { 1536, 2048 }, new[] { Screen.width, Screen.height });
		Assert.False(Screen.fullScreen);

		// Without the pixel-perfect option the camera keeps its size.
		SaveManager.SetLoginRememberMe(true);
		Tap("buttonPressedForward");
		Assert.Equal(5f, Camera.main.orthographicSize);

		// The option is set (the options screen's setter) and kept through the quit.
		SaveManager.SetCameraPixelPerfect(true);
		Application.Quit();
		Host.Tick();

		Screen.SetResolution(1536, 2048, false);
		Boot();
		Assert.Empty(FlurryAndroid.Events);
		Assert.True(MainSupport.CameraPixelPerfect);
		Tap("buttonPressedForward");
		Assert.Equal(STATES.LoginScreen, StateMachine.currentState);
		Assert.Equal(2048f / 48f, Camera.main.orthographicSize, 3);
		Assert.Empty(Host.Exceptions);
	}
}
