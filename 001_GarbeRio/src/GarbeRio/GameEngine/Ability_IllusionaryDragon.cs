/*
 * Returns one target creature to its original owner's deck and draws a card for that player. The
 * source card's owner gains 3 resources. The target's former node becomes deployable for the
 * target's current owner.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	public class Ability_IllusionaryDragon : Ability
	{
		public Ability_IllusionaryDragon(Card owner)
			: base(owner)
		{
			cEffect = new CreatureEffect();
			cEffect.okIfInStronghold = true;
			cEffect.effect = new CreatureStats();
		}

		public Ability_IllusionaryDragon(Ability_IllusionaryDragon c)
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

			// The 3 resources go to the source card's owner, not to the target's.
			pEffect = Customization.CreateResourceChange(3, 0);
			card.Game.PlayerWithID(card.Owner).ApplyPlayerEffect(pEffect,card,false);

			// get host node for creature
			Node hostNode = target.HostNode;
		
			// hostNode was read just before Removed, so it can still be updated after the creature
			// is gone.
			target.Removed();
			controller.AddCardToDeck(new Deck.CardInfo(target.CardClass, target.CardID));
			card.Game.PlayController.DrawCards(controller.PlayerID, 1, false, false);

			// Any Owner other than P1 or P2 leaves the node's deploy flags unchanged.
			if (target.Owner == Player.PLAYER_ID.P1)
			{
				(hostNode.GetActiveStats() as NodeStats).deployableForP1 = true;
			}
			else if (target.Owner == Player.PLAYER_ID.P2)
			{
				(hostNode.GetActiveStats() as NodeStats).deployableForP2 = true;
			}

			AfterAbilityActivation();
			return true;
		}

		public override object Clone()
		{
			return new Ability_IllusionaryDragon(this);
		}
	}
}
