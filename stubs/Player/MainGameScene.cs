// Stands in for the MainGame scene file: the match's MainGameUIController with its board (grid and
// node prefab), hand, player and opponent bars (their counters and the tutorial's covers), the
// ability, hero, end-turn and pause buttons, the zoomed card view; MenuHandler with the intro, the
// pause menu with forfeit, the time-out view and the result screen, and their prefabs "MainGame/...";
// and the tutorial's props (bird, arrows, blinking text, card stats, click disabler, delay helper),
// the same in every match, out of sight until a tutorial uses them.
using System;
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	static void MainGameScene()
	{
		MainGameMenus();
		GameObject nodePrefab = Host.AddPrefab("MainGame/Node", root =>
		{
			IfNode ifNode = root.AddComponent<IfNode>();
			UIButton3D tap = root.AddComponent<UIButton3D>();
			tap.scriptWithMethodToInvoke = ifNode;
			tap.methodToInvoke = "Click";
			foreach (string name in new[] { "Base image", "Resource number", "Shadow" })
				MatchSprite<PackedSprite>(root, name);
			MatchSprite<IfTargeting>(root, "Movement targeting");
			MatchSprite<IfTargeting>(root, "Spell targeting");
			MatchSprite<IfUnitChosen>(root, "Unit chosen");
		});

		// The tip a tapped node shows about its kind.
		Host.AddPrefab("Support/Tip", root =>
		{
			Tip tip = root.AddComponent<Tip>();
			tip.bgTop = Child<PackedSprite>(root, "Top");
			tip.bgMiddle = Child<PackedSprite>(root, "Middle");
			tip.bgBottom = Child<PackedSprite>(root, "Bottom");
			tip.bgArrow = Child<SimpleSprite>(root, "Arrow");
			tip.tipText = Child<SpriteText>(root, "TipText");
		});

		GameObject go = new GameObject("MainGameUIController");
		go.SetActive(false);
		MainGameUIController controller = go.AddComponent<MainGameUIController>();
		controller.grid = Child<MainGameGrid>(go, "Grid");
		controller.handParent = Child(go, "Hand").transform;
		controller.nodePrefab = nodePrefab;
		controller.playerBar = Child(go, "PlayerBar");
		controller.opponentBar = Child(go, "OpponentBar");
		// Each bar's counters, then the covers the tutorial slides off them (the end turn's on the
		// player's bar only).
		foreach (IfStatCounter.STATS stat in Enum.GetValues(typeof(IfStatCounter.STATS)))
		{
			StatCounter(controller.playerBar, "playerBar-", IfStatCounter.SelectionType.LOCAL, stat);
			StatCounter(controller.opponentBar, "enemyBar-", IfStatCounter.SelectionType.REMOTE, stat);
		}
		foreach (string cover in new[] { "FactionCover", "HeroCover", "ResCover", "DomCover", "DeckCover", "DPCover" })
		{
			Child<PackedSprite>(controller.playerBar, "playerBar-" + cover);
			Child<PackedSprite>(controller.opponentBar, "enemyBar-" + cover);
		}
		Child<PackedSprite>(controller.playerBar, "playerBar-EndTurnCover");
		GameObject ability = Button(go, "AbilityButton", controller, "AbilityButtonPressed").gameObject;
		MatchSprite<IfTargeting>(ability, "Ability targeting");
		Child<SpriteText>(ability, "Ability-Button Text");
		ability.AddComponent<IfAbilityButton>();
		GameObject hero = Button(go, "HeroButton", controller, "HeroButtonPressed").gameObject;
		MatchSprite<IfTargeting>(hero, "Hero targeting");
		MatchText(hero, "Hero name").gameObject.AddComponent<FontLoader>();
		hero.AddComponent<IfHeroButton>();
		Button(go, "EndTurnButton", controller, "EndTurnPressed");
		Button(go, "PauseButton", controller, "PausePressed");
		go.AddComponent<MainGameBackgroundClick>();
		TutorialProps(controller);
		go.SetActive(true);

		GameObject zoom = new GameObject("ZoomedCardView");
		zoom.SetActive(false);
		Child(zoom, "Card Picture");
		Child<SimpleSprite>(zoom, "Background darkener");
		ZoomedCardView view = zoom.AddComponent<ZoomedCardView>();
		view.fadeItems = new GameObject[0];
		view.transitionTime = 0.2f;
		Button(zoom, "DismissButton", view, "Dismiss");
		zoom.SetActive(true);
	}

	// A sprite of the match (a renderer and a packed sprite) with its script.
	static T MatchSprite<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Child(parent, name);
		go.AddComponent<MeshRenderer>();
		PackedSprite sprite = go.AddComponent<PackedSprite>();
		return sprite as T ?? go.AddComponent<T>();
	}

	// A chain of children by path ("A/B/C"), made where missing.
	static GameObject MatchPath(GameObject root, string path)
	{
		foreach (string name in path.Split('/'))
		{
			Transform t = root.transform.FindChild(name);
			root = t != null ? t.gameObject : Child(root, name);
		}
		return root;
	}

	static SpriteText MatchText(GameObject root, string path)
	{
		return MatchPath(root, path).AddComponent<SpriteText>();
	}

	// A counter of one side's bar: its number, and the flash it plays while it changes.
	static void StatCounter(GameObject bar, string prefix, IfStatCounter.SelectionType side, IfStatCounter.STATS stat)
	{
		GameObject go = Child(bar, prefix + stat.ToString().Substring(0, 1) + stat.ToString().Substring(1).ToLower());
		go.SetActive(false);
		go.AddComponent<SpriteText>();
		go.AddComponent<NumberDisplay>();
		IfStatCounter counter = go.AddComponent<IfStatCounter>();
		counter.playerType = side;
		counter.statType = stat;
		Child<PackedSprite>(Child(go, "CountChangeFlash"), "Flash");
		go.SetActive(true);
	}

	static GameObject MatchHeroInfo(string name)
	{
		return Host.AddPrefab("MainGame/" + name, root =>
		{
			MatchPath(root, "Hero image");
			foreach (string text in new[] { "Player name", "Player level" })
				MatchText(root, text).gameObject.AddComponent<FontLoader>();
			root.AddComponent<ResultScreenHeroInfo>();
		});
	}

	// The match's menus: intro, pause (with forfeit), timeout and the result screen.
	static void MainGameMenus()
	{
		new GameObject("Prefab Main Camera");
		new GameObject("IpadBorders");
		GameObject menus = new GameObject("MenuHandler");
		menus.SetActive(false);
		MenuHandler handler = menus.AddComponent<MenuHandler>();
		handler.bigBackgroundAnimationGO = MatchPath(menus, "BigBackground");
		MatchPath(menus, "BigBackground/Rectangles").AddComponent<MenuBackgroundAnimation>().itemAmount = 0;
		handler.smallBackgroundAnimationGO = MatchPath(menus, "SmallBackground");
		MatchPath(menus, "SmallBackground/Rectangles").AddComponent<MenuBackgroundAnimation>().itemAmount = 0;

		GameObject intro = MatchPath(menus, "MatchIntroView");
		MatchPath(intro, "LocalHero");
		MatchPath(intro, "OpponentHero");
		intro.AddComponent<UIButton>();
		MatchIntroView introView = intro.AddComponent<MatchIntroView>();
		Set(introView, "friendButton", Button(intro, "AddFriendInGameButton", introView, "AddFriendInGame"));
		introView.fadeTime = 0.2f;
		introView.autoHideTime = 0.3f;
		introView.matchIntroPlayerInfoPrefab = Host.AddPrefab("MainGame/MatchIntroPlayerInfo", root =>
		{
			MatchPath(root, "Hero image");
			foreach (string text in new[] { "Hero name", "Player name", "Player rating" })
				MatchText(root, text);
			root.AddComponent<MatchIntroPlayerInfo>();
		});

		// The time-out view reads its last number back from the text.
		MatchText(menus, "TimeOutView/TimeLeft").Text = "0";
		MatchPath(menus, "TimeOutView").AddComponent<TimeOutView>();
		Button(MatchPath(menus, "TimeOutView"), "StillPlayingButton", handler, "TimeOutPrevented");
		MatchText(menus, "Menu Header/LabelTitle");
		MatchText(menus, "Menu Header/LabelSubTitle");
		Button(menus, "menuBackButton", handler, "Dismiss");
		Button(menus, "menuForfeitButton", handler, "Forfeit");
		MatchPath(menus, "FadeElement");

		handler.resultScreenPrefab = Host.AddPrefab("MainGame/ResultScreen", root =>
		{
			foreach (string side in new[] { "LocalPlayerStats", "OpponentStats" })
			{
				MatchText(root, side + "/Rank/Change");
				MatchPath(root, side + "/Rank/Change/Indicator up").AddComponent<PackedSprite>();
				MatchPath(root, side + "/Rank/Change/Indicator down").AddComponent<PackedSprite>();
				MatchPath(root, side + "/Rank/Change").AddComponent<IndicatorTextPlacement>();
			}
			MatchPath(root, "LocalPlayerStats/LocalHero");
			MatchText(root, "LocalPlayerStats/Rating/Change");
			MatchText(root, "LocalPlayerStats/XP/Change");
			MatchPath(root, "OpponentStats/OpponentHero");
			MatchText(root, "OpponentStats/Rating/Total");
			MatchPath(root, "OpponentStats/Played against");
			MatchPath(root, "ResultMenu/ShareButton");
			MatchPath(root, "ResultMenu/ShowReplayButton");
			MatchPath(root, "ClickDisabler").AddComponent<SimpleSprite>();
			ResultScreen result = root.AddComponent<ResultScreen>();
			result.resultScreenLocalHeroInfoPrefab = MatchHeroInfo("ResultScreenLocalHeroInfo");
			result.resultScreenOpponentHeroInfoPrefab = MatchHeroInfo("ResultScreenOpponentHeroInfo");
			Button(MatchPath(root, "ResultMenu"), "BackToMenuButton", result, "Dismiss");
		});
		menus.SetActive(true);
	}

	// The tutorial's props, out of sight where the tutorial's code hides them.
	static void TutorialProps(MainGameUIController ui)
	{
		ui.TutorialBird = TutorialBirdProp();
		ui.TutorialArrow = new GameObject("TutorialArrow").AddComponent<TutorialArrow>();
		GameObject arrowBig = new GameObject("TutorialArrowBig");
		arrowBig.SetActive(false);
		ui.TutorialArrowBig = arrowBig.AddComponent<TutorialArrowBig>();
		Set(ui.TutorialArrowBig, "shaft", Child<SimpleSprite>(arrowBig, "Shaft").transform);
		Set(ui.TutorialArrowBig, "head", Child<PackedSprite>(arrowBig, "Head").transform);
		Set(ui.TutorialArrowBig, "effect", Child<Transform>(arrowBig, "Effect"));
		Set(ui.TutorialArrowBig, "_arrows", Enumerable.Range(0, 4).Select(i => Child<PackedSprite>(arrowBig, "Arrow" + i).transform).ToList());
		arrowBig.SetActive(true);
		ui.BlinkingText = BlinkingTextProp();
		GameObject stats = new GameObject("TutorialCardStats");
		stats.SetActive(false);
		ui.TutorialCardstats = stats.AddComponent<TutorialCardStats>();
		foreach (string marker in new[] { "tougness", "fastAttack", "slowAttack", "stamina" })
		{
			GameObject go = Child<PackedSprite>(stats, marker).gameObject;
			go.SetActive(false);
			Set(ui.TutorialCardstats, marker, go);
		}
		stats.SetActive(true);
		ui.TutorialClickDisabler = ClickDisablerProp();
		new GameObject("TutorialDelayHelper").AddComponent<TutorialDelayHelper>();
	}

	static TutorialBird TutorialBirdProp()
	{
		GameObject bird = new GameObject("TutorialBird");
		bird.SetActive(false);
		TutorialBird tutorialBird = bird.AddComponent<TutorialBird>();
		tutorialBird.speechBaseGO = Child<PackedSprite>(bird, "SpeechBase").gameObject;
		tutorialBird.bubbleGO = Child<SimpleSprite>(bird, "Bubble").gameObject;
		tutorialBird.bubbleTextGO = Child<SpriteText>(bird, "BubbleText").gameObject;
		Child<SimpleSprite>(bird, "Background darkener");
		bird.SetActive(true);
		return tutorialBird;
	}

	static BlinkingText BlinkingTextProp()
	{
		GameObject blinking = new GameObject("BlinkingText");
		Child<SpriteText>(blinking, "Text");
		return blinking.AddComponent<BlinkingText>();
	}

	// The tutorial's tap catcher, out of sight (where the tutorial puts it away) until a step shows it.
	static GameObject ClickDisablerProp()
	{
		GameObject disabler = new GameObject("TutorialClickDisabler");
		disabler.AddComponent<UIButton3D>();
		disabler.transform.position = new Vector3(200, 200, 200);
		return disabler;
	}
}
