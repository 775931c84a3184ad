/*
 * Runs a fight between a creature and a defender with the attacker's event-helper damage values
 * zeroed, so the attacker takes no damage back. ActivateCreatureAbility only checks for exactly
 * one target between the before and after hooks. The fight itself runs in CustomFight, which links
 * the two creatures through previousAttackedUnit, fires the ATTACKS and ATTACKED triggers, calls
 * ResolveCustomFight and then fires the outcome triggers. ResolveCustomFight computes the result
 * twice and returns the adjusted second result.
 */
namespace GarbeRio.GameEngine
{
	#region Ability_AttackTakingNoDamage
	/// <summary>
	///     Ability for attacking without receiving damage back
	/// </summary>
	public class Ability_AttackTakingNoDamage: Ability
	{
		public Ability_AttackTakingNoDamage( Card owner ): base( owner ) {}

		public Ability_AttackTakingNoDamage( Ability_AttackTakingNoDamage c ): base( c ) {}

		public override bool ActivateCreatureAbility( System.Collections.Generic.List< Creature > targetObjects )
		{
			// BeforeAbilityActivation runs even when the target check below fails and returns
			// false, while AfterAbilityActivation runs only on success.
			BeforeAbilityActivation();

			if( targetObjects == null || targetObjects.Count != 1 ) // not null, only one target
			{
				return false;
			}

			AfterAbilityActivation();

			return true;
		}

		public override object Clone()
		{
			return new Ability_AttackTakingNoDamage( this );
		}

		/// <summary>
		/// Only the NOT_OVER, DEFENDER_WINS and both-die outcomes return RecordMove(true).
		/// ATTACKER_WINS falls through to the final CheckData and returns true, as do a null
		/// defender and a creature destroyed or left without a host node by the opening triggers.
		/// </summary>
		public bool CustomFight( Creature critter, Creature defender )
		{
			if( defender != null )
			{
				critter.previousAttackedUnit  = defender; // required to resolve lifesteal
				defender.previousAttackedUnit = critter;

				critter.Trigger( GameConstants.Trigger.ATTACKS ); // handle for ATTACKS
				defender.Trigger( GameConstants.Trigger.ATTACKED );
				critter.CheckData();
				defender.CheckData();

				// The triggers and CheckData calls above can destroy either creature or clear its
				// host node, so the fight is skipped unless both remain.
				if( !critter.IsDestroyed && !defender.IsDestroyed && critter.HostNode != null && defender.HostNode != null )
				{
					// Only fire the event if the client will generate animations for them, i.e., they have a visual component.
					if( AIExtensions.OkToFireEvents() )
					{
						card.Game.PlayController.FireFightStartingEvent();
					}

					Customization.FIGHT_RESULT fightResult = ResolveCustomFight( defender, critter );

					critter.Trigger( GameConstants.Trigger.AFTER_FIGHT ); // after fight compare done; both creatures
					defender.Trigger( GameConstants.Trigger.AFTER_FIGHT );
					critter.CheckData();
					defender.CheckData();
					if( fightResult == Customization.FIGHT_RESULT.ATTACKER_WINS )
					{
						critter.Trigger( GameConstants.Trigger.KILLED_ENEMY );
						critter.Trigger( GameConstants.Trigger.FIGHT_OVER );
					}
					else if( fightResult == Customization.FIGHT_RESULT.NOT_OVER )
					{
						critter.Trigger( GameConstants.Trigger.FIGHT_OVER );
						defender.Trigger( GameConstants.Trigger.FIGHT_OVER );
						Customization.CreatureFinishedAttack( critter );
						return card.Game.PlayController.RecordMove(true);
					}
					else if( fightResult == Customization.FIGHT_RESULT.DEFENDER_WINS )
					{
						defender.Trigger( GameConstants.Trigger.KILLED_ENEMY );
						defender.Trigger( GameConstants.Trigger.FIGHT_OVER );
						return card.Game.PlayController.RecordMove(true);
					}
					else // both die
					{
						critter.Trigger( GameConstants.Trigger.KILLED_ENEMY );
						defender.Trigger( GameConstants.Trigger.KILLED_ENEMY );
						return card.Game.PlayController.RecordMove(true);
					}
				}
				else
				{
					return true;
				}
			}

			// Update the post-fight creature states
			critter.CheckData();

			return true;
		}

		private Customization.FIGHT_RESULT ResolveCustomFight( Creature defender, Creature attacker )
		{
			Customization.FightEventHelper attackerEventHelper;
			Customization.FightEventHelper defenderEventHelper;
			// The first CheckFightResult call (flag false) fills the helpers passed to
			// ApplyFightEffects, and its result is discarded. The second call (flag true) supplies
			// the returned result and the helpers used for the fight event.
			Customization.CheckFightResult( attacker, defender, out attackerEventHelper, out defenderEventHelper, false );

			Customization.FightEventHelper preAttackerEventHelper;
			Customization.FightEventHelper preDefenderEventHelper;
			Customization.FIGHT_RESULT     preFightResult = Customization.CheckFightResult( attacker, defender, out preAttackerEventHelper, out preDefenderEventHelper, true );
			// A defender win becomes NOT_OVER and a tie becomes ATTACKER_WINS. For example, a TIE
			// reaches CustomFight as ATTACKER_WINS, so KILLED_ENEMY and FIGHT_OVER fire on the
			// attacker only.
			if( preFightResult == Customization.FIGHT_RESULT.DEFENDER_WINS )
			{
				preFightResult = Customization.FIGHT_RESULT.NOT_OVER;
			}
			else if( preFightResult == Customization.FIGHT_RESULT.TIE )
			{
				preFightResult = Customization.FIGHT_RESULT.ATTACKER_WINS;
			}

			// Make sure creatures don't take damage in the fight resolution
			attackerEventHelper.normal      = 0;
			attackerEventHelper.quick       = 0;
			attackerEventHelper.slow        = 0;
			preAttackerEventHelper.normal   = 0;
			preAttackerEventHelper.quick    = 0;
			preAttackerEventHelper.slow     = 0;

			// Resolve key effects that will affect the fight result
			Customization.ApplyFightEffects( attacker, defender, attackerEventHelper, defenderEventHelper );

			if( AIExtensions.OkToFireEvents() )
			{
				Customization.FireFightEvent( attacker, preAttackerEventHelper, defender, preDefenderEventHelper );
			}

			return preFightResult;
		}
	}
	#endregion
}
