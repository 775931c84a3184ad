namespace GarbeRio.GameEngine
{
	#region Ability_ConsumeForPower
	/// <summary>
	///     Ability for Dragon to destroy target creature and the apply bonus strength equal to target strengh.
	/// </summary>
	public class Ability_ConsumeForPower: Ability
	{
		public Ability_ConsumeForPower( Card owner ): base( owner ) {}

		public Ability_ConsumeForPower( Ability_ConsumeForPower c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			if( targetObjects == null ) // not null
			{
				return false;
			}

			//get total targeted strength
			int? newStr = 0;
			foreach( Creature c in targetObjects )
			{
				// Untargetable creatures add no strength, yet they are still passed to the
				// destroying activation below.
				if( (c.GetActiveStats() as CreatureStats).canBeTargeted == true )
				{
					newStr = newStr + (c.GetActiveStats() as CreatureStats).strength;
				}
			}

			//destroy target then apply strength to self
			base.ActivateCreatureAbility( targetObjects );

			// The second activation must not destroy the Dragon itself. The setting is restored
			// afterwards, so later activations still destroy their targets.
			var destroysTarget = cEffect.destroysTarget;
			cEffect.destroysTarget = false;

			(this.cEffect.effect as CreatureStats).strength = newStr;
			System.Collections.Generic.List< Creature > l = new System.Collections.Generic.List< Creature >();
			l.Add( this.card as Creature );

			base.ActivateCreatureAbility( l );
			cEffect.destroysTarget = destroysTarget;

			return true;
		}

		public override object Clone()
		{
			return new Ability_ConsumeForPower( this );
		}
	}
	#endregion
}
