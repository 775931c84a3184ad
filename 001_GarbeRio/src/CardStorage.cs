using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;

/// <summary>
/// In-memory cache of the owned card pool and the decks, with tracking of the changed decks and
/// their upload to the server.
/// </summary>
public class CardStorage
{
    public enum CardType
    {
        Creature,
        Spell,
        Hero,
        AllExceptHero,
        All
    }

    private static CardStorage _instance;

    public static CardStorage Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CardStorage();
            }
            return _instance;
        }
    }

    // The pool by card class, the decks by save slot, and the decks as the server last held them.
    private Dictionary<int, int> cardPool = new Dictionary<int, int>();
    private Dictionary<int, DeckData> decks = new Dictionary<int, DeckData>();
    private Dictionary<int, DeckData> synchronisedDecks = new Dictionary<int, DeckData>();

    /// <summary>
    /// Starts from what this device stored for the account, until the server's pool and decks
    /// arrive through InitializeCards.
    /// </summary>
    private CardStorage()
    {
        List<CardCountData> storedPool = SaveManager.LoadCardPool();
        if (storedPool != null)
        {
            SetPool(storedPool);
        }
        List<DeckData> storedDecks = SaveManager.LoadAllDecks();
        if (storedDecks != null)
        {
            foreach (DeckData deck in storedDecks)
            {
                decks[deck.saveSlot] = deck;
            }
        }
    }

    /// <summary>
    /// Takes the server's pool and decks. A deck this device edited after the server's copy was
    /// saved is kept, and so is one never uploaded, so that they go up at the next synchronisation.
    /// </summary>
    public void InitializeCards(List<CardCountData> cardPool, List<DeckData> decks)
    {
        SetPool(cardPool);
        SaveManager.SaveCardPool(cardPool);

        Dictionary<int, DeckData> local = this.decks;
        this.decks = new Dictionary<int, DeckData>();
        synchronisedDecks.Clear();
        foreach (DeckData deck in decks)
        {
            synchronisedDecks[deck.saveSlot] = CopyOf(deck);
            this.decks[deck.saveSlot] = deck;
        }
        foreach (DeckData deck in local.Values)
        {
            DeckData server;
            if (synchronisedDecks.TryGetValue(deck.saveSlot, out server) ? deck.lastEdited > server.lastEdited : deck.deckId < 0)
            {
                this.decks[deck.saveSlot] = deck;
            }
            else if (server == null)
            {
                SaveManager.DeleteDeck(deck.saveSlot);
            }
        }
        SaveManager.SaveDecks(new List<DeckData>(this.decks.Values));
    }

    private void SetPool(List<CardCountData> pool)
    {
        cardPool.Clear();
        foreach (CardCountData ccd in pool)
        {
            int count;
            cardPool.TryGetValue(ccd.cardClass, out count);
            cardPool[ccd.cardClass] = count + ccd.count;
        }
    }

    private void SavePool()
    {
        List<CardCountData> pool = new List<CardCountData>();
        foreach (KeyValuePair<int, int> kvp in cardPool)
        {
            pool.Add(new CardCountData(kvp.Key, kvp.Value));
        }
        SaveManager.SaveCardPool(pool);
    }

    /// <summary>
    /// The reference card of that class, or null for a class no card has (a deck without hero).
    /// </summary>
    public Card GetCard(int cardClass)
    {
        if (cardClass < 0)
        {
            return null;
        }
        return CardManager.GetReferenceCard(cardClass);
    }

    /// <summary>
    /// A copy: the editor lists change the dictionary they are given.
    /// </summary>
    public Dictionary<int, int> GetCardPool()
    {
        return new Dictionary<int, int>(cardPool);
    }

    public void AddCardToPool(int cardClass)
    {
        IncrementCountInPoolFor(cardClass);
    }

    public void IncrementCountInPoolFor(int cardClass)
    {
        int count;
        cardPool.TryGetValue(cardClass, out count);
        cardPool[cardClass] = count + 1;
        SavePool();
    }

    public DeckData GetDeck(int saveSlot)
    {
        DeckData deck;
        decks.TryGetValue(saveSlot, out deck);
        return deck;
    }

    /// <summary>
    /// A copy for the editor to change, so that IsDeckChanged can compare it with the stored deck.
    /// A free slot gives a new deck without hero.
    /// </summary>
    public DeckData GetOrCreateDeck(int saveSlot)
    {
        DeckData deck = GetDeck(saveSlot);
        if (deck == null)
        {
            return new DeckData(-1, saveSlot, -1, new List<CardCountData>(), System.DateTime.Now);
        }
        return CopyOf(deck);
    }

    public List<DeckData> GetDeckList()
    {
        List<DeckData> list = new List<DeckData>(decks.Values);
        list.Sort((x, y) => x.saveSlot - y.saveSlot);
        return list;
    }

    /// <summary>
    /// True while the deck differs from the server's copy, or the server has none.
    /// </summary>
    public bool IsDeckModified(int saveSlot)
    {
        DeckData deck = GetDeck(saveSlot);
        DeckData server;
        if (!synchronisedDecks.TryGetValue(saveSlot, out server))
        {
            return deck != null;
        }
        return deck == null || !SameCards(deck, server);
    }

    public bool IsDeckValidForPlaying(int saveSlot)
    {
        DeckData deckData = GetDeck(saveSlot);
        if (deckData == null || deckData.heroId < 0)
        {
            return false;
        }
        Deck deck = new Deck();
        foreach (CardCountData ccd in deckData.cards)
        {
            for (int i = 0; i < ccd.count; i++)
            {
                deck.cards.Add(GetCard(ccd.cardClass));
            }
        }
        return deck.checkRestrictions() == DECK_ERROR.NONE;
    }

    /// <summary>
    /// Compares the deck with the one stored in its slot; a deck for a free slot has changed once
    /// it holds a hero or cards.
    /// </summary>
    public bool IsDeckChanged(DeckData deck)
    {
        DeckData stored = GetDeck(deck.saveSlot);
        if (stored == null)
        {
            return deck.heroId >= 0 || deck.cards.Count > 0;
        }
        return !SameCards(deck, stored);
    }

    /// <summary>
    /// The server's copy after a save or synchronisation: it may carry a new deck id.
    /// </summary>
    public void SaveSynchronisedDeck(DeckData deck)
    {
        synchronisedDecks[deck.saveSlot] = CopyOf(deck);
        decks[deck.saveSlot] = deck;
        SaveManager.SaveDeck(deck);
    }

    public void SaveDeckLocally(DeckData deck)
    {
        DeckData copy = CopyOf(deck);
        copy.lastEdited = System.DateTime.Now;
        decks[deck.saveSlot] = copy;
        SaveManager.SaveDeck(copy);
    }

    public void DeleteDeckLocally(int saveSlot)
    {
        decks.Remove(saveSlot);
        SaveManager.DeleteDeck(saveSlot);
    }

    /// <summary>
    /// Sends the slot's deck to the server, or its deletion when the deck is gone locally but the
    /// server holds it. False when there is nothing to send; otherwise del gets the error (null on
    /// success) once the server answered.
    /// </summary>
    public bool UploadDeck(DelegateResult del, int saveSlot)
    {
        DeckData deck = GetDeck(saveSlot);
        DeckData server;
        synchronisedDecks.TryGetValue(saveSlot, out server);
        if (deck != null && IsDeckModified(saveSlot))
        {
            MessageCreator._SaveDeck(delegate(string error, DeckData saved)
            {
                if (error == null)
                {
                    SaveSynchronisedDeck(saved);
                }
                del(error);
            }, deck);
            return true;
        }
        if (deck == null && server != null)
        {
            MessageCreator._DeleteDeck(delegate(string error, DeckData deleted)
            {
                if (error == null)
                {
                    synchronisedDecks.Remove(saveSlot);
                }
                del(error);
            }, server);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The six factions form a ring, each one's pair being the next: ALCHEMISTS, UBERMEN, MYSTICS,
    /// COVENANT, OSIRIS, DRAGON. A faction and its pair are what the pool shows together, as the
    /// hybrid heroes join them (PRIMAL: ALCHEMISTS and UBERMEN, DOMINION: MYSTICS and COVENANT,
    /// NETHER: OSIRIS and DRAGON); a hybrid's pair is its first faction.
    /// </summary>
    public GameConstants.Faction FactionPair(GameConstants.Faction faction)
    {
        switch (faction)
        {
            case GameConstants.Faction.ALCHEMISTS:
                return GameConstants.Faction.UBERMEN;
            case GameConstants.Faction.UBERMEN:
                return GameConstants.Faction.MYSTICS;
            case GameConstants.Faction.MYSTICS:
                return GameConstants.Faction.COVENANT;
            case GameConstants.Faction.COVENANT:
                return GameConstants.Faction.OSIRIS;
            case GameConstants.Faction.OSIRIS:
                return GameConstants.Faction.DRAGON;
            case GameConstants.Faction.DOMINION:
                return GameConstants.Faction.MYSTICS;
            case GameConstants.Faction.NETHER:
                return GameConstants.Faction.OSIRIS;
            default:
                return GameConstants.Faction.ALCHEMISTS;
        }
    }

    public bool IsTypeOfCard(int cardClass, CardType cardType)
    {
        CardType type = GetCardType(GetCard(cardClass));
        return cardType == CardType.All || type == cardType || (cardType == CardType.AllExceptHero && type != CardType.Hero);
    }

    public CardType GetCardType(Card card)
    {
        if (card is Hero)
        {
            return CardType.Hero;
        }
        if (card is Creature)
        {
            return CardType.Creature;
        }
        return CardType.Spell;
    }

    private static DeckData CopyOf(DeckData deck)
    {
        List<CardCountData> cards = new List<CardCountData>();
        foreach (CardCountData ccd in deck.cards)
        {
            cards.Add(new CardCountData(ccd.cardClass, ccd.count));
        }
        return new DeckData(deck.deckId, deck.saveSlot, deck.heroId, cards, deck.lastEdited);
    }

    private static bool SameCards(DeckData a, DeckData b)
    {
        if (a.heroId != b.heroId)
        {
            return false;
        }
        Dictionary<int, int> counts = new Dictionary<int, int>();
        foreach (CardCountData ccd in a.cards)
        {
            int count;
            counts.TryGetValue(ccd.cardClass, out count);
            counts[ccd.cardClass] = count + ccd.count;
        }
        foreach (CardCountData ccd in b.cards)
        {
            int count;
            counts.TryGetValue(ccd.cardClass, out count);
            counts[ccd.cardClass] = count - ccd.count;
        }
        foreach (int count in counts.Values)
        {
            if (count != 0)
            {
                return false;
            }
        }
        return true;
    }
}
