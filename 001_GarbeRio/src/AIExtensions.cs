using System.Threading;
using GarbeRio.GameEngine;

public static class AIExtensions
{
	/// <summary>
	/// False on the AI's search thread (named "AI" by AIOpponent), so the game copies it
	/// simulates raise no events to the UI.
	/// </summary>
	public static bool OkToFireEvents()
	{
		return Thread.CurrentThread.Name != "AI";
	}

	/// <summary>
	/// 50 when all toDraw cards fit in the hand and the deck, scaled down by the part that would
	/// be lost, and 0 when none of them would be drawn.
	/// </summary>
	public static int GetPriorityForCardDrawing(int toDraw, int handSize, int deckSize)
	{
		int drawn = System.Math.Min(toDraw, System.Math.Min(deckSize, GameConstants.MAX_HAND_SIZE - handSize));
		if (drawn <= 0)
		{
			return 0;
		}

		return 50 * drawn / toDraw;
	}
}
