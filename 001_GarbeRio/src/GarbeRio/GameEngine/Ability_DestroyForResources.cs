/*
 * Runs the base creature activation on one target with an effect flagged destroysTarget. If that
 * succeeds, it gives the target's owner a resource change equal to the target's ResourceCost.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    public class Ability_DestroyForResources : Ability
    {
        public Ability_DestroyForResources(Card owner)
               : base(owner)
        {
            // The replacing effect carries empty stats with destroysTarget set, and
            // okIfInStronghold lets targets in a stronghold be chosen.
            cEffect = new CreatureEffect();
            cEffect.destroysTarget = true;
            cEffect.okIfInStronghold = true;
            cEffect.type = CreatureEffect.TYPE.REPLACE;
            cEffect.effect = new CreatureStats();
        }

        public Ability_DestroyForResources(Ability_DestroyForResources c)
               : base(c)
        {
        }

        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // A null list throws here rather than returning false.
            if (targetObjects.Count != 1) return false;

            Creature target = targetObjects[0];

            bool result = base.ActivateCreatureAbility(targetObjects);

            if (result)
            {
                // For example, a target costing 4 gives CreateResourceChange(4, 0) to the target's
                // owner, not to the card's owner.
                pEffect = Customization.CreateResourceChange(target.ResourceCost, 0);
                card.Game.PlayerWithID(target.Owner).ApplyPlayerEffect(pEffect, card, false);
            }

            return result;
        }

        public override object Clone()
        {
            return new Ability_DestroyForResources(this);
        }
    }
}
