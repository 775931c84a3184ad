using UnityEngine;

/// <summary>
/// One row of the deck list: the deck symbol with the deck's name, card count and matches.
/// </summary>
public class DeckListItem : DeckSymbolBase
{
	public SpriteText deckName;
	public SpriteText deckCards;
	public SpriteText deckMatches;

	public void SetDeckName(string name)
	{
		deckName.Text = name;
	}

	public void SetDeckCards(string cards)
	{
		deckCards.Text = cards;
	}

	public void SetDeckMatches(string matches)
	{
		deckMatches.Text = matches;
	}
}
