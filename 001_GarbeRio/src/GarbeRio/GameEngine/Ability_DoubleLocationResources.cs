/*
 * Gives the owner resources equal to what the source creature's host node yields for them, by
 * building a resource change and running the base player activation. A source in a Stronghold
 * returns false.
 */
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine
{
	public class Ability_DoubleLocationResources : Ability
	{
		public Ability_DoubleLocationResources(Card owner)
			: base(owner)
		{
		}

		public Ability_DoubleLocationResources(Ability_DoubleLocationResources c)
			: base(c)
		{
		}

		public override bool ActivatePlayerAbility()
		{
			Creature source = card as Creature;
			if (source.HostNode is Stronghold) return false; // can't be used in stronghold

			// For example, 3 node resources produce CreateResourceChange(3, 0).
			int resources = source.HostNode.GetResourceForPlayer(card.Owner);
			pEffect = Customization.CreateResourceChange(resources, 0);
			return base.ActivatePlayerAbility();
		}

		public override object Clone()
		{
			return new Ability_DoubleLocationResources(this);
		}
	}
}
