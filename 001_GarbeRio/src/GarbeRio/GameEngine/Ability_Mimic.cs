/*
 * Runs the base creature activation on one target and, if it succeeds, turns the source creature
 * into the target's class. Its abilities come from a fresh copy of that class. The copy's
 * persistent stats are applied, but the mimic keeps its own strength, damage and exhaustion.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_Mimic : Ability
	{
		public Ability_Mimic(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = true;
			cEffect.effect = new CreatureStats();
		}

		public Ability_Mimic(Ability_Mimic c)
			: base(c)
		{
		}

		public override bool ActivateCreatureAbility(List<Creature> targetObjects)
		{
			// Wrong counts and null or non-creature targets throw instead of returning false; a
			// count of 0 also reports too many targets.
			if (targetObjects.Count != 1)
				throw new System.Exception("Ability given too many targets.");

			Creature target = targetObjects[0];

			if (target == null || !(target is Creature))
				throw new System.Exception("Ability target is of a wrong type.");

			Creature mimic = card as Creature;

			bool result = base.ActivateCreatureAbility(targetObjects);
			if (!result)
				return false;

			Node mimicNode = mimic.HostNode;
			// The node is saved and HostNode cleared while abilities are swapped, then restored.
			mimic.HostNode = null;
			mimic.ClearAllAbilitiesAndEffects();

			Creature newMimic = CardManager.GetCopyOfCard(target.CardClass) as Creature;
			newMimic.NewOwner(mimic.Owner);
			mimic.CopyAbilitiesFrom(newMimic);
			mimic.HostNode = mimicNode;

			// copy target stats
			CreatureStats mimicEffect = newMimic.GetPersistentStats().MakeCopy() as CreatureStats;
			// A null strength or damage becomes 0. For example, a mimic with strength 3 and damage
			// 1 copying a stamina-5 class ends with strength 3, damage 1 and stamina 5.
			mimicEffect.strength = (mimic.GetPersistentStats() as CreatureStats).strength ?? 0;
			mimicEffect.damageTaken = (mimic.GetPersistentStats() as CreatureStats).damageTaken ?? 0;
			mimicEffect.exhausted = mimic.Exhausted;

			mimic.SpecialFeatureDescriptionKey = newMimic.SpecialFeatureDescriptionKey;
			mimic.ApplyAbilityEffectReplacing(mimicEffect, false);
			mimic.CardClass = newMimic.CardClass;
			mimic.CheckData();
			// An existing class-change reason, such as DOPPELGANGER, is kept.
			if (mimic.reasonForClassChange == Card.ClassChangeReason.UNKNOWN)
				mimic.reasonForClassChange = Card.ClassChangeReason.MIMIC;

			return true;
		}

		public override object Clone()
		{
			return new Ability_Mimic(this);
		}
	}
}
