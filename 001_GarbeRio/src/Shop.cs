/*
 * Runs the shop screen as a single instance that static callers reach through Instance.
 * ChangeSubState records the page, and ShowPage clears the scroll list and fills it. Some pages
 * are filled from local data: the main page, the collection, a faction's cards, opened booster
 * cards and a deck's contents. Other pages send a server request, and its reply adds rows only if
 * the page has not changed meanwhile. Pressing a row calls SelectProduct, which stores the active
 * product, card, price and owned count and raises the buy, sell and convert button events. Buy,
 * Sell and ConvertToElite send the request for the current page; their replies update the card
 * pool and influence, then reselect so counts and buttons refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// The shop screen: it switches the sub-pages, fills the ShopScrollList and handles buying,
/// selling and elite conversion. The Shop* scripts are its parts.
/// </summary>
public class Shop : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared by Release; the static ChangeSubState dereferences it, so calling
    /// that while it is null throws NullReferenceException.
    /// </summary>
    public static Shop Instance { get; private set; }

    /// <summary>
    /// BOOSTER_OPEN, DECK_VIEW, FACTION_SHOP and BOOSTER_LIST are not on the main list; the shop
    /// opens them after a booster purchase, a deck's show button, a faction row and the booster
    /// view's list button.
    /// </summary>
    public enum SUB_STATE
    {
        MAIN,
        INFLUENCE,
        BOOSTER,
        BOOSTER_OPEN,
        BOOSTER_LIST,
        STARTER_DECKS,
        DECK_VIEW,
        CARD_SHOP,
        HERO_SHOP,
        PLAYSETS,
        VOUCHERS,
        SUBSCRIPTION_SHOP,
        CARD_MARKET,
        EXTRAS,
        FACTION_SHOP,
        MY_COLLECTION
    }

    /// <summary>
    /// The callback RepositionWithDelay invokes once its delay has passed.
    /// </summary>
    public delegate void MyCollectionDelayHelper();

    /// <summary>
    /// Static, and raised after ShowPage, so a server-filled page may still be waiting for its rows
    /// when handlers run.
    /// </summary>
    public static event Action<SUB_STATE> SubStateChangeEvent;

    /// <summary>
    /// Raised by SelectProduct: buy with canBuy, sell when the owned count is above zero, convert
    /// when it is owned and has an elite version.
    /// </summary>
    public event Action<bool> BuyButtonStateChangedEvent;
    public event Action<bool> SellButtonStateChangedEvent;
    public event Action<bool> ConvertButtonStateChangedEvent;

    public ShopInfluenceCounter InfluenceCounter;
    public ShopScrollList scrollList;
    public ShopBoosterView boosterView;
    public ShopVoucherScreen voucherScreen;
    public GameObject backButton;

    public TutorialBird TutorialBird;
    public BlinkingText BlinkingText;
    public GameObject TutorialClickDisabler;
    public GameObject TutorialBGDarkener;

    public SUB_STATE SubState { get; private set; }
    /// <summary>
    /// CanBuy, ActiveProductPrice and ActiveProductCount are written only by SelectProduct; price
    /// and count are -1 when there is nothing to show.
    /// </summary>
    public bool CanBuy { get; private set; }
    public int ActiveProductPrice { get; private set; }
    public int ActiveProductCount { get; private set; }

    /// <summary>
    /// The pages the main page lists, in order, and their titles' translation ids.
    /// </summary>
    private static readonly SUB_STATE[] mainPages = { SUB_STATE.INFLUENCE, SUB_STATE.BOOSTER, SUB_STATE.STARTER_DECKS, SUB_STATE.CARD_SHOP, SUB_STATE.HERO_SHOP, SUB_STATE.PLAYSETS, SUB_STATE.MY_COLLECTION, SUB_STATE.VOUCHERS };
    /// <summary>
    /// Read by the same index as mainPages, so both arrays must keep the same length and order.
    /// </summary>
    private static readonly int[] mainPageTitles = { 1900, 1901, 1902, 1903, 1904, 1905, 1906, 1907 };

    /// <summary>
    /// The selected row's server product, or null for an owned card; Buy casts it according to
    /// SubState, so it must match the page it was selected on.
    /// </summary>
    private object activeProduct;
    /// <summary>
    /// The card whose owned count, sale and conversion the buttons act on.
    /// </summary>
    private Card activeCard;
    /// <summary>
    /// Chosen on MY_COLLECTION; FACTION_SHOP lists only this faction's cards.
    /// </summary>
    private GameConstants.Faction activeFaction;
    /// <summary>
    /// Null until ReceivedVendorPrices succeeds; until then owned cards get price -1.
    /// </summary>
    private VendorPrices vendorPrices;
    /// <summary>
    /// The last opened booster's cards, listed by BOOSTER_LIST.
    /// </summary>
    private List<Card> openedCards = new List<Card>();
    /// <summary>
    /// Fetched on the first EnableLoader and reused afterwards.
    /// </summary>
    private LoaderIcon loader;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Subscribed only while enabled, so purchases ending while the shop is disabled do not reach
    /// StorePurchaseEnded.
    /// </summary>
    void OnEnable()
    {
        IABSamsungManager.PurchaseEnded += StorePurchaseEnded;
    }

    void OnDisable()
    {
        IABSamsungManager.PurchaseEnded -= StorePurchaseEnded;
    }

    void Start()
    {
        // The state sets the page to open with (the influence page from the main menu's counter).
        ShopScreen shopScreen = StateMachine.currentStateObject as ShopScreen;

        // The counter follows the server: influence from vouchers or the store shows when it comes.
        InfluenceCounter.StartPolling();
        // The prices arrive later; ReceivedVendorPrices applies them to a card already selected.
        MessageCreator._GetVendorPrices(ReceivedVendorPrices);

        // Store purchases the server has not settled yet are sent again (Samsung builds hold the manager).
        IABSamsungManager samsung = FindObjectOfType<IABSamsungManager>();
        if (samsung != null)
            samsung.handleUnfinishedPurchases();

        // Any state that is not a ShopScreen, or none, opens the main page.
        ChangeSubState(shopScreen != null ? shopScreen.InitWithSubstate : SUB_STATE.MAIN);
    }

    public static void Release()
    {
        // SubStateChangeEvent is static and keeps its subscribers after this.
        Instance = null;
    }

    public static void ChangeSubState(SUB_STATE newSubState)
    {
        // Stored before ShowPage, so the server replies it triggers pass their SubState check.
        Instance.SubState = newSubState;
        Instance.ShowPage(newSubState);

        if (SubStateChangeEvent != null)
        {
            SubStateChangeEvent(newSubState);
        }
    }

    /// <summary>
    /// Has the MyCollectionDelayHelper signature, so it can be handed to RepositionWithDelay.
    /// </summary>
    public void ChangeSubStateToMyCollection()
    {
        ChangeSubState(SUB_STATE.MY_COLLECTION);
    }

    /// <summary>
    /// Empties the list and fills it with the page's items; the product pages ask the server for
    /// their products first.
    /// </summary>
    private void ShowPage(SUB_STATE page)
    {
        // Kept before SelectProduct clears it, because DECK_VIEW lists the deck that was selected
        // when the page changed.
        object product = activeProduct;
        scrollList.ClearList();
        // Clears the selection; the count of -1 makes the convert check stop before it reads the
        // null card.
        SelectProduct(null, null, -1, false);

        if (page == SUB_STATE.VOUCHERS)
            voucherScreen.Enable();
        else
            voucherScreen.Disable();

        switch (page)
        {
            case SUB_STATE.MAIN:
                // One row per main page; the row's data is the target page, which MainItemPressed
                // casts back.
                for (int i = 0; i < mainPages.Length; i++)
                {
                    scrollList.AddItem(mainPageTitles[i], string.Empty, string.Empty, null, 0, 0, MainItemPressed, mainPages[i], null, false, (int)ShopListItem.ItemType.ITEM_TYPE_NORMAL);
                }
                break;
            case SUB_STATE.INFLUENCE:
                // Rows come in the reply; each reply drops its rows if the page changed before it
                // arrived.
                MessageCreator._GetInfluenceProducts(ReceivedInfluenceProducts);
                break;
            case SUB_STATE.BOOSTER:
                MessageCreator._GetBoosterProducts(ReceivedBoosterProducts);
                break;
            case SUB_STATE.STARTER_DECKS:
                MessageCreator._GetDeckProducts(ReceivedDeckProducts);
                break;
            case SUB_STATE.DECK_VIEW:
                // Casting throws unless a DeckProduct was selected first, as DeckPressed does
                // before opening this page.
                DeckProduct deck = (DeckProduct)product;
                // The hero row comes first, then one row per entry of deck.cards, so a card listed
                // twice gets two rows.
                AddCardItem(CardManager.GetReferenceCard(deck.hero), string.Empty, DeckCardPressed, CardManager.GetReferenceCard(deck.hero));
                foreach (int cardClass in deck.cards)
                {
                    AddCardItem(CardManager.GetReferenceCard(cardClass), string.Empty, DeckCardPressed, CardManager.GetReferenceCard(cardClass));
                }
                // Reselected after the clear so the deck can be bought from this page; with no
                // card, sell and convert stay off.
                SelectProduct(deck, null, deck.price, true);
                break;
            case SUB_STATE.CARD_SHOP:
            // Both pages send one request; ReceivedCardProducts splits heroes from the other
            // cards.
            case SUB_STATE.HERO_SHOP:
                MessageCreator._GetCardProducts(ReceivedCardProducts);
                break;
            case SUB_STATE.PLAYSETS:
                MessageCreator._GetPlaysetProducts(ReceivedPlaysetProducts);
                break;
            case SUB_STATE.MY_COLLECTION:
                // Sums owned copies per faction: owning 2 of one card and 3 of another in the same
                // faction gives one row counting 5.
                Dictionary<GameConstants.Faction, int> factions = new Dictionary<GameConstants.Faction, int>();
                foreach (KeyValuePair<int, int> entry in CardStorage.Instance.GetCardPool())
                {
                    GameConstants.Faction faction = CardManager.GetReferenceCard(entry.Key).Faction;
                    int count;
                    factions.TryGetValue(faction, out count);
                    factions[faction] = count + entry.Value;
                }
                foreach (KeyValuePair<GameConstants.Faction, int> faction in factions)
                {
                    // The sum fills the row's gold count; the faction name is the label
                    // GetShopListItem(string) matches.
                    scrollList.AddItem(faction.Key.ToString(), string.Empty, string.Empty, (SpriteRoot)null, 0, faction.Value, FactionPressed, faction.Key, null, false, (int)ShopListItem.ItemType.ITEM_TYPE_NORMAL);
                }
                break;
            case SUB_STATE.FACTION_SHOP:
                foreach (KeyValuePair<int, int> entry in CardStorage.Instance.GetCardPool())
                {
                    Card card = CardManager.GetReferenceCard(entry.Key);
                    // Elite cards get no row of their own; AddCardItem shows them as the diamond
                    // count of the normal card.
                    if (card.Faction == activeFaction && !card.IsElite)
                    {
                        AddCardItem(card, string.Empty, CollectionCardPressed, card);
                    }
                }
                break;
            case SUB_STATE.BOOSTER_LIST:
                // One row per opened card, repeats included.
                foreach (Card card in openedCards)
                {
                    AddCardItem(card, string.Empty, CollectionCardPressed, card);
                }
                break;
        }
    }

    /// <summary>
    /// A card's row: the normal copies owned are its gold count, the elite ones its diamond count.
    /// </summary>
    private void AddCardItem(Card card, string rightSide, ShopClickCallback callback, object data)
    {
        int eliteClass;
        // A normal card with 2 copies whose elite version has 1 shows gold 2 and diamond 1;
        // without an elite mapping the diamond count is 0.
        int eliteCount = CardManager.NormalToElite.TryGetValue(card.CardClass, out eliteClass) ? PoolCount(eliteClass) : 0;
        // The card goes in as the row's Card, which DisableNetherItems checks for its faction.
        scrollList.AddItem(card.Name, string.Empty, rightSide, (SpriteRoot)null, eliteCount, PoolCount(card.CardClass), callback, data, card, false, (int)ShopListItem.ItemType.ITEM_TYPE_NORMAL);
    }

    /// <summary>
    /// A class missing from the pool counts as 0, since TryGetValue leaves count at its default.
    /// </summary>
    private static int PoolCount(int cardClass)
    {
        int count;
        CardStorage.Instance.GetCardPool().TryGetValue(cardClass, out count);
        return count;
    }

    #region Product lists

    private void ReceivedInfluenceProducts(string error, InfluenceProduct[] products)
    {
        // A reply for a page the player has already left adds nothing.
        if (SubState != SUB_STATE.INFLUENCE)
            return;
        foreach (InfluenceProduct product in products)
        {
            // An amount of 500 with bonus 50 shows "500 ~" with subtitle "+50"; a bonus of 0
            // leaves the subtitle empty.
            scrollList.AddItem(product.amount + " ~", product.bonus > 0 ? "+" + product.bonus : string.Empty, product.price.ToString(), (SpriteRoot)null, 0, 0, InfluencePressed, product, null, false, (int)ShopListItem.ItemType.ITEM_TYPE_NORMAL);
        }
    }

    private void ReceivedBoosterProducts(string error, BoosterProduct[] products)
    {
        if (SubState != SUB_STATE.BOOSTER)
            return;
        foreach (BoosterProduct product in products)
        {
            // The subtitle gives the rare, uncommon and common counts, each followed by its
            // translated rarity name.
            string contents = product.rare + " " + Translations.GetString(1115) + ", " + product.uncommon + " " + Translations.GetString(1116) + ", " + product.common + " " + Translations.GetString(1117);
            scrollList.AddItem(product.name, contents, product.price + "~", (SpriteRoot)null, 0, 0, BoosterPressed, product, null, false, (int)ShopListItem.ItemType.ITEM_TYPE_BOOSTER);
        }
        InfluenceCounter.RefreshInfluence();
    }

    private void ReceivedDeckProducts(string error, List<DeckProduct> products)
    {
        if (SubState != SUB_STATE.STARTER_DECKS)
            return;
        foreach (DeckProduct product in products)
        {
            // The hero card is passed as the row's card, while the product stays the row data for
            // DeckPressed.
            scrollList.AddItem(product.productIDKey, string.Empty, product.price + "~", null, 0, 0, DeckPressed, product, CardManager.GetReferenceCard(product.hero), false, (int)ShopListItem.ItemType.ITEM_TYPE_STARTER_DECK);
        }
        InfluenceCounter.RefreshInfluence();
    }

    private void ReceivedCardProducts(string error, CardProduct[] products)
    {
        if (SubState != SUB_STATE.CARD_SHOP && SubState != SUB_STATE.HERO_SHOP)
            return;
        foreach (CardProduct product in products)
        {
            Card card = CardManager.GetReferenceCard(product.cardClass);
            // Heroes are sold on the hero page, every other card on the card page.
            if ((card is Hero) == (SubState == SUB_STATE.HERO_SHOP))
            {
                // The price fills the right side, and the CardProduct is the data CardPressed
                // receives.
                AddCardItem(card, product.price + "~", CardPressed, product);
            }
        }
        InfluenceCounter.RefreshInfluence();
    }

    private void ReceivedPlaysetProducts(string error, List<PlaysetProduct> products)
    {
        if (SubState != SUB_STATE.PLAYSETS)
            return;
        foreach (PlaysetProduct product in products)
        {
            // cabal is cast to a faction whose name labels the row.
            scrollList.AddItem(((GameConstants.Faction)product.cabal).ToString(), string.Empty, product.price + "~", (SpriteRoot)null, 0, 0, PlaysetPressed, product, null, false, (int)ShopListItem.ItemType.ITEM_TYPE_NORMAL);
        }
        InfluenceCounter.RefreshInfluence();
    }

    /// <summary>
    /// An owned card chosen before the prices came shows its price now.
    /// </summary>
    private void ReceivedVendorPrices(string error, VendorPrices prices)
    {
        // On error the prices stay unset and owned cards keep price -1.
        if (error != null)
            return;
        vendorPrices = prices;
        // With CanBuy false the selection is an owned card, so it is selected again to pick up its
        // vendor price.
        if (activeCard != null && !CanBuy)
            CollectionCardPressed(activeCard, 0);
    }

    #endregion

    #region List item presses

    private void MainItemPressed(object data, int action)
    {
        // Main rows carry their target page as data.
        ChangeSubState((SUB_STATE)data);
    }

    /// <summary>
    /// Influence is bought with real money in the web store.
    /// </summary>
    private void InfluencePressed(object data, int action)
    {
        // Only the product id is sent; the reply's URL is opened by ReceivedWebStoreUrl.
        MessageCreator._GetWebStoreURL(ReceivedWebStoreUrl, new List<string> { ((InfluenceProduct)data).productID });
    }

    /// <summary>
    /// A real-money purchase ended: the error (if any) is shown and the influence fetched again.
    /// </summary>
    private void StorePurchaseEnded(string error)
    {
        if (error != null)
            ShowError(error);
        // Polled even after an error, so the counter matches the server either way.
        InfluenceCounter.PollServerForInfluenceOnce();
    }

    private void ReceivedWebStoreUrl(string error, string url)
    {
        if (error != null)
            ShowError(error);
        else
            MainSupport.OpenURL(url);
    }

    private void BoosterPressed(object data, int action)
    {
        // Boosters carry no card, so only buying is enabled.
        SelectProduct(data, null, ((BoosterProduct)data).price, true);
    }

    /// <summary>
    /// The show deck button (action 0) lists the deck's cards; the row and its buy button select it.
    /// </summary>
    private void DeckPressed(object data, int action)
    {
        // Every action selects the deck; only action 0 also opens DECK_VIEW, which reads the deck
        // back from activeProduct.
        SelectProduct(data, CardManager.GetReferenceCard(((DeckProduct)data).hero), ((DeckProduct)data).price, true);
        if (action == 0)
            ChangeSubState(SUB_STATE.DECK_VIEW);
    }

    private void DeckCardPressed(object data, int action)
    {
        // A fresh copy is zoomed rather than the reference card.
        ZoomedCardView.Instance.BringIn(CardManager.GetCopyOfCard(((Card)data).CardClass), true);
    }

    private void CardPressed(object data, int action)
    {
        CardProduct product = (CardProduct)data;
        // Selected with its reference card, so sell and convert follow the owned count.
        SelectProduct(product, CardManager.GetReferenceCard(product.cardClass), product.price, true);
    }

    private void PlaysetPressed(object data, int action)
    {
        SelectProduct(data, null, ((PlaysetProduct)data).price, true);
    }

    private void FactionPressed(object data, int action)
    {
        // Set before the page change, because ShowPage filters FACTION_SHOP by it.
        activeFaction = (GameConstants.Faction)data;
        ChangeSubState(SUB_STATE.FACTION_SHOP);
    }

    /// <summary>
    /// An owned card: its price is what the vendor pays for it (heroes have no rarity, no price).
    /// </summary>
    private void CollectionCardPressed(object data, int action)
    {
        Card card = (Card)data;
        // With prices loaded, an elite card of rarity 2 asks GetPrice(2, true); without prices or
        // with a negative rarity the price is -1, and canBuy false turns buying off.
        SelectProduct(null, card, vendorPrices != null && card.Rarity >= 0 ? vendorPrices.GetPrice(card.Rarity, card.IsElite) : -1, false);
    }

    /// <summary>
    /// Lets the card view select an owned card through the collection path.
    /// </summary>
    public void CardShopViewCardCallback(Card card, int stackType)
    {
        CollectionCardPressed(card, 0);
    }

    #endregion

    /// <summary>
    /// Makes a product (or an owned card) the active one and tells the buttons and labels.
    /// </summary>
    private void SelectProduct(object product, Card card, int price, bool canBuy)
    {
        // All fields are set before the events fire, so handlers read the new selection.
        activeProduct = product;
        activeCard = card;
        ActiveProductPrice = price;
        ActiveProductCount = card != null ? PoolCount(card.CardClass) : -1;
        CanBuy = canBuy;

        if (BuyButtonStateChangedEvent != null)
            BuyButtonStateChangedEvent(canBuy);
        if (SellButtonStateChangedEvent != null)
            SellButtonStateChangedEvent(ActiveProductCount > 0);
        // card.CardClass is read only when the count is positive, which needs a card.
        if (ConvertButtonStateChangedEvent != null)
            ConvertButtonStateChangedEvent(ActiveProductCount > 0 && CardManager.NormalToElite.ContainsKey(card.CardClass));

        // Children without CardCountChangedHandler are skipped instead of logging an error.
        BroadcastMessage("CardCountChangedHandler", SendMessageOptions.DontRequireReceiver);
    }

    public bool IsActiveProductPurchasedHero()
    {
        // A null activeCard fails the is test and gives false.
        return activeCard is Hero && PoolCount(activeCard.CardClass) > 0;
    }

    #region Buying, selling, converting

    /// <summary>
    /// Called by the buy button: buys the active product; the server answers with the influence left.
    /// </summary>
    public void Buy()
    {
        // Owned cards are selected with canBuy false, so the buy button does nothing for them.
        if (!CanBuy)
            return;

        // The page decides the request and the cast of activeProduct; pages without a case send
        // nothing.
        switch (SubState)
        {
            case SUB_STATE.BOOSTER:
                MessageCreator._PurchaseBooster(BoosterPurchased, ((BoosterProduct)activeProduct).productID);
                break;
            case SUB_STATE.STARTER_DECKS:
            // DECK_VIEW buys the deck it shows.
            case SUB_STATE.DECK_VIEW:
                MessageCreator._PurchaseDeck(DeckPurchased, ((DeckProduct)activeProduct).productID);
                break;
            case SUB_STATE.CARD_SHOP:
            case SUB_STATE.HERO_SHOP:
                // Cards are bought by card class rather than product id.
                MessageCreator._PurchaseCard(CardPurchased, activeCard.CardClass);
                break;
            case SUB_STATE.PLAYSETS:
                MessageCreator._PurchasePlayset(PlaysetPurchased, (GameConstants.Faction)((PlaysetProduct)activeProduct).cabal);
                break;
        }
    }

    private void BoosterPurchased(string error, CardData[] cards, int influence)
    {
        if (error != null)
        {
            ShowError(error);
            return;
        }
        // Sets the counter to the server's remaining influence without raising its notification.
        InfluenceCounter.UpdateInfluenceDontNotify(influence);

        // A new list, so BOOSTER_LIST shows only this booster's cards.
        openedCards = new List<Card>();
        foreach (CardData card in cards)
        {
            // The local pool rises by one per opened card, repeats included, without refetching
            // the pool.
            CardStorage.Instance.IncrementCountInPoolFor(card.cardClass);
            openedCards.Add(CardManager.GetCopyOfCard(card.cardClass));
        }
        // The page change clears the list first; then the view shows the cards and calls
        // BoosterDismissed when closed.
        ChangeSubState(SUB_STATE.BOOSTER_OPEN);
        boosterView.InitializeCards(openedCards, BoosterDismissed);
    }

    private void BoosterDismissed()
    {
        InfluenceCounter.RefreshInfluence();
    }

    /// <summary>
    /// Called by the booster view's list button: the opened cards as a list.
    /// </summary>
    public void ShowBoosterList()
    {
        boosterView.Hide(false, true, false);
        ChangeSubState(SUB_STATE.BOOSTER_LIST);
    }

    private void DeckPurchased(string error, int influence)
    {
        if (error != null)
        {
            ShowError(error);
            return;
        }
        DeckProduct deck = (DeckProduct)activeProduct;
        // The hero and each card entry add one copy each, matching the deck's rows.
        CardStorage.Instance.IncrementCountInPoolFor(deck.hero);
        foreach (int cardClass in deck.cards)
        {
            CardStorage.Instance.IncrementCountInPoolFor(cardClass);
        }
        Purchased(influence);
    }

    private void CardPurchased(string error, int influence)
    {
        if (error != null)
        {
            ShowError(error);
            return;
        }
        CardStorage.Instance.IncrementCountInPoolFor(activeCard.CardClass);
        Purchased(influence);
    }

    /// <summary>
    /// The playset's cards are the server's to name: the pool is fetched again.
    /// </summary>
    private void PlaysetPurchased(string error, int influence)
    {
        if (error != null)
        {
            ShowError(error);
            return;
        }
        Purchased(influence);
        UpdateCardsFromServer();
    }

    /// <summary>
    /// Reselecting the same product refreshes the owned count and the button states after the pool
    /// changed.
    /// </summary>
    private void Purchased(int influence)
    {
        InfluenceCounter.UpdateInfluenceDontNotify(influence);
        InfluenceCounter.RefreshInfluence();
        SelectProduct(activeProduct, activeCard, ActiveProductPrice, CanBuy);
    }

    /// <summary>
    /// Called by the sell button: the vendor buys one copy of the active card.
    /// </summary>
    public void Sell()
    {
        // With nothing selected, no request is sent.
        if (activeCard != null)
            MessageCreator._SellCardToVendor(VendorDone, activeCard.CardClass);
    }

    /// <summary>
    /// Called by the convert button: one normal copy of the active card becomes its elite version.
    /// </summary>
    public void ConvertToElite()
    {
        if (activeCard != null)
            MessageCreator._ConvertToElite(VendorDone, activeCard.CardClass);
    }

    /// <summary>
    /// The vendor's replies carry neither influence nor cards: both are fetched again.
    /// </summary>
    private void VendorDone(string error)
    {
        if (error != null)
        {
            ShowError(error);
            return;
        }
        InfluenceCounter.PollServerForInfluenceOnce();
        UpdateCardsFromServer();
    }

    public void UpdateCardsFromServer()
    {
        MessageCreator._GetDecksAndCardPool(ReceivedCards);
    }

    private void ReceivedCards(string error, List<CardCountData> cardPool, List<DeckData> decks)
    {
        if (error != null)
            return;
        // The local pool and decks are replaced by the server's.
        CardStorage.Instance.InitializeCards(cardPool, decks);

        // The owned counts shown change with the pool.
        if (SubState == SUB_STATE.MY_COLLECTION || SubState == SUB_STATE.FACTION_SHOP)
        {
            // Kept because ShowPage clears the selection; reselecting afterwards restores its
            // price and buttons.
            Card card = activeCard;
            ShowPage(SubState);
            if (card != null)
                CollectionCardPressed(card, 0);
        }
        else
        {
            // Other pages keep their rows and only refresh the selection's counts and buttons.
            SelectProduct(activeProduct, activeCard, ActiveProductPrice, CanBuy);
        }
    }

    private void ShowError(string error)
    {
        SimplePopup popup = SimplePopup._PopupSmall();
        // The server error is turned into translated text before it is shown.
        popup.Initialize(string.Empty, MainSupport.TranslationFromError(error), true, -35);
    }

    #endregion

    public void EnableLoader(string text)
    {
        if (loader == null)
            loader = LoaderIcon.Get();
        loader.Enable();
        loader.SetFeedbackText(text);
    }

    public void DisableLoader()
    {
        if (loader != null)
            loader.Disable();
    }

    public void ShowBackButton()
    {
        backButton.SetActive(true);
    }

    public void HideBackButton()
    {
        backButton.SetActive(false);
    }

    public ShopScrollList GetScrollList()
    {
        return scrollList;
    }

    public ShopListItem GetShopListItem(SUB_STATE subState)
    {
        // List.Find gives null when no row leads to that page, for example off the main page.
        return scrollList.ItemsInUse.Find(item => item.Data is SUB_STATE && (SUB_STATE)item.Data == subState);
    }

    public ShopListItem GetShopListItem(string factionName)
    {
        return scrollList.ItemsInUse.Find(item => item.Data is GameConstants.Faction && item.Data.ToString() == factionName);
    }

    public ShopListItem GetFirstShopListItemOwnedByUser()
    {
        // The first row with any copies owned, normal or elite.
        return scrollList.ItemsInUse.Find(item => item.GoldCount > 0 || item.DiamondCount > 0);
    }

    /// <summary>
    /// Greys out the Nether items, which the tutorial leaves out.
    /// </summary>
    public void DisableNetherItems()
    {
        foreach (ShopListItem item in scrollList.ItemsInUse)
        {
            // A row is Nether by its card's faction, its faction data, or its booster's alliance.
            if ((item.Card != null && item.Card.Faction == GameConstants.Faction.NETHER)
                || (item.Data is GameConstants.Faction && (GameConstants.Faction)item.Data == GameConstants.Faction.NETHER)
                || (item.Data is BoosterProduct && ((BoosterProduct)item.Data).alliance == "nether"))
            {
                item.ActiveButton(false);
            }
        }
    }

    public void RepositionWithDelay(MyCollectionDelayHelper helper, float delay)
    {
        // The wait runs as a coroutine on this shop, so it stops if the shop's game object is
        // deactivated or destroyed.
        StartCoroutine(DelayedCall(helper, delay));
    }

    private IEnumerator DelayedCall(MyCollectionDelayHelper helper, float delay)
    {
        yield return new WaitForSeconds(delay);
        helper();
    }

    public void DarkenZoomViewCard(bool darken)
    {
        ZoomedCardView.Instance.DarkenShownCard(darken);
    }

    /// <summary>
    /// After delay seconds a tap on the tutorial click disabler moves the tutorial on.
    /// </summary>
    public void DelayedAllowInput(float delay)
    {
        StartCoroutine(DelayedAllowInputStart(delay));
    }

    private IEnumerator DelayedAllowInputStart(float delay)
    {
        yield return new WaitForSeconds(delay);
        TutorialUIController.Instance.DelayedAllowInput();
    }

    /// <summary>
    /// Called by name from the tutorial click disabler.
    /// </summary>
    public void NextTutorialTurnPart()
    {
        // Taps before the tutorial waits for input are ignored.
        if (TutorialUIController.WaitForUserInput)
        {
            TutorialUIController.Instance.SetTutorialUI();
        }
    }
}
