/*
 * Tests the start and the menus: Player.Boot starts the client on a new data folder,
 * GlobalUIController handlers are pressed by name, and each move is checked against both
 * StateMachine.currentState and the name of the loaded scene. No server answers, so the account
 * flows run offline. The language test copies the translation files to its own resource folder and
 * boots twice on one data folder to see the choice kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GarbeRio.GameEngine;
using UnityEngine;
using Xunit;
using static TestSupport;

// The start: scene 0, the loading screen, the menus through GlobalUIController, the language.
public class StartTests
{
	static string Server()
	{
		// Binding to port 0 lets the OS choose a free port; stopping the listener at once leaves
		// an address that nothing in the test listens on.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return "http://127.0.0.1:" + port + "/";
	}

	static string NewDataFolder()
	{
		return Path.Combine(Path.GetTempPath(), "GarbeRioStart-" + Guid.NewGuid().ToString("N"));
	}

	static void Go(string handler, STATES expected)
	{
		Tap(handler);
		Assert.Equal(expected, StateMachine.currentState);
		// The scene loaded carries the state's enum name, for example STATES.MainMenu loads
		// MainMenu.
		Assert.Equal(expected.ToString(), Application.loadedLevelName);
	}

	// A start on earlier data (remember-me stored by a login), then past Splash and offline into the main menu.
	static void BootToMainMenu()
	{
		Player.Boot(Server(), NewDataFolder());
		// With remember-me stored, Splash's forward button goes to the login screen instead of the
		// tutorial; play-offline then reaches the main menu without a server.
		SaveManager.SetLoginRememberMe(true);
		Go("buttonPressedForward", STATES.LoginScreen);
		Go("buttonLoginPlayOffline", STATES.MainMenu);
	}

	[Fact]
	public void SplashStartsTheMachineLoadsCardsAndGoesToTutorialOrLogin()
	{
		Player.Boot(Server(), NewDataFolder());
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.IsType<Splash>(StateMachine.currentStateObject);
		Assert.NotEmpty(CardManager.Cards);
		// A new data folder without remember-me sends the forward button to the tutorial; with it
		// the same button goes to login.
		Go("buttonPressedForward", STATES.Tutorial);

		Player.Boot(Server(), NewDataFolder());
		SaveManager.SetLoginRememberMe(true);
		Go("buttonPressedForward", STATES.LoginScreen);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AStateThatLoadsAsynchronouslyPassesThroughTheLoadingScreen()
	{
		Player.Boot(Server(), NewDataFolder());
		List<string> built = new List<string>();
		Action<string> build = Host.SceneBuilder;
		// SceneBuilder is wrapped to record each scene name while still building the scene, so the
		// LoadingScreen shows up before Tutorial.
		Host.SceneBuilder = scene => { built.Add(scene); build(scene); };
		Go("buttonPressedForward", STATES.Tutorial);
		Assert.Equal(new[] { "LoadingScreen", "Tutorial" }, built);
		Assert.Equal(STATES.Null, StateMachine.levelToLoadAsynchronously);
		// The change is over: the next one is taken.
		Go("buttonMainMenuLanguages", STATES.LanguageMenu);
	}

	[Fact]
	public void MenusFromTheMainMenuAndBackAlongTheHistory()
	{
		Player.Boot(Server(), NewDataFolder());
		SaveManager.SetLoginRememberMe(true);
		Go("buttonPressedForward", STATES.LoginScreen);
		// Back on the login screen asks whether to quit; No keeps the game running.
		Tap("buttonPressedBack");
		Assert.Equal("Are you sure you want to quit?", UnityEngine.Object.FindObjectOfType<SimplePopup>().Message.Text);
		Tap("ButtonNo");
		// After No, QuitRequested stays false and the popup is gone.
		Assert.False(Host.QuitRequested);
		Assert.Null(UnityEngine.Object.FindObjectOfType<SimplePopup>());
		Go("buttonLoginPlayOffline", STATES.MainMenu);

		Go("buttonMainMenuPlay", STATES.PlayMenu);
		// Each of these screens goes back to the play menu with Back.
		foreach (var (handler, state) in new[] { ("buttonMainMenuHelpMenu", STATES.HelpMenu), ("buttonMainMenuLeaderboards", STATES.Leaderboard), ("buttonMainMenuQuests", STATES.QuestsMenu) })
		{
			Go(handler, state);
			Go("buttonPressedBack", STATES.PlayMenu);
		}
		Go("buttonPressedBack", STATES.MainMenu);
		foreach (var (handler, state) in new[] { ("buttonMainMenuOptions", STATES.OptionsScreen), ("buttonMainMenuLinks", STATES.LinksMenu), ("buttonMainMenuAccountManagement", STATES.AccountManagement) })
		{
			Go(handler, state);
			Go("buttonPressedBack", STATES.MainMenu);
		}
		// These screens' own controllers take their Back.
		foreach (var (handler, state) in new[] { ("buttonMainMenuLanguages", STATES.LanguageMenu), ("buttonMainMenuShop", STATES.ShopScreen), ("buttonMainMenuDeckManager", STATES.DeckManagement) })
		{
			// A fresh boot for each one, since these screens are not left with a Back here.
			BootToMainMenu();
			Go(handler, state);
		}
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheLanguageMenuListsTheFilesAndKeepsTheChoice()
	{
		string data = NewDataFolder(), resources = NewDataFolder();
		Directory.CreateDirectory(Path.Combine(resources, "Translations"));
		Player.Boot(Server(), data);
		File.Copy(Path.Combine(Host.ResourcesFolder, "Translations", "en_US.txt"), Path.Combine(resources, "Translations", "en_US.txt"));
		// A private resource folder holding English and a German file with a single key, 1583.
		File.WriteAllText(Path.Combine(resources, "Translations", "de_DE.txt"), "1583=Ja\n");
		Host.ResourcesFolder = resources;
		int changed = 0;
		Translations.LanguageChangedEvent += () => changed++;

		Go("buttonPressedForward", STATES.Tutorial);
		Go("buttonMainMenuLanguages", STATES.LanguageMenu);
		LanguageButton[] buttons = UnityEngine.Object.FindObjectsOfType<LanguageButton>();
		// One button per translation file, named after the file without its extension.
		Assert.Equal(new[] { "de_DE", "en_US" }, buttons.Select(b => b.name).OrderBy(n => n));
		Assert.Equal("Deutsch", buttons.Single(b => b.name == "de_DE").Text);

		Assert.True(buttons.Single(b => b.name == "de_DE").Button.Tap());
		Assert.Equal(Languages.de_DE, Translations.CurrentLanguage);
		Assert.Equal(1, changed);
		Assert.Equal("Ja", Translations.GetString(1583));
		// A key missing from the chosen file gives null, not the English text.
		Assert.Null(Translations.GetString(1584));

		Application.Quit();
		// A new boot on the same data folder still has German, so the choice is saved with the
		// data.
		Player.Boot(Server(), data);
		Host.ResourcesFolder = resources;
		Assert.Equal(Languages.de_DE, Translations.CurrentLanguage);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SetHistoryReusesTheStateGoneBackToAndDropsWhatFollows()
	{
		BootToMainMenu();
		State mainMenu = StateMachine.currentStateObject;
		Go("buttonMainMenuPlay", STATES.PlayMenu);
		State playMenu = StateMachine.currentStateObject;
		Go("buttonMainMenuHelpMenu", STATES.HelpMenu);
		Assert.Equal(STATES.PlayMenu, StateMachine.PreviousState);

		Go("buttonPressedBack", STATES.PlayMenu);
		// Going back reuses the State object built before, and PreviousState steps one back along
		// the history each time.
		Assert.Same(playMenu, StateMachine.currentStateObject);
		Assert.Equal(STATES.MainMenu, StateMachine.PreviousState);
		Go("buttonPressedBack", STATES.MainMenu);
		Assert.Same(mainMenu, StateMachine.currentStateObject);
		Assert.Equal(STATES.LoginScreen, StateMachine.PreviousState);
	}

	[Fact]
	public void ChangeStateIsIgnoredWhileAChangeIsUnderWay()
	{
		BootToMainMenu();
		StateMachine.ChangeState(STATES.OptionsScreen);
		// This change is asked for while the first is still under way and is dropped; after 50
		// frames the state is OptionsScreen.
		StateMachine.ChangeState(STATES.LinksMenu);
		Host.RunFrames(50);
		Assert.Equal(STATES.OptionsScreen, StateMachine.currentState);
		Assert.Equal("OptionsScreen", Application.loadedLevelName);
		Go("buttonPressedBack", STATES.MainMenu);
	}

	[Fact]
	public void AnEventTheStateDoesNotHandleIsOnlyLogged()
	{
		BootToMainMenu();
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			Tap("buttonMainMenuObserveGame");
			// 999 is no defined SM_EVENTS value; like the observe event, it is only logged and the
			// main menu stays.
			StateMachine.Trigger((SM_EVENTS)999);
		}
		finally
		{
			Console.SetError(error);
		}
		Assert.Contains("Trigger: ObserveGame", log.ToString());
		Assert.Contains("Trigger not implemented.", log.ToString());
		Assert.Equal(STATES.MainMenu, StateMachine.currentState);
		Assert.Empty(Host.Exceptions);
	}
}
