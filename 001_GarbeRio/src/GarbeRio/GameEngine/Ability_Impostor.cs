/*
 * Swaps the host nodes of the source creature and one other target creature, then reports both
 * moves through CreatureMovedToNode. Movement points and exhaustion are saved before those reports
 * and written back after them. Finally, persistent stats with exhausted true and zero movement are
 * applied to both creatures as replacing effects.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_Impostor : Ability
	{
		public Ability_Impostor(Card owner)
			: base(owner)
		{
		}

		public Ability_Impostor(Ability_Impostor c)
			: base(c)
		{
		}

		public override bool ActivateCreatureAbility(List<Creature> targetObjects)
		{
			if (targetObjects == null || targetObjects.Count != 1) return false;
			// The source cannot swap with itself.
			if (targetObjects[0] == card) return false;

			if (card is Spell)
			{
				// A spell leaves the hand only when it was not set off by a trigger.
				if (trigger == null)
					card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
			}

			Creature source = card as Creature;
			Creature target = targetObjects[0];

			Node sourceNode = source.HostNode;
			Node targetNode = target.HostNode;

			target.HostNode = sourceNode;
			source.HostNode = targetNode;
			target.HostNode = sourceNode;

			// These values are saved before CreatureMovedToNode and restored after it, undoing
			// whatever changes those calls made to them.
			int? sourceMovePoints = (source.GetActiveStats() as CreatureStats).movementPointsUsed;
			int? targetMovePoints = (target.GetActiveStats() as CreatureStats).movementPointsUsed;
			bool sourceExhausted = source.Exhausted;
			bool targetExhausted = target.Exhausted;

			Customization.CreatureMovedToNode(card.Game, source, source.HostNode);
			Customization.CreatureMovedToNode(target.Game, target, target.HostNode);

			// get back the effects
			(source.GetActiveStats() as CreatureStats).movementPointsUsed = sourceMovePoints;
			(target.GetActiveStats() as CreatureStats).movementPointsUsed = targetMovePoints;
			source.Exhausted = sourceExhausted;
			target.Exhausted = targetExhausted;

			// Both creatures end exhausted, with movementPointsUsed 0 in their persistent stats.
			CreatureVariables variables = source.GetPersistentStats();
			(variables as CreatureStats).exhausted = true;
			(variables as CreatureStats).movementPointsUsed = 0;
			source.ApplyEffectReplacing(variables);

			variables = target.GetPersistentStats();
			(variables as CreatureStats).exhausted = true;
			(variables as CreatureStats).movementPointsUsed = 0;
			target.ApplyEffectReplacing(variables);

			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_Impostor(this);
		}
	}
}
