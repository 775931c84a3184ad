/*
 * Moves the source creature itself onto one target node and reports the move. targetType limits
 * targets to friendly nodes, and nEffect limits them to empty ones.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_MoveUnitToConqueredNode : Ability
	{
		public Ability_MoveUnitToConqueredNode(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = true;
			cEffect.effect = new CreatureStats();
			nEffect = new NodeEffect();
			nEffect.onlyEmptyNodes = true;
			targetType = TARGET.FRIENDLY_NODE;
		}

		public Ability_MoveUnitToConqueredNode(Ability_MoveUnitToConqueredNode c)
			: base(c)
		{
		}

		public override bool ActivateNodeAbility(List<Node> targetObjects)
		{
			if (targetObjects == null || targetObjects.Count != 1) return false;
			
			if (card is Spell)
			{
				// A spell leaves the hand only when it was not set off by a trigger.
				if (trigger == null)
					card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
			}

	
			Creature creature = card as Creature;
			creature.HostNode = targetObjects[0];
			// The move is reported after HostNode is set, so CreatureMovedToNode sees the new
			// node.
			Customization.CreatureMovedToNode(card.Game, creature, creature.HostNode);

			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_MoveUnitToConqueredNode(this);
		}
	}
}
