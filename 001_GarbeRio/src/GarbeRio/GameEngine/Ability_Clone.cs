namespace GarbeRio.GameEngine
{
	#region Ability_Clone
	/// <summary>
	///     Ability for Creature Clone cards.
	///     Takes over the target creature's class, abilities and stats.
	/// </summary>
	public class Ability_Clone: Ability
	{
		public Ability_Clone( Card owner ): base( owner )
		{
			cEffect                   = new CreatureEffect();
			cEffect.okIfInStronghold  = true;
			cEffect.effect            = new CreatureStats();
		}

		public Ability_Clone( Ability_Clone c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			// Exactly one target is required; zero or several targets throw rather than returning
			// false.
			if( targetObjects.Count != 1 ) // only one target possible
			{
				throw new System.Exception( "Ability given too many targets." );
			}

			Creature targetCreature = targetObjects[ 0 ];
			if( targetCreature == null || !(targetCreature is Creature) ) // not null and of right type
			{
				throw new System.Exception( "Ability target is of a wrong type." );
			}

			Creature newCard = this.card as Creature;

			// The base activation runs before the host's abilities are cleared, because clearing
			// replaces this very ability.
			bool returnVal = base.ActivateCreatureAbility( targetObjects );
			if (!returnVal)
			{
				return false;
			}

			Node   saveLocation = newCard.HostNode;
			// The host node is detached while abilities are cleared and copied, so board-side
			// effects are not triggered. It is restored afterwards.
			newCard.HostNode    = null;
			newCard.ClearAllAbilitiesAndEffects();

			// Copy old target but stick with new position
			Creature cOld   = CardManager.GetCopyOfCard( targetCreature.CardClass ) as Creature; // get a copy without an owner
			cOld.NewOwner( newCard.Owner );
			newCard.CopyAbilitiesFrom( cOld );
			newCard.HostNode      = saveLocation; // copying abilities might remove host node, so reassign here

			CreatureStats newStats = ( cOld.GetPersistentStats().MakeCopy() ) as GarbeRio.GameEngine.CreatureStats;
			// Exhaustion is carried over so cloning cannot refresh a creature that has already
			// acted.
			newStats.exhausted = newCard.Exhausted; // keep the exhaustion of the card but take over the other stats
			newCard.ApplyAbilityEffectReplacing( newStats, false );
			newCard.CardClass      = targetCreature.CardClass;
			newCard.SpecialFeatureDescriptionKey = cOld.SpecialFeatureDescriptionKey;

			// Do not overwrite the clone reason
			if (newCard.reasonForClassChange == Card.ClassChangeReason.UNKNOWN)
			{
				newCard.reasonForClassChange = Card.ClassChangeReason.CLONE;
			}

			return true;
		}

		public override object Clone()
		{
			return new Ability_Clone( this );
		}
	}
	#endregion
}
