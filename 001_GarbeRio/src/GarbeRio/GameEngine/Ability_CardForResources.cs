namespace GarbeRio.GameEngine
{
	#region Ability_CardForResources
	/// <summary>
	///     Ability to gain resources equal to the cost of the top card of the owner's graveyard, once per game.
	/// </summary>
	public class Ability_CardForResources: Ability
	{
		public Ability_CardForResources( Card owner ): base( owner ) {}

		public Ability_CardForResources( Ability_CardForResources c ): base( c ) {}

		public override bool ActivatePlayerAbility()
		{
			// The first call only rewrites the trigger to the owner's discard event and reports
			// success; the resource gain happens on a later call.
			if (this.trigger == GameConstants.Trigger.BEFORE_PRIMARY_ABILITY_USED && this.trigger != null)
			{
				// If this is the ability to determine if it is to be activated, set the correct one of P1_DISCARDED / P2_DISCARDED to actually trigger the ability.
				// This way it only triggers on the owner's discard.
				this.trigger = GameConstants.Trigger.P1_DISCARDED;
				if (this.card.Owner == Player.PLAYER_ID.P2)
				{
					this.trigger = GameConstants.Trigger.P2_DISCARDED;
				}
				return true;
			}
			else
			{
				if (usedThisGame)
				{
					// Can only use this ability once per game
					return false;
				}
				Player player = this.card.Game.PlayerWithID( this.card.Owner );
				// Returns the resource cost of the graveyard's top card, which this ability
				// assumes is the one just discarded.
				Card topCard = player.GetTopCardFromGraveyard(); // peek at the topmost card
				(this.pEffect.pEffect as PlayerStats).resources = topCard.ResourceCost; // return its resource cost to Player to update the resources

				return base.ActivatePlayerAbility();
			}
		}

		public override object Clone()
		{
			return new Ability_CardForResources( this );
		}
	}
	#endregion
}
