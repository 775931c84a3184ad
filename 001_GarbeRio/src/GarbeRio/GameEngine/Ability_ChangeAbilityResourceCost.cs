namespace GarbeRio.GameEngine
{
	#region Ability_ChangeAbilityResourceCost
	/// <summary>
	///     Ability for Winged Warrior that increases the resources cost of the target creature's ability by 2.
	/// </summary>
	public class Ability_ChangeAbilityResourceCost: Ability
	{
		public Ability_ChangeAbilityResourceCost( Card owner ): base( owner )
		{
			cEffect                   = new CreatureEffect();
			cEffect.okIfInStronghold  = true;
			cEffect.effect            = new CreatureStats();
		}

		public Ability_ChangeAbilityResourceCost( Ability_ChangeAbilityResourceCost c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			if( this.card is Spell )
			{
				this.card.Game.PlayerWithID( this.card.Owner ).RemoveCardFromHand( this.card );
			}

			Creature c = targetObjects[ 0 ];
			// A target with no ability counts as a successful activation, and the after-activation
			// step is skipped.
			if (c.Ability == null)
			{
				return true;
			}
			// Stacks: each activation adds another 2 to the target's ability cost.
			c.Ability.increaseResourceCost += 2; // increase targeted card's ability cost by 2

			// The Ability.Activate... methods don't do this for us
			AfterAbilityActivation();

			return true;
		}

		public override object Clone()
		{
			return new Ability_ChangeAbilityResourceCost( this );
		}
	}
	#endregion
}
