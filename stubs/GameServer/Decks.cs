// Stand-in for the game's server: each account's card pool and decks. A new account owns the cards of
// the starter decks (the client's predefined decks 1-4, CardManager.GetDeck, and one for hero 65, which
// DefaultDeckSelection offers and no predefined deck leads) and no deck until it chooses its starter
// deck; a saved deck must hold only cards of the pool.
using System.Collections.Generic;
using System.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    public const string CardsNotOwnedError = "Deck holds cards not in the card pool";
    public const string NoSuchDeckError = "No such deck";
    public const string DefaultDeckChosenError = "Default deck already chosen";

    // The starter decks by hero: card class, count pairs, 30 cards each as a deck needs (the predefined
    // decks with a second copy of their first single cards; hero 65's: 30 of the cards that decks 50 and
    // 47 hold).
    static readonly Dictionary<int, int[]> StarterDecks = new Dictionary<int, int[]>
    {
        { 62, new[] { 11,2, 15,2, 16,2, 32,2, 33,2, 34,3, 35,2, 36,2, 37,2, 46,2, 48,2, 51,2, 55,1, 58,2, 59,1, 63,1 } },
        { 13, new[] { 7,2, 9,2, 11,2, 12,2, 15,2, 16,2, 31,2, 32,2, 34,2, 36,2, 46,2, 51,2, 55,2, 58,2, 59,1, 63,1 } },
        { 50, new[] { 19,3, 20,2, 22,2, 25,2, 26,2, 27,2, 38,1, 39,2, 40,2, 42,3, 43,1, 45,1, 49,2, 53,2, 57,1, 60,1, 61,1 } },
        { 47, new[] { 19,2, 22,2, 25,2, 26,2, 27,2, 38,1, 39,3, 40,1, 41,2, 42,1, 43,1, 44,2, 45,1, 49,1, 52,2, 53,1, 57,1, 60,1, 61,2 } },
        { 65, new[] { 19,2, 20,2, 22,2, 26,2, 38,2, 39,2, 40,2, 41,1, 42,2, 43,2, 44,2, 45,1, 49,2, 52,2, 57,1, 60,2, 61,1 } },
    };

    public class Collection
    {
        public Dictionary<int, int> Pool = new Dictionary<int, int>();
        public Dictionary<int, DeckData> Decks = new Dictionary<int, DeckData>();
        public bool DefaultDeckChosen;
    }

    readonly Dictionary<Account, Collection> collections = new Dictionary<Account, Collection>();
    int nextDeckId = 1;

    Collection CollectionOf(Account account)
    {
        Collection c;
        if (!collections.TryGetValue(account, out c))
        {
            c = new Collection();
            foreach (var deck in StarterDecks)
            {
                Add(c.Pool, deck.Key, 1);
                for (int i = 0; i < deck.Value.Length; i += 2) Add(c.Pool, deck.Value[i], deck.Value[i + 1]);
            }
            collections[account] = c;
        }
        return c;
    }

    static void Add(Dictionary<int, int> counts, int cardClass, int count)
    {
        int have;
        counts.TryGetValue(cardClass, out have);
        counts[cardClass] = have + count;
    }

    static List<CardCountData> ToList(Dictionary<int, int> counts)
    {
        return counts.Select(kv => new CardCountData(kv.Key, kv.Value)).ToList();
    }

    // The pool and decks of an account (the operators' view), by e-mail or user name.
    public Collection CollectionOf(string emailOrName)
    {
        lock (gate) return CollectionOf(Find(emailOrName));
    }

    Message Answer(GetDecksAndCardPoolMessage msg, Account account)
    {
        Collection c = CollectionOf(account);
        return new GetDecksAndCardPoolReply { cardPool = ToList(c.Pool), decks = c.Decks.Values.ToList() };
    }

    Message Answer(GetUserInfoAndCardsMessage msg, Account account)
    {
        Collection c = CollectionOf(account);
        return new GetUserInfoAndCardsReply
        {
            userInfo = new UserInformation { userId = account.UserId, email = account.Email, username = account.UserName, facebookId = account.FacebookId },
            cardPool = ToList(c.Pool),
            deckList = c.Decks.Values.ToList(),
            isDefaultDeckChosen = c.DefaultDeckChosen,
            tutorialsDone = new List<int>(),
            openRewardCards = new List<RewardCards>(),
        };
    }

    // Keeps the deck in its slot; a deck new to the server gets its id.
    string Store(Collection c, DeckData deck)
    {
        var counts = new Dictionary<int, int>();
        if (deck.heroId >= 0) Add(counts, deck.heroId, 1);
        foreach (CardCountData ccd in deck.cards) Add(counts, ccd.cardClass, ccd.count);
        foreach (var kv in counts)
        {
            int have;
            if (!c.Pool.TryGetValue(kv.Key, out have) || have < kv.Value) return CardsNotOwnedError;
        }
        DeckData held;
        if (c.Decks.TryGetValue(deck.saveSlot, out held)) deck.deckId = held.deckId;
        else if (deck.deckId < 0) deck.deckId = nextDeckId++;
        c.Decks[deck.saveSlot] = deck;
        return null;
    }

    Message Answer(SaveDeckMessage msg, Account account)
    {
        string error = Store(CollectionOf(account), msg.deck);
        if (error != null) return Refuse<SaveDeckReply>(error);
        return new SaveDeckReply { deck = msg.deck };
    }

    Message Answer(DeleteDeckMessage msg, Account account)
    {
        Collection c = CollectionOf(account);
        if (!c.Decks.Remove(msg.deck.saveSlot)) return Refuse<DeleteDeckReply>(NoSuchDeckError);
        return new DeleteDeckReply { deck = msg.deck };
    }

    // A deck the client changed is stored; otherwise the server's copy is the answer.
    Message Answer(SynchroniseDeckMessage msg, Account account)
    {
        Collection c = CollectionOf(account);
        if (msg.modified)
        {
            string error = Store(c, msg.deck);
            if (error != null) return Refuse<SynchroniseDeckReply>(error);
            return new SynchroniseDeckReply { deck = msg.deck };
        }
        DeckData held;
        if (!c.Decks.TryGetValue(msg.deck.saveSlot, out held)) return Refuse<SynchroniseDeckReply>(NoSuchDeckError);
        return new SynchroniseDeckReply { deck = held };
    }

    // The starter deck of that hero goes into the first slot, once.
    Message Answer(ChooseDefaultDeckMessage msg, Account account)
    {
        Collection c = CollectionOf(account);
        int[] cards;
        if (c.DefaultDeckChosen) return Refuse<ChooseDefaultDeckReply>(DefaultDeckChosenError);
        if (!StarterDecks.TryGetValue(msg.heroId, out cards)) return Refuse<ChooseDefaultDeckReply>(NoSuchDeckError);
        var list = new List<CardCountData>();
        for (int i = 0; i < cards.Length; i += 2) list.Add(new CardCountData(cards[i], cards[i + 1]));
        var deck = new DeckData(-1, 0, msg.heroId, list, System.DateTime.UtcNow);
        Store(c, deck);
        c.DefaultDeckChosen = true;
        return new ChooseDefaultDeckReply { deck = deck, cardPool = ToList(c.Pool) };
    }
}
