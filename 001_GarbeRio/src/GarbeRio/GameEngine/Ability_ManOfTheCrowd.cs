/*
 * Before running the base creature activation, replaces cEffect with an additive strength bonus
 * equal to the number of cards the opponent has on the grid.
 */
using System.Collections.Generic;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine
{
	public class Ability_ManOfTheCrowd : Ability
	{
		public Ability_ManOfTheCrowd(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = true;
			cEffect.effect = new CreatureStats();
		}

		public Ability_ManOfTheCrowd(Ability_ManOfTheCrowd c)
			: base(c)
		{
		}

		public override bool ActivateCreatureAbility(List<Creature> targetObjects)
		{
			CreatureStats pStat = new CreatureStats();
			pStat.strength = card.Game.Grid.NumberOfCardsForPlayer( Game.OpponentOfPlayerID( card.Owner ) );
			// For example, an opponent with 3 cards on the grid gives +3 strength. The new effect
			// does not set the constructor's okIfInStronghold.
			cEffect =  new CreatureEffect();
			cEffect.type = CreatureEffect.TYPE.ADDITIVE;
			cEffect.effect = pStat;
			
			return base.ActivateCreatureAbility(targetObjects);
		}

		public override object Clone()
		{
			return new Ability_ManOfTheCrowd(this);
		}
	}
}
