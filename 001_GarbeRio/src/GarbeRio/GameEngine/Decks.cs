using System;
using System.Collections.Generic;
using System.Linq;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine
{
	public class Deck {

		public struct CardInfo{
			/// <summary>
			/// The card class.
			/// </summary>
			public int CardClass;
			/// <summary>
			/// The card ID.
			/// </summary>
			public int CardID;

			public CardInfo(int cClass, int id)
			{
				CardClass = cClass;
				CardID = id;
			}
			public CardInfo(int cClass)
			{
				CardClass = cClass;
				CardID = 0;
			}
		}

		public bool AI_COPY = false;

		public List<Card> cards = new List<Card>() ;

		/// <summary>
		/// Initializes a new instance of the <see cref="GarbeRio.GameEngine.Deck"/> class.
		/// </summary>
		public Deck ()
		{
		}

		/// <summary>
		/// Every card is rebuilt through CardManager from its class and ID for the given player, so
		/// no card object is shared with the source deck.
		/// </summary>
		public Deck(Deck copy, Game game, Player.PLAYER_ID playerID, bool AI_copy)
		{
			AI_COPY = AI_copy;
			foreach(Card c in copy.cards)
			{
				cards.Add(CardManager.GetCopyOfCard(game,c.CardClass,c.CardID,playerID, AI_copy));
			}
		}

		/// <summary>
		/// Returns a shuffled deck based on 'deck'
		/// </summary>
		public static Deck Shuffle(Deck deck)
		{
			Deck newDeck = new Deck ();
			newDeck.cards = new List<Card> (deck.cards);

			newDeck.Shuffle ();
			return newDeck;
		}

		/// <summary>
		/// Shuffles this deck
		/// </summary>
		public void Shuffle()
		{
			// Picks a random remaining card each step until the list is empty; an empty deck stays
			// empty.
			List<Card> newList = new List<Card> ();
			while (cards.Count > 0) 
			{
				int index = JalririaRandom.Range (0, cards.Count);
				newList.Add (cards [index]);
				cards.RemoveAt (index);
			}
			cards = newList;
		}
		/// <summary>
		/// Add card at the beginning of the deck
		/// </summary>
		/// <param name="card">Card.</param>
		public void Add(Card card)
		{
			cards.Insert(0,card);
		}
		/// <summary>
		/// Remove the specified card.
		/// </summary>
		/// <param name="card">Card.</param>
		public void Remove(Card card)
		{
			cards.Remove(card);
		}

		/// <summary>
		/// Find the card with specified ID.
		/// </summary>
		/// <returns>The card.</returns>
		/// <param name="cardID">Card ID.</param>
		public Card Find(int cardID)
		{
			// Returns the first card with that ID, or null if none.
			foreach(Card c in cards)
			{
				if(c.CardID == cardID)
					return c;
			}
			return null;
		}

		public void Clear()
		{
			cards.Clear();
		}

		/// <summary>
		/// Checks the restrictions.
		/// </summary>
		/// <returns>The restrictions.</returns>
		public DECK_ERROR checkRestrictions()
		{
			// Decks under 30 cards are rejected.
			if(cards.Count < GameConstants.MIN_NUMBER_OF_CARDS_IN_DECK)
				return DECK_ERROR.NOT_ENOUGH_CARDS;
			if(cards.Count > GameConstants.MAX_NUMBER_OF_CARDS_IN_DECK)
				return DECK_ERROR.TOO_MANY_CARDS;

			return DECK_ERROR.NONE;
		}

		public int CountUnits()
		{
			int num =0;
			foreach(Card c in cards)
			{
				if(c is Creature)
					num++;
			}
			return num;
		}




	}

	public class PlayDeck : Deck
	{
		public PlayDeck()
		{

		}

	}
	public class TrashDeck : Deck
	{
		public TrashDeck()
		{			
		}
	}
}
