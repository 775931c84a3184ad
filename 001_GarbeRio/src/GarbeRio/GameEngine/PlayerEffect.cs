using UnityEngine;

namespace GarbeRio.GameEngine {
/// <summary>
/// Effect a card places on a player; the counts give how many cards each hand, deck or discard
/// action moves.
/// </summary>
public class PlayerEffect {
    public enum TYPE {
        ADDITIVE = 1,   // this effect is applied in addition to any Player Card in existence
        REPLACE = 2  // this effect replaces the effect of any existing Player Cards in existence
    }

    public int playerEffectID;
    public TYPE type;
    public int drawCards;
    public int discardCards;
    public int discardFromDeck;
    public int drawDiscardedCards;
    public int removeDiscardedCards;
    public int moveDiscardedCardsToDeck;
    public int shuffleDiscardedCardsToDeck;
    public PlayerVariables pEffect;

    /// <summary>
    /// pEffect must be non-null on the source, since it is copied unconditionally. playerEffectID
    /// is not copied.
    /// </summary>
    public PlayerEffect (PlayerEffect c) {
        pEffect = c.pEffect.MakeCopy();
        drawCards = c.drawCards;
        type = c.type;
        discardCards = c.discardCards;
        discardFromDeck = c.discardFromDeck;
        drawDiscardedCards = c.drawDiscardedCards;
        removeDiscardedCards = c.removeDiscardedCards;
        moveDiscardedCardsToDeck = c.moveDiscardedCardsToDeck;
        shuffleDiscardedCardsToDeck = c.shuffleDiscardedCardsToDeck;
    }

    public PlayerEffect() {}
}

}
