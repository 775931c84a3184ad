/*
 * Stands for an opponent whose cards are not held locally, so it keeps its own hand and deck
 * counters in place of the real piles. The base constructor skips building the deck for this type,
 * and the deck counter starts from the size passed in. DeckSize and HandSize report these
 * counters. The move overrides first adjust the counters, clamping them at zero where a count is
 * taken away, and then mostly hand off to the base logic.
 */
namespace GarbeRio.GameEngine
{
    public class RemotePlayer : Player
    {
        int handCount = 0;
        int deckCount = 0;

        /// <summary>
        /// deckSize seeds the deck counter, because the base deck stays empty.
        /// </summary>
        public RemotePlayer(PLAYER_ID id, Game aGame, PlayController aPlayController, int deckSize) : base(id, aGame, aPlayController)
        {
            deckCount = deckSize;
        }

        public override void AddCardToDeck(Deck.CardInfo cardInfo)
        {
            // Only the counter grows; no card object is added to the deck.
            deckCount++;
            NotifyCardCountChanged();
        }

        public override void AddToGraveyard(Card card)
        {
            base.AddToGraveyard(card);
        }

        public override void MoveCardFromGraveyardToHand()
        {
            // handCount goes up even when the base finds an empty graveyard and moves nothing.
            if (handCount < GameConstants.MAX_HAND_SIZE)
            {
                base.MoveCardFromGraveyardToHand();
                handCount++;
                NotifyCardCountChanged();
            }
        }

        public override void MoveCardFromDeckToHand(bool normalDraw = true)
        {
            if (handCount < GameConstants.MAX_HAND_SIZE && deckCount > 0)
            {
                // If the frequency-transmitter case applies, the base method is called and neither
                // counter changes.
                if (normalDraw && handCount >= 3 && game.TurnNumber > 2)
                {
                    Node[,] nodes = game.Grid.Nodes;
                    for (int i = 0; i < nodes.GetLength(0); i++)
                    {
                        for (int j = 0; j < nodes.GetLength(1); j++)
                        {
                            Node node = nodes[i, j];
                            foreach (NodeEffect effect in node.DynNodeEffects)
                            {
                                if (effect.nodeEffectID == NodeEffect.frequencyTransmitterEffect)
                                {
                                    base.MoveCardFromDeckToHand(normalDraw);
                                    return;
                                }
                            }
                        }
                    }
                }

                // Both counters change before the base draw, even if the local deck has no real
                // card to move.
                handCount++;
                deckCount--;
                base.MoveCardFromDeckToHand(normalDraw);
            }
        }

        public override void RemoveCardFromHand(Card card)
        {
            handCount--;
            if (handCount < 0) handCount = 0;
            base.RemoveCardFromHand(card);
            NotifyCardCountChanged();
        }

        public override void MoveCardFromHandToGraveyard(Card card)
        {
            // The base RemoveCardFromHand is called here, not this class's override, so handCount
            // is not lowered a second time. DiscardFromHand has already subtracted the whole
            // amount.
            base.RemoveCardFromHand(card);
            base.AddToGraveyard(card);
        }

        public override void DiscardFromHand(int howMany)
        {
            // The full requested amount is taken off first and clamped. For example, with
            // handCount 2 and howMany 3 the result is 0, however many cards the base really
            // discards.
            handCount = handCount - howMany;
            if (handCount < 0) handCount = 0;
            base.DiscardFromHand(howMany);
            NotifyCardCountChanged();
        }

        public override void DiscardFromDeck(int howMany)
        {
            deckCount -= howMany;
            if (deckCount < 0) deckCount = 0;
            base.DiscardFromDeck(howMany);
        }

        public override void MoveCardFromDeckToGraveyard()
        {
            if (deckCount > 0)
            {
                deckCount--;
            }
            base.MoveCardFromDeckToGraveyard();
        }

        public override void MoveCardFromGraveyardToDeckShuffle()
        {
            // The counter goes up even when the graveyard is empty and the base moves nothing.
            deckCount++;
            base.MoveCardFromGraveyardToDeckShuffle();
        }

        public override void RemoveCardFromGraveyard(Card card)
        {
            base.RemoveCardFromGraveyard(card);
        }

        public override int DeckSize
        {
            get
            {
                return deckCount;
            }
        }

        public override int HandSize
        {
            get
            {
                return handCount;
            }
        }
    }
}
