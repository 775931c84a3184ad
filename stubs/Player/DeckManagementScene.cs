// Stands in for the DeckManagement scene file: the menu background and header that DeckEditor finds
// by tag, the new deck page's six symbols (NewDeckCreator), the deck list (DeckScrollList), and the
// DeckEditor with the deck and card pool lists, their card item and ring prefabs, the zoomed card,
// the exit and trash menus, and the buttons of the deck manager's GlobalUIController handlers.
using UnityEngine;

public static partial class Scene
{
	static void DeckManagementScene()
	{
		GameObject loyalty = Host.AddPrefab("DeckEditor/Loyalty", root => root.AddComponent<PackedSprite>());
		GameObject cardButton = Host.AddPrefab("DeckEditor/CardButton", root =>
		{
			root.AddComponent<UIButton>();
			root.AddComponent<IfCard>();
			GameObject stats = Child(root, "Stats");
			GameObject strength = Child(stats, "Strength");
			strength.AddComponent<PackedSprite>();
			Child<SpriteText>(strength, "Number");
			Child<PackedSprite>(stats, "Resource");
			Child<PackedSprite>(stats, "Faction");
			CardStatIndicatorCommon indicator = stats.AddComponent<CardStatIndicatorCommon>();
			indicator.loyaltyPrefab = loyalty;
			indicator.loyaltyHolder = stats.transform;
			Child<IfDisabledHandCard>(root, "Disabled");
		});
		GameObject ring = Host.AddPrefab("DeckEditor/DeckEditorCardRing", root =>
		{
			Child<DeckEditorCardCount>(root, "Count").countText = Child<SpriteText>(root.transform.GetChild(0).gameObject, "Text");
		});

		Tagged("Title", "LabelTitle").AddComponent<SpriteText>();
		Tagged("Subtitle", "LabelSubtitle").AddComponent<SpriteText>();
		Tagged("MenuBackground", "MenuBackground").AddComponent<MenuBackground>().BackgroundTiles = new PackedSprite[0];
		Child<MenuBackgroundAnimation>(Tagged("MenuBackgroundAnimation", "MenuBackgroundAnimation"), "Animation").itemAmount = 0;
		Tagged("IpadBorders", "IpadBorders");
		Tagged("MenuHeader", "MenuHeader");

		GameObject creator = Tagged("NewDeckCreator", "NewDeckCreator");
		for (int i = 0; i < 6; i++)
			Child<UIButton>(creator, "Symbol" + i);
		creator.AddComponent<NewDeckCreator>();

		GameObject list = Tagged("DeckScrollList", "DeckScrollList");
		list.SetActive(false);
		DeckScrollList decks = list.AddComponent<DeckScrollList>();
		decks.scrollList = Child<UIScrollList>(list, "List");
		decks.listItemPrefabNormal = Resources.Load<GameObject>("DeckListItemNormal");
		decks.listItemPrefabLight = Resources.Load<GameObject>("DeckListItemLight");
		Button(list, "CreateDeckButton", "buttonDeckManagerCreateDeck");
		Button(list, "ExitButton", "buttonDeckManagerExit");
		list.SetActive(true);

		GameObject editor = new GameObject("DeckEditor");
		editor.SetActive(false);
		Child(editor, "PopupBg");
		GameObject exit = Child(editor, "MenuExit");
		Button(exit, "SaveButton", "buttonDeckManagerExitAndSave");
		Button(exit, "DontSaveButton", "buttonDeckManagerExit");
		GameObject trash = Child(editor, "MenuTrash");
		Button(trash, "ClearDeckButton", "buttonDeckManagerClearDeck");
		Button(trash, "DeleteDeckButton", "buttonDeckManagerDeleteDeck");
		Button(editor, "DeckEditorBackButton", "buttonDeckManagerExitMenu");
		Button(editor, "DeckEditorTrashButton", "buttonDeckManagerTrashMenu");
		Button(editor, "ShopButton", "buttonDeckManagerShop");
		Button(editor, "DarkBackgroundButton", "buttonDeckManagerHideConfirmMenus").gameObject.AddComponent<BgButton>();
		foreach (string handler in new[] { "CardpoolScrollLeft", "CardpoolScrollRight", "DeckScrollLeft", "DeckScrollRight", "ChangeFactionFilter", "ChangeCardTypeFilter", "Sort", "Stats" })
			Button(editor, handler + "Button", "buttonDeckManager" + handler);

		GameObject deckList = Child(editor, "DeckEdit");
		deckList.transform.position = new Vector3(-15, 58, 0);
		EditorDeckEdit deckEdit = deckList.AddComponent<EditorDeckEdit>();
		deckEdit.labelDeckCardCount = Child<SpriteText>(deckList, "Count");
		deckEdit.cardButtonPrefab = cardButton;
		deckEdit.listArea = new Vector2(60, 8);
		GameObject poolList = Child(editor, "CardPoolEdit");
		poolList.transform.position = new Vector3(-15, 42, 0);
		EditorCardPoolEdit pool = poolList.AddComponent<EditorCardPoolEdit>();
		pool.cardButtonPrefab = cardButton;
		pool.cardRingPrefab = ring;
		pool.listArea = new Vector2(60, 12);

		GameObject zoom = Child(editor, "ZoomedCardView");
		zoom.SetActive(false);
		Child(zoom, "Card Picture");
		Child<SimpleSprite>(zoom, "Background darkener");
		DeckEditor de = editor.AddComponent<DeckEditor>();
		de.zoomedCardView = zoom.AddComponent<ZoomedCardView>();
		de.deckEdit = deckEdit;
		de.cardPoolEdit = pool;
		de.loyaltyIconLeft = Child<PackedSprite>(editor, "LoyaltyLeft").gameObject;
		de.loyaltyIconRight = Child<PackedSprite>(editor, "LoyaltyRight").gameObject;
		editor.SetActive(true);
	}
}
