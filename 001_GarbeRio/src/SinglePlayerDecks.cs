using System.Collections.Generic;
using GarbeRio.GameEngine;

public static class SinglePlayerDecks
{
	public static List<Deck.CardInfo> GetSingleplayerAIDeck(int deckId, int starRating)
	{
		throw new System.NotImplementedException();
	}
}
