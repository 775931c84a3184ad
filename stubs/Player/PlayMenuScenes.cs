// Stands in for the PlayMenu, HelpMenu and QuestsMenu scene files: the play menu (PlayMenu with its
// online and single player choices, rank and rating labels), the help list (HelpScrollList with its
// row prefab and the how-to-play pages), the quest list (QuestsMenu with its row prefabs), and the
// quest popup prefab that QuestManager loads after a match in any scene (Player.Boot registers it).
// The Leaderboard and DeckSelection scenes hold only the common objects: the Leaderboard state keeps
// the list it is sent and no script shows it; the deck choice is the DeckSelectionView prefab that
// the menus show over themselves.
using System.Linq;
using UnityEngine;

public static partial class Scene
{
	static void PlayMenuScene()
	{
		GameObject go = new GameObject("PlayMenu");
		go.SetActive(false);
		PlayMenu menu = go.AddComponent<PlayMenu>();
		// The online match is the quick challenge: its handler holds the same level-3 lock.
		Set(menu, "_onlineMatch", Button(go, "OnlineMatch", "buttonMainMenuQuickChallenge"));
		Set(menu, "_singlePlayer", Button(go, "SinglePlayer", "buttonMainMenuOffline"));
		Set(menu, "_howToPlay", Button(go, "HowToPlay", "buttonMainMenuHelpMenu"));
		Set(menu, "_replays", Button(go, "Replays", menu, "ReplaysPressed"));
		Set(menu, "_leaderboards", Button(go, "Leaderboards", "buttonMainMenuLeaderboards"));
		Set(menu, "_questLog", Button(go, "QuestLog", "buttonMainMenuQuests"));
		Button(go, "FriendMatch", "buttonMainMenuFriendMatch");
		Set(menu, "_onlineMatchSubtitleLeft", Child<SpriteText>(go, "RankLabel"));
		Set(menu, "_onlineMatchSubtitleRight", Child<SpriteText>(go, "RatingLabel"));
		Set(menu, "_onlineMatchIcon", Child(go, "OnlineMatchIcon"));
		Set(menu, "_lockIcon", Child<PackedSprite>(go, "LockIcon").gameObject);
		go.SetActive(true);
	}

	static void HelpMenuScene()
	{
		HelpScrollList help = new GameObject("HelpMenu").AddComponent<HelpScrollList>();
		GameObject images = Child(help.gameObject, "TutorialImages");
		help.tutorialImages = HelpScrollList.howToPlayTopics.Select((t, i) => Child(images, "Image" + i)).ToArray();
		help.scrollList = Child<UIScrollList>(help.gameObject, "HelpList");
		help.listItemPrefabNormal = help.listItemPrefabLight = Host.AddPrefab("Help/ListItem", BuildHelpListItem);
		help.popupItems = Child(help.gameObject, "PopupItems");
		help.prevButton = Button(help.popupItems, "Prev", help, "prevTutorialPressed");
		help.nextButton = Button(help.popupItems, "Next", help, "nextTutorialPressed");
		help.pageNumber = Child<SpriteText>(help.popupItems, "PageNumber");
	}

	// A row of the help list: title, subtitle, checkmark and the button.
	static void BuildHelpListItem(GameObject root)
	{
		HelpListItem item = root.AddComponent<HelpListItem>();
		item.itemTitle = Child<SpriteText>(root, "LabelTitle");
		item.itemSubTitle = Child<SpriteText>(root, "LabelSubTitle");
		item.symbol = Child(root, "Symbol");
		Child<UIButton>(root, "Button");
	}

	static void QuestsMenuScene()
	{
		GameObject go = new GameObject("QuestsMenu");
		go.SetActive(false);
		QuestsMenu menu = go.AddComponent<QuestsMenu>();
		Set(menu, "_questsScrollList", Child<UIScrollList>(menu.gameObject, "QuestsScrollList"));
		Set(menu, "_questCategoryListItem", Host.AddPrefab("QuestCategoryListItem", BuildQuestListItem));
		Set(menu, "_questListItem", Host.AddPrefab("QuestListItem", BuildQuestListItem));
		Button(menu.gameObject, "QuestsInfoButton", menu, "ButtonQuestsInfo");
		go.SetActive(true);
	}

	// A row of the quest list, a kind's header or a quest.
	static void BuildQuestListItem(GameObject root)
	{
		root.AddComponent<UIListItemContainer>();
		QuestListItem item = root.AddComponent<QuestListItem>();
		Set(item, "_categoryNameText", Child<SpriteText>(root, "Name"));
		Set(item, "_statusText", Child<SpriteText>(root, "Status"));
		Set(item, "_rewardText", Child<SpriteText>(root, "Reward"));
		Set(item, "_button", Button(root, "Button", item, "ButtonPress"));
		Set(item, "_line", Child<PackedSprite>(root, "Line"));
		NumberDisplay influence = Child<NumberDisplay>(root, "Influence");
		influence.gameObject.AddComponent<SpriteText>();
		Set(item, "_influence", influence);
		Set(item, "_card", Child<PackedSprite>(root, "Card"));
		Set(item, "_completeIcon", Child<PackedSprite>(root, "CompleteIcon"));
	}

	// The popup of a completed quest: its name, reward and the accept button.
	public static void BuildQuestCompletePopup(GameObject root)
	{
		QuestCompletePopup popup = root.AddComponent<QuestCompletePopup>();
		GameObject container = Child(root, "Container");
		Set(popup, "container", container);
		Set(popup, "_acceptButton", Child<UIButton>(container, "QuestAcceptButton"));
		Set(popup, "_questNameText", Child<SpriteText>(container, "QuestName"));
		Set(popup, "_rewardAmountText", Child<SpriteText>(container, "RewardAmount"));
		Set(popup, "_influenceRewardIcon", Child<PackedSprite>(container, "Influence"));
		Set(popup, "_randomCardRewardIcon", Child<PackedSprite>(container, "RandomCard"));
	}
}
