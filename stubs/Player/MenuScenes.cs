// Stands in for the MainMenu, Tutorial and AccountManagement scene files: the main menu
// (MainMenuManager with its buttons, the news view and NewsManager with the news item prefab, the XP
// bar that a match other than the campaign's returns to), the tutorial screen's start, skip and
// language buttons, and the account form (the register form, which sets a logged-in player's name
// and password).
using UnityEngine;

public static partial class Scene
{
	static void MainMenuScene()
	{
		GameObject go = new GameObject("MainMenuManager");
		go.SetActive(false);
		MainMenuManager menu = go.AddComponent<MainMenuManager>();
		GameObject main = Child(go, "Main");
		foreach (string item in new[] { "play", "options", "deckManager", "shop", "login", "register", "kickstarter" })
		{
			string name = char.ToUpper(item[0]) + item.Substring(1);
			Set(menu, "_" + item + "Button", Labelled(Button(main, name + "Button", "buttonMainMenu" + name)));
		}
		foreach (string name in new[] { "Links", "Languages", "AccountManagement" })
			Labelled(Button(main, name + "Button", "buttonMainMenu" + name));
		Button(main, "ExitGameButton", "buttonMainMenuExitGame");

		NewsView view = Child<NewsView>(go, "NewsView");
		Set(view, "_backgroundAnimation", Child<MenuBackgroundAnimation>(view.gameObject, "Background"));
		Set(view, "_scrollBar", ScrollBar(view.gameObject, "NewsScrollBar"));
		Set(view, "_scrollList", Child<UIScrollList>(view.gameObject, "NewsList"));
		Set(view, "_newsItemPrefab", Host.AddPrefab("News/NewsItem", BuildNewsItem));
		Set(menu, "_newsView", view);
		NewsManager news = Child<NewsManager>(go, "NewsManager");
		Set(news, "_newsView", view);
		Set(news, "_newsStatus", Child<SpriteText>(news.gameObject, "NewsStatus"));
		// The news button brings the view in, the view's refresh button downloads again.
		Set(menu, "_newsButton", Labelled(Button(main, "NewsButton", news, "ShowNews")));
		Button(view.gameObject, "RefreshNewsButton", news, "DownloadNews");
		XPBar();
		go.SetActive(true);
	}

	// A menu button with the label that MainMenuManager greys when the button is off.
	static UIButton Labelled(UIButton button)
	{
		Child<SpriteText>(button.gameObject, "Label");
		return button;
	}

	// The news item prefab: what NewsItem's fields name, and its link button.
	static void BuildNewsItem(GameObject root)
	{
		NewsItem item = root.AddComponent<NewsItem>();
		Set(item, "_image", Child<SimpleSprite>(root, "Image"));
		foreach (string field in new[] { "title", "date", "content", "url" })
			Set(item, "_" + field, Child<SpriteText>(root, field));
		UIButton link = Button(root, "LinkButton", item, "GoToLink");
		link.gameObject.AddComponent<BoxCollider>();
		Set(item, "_linkButton", link);
	}

	static void TutorialScene()
	{
		GameObject go = new GameObject("TutorialScreen");
		Button(go, "StartTutorialButton", "buttonTutorialStart");
		Button(go, "SkipTutorialButton", "buttonTutorialSkip");
		Button(go, "LanguagesButton", "buttonMainMenuLanguages");
	}

	static void AccountManagementScene()
	{
		RegisterScreenScene();
	}
}
