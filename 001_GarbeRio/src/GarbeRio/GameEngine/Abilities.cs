using System;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// All data should be public so it can be easily passed around and edited.
	/// (No private templates, gets accessors, or setters)
	/// </summary>
	public class CreatureEffect : IComparable
	{
		public int creatureEffectID;     
		public TYPE type; 
		/// <summary>
		/// The data to be added to or overwritten on a Stats object.
		/// </summary>
		public CreatureVariables effect;
		/// <summary>
		/// Stamped when the effect is added. The effect expires once this plus lengthInTurns
		/// reaches the current turn.
		/// </summary>
		public int turnWhenApplied;
		/// <summary>
		/// Duration of this effect in turns.
		/// </summary>
		public int lengthInTurns;
		/// <summary>
		/// Is the replace or additive.
		/// </summary>
		public enum TYPE{ADDITIVE = 1 ,REPLACE = 2};
		/// <summary>
		/// Written when the effect soaks damage; the same amount goes back onto damageTaken when
		/// the effect expires.
		/// </summary>
		public int absorbedDamage;
		/// <summary>
		/// Parameter regulating the HitSelectors target validation process
		/// </summary>
		public bool destroysTarget;
		public bool removesTarget;
		public bool okIfInStronghold;
		public int minimumStrength;
		public int maximumStrength;
		public bool damageTakenIfNotDestroyed;
		public int maximumBaseCost;
		public int minimumDamageTaken;
		
		public CreatureEffect()
		{			
		}
		/// <summary>
		/// The effect data is deep-copied through MakeCopy, so c.effect must not be null.
		/// creatureEffectID is not carried over.
		/// </summary>
		public CreatureEffect(CreatureEffect c)
		{
			type = c.type;
			effect = c.effect.MakeCopy();
			turnWhenApplied = c.turnWhenApplied;
			lengthInTurns = c.lengthInTurns;
			absorbedDamage = c.absorbedDamage;
			destroysTarget = c.destroysTarget;
			removesTarget = c.removesTarget;
			okIfInStronghold=c.okIfInStronghold;
			minimumStrength=c.minimumStrength;
			maximumStrength=c.maximumStrength;
			damageTakenIfNotDestroyed=c.damageTakenIfNotDestroyed;
			maximumBaseCost = c.maximumBaseCost;
			minimumDamageTaken = c.minimumDamageTaken;
		}
		
		/// <summary>
		/// Orders by type, so ADDITIVE (1) sorts before REPLACE (2). The argument must be a
		/// CreatureEffect or the cast throws.
		/// </summary>
		public int CompareTo(object x)
		{	
			return (int)this.type - (int)((CreatureEffect)x).type;			
		}

	}


	public abstract class PlayerVariables
	{
		/// <summary>
		/// The player to whom those variables belong. Set to null in AI copies.
		/// </summary>
		protected Player player;
		public PlayerVariables(Player aOwner)
		{
			player = aOwner;
		}
		public abstract PlayerVariables MakeCopy();
		public abstract void ApplyReplacing(PlayerVariables newData);
		public abstract bool ApplyAdditive(PlayerVariables newData, bool test);
	}
	public abstract class NodeVariables
	{
		protected Node node;
		public NodeVariables(Node aOwner)
		{
			node = aOwner;
		}
		public abstract NodeVariables MakeCopy();
		public abstract void ApplyReplacing(NodeVariables newData);
		public abstract void ApplyAdditive(NodeVariables newData);
		public abstract void SwapOwner();
	}
	
	public abstract class CreatureVariables
	{
		protected Creature creature;
		public CreatureVariables(Creature aOwner)
		{
			creature = aOwner;
		}
		public void SetCreature(Creature c)
		{
			creature = c;
		}

		public abstract CreatureVariables MakeCopy();
		public abstract void ClearSpecialAbilities();

		/// <summary>
		/// Creature passes true for permanent ability changes to persistent stats and false for
		/// temporary overlays on active stats.
		/// </summary>
		public abstract void ApplyReplacing(CreatureVariables newData, bool realEffect = true);
		public abstract void ApplyAdditive(CreatureVariables newData, bool realEffect);
		public abstract void SwapOwner();
		public abstract void PreventConquerEffect(Card card);	
		
	}
	
	
	
}
