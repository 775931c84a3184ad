using System.Collections.Generic;
using GarbeRio.GameEngine;

/// <summary>
/// The decks the AI plays in the campaign. The deck id is the card class of the hero that leads
/// the deck.
/// </summary>
public static class SinglePlayerDecks
{
	/// <summary>
	/// Each star above one makes this many more of the deck's cards elite.
	/// </summary>
	private const int ELITE_CARDS_PER_STAR = 3;

	// Pairs of card class and count, as in CardManager.GetDeck.
	private static Dictionary<int, int[]> decks = new Dictionary<int, int[]>
	{
		{ 62, new int[] { 11,2, 15,2, 16,2, 32,3, 33,2, 34,3, 35,2, 36,2, 37,2, 46,1, 48,2, 51,2, 55,2, 58,2, 59,1, 63,2 } },
		{ 13, new int[] { 7,3, 9,2, 11,2, 12,3, 15,2, 16,2, 31,3, 32,2, 34,2, 36,2, 46,2, 51,1, 55,1, 58,1, 59,2, 63,2 } },
		{ 50, new int[] { 19,3, 20,2, 22,2, 25,2, 26,2, 27,1, 38,1, 39,2, 40,2, 42,3, 43,2, 45,2, 49,2, 53,2, 57,1, 60,1, 61,1 } },
		{ 47, new int[] { 19,2, 22,2, 25,2, 26,2, 27,1, 38,1, 39,3, 40,2, 41,2, 42,1, 43,1, 44,2, 45,1, 49,2, 52,2, 53,1, 57,1, 60,1, 61,2 } },
		{ 191, new int[] { 183,3, 184,2, 185,2, 186,1, 187,2, 188,1, 189,2, 190,1, 193,3, 194,2, 195,1, 3,3, 14,3, 31,2, 38,2 } },
		{ 192, new int[] { 183,2, 184,2, 185,2, 187,2, 189,2, 193,2, 194,3, 195,2, 4,3, 74,3, 90,3, 91,2, 24,2, 66,2 } }
	};

	/// <summary>
	/// The deck from its table, with the first (starRating - 1) * ELITE_CARDS_PER_STAR cards made
	/// elite. An unknown deck id throws KeyNotFoundException.
	/// </summary>
	public static List<Deck.CardInfo> GetSingleplayerAIDeck(int deckId, int starRating)
	{
		List<Deck.CardInfo> retVal = new List<Deck.CardInfo>();
		int[] list = decks[deckId];
		int eliteCards = (starRating - 1) * ELITE_CARDS_PER_STAR;

		for (int i = 0; i < list.Length; i += 2)
		{
			for (int n = 0; n < list[i + 1]; n++)
			{
				int cardClass = retVal.Count < eliteCards ? CardManager.EliteVersionOf(list[i]) : list[i];
				retVal.Add(new Deck.CardInfo(cardClass));
			}
		}

		return retVal;
	}
}
