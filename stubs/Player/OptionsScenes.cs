// Stands in for the OptionsScreen, LanguageMenu and LinksMenu scene files: the options (the flag of
// the current language and the way to the language menu), the language menu (LanguageMenuHandler with
// its title, subtitle, row helper and the language button prefab) and the links (LinksMenuManager's
// buttons under Main, each calling its GlobalUIController handler).
using UnityEngine;

public static partial class Scene
{
	static void OptionsScreenScene()
	{
		GameObject go = new GameObject("OptionsMenu");
		SimpleSprite flag = Child<SimpleSprite>(go, "Flag");
		flag.gameObject.AddComponent<MeshRenderer>();
		Set(go.AddComponent<LanguageButton_Options>(), "_flag", flag);
		Button(go, "LanguagesButton", "buttonMainMenuLanguages");
	}

	static void LanguageMenuScene()
	{
		GameObject prefab = Host.AddPrefab("LanguageButton", root =>
		{
			// The button is on the root: the handler reads the language from the sender's name.
			LanguageButton b = root.AddComponent<LanguageButton>();
			Set(b, "_flag", Child<PackedSprite>(root, "Flag"));
			Set(b, "_button", root.AddComponent<UIButton>());
			Set(b, "_text", Child<SpriteText>(root, "Text"));
		});
		LanguageMenuHandler handler = new GameObject("LanguageMenu").AddComponent<LanguageMenuHandler>();
		handler.buttonPrefab = prefab;
		Set(handler, "_sceneTitle", Child<SpriteText>(handler.gameObject, "Title").gameObject.AddComponent<FontLoader>());
		Set(handler, "_sceneSubTitle", Child<SpriteText>(handler.gameObject, "Subtitle"));
		Set(handler, "_buttonLocationHelper", Child<Transform>(handler.gameObject, "ButtonLocation"));
	}

	static void LinksMenuScene()
	{
		GameObject go = new GameObject("LinksMenu");
		go.AddComponent<LinksMenuManager>();
		GameObject main = Child(go, "Main");
		foreach (string b in new[] { "Website", "Forum", "Facebook", "GooglePlus", "Twitter", "GameCircle" })
			Child<SpriteText>(Button(main, b + "Button", "buttonLinks" + b).gameObject, "Label");
	}
}
