namespace GarbeRio.GameEngine
{
	#region Ability_Bloodseeker
	/// <summary>
	///     Ability for Bloodseeker that adds bonus to its own strength equal to the number of damaged creatures on the grid.
	/// </summary>
	public class Ability_Bloodseeker: Ability
	{
		public Ability_Bloodseeker( Card owner ): base( owner ) {}

		public Ability_Bloodseeker( Ability_Bloodseeker c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			// Only the first element is used, and it must not be null; the list itself is assumed
			// to be non-null and non-empty.
			if( targetObjects[ 0 ] == null )
			{
				throw new System.Exception( "Ability target is of a wrong type." );
			}

			int wounded = 0;
			foreach( Node n in card.Game.Grid.GetAllNodes() )
			{
				if( n.Card != null )
				{
					// Every occupied node is counted, both sides and including the host. For
					// example, 3 damaged creatures give +3 strength.
					if( (n.Card.GetActiveStats() as CreatureStats).damageTaken > 0 )
					{
						wounded++;
					}
				}
			}
			(this.cEffect.effect as CreatureStats).strength = 1*wounded;

			targetObjects[ 0 ].ApplyAbilityEffectAdditive( cEffect.effect );

			return true;
		}

		public override object Clone()
		{
			return new Ability_Bloodseeker( this );
		}
	}
	#endregion
}
