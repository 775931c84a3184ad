/*
 * Needs a chosen sacrifice. It gives the owner's own targets the base cEffect additively. Opposing
 * targets get canConquer false and the LUNAR_ECLIPSE status in both their active and persistent
 * stats. The sacrifice is destroyed only when requiresSacrifice is set.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_LunarEclipse : Ability
	{
		/// <summary>
		/// Holds the opponents' effect, whose stats are rebuilt at the start of every activation.
		/// </summary>
		private CreatureEffect cEffectOpponent = new CreatureEffect();

		public Ability_LunarEclipse(Card owner)
			: base(owner)
		{

		}

		public Ability_LunarEclipse(Ability_LunarEclipse c)
			: base(c)
		{
		}

		public override bool ActivateCreatureAbility(List<Creature> targetObjects)
		{
			cEffectOpponent.effect = new CreatureStats();
			(cEffectOpponent.effect as CreatureStats).canConquer = false;
			// The spell is removed from hand before the sacrifice check, so a missing sacrifice
			// returns false after the card has already left the hand.
			if (card is Spell)
			{
				card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
				if (targetObjects.Count == 1 && Card.AreSameClass(targetObjects[0].CardClass, CardInfo.Name.DUPLICITY))
				{
					cEffect.destroysTarget = true;
				}
			}

			if (chosenSacrifice == null)
			{
				return false;
			}

			// A null target list is skipped, yet the sacrifice is still destroyed and the method
			// returns true.
			if (targetObjects != null)
			{
				foreach (Creature target in targetObjects)
				{
					if (target == null)
					{
						continue;
					}
					else if (target.Owner == card.Owner)
						target.ApplyAbilityEffectAdditive(cEffect.effect);
					else
					{
						target.ApplyAbilityEffectAdditive(cEffectOpponent.effect);
						(target.GetPersistentStats() as CreatureStats).pStatus = CreatureStats.PERSISTENT_STATUS.LUNAR_ECLIPSE;
                        (target.GetActiveStats() as CreatureStats).pStatus = CreatureStats.PERSISTENT_STATUS.LUNAR_ECLIPSE;
					}
				}
			}

			if (requiresSacrifice && chosenSacrifice != null)
			{
				chosenSacrifice.Destroyed();
			}

			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_LunarEclipse(this);
		}
	}
}
