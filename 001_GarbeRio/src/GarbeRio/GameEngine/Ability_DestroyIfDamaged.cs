/*
 * Calls Destroyed on each target creature whose DamageTaken is above zero. A spell source is
 * removed from its owner's hand first.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_DestroyIfDamaged : Ability
	{
		public Ability_DestroyIfDamaged(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = true;
			cEffect.effect = new CreatureStats();
		}

		public Ability_DestroyIfDamaged(Ability_DestroyIfDamaged c)
			: base(c)
		{
		}

		public override bool ActivateCreatureAbility(List<Creature> targetObjects)
		{
			if (card is Spell)
				 card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);


			// Any number of targets is accepted, including none, and the method returns true
			// whether or not anything was destroyed.
			foreach (Creature target in targetObjects)
			{
				if ( target.DamageTaken > 0)
					target.Destroyed();
			}

			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_DestroyIfDamaged(this);
		}
	}
}
