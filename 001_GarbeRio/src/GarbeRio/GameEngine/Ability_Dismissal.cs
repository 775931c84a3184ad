/*
 * Takes one creature off the board. Normally it goes back to its original owner's deck and that
 * player draws a card; when a spell hits a DUPLICITY creature, it is destroyed through the base
 * activation instead. In either case the host node then becomes deployable for the target's owner,
 * free of cost and exhausting the deployed unit. The original owner also gets one free deployment.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarbeRio.GameEngine
{
    public class Ability_Dismissal : Ability
    {
        public Ability_Dismissal(Card owner)
               : base(owner)
        {
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = false;
            cEffect.effect = new CreatureStats();
            pEffect = new PlayerEffect();
            pEffect.pEffect = new PlayerStats();
        }

        public Ability_Dismissal(Ability_Dismissal c)
               : base(c)
        {
        }

        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            if (targetObjects == null || targetObjects.Count != 1) return false;

            if (card is Spell)
            {
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
                // A spell aimed at a DUPLICITY creature switches the shared cEffect to destroy;
                // the flag is set once more just before the base call below.
                if (targetObjects.Count == 1 && Card.AreSameClass(targetObjects[0].CardClass, CardInfo.Name.DUPLICITY))
                {
                    cEffect.destroysTarget = true;
                }
            }

            Creature target = targetObjects[0];
            Player controller = card.Game.PlayerWithID(target.OriginalOwner);

            // The host node and the original owner's stats are fetched before the target leaves,
            // so the later steps act on the node the target stood on.
            Node hostNode = target.HostNode;
            NodeStats hostStats = (hostNode.GetActiveStats() as NodeStats);
            PlayerStats stats = card.Game.PlayerWithID(target.OriginalOwner).GetPlayerStats() as PlayerStats;

            // Only a spell source destroys a DUPLICITY target; a creature source sends it to the
            // deck like any other target.
            if (Card.AreSameClass(target.CardClass, CardInfo.Name.DUPLICITY) && card is Spell)
            {
                cEffect.destroysTarget = true;
                List<Creature> destroyTargetsList = new List<Creature>();
                destroyTargetsList.Add(target);
                base.ActivateCreatureAbility(destroyTargetsList);
            }
            else
            {
                target.Removed();
                controller.AddCardToDeck(new Deck.CardInfo(target.CardClass, target.CardID));
                card.Game.PlayController.DrawCards(controller.PlayerID, 1, false, false);
            }

            // The deploy flag follows target.Owner, while the deck entry, the draw and the free
            // deployment go to OriginalOwner.
            if (target.Owner == Player.PLAYER_ID.P1)
            {
                (hostNode.GetActiveStats() as NodeStats).deployableForP1 = true;
            }
            else if (target.Owner == Player.PLAYER_ID.P2)
            {
                (hostNode.GetActiveStats() as NodeStats).deployableForP2 = true;
            }

            // The counter is set to 1 rather than increased, so repeated activations do not add
            // up.
            stats.deployUnitsForFree = 1;
            hostStats.deployableForOwnerButExhausts = true;
            (hostNode.GetActiveStats() as NodeStats).deployableForFree = true;

            AfterAbilityActivation();
            return true;
        }

        public override object Clone()
        {
            return new Ability_Dismissal(this);
        }
    }
}
