namespace GarbeRio.GameEngine
{
	#region Ability_Bies
	/// <summary>
	///     Ability that copies the card's damage taken to its effect.
	/// </summary>
	public class Ability_Bies: Ability
	{
		public Ability_Bies( Card owner ): base( owner ) {}

		public Ability_Bies( Ability_Bies c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			if( targetObjects == null || targetObjects.Count != 1 ) // not null, only one target
			{
				return false;
			}

			if( this.card is Spell ) // remove card from hand if it is a spell
			{
				GameConstants.Trigger? myTrigger = this.trigger;
				// A spell that fires from a trigger stays in hand; only direct play removes it.
				if (!myTrigger.HasValue)
				{
					this.card.Game.PlayerWithID( this.card.Owner ).RemoveCardFromHand( this.card );
				}
			}
			Creature c = this.card as Creature;
			// The host's own damage taken is copied into the effect, so the base activation
			// applies that value to the target.
			int? damageTaken = (c.GetActiveStats() as GarbeRio.GameEngine.CreatureStats).damageTaken;
			(this.cEffect.effect as GarbeRio.GameEngine.CreatureStats).damageTaken = damageTaken;

			base.ActivateCreatureAbility( targetObjects );

			return true;
		}

		public override object Clone()
		{
			return new Ability_Bies( this );
		}
	}
	#endregion
}
