/*
 * Holds a creature's nullable combat, movement and targeting values. In a CreatureStats passed in
 * as an effect, a null field means "leave this one as it is". ApplyReplacing overwrites fields
 * with the incoming non-null values. ApplyAdditive adds most numeric fields, reduces incoming
 * damage by toughness, and then clamps the results through MaintainLimits. When an owning Creature
 * is set, strength, damage and stamina changes are reported to it through GotStrength, TookDamage,
 * WasHealed and HaveEffectsAbsorbDamage; MakeCopy passes realEffect false so a copy raises none of
 * the realEffect-gated calls.
 */
using System;


using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine{
	public class CreatureStats : CreatureVariables
	{
		public enum PERSISTENT_STATUS{ NORMAL, LUNAR_ECLIPSE, FOUL_OASIS};
		
		/// <summary>
		/// In an object passed to ApplyReplacing or ApplyAdditive, a null field means the target's
		/// matching field is left unchanged.
		/// </summary>
		public int? movementPoints;
		public int? movementPointsUsed;
		public int? strength;
		public int? damageTaken;
		public int? stamina;
		public int? toughness;
		public int? attackBonus;
		public int? defenseBonus;
		public int? cannotDealDamageForTurns;		
		
		public int? destroyedEndOfTurn;
			
		public bool? removeWhenDestroyed;		
		public bool? exhausted;
		
		
		
		public bool? canConquer;
		public bool? canAttack;
		public bool? canUseAbility;
		public bool? alwaysDestroys;
		public bool? actsFirstWhenAttacking;
		public bool? actsLastWhenAttacking;
		public bool? actsFirstWhenDefending;
		public bool? actsLastWhenDefending;
		public bool? canMoveWhileDamaged;
		public bool? canBeTargeted;
		public bool? canReceiveEffects;
		public bool? canBeTargetedBySpells;		
	
		public int? drawCardsWhenDestroyed;
		/// <summary>
		/// The Apply methods copy this only when the incoming value is not NORMAL, so only
		/// ClearSpecialAbilities and Defaults set it back to NORMAL.
		/// </summary>
		public PERSISTENT_STATUS pStatus;
			
		/// <summary>
		/// Leaves the creature unset, so the Apply methods' creature != null checks skip every
		/// notification.
		/// </summary>
		public CreatureStats() : base(null){
			
		}
		public CreatureStats( Creature owner) : base (owner){
			
		}			
		/// <summary>
		/// Leaves every field unchanged.
		/// </summary>
		public override void SwapOwner(){
		}
		
		/// <summary>
		/// Only one card class has an effect here: it sets pStatus to FOUL_OASIS. Every other class
		/// leaves the stats alone.
		/// </summary>
		public override void PreventConquerEffect( Card card)
		{

			switch(card.CardClass)
			{
			case 154:
				pStatus = PERSISTENT_STATUS.FOUL_OASIS;
				break;
			default:
				break;
			}			
		}
		
		/// <summary>
		/// Builds the copy by replaying this object's non-null fields through ApplyReplacing with
		/// realEffect false, so the shared creature gets no GotStrength, TookDamage or WasHealed
		/// calls.
		/// </summary>
		public override CreatureVariables MakeCopy(){
			CreatureStats cs = new CreatureStats();
			cs.SetCreature( creature);
			cs.ApplyReplacing( this, false);
			
			return cs;
		}
		
		/// <summary>
		/// Returns 0 while cannotDealDamageForTurns is positive; otherwise strength plus
		/// attackBonus, with nulls counted as 0 (strength 3, attackBonus 1 gives 4).
		/// </summary>
		public int	StrikePower(){
			int strikePower;

			if (cannotDealDamageForTurns!=null) if ((int)cannotDealDamageForTurns > 0) return 0;
			
			strikePower = (strength!=null?(int)strength:0) + 
				( attackBonus!=null?(int)attackBonus:0);

			return strikePower;
		}
		
		/// <summary>
		/// Unlike Defaults, this keeps strength, damageTaken, movementPointsUsed, exhausted,
		/// destroyedEndOfTurn and removeWhenDestroyed as they are.
		/// </summary>
		public override void ClearSpecialAbilities(){
			movementPoints =1;
			stamina = 0;
			toughness = 0;
			attackBonus = 0;
			defenseBonus= 0;
			drawCardsWhenDestroyed = 0;
			cannotDealDamageForTurns = 0;
			canConquer = true;
			canAttack = true;
			canUseAbility = true;
			alwaysDestroys = false;
			actsFirstWhenAttacking = false;
			actsLastWhenAttacking = false;
			actsFirstWhenDefending = false;
			actsLastWhenDefending = false;
			canMoveWhileDamaged = true;
			canBeTargeted = true;
			canBeTargetedBySpells = true;
			canReceiveEffects = true;
			pStatus = PERSISTENT_STATUS.NORMAL;
		}

		/// <summary>
		/// Requires newData to be exactly the same runtime type and throws otherwise. It does not
		/// call MaintainLimits, so replaced values are not clamped.
		/// </summary>
		public override void ApplyReplacing(CreatureVariables newData, bool realEffect){
			if ( this.GetType() != newData.GetType()){
				throw new InvalidOperationException("Wrong type of EffectVariables applied to Creature.");
			}
			
			int oldStr, newStr;
			int oldDam, newDam;

			CreatureStats nd = newData as CreatureStats;
			
			if ( nd.movementPoints != null ){
				movementPoints = nd.movementPoints;
			}
			if ( nd.movementPointsUsed != null ){
				movementPointsUsed =nd.movementPointsUsed;
			}
			
			if ( nd.strength != null ){
				oldStr = (strength!=null?(int)strength:0);
				strength = nd.strength;
				newStr = (strength!=null?(int)strength:0);
				// The creature is told about the change, not the new total: strength 2 replaced by
				// 5 calls GotStrength(3), and 5 replaced by 2 calls GotStrength(-3).
				if (( newStr - oldStr != 0) && (creature!=null))
				{
					if (realEffect)
						creature.GotStrength(newStr - oldStr);
				}
			}
			if ( nd.damageTaken != null ){
			
				oldDam = (damageTaken!=null?(int)damageTaken:0);
				damageTaken = nd.damageTaken;
				newDam = (damageTaken!=null?(int)damageTaken:0);
				// Damage 1 replaced by 3 calls TookDamage(2); 3 replaced by 1 calls WasHealed(2).
				// An equal value calls neither.
				if ( creature!=null ){
					if ( realEffect){
					if (newDam - oldDam > 0)
						creature.TookDamage(newDam - oldDam);
						if ( newDam - oldDam < 0)
							creature.WasHealed( -(newDam - oldDam) );
					}
				}	
			}
			
			if ( nd.removeWhenDestroyed != null){
				
				removeWhenDestroyed = nd.removeWhenDestroyed;
			
			}
			
			if ( nd.destroyedEndOfTurn != null){
				
				destroyedEndOfTurn = nd.destroyedEndOfTurn;
			
			}
			
			if ( nd.stamina != null){
				stamina = nd.stamina;			
			}
			if ( nd.toughness != null){
				toughness = nd.toughness;			
			}
			if ( nd.attackBonus != null){
				attackBonus = nd.attackBonus;			
			}
			if ( nd.defenseBonus != null){
				defenseBonus = nd.defenseBonus;			
			}
			if ( nd.exhausted != null){
				exhausted = nd.exhausted;			
			}
			
			if ( nd.canConquer !=null){
				canConquer = nd.canConquer;			
			}
			if ( nd.canAttack !=null){
				canAttack = nd.canAttack;			
			}
			if ( nd.canUseAbility !=null){
				canUseAbility = nd.canUseAbility;			
			}
			if ( nd.alwaysDestroys !=null){
				alwaysDestroys = nd.alwaysDestroys;			
			}
			if ( nd.actsFirstWhenAttacking !=null){
				actsFirstWhenAttacking = nd.actsFirstWhenAttacking;			
			}
			if ( nd.actsLastWhenAttacking !=null){
				actsLastWhenAttacking = nd.actsLastWhenAttacking;			
			}
			if ( nd.actsFirstWhenDefending !=null){
				actsFirstWhenDefending = nd.actsFirstWhenDefending;			
			}
			if ( nd.actsLastWhenDefending !=null){
				actsLastWhenDefending = nd.actsLastWhenDefending;			
			}
			if ( nd.canMoveWhileDamaged !=null){
				canMoveWhileDamaged = nd.canMoveWhileDamaged;			
			}
			if ( nd.canBeTargeted != null){
				canBeTargeted = nd.canBeTargeted;			
			}
			if ( nd.canBeTargetedBySpells != null){
				canBeTargetedBySpells = nd.canBeTargetedBySpells;			
			}
			if ( nd.canReceiveEffects != null){
				canReceiveEffects = nd.canReceiveEffects;			
			}
			if ( nd.cannotDealDamageForTurns != null){
				cannotDealDamageForTurns = nd.cannotDealDamageForTurns;			
			}									
			if ( nd.drawCardsWhenDestroyed != null){
				drawCardsWhenDestroyed = nd.drawCardsWhenDestroyed;			
			}			
			if( nd.pStatus != PERSISTENT_STATUS.NORMAL)
				pStatus = nd.pStatus;
		}
		
		/// <summary>
		/// The sums use lifted nullable addition, so a field that is currently null stays null
		/// whatever is added to it.
		/// </summary>
		public override void ApplyAdditive(CreatureVariables newData, bool realEffect){
			if ( this.GetType() != newData.GetType()){
				throw new InvalidOperationException();
			}
			int oldStr, newStr, oldDam, newDam, oldStam, newStam, effectUsed;
			
			CreatureStats nd = newData as CreatureStats;
			
			if ( nd.movementPointsUsed != null ){
				movementPointsUsed = movementPointsUsed + nd.movementPointsUsed;
			}
			
			if ( nd.movementPoints != null ){
				movementPoints = movementPoints + nd.movementPoints;
			}
			
			if ( nd.strength != null ){
				// Strength is added only while total damage, counting the incoming damage, stays
				// below strength + stamina + toughness. For example, damage 1, incoming 0 and
				// strength 2 passes (1 < 2). A null damageTaken or strength makes the comparison
				// false.
				if ( damageTaken + (nd.damageTaken!=null?(int)nd.damageTaken:0) < 
				     strength + ( stamina!=null?(int)stamina:0) + ( toughness!=null?(int)toughness:0)){
					oldStr = (strength!=null?(int)strength:0);
					strength = strength + nd.strength;
					newStr = (strength!=null?(int)strength:0);
					if (( newStr - oldStr > 0) && (creature!=null))
					{					
						creature.GotStrength(newStr - oldStr);
					}
				}
			}

			if ( nd.damageTaken != null ){
				// Positive incoming damage is reduced by toughness and floored at 0, so 3 damage
				// against toughness 1 adds 2, and 1 against toughness 1 adds 0. Negative amounts
				// pass through unreduced.
				oldDam = (nd.damageTaken!=null?(int)nd.damageTaken:0);
				if ( oldDam > 0)
				{
					oldDam -= ( toughness!=null?(int)toughness:0);
					if ( oldDam < 0)
						oldDam = 0;
				}
				
				damageTaken = damageTaken + oldDam;

				if ( creature!=null ){
					// Only a positive, already reduced amount reaches the creature.
					// HaveEffectsAbsorbDamage is called before TookDamage, and TookDamage still
					// receives the full reduced amount.
					if ( realEffect && oldDam > 0){
						effectUsed = 0;
						creature.HaveEffectsAbsorbDamage( oldDam, out effectUsed);
						
						creature.TookDamage( oldDam);
					}
				}			
			}
			
			if ( nd.stamina != null ){
				oldStam = (stamina!=null?(int)stamina:0);
				stamina = stamina + nd.stamina;
				newStam = (stamina!=null?(int)stamina:0);

				// A stamina increase is reported as healing by the amount gained; a decrease is
				// not reported.
				if ( (newStam - oldStam) > 0 && creature!=null)
				{					
					creature.WasHealed(newStam - oldStam);
				}
			}
			
			if ( nd.destroyedEndOfTurn != null){
				if ( destroyedEndOfTurn == null)
					destroyedEndOfTurn = 0;
				destroyedEndOfTurn = nd.destroyedEndOfTurn;
			
			}

			if ( nd.removeWhenDestroyed != null){
				
				removeWhenDestroyed = nd.removeWhenDestroyed;
			
			}
			// Toughness accumulates, but attackBonus and defenseBonus below are replaced, not
			// added.
			if ( nd.toughness != null){
				toughness = toughness + nd.toughness;			
			}
			if ( nd.attackBonus != null){
				attackBonus = nd.attackBonus;			
			}
			if ( nd.defenseBonus != null){
				defenseBonus = nd.defenseBonus;			
			}
			if ( nd.exhausted != null){
				exhausted = nd.exhausted;
				// Clearing exhaustion also resets the movement points used to 0.
				if ( (bool)nd.exhausted == false)
					movementPointsUsed = 0;
			}
			
			if ( nd.canConquer !=null){
				canConquer = nd.canConquer;			
			}
			if ( nd.canAttack !=null){
				canAttack = nd.canAttack;			
			}
			if ( nd.canUseAbility !=null){
				canUseAbility = nd.canUseAbility;			
			}
			if ( nd.alwaysDestroys !=null){
				alwaysDestroys = nd.alwaysDestroys;			
			}
			if ( nd.actsFirstWhenAttacking !=null){
				actsFirstWhenAttacking = nd.actsFirstWhenAttacking;			
			}
			if ( nd.actsLastWhenAttacking !=null){
				actsLastWhenAttacking = nd.actsLastWhenAttacking;			
			}
			if ( nd.actsFirstWhenDefending !=null){
				actsFirstWhenDefending = nd.actsFirstWhenDefending;			
			}
			if ( nd.actsLastWhenDefending !=null){
				actsLastWhenDefending = nd.actsLastWhenDefending;			
			}
			if ( nd.canMoveWhileDamaged !=null){
				canMoveWhileDamaged = nd.canMoveWhileDamaged;			
			}
			if ( nd.canBeTargeted != null){
				canBeTargeted = nd.canBeTargeted;			
			}
			if ( nd.canReceiveEffects != null){
				canReceiveEffects = nd.canReceiveEffects;			
			}
			if ( nd.canBeTargetedBySpells != null){
				canBeTargetedBySpells = nd.canBeTargetedBySpells;			
			}
			if ( nd.cannotDealDamageForTurns != null){
				cannotDealDamageForTurns = nd.cannotDealDamageForTurns;			
			}
			if ( nd.drawCardsWhenDestroyed != null){
				// Unlike the other sums, a null current value counts as 0 here, so this
				// accumulates from nothing.
				drawCardsWhenDestroyed = (drawCardsWhenDestroyed!=null?(int)drawCardsWhenDestroyed:0) + nd.drawCardsWhenDestroyed;			
			}

			if( nd.pStatus != PERSISTENT_STATUS.NORMAL)
				pStatus = nd.pStatus;
			
			// Runs after every field has been applied, so a negative sum such as strength 1 plus
			// -3 ends at 0.
			MaintainLimits();
		}		
		
		/// <summary>
		/// Clamps the numeric fields to non-negative values and caps toughness at 1, so toughness 2
		/// becomes 1 and -1 becomes 0. Null fields stay null.
		/// </summary>
		private void MaintainLimits(){
			if ( damageTaken != null){
				if ( (int)damageTaken < 0)damageTaken = 0;
			}
			if ( movementPoints != null){
				if ( (int)movementPoints < 0)movementPoints = 0;
			}
			if ( movementPointsUsed != null){
				if ( (int)movementPointsUsed < 0)movementPointsUsed = 0;
			}
			if ( strength != null){
				if ( (int)strength < 0) strength = 0;
			}			
			if ( stamina != null){
				if ( (int)stamina < 0) stamina = 0;
			}		
			if ( toughness != null){
				if ( (int)toughness < 0) toughness = 0;
			}						
			
			if ( toughness != null){
				if ( (int)toughness > 1) toughness = 1;
			}
			
			if ( damageTaken != null){
				if ( (int)damageTaken < 0)damageTaken = 0;
			}						
		}
		/// <summary>
		/// Sets a fresh creature's baseline, including strength 1 and no damage.
		/// cannotDealDamageForTurns, destroyedEndOfTurn and removeWhenDestroyed are left as they
		/// are.
		/// </summary>
		public void Defaults(){
			movementPoints = 1;
			movementPointsUsed = 0;
			strength = 1;
			damageTaken = 0;
			stamina = 0;
			toughness = 0;
			attackBonus = 0;
			defenseBonus= 0;
			drawCardsWhenDestroyed = 0;
			exhausted = false;
			canConquer = true;
			canAttack = true;
			canUseAbility = true;
			alwaysDestroys = false;
			actsFirstWhenAttacking = false;
			actsLastWhenAttacking = false;
			actsFirstWhenDefending = false;
			actsLastWhenDefending = false;
			canMoveWhileDamaged = true;
			canBeTargeted = true;
			canBeTargetedBySpells = true;
			canReceiveEffects = true;

			pStatus = PERSISTENT_STATUS.NORMAL;
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public override string ToString(){
			string s = string.Empty;

			return s;			
		}
	}
}
