/*
 * Serializable records for cards, counts, board coordinates, decks, store products and per-player
 * match data. They are carried as fields inside the messages that MessageSerializer turns into XML
 * and MessageDeserializer reads back. XmlSerializer maps each public field to an element. Every
 * class here therefore keeps a parameterless constructor, explicit or implicit, so the serializer
 * can create it before filling the fields.
 */
using System;
using System.Collections.Generic;

namespace GarbeRio.Extraordinaries.Server
{
    [System.Serializable]
    public class CardData
    {
        public CardData(int id, int cardClass) { this.id = id; this.cardClass = cardClass; }
        /// <summary>
        /// XmlSerializer calls this empty constructor and then sets id and cardClass from the XML.
        /// Without it, building a serializer for any message that holds a CardData throws.
        /// </summary>
        public CardData() {}
        public int id;
        public int cardClass;
    }

    [System.Serializable]
    public class CardCountData
    {
        public CardCountData(int cardClass, int count)
        {
            this.cardClass = cardClass; this.count = count;
        }
        /// <summary>
        /// Needed by XmlSerializer for the same reason as the empty CardData constructor; the
        /// two-argument form is only for code that builds counts directly.
        /// </summary>
        public CardCountData() { }
        public int cardClass;
        public int count;
    }

    [System.Serializable]
    public class CoordinateData
    {
        public CoordinateData(int x, int y)
        {
            this.x = x; this.y = y;
        }
        public CoordinateData() { }
        public int x;
        public int y;
    }

    [System.Serializable]
    public class DeckData
    {
        /// <summary>
        /// Stores the given cards list itself rather than a copy, so later changes the caller makes
        /// to that list also show in this deck.
        /// </summary>
        public DeckData(int deckId, int saveSlot, int heroId, List<CardCountData> cards, DateTime lastEdited)
        {
            this.deckId = deckId; this.saveSlot = saveSlot; this.cards = cards; this.heroId = heroId; this.lastEdited = lastEdited;
        }
        public DeckData() { }
        public int deckId;
        public int saveSlot;
        public int heroId;
        public List<CardCountData> cards;
        public DateTime lastEdited;
    }

    [System.Serializable]
    public class DeckProduct
    {
        public int price;
        public string productID;
        public int productIDKey;
        public string description;
        public int descriptionKey;
        public int hero;
        public List<int> cards;
        /// <summary>
        /// Marked Obsolete, so any code that reads or writes deckId gets a compiler warning; the
        /// field is still public and still part of the class.
        /// </summary>
        [Obsolete]
        public int deckId;
    }

    [System.Serializable]
    public class BoosterProduct
    {
        public int price;
        public int rare;
        public int uncommon;
        public int common;
        public int neutral;
        public int randomNeutralChance;  // out of 100
        public int newCommonChance;  // out of 100
        public int newUnCommonChance;  // out of 100
        public int newRareChance;  // out of 100
        /// <summary>
        /// Unlike the percentage fields above, the elite chance is kept as two ints, a numerator
        /// and a denominator; this class only stores them and does no division.
        /// </summary>
        public int eliteChanceNumerator;
        public int eliteChanceDenominator;
        public string productID;
        public string name;
        public string alliance;
    }

    [System.Serializable]
    public class CardProduct
    {
        public int cardClass;
        public int price;
    }

    [System.Serializable]
    public class InfluenceProduct
    {
        public int amount;
        public int bonus;
        public string color;
        /// <summary>
        /// Price is a decimal here, while the deck, booster and card products use int prices.
        /// </summary>
        public decimal price;
        public string additionalInfo;
        public string productID;
    }

    /// <summary>
    /// InitPlayerReply carries these as its playerData array and also has its own top-level
    /// ratingChange and rankChange fields with the same names.
    /// </summary>
    [System.Serializable]
    public class InitPlayerData
    {
        public string name;
        public int heroClass;
        public int deckSize;
        public int level;
        public int wins;
        public int losses;
        public int rating;
        public int ratingChangeIfWon;
        public int ratingChangeIfLost;
        public int rank;
        public int rankChangeIfWon;
        public int rankChangeIfLost;
    }

    /// <summary>
    /// Travels under the name GarbeRio.Extraordinaries.Server.IllegalActionReply, which deserialize
    /// resolves with Type.GetType.
    /// </summary>
    [System.Serializable]
    public class IllegalActionReply : GenericServer.GameReplyMessage {
    }
}
