namespace GarbeRio.GameEngine
{
	#region Ability_AvatarOfOsiris
	/// <summary>
	///     Ability for Avatar of Osiris that adds strength to the target equal to the number of Creatures in the target owner's graveyard.
	/// </summary>
	public class Ability_AvatarOfOsiris: Ability
	{
		public Ability_AvatarOfOsiris( Card owner ): base( owner )
		{
			cEffect                   = new CreatureEffect();
			cEffect.okIfInStronghold  = true;
			cEffect.effect            = new CreatureStats();
		}

		public Ability_AvatarOfOsiris( Ability_AvatarOfOsiris c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			if( this.card is Spell )
			{
				this.card.Game.PlayerWithID( this.card.Owner ).RemoveCardFromHand( this.card );
			}

			// The target list is not checked, so callers must supply at least one target.
			Creature target    = targetObjects[ 0 ];
			Player   player    = this.card.Game.PlayerWithID( target.Owner );
			// The strength bonus equals the number of creatures in the target owner's graveyard.
			// For example, 4 dead units give +4, and 0 adds nothing.
			int      deadUnits = player.Graveyard.CountUnits();
			( this.cEffect.effect as CreatureStats ).strength = deadUnits;

			// The bonus is additive, so activating twice stacks two counts.
			target.ApplyAbilityEffectAdditive( cEffect.effect );

			// The Ability.Activate... methods don't do this for us
			AfterAbilityActivation();

			return true;
		}

		public override object Clone()
		{
			return new Ability_AvatarOfOsiris( this );
		}
	}
	#endregion
}
