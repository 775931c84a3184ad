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

    public void InitializeCards(List<CardCountData> cardPool, List<DeckData> decks)
    {
        throw new System.NotImplementedException();
    }

    public Card GetCard(int cardClass)
    {
        throw new System.NotImplementedException();
    }

    public Dictionary<int, int> GetCardPool()
    {
        throw new System.NotImplementedException();
    }

    public void AddCardToPool(int cardClass)
    {
        throw new System.NotImplementedException();
    }

    public void IncrementCountInPoolFor(int cardClass)
    {
        throw new System.NotImplementedException();
    }

    public DeckData GetDeck(int saveSlot)
    {
        throw new System.NotImplementedException();
    }

    public DeckData GetOrCreateDeck(int saveSlot)
    {
        throw new System.NotImplementedException();
    }

    public List<DeckData> GetDeckList()
    {
        throw new System.NotImplementedException();
    }

    public bool IsDeckModified(int saveSlot)
    {
        throw new System.NotImplementedException();
    }

    public bool IsDeckValidForPlaying(int saveSlot)
    {
        throw new System.NotImplementedException();
    }

    public bool IsDeckChanged(DeckData deck)
    {
        throw new System.NotImplementedException();
    }

    public void SaveSynchronisedDeck(DeckData deck)
    {
        throw new System.NotImplementedException();
    }

    public void SaveDeckLocally(DeckData deck)
    {
        throw new System.NotImplementedException();
    }

    public void DeleteDeckLocally(int saveSlot)
    {
        throw new System.NotImplementedException();
    }

    public bool UploadDeck(DelegateResult del, int saveSlot)
    {
        throw new System.NotImplementedException();
    }

    public GameConstants.Faction FactionPair(GameConstants.Faction faction)
    {
        throw new System.NotImplementedException();
    }

    public bool IsTypeOfCard(int cardClass, CardType cardType)
    {
        throw new System.NotImplementedException();
    }

    public CardType GetCardType(Card card)
    {
        throw new System.NotImplementedException();
    }
}
