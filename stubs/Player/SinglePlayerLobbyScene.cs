// Stands in for the SinglePlayerLobby scene file: the SinglePlayerManager with the campaign's heroes
// under "Heroes" (each named with its card class last), the info button, the opponent tab prefabs it
// loads, and the XP bar, which a campaign match returns to.
using UnityEngine;

public static partial class Scene
{
	static void SinglePlayerLobbyScene()
	{
		foreach (string path in new[] { "SP/EnemyTabNormal", "SP/EnemyTabLight" })
			Host.AddPrefab(path, root =>
			{
				foreach (string label in new[] { "ScenarioLabel", "HeroNameLabel", "HeroLevelLabel" })
					Child<SpriteText>(root, label);
				Child(root, "EnemyFace");
				root.AddComponent<UIButton>();
				root.AddComponent<EnemyTab>();
			});
		GameObject manager = new GameObject("SinglePlayerManager");
		GameObject heroes = Child(manager, "Heroes");
		foreach (int hero in new[] { 62, 13, 50, 47, 191, 192 })
			Child(heroes, "SP-Enemy-Hero-" + hero);
		manager.AddComponent<SinglePlayerManager>();
		Button(manager, "InfoButton", "buttonSPLobbyInfo");
		XPBar();
	}

	// The XP bar that XPManager finds by its tag and fills after a match.
	public static GameObject XPBar()
	{
		GameObject bar = Tagged("XPBar", "XPBarParent");
		Child<UIProgressBar>(bar, "Bar");
		Child<SpriteText>(bar, "CurrentXPText");
		Child<SpriteText>(bar, "XPBarPlayerLevel");
		bar.AddComponent<XPBarUpdateHelper>();
		return bar;
	}
}
