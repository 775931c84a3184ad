namespace GarbeRio.GameEngine
{
	#region Ability_ActionFromDiscard
	/// <summary>
	///     Ability to move an action from the discard pile to the deck
	/// </summary>
	public class Ability_ActionFromDiscard: Ability
	{
		public Ability_ActionFromDiscard( Card owner ): base( owner ) {}

		public Ability_ActionFromDiscard( Ability_ActionFromDiscard c ): base( c ) {}

		public override bool ActivatePlayerAbility()
		{
			Player player = this.card.Game.PlayerWithID( this.card.Owner );
			// Takes the topmost action; null means there is nothing to recover, and nothing is
			// changed.
			Spell  action = this.card.Game.PlayerWithID( player.PlayerID ).GetTopActionFromGraveyard( null );
			if( action == null )
			{
				return false;
			}

			if( this.card is Spell )
			{
				this.card.Game.PlayerWithID( this.card.Owner ).RemoveCardFromHand( this.card );
			}

			player.RemoveCardFromGraveyard( action );
			// The action is put back into the deck and then drawn, which routes it into the hand
			// through the normal draw path.
			player.AddCardToDeck( new GarbeRio.GameEngine.Deck.CardInfo( action.CardClass, action.CardID ) );
			// abilityRelated true stops the remote controller from asking the server for the whole
			// hand again.
			this.card.Game.PlayController.DrawCards( player.PlayerID, 1, true, false );

			// The Ability.Activate... methods don't do this for us
			AfterAbilityActivation();

			return true;
		}

		public override object Clone()
		{
			return new Ability_ActionFromDiscard( this );
		}
	}
	#endregion
}
