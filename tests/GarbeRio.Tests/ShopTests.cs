/*
 * Drives the shop screen through its buttons against an in-process GameServer. Each fact boots the
 * client, registers and logs in an account on the server with the given influence and cards, and
 * enters the shop from the main menu. Rows and buttons are tapped by name, then frames run through
 * RunUntil until the shop's SubState, influence counter or card pool shows the server's answer.
 * Assertions compare the client's view (CardStorage, the counter, the rows) with the server's
 * records (InfluenceOf, CardCountOf, PoolOf). Every fact ends by requiring Host.Exceptions to be
 * empty, so an exception thrown in any frame fails it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;
using static TestSupport;

// The shop: its pages, boosters, single cards, starter decks, playsets and the vendor,
// through the shop's scripts as the ShopScreen scene holds them, against the server stand-in.
public class ShopTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so every test gets its own server and reads its
	/// address back from server.URL.
	/// </summary>
	GameServer server = GameServer.Start(0);
	/// <summary>
	/// One folder per instance, its name made unique by a GUID in N format (32 hex digits, no
	/// hyphens), so one test's saved data never reaches another.
	/// </summary>
	string dataFolder = Path.Combine(Path.GetTempPath(), "GarbeRioShopTests-" + Guid.NewGuid().ToString("N"));
	const string Email = "shopper@example.org";

	public void Dispose()
	{
		// The shop polls the server: its objects go before the server does.
		Host.Reset();
		server.Stop();
		// The folder may never have been created, and Directory.Delete throws on a missing
		// directory; the true argument removes it with its contents.
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}

	// The program started (the cards loaded), as the tests pick their cards from the card base.
	void Boot()
	{
		// A static counter set back to zero before booting, so a count left by an earlier test in
		// the same process does not carry into this one.
		MessageCreator.autoReloginCount = 0;
		TestSupport.Boot(server.URL, dataFolder);
	}

	// Logged in with that influence and these cards too, then from the main menu into the shop (its main page).
	void OpenShop(int influence, params int[] cards)
	{
		// The account is made and logged in on the server directly, not through the login screen;
		// handing its session id to ConnectionManager makes the client's requests run as that
		// account.
		ConnectionManager.SessionId = Register(server, Email);
		server.GiveInfluence(Email, influence);
		// Each listed class is given one copy, so a class passed twice ends up with two copies.
		foreach (int card in cards) server.GiveCard(Email, card, 1);
		// The pool as the login fetches it.
		CardStorage.Instance.InitializeCards(server.PoolOf(Email).Select(e => new CardCountData(e.Key, e.Value)).ToList(), new List<DeckData>());

		StateMachine.ChangeState(STATES.MainMenu);
		// Two frames let the main menu scene set up before its shop button is pressed.
		Host.RunFrames(2);
		Assert.True(Player.Press("buttonMainMenuShop"));
		// Ready means the main page shows its eight rows and the counter has fetched exactly the
		// given influence from the server; RunUntil returns false after 10 s and the assert fails.
		Assert.True(RunUntil(() => Shop.Instance != null && Rows().Count == 8 && Shop.Instance.InfluenceCounter.GetInfluence() == influence));
	}

	// ---- helpers ----

	static List<ShopListItem> Rows()
	{
		// The rows the list currently shows, so after each page change it holds that page's items.
		return Shop.Instance.GetScrollList().ItemsInUse;
	}

	static List<string> Titles()
	{
		return Rows().Select(r => r.Title).ToList();
	}

	static void TapRow(string title, string button = "Button")
	{
		// First throws when no row has that title, which fails the test without an assert message.
		ShopListItem row = Rows().First(r => r.Title == title);
		Assert.True(row.transform.FindChild(button).GetComponent<UIButton>().Tap());
	}

	// A page of the main page, once its products are listed.
	static void OpenPage(string title, Shop.SUB_STATE page)
	{
		// SubState changes at the tap, but the products come later, so the wait is for at least
		// one row; its result is not asserted, so an empty page fails only on the caller's own
		// checks.
		TapRow(title);
		Assert.Equal(page, Shop.Instance.SubState);
		RunUntil(() => Rows().Count > 0);
	}

	static void Tap(string button)
	{
		// The button's name is the assert message, so a failed tap says which button it was.
		Assert.True(GameObject.Find(button).GetComponent<UIButton>().Tap(), button);
	}

	static void Back()
	{
		Tap("BackButton");
		// Two frames for the page change to settle before the caller reads SubState.
		Host.RunFrames(2);
	}

	static string PopupMessage()
	{
		SimplePopup popup = UnityEngine.Object.FindObjectOfType<SimplePopup>();
		// Null while no popup exists; tests wait on this to see a popup appear and go.
		return popup == null ? null : popup.Message.Text;
	}

	static int Influence()
	{
		// The client's counter; the server's balance is read separately through
		// server.InfluenceOf.
		return Shop.Instance.InfluenceCounter.GetInfluence();
	}

	static int PoolCount(int cardClass)
	{
		int count;
		// TryGetValue leaves count at 0 for a class missing from the pool, so an unowned card
		// reads as 0 instead of throwing.
		CardStorage.Instance.GetCardPool().TryGetValue(cardClass, out count);
		return count;
	}

	static Card CardOf(Func<Card, bool> which)
	{
		// Elite cards are left out and the rest ordered by CardClass, so the pick is the lowest
		// matching class in every run; First throws if none matches.
		return CardManager.CardTable.Values.Where(c => !c.IsElite).OrderBy(c => c.CardClass).First(which);
	}

	// ---- jobs ----

	[Fact]
	public void BrowseTheShopsPages()
	{
		Boot();
		// A non-hero card owned once gives Card shop and My collection a known row to check.
		Card owned = CardOf(c => !(c is Hero));
		OpenShop(1000, owned.CardClass);
		Assert.Equal(new[] { "Influence", "Boosters", "Starter decks", "Card shop", "Hero shop", "Playsets", "My collection", "Vouchers" }, Titles());

		OpenPage("Boosters", Shop.SUB_STATE.BOOSTER);
		// The booster rows follow the server's product list, in its order.
		Assert.Equal(server.Boosters.Select(b => b.name), Titles());
		Back();
		Assert.Equal(Shop.SUB_STATE.MAIN, Shop.Instance.SubState);

		OpenPage("Starter decks", Shop.SUB_STATE.STARTER_DECKS);
		Assert.Equal(new[] { "Mystics starter deck", "Covenant starter deck", "Ubermen starter deck", "Alchemists starter deck" }, Titles());
		// ButtonShowDeck opens the deck view without buying; there the first row is the hero and
		// every row belongs to the deck's faction.
		TapRow("Mystics starter deck", "ButtonShowDeck");
		Assert.Equal(Shop.SUB_STATE.DECK_VIEW, Shop.Instance.SubState);
		Assert.True(Rows()[0].Card is Hero);
		Assert.All(Rows(), r => Assert.Equal(GameConstants.Faction.MYSTICS, r.Card.Faction));
		Back();
		Assert.Equal(Shop.SUB_STATE.STARTER_DECKS, Shop.Instance.SubState);
		Back();

		OpenPage("Card shop", Shop.SUB_STATE.CARD_SHOP);
		Assert.DoesNotContain(Rows(), r => r.Card is Hero);
		// A card row's GoldCount is the number of copies owned, compared here with the server's
		// count (one).
		Assert.Equal(server.CardCountOf(Email, owned.CardClass), Rows().First(r => r.Card.CardClass == owned.CardClass).GoldCount);
		Back();
		OpenPage("Hero shop", Shop.SUB_STATE.HERO_SHOP);
		Assert.All(Rows(), r => Assert.IsType<Hero>(r.Card));
		Back();
		OpenPage("Playsets", Shop.SUB_STATE.PLAYSETS);
		Assert.Contains("PRIMAL", Titles());
		Back();

		OpenPage("My collection", Shop.SUB_STATE.MY_COLLECTION);
		// My collection shows one row per faction present in the pool; both sides are sorted
		// because the row order is not asserted.
		Assert.Equal(server.PoolOf(Email).Keys.Select(c => CardManager.GetReferenceCard(c).Faction.ToString()).Distinct().OrderBy(f => f), Titles().OrderBy(f => f));
		// Faction rows are titled with the enum's ToString, so this title opens the owned card's
		// faction.
		TapRow(owned.Faction.ToString());
		Assert.Equal(Shop.SUB_STATE.FACTION_SHOP, Shop.Instance.SubState);
		Assert.Contains(owned.Name, Titles());
		Assert.All(Rows(), r => Assert.Equal(owned.Faction, r.Card.Faction));
		Back();
		Assert.Equal(Shop.SUB_STATE.MY_COLLECTION, Shop.Instance.SubState);
		Back();

		// The voucher page shows voucherScreen instead of product rows, so it is opened with a
		// plain TapRow and not OpenPage.
		TapRow("Vouchers");
		Assert.Equal(Shop.SUB_STATE.VOUCHERS, Shop.Instance.SubState);
		Assert.True(Shop.Instance.voucherScreen.gameObject.activeSelf);
		Back();
		Assert.False(Shop.Instance.voucherScreen.gameObject.activeSelf);
		// Back on the shop's main page leaves the shop for the main menu.
		Back();
		Assert.Equal(STATES.MainMenu, StateMachine.currentState);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BuyABoosterAndOpenItWithEnoughInfluenceOnly()
	{
		Boot();
		OpenShop(200);
		// The total of copies across all classes, so the number a booster adds can be checked
		// exactly.
		int cards = CardStorage.Instance.GetCardPool().Values.Sum();
		OpenPage("Boosters", Shop.SUB_STATE.BOOSTER);
		BoosterProduct product = server.Boosters[0];
		TapRow(product.name);
		// Selecting the row sets the active product's price to the server's booster price.
		Assert.Equal(product.price, Shop.Instance.ActiveProductPrice);
		Tap("BuyButton");

		// After a successful buy the shop moves to BOOSTER_OPEN; both balances are then 200 -
		// price, and the pool has grown by rare + uncommon + common.
		Assert.True(RunUntil(() => Shop.Instance.SubState == Shop.SUB_STATE.BOOSTER_OPEN));
		Assert.Equal(200 - product.price, Influence());
		Assert.Equal(200 - product.price, server.InfluenceOf(Email));
		Assert.Equal(cards + product.rare + product.uncommon + product.common, CardStorage.Instance.GetCardPool().Values.Sum());
		// Every class in the client's pool matches the server's count, so no card was added on
		// only one side.
		Assert.All(CardStorage.Instance.GetCardPool(), c => Assert.Equal(server.CardCountOf(Email, c.Key), c.Value));

		// The opened cards as a list, then back to the boosters.
		Assert.True(RunUntil(() => !UIManager.instance.blockInput));
		Assert.True(GameObject.Find("BoosterViewListButton").GetComponentInChildren<UIButton>().Tap());
		Assert.Equal(Shop.SUB_STATE.BOOSTER_LIST, Shop.Instance.SubState);
		// The list shows one row per opened card.
		Assert.Equal(product.rare + product.uncommon + product.common, Rows().Count);
		Back();
		Assert.True(RunUntil(() => Shop.Instance.SubState == Shop.SUB_STATE.BOOSTER && Rows().Count > 0));

		// 50 influence left: the server refuses, nothing changes.
		TapRow(product.name);
		Tap("BuyButton");
		Assert.True(RunUntil(() => PopupMessage() != null));
		// The popup shows the server's error text as it is; the page, influence and pool stay as
		// they were.
		Assert.Equal(GameServer.NotEnoughInfluenceError, PopupMessage());
		Assert.Equal(Shop.SUB_STATE.BOOSTER, Shop.Instance.SubState);
		Assert.Equal(200 - product.price, Influence());
		Assert.Equal(cards + product.rare + product.uncommon + product.common, CardStorage.Instance.GetCardPool().Values.Sum());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BuyASingleCardAStarterDeckAndAPlayset()
	{
		Boot();
		// Enough influence for the card, the deck and the playset bought in turn.
		OpenShop(5000);
		// A rarity-0 card, whose price the test expects at CardPrices[0].
		Card card = CardOf(c => !(c is Hero) && c.Rarity == 0);
		int had = PoolCount(card.CardClass);
		OpenPage("Card shop", Shop.SUB_STATE.CARD_SHOP);
		TapRow(card.Name);
		Assert.Equal(server.CardPrices[0], Shop.Instance.ActiveProductPrice);
		// ActiveProductCount shows the copies owned before buying; waiting for it to reach had + 1
		// confirms the client refreshed after the server's answer.
		Assert.Equal(had, Shop.Instance.ActiveProductCount);
		Tap("BuyButton");
		Assert.True(RunUntil(() => Shop.Instance.ActiveProductCount == had + 1));
		Assert.Equal(had + 1, PoolCount(card.CardClass));
		Assert.Equal(had + 1, server.CardCountOf(Email, card.CardClass));
		// influence follows the expected balance: 5000 minus the card price, then minus DeckPrice,
		// then minus PlaysetPrice.
		int influence = 5000 - server.CardPrices[0];
		Assert.Equal(influence, Influence());
		Back();

		// The lowest-class Alchemists hero; one more copy of it after the purchase shows the
		// Alchemists deck arrived.
		Hero hero = (Hero)CardOf(c => c is Hero && c.Faction == GameConstants.Faction.ALCHEMISTS);
		had = PoolCount(hero.CardClass);
		OpenPage("Starter decks", Shop.SUB_STATE.STARTER_DECKS);
		// ButtonBuyDeck selects the deck but leaves the page on STARTER_DECKS; the shared
		// BuyButton then buys it.
		TapRow("Alchemists starter deck", "ButtonBuyDeck");
		Assert.Equal(Shop.SUB_STATE.STARTER_DECKS, Shop.Instance.SubState);
		Tap("BuyButton");
		influence -= server.DeckPrice;
		Assert.True(RunUntil(() => Influence() == influence));
		Assert.Equal(had + 1, PoolCount(hero.CardClass));
		Assert.Equal(had + 1, server.CardCountOf(Email, hero.CardClass));
		Back();

		Card primal = CardOf(c => !(c is Hero) && c.Faction == GameConstants.Faction.PRIMAL);
		// Read from the server, since the playset's cards are checked there only.
		had = server.CardCountOf(Email, primal.CardClass);
		OpenPage("Playsets", Shop.SUB_STATE.PLAYSETS);
		TapRow("PRIMAL");
		Tap("BuyButton");
		influence -= server.PlaysetPrice;
		Assert.True(RunUntil(() => Influence() == influence));
		// A playset adds PlaysetCopies of a card of its faction, checked on the lowest-class
		// PRIMAL non-hero card.
		Assert.Equal(had + server.PlaysetCopies, server.CardCountOf(Email, primal.CardClass));
		Assert.Equal(influence, server.InfluenceOf(Email));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SellACardToTheVendorAndConvertOneToElite()
	{
		Boot();
		// A rarity-1 card, matching the 1 passed to Vendor.GetPrice and the ElitePrices[1] index
		// below.
		Card card = CardOf(c => !(c is Hero) && c.Rarity == 1);
		int elite = CardManager.NormalToElite[card.CardClass];
		// The class is passed twice so the account owns two copies: one to sell, one to convert.
		OpenShop(1000, card.CardClass, card.CardClass);
		int had = PoolCount(card.CardClass), elites = PoolCount(elite);
		OpenPage("My collection", Shop.SUB_STATE.MY_COLLECTION);
		TapRow(card.Faction.ToString());
		TapRow(card.Name);
		// A card opened from My collection is offered for sale: its active price becomes the
		// vendor's price and CanBuy is false.
		Assert.True(RunUntil(() => Shop.Instance.ActiveProductPrice == server.Vendor.GetPrice(1, false)));
		Assert.False(Shop.Instance.CanBuy);

		Tap("SellButton");
		// Selling adds the vendor's price to the influence and removes one copy on the server.
		Assert.True(RunUntil(() => Influence() == 1000 + server.Vendor.GetPrice(1, false)));
		Assert.Equal(had - 1, server.CardCountOf(Email, card.CardClass));
		Assert.True(RunUntil(() => PoolCount(card.CardClass) == had - 1));

		Tap("ConvertButton");
		// Converting takes one normal copy and ElitePrices[1] influence and adds one elite; after
		// the sale and the conversion the normal count is had - 2.
		Assert.True(RunUntil(() => PoolCount(elite) == elites + 1));
		Assert.Equal(had - 2, PoolCount(card.CardClass));
		Assert.Equal(had - 2, server.CardCountOf(Email, card.CardClass));
		Assert.Equal(1000 + server.Vendor.GetPrice(1, false) - server.ElitePrices[1], server.InfluenceOf(Email));
		Assert.Empty(Host.Exceptions);
	}

	static string ClosePopup()
	{
		Assert.True(RunUntil(() => PopupMessage() != null));
		string message = PopupMessage();
		// A popup takes input after 0.8 s.
		Host.RunFrames(45);
		// Some popups close with a Yes button, others with a tap on their background; either press
		// is accepted.
		Assert.True(Player.Press("ButtonYes") || Player.Press("ButtonBG"));
		// Waiting for the popup to go makes sure the next popup read is a new one.
		Assert.True(RunUntil(() => PopupMessage() == null));
		return message;
	}

	[Fact]
	public void RedeemAVoucherAGiftCodeAndAReferralCodeAnUnknownCodeIsRefused()
	{
		Boot();
		// The gift is a different card from the referral reward, so the two counts checked later
		// cannot mix.
		Card gift = CardOf(c => !(c is Hero) && c.CardClass != server.ReferralRewardCard);
		server.Vouchers["WELCOME"] = new GameServer.Voucher { Influence = 250, Description = "250 influence for you" };
		server.Vouchers["GIFT-2024"] = new GameServer.Voucher { Card = gift.CardClass, Description = "A card for you" };
		server.Reply(MessageSerializer.serialize(new RegisterMessage { email = "friend@example.org", password = MessageCreator.HashString("pw") }));
		OpenShop(100);
		int gifts = PoolCount(gift.CardClass), rewards = PoolCount(server.ReferralRewardCard);
		TapRow("Vouchers");

		// The codes are stored in upper case and typed in lower case, so their acceptance shows
		// codes are matched without regard to case.
		Player.Type("tfVoucher", "welcome");
		Tap("redeemButton");
		// The accepted popup reads CODE ACCEPTED, a newline, then the voucher's description; the
		// balance becomes 100 + 250 = 350.
		Assert.Equal("CODE ACCEPTED\n250 influence for you", ClosePopup());
		Assert.True(RunUntil(() => Influence() == 350));
		Assert.Equal(350, server.InfluenceOf(Email));
		// A second popup follows the acceptance; its text is not checked.
		ClosePopup();

		Player.Type("tfVoucher", "gift-2024");
		Tap("redeemButton");
		Assert.Equal("CODE ACCEPTED\nA card for you", ClosePopup());
		Assert.Equal(gifts + 1, server.CardCountOf(Email, gift.CardClass));

		Player.Type("tfVoucher", "nope");
		Tap("redeemButton");
		// An unknown code and a code already redeemed each show the server's error text.
		Assert.Equal(GameServer.UnknownCodeError, ClosePopup());
		Player.Type("tfVoucher", "welcome");
		Tap("redeemButton");
		Assert.Equal(GameServer.CodeUsedError, ClosePopup());

		// The Gamesload code dialog sends its code the new way.
		server.Vouchers["GL7XK2P"] = new GameServer.Voucher { Influence = 50, Description = "Gamesload bonus" };
		// The separate code dialog has its own field and OK button; its popup shows only the
		// description, and once the dialog closes SaveManager no longer asks for that code.
		Player.Type("codeField", "gl7xk2p");
		Tap("okButton");
		Assert.Equal("Gamesload bonus", ClosePopup());
		Assert.True(RunUntil(() => GameObject.Find("GamesloadCodeDialog") == null));
		Assert.False(SaveManager.GetAskGamesloadCode());
		// The influence counter's next poll (every 5 s) tells of the bonus.
		Assert.Equal("INFLUENCE RECEIVED\nYou received 50 influence.", ClosePopup());

		// Setting a referrer adds the referral reward card to the client's pool and the server's,
		// and sets MainSupport.referrerSet.
		Player.Type("tfReferrer", GameServer.ReferralCodeOf(1));
		Tap("setReferrerButton");
		ClosePopup();
		Assert.True(MainSupport.referrerSet);
		Assert.Equal(rewards + 1, PoolCount(server.ReferralRewardCard));
		Assert.Equal(rewards + 1, server.CardCountOf(Email, server.ReferralRewardCard));
		Assert.Empty(Host.Exceptions);
	}

	static List<string> Tickets()
	{
		// Payment ids of the purchases saved on the device as unfinished.
		return SaveManager.GetUnfinishedSamsungPurchases().Select(t => t.paymentId).ToList();
	}

	// The store plug-in reports a purchase by name, as it does.
	static void StoreReports(string purchase)
	{
		// purchase is a payment id and a verify address joined by a comma; RequireReceiver makes
		// Unity log an error when no component there handles purchaseSucceeded.
		GameObject.Find("IABSamsungManager").GetComponent<IABSamsungManager>().SendMessage("purchaseSucceeded", purchase, SendMessageOptions.RequireReceiver);
	}

	[Fact]
	public void RealMoneyInfluenceIsRefusedUnlessPaidAndATicketIsKeptOnANetworkError()
	{
		Boot();
		OpenShop(100);

		// The server holds no paid receipt for PAY1, so it is refused with RECEIPT_INVALID and no
		// ticket is kept.
		StoreReports("PAY1,https://verify.invalid/1");
		Assert.Equal("RECEIPT_INVALID", ClosePopup());
		Assert.Empty(Tickets());
		Assert.Equal(100, server.InfluenceOf(Email));
		Assert.Equal(100, Influence());

		// PAY2 is paid on the server for 500, so reporting it grants that amount: 100 + 500 = 600.
		server.PayReceipt("PAY2", 500);
		StoreReports("PAY2,https://verify.invalid/2");
		Assert.StartsWith("INFLUENCE RECEIVED", ClosePopup());
		Assert.Equal(600, Influence());
		Assert.Empty(Tickets());

		// The client is pointed at an address it cannot reach, so the report fails and PAY3 stays
		// saved as an unfinished ticket.
		ConnectionManager.ServerURL = "http://127.0.0.1:1/";
		StoreReports("PAY3,https://verify.invalid/3");
		Assert.StartsWith("Lost network connection.", ClosePopup());
		Assert.Equal(new[] { "PAY3" }, Tickets());
		Assert.Empty(Host.Exceptions);
	}

	// The main menu's Kickstarter button: the reward comes once.
	[Fact]
	public void TheKickstarterRewardComesOnceAndTheWebStoreLinkOpensItsAddress()
	{
		Boot();
		OpenShop(100);
		// The reward card's count before the main menu's reward button is pressed.
		int had = PoolCount(server.KickstarterRewardCard);
		// Influence for real money is bought in the web store, at the address the server gives.
		OpenPage("Influence", Shop.SUB_STATE.INFLUENCE);
		TextWriter err = Console.Error;
		StringWriter log = new StringWriter();
		// Console.Error is swapped for a StringWriter to catch the OpenURL line the host writes;
		// finally restores it even if the wait throws.
		Console.SetError(log);
		try
		{
			// The influence page's first row opens the web store.
			TapRow(Rows()[0].Title);
			RunUntil(() => log.ToString().Contains("OpenURL: "));
		}
		finally { Console.SetError(err); }
		Assert.Contains("OpenURL: " + server.WebStoreURL, log.ToString());
		Back();
		Back();
		Assert.Equal(STATES.MainMenu, StateMachine.currentState);
		Assert.True(Player.Press("buttonMainMenuKickstarter"));
		Assert.True(RunUntil(() => server.CardCountOf(Email, server.KickstarterRewardCard) == had + 1));
		Assert.True(Player.Press("buttonMainMenuKickstarter"));
		// A second press gets 20 frames; the count stays at had + 1, so the reward is granted only
		// once.
		Host.RunFrames(20);
		Assert.Equal(had + 1, server.CardCountOf(Email, server.KickstarterRewardCard));
		Assert.Empty(Host.Exceptions);
	}

	// ---- rules the jobs rest on ----

	// An owned hero the player can't afford again hides the buy button; a hero not owned keeps it,
	// its price in red, and the server refuses it.
	[Fact]
	public void BuyButtonAndPriceFollowTheInfluenceAndTheHeroesOwned()
	{
		Boot();
		Hero owned = (Hero)CardOf(c => c is Hero);
		OpenShop(100, owned.CardClass);
		// A hero missing from the pool; with CardOf's ordering it is the lowest-class one.
		Hero other = (Hero)CardOf(c => c is Hero && PoolCount(c.CardClass) == 0);
		OpenPage("Hero shop", Shop.SUB_STATE.HERO_SHOP);

		TapRow(owned.Name);
		Assert.True(Shop.Instance.IsActiveProductPurchasedHero());
		// For the owned hero the buy button's tap returns false.
		Assert.False(GameObject.Find("BuyButton").GetComponent<UIButton>().Tap());

		TapRow(other.Name);
		Assert.False(Shop.Instance.IsActiveProductPurchasedHero());
		// The price text starts with a colour tag followed by HeroPrice, since 100 influence does
		// not cover it.
		Assert.StartsWith("[#dc3a29]" + server.HeroPrice, GameObject.Find("Price").GetComponent<SpriteText>().Text);
		Tap("BuyButton");
		Assert.True(RunUntil(() => PopupMessage() != null));
		Assert.Equal(GameServer.NotEnoughInfluenceError, PopupMessage());
		Assert.Equal(0, PoolCount(other.CardClass));
		Assert.Equal(100, Influence());
		Assert.Empty(Host.Exceptions);
	}
}
