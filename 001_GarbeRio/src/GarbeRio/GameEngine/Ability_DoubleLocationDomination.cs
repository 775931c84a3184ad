/*
 * Gives the owner domination equal to what the source creature's host node yields for them, by
 * building a resource change and running the base player activation. A source in a Stronghold
 * returns false.
 */
namespace GarbeRio.GameEngine
{
	public class Ability_DoubleLocationDomination : Ability
	{
		public Ability_DoubleLocationDomination(Card owner)
			: base(owner)
		{
		}

		public Ability_DoubleLocationDomination(Ability_DoubleLocationDomination c)
			: base(c)
		{
		}

		public override bool ActivatePlayerAbility()
		{
			Creature source = card as Creature;
			if (source.HostNode is Stronghold) return false; // can't be used in stronghold

			// For example, a node giving 2 domination produces CreateResourceChange(0, 2).
			int domination = source.HostNode.GetDominationForPlayer(card.Owner);
			pEffect = Customization.CreateResourceChange(0, domination);
			return base.ActivatePlayerAbility();
		}

		public override object Clone()
		{
			return new Ability_DoubleLocationDomination(this);
		}
	}
}
