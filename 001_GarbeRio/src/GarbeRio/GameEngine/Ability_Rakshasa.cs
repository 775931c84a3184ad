using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Ability that transforms this creature into destroyed creature (whatever it may be)
    /// </summary>
    public class Ability_Rakshasa : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_Rakshasa(Card owner) : base(owner)
        {
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true; // Discount 1/1 as well lol
            cEffect.effect = new CreatureStats();
            
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_Rakshasa(Ability_Rakshasa c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // Check for null
            if (targetObjects == null || targetObjects.Count != 1)
            {
                return false;
            }

            Creature unit = card as Creature;
            Creature targetUnit = targetObjects[0];

            // The base effect runs first; if it fails, the unit is left untransformed.
            bool result = base.ActivateCreatureAbility(targetObjects);
            if (!result)
            {
                return false;
            }

            Node hostNode = unit.HostNode;

            // HostNode is cleared while abilities are stripped and copied, then restored, so the
            // node is not affected by the swap.
            unit.HostNode = null;
            unit.ClearAllAbilitiesAndEffects();
            
            // Copy the selected card (which in a lot of ways is a destroyed creature)
            Creature copyOfTarget = CardManager.GetCopyOfCard(targetUnit.CardClass) as Creature;
            copyOfTarget.NewOwner(unit.Owner);
            unit.CopyAbilitiesFrom(copyOfTarget);
            unit.HostNode = hostNode;

            CreatureStats stats = copyOfTarget.GetPersistentStats().MakeCopy() as CreatureStats;
            // The new form keeps the unit's own strength, damage and exhausted state, using 0
            // where a value is null, and takes everything else from the copied class.
            stats.strength = ((unit.GetPersistentStats()) as CreatureStats).strength ?? 0;
            stats.damageTaken = ((unit.GetPersistentStats()) as CreatureStats).damageTaken ?? 0;
            stats.exhausted = unit.Exhausted;


            unit.ApplyAbilityEffectReplacing(stats);

            // The class is changed last, after the stats are applied.
            unit.CardClass = copyOfTarget.CardClass;

            unit.CheckData();


            // A reason that was already set, for example by an earlier transform, is kept; MIMIC
            // is only filled in when none is recorded.
            if (unit.reasonForClassChange == Card.ClassChangeReason.UNKNOWN) {
                unit.reasonForClassChange = Card.ClassChangeReason.MIMIC;
            }
            
            

            return true;
        }

        public override object Clone()
        {
            return new Ability_Rakshasa(this);
        }


    }
}
