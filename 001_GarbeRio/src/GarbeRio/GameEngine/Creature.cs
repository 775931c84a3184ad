/*
 * Creature is a card that keeps two stat sets: persistentData holds base stats that abilities
 * change for good, and currentData is rebuilt from it with time-limited effects layered on top.
 * Node effects are owned per creature and are applied to whatever node becomes HostNode and
 * removed when it changes. Damage, healing, strength, removal and class-change notices go out
 * through static events only when AIExtensions.OkToFireEvents allows. Copies made with AI_copy
 * also carry the game, the host node and the time-limited effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarbeRio.GameEngine;

namespace GarbeRio.GameEngine
{
	public class Creature : Card
	{
		/// <summary>
		/// Weights for GetCurrentScore; the weighted sum is multiplied once more by
		/// AI_CREATURE_TOTAL_MULTIPLIER.
		/// </summary>
		public const int AI_CREATURE_TOTAL_MULTIPLIER = 3;
		public const int AI_CREATURE_HP_LEFT_MULTIPLIER = 2;
		public const int AI_CREATURE_AI_ESTIMATE_MULTIPLIER = 1;
		public const int AI_CREATURE_STRENGTH_MULTIPLIER = 1;
		public const int AI_CREATURE_STAMINA_MULTIPLIER = 1;
		public const int AI_CREATURE_TOUGHNESS_MULTIPLIER = 2;		
		
		/// <summary>
		/// Base stats; ability effects and end-of-turn counters write here, and RefreshActiveStats
		/// copies from here.
		/// </summary>
		private CreatureVariables persistentData;
		/// <summary>
		/// Derived stats read by HPLeft, Exhausted and scoring; RefreshActiveStats overwrites it,
		/// dropping any direct ApplyEffect changes.
		/// </summary>
		private CreatureVariables currentData;
		private List<NodeEffect> origNodeEffects = new List<NodeEffect>();
		private List<CreatureEffect> timeLimitedEffects = new List<CreatureEffect>();
		public DEPLOYMENT_STYLE deployment = DEPLOYMENT_STYLE.NORMAL;
		public Creature previousAttackedUnit = null;
		public Creature ()
		{
		}
		/// <summary>
		/// The passed stats are copied so the caller's object is never shared; each passed node
		/// effect gets this creature as EffectParent before a copy of it is stored.
		/// </summary>
		public Creature(CreatureVariables iVars,List<NodeEffect> nodeEffects)
		{
			persistentData = iVars.MakeCopy();
			persistentData.SetCreature(this);
			currentData = persistentData.MakeCopy();
			if(nodeEffects != null)
			{
				foreach (NodeEffect ne in nodeEffects) 
				{
					ne.EffectParent = this;
					origNodeEffects.Add(new NodeEffect(ne));
				}
			}
		}
		public Creature(Creature c) : this(c,null,null,false) {}
		/// <summary>
		/// Only AI copies get the game, the host node and copies of the time-limited effects;
		/// assigning HostNode runs its setter, which applies the node effects to that node.
		/// </summary>
		public Creature(Creature c,Node node, Game game,bool AI_copy) : base(c,AI_copy)
		{
			persistentData = c.persistentData.MakeCopy(); 
			persistentData.SetCreature(this);	
			creatureID = c.creatureID;		
			currentData = c.currentData.MakeCopy(); 
			deployment = c.deployment;
			specialFeatureDescription = c.specialFeatureDescription;
			specialFeatureDescriptionKey = c.specialFeatureDescriptionKey;
			previousAttackedUnit = c.previousAttackedUnit;
			
			foreach(NodeEffect ne in c.origNodeEffects)
			{
				NodeEffect newEffect = new NodeEffect(ne);
				newEffect.EffectParent = this;
				origNodeEffects.Add(newEffect);
			}
			
			if(AI_copy)
			{
				this.game = game;
				HostNode = node;
				foreach(CreatureEffect ce in c.timeLimitedEffects)
				{
					timeLimitedEffects.Add(new CreatureEffect(ce));
				}
			}
		}
		
		public List<NodeEffect> NodeEffects  { get { return origNodeEffects; } }
		
		/// <summary>
		/// Appends copies of the source's node effects to the existing ones rather than replacing
		/// them.
		/// </summary>
		public override void CopyAbilitiesFrom(Card card)
		{
			base.CopyAbilitiesFrom(card);
			Creature c = card as Creature;
			if(c == null)
				return;
			
			foreach(NodeEffect ne in c.origNodeEffects)
			{
				NodeEffect newEffect = new NodeEffect(ne);
				newEffect.EffectParent = this;
				origNodeEffects.Add(newEffect);
			}
			specialFeatureDescription = c.specialFeatureDescription;
			specialFeatureDescriptionKey = c.specialFeatureDescriptionKey;
		}
		
		public override void ClearAllAbilitiesAndEffects()
		{
			base.ClearAllAbilitiesAndEffects();
			timeLimitedEffects.Clear();
		}
		
		/// <summary>
		/// Empties origNodeEffects through the property without calling RemoveNodeEffect on them.
		/// </summary>
		public void ClearNodeEffects()
		{
			NodeEffects.Clear();
		}		
		
		/// <summary>
		/// The description key is left as is, but with an empty description it is no longer used by
		/// the description methods.
		/// </summary>
		public override void ClearAllAbilities()
		{
			base.ClearAllAbilities();
			origNodeEffects.Clear();
			specialFeatureDescription = string.Empty;
			persistentData.ClearSpecialAbilities();
		}
		
		private bool wasDeployed = false;
		public bool WasDeployed 
		{ 
			get{ return wasDeployed;} 
			set{ wasDeployed = value; } 
		}
		
		private Node hostNode = null;
		
		private string specialFeatureDescription = null;
		
		private int specialFeatureDescriptionKey;
		
		private int creatureID;
		
		/// <summary>
		/// Goes through GetActiveStats, so a host node flagged NeedsUpdate is refreshed first.
		/// </summary>
		public bool Exhausted
		{
			get{return ((CreatureStats)GetActiveStats()).exhausted == true;}
			set{((CreatureStats)GetActiveStats()).exhausted = value;}
		}
		
		/// <summary>
		/// strength + stamina - damageTaken from currentData, e.g. 3 + 4 - 2 = 5; all three must be
		/// non-null or the cast throws.
		/// </summary>
		public int HPLeft {
			get {
				CreatureStats stats = (CreatureStats)currentData;							
				return  (int)stats.strength + (int) stats.stamina - (int)stats.damageTaken;
			}			
		}
		public int DamageTaken 
		{
			get
			{
				CreatureStats ghoulStats = (CreatureStats) currentData;	
				return (int)ghoulStats.damageTaken;
			}
		}
		
		/// <summary>
		/// Zero or below counts as destroyed: with 5 HP left, 5 damage returns true.
		/// </summary>
		public bool IsDestroyedIfTookDamage(int damage)
		{
			if(HPLeft - damage <= 0)
				return true;
			return false;
		}
	   
		public static event Action<Creature,int> CreatureTookDamage = delegate{};  
		/// <summary>
		/// The event carries the total once, but the trigger fires per point: 3 damage gives three
		/// TOOK_1PT_OF_DAMAGE triggers; 0 does nothing.
		/// </summary>
		public void TookDamage(int points)
		{
			if(points !=0)
			{				
				if(AIExtensions.OkToFireEvents())
				{
					CreatureTookDamage(this,points);
				}
					
				for(int i=0;i<points;i++)
					Trigger( GameConstants.Trigger.TOOK_1PT_OF_DAMAGE);
			}
		}
		
		public string SpecialFeatureDescription      
		{
			get {return specialFeatureDescription;}
			set {specialFeatureDescription = value;}
		}
		
		public int SpecialFeatureDescriptionKey      
		{
			get {return specialFeatureDescriptionKey;}
			set {specialFeatureDescriptionKey = value;}
		}	
		
		public int CreatureID      
		{
			get {return creatureID;}
			set {creatureID = value;}
		}	
		
		public static event Action <Creature,int> CreatureWasHealed = delegate {};
		public void WasHealed(int points)
		{
			if(points !=0)
			{
				if(AIExtensions.OkToFireEvents())
					CreatureWasHealed(this,points);
			}
		}
		public static event Action <Creature,int> CreatureGotStrength = delegate {};
		public void GotStrength(int points)
		{
			if(points !=0)
			{
				if(AIExtensions.OkToFireEvents())
					CreatureGotStrength(this,points);
			}
		}
		
		/// <summary>
		/// The creature must pass the Customization check and not be destroyed before the base
		/// checks run.
		/// </summary>
		public override bool PrepareForAbilityActivation ()
		{
			if(Customization.CreatureCanActivateAbility(this) && !destroyed)
			{
				if(base.PrepareForAbilityActivation() == true)				
					return true;					
			}
			return false;
		}
		
		/// <summary>
		/// Effects are removed while hostNode still refers to the old node; a destroyed creature is
		/// not placed on the new node, and the new node is flagged so its effects are refreshed
		/// before effects are applied.
		/// </summary>
		public Node HostNode {
			get {
				return this.hostNode;
			}
			set {
				RemoveNodeEffects();
				if (this.hostNode != null)
				{										
					this.hostNode.Card = 	null;					
				}
				if(this.IsDestroyed)
					return;
				this.hostNode = value;
				if (this.hostNode != null) {									
					this.hostNode.Card = this;
					this.hostNode.NeedsUpdate = true;
					
				}
				ApplyNodeEffects();				
			}
		}
		/// <summary>
		/// WasDeployed stays true only until the next trigger of any other kind.
		/// </summary>
		public override void Trigger(GameConstants.Trigger trigger)
		{
			if(trigger == GameConstants.Trigger.DEPLOYED)
				WasDeployed = true;
			else
				WasDeployed = false;
			
			// Counters count down once per END_TURN: a destroyedEndOfTurn of 1 drops to 0, becomes
			// null, destroys the creature, and skips the base trigger.
			if(trigger == GameConstants.Trigger.END_TURN)
			{
				CreatureStats stats = (CreatureStats) persistentData;	
				if(stats.cannotDealDamageForTurns != null)
				{
					CreatureStats currentStats = (CreatureStats) GetActiveStats();
					stats.cannotDealDamageForTurns = stats.cannotDealDamageForTurns - 1;
					if(stats.cannotDealDamageForTurns <=0)
						stats.cannotDealDamageForTurns = null;
					// The new counter is mirrored into the active stats so it holds without a
					// refresh.
					currentStats.cannotDealDamageForTurns = stats.cannotDealDamageForTurns;
					
				}
				if(stats.destroyedEndOfTurn != null)
				{
					stats.destroyedEndOfTurn = stats.destroyedEndOfTurn - 1;
					if(stats.destroyedEndOfTurn <= 0)
					{
						stats.destroyedEndOfTurn= null;
						Destroyed();	
						return;
					}
					
				}
							
			}
			base.Trigger(trigger);	
			
		}
		public override void NewOwner (Player.PLAYER_ID newOwner)
		{
			// An unchanged owner returns early so node effects are not swapped.
			if(Owner == newOwner)
				return;
			base.NewOwner (newOwner);
			foreach(NodeEffect ne in origNodeEffects)
			{
				ne.SwapOwner();
			}
			
		}
		
		
		/// <summary>
		/// Refreshes the host node's effects lazily when it is flagged, then returns currentData.
		/// </summary>
		public CreatureVariables GetActiveStats()
		{
			if (HostNode != null) {
				if (HostNode.NeedsUpdate) {
					HostNode.RefreshEffects();
				}

			}
			return currentData;
		}
		
		
		
		/// <summary>
		/// Refused for destroyed creatures or when Customization rejects the stats; otherwise the
		/// effect is stamped with the current turn.
		/// </summary>
		public void AddTimeLimitedEffect(CreatureEffect ce)
		{
			if(!Customization.CanCreatureReceiveEffect(currentData) || destroyed)
				return;
			
			ce.turnWhenApplied = Game.TurnNumber;
			
			
			
			timeLimitedEffects.Add(ce);
			
			// CompareTo orders by TYPE, so ADDITIVE (1) effects come before REPLACE (2) and
			// replacements are applied last.
			timeLimitedEffects.Sort();
			
			RefreshActiveStats();
		}
		
		/// <summary>
		/// Each effect in list order absorbs up to its strength: 5 damage against strengths 3 and 4
		/// absorbs 3 then 2, total 5; damageTaken itself is not changed here.
		/// </summary>
		public void HaveEffectsAbsorbDamage(int damagePoints,out int absorbed)
		{
			absorbed = 0;
			foreach(CreatureEffect ef in timeLimitedEffects)
			{
				if(damagePoints <=0)
					break;
				int strength = 0;
				if(ef.effect is CreatureStats && ((CreatureStats)ef.effect).strength !=null)
					strength = (int) ((CreatureStats)ef.effect).strength;	
				int points = strength;
				if(damagePoints < strength)
					points = damagePoints;
				damagePoints = damagePoints - points;
				absorbed += points;
				ef.absorbedDamage = points;
			}
		}
		
		/// <summary>
		/// Walks backwards so RemoveAt keeps the remaining indexes valid; an effect applied on turn
		/// 4 for 2 turns expires on turn 6, and the damage it absorbed is taken back off persistent
		/// damageTaken.
		/// </summary>
		public void RefreshActiveStats()
		{
			for(int i = timeLimitedEffects.Count -1; i>=0;i--)
			{
				CreatureEffect ef = timeLimitedEffects[i];
				if(ef.turnWhenApplied + ef.lengthInTurns <= Game.TurnNumber)
				{
					CreatureStats pdata=(CreatureStats) persistentData;
					pdata.damageTaken = pdata.damageTaken-timeLimitedEffects[i].absorbedDamage;
					timeLimitedEffects.RemoveAt(i);					
				}
			}
			currentData = persistentData.MakeCopy();
			foreach(CreatureEffect ef in timeLimitedEffects)
			{
				if (ef.type == CreatureEffect.TYPE.ADDITIVE)
					currentData.ApplyAdditive(ef.effect, false);
				else
					currentData.ApplyReplacing(ef.effect, false);
			}
		}
		public CreatureVariables GetPersistentStats()
		{
			return persistentData;
		}
		
		
		/// <summary>
		/// Restores persistent stats from the reference card of the original class; currentData is
		/// left untouched.
		/// </summary>
		public void ResetStats()
		{
			Creature c = CardManager.GetReferenceCard(OriginalCardClass) as Creature;
			persistentData = c.GetPersistentStats().MakeCopy();
		}
		
		/// <summary>
		/// The IsDestroyed guard makes repeat calls do nothing; the node is left only if it still
		/// holds this card, and the lost-unit trigger is P1_LOST_UNIT unless the owner is P2.
		/// </summary>
		public override void Destroyed ()
		{
			if(IsDestroyed)
				return;
			base.Destroyed ();
			CreatureStats stats = (CreatureStats)GetPersistentStats();
			if(stats.drawCardsWhenDestroyed != null)
		   		Game.PlayController.DrawCards(Owner,(int)stats.drawCardsWhenDestroyed, true,true);
			if(game.PreviousUnitDeployed == this)
				game.PreviousUnitDeployed = null;
			GameConstants.Trigger trigger = GameConstants.Trigger.P1_LOST_UNIT;
			if(Owner == Player.PLAYER_ID.P2)
			{
				trigger = GameConstants.Trigger.P2_LOST_UNIT;
			}
			
			Game.Grid.RelayTriggerToAllCards(trigger);
			Trigger(GameConstants.Trigger.DESTROYED);
			if(HostNode != null && HostNode.Card!=null && HostNode.Card.CardID == CardID && destroyed)
				HostNode = null;
			
			ResetStats();
			
			if(!game.AI_COPY)
			{
				QuestManager.Instance.Trigger(QuestManager.Triggers.CREATURE_DESTROYED,this);	
			}
		}
		

		public override void AddToGraveyard ()
		{
			CreatureStats stats = (CreatureStats)GetPersistentStats();
			// Creatures marked removeWhenDestroyed never reach the graveyard.
			if(stats.removeWhenDestroyed  == true)
				return;
			base.AddToGraveyard ();
		}
		
		public override void Revived ()
		{
			base.Revived ();
			CreatureStats stats = (CreatureStats) persistentData;
			stats.damageTaken = 0;
			stats.movementPointsUsed = 0;
			Exhausted = false;			
			// The field is set directly, bypassing the HostNode setter, so no node effects are
			// removed or applied.
			hostNode = null;
		}
		
		
		
		public void Removed()
		{
			HostNode = null;
			// Resetting to the original class does not fire CreatureChangedClass, since the setter
			// skips that value.
			CardClass = OriginalCardClass;
			
			if(AIExtensions.OkToFireEvents())
			{
				CreatureWasRemovedFromBoard(this);
			}
			
		}
		
		public static event Action<Creature> CreatureWasRemovedFromBoard = delegate{};
		
		public static event Action<Creature> CreatureChangedClass = delegate{};
		
		public override int CardClass 
		{
			get 
			{ 
				return base.CardClass;
			}
			set
			{
				base.CardClass = value;
				// Fires only for a nonzero class different from the original, and never for a
				// doppelganger change.
				if(value != 0 && value != OriginalCardClass)
				{
					if(AIExtensions.OkToFireEvents() && reasonForClassChange != Card.ClassChangeReason.DOPPELGANGER )
					{
						CreatureChangedClass(this);
					}
				}				
			}
		}		
		
		private void ApplyNodeEffects()
		{
			if(HostNode == null || destroyed)
				return;
			foreach(NodeEffect ne in origNodeEffects)
			{
				ne.ApplyNodeEffect(HostNode);
			}
		}
		private void RemoveNodeEffects()
		{
			if(HostNode == null )
				return;
			foreach(NodeEffect ne in origNodeEffects)
			{
				ne.RemoveNodeEffect();
			}
		}
		
		/// <summary>
		/// Changes only currentData, which the next RefreshActiveStats rebuilds; the quest trigger
		/// fires even if the effect is then refused.
		/// </summary>
		public void ApplyEffectReplacing(CreatureVariables effect)
		{
			if (!game.AI_COPY)
				QuestManager.Instance.Trigger(QuestManager.Triggers.APPLY_CREATURE_EFFECT, this, effect);
			
			if(!Customization.CanCreatureReceiveEffect(currentData) || destroyed)
				return;
			
			currentData.ApplyReplacing(effect, false);
		}
		
		public void ApplyEffectAdditive(CreatureVariables effect)
		{
			if (!game.AI_COPY)
				QuestManager.Instance.Trigger(QuestManager.Triggers.APPLY_CREATURE_EFFECT, this, effect);
			
			if(!Customization.CanCreatureReceiveEffect(currentData) || destroyed)
				return;	
			
			currentData.ApplyAdditive(effect, false);
			
		}
		/// <summary>
		/// Ability effects change persistentData and flag the node; applyDestroyed lets the effect
		/// reach a destroyed creature.
		/// </summary>
		public void ApplyAbilityEffectReplacing(CreatureVariables effect,bool applyDestroyed = false)
		{
			if (!game.AI_COPY)
				QuestManager.Instance.Trigger(QuestManager.Triggers.APPLY_CREATURE_EFFECT, this, effect);
			
			if(!Customization.CanCreatureReceiveEffect(currentData) || (destroyed && !applyDestroyed))
				return;	
			
			persistentData.ApplyReplacing(effect, true);
			if(HostNode != null)
				HostNode.NeedsUpdate = true;
		}
		/// <summary>
		/// Unlike the replacing version, this applies even to a destroyed creature, but only flags
		/// the node while it is alive.
		/// </summary>
		public void ApplyAbilityEffectAdditive(CreatureVariables effect)
		{
			if (!game.AI_COPY)
				QuestManager.Instance.Trigger(QuestManager.Triggers.APPLY_CREATURE_EFFECT, this, effect);
			
			if(!Customization.CanCreatureReceiveEffect(currentData))
				return;
			
			persistentData.ApplyAdditive(effect, true);
			if(!destroyed && HostNode != null)
				HostNode.NeedsUpdate = true;
		}
		
		public void AddOrigNodeEffect(NodeEffect nodeEffect)
		{
			nodeEffect.EffectParent = this;
			origNodeEffects.Add(nodeEffect);
		}
		
		public void CheckData()
		{
			Customization.CheckCreatureStats(this);
		}
		
		public override string GetAbilityDescriptions()
		{
			string ab = string.Empty;
			ab = base.GetAbilityDescriptions();
			
			if(!string.IsNullOrEmpty(specialFeatureDescription))
				ab =  ab + Translations.GetString(specialFeatureDescriptionKey);
			
			return ab;
		}
		
		public override List<int> GetAbilityDescriptionTranslationKeys()
		{
			List<int> keys = base.GetAbilityDescriptionTranslationKeys();
			
			if(!string.IsNullOrEmpty(specialFeatureDescription))
				keys.Add(SpecialFeatureDescriptionKey);
			
			return keys;
		}
		
		/// <summary>
		/// True only for an enemy-owned Stronghold when canConquer is true or unset (null).
		/// </summary>
		public bool CanConquerStrongholdNode(Node node)
		{
			if(node is Stronghold && (int)Customization.NodeOwner(node) != (int)Owner)
			{
				if(((CreatureStats)GetActiveStats()).canConquer == true || ((CreatureStats)GetActiveStats()).canConquer == null)
					return true;
			}
			return false;
		}
		
		public override int Rating 
		{
			get
			{
				// E.g. estimate 2, strength 4, costs summing to 10: 6 / 10 * 100 = 60, capped at
				// 99.
				float rating = ((float)(AI_AbilityEstimate+(int)((CreatureStats)persistentData).strength))/(float)(ResourceCost+LoyaltyCost);
				rating = rating*100;
				return (int) Math.Min(rating,99);
			}
		}
		
		public int GetCurrentScore()
		{
			CreatureStats cStats = currentData as CreatureStats;
			// E.g. estimate 2, strength 3, stamina 4, toughness 1, HPLeft 5: (2 + 3 + 4 + 2 + 10)
			// * 3 = 63.
			return (AI_AbilityEstimate * AI_CREATURE_AI_ESTIMATE_MULTIPLIER + 
				cStats.strength.Value * AI_CREATURE_STRENGTH_MULTIPLIER +
				cStats.stamina.Value * AI_CREATURE_STAMINA_MULTIPLIER +
				cStats.toughness.Value * AI_CREATURE_TOUGHNESS_MULTIPLIER + 
				HPLeft * AI_CREATURE_HP_LEFT_MULTIPLIER)*AI_CREATURE_TOTAL_MULTIPLIER;
		}
		
		public override string ToString ()
		{
			string s = base.ToString ();
			s += "\n";
			s += "Deploys: " +deployment.ToString();
			s += "\n\n";
			s += "Persistent info: \n" + persistentData.ToString();
			s += "\n";
			s += "Active info: \n" + GetActiveStats().ToString();
			s += "\n\n";
			return s;
		}
		
		public override object Clone ()
		{
			// Goes through the non-AI copy path, so the clone has no host node or time-limited
			// effects.
			return new Creature(this);
		}

		public enum DEPLOYMENT_STYLE {NORMAL,NEXT_TO_FRIENDLIES,ADJACENT_TO_DEPLOYMENT,OWNED_TILE,DEVICE,BLAZING_DRAGON};
	}
}
