/*
 * Deals one damage to a single target creature and, if it survives, gives it one strength. Both
 * changes are applied as additive ability effects.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_ErrandChemist : Ability
	{
		public Ability_ErrandChemist(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = true;
			cEffect.effect = new CreatureStats();
		}

		public Ability_ErrandChemist(Ability_ErrandChemist c)
			: base(c)
		{
		}

		public override bool ActivateCreatureAbility(List<Creature> targetObjects)
		{
			// The spell leaves the hand before the target checks, so either exception below is
			// thrown after the card is already gone.
			if (card is Spell)
				card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);

			if (targetObjects.Count != 1)
				throw new System.Exception("Ability given too many targets.");

			Creature target = targetObjects[0];

			if (target == null || !(target is Creature))
				throw new System.Exception("Ability target is of a wrong type.");

			// reduce health by 1
			CreatureStats healthStat = new CreatureStats();
			healthStat.damageTaken = 1;
			target.ApplyAbilityEffectAdditive(healthStat);
			// CheckData is called after the damage and before IsDestroyed is read, so the strength
			// bonus depends on the state after that call.
			target.CheckData();

			if (!target.IsDestroyed)
			{
				CreatureStats strengthStat = new CreatureStats();
				strengthStat.strength = 1;
				target.ApplyAbilityEffectAdditive(strengthStat);
			}

			AfterAbilityActivation();

			return true;
		}

		public override object Clone()
		{
			return new Ability_ErrandChemist(this);
		}
	}
}
