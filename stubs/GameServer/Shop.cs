// Stand-in for the game's server: the shop. Product lists and prices, boosters, single cards, starter
// decks and playsets bought with the influence the account holds, the vendor (selling a card,
// converting one to elite), the web-store link. The cards are those of the client's cards.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    public const string NotEnoughInfluenceError = "Not enough influence";
    public const string UnknownProductError = "Unknown product";
    public const string CardNotOwnedError = "Card not owned";
    public const string NotSoldToVendorError = "The vendor deals in no such card";

    // The card base the shop sells from (the client's Resources/cards.xml).
    public string CardsFile = Path.Combine(AppContext.BaseDirectory, "Resources", "cards.xml");
    public string WebStoreURL = "http://store.invalid/";

    // Sell price of a normal and of an elite card, for each rarity (common, uncommon, rare).
    public VendorPrices Vendor = new VendorPrices { prices = new[] { 5, 15, 20, 60, 50, 150 } };
    // What converting a normal card to its elite version costs, for each rarity.
    public int[] ElitePrices = { 40, 100, 250 };
    public int[] CardPrices = { 30, 80, 200 };
    public int HeroPrice = 300;
    public int DeckPrice = 500;
    public int PlaysetPrice = 2000;
    public int PlaysetCopies = 3;
    public int DeckCopies = 2;

    class ShopCard
    {
        public int Class;
        public int Rarity;
        public int Faction;
        public bool Hero;
        public int Elite;
    }

    Dictionary<int, ShopCard> shopCards;
    readonly Random shopRandom = new Random();

    Dictionary<int, ShopCard> ShopCards()
    {
        if (shopCards != null) return shopCards;
        shopCards = new Dictionary<int, ShopCard>();
        XElement root = XDocument.Load(CardsFile).Root;
        foreach (XElement card in root.Elements("card"))
        {
            if (card.Element("EliteVersionOf_idCard") != null || card.Element("Rarity") == null) continue;
            int id = (int)card.Element("idCard");
            shopCards[id] = new ShopCard { Class = id, Rarity = (int)card.Element("Rarity"), Faction = (int)card.Element("Faction_idFaction") };
        }
        foreach (XElement card in root.Elements("card").Where(c => c.Element("EliteVersionOf_idCard") != null))
        {
            ShopCard normal;
            if (shopCards.TryGetValue((int)card.Element("EliteVersionOf_idCard"), out normal)) normal.Elite = (int)card.Element("idCard");
        }
        foreach (XElement hero in root.Elements("hero"))
        {
            ShopCard card;
            if (shopCards.TryGetValue((int)hero.Element("Card_idCard"), out card)) card.Hero = true;
        }
        return shopCards;
    }

    // The normal card of an elite one, and whether it is elite.
    ShopCard CardOf(int cardClass, out bool elite)
    {
        ShopCard card;
        elite = false;
        if (ShopCards().TryGetValue(cardClass, out card)) return card;
        elite = true;
        return ShopCards().Values.FirstOrDefault(c => c.Elite == cardClass && c.Elite != 0);
    }

    // The account's card pool: card class, count.
    Dictionary<int, int> PoolOf(Account account)
    {
        return CollectionOf(account).Pool;
    }

    public Dictionary<int, int> PoolOf(string emailOrName)
    {
        lock (gate) return new Dictionary<int, int>(PoolOf(Find(emailOrName)));
    }

    void AddCard(Account account, int cardClass, int count)
    {
        Dictionary<int, int> pool = PoolOf(account);
        int have;
        pool.TryGetValue(cardClass, out have);
        if (have + count <= 0) pool.Remove(cardClass);
        else pool[cardClass] = have + count;
    }

    int CountOf(Account account, int cardClass)
    {
        int have;
        PoolOf(account).TryGetValue(cardClass, out have);
        return have;
    }

    // Influence given to an account (the operators' part of a real server).
    public void GiveInfluence(string emailOrName, int amount)
    {
        lock (gate) Find(emailOrName).Influence += amount;
    }

    public int InfluenceOf(string emailOrName)
    {
        lock (gate) return Find(emailOrName).Influence;
    }

    // How many of that card the account holds.
    public int CardCountOf(string emailOrName, int cardClass)
    {
        lock (gate) return CountOf(Find(emailOrName), cardClass);
    }

    public void GiveCard(string emailOrName, int cardClass, int count)
    {
        lock (gate) AddCard(Find(emailOrName), cardClass, count);
    }

    // Each booster's cards are drawn from the normal, non-hero cards of each rarity.
    public List<BoosterProduct> Boosters = new List<BoosterProduct>
    {
        new BoosterProduct { productID = "booster_primal", name = "Primal booster", alliance = "primal", price = 150, rare = 1, uncommon = 3, common = 6, eliteChanceNumerator = 1, eliteChanceDenominator = 20 },
        new BoosterProduct { productID = "booster_dominion", name = "Dominion booster", alliance = "dominion", price = 150, rare = 1, uncommon = 3, common = 6, eliteChanceNumerator = 1, eliteChanceDenominator = 20 },
        new BoosterProduct { productID = "booster_nether", name = "Nether booster", alliance = "nether", price = 150, rare = 1, uncommon = 3, common = 6, eliteChanceNumerator = 1, eliteChanceDenominator = 20 },
    };

    public List<InfluenceProduct> InfluenceProducts = new List<InfluenceProduct>
    {
        new InfluenceProduct { productID = "influence_500", amount = 500, bonus = 0, price = 4.99m, color = "blue" },
        new InfluenceProduct { productID = "influence_1200", amount = 1000, bonus = 200, price = 9.99m, color = "red" },
    };

    // The starter decks: the title key and the faction of each. A deck holds the faction's hero and
    // DeckCopies of each of its other cards.
    public int[][] StarterDeckProducts = { new[] { 896, 2 }, new[] { 897, 3 }, new[] { 898, 4 }, new[] { 899, 1 } };

    List<DeckProduct> DeckProducts()
    {
        var decks = new List<DeckProduct>();
        foreach (int[] starter in StarterDeckProducts)
        {
            ShopCard hero = ShopCards().Values.First(c => c.Hero && c.Faction == starter[1]);
            var cards = new List<int>();
            foreach (ShopCard card in ShopCards().Values.Where(c => !c.Hero && c.Faction == starter[1]))
                for (int i = 0; i < DeckCopies; i++) cards.Add(card.Class);
            decks.Add(new DeckProduct { productID = "deck_" + starter[1], productIDKey = starter[0], descriptionKey = starter[0] + 612, hero = hero.Class, cards = cards, price = DeckPrice });
        }
        return decks;
    }

    Message Answer(GetInfluenceMessage msg, Account account)
    {
        return new GetInfluenceReply { influence = account.Influence };
    }

    Message Answer(GetInfluenceProductsMessage msg, Account account)
    {
        return new GetInfluenceProductsReply { products = InfluenceProducts.ToArray() };
    }

    Message Answer(GetBoosterProductsMessage msg, Account account)
    {
        return new GetBoosterProductsReply { products = Boosters.ToArray() };
    }

    Message Answer(GetDeckProductsMessage msg, Account account)
    {
        return new GetDeckProductsReply { products = DeckProducts() };
    }

    Message Answer(GetCardProductsMessage msg, Account account)
    {
        return new GetCardProductsReply { products = ShopCards().Values.Select(c => new CardProduct { cardClass = c.Class, price = c.Hero ? HeroPrice : CardPrices[c.Rarity] }).ToArray() };
    }

    Message Answer(GetPlaysetProductsMessage msg, Account account)
    {
        return new GetPlaysetProductsReply { products = ShopCards().Values.Select(c => c.Faction).Distinct().OrderBy(f => f).Select(f => new PlaysetProduct { cabal = f, price = PlaysetPrice }).ToList() };
    }

    Message Answer(GetVendorPricesMessage msg, Account account)
    {
        return new GetVendorPricesReply { prices = Vendor };
    }

    // Takes the price; false when the account holds too little.
    static bool Pay(Account account, int price)
    {
        if (account.Influence < price) return false;
        account.Influence -= price;
        return true;
    }

    Message Answer(PurchaseBoosterMessage msg, Account account)
    {
        BoosterProduct booster = Boosters.FirstOrDefault(b => b.productID == msg.productID);
        if (booster == null) return Refuse<PurchaseBoosterReply>(UnknownProductError);
        if (!Pay(account, booster.price)) return Refuse<PurchaseBoosterReply>(NotEnoughInfluenceError);
        var cards = new List<CardData>();
        foreach (var (rarity, count) in new[] { (2, booster.rare), (1, booster.uncommon), (0, booster.common) })
        {
            List<ShopCard> pick = ShopCards().Values.Where(c => !c.Hero && c.Rarity == rarity).ToList();
            for (int i = 0; i < count && pick.Count > 0; i++)
            {
                ShopCard card = pick[shopRandom.Next(pick.Count)];
                bool elite = card.Elite != 0 && booster.eliteChanceDenominator > 0 && shopRandom.Next(booster.eliteChanceDenominator) < booster.eliteChanceNumerator;
                int cardClass = elite ? card.Elite : card.Class;
                AddCard(account, cardClass, 1);
                cards.Add(new CardData(cards.Count + 1, cardClass));
            }
        }
        return new PurchaseBoosterReply { newInfluence = account.Influence, cards = cards.ToArray() };
    }

    Message Answer(PurchaseCardMessage msg, Account account)
    {
        ShopCard card;
        if (!ShopCards().TryGetValue(msg.cardClass, out card)) return Refuse<PurchaseCardReply>(UnknownProductError);
        if (!Pay(account, card.Hero ? HeroPrice : CardPrices[card.Rarity])) return Refuse<PurchaseCardReply>(NotEnoughInfluenceError);
        AddCard(account, card.Class, 1);
        return new PurchaseCardReply { newInfluence = account.Influence };
    }

    Message Answer(PurchaseDeckMessage msg, Account account)
    {
        DeckProduct deck = DeckProducts().FirstOrDefault(d => d.productID == msg.productID);
        if (deck == null) return Refuse<PurchaseDeckReply>(UnknownProductError);
        if (!Pay(account, deck.price)) return Refuse<PurchaseDeckReply>(NotEnoughInfluenceError);
        AddCard(account, deck.hero, 1);
        foreach (int card in deck.cards) AddCard(account, card, 1);
        return new PurchaseDeckReply { newInfluence = account.Influence };
    }

    // A playset: PlaysetCopies of each normal card of the faction.
    Message Answer(PurchasePlaysetMessage msg, Account account)
    {
        List<ShopCard> cards = ShopCards().Values.Where(c => c.Faction == msg.faction).ToList();
        if (cards.Count == 0) return Refuse<PurchasePlaysetReply>(UnknownProductError);
        if (!Pay(account, PlaysetPrice)) return Refuse<PurchasePlaysetReply>(NotEnoughInfluenceError);
        foreach (ShopCard card in cards) AddCard(account, card.Class, PlaysetCopies);
        return new PurchasePlaysetReply { newInfluence = account.Influence };
    }

    // The vendor buys one card at its price (normal or elite).
    Message Answer(SellCardToVendorMessage msg, Account account)
    {
        bool elite;
        ShopCard card = CardOf(msg.cardId, out elite);
        if (card == null || CountOf(account, msg.cardId) == 0) return Refuse<SellCardToVendorReply>(CardNotOwnedError);
        if (card.Rarity < 0) return Refuse<SellCardToVendorReply>(NotSoldToVendorError);
        AddCard(account, msg.cardId, -1);
        account.Influence += Vendor.GetPrice(card.Rarity, elite);
        return new SellCardToVendorReply();
    }

    // The vendor turns one normal card into its elite version for the elite price of its rarity.
    Message Answer(ConvertToEliteMessage msg, Account account)
    {
        ShopCard card;
        if (!ShopCards().TryGetValue(msg.cardId, out card) || card.Elite == 0 || CountOf(account, msg.cardId) == 0) return Refuse<ConvertToEliteReply>(CardNotOwnedError);
        if (card.Rarity < 0) return Refuse<ConvertToEliteReply>(NotSoldToVendorError);
        if (!Pay(account, ElitePrices[card.Rarity])) return Refuse<ConvertToEliteReply>(NotEnoughInfluenceError);
        AddCard(account, card.Class, -1);
        AddCard(account, card.Elite, 1);
        return new ConvertToEliteReply();
    }

    Message Answer(GetWebStoreUrlMessage msg, Account account)
    {
        return new GetWebStoreUrlReply { url = WebStoreURL + "?user=" + account.UserId + (msg.parameters == null ? "" : string.Concat(msg.parameters.Select(p => "&" + Uri.EscapeDataString(p)))) };
    }

    // ---- codes: vouchers and gift codes, referral codes, the Kickstarter reward ----

    public const string UnknownCodeError = "Unknown code";
    public const string CodeUsedError = "Code already used";
    public const string ReferrerSetError = "Referrer already set";

    public class Voucher
    {
        public int Influence;
        public int Card;
        public string Description;
    }

    // The codes the server knows (gift codes hold a "-"); each account redeems a code once.
    public Dictionary<string, Voucher> Vouchers = new Dictionary<string, Voucher>();
    public int ReferralRewardCard = 3;
    public int KickstarterRewardCard = 4;

    readonly Dictionary<Account, HashSet<string>> redeemed = new Dictionary<Account, HashSet<string>>();
    readonly HashSet<Account> referred = new HashSet<Account>();
    readonly HashSet<Account> kickstarterRewarded = new HashSet<Account>();

    static readonly char[] ReferralSymbols = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ".ToCharArray();

    // Seven symbols of the referral alphabet from the user id.
    public static string ReferralCodeOf(int userId)
    {
        char[] code = new char[7];
        for (int i = 6; i >= 0; i--, userId /= ReferralSymbols.Length) code[i] = ReferralSymbols[userId % ReferralSymbols.Length];
        return new string(code);
    }

    Message Answer(RedeemVoucherMessage msg, Account account)
    {
        Voucher voucher;
        if (msg.voucher == null || !Vouchers.TryGetValue(msg.voucher.ToUpperInvariant(), out voucher)) return Refuse<RedeemVoucherReply>(UnknownCodeError);
        HashSet<string> used;
        if (!redeemed.TryGetValue(account, out used)) redeemed[account] = used = new HashSet<string>();
        if (!used.Add(msg.voucher.ToUpperInvariant())) return Refuse<RedeemVoucherReply>(CodeUsedError);
        account.Influence += voucher.Influence;
        if (voucher.Card != 0) AddCard(account, voucher.Card, 1);
        return new RedeemVoucherReply { description = voucher.Description };
    }

    // Naming another account as the referrer gives a card, once.
    Message Answer(SetReferrerMessage msg, Account account)
    {
        Account referrer = accounts.FirstOrDefault(a => ReferralCodeOf(a.UserId) == msg.referrerCode);
        if (referrer == null || referrer == account) return Refuse<SetReferrerReply>(UnknownCodeError);
        if (!referred.Add(account)) return Refuse<SetReferrerReply>(ReferrerSetError);
        AddCard(account, ReferralRewardCard, 1);
        return new SetReferrerReply { rewardClass = ReferralRewardCard };
    }

    Message Answer(GiveKickstarterRewardMessage msg, Account account)
    {
        if (kickstarterRewarded.Add(account)) AddCard(account, KickstarterRewardCard, 1);
        return new GiveKickstarterRewardReply();
    }
}
