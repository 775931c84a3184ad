/*
 * Returns one target creature to its original owner's deck, draws a card for that player and adds
 * nEffect to the creature's former node. The node then becomes deployable for the target's owner.
 * The original owner gets one free, non-optional deployment that exhausts the deployed unit.
 */
using System.Collections.Generic;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine
{
	public class Ability_MasterYuMing : Ability
	{
		public Ability_MasterYuMing(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = false;
			cEffect.effect = new CreatureStats();
		}

		public Ability_MasterYuMing(Ability_MasterYuMing c)
			: base(c)
		{
		}

		public override bool ActivateCreatureAbility(List<Creature> targetObjects)
		{
			if (targetObjects == null || targetObjects.Count != 1) return false;

			if (card is Spell)
				card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);

			Creature target = targetObjects[0];
			Player controller = card.Game.PlayerWithID(target.OriginalOwner);

			// get host node for creature
			Node hostNode = target.HostNode;

			// destroy creature and allow player to deploy it
			target.Removed();
			// The draw passes two false flags, the same ones used by the other return-to-deck
			// abilities.
			controller.AddCardToDeck(new Deck.CardInfo(target.CardClass, target.CardID));
			card.Game.PlayController.DrawCards(controller.PlayerID, 1, false, false);

			hostNode.AddEffect(nEffect);

			NodeStats hostStats = hostNode.GetActiveStats() as NodeStats;
			// onlyDeployedCreature is set on the nEffect field after that effect was added to the
			// node.
			nEffect.onlyDeployedCreature = true;

			if (target.Owner == Player.PLAYER_ID.P1)
			{
				hostStats.deployableForP1 = true;
			}
			else if (target.Owner == Player.PLAYER_ID.P2)
			{
				hostStats.deployableForP2 = true;
			}

			PlayerStats stats = card.Game.PlayerWithID(target.OriginalOwner).GetPlayerStats() as PlayerStats;
			// Both counters are set to 1 rather than increased, so repeated activations do not add
			// up.
			stats.deployUnitsForFree = 1;
			stats.nonOptionalDeployment = 1;
			hostStats.deployableForOwnerButExhausts = true;

			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_MasterYuMing(this);
		}
	}
}
