using System;
using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Returns a destroyed target unit to its original owner's hand
    /// </summary>
    public class Ability_ReturnToHand : Ability
    {
        /// <summary>
        /// Should apply it's affect to opponents card, NOT your own
        /// </summary>
        private CreatureEffect cEffectOpponent = new CreatureEffect();
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_ReturnToHand(Card owner) : base(owner)
        {
            
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_ReturnToHand(Ability_ReturnToHand c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // Only one return per game is checked here, but usedThisGame is never set in this
            // method.
            if (usedThisGame) {
                return false;
            }

            if (targetObjects[0] == null) {
                return false;
            }

            Creature target = targetObjects[0];
            Player opponent = card.Game.PlayerWithID(target.OriginalOwner);


            // Half death card... bleh
            CreatureStats stats = target.GetActiveStats() as CreatureStats;
            // Remaining HP is strength plus stamina minus damage; if any of these is null, hp is
            // null, and the check below fails unless this card is destroyed.
            int? hp = stats.strength + stats.stamina - stats.damageTaken;
            bool weAreDead = (card as Creature).IsDestroyed;


            // We shouldn't be able to return the card if it still has HP
            // (these checks should be totally pointless)
            if (hp <= 0 || weAreDead) {
                // No card is returned when the owner's hand already holds 8 cards.
                if (opponent.HandSize != GameConstants.MAX_HAND_SIZE) {
                    // The target's original class goes into the deck and is drawn at once, so it
                    // lands in hand.
                    opponent.AddCardToDeck(new Deck.CardInfo(target.OriginalCardClass, target.CardID));
                    card.Game.PlayController.DrawCards(opponent.PlayerID, 1, true, false);

                    // Apply effects - should be applied after drawing to not draw this particular card back?
                    // At least currently graveyard still has this as the last card, so should be fine
                    if (cEffect != null)
                    {
                        if (cEffect.type == CreatureEffect.TYPE.ADDITIVE)
                        {
                            target.ApplyAbilityEffectAdditive(cEffect.effect);
                        }
                        else if (cEffect.type == CreatureEffect.TYPE.REPLACE)
                        {
                            target.ApplyAbilityEffectReplacing(cEffect.effect, true);
                        }
                    }
                }

                AfterAbilityActivation();
            }


            return true;
        }

        public override object Clone()
        {
            return new Ability_ReturnToHand(this);
        }


    }
}
