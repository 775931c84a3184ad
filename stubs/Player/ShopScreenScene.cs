// Stands in for the ShopScreen scene file: the Shop with its scroll list and list item prefabs, the
// influence counter, the booster view with its zoomed card prefab, the voucher screen, the buy, sell
// and convert buttons with their price and count labels, the back button, the shop tutorial's props
// (bird, blinking text, click disabler, background darkener, delay helper), the store plug-in's
// manager, and the Gamesload code dialog while the setting asks for a code.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scene
{
	static void ShopScreenScene()
	{
		Host.AddPrefab("CardStuff/ZoomedCardBoosterPrefab", root =>
		{
			Child<UIButton>(root, "TouchHandler");
			Fill(root.AddComponent<IfZoomedCardBooster>());
		});

		GameObject listHolder = new GameObject("ScrollList");
		GameObject list = Child(listHolder, "List");
		list.AddComponent<UIScrollList>();
		ShopScrollList scrollList = list.AddComponent<ShopScrollList>();
		scrollList.shopListItemPrefabNormal = scrollList.shopListItemPrefabLight = ShopListItem("Shop/ListItem");
		scrollList.shopBoosterListItemPrefabNormal = scrollList.shopBoosterListItemPrefabLight = ShopListItem("Shop/BoosterListItem", "ButtonBuyBooster");
		scrollList.shopStarterDeckListItemPrefabNormal = scrollList.shopStarterDeckListItemPrefabLight = ShopListItem("Shop/StarterDeckListItem", "ButtonShowDeck", "ButtonBuyDeck");

		GameObject go = new GameObject("Shop");
		go.SetActive(false);
		Shop shop = go.AddComponent<Shop>();
		shop.scrollList = scrollList;

		GameObject counter = Child(go, "InfluenceCounter");
		shop.InfluenceCounter = counter.AddComponent<ShopInfluenceCounter>();
		shop.InfluenceCounter.shop = shop;
		shop.InfluenceCounter.pollWaitTime = 5f;
		shop.InfluenceCounter.NumberBg = Child<Transform>(counter, "NumberBg");
		GameObject number = Child(counter, "Number");
		number.AddComponent<SpriteText>();
		number.AddComponent<NumberDisplay>();

		GameObject booster = Child(go, "BoosterView");
		foreach (string part in new[] { "BoosterPile", "BottomBlocker", "BoosterPack" })
			Child(booster, part);
		Button(Child(booster, "BoosterViewListButton"), "Button", shop, "ShowBoosterList");
		shop.boosterView = booster.AddComponent<ShopBoosterView>();

		GameObject vouchers = Child(go, "VoucherScreen");
		ShopVoucherScreen v = shop.voucherScreen = vouchers.AddComponent<ShopVoucherScreen>();
		Fill(v);
		v.tfVoucher.transform.parent = v.redeemButton.transform.parent = v.giftCodeGameObject.transform;
		v.tfReferrer.transform.parent = v.setReferrerButton.transform.parent = v.referrerGameObject.transform;
		v.stMyReferralCode.transform.parent = v.textItems.transform;
		v.redeemButton.scriptWithMethodToInvoke = v.setReferrerButton.scriptWithMethodToInvoke = v;
		v.redeemButton.methodToInvoke = "RedeemVoucher";
		v.setReferrerButton.methodToInvoke = "SetReferrer";

		shop.backButton = Button(go, "BackButton", "buttonPressedBack").gameObject;

		foreach (var (name, type, method) in new[] { ("BuyButton", ShopBuyButtonState.Type.BUY, "Buy"), ("SellButton", ShopBuyButtonState.Type.SELL, "Sell"), ("ConvertButton", ShopBuyButtonState.Type.CONVERT, "ConvertToElite") })
		{
			UIButton button = Button(go, name, shop, method);
			Child<PackedSprite>(button.gameObject, "Image");
			ShopBuyButtonState state = button.gameObject.AddComponent<ShopBuyButtonState>();
			state.shop = shop;
			state.type = type;
		}
		foreach (var (name, content) in new[] { ("Price", ShopPriceCountLabel.Content.PRICE), ("Count", ShopPriceCountLabel.Content.COUNT) })
		{
			GameObject label = Child(go, name);
			label.AddComponent<SpriteText>();
			label.AddComponent<ShopPriceCountLabel>().content = content;
		}

		shop.TutorialBird = TutorialBirdProp();
		shop.BlinkingText = BlinkingTextProp();
		shop.TutorialClickDisabler = ClickDisablerProp();
		shop.TutorialBGDarkener = Child(go, "TutorialBGDarkener");
		go.SetActive(true);
		new GameObject("TutorialDelayHelper").AddComponent<TutorialDelayHelper>();
		new GameObject("IABSamsungManager").AddComponent<IABSamsungManager>();

		if (SaveManager.GetAskGamesloadCode())
		{
			GameObject dialog = new GameObject("GamesloadCodeDialog");
			dialog.SetActive(false);
			GamesloadCodeDialog gamesload = dialog.AddComponent<GamesloadCodeDialog>();
			gamesload.codeField = Child<UITextField>(dialog, "codeField");
			gamesload.okButton = Button(dialog, "okButton", gamesload, "OkPressed");
			gamesload.okButton.spriteText = Child<SpriteText>(gamesload.okButton.gameObject, "Text");
			Button(dialog, "StopAskingButton", gamesload, "StopAsking");
			Button(dialog, "CloseButton", gamesload, "CloseDialog");
			dialog.SetActive(true);
		}
	}

	// A row of the shop's list: its texts, glow, image, fade overlay and buttons.
	static GameObject ShopListItem(string path, params string[] buttons)
	{
		return Host.AddPrefab(path, root =>
		{
			foreach (string text in new[] { "Title", "Subtitle", "RightSide" })
				Child<SpriteText>(root, text);
			Child<PackedSprite>(root, "Glow");
			Child<PackedSprite>(root, "Image");
			Child(root, "FadeOverlay");
			foreach (string button in new[] { "Button" }.Concat(buttons))
				Child<UIButton>(root, button);
			root.AddComponent<ShopListItem>();
		});
	}

	// Each public control, sprite, text or object field of the script that is not set gets a child of
	// the field's name.
	static void Fill(MonoBehaviour script)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(script) is Object o && o != null)
				continue;
			if (f.FieldType == typeof(GameObject))
				f.SetValue(script, Child(script.gameObject, f.Name));
			else if (new[] { typeof(Transform), typeof(SpriteText), typeof(PackedSprite), typeof(UIButton), typeof(UITextField), typeof(SimpleSprite) }.Contains(f.FieldType))
				f.SetValue(script, typeof(Scene).GetMethods().First(m => m.Name == "Child" && m.IsGenericMethod).MakeGenericMethod(f.FieldType).Invoke(null, new object[] { script.gameObject, f.Name }));
		}
	}
}
