/*
 * Takes one creature out of the owner's graveyard and resets it to its original state. It then
 * adds that card's class and ID to the owner's deck and draws one card for that player. Activation
 * returns false and changes nothing unless exactly one target is given.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    public class Ability_CreatureFromDiscard : Ability
    {
        public Ability_CreatureFromDiscard(Card owner)
               : base(owner)
        {
        }

        public Ability_CreatureFromDiscard(Ability_CreatureFromDiscard c)
               : base(c)
        {
        }

        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            if (targetObjects == null || targetObjects.Count != 1) return false;

            // A spell source leaves its owner's hand as it is used; the hand is not touched for
            // any other card type.
            if (card is Spell)
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);

            Player controller = card.Game.PlayerWithID(card.Owner);
            Creature target = targetObjects[0];

            // move card from discard to deck
            controller.RemoveCardFromGraveyard(target);
            // The reset card replaces target, so the deck entry takes its class and ID from the
            // reset copy.
            target = target.ResetCardToOriginalState() as Creature;
            controller.AddCardToDeck(new Deck.CardInfo(target.CardClass, target.CardID));

            card.Game.PlayController.DrawCards(controller.PlayerID, 1);
            AfterAbilityActivation();
            return true;
        }

        public override object Clone()
        {
            return new Ability_CreatureFromDiscard(this);
        }
    }
}
