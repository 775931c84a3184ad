using System;
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    public class Ability_RemoveAbilities : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public Ability_RemoveAbilities(Card owner) : base(owner)
        {
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true;
            cEffect.effect = new CreatureStats();
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_RemoveAbilities(Ability_RemoveAbilities c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {

            // This ability should only have ONE target
            if (targetObjects.Count != 1)
            {
                // The count is checked without a null guard, so a null list throws a
                // NullReferenceException instead of this exception.
                throw new Exception("Ability given too many targets.");
            }

            Creature target = targetObjects[0];
            // don't check only on null, as types can mismatch in checks...
            if (target == null || ! (target is Creature))
            {
                throw new Exception("Ability target is of a wrong type.");
            }


            // Remove all abilities, but don't remove them from OUR node
            Node targetsNode = target.HostNode;

            // HostNode is cleared during ClearAllAbilities so that removing the abilities does not
            // alter the unit's current node.
            target.HostNode = null;
            target.ClearAllAbilities();
            target.HostNode = targetsNode;
            
            base.ActivateCreatureAbility(targetObjects);
            Creature t = target as Creature;
            // Re-running ConquerNode re-applies the node's control and effect for the unit now
            // that its abilities have changed; this assumes the target is still on a node.
            Customization.ConquerNode(t.HostNode, t); // Re-apply this to node where this card is


            return true;
        }

        public override object Clone()
        {
            return new Ability_RemoveAbilities(this);
        }


    }
}
