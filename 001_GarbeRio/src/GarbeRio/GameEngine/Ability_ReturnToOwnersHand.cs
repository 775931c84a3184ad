using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    public class Ability_ReturnToOwnersHand : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public Ability_ReturnToOwnersHand(Card owner) : base(owner)
        {
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true;
            cEffect.effect = new CreatureStats();
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_ReturnToOwnersHand(Ability_ReturnToOwnersHand c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // Current spells don't remove themselves, but if in future they happen to be triggered while in hand, this doesn't hurt
            if (card is Spell)
            {
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
            }

            // A null list throws here.
            foreach (Creature currentTarget in targetObjects) {

                // Check if this is duplicity + spell. In that case, destroy it
                if (Card.AreSameClass(currentTarget.CardClass, CardInfo.Name.DUPLICITY) && card is Spell) {

                    cEffect.destroysTarget = true;
                    List<Creature> destroyTargetsList = new List<Creature>();
                    destroyTargetsList.Add(currentTarget);
                    base.ActivateCreatureAbility(destroyTargetsList);
                    
                } else {
                    // give back card to the owner
                    Player opponent = card.Game.PlayerWithID(currentTarget.OriginalOwner);
                    currentTarget.Removed();

                    // The card goes back to its original owner by putting its current class on the
                    // deck and drawing it.
                    opponent.AddCardToDeck(new Deck.CardInfo(currentTarget.CardClass, currentTarget.CardID));
                    card.Game.PlayController.DrawCards(opponent.PlayerID, 1, false, false);


                }
            }



            AfterAbilityActivation();


            return true;
        }

        public override object Clone()
        {
            return new Ability_ReturnToOwnersHand(this);
        }


    }
}
