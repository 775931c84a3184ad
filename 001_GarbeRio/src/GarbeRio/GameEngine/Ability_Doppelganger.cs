/*
 * Turns the source creature into a copy of a target creature whose strength plus stamina minus
 * damage is zero or less. The source must itself be undestroyed, with that sum above zero. The
 * source is detached from its node, stripped of abilities and effects, and given the abilities of
 * a fresh card of the target's class, then reattached. That fresh card's persistent stats are
 * applied as a replacing effect, with damage cleared and the source's exhaustion kept.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    public class Ability_Doppelganger : Ability
    {
        public Ability_Doppelganger(Card owner)
               : base(owner)
        {
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true;
            cEffect.effect = new CreatureStats();
        }

        public Ability_Doppelganger(Ability_Doppelganger c)
               : base(c)
        {
        }

        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            if (targetObjects == null || targetObjects.Count != 1) return false;

            Creature target = targetObjects[0];
            if (target == null || !(target is Creature)) return false;

            Creature doppelganger = card as Creature;
            CreatureStats doppelgangerStats = (card as Creature).GetActiveStats() as CreatureStats;

            // For example, strength 2, stamina 3 and damage 5 sum to 0: a source in that state
            // cannot copy, while a target in that state can be copied.
            if (doppelganger.IsDestroyed || doppelgangerStats.strength + doppelgangerStats.stamina - doppelgangerStats.damageTaken <= 0)
            {
                return false;
            }

            CreatureStats targetStats = target.GetActiveStats() as CreatureStats;
            if (targetStats.strength + targetStats.stamina - targetStats.damageTaken > 0)
            {
                return false;
            }

            Node doppelgangerNode = doppelganger.HostNode;
            // The node is saved and HostNode cleared while abilities are swapped; it is put back
            // after the copy.
            doppelganger.HostNode = null;
            doppelganger.ClearAllAbilitiesAndEffects();

            Creature newDoppelganger = CardManager.GetCopyOfCard(target.CardClass) as Creature;
            // The fresh card takes the source's owner before its abilities are copied over.
            newDoppelganger.NewOwner(doppelganger.Owner);
            doppelganger.CopyAbilitiesFrom(newDoppelganger);
            doppelganger.HostNode = doppelgangerNode;

            CreatureStats newStats = newDoppelganger.GetPersistentStats().MakeCopy() as CreatureStats;
            // Damage resets to zero, so the transformed creature starts unharmed whatever damage
            // either card had.
            newStats.damageTaken = 0;
            newStats.exhausted = doppelganger.Exhausted;

            doppelganger.ApplyAbilityEffectReplacing(newStats, false);
            doppelganger.SpecialFeatureDescriptionKey = newDoppelganger.SpecialFeatureDescriptionKey;
            doppelganger.reasonForClassChange = Card.ClassChangeReason.DOPPELGANGER;
            // CardClass is changed last, after the stats, description key and class-change reason
            // are set.
            doppelganger.CardClass = target.CardClass;

            return true;
        }

        public override object Clone()
        {
            return new Ability_Doppelganger(this);
        }
    }
}
