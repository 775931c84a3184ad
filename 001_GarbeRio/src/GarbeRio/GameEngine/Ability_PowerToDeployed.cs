/*
 * Limits a creature-targeted ability to exactly one target that is not the owning card itself,
 * then leaves the actual effect to the base Ability implementation.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Self explaining - adds power/stamina to target creature UNTIL it was deployed
    /// </summary>
    public class Ability_PowerToDeployed : Ability
    {
        public Ability_PowerToDeployed(Card owner) : base(owner)
        {

        }

        public Ability_PowerToDeployed(Ability_PowerToDeployed c) : base(c) { }

        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            if (targetObjects == null || targetObjects.Count != 1)
            {
                return false;
            }

            // Reference comparison, so a card cannot target itself.
            if (targetObjects[0] == card as Creature)
            {
                return false;
            }

            // Only a single target other than the owner reaches the base implementation.
            return base.ActivateCreatureAbility(targetObjects);
        }

        public override object Clone()
        {
            return new Ability_PowerToDeployed(this);
        }
    }
}
