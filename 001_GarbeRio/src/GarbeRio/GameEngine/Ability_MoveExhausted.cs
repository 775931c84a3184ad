/*
 * Moves the chosen sacrifice creature onto one target node and reports the move. When a spell
 * moves a DUPLICITY creature, it is destroyed through the base activation instead.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_MoveExhausted : Ability
	{
		public Ability_MoveExhausted(Card owner)
			: base(owner)
		{
			// The creature to move is picked as the sacrifice before activation, and targetType
			// limits the node to one adjacent to it.
			requiresSacrifice = true;
			babaYagaHack = true;
			targetType = TARGET.SINGLE_SACRIFICE_ADJACENT_NODE;
			cEffect = new CreatureEffect();
			cEffect.effect = new CreatureStats();
		}

		public Ability_MoveExhausted(Ability_MoveExhausted c)
			: base(c)
		{
		}

		public override bool ActivateNodeAbility(List<Node> targetObjects)
		{
			if (targetObjects == null || targetObjects.Count != 1) return false;

			if (card is Spell)
			{
				if (trigger == null)
					card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
			}

			Creature target = chosenSacrifice as Creature;

			// HostNode is set before the DUPLICITY check, so even a creature about to be destroyed
			// is first placed on the target node.
			target.HostNode = targetObjects[0];
			if (Card.AreSameClass(target.CardClass, CardInfo.Name.DUPLICITY) && card is Spell)
			{
				cEffect.destroysTarget = true;
				List<Creature> destroyTargetsList = new List<Creature>();
				destroyTargetsList.Add(target);
				base.ActivateCreatureAbility(destroyTargetsList);
			}
			else
			{
				Customization.CreatureMovedToNode(card.Game, target, target.HostNode);
			}


			// The sacrifice is cleared, so the next activation needs a new one.
			chosenSacrifice = null;
			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_MoveExhausted(this);
		}
	}
}
