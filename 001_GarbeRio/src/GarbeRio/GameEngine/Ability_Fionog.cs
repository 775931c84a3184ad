/*
 * Sets one target node to neutral control and destroys any card on it. The source creature then
 * receives the constructor's additive effect of one strength.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_Fionog : Ability
	{
		public Ability_Fionog(Card owner)
			: base(owner)
		{
			// Each activation adds +1 strength to the source creature, because the type is
			// ADDITIVE.
			cEffect = new CreatureEffect();
			cEffect.effect = new CreatureStats();
            (cEffect.effect as CreatureStats).strength = 1;
			cEffect.type = CreatureEffect.TYPE.ADDITIVE;
		}

		public Ability_Fionog(Ability_Fionog c)
			: base(c)
		{
		}


		public override bool ActivateNodeAbility(List<Node> targetObjects)
		{
			if (targetObjects == null || targetObjects.Count != 1) return false;

			Node targetNode = targetObjects[0];

			// The occupying card is read first; control is then cleared in both the active and the
			// persistent node stats before that card is destroyed.
			Card other = targetNode.Card;

			(targetNode.GetActiveStats() as NodeStats).controlledBy = Node.NodeOwner.NEUTRAL;
			(targetNode.GetPersistentStats() as NodeStats).controlledBy = Node.NodeOwner.NEUTRAL;
			if (other != null)
			{
				other.Destroyed();
			}


			// A REPLACE type would replace the source's stats rather than add to them.
			if (cEffect != null)
			{
				if (cEffect.type == CreatureEffect.TYPE.ADDITIVE)
					(card as Creature).ApplyAbilityEffectAdditive(cEffect.effect);
				else if (cEffect.type == CreatureEffect.TYPE.REPLACE)
					(card as Creature).ApplyAbilityEffectReplacing(cEffect.effect, false);
			}

			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_Fionog(this);
		}
	}
}
