/*
 * Works in two steps. The first Activate asks for a friendly creature as sacrifice and returns
 * false. Once chosenSacrifice is set, the next Activate switches to an adjacent-node target and
 * runs the base activation. ActivateNodeAbility then moves the creature there, clears the
 * sacrifice and reports the move.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_MoveFriendlyUnitToAdjacentNode : Ability
	{
		public Ability_MoveFriendlyUnitToAdjacentNode(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = true;
			cEffect.effect = new CreatureStats();

			nEffect = new NodeEffect();
			// Only empty nodes are allowed as destinations.
			nEffect.onlyEmptyNodes = true;
		}

		public Ability_MoveFriendlyUnitToAdjacentNode(Ability_MoveFriendlyUnitToAdjacentNode c)
			: base(c)
		{
		}

		public override bool Activate()
		{
			if (chosenSacrifice == null)
			{
				// targetType is switched between the two steps, so it describes whichever choice
				// is pending.
				targetType = TARGET.FRIENDLY_CREATURE;
				FireSacrificeRequiredEvent();
				return false;
			}

			targetType = TARGET.ANY_ADJACENT_NODE;
			return base.Activate();
		}

		public override bool ActivateNodeAbility(List<Node> targetObjects)
		{
			if (targetObjects == null || targetObjects.Count != 1) return false;

			if (card is Spell)
			{
				if (trigger == null)
					card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
			}
	

			Node targetNode = targetObjects[0];

			Creature creature = chosenSacrifice as Creature;
			creature.HostNode = targetNode;
			// The sacrifice is cleared before the move is reported, so the next Activate starts
			// again at the creature step.
			chosenSacrifice = null;

			Customization.CreatureMovedToNode(card.Game, creature, targetNode);
			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_MoveFriendlyUnitToAdjacentNode(this);
		}
	}
}
