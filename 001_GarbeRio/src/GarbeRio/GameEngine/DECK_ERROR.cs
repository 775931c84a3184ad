/*
 * Deck error kinds; NONE is value 0, so it is the default.
 */
namespace GarbeRio.GameEngine
{
	public enum DECK_ERROR
	{
		NONE,
		NOT_ENOUGH_CARDS,
		TOO_MANY_CARDS
	}
}
