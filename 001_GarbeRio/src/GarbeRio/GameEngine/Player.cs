/*
 * Holds one player's three card piles (deck, hand and graveyard), the hero card and the stats, and
 * moves cards between the piles as play requires. Each move updates the piles and then raises the
 * matching events, but only when AIExtensions.OkToFireEvents() returns true. Moves into the
 * graveyard from the deck, and the discards from the hand, also relay a discard-pile trigger to
 * every card on the grid. ApplyPlayerEffect changes the stats and then asks the PlayController to
 * carry out any card movements the effect lists. Lookups such as the stronghold and the list of
 * all owned cards read the shared Game grid.
 */
using System;
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    public class Player
    {
        /// <summary>
        /// Only the copy constructor sets this to anything other than false.
        /// </summary>
        public bool AI_COPY = false;

        public enum PLAYER_ID
        {
            P1 = 1,
            P2,
        }

        /// <summary>
        /// Index 0 of each pile's card list is treated as the top card: draws, top-of-graveyard
        /// lookups and the owner checks in the discard loops all read index 0.
        /// </summary>
        protected Deck deck;
        private Deck handCards;
        private Deck graveyard;

        protected Hero heroCard;

        protected Game game;
        protected PlayController playController;

        protected PLAYER_ID playerID;

        protected PlayerStats data;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be invoked with no subscribers and
        /// needs no null check.
        /// </summary>
        public event Action<PLAYER_ID, Card> CardRemovedFromHandEvent = delegate { };
        public event Action<PLAYER_ID, Card> DrewCardFromDeckEvent = delegate { };
        public event Action<PLAYER_ID, Card> CardAddedToGraveyardEvent = delegate { };
        public event Action<PLAYER_ID, Card> CardRemovedFromGraveyardEvent = delegate { };
        public event Action CardCountChanged = delegate { };
        public event Action<PLAYER_ID> DiscardPileUpdated = delegate { };

        protected Player()
        {
            deck = new Deck();
            handCards = new Deck();
            graveyard = new Deck();
        }

        public Player(PLAYER_ID id, Game aGame, PlayController aPlayController)
        {
            deck = new Deck();
            handCards = new Deck();
            graveyard = new Deck();
            playerID = id;

            // The stats object is given a reference back to this player.
            data = new PlayerStats(0, 0, this);
            game = aGame;
            playController = aPlayController;

            // The check is against the runtime type, so a RemotePlayer leaves this constructor
            // here with empty piles and no hero card, and keeps its own counts instead.
            if (this.GetType() == typeof(RemotePlayer))
            {
                return;
            }

            List<Deck.CardInfo> cards = new List<Deck.CardInfo>();

            // The bounds 1 and 5 for game.Randomizer pick which prebuilt deck CardManager returns;
            // the hero class comes back through the out parameter.
            var deckIndex = game.Randomizer.Next(1, 5);
            int cardClass;
            cards = CardManager.GetDeck(deckIndex, out cardClass);
            SetHeroCardWithClass(cardClass);
            InitDeck(cards);
        }

        // Constructor for making AI copies
        public Player(Player player, Game game, PlayController playController, bool AI_copy)
        {
            // The three piles are then replaced by copies of the source player's piles, made for
            // the given game.
            deck = new Deck();
            handCards = new Deck();
            graveyard = new Deck();

            AI_COPY = AI_copy;
            this.deck = new Deck(player.deck, game, player.PlayerID, true);
            this.handCards = new Deck(player.handCards, game, player.PlayerID, true);
            this.graveyard = new Deck(player.graveyard, game, player.PlayerID, true);

            // The copied hero is bound to the new game so that its lookups go to that game and not
            // the source one.
            this.heroCard = new Hero(player.heroCard, true);
            this.heroCard.Game = game;

            this.game = game;
            this.playController = playController;

            this.playerID = player.playerID;

            this.data = player.data.MakeAICopy(player);

            // Reading the Stronghold property fills the cache by scanning the copy's own game
            // grid.
            this.stronghold = this.Stronghold as Stronghold;
        }

        public virtual void MoveCardFromDeckToHand(bool normalDraw)
        {
            // A normal draw is skipped once the hand already holds 3 or more cards after turn 2,
            // if any node on the grid carries the frequency-transmitter effect. In that case the
            // method returns early, so no count-changed notification is sent.
            if (normalDraw && handCards.cards.Count >= 3 && game.TurnNumber > 2)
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
                                return;
                            }
                        }
                    }
                }
            }

            Card card = null;

            // The top card is drawn only if the deck is not empty and the hand is below
            // MAX_HAND_SIZE. Otherwise nothing moves, but the count notification below still
            // fires.
            if (deck.cards.Count > 0 && handCards.cards.Count < GameConstants.MAX_HAND_SIZE)
            {
                card = deck.cards[0];
                deck.cards.RemoveAt(0);
                handCards.Add(card);
                if (AIExtensions.OkToFireEvents() == true) DrewCardFromDeckEvent(playerID, card);
            }
            NotifyCardCountChanged();
        }

        public virtual void MoveCardFromDeckToGraveyard()
        {
            // The top card is milled only if this player is its original owner; a card from
            // another player sitting on top blocks the move.
            if (deck.cards.Count > 0 && playerID == deck.cards[0].OriginalOwner)
            {
                MoveCardFromDeckToGraveyard(deck.cards[0]);
            }
            NotifyCardCountChanged();
        }

        public virtual void MoveCardFromDeckToGraveyard(Card card)
        {
            if (deck.cards.Contains(card))
            {
                card.AddedToGraveyard();
                deck.cards.Remove(card);
                graveyard.Add(card);
                if (AIExtensions.OkToFireEvents() == true)
                {
                    CardAddedToGraveyardEvent(playerID, card);
                    CardCountChanged();
                }

                // The trigger follows the card's current Owner, not this player's ID: a P1-owned
                // card always sends MY_DISCARD_PILE. It is relayed even when events are
                // suppressed.
                GameConstants.Trigger trig = card.Owner == PLAYER_ID.P1 ? GameConstants.Trigger.MY_DISCARD_PILE : GameConstants.Trigger.ENEMY_DISCARD_PILE;
                game.Grid.RelayTriggerToAllCards(trig);
            }
        }

        /// <summary>
        /// Unlike the deck-to-graveyard move, this method relays no discard-pile trigger.
        /// DiscardFromHand relays that trigger itself after each card.
        /// </summary>
        public virtual void MoveCardFromHandToGraveyard(Card card)
        {
            if (handCards.cards.Contains(card))
            {
                card.AddedToGraveyard();
                handCards.cards.Remove(card);
                graveyard.Add(card);
                if (AIExtensions.OkToFireEvents() == true)
                {
                    CardRemovedFromHandEvent(playerID, card);
                    CardAddedToGraveyardEvent(playerID, card);
                    CardCountChanged();
                }
            }
        }

        public virtual void MoveCardFromGraveyardToDeck()
        {
            if (graveyard.cards.Count > 0)
            {
                MoveCardFromGraveyardToDeck(graveyard.cards[0]);
            }
        }

        public virtual void MoveCardFromGraveyardToDeck(Card card)
        {
            if (graveyard.cards.Contains(card))
            {
                card.Revived();
                graveyard.cards.Remove(card);
                deck.Add(card);
                if (AIExtensions.OkToFireEvents() == true)
                {
                    CardRemovedFromGraveyardEvent(playerID, card);
                    CardCountChanged();
                }
            }
        }

        public virtual void MoveCardFromGraveyardToDeckShuffle()
        {
            if (graveyard.cards.Count > 0)
            {
                MoveCardFromGraveyardToDeckShuffle(graveyard.cards[0]);
            }
        }

        public virtual void MoveCardFromGraveyardToDeckShuffle(Card card)
        {
            if (graveyard.cards.Contains(card))
            {
                card.Revived();
                graveyard.cards.Remove(card);
                // The card object taken from the graveyard is not the one placed in the deck. A
                // fresh copy with the same class and ID, owned by this player, is inserted at the
                // random position.
                int position = JalririaRandom.Range(0, deck.cards.Count);
                deck.cards.Insert(position, CardManager.GetCopyOfCard(game, card.CardClass, card.CardID, this.playerID));
                if (AIExtensions.OkToFireEvents() == true)
                {
                    CardRemovedFromGraveyardEvent(playerID, card);
                    CardCountChanged();
                }
            }
        }

        public virtual void MoveCardFromGraveyardToHand()
        {
            if (graveyard.cards.Count > 0)
            {
                MoveCardFromGraveyardToHand(graveyard.cards[0]);
            }
        }

        public virtual void MoveCardFromGraveyardToHand(Card card)
        {
            if (graveyard.cards.Contains(card) && handCards.cards.Count < GameConstants.MAX_HAND_SIZE)
            {
                card.Revived();
                graveyard.cards.Remove(card);

                // The hand receives the reset card, so the draw event reports that card while the
                // graveyard-removal event reports the card that was taken out.
                Card copy = card.ResetCardToOriginalState();
                handCards.Add(copy);

                if (AIExtensions.OkToFireEvents() == true)
                {
                    DrewCardFromDeckEvent(playerID, copy);
                    CardRemovedFromGraveyardEvent(playerID, card);
                    CardCountChanged();
                }
            }
        }

        public virtual void DiscardFromHand(int howMany)
        {
            // The card discarded each pass is chosen at random, but the loop keeps going only
            // while the card at index 0 of the hand is originally this player's. If an
            // out-of-range index leaves the card null, the loop stops.
            while (howMany > 0 && (handCards.cards.Count > 0 && playerID == handCards.cards[0].OriginalOwner))
            {
                var index = game.Randomizer.Next(0, handCards.cards.Count);
                Card card = null;
                try { card = handCards.cards[index]; }
                catch { }
                if (card == null) break;
                // This call goes through the virtual method, so a subclass override of
                // MoveCardFromHandToGraveyard runs for each discarded card.
                MoveCardFromHandToGraveyard(card);
                howMany--;

                GameConstants.Trigger trig = playerID == PLAYER_ID.P1 ? GameConstants.Trigger.MY_DISCARD_PILE : GameConstants.Trigger.ENEMY_DISCARD_PILE;
                game.Grid.RelayTriggerToAllCards(trig);
            }
            NotifyCardCountChanged();
        }

        public virtual void DiscardFromDeck(int howMany)
        {
            // This loop works the same way as DiscardFromHand, but for the deck. It relays no
            // trigger itself, because MoveCardFromDeckToGraveyard(Card) already relays one for
            // each card it moves.
            while (howMany > 0 && (deck.cards.Count > 0 && playerID == deck.cards[0].OriginalOwner))
            {
                var index = game.Randomizer.Next(0, deck.cards.Count);
                Card card = null;
                try { card = deck.cards[index]; }
                catch { }
                if (card == null) break;
                MoveCardFromDeckToGraveyard(card);
                howMany--;
            }
            NotifyCardCountChanged();
        }

        public void NotifyCardCountChanged()
        {
            if (AIExtensions.OkToFireEvents() == true)
            {
                CardCountChanged();
            }
        }

        public void NotifyCardRemovedFromGraveyard(PLAYER_ID playerID, Card card)
        {
            if (AIExtensions.OkToFireEvents() == true)
            {
                CardRemovedFromGraveyardEvent(playerID, card);
            }
        }

        public void NotifyDiscardPileUpdated(PLAYER_ID playerID)
        {
            if (AIExtensions.OkToFireEvents() == true)
            {
                DiscardPileUpdated(playerID);
            }
        }

        public void InitDeck(List<Deck.CardInfo> cards)
        {
            deck.Clear();
            // Card IDs are numbered in sequence from a per-player base. For example, three cards
            // for P2 get the IDs 30000, 30001 and 30002, and any CardID in the incoming CardInfo
            // is ignored. The deck is then shuffled.
            int cardID = playerID == PLAYER_ID.P1 ? 10000 : 30000;
            foreach (Deck.CardInfo cardInfo in cards)
            {
                deck.Add(CardManager.GetCopyOfCard(game, cardInfo.CardClass, cardID, playerID));
                cardID++;
            }
            deck.Shuffle();
        }

        public void InitDeckWithoutShuffle(List<Deck.CardInfo> cards)
        {
            deck.Clear();
            // This uses the same ID numbering as InitDeck but keeps the list order, so the first
            // CardInfo ends up at index 0 and is drawn first.
            int cardID = playerID == PLAYER_ID.P1 ? 10000 : 30000;
            foreach (Deck.CardInfo cardInfo in cards)
            {
                deck.Add(CardManager.GetCopyOfCard(game, cardInfo.CardClass, cardID, playerID));
                cardID++;
            }
        }

        public void AddCardsToDeck(List<Deck.CardInfo> cards)
        {
            foreach (Deck.CardInfo cardInfo in cards)
            {
                // Unlike InitDeck, this method keeps the CardID from each CardInfo and adds the
                // cards at the position Deck.Add chooses, with no shuffle.
                deck.Add(CardManager.GetCopyOfCard(game, cardInfo.CardClass, cardInfo.CardID, playerID));
            }

            if (AIExtensions.OkToFireEvents() == true)
                CardCountChanged();
        }

        public void AddCardToGraveyard(Card card)
        {
            // A null card is ignored without raising any event. Otherwise the card goes in reset,
            // and the trigger follows the reset card's Owner.
            if (card == null) return;
            card = card.ResetCardToOriginalState();
            graveyard.Add(card);

            if (AIExtensions.OkToFireEvents() == true)
            {
                CardAddedToGraveyardEvent(playerID, card);
                CardCountChanged();
            }

            GameConstants.Trigger trig = card.Owner == PLAYER_ID.P1 ? GameConstants.Trigger.MY_DISCARD_PILE : GameConstants.Trigger.ENEMY_DISCARD_PILE;
            game.Grid.RelayTriggerToAllCards(trig);
        }

        public void AddCardsToGraveyard(List<Deck.CardInfo> cards)
        {
            foreach (Deck.CardInfo cardInfo in cards)
            {
                AddCardToGraveyard(CardManager.GetCopyOfCard(game, cardInfo.CardClass, cardInfo.CardID, playerID));
            }
        }

        public virtual void AddCardToDeck(Deck.CardInfo cardInfo)
        {
            deck.Add(CardManager.GetCopyOfCard(game, cardInfo.CardClass, cardInfo.CardID, playerID));
        }

        public virtual void AddCardToDeckShuffle(Deck.CardInfo cardInfo)
        {
            // An empty deck just receives the new card through Add. Otherwise a copy is inserted
            // at a position chosen by JalririaRandom.Range.
            if (deck.cards.Count < 1)
            {
                deck.Add(CardManager.GetCopyOfCard(game, cardInfo.CardClass, cardInfo.CardID, playerID));
            }
            else
            {
                int position = JalririaRandom.Range(0, deck.cards.Count);
                deck.cards.Insert(position, CardManager.GetCopyOfCard(game, cardInfo.CardClass, cardInfo.CardID, playerID));
            }
        }

        public Hero HeroCard
        {
            get { return heroCard; }
            set { heroCard = value; }
        }

        public void SetHeroCardWithClass(int cardClass)
        {
            // The hero's card ID is the numeric player ID, so 1 for P1 and 2 for P2.
            heroCard = CardManager.GetCopyOfCard(game, cardClass, (int)playerID, playerID) as Hero;
        }

        public virtual int DeckSize
        {
            get
            {
                return deck.cards.Count;
            }
        }

        public virtual int HandSize
        {
            get
            {
                return handCards.cards.Count;
            }
        }

        public virtual int GraveyardSize
        {
            get
            {
                return graveyard.cards.Count;
            }
        }

        /// <summary>
        /// This method does the same as AddCardToGraveyard except for two things: it has no null
        /// check, and it relays no discard-pile trigger to the grid.
        /// </summary>
        public virtual void AddToGraveyard(Card card)
        {
            card = card.ResetCardToOriginalState();
            graveyard.Add(card);

            if (AIExtensions.OkToFireEvents() == true)
            {
                CardAddedToGraveyardEvent(playerID, card);
                CardCountChanged();
            }
        }

        #region STATS & GET METHODS
        public PlayerVariables GetPlayerStats()
        {
            return data;
        }

        public List<Card> GetAllCardPlayerHas()
        {
            // The result is a new list. Changing it leaves the piles alone, though the card
            // objects inside are shared with them. Creatures the grid lists for this player are
            // added after the deck, hand and graveyard cards.
            List<Card> cards = new List<Card>(deck.cards);
            cards.AddRange(handCards.cards);
            cards.AddRange(graveyard.cards);
            foreach (var creature in game.Grid.GetCreaturesForPlayer(playerID))
            {
                cards.Add(creature);
            }
            return cards;
        }

        public virtual Creature GetTopCreatureFromGraveyard()
        {
            return GetTopCreatureFromGraveyard(null);
        }

        public virtual Creature GetTopCreatureFromGraveyard(Creature ignoreCreature)
        {
            // The graveyard is scanned from index 0, and the first creature that is not
            // ignoreCreature is returned. If there is none, the method returns null.
            for (int i = 0; i < graveyard.cards.Count; i++)
            {
                Card c = graveyard.cards[i];
                if (c is Creature)
                {
                    if (ignoreCreature == null)
                    {
                        return (Creature)c;
                    }
                    else
                    {
                        if (ignoreCreature != c)
                        {
                            return (Creature)c;
                        }
                    }
                }
            }
            return null;
        }

        public virtual Spell GetTopActionFromGraveyard(Spell ignoreSpell = null)
        {
            // This works like GetTopCreatureFromGraveyard but returns the first Spell; with no
            // argument it returns the first spell of any kind.
            for (int i = 0; i < graveyard.cards.Count; i++)
            {
                Card c = graveyard.cards[i];
                if (c is Spell)
                {
                    if (ignoreSpell == null)
                    {
                        return (Spell)c;
                    }
                    else
                    {
                        if (ignoreSpell != c)
                        {
                            return (Spell)c;
                        }
                    }
                }
            }
            return null;
        }

        public virtual Card GetTopCardFromGraveyard()
        {
            // The caller must make sure the graveyard is not empty, because reading index 0 of an
            // empty list throws.
            return graveyard.cards[0];
        }

        /// <summary>
        /// This field caches the first lookup. The property scans the whole grid only while the
        /// cache is still null. If several nodes match, the last one in scan order wins; if none
        /// match, the cache stays null and the next read scans again.
        /// </summary>
        Stronghold stronghold = null;
        public Node Stronghold
        {
            get
            {
                if (stronghold == null)
                {
                    Node[,] nodes = game.Grid.Nodes;
                    for (int i = 0; i < nodes.GetLength(0); i++)
                    {
                        for (int j = 0; j < nodes.GetLength(1); j++)
                        {
                            Node node = nodes[i, j];
                            if ((node as Stronghold) != null && (int)Customization.NodeOwner(node) == (int)this.playerID)
                            {
                                stronghold = node as Stronghold;
                            }
                        }
                    }
                }
                return stronghold;
            }
        }

        public Deck HandCards
        {
            get { return handCards; }
        }

        public Deck Graveyard
        {
            get { return graveyard; }
        }


        public PLAYER_ID PlayerID
        {
            get
            {
                return playerID;
            }
        }
        #endregion

        #region REMOVAL METHODS
        public virtual void RemoveCardFromHand(Card card)
        {
            // Count-changed is raised even when the card was not in the hand, as long as events
            // are allowed.
            if (handCards.cards.Contains(card))
            {
                handCards.cards.Remove(card);
                if (AIExtensions.OkToFireEvents() == true) CardRemovedFromHandEvent(playerID, card);
            }
            if (AIExtensions.OkToFireEvents() == true) CardCountChanged();
        }

        public virtual void RemoveCardFromDeck(Card card)
        {
            if (deck.cards.Contains(card))
            {
                deck.cards.Remove(card);
            }
            if (AIExtensions.OkToFireEvents() == true) CardCountChanged();
        }

        public virtual void RemoveCardFromGraveyard()
        {
            if (graveyard.cards.Count > 0)
            {
                RemoveCardFromGraveyard(graveyard.cards[0]);
            }
            NotifyCardCountChanged();
        }

        public virtual void RemoveCardFromGraveyard(Card card)
        {
            // Revived runs after the card has left the graveyard. A null card, or one not in the
            // graveyard, only triggers the count notification.
            if (card != null && graveyard.cards.Contains(card))
            {
                graveyard.cards.Remove(card);
                card.Revived();
                if (AIExtensions.OkToFireEvents() == true) CardRemovedFromGraveyardEvent(playerID, card);
            }
            if (AIExtensions.OkToFireEvents() == true) CardCountChanged();
        }

        public virtual void RemoveCardFromGraveyardWithoutReviving(Card card)
        {
            if (card != null && graveyard.cards.Contains(card))
            {
                // This is the same as RemoveCardFromGraveyard, except that Revived is never called
                // on the card.
                graveyard.cards.Remove(card);
                if (AIExtensions.OkToFireEvents() == true) CardRemovedFromGraveyardEvent(playerID, card);
            }
            if (AIExtensions.OkToFireEvents() == true) CardCountChanged();
        }

        public virtual List<Creature> GetAllCreaturesFromGraveyard()
        {
            List<Creature> CreaturesInGraveyard = new List<Creature>();

            foreach (Card card in graveyard.cards)
            {
                if (card is Creature)
                {
                    CreaturesInGraveyard.Add(card as Creature);
                }
            }

            return CreaturesInGraveyard;
        }

        #endregion

        public bool ApplyPlayerEffect(PlayerEffect pe, object causedBy, bool test = false)
        {
            bool result = true;
            // In test mode an ADDITIVE effect is only checked by ApplyAdditive, and a REPLACE
            // effect is not applied at all, so REPLACE always reports true. Either way the method
            // returns before any card moves.
            if (pe.type == PlayerEffect.TYPE.ADDITIVE)
            {
                result = data.ApplyAdditive(pe.pEffect, test);
            }
            else if (pe.type == PlayerEffect.TYPE.REPLACE && test == false)
            {
                data.ApplyReplacing(pe.pEffect);
            }

            if (test)
            {
                return result;
            }

            // The card actions run in a fixed order: discard from hand, remove from graveyard,
            // draw, draw from graveyard, move to deck, shuffle into deck, then mill. Each one is
            // delegated to the PlayController, and later pile counts are read after the earlier
            // actions have run.
            int discard = pe.discardCards;
            if (discard > 0)
            {
                playController.DiscardCards(playerID, discard);
            }

            int removeDiscarded = pe.removeDiscardedCards;
            if (removeDiscarded > 0)
            {
                playController.RemoveCardsFromGraveyard(playerID, removeDiscarded);
            }

            int drawnCards = pe.drawCards;
            if (pe.type == PlayerEffect.TYPE.REPLACE)
            {
                // Under REPLACE the number is a target size, not an amount. For example, drawCards
                // 5 with 3 cards in hand draws 2, and a hand that already holds 5 or more draws
                // nothing.
                drawnCards -= handCards.cards.Count;
            }
            if (drawnCards > 0)
            {
                playController.DrawCards(playerID, drawnCards, true, true);
            }

            int drawnDiscarded = pe.drawDiscardedCards;
            if (pe.type == PlayerEffect.TYPE.REPLACE)
            {
                // The graveyard size read here already includes any cards discarded, or taken out,
                // by the earlier steps of this effect.
                drawnDiscarded -= graveyard.cards.Count;
            }
            if (drawnDiscarded > 0)
            {
                playController.DrawCardsFromGraveyard(playerID, drawnDiscarded);
            }

            int moveDiscarded = pe.moveDiscardedCardsToDeck;
            if (pe.type == PlayerEffect.TYPE.REPLACE)
            {
                moveDiscarded -= graveyard.cards.Count;
            }
            if (moveDiscarded > 0)
            {
                playController.MoveCardsFromGraveyardToDeck(playerID, moveDiscarded);
            }

            int shuffleDiscarded = pe.shuffleDiscardedCardsToDeck;
            if (pe.type == PlayerEffect.TYPE.REPLACE)
            {
                shuffleDiscarded -= graveyard.cards.Count;
            }
            if (shuffleDiscarded > 0)
            {
                playController.ShuffleCardsFromGraveyardToDeck(playerID, shuffleDiscarded);
            }

            int deckToGrave = pe.discardFromDeck;
            if (pe.type == PlayerEffect.TYPE.REPLACE)
            {
                deckToGrave -= deck.cards.Count;
            }
            if (deckToGrave > 0)
            {
                playController.DiscardFromDeck(playerID, deckToGrave);
            }

            // The victory check and the applied-effect notification run only after every card
            // action above has finished.
            Customization.CheckPlayerStatsForVictory(game, this);
            Customization.PlayerEffectApplied(game, playerID, pe, causedBy);
            return result;
        }
    }
}
