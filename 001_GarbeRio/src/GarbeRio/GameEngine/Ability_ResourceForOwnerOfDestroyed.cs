using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Ability that destroys target unit, gives 1 resource to owner of unit that was destroyed
    /// </summary>
    public class Ability_ResourceForOwnerOfDestroyed : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_ResourceForOwnerOfDestroyed(Card owner) : base(owner)
        {
            cEffect = new CreatureEffect();
            cEffect.destroysTarget = true;
            cEffect.okIfInStronghold = true;
            cEffect.type = CreatureEffect.TYPE.REPLACE;
            cEffect.effect = new CreatureStats();


        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_ResourceForOwnerOfDestroyed(Ability_ResourceForOwnerOfDestroyed c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // A null list throws here rather than returning false.
            if (targetObjects.Count != 1)
            {
                return false;
            }

            Creature target = targetObjects[0];

            // The base effect is set to destroy the target; its result decides whether a resource
            // is paid.
            bool destroyedSomething = base.ActivateCreatureAbility(targetObjects);

            if (destroyedSomething)
            {
                // One resource goes to the destroyed unit's owner, not to the caster.
                pEffect = Customization.CreateResourceChange(1, 0);
                card.Game.PlayerWithID(target.Owner).ApplyPlayerEffect(pEffect, card);
            
            }
            return destroyedSomething;
        }

        public override object Clone()
        {
            return new Ability_ResourceForOwnerOfDestroyed(this);
        }


    }
}
