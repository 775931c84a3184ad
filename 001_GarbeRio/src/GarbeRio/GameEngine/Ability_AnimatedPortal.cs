/*
 * Swaps this creature out for one card taken from its owner's graveyard. The single target is
 * reset, revived and deployed on the node this card occupied, then given one extra strength. Any
 * target count other than one returns false with no change.
 */
namespace GarbeRio.GameEngine
{
	#region Ability_AnimatedPortal
	/// <summary>
	///     Ability for Animated Portal
	/// </summary>
	public class Ability_AnimatedPortal: Ability
	{
		public Ability_AnimatedPortal( Card owner ): base( owner ) {}

		public Ability_AnimatedPortal( Ability_AnimatedPortal c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			if( targetObjects == null || targetObjects.Count != 1 ) // not null, only one target
			{
				return false;
			}

			if( this.card is Spell )
			{
				this.card.Game.PlayerWithID( this.card.Owner ).RemoveCardFromHand( this.card );
			}

			GarbeRio.GameEngine.Player player = this.card.Game.PlayerWithID( this.card.Owner );
			// The node is read before Removed() so the revived target can be deployed onto the
			// same spot.
			GarbeRio.GameEngine.Node   node   = ( this.card as GarbeRio.GameEngine.Creature ).HostNode;
			( this.card as GarbeRio.GameEngine.Creature ).Removed();


			Creature s = targetObjects[ 0 ];
			player.RemoveCardFromGraveyard( s );
			// Later steps use the card returned by the reset, not the graveyard instance.
			s = s.ResetCardToOriginalState() as Creature;
			s.Revived();
			this.card.Game.PlayController.DeployCreature( s, node, this.card.Owner, Customization.DEPLOYABLE_REASON.NONE );

			GarbeRio.GameEngine.CreatureStats stats = s.GetPersistentStats() as GarbeRio.GameEngine.CreatureStats;
			stats.strength = stats.strength + 1;
			s.GotStrength( 1 );

			// The Ability.Activate... methods don't do this for us
			AfterAbilityActivation();

			return true;
		}

		public override object Clone()
		{
			return new Ability_AnimatedPortal( this );
		}
	}
	#endregion
}
