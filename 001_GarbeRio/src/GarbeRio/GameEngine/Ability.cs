/*
 * Models one activatable card ability: its costs, use limits, optional trigger, a TARGET mode, and
 * up to three effects for creatures, players and nodes. Activate is the entry point. It returns
 * false and raises an event when a sacrifice or a hand-picked target is still needed. Otherwise it
 * turns targetType into a list of creatures or nodes, or a player, and passes it to
 * ActivateCreatureAbility, ActivateNodeAbility or ActivatePlayerAbility. Each of those ends in
 * AfterAbilityActivation, which charges costs, relays triggers, destroys the sacrifice or
 * discarded card, and sets the used flags. SwapOwner mirrors player-specific triggers when a card
 * changes sides.
 */
#pragma warning disable 0219
#pragma warning disable 0618
#pragma warning disable 0642
#pragma warning disable 0693
#pragma warning disable 1591
using System;
#pragma warning restore 0219
#pragma warning restore 0618
#pragma warning restore 0642
#pragma warning restore 0693
#pragma warning restore 1591
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarbeRio.GameEngine
{
	//###########################################################################

	public class Ability
	{
		/// <summary>
		/// Values start at 1, so an unassigned targetType (0) matches no branch in Activate: it
		/// asks for no target, applies nothing and just returns true.
		/// </summary>
		public enum TARGET
		{
			SELF = 1,
			FRIENDLY_CREATURE,
			ENEMY_CREATURE,
			FRIENDLY_NODE,
			NEUTRAL_NODE,
			ENEMY_NODE,
			PLAYER,
			OPPONENT,
			ENEMIES_NOT_ON_A_LOCATION,
			ADJACENT_FRIENDLIES,
			ADJACENT_ENEMIES,
			SINGLE_ADJACENT_FRIENDLY,
			SINGLE_ADJACENT_ENEMY,
			ALL_FRIENDLIES,
			ALL_ENEMIES,
			ADJACENT_NODES,
			ALL_CREATURES,
			PREVIOUS_DEPLOYED_UNIT,
			ANY_CREATURE,
			ANY_NODE,
			ANY_ADJACENT_UNIT,
			ALL_ADJACENT_UNITS,
			SACRIFICE_ADJACENT_UNITS,
			ADJACENT_ENEMY_NODES,
			SINGLE_SACRIFICE_ADJACENT_NODE,
			PREVIOUS_ATTACKED_UNIT,
			ALL_CREATURES_IN_PLAYERS_DISCARD,
			TOP_CREATURE_IN_PLAYERS_DISCARD, //Top Creature card in selected player's discard pile.
			ANY_DAMAGED_CREATURE,
			ANY_ADJACENT_NODE,
			TOP_CREATURE_IN_OPPONENTS_DISCARD,
			ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD,
			ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION,
			ANY_ADJACENT_CREATURE_WITH_POWER_OF_ONE,
			THIS_UNIT_AND_ALL_ADJACENT_UNITS,
			TOP_ACTION_IN_PLAYERS_DISCARD,
			TOP_ACTION_IN_OPPONETS_DISCARD,
			ADJACENT_NODE_OR_ENEMY_CREATURE,
			ADJACENT_NODE_OR_FRIENDLY_CREATURE,
			ADJACENT_NODE_OR_ANY_CREATURE,
			TOP_CARD_IN_OPPONENT_DISCARD //Top Action card in opponent's discard pile.
		};

		//#####################################################################
		public enum TargetingType
		{
			None,
			Creature,
			Node
		};

		/// <summary>
		/// When set, or when the owning card's game is an AI copy, Activate and
		/// AfterAbilityActivation skip the QuestManager triggers.
		/// </summary>
		public bool				AI_COPY 			= false;

		public int				abilityID			= 0;
	    public int              hardCodedAbilityID  = -2;
		public string			description			= "";
		public int				descriptionKey		= -1;
		/// <summary>
		/// TotalResourceCost adds this to increaseResourceCost; for example 2 + 1 gives 3.
		/// </summary>
		public int 				resourceCost		= 0;
		public int				increaseResourceCost=0;
		public int 				dominationCost		= 0;
        public int              dominationGain      = 0;

		public bool				exhausts			= false;
		public bool				discards			= false;

		/// <summary>
		/// Null marks a primary ability used by the player. When a trigger is set, Spell cards stay
		/// in hand, the primary-ability triggers and cost charging are skipped, and END_TURN also
		/// holds back the AbilityActivated event.
		/// </summary>
		public GameConstants.Trigger? trigger = null;

		/// <summary>
		/// usedThisTurn is set by AfterAbilityActivation and is checked only by
		/// ActivatePlayerAbility.
		/// </summary>
		public bool				oncePerTurn			= false;
		public bool				usedThisTurn		= false;

		public bool				oncePerGame			= false;
		public bool				usedThisGame		= false;

		/// <summary>
		/// Activate stops until chosenSacrifice is set; AfterAbilityActivation then destroys that
		/// card and clears the field.
		/// </summary>
		public bool				requiresSacrifice	= false;

        public bool             babaYagaHack = false;

		/// <summary>
		/// Each effect is read only by its matching activation path, so an ability may leave the
		/// others null.
		/// </summary>
		public CreatureEffect	cEffect;
		public PlayerEffect		pEffect;
		public NodeEffect		nEffect;

		/// <summary>
		/// Besides being destroyed after use, its HostNode is the centre for the adjacency of
		/// SACRIFICE_ADJACENT_UNITS and ANY_ADJACENT_CREATURE_WITH_POWER_OF_ONE, so it must be a
		/// Creature on the grid for those modes.
		/// </summary>
		public Card					chosenSacrifice;

		public  TARGET				recommendedTargetType;
		public  TARGET				targetType;
		
		public Card					card;

		/// <summary>
		/// Only the owner is set; every other field keeps its declared default.
		/// </summary>
		public Ability(Card owner)
		{
			card        = owner;
		}

		public Ability( Ability c) : this(c, false)
		{
		}

		/// <summary>
		/// The card field is left null, so the caller must assign it before Activate, which
		/// dereferences it. The used flags start false, and effects are deep-copied so that
		/// changing the copy's effects leaves the source untouched.
		/// </summary>
		public Ability( Ability c, bool AI_copy )
		{
			AI_COPY = AI_copy;

			abilityID			= c.abilityID;
			description			= c.description;
			descriptionKey 		= c.descriptionKey; 
			resourceCost		= c.resourceCost;
			dominationCost		= c.dominationCost;
			exhausts			= c.exhausts;
			discards			= c.discards;
			targetType			= c.targetType;
			recommendedTargetType = c.recommendedTargetType;
			trigger				= c.trigger;
            oncePerTurn			= c.oncePerTurn;
            oncePerGame         = c.oncePerGame;
			requiresSacrifice	= c.requiresSacrifice;
            dominationGain      = c.dominationGain;

            babaYagaHack        = c.babaYagaHack;
	
            // A null effect on the source stays null on the copy.
            if (c.cEffect != null)
            {
                cEffect = new CreatureEffect(c.cEffect);
            }

            if (c.pEffect != null)
            {
                pEffect			= new PlayerEffect(c.pEffect);
            }

            if (c.nEffect != null)
		    {
                nEffect			= new NodeEffect(c.nEffect);
		    }
		}
		
		/// <summary>
		/// Static events, shared by every ability; each is raised with the owning card so a handler
		/// can ask the player for input.
		/// </summary>
		public static event Action<Card> TargetingRequiredEvent;

		public static event Action<Card> SacrificeRequiredEvent;
		/// <summary>
		/// Starts with an empty delegate, so it can be raised even when nothing has subscribed.
		/// </summary>
		public static event Action<Card, Player.PLAYER_ID> AbilityActivated = delegate(Card a, Player.PLAYER_ID b){};


		protected void    FireSacrificeRequiredEvent()
		{
			SacrificeRequiredEvent( card );
		}

		public int		TotalResourceCost()
		{
			int total = resourceCost + increaseResourceCost;

			return total;
		}

		/// <summary>
		/// Returns false only while player input is still missing; otherwise it applies effects and
		/// returns true. The sacrifice is asked for before the target, so an ability that needs
		/// both first raises SacrificeRequiredEvent.
		/// </summary>
		public virtual bool Activate()
		{
			if( !AI_COPY && !card.Game.AI_COPY )
			{
				QuestManager.Instance.Trigger(QuestManager.Triggers.BEFORE_ABILITY_USED, this);
			}

			if( requiresSacrifice && chosenSacrifice == null )
			{
				this.FireSacrificeRequiredEvent();

				return false;
			}

            // This test looks only at targetType, so Activate never gets past here for
            // hand-targeted modes. Those abilities have to be applied by calling the public
            // ActivateCreatureAbility or ActivateNodeAbility with the picked target.
            if( RequiresTargeting() )
            {
                TargetingRequiredEvent( this.card );

                return false;
            }

		    // Modes whose creatures are gathered from the grid without player input.
		    if( targetType == TARGET.ADJACENT_ENEMIES
                || targetType == TARGET.ADJACENT_FRIENDLIES
                || targetType == TARGET.ALL_ADJACENT_UNITS
                || targetType == TARGET.ALL_ENEMIES
                || targetType == TARGET.ALL_FRIENDLIES
                || targetType == TARGET.ALL_CREATURES
                || targetType == TARGET.PREVIOUS_DEPLOYED_UNIT
                || targetType == TARGET.SACRIFICE_ADJACENT_UNITS
                || targetType == TARGET.PREVIOUS_ATTACKED_UNIT
                || targetType == TARGET.ANY_DAMAGED_CREATURE
                || targetType == TARGET.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION
                || targetType == TARGET.ANY_ADJACENT_CREATURE_WITH_POWER_OF_ONE
                || targetType == TARGET.THIS_UNIT_AND_ALL_ADJACENT_UNITS
                )
		    {
                return ActivateCreatureTargetedAbility();
		    }
		    else if(targetType == TARGET.ADJACENT_NODES	
                || targetType == TARGET.ADJACENT_ENEMY_NODES
                || targetType == TARGET.FRIENDLY_NODE
                || targetType == TARGET.ANY_ADJACENT_NODE	
                || targetType == TARGET.ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD
                || targetType == TARGET.ADJACENT_NODE_OR_ENEMY_CREATURE
                || targetType == TARGET.ADJACENT_NODE_OR_FRIENDLY_CREATURE
                || targetType == TARGET.ADJACENT_NODE_OR_ANY_CREATURE
                )
		    {
                return ActivateNodeTargetedAbility();
		    }
		    else if( targetType == TARGET.ALL_CREATURES_IN_PLAYERS_DISCARD )
		    {
                // Every creature in the owner's graveyard becomes a target.
                List<Creature> targets = card.Game.PlayerWithID(card.Owner).GetAllCreaturesFromGraveyard();

                return ActivateCreatureAbility(targets);
		    }
            else if (targetType == TARGET.TOP_CREATURE_IN_PLAYERS_DISCARD || targetType == TARGET.TOP_CREATURE_IN_OPPONENTS_DISCARD)
		    {
                Player.PLAYER_ID playerID = card.Owner;

                if( targetType == TARGET.TOP_CREATURE_IN_OPPONENTS_DISCARD )
                {
                    playerID = Game.OpponentOfPlayerID(card.Owner);
                }

                // When the ability's own card is a Creature, it is passed to
                // GetTargetCreatureFromGraveyard as the exception; otherwise null is passed.
                Creature exception = null;

                if (card is Creature)
                {
                    exception = card as Creature;
                }

                Creature topCreature = card.Game.PlayerWithID(playerID).GetTopCreatureFromGraveyard(exception);

                // With no creature found, nothing is applied and AfterAbilityActivation is not
                // called; the method still returns true.
                if (topCreature != null)
                {
                    ActivateCreatureAbility(new List<Creature>(){topCreature});
                }
		    }
            else if (targetType == TARGET.TOP_ACTION_IN_PLAYERS_DISCARD || targetType == TARGET.TOP_ACTION_IN_OPPONETS_DISCARD)
            {
                Player.PLAYER_ID playerID = card.Owner;

                if (targetType == TARGET.TOP_ACTION_IN_OPPONETS_DISCARD)
                {
                    playerID = Game.OpponentOfPlayerID(card.Owner);
                }

                ActivatePlayerAbility();
            }
            else if( targetType == TARGET.SELF )
            {
                // Wraps the owning card as the single target.
                List<Creature> targets = new List<Creature>();
                targets.Add(card as Creature);
                return ActivateCreatureAbility(targets);
            }
            else if( targetType == TARGET.PLAYER || targetType == TARGET.OPPONENT )
            {
                // The result of ActivatePlayerAbility is ignored; Activate returns true.
                ActivatePlayerAbility();
            }

			return true;
		}

		/// <summary>
		/// Picks candidate nodes for targetType, keeps their occupants that belong to
		/// GetTargetPlayer (any owner when it is null), and hands them to ActivateCreatureAbility.
		/// Example: ALL_ENEMIES on a P1 card gives P2 as the filter, so every node is scanned and
		/// only P2's creatures are kept.
		/// </summary>
		private bool	ActivateCreatureTargetedAbility()
		{
			Player.PLAYER_ID? targetPlayer = GetTargetPlayer();

			List<Node> nodes = new List<Node>(4);
			List<Creature> creatures = new List<Creature>();

			if(    targetType == TARGET.ADJACENT_ENEMIES
				|| targetType == TARGET.ADJACENT_FRIENDLIES
				|| targetType == TARGET.ALL_ADJACENT_UNITS )
			{
				// Adjacency is centred on the source creature, so the card must be a Creature with
				// a HostNode.
				nodes = card.Game.Grid.AdjacentNodesTo( (card as Creature).HostNode );
			}
			else if( targetType == TARGET.SACRIFICE_ADJACENT_UNITS )
			{
				nodes = card.Game.Grid.AdjacentNodesTo( (chosenSacrifice as Creature).HostNode );
			}
			else if(    targetType == TARGET.ALL_ENEMIES
				|| targetType == TARGET.ALL_FRIENDLIES
				|| targetType == TARGET.ALL_CREATURES )
			{
                nodes = card.Game.Grid.GetAllNodes();
			}
			else if(targetType == TARGET.PREVIOUS_DEPLOYED_UNIT )
            {
                // Just the one node holding the last deployed unit.
                nodes.Add( card.Game.PreviousUnitDeployed.HostNode );
            }
            else if( targetType == TARGET.PREVIOUS_ATTACKED_UNIT )
            {
                // This mode skips the owner filter and goes straight to the effect. With no
                // previous target the list is empty, and ActivateCreatureAbility then only runs
                // the after-activation bookkeeping.
                if(card is Creature)
                {
                    Creature target = (card as Creature).previousAttackedUnit;
                    if((card as Creature).previousAttackedUnit != null)
                        creatures.Add(target);

                    ActivateCreatureAbility(creatures);

                    return true;
                }

                
            }
			else if(    targetType == TARGET.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION )
			{
				// Keeps NORMAL nodes controlled by the owner; targetPlayer is the owner for this
				// mode, so .Value has a value.
				foreach( var n in card.Game.Grid.GetAllNodes() )
				{
					NodeStats stats = (NodeStats)n.GetActiveStats();

					// A null controlledBy becomes a null int?, which never equals the owner's
					// value, so uncontrolled nodes are dropped.
					if( (int?)stats.controlledBy == (int)targetPlayer.Value && stats.type == NodeStats.NODE_TYPE.NORMAL )
					{
						nodes.Add(n);
					}
				}
			}
			else if( targetType == TARGET.ANY_ADJACENT_CREATURE_WITH_POWER_OF_ONE )
			{
				nodes = card.Game.Grid.AdjacentNodesTo( (chosenSacrifice as Creature).HostNode );
			}
            else if (targetType == TARGET.THIS_UNIT_AND_ALL_ADJACENT_UNITS)
            {
                nodes = card.Game.Grid.AdjacentNodesTo((card as Creature).HostNode);
                // The source's own node is added, so the source is a target too whenever that node
                // is occupied.
                nodes.Add((card as Creature).HostNode);
            }

			foreach( var n in nodes )
			{
				if( n.Card != null )
				{
					// A null targetPlayer means no owner filter and every occupant is kept;
					// otherwise only creatures of that player are kept.
					if( ( n.Card.Owner == targetPlayer.GetValueOrDefault() && targetPlayer != null ) || targetPlayer == null )
					{
						creatures.Add(n.Card);
					}
				}
			}

			ActivateCreatureAbility(creatures);

			return true;
		}

        /// <summary>
        /// Applies cEffect to each target, destroying or removing them as flagged, then runs
        /// AfterAbilityActivation. An untriggered Spell leaves the hand first, even when there are
        /// no targets.
        /// </summary>
        public virtual bool ActivateCreatureAbility(List<Creature> targetObjects)
        {

			if (card is Spell) {
				if(!this.trigger.HasValue)
				{
					card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);

					// A lone target of the DUPLICITY class makes the effect destroy its target.
					if (targetObjects != null && targetObjects.Count == 1 && Card.AreSameClass(targetObjects[0].CardClass, CardInfo.Name.DUPLICITY))
					{
						cEffect.destroysTarget = true;
					}
				}
			}

			// With no targets, BeforeAbilityActivation is skipped but AfterAbilityActivation still
			// runs, so costs, triggers and the used flags still apply.
			if( targetObjects == null || targetObjects.Count == 0 )
			{
			    AfterAbilityActivation();

				return true;
			}

			BeforeAbilityActivation();

			Creature target = null;

			// SELF ignores whatever list was passed in.
			if( targetType == TARGET.SELF )
			{
				targetObjects = new List<Creature>();
				targetObjects.Add( card as Creature );
			}

			// Consumes the list from the front, so the caller's list ends up empty.
			while( targetObjects.Count > 0 )
			{
				target = targetObjects[0];
				targetObjects.RemoveAt(0);

				// A timed effect is attached as a fresh copy per target instead of being applied
				// at once.
				if( cEffect.lengthInTurns > 0 )
				{
					target.AddTimeLimitedEffect( new CreatureEffect( cEffect ) );
				}
				else
				{
					// cEffect.effect is cast to CreatureStats. When canConquer is false,
					// PreventConquerEffect is called with the source card before the stats are
					// applied.
					if( ((CreatureStats)cEffect.effect).canConquer == false )
					{
						cEffect.effect.PreventConquerEffect(card);
					}

					if (cEffect.type == CreatureEffect.TYPE.ADDITIVE) {
						target.ApplyAbilityEffectAdditive(cEffect.effect);
					} else {
						target.ApplyAbilityEffectReplacing ( cEffect.effect, false );
					}


					// Destruction also needs Customization to allow the target to receive effects;
					// otherwise its host node is marked for update and its data rechecked.
					if (cEffect.destroysTarget && Customization.CanCreatureReceiveEffect(target.GetActiveStats()))
					{
						target.Destroyed();
					}
					else if( target.HostNode != null )
					{
						target.HostNode.NeedsUpdate = true;

						target.CheckData();
					}

					// Checked on its own after the destroy step, so both flags are evaluated for
					// the same target.
					if (cEffect.removesTarget && Customization.CanCreatureReceiveEffect(target.GetActiveStats()))
					{
						target.Removed();
					}
					else if( target.HostNode != null )
					{
						target.HostNode.NeedsUpdate = true;

						target.CheckData();
					}

				}
			}

			this.AfterAbilityActivation();
			return true;
		}

		/// <summary>
		/// A once-per-turn ability already used this turn returns true without doing anything.
		/// Otherwise pEffect goes to the owner, or to the opponent for OPPONENT.
		/// </summary>
		public virtual bool ActivatePlayerAbility()
		{
			if( oncePerTurn && usedThisTurn )
			{
				return true;
			}

			if( card is Spell )
			{
				if(this.trigger.HasValue)
				{
				}
				else
				{
					card.Game.PlayerWithID( card.Owner ).RemoveCardFromHand(card);
				}
			}

            Player.PLAYER_ID chosenPlayer = card.Owner;

            if(targetType == TARGET.OPPONENT )
			{
				chosenPlayer = Game.OpponentOfPlayerID( card.Owner );
			}

			BeforeAbilityActivation();
			card.Game.PlayerWithID(chosenPlayer).ApplyPlayerEffect(pEffect, this.card, false);
			AfterAbilityActivation();

			return true;
		}

		/// <summary>
		/// Only ADJACENT_NODES and ADJACENT_ENEMY_NODES gather nodes. For any other mode the list
		/// stays empty, so no node is changed, but AfterAbilityActivation still runs.
		/// </summary>
		private bool ActivateNodeTargetedAbility()
		{
			Player.PLAYER_ID? targetPlayer = GetTargetPlayer();

			List<Node> nodes = new List<Node>();

			if( targetType == TARGET.ADJACENT_NODES || targetType == TARGET.ADJACENT_ENEMY_NODES )
			{
				nodes = card.Game.Grid.AdjacentNodesTo( (card as Creature).HostNode );
			}

			// Walks backwards so that RemoveAt does not shift the nodes still to be checked.
			if( nEffect.onlyEmptyNodes )
			{
				for( var i = nodes.Count-1; i >=0; i-- )
				{
					if( nodes[i].Card != null )
					{
						nodes.RemoveAt(i);
					}
				}
			}

			for( var i = nodes.Count - 1; i >= 0; i-- )
			{
				var stats = nodes[i].GetActiveStats() as NodeStats;

				// ADJACENT_ENEMY_NODES on a P1 card keeps only nodes controlled by P2.
				// ADJACENT_NODES has a null targetPlayer and keeps every node.
				if( targetPlayer != null)
				{
					if( (int?)stats.controlledBy != (int)targetPlayer.Value )
					{
						nodes.RemoveAt(i);
					}
				}
			}

			
			ActivateNodeAbility( nodes );

			return true;
		}

		/// <summary>
		/// Unlike the creature and player paths, this does not call BeforeAbilityActivation; it
		/// applies nEffect to each node and then finishes.
		/// </summary>
		public virtual bool ActivateNodeAbility( List<Node> targetObjects )
		{
			if( card is Spell )
			{
				if(this.trigger.HasValue)
				{
				}
				else
				{
					card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
				}
			}

			foreach( var node in targetObjects )
			{
				node.ApplyAbilityEffect( nEffect );
			}
			
			this.AfterAbilityActivation();

			return true;
		}

		/// <summary>
		/// Only primary abilities (no trigger) fire BEFORE_PRIMARY_ABILITY_USED.
		/// </summary>
		public void	BeforeAbilityActivation()
		{
			if( !trigger.HasValue )
			{
				card.Trigger( GameConstants.Trigger.BEFORE_PRIMARY_ABILITY_USED );
			}
		}

		/// <summary>
		/// Bookkeeping shared by every activation path, run after the effects: analytics, costs,
		/// triggers, domination gain, sacrifice, discard, used flags, then quests.
		/// </summary>
		public void		AfterAbilityActivation()
		{
			if( card != null )
			{
				// The hero-ability event is reported only for a Hero card, when it is not the
				// opposing player's turn and the local player is not an AIOpponent.
				if (card.Game.PlayerIDWithTurn != card.Game.OpposingPlayer.PlayerID 
				    && !(card.Game.LocalPlayer is AIOpponent) && card is Hero)
				{
					UnityEngine.Debug.Log("Used Hero Ability");
					EventReporter.ReportEvent("MATCH_USED_HERO_ABILITY", true, false, "Hero Name", card.Name);
				}
			}

			// Cost charging and the primary-ability triggers apply only to untriggered abilities.
			if( !trigger.HasValue )
			{
		        Customization.PlayerUsesCardAbility( card );
		        Customization.AbilityActivationCost(card.Game, card, card.Owner);

                card.Trigger( GameConstants.Trigger.PRIMARY_ABILITY_USED );

                if( card is Spell )
                {
                	// Any owner other than P1 relays SPELL_USED_BY_P2.
                	GameConstants.Trigger relayTrigger = card.Owner == Player.PLAYER_ID.P1 ? GameConstants.Trigger.SPELL_USED_BY_P1 : GameConstants.Trigger.SPELL_USED_BY_P2;

                    card.Game.Grid.RelayTriggerToAllCards( relayTrigger );
                }
			}

            if( dominationGain > 0 )
            {
                // Applied to the owner as a resource change of 0 and dominationGain; for example,
                // a gain of 2 gives CreateResourceChange(0, 2).
                PlayerEffect domGain = Customization.CreateResourceChange(0, dominationGain);
                card.Game.PlayerWithID(card.Owner).ApplyPlayerEffect(domGain, card, false);

            }

	        // The sacrifice is destroyed only after the effects, so its HostNode was still there
	        // for the adjacency search.
	        if( requiresSacrifice && chosenSacrifice != null )
		    {
			    chosenSacrifice.Destroyed();
		    }

            // Raised only when AIExtensions.OkToFireEvents allows it, and never for END_TURN
            // triggers.
            if (!trigger.HasValue || trigger.Value != GameConstants.Trigger.END_TURN)
            {
                if(AIExtensions.OkToFireEvents()) AbilityActivated( card, card.Owner );
            }

            // A discarding ability destroys its own card.
            if (discards)
            {
                card.Destroyed();
            }

            // Set even when there were no targets. Clearing chosenSacrifice makes the next
            // activation ask for a new one.
            usedThisTurn = true;
            usedThisGame = true;

            chosenSacrifice = null;

			if( !AI_COPY && !card.Game.AI_COPY )
			{
                QuestManager.Instance.Trigger(QuestManager.Triggers.AFTER_ABILITY_USED, this);
			}
        }

		/// <summary>
		/// Swaps each P1 trigger with its P2 twin and back; other triggers are left as they are.
		/// nEffect is swapped as well, but cEffect and pEffect are not touched.
		/// </summary>
		public void	SwapOwner()
		{
			if( trigger == GameConstants.Trigger.START_OF_TURN_P1_EARLY )
			{
				trigger = GameConstants.Trigger.START_OF_TURN_P2_EARLY;
			}
			else if( trigger == GameConstants.Trigger.START_OF_TURN_P2_EARLY )
			{
               	trigger = GameConstants.Trigger.START_OF_TURN_P1_EARLY;
			}
			else if( trigger == GameConstants.Trigger.START_OF_TURN_P1_LATE )
			{
				trigger = GameConstants.Trigger.START_OF_TURN_P2_LATE;
			}
			else if( trigger == GameConstants.Trigger.START_OF_TURN_P2_LATE )
			{
               	trigger = GameConstants.Trigger.START_OF_TURN_P1_LATE;
			}
			else if( trigger == GameConstants.Trigger.P1_DEPLOYED_UNIT )
			{
				trigger = GameConstants.Trigger.P2_DEPLOYED_UNIT;
			}
			else if( trigger == GameConstants.Trigger.P2_DEPLOYED_UNIT )
			{
				trigger = GameConstants.Trigger.P1_DEPLOYED_UNIT;
			}
			else if( trigger == GameConstants.Trigger.P1_LOST_UNIT )
			{
				trigger = GameConstants.Trigger.P2_LOST_UNIT;
			}
			else if( trigger == GameConstants.Trigger.P2_LOST_UNIT )
			{
				trigger = GameConstants.Trigger.P1_LOST_UNIT;
			}
			else if( trigger == GameConstants.Trigger.P1_DISCARDED )
			{
				trigger = GameConstants.Trigger.P2_DISCARDED;
			}
			else if( trigger == GameConstants.Trigger.P2_DISCARDED )
			{
				trigger = GameConstants.Trigger.P1_DISCARDED;
			}
			else if( trigger == GameConstants.Trigger.P1_USED_ACTION )
			{
				trigger = GameConstants.Trigger.P2_USED_ACTION;
			}
			else if( trigger == GameConstants.Trigger.P2_USED_ACTION )
			{
				trigger = GameConstants.Trigger.P1_USED_ACTION;
			}

			if( nEffect != null )
			{
				nEffect.SwapOwner();
			}
		}

		/// <summary>
		/// Friendly modes give the owner and enemy modes give the opponent; null means no owner
		/// filter. Example: SINGLE_ADJACENT_ENEMY on a P2 card gives P1.
		/// </summary>
		public Player.PLAYER_ID?		GetTargetPlayer()
		{
			Player.PLAYER_ID? targetPlayer = null;

			if( targetType == TARGET.ADJACENT_FRIENDLIES 
			   || targetType == TARGET.ALL_FRIENDLIES 
			   || targetType == TARGET.PLAYER 
			   || targetType == TARGET.FRIENDLY_NODE 
			   || targetType == TARGET.ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD 
			   || targetType == TARGET.FRIENDLY_CREATURE 
			   || targetType == TARGET.SINGLE_ADJACENT_FRIENDLY
               	   || targetType == TARGET.ALL_CREATURES_IN_PLAYERS_DISCARD
			   || targetType == TARGET.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION
			)
			{
				targetPlayer = card.Owner;
			}
			else if( 	targetType == TARGET.ADJACENT_ENEMIES 
			        || targetType == TARGET.ALL_ENEMIES
			        || targetType == TARGET.OPPONENT
			        || targetType == TARGET.ENEMY_NODE 
			        || targetType == TARGET.ENEMY_CREATURE
			        || targetType == TARGET.ADJACENT_ENEMY_NODES
			        || targetType == TARGET.SINGLE_ADJACENT_ENEMY
			        || targetType == TARGET.ADJACENT_NODE_OR_ENEMY_CREATURE)
			{
				targetPlayer = Game.OpponentOfPlayerID(card.Owner);
			}

			return targetPlayer;
		}

        /// <summary>
        /// True when a Creature or Node has to be picked by hand.
        /// </summary>
        public bool     RequiresTargeting()
        {
            return GetTargetingType() != TargetingType.None;
        }

        public bool     RequiresTargeting(TARGET target)
        {
            return GetTargetingType(target) != TargetingType.None;
        }

        public TargetingType  GetTargetingType()
        {
            return GetTargetingType(targetType);
        }

        /// <summary>
        /// Maps each mode to the kind of object picked by hand; SINGLE_SACRIFICE_ADJACENT_NODE is
        /// classed as Creature here. Any mode not listed needs no picking.
        /// </summary>
        public TargetingType  GetTargetingType(TARGET target)
        {
            if( target == TARGET.ANY_CREATURE
                || target == TARGET.FRIENDLY_CREATURE
                || target == TARGET.ENEMY_CREATURE
                || target == TARGET.SINGLE_ADJACENT_FRIENDLY
                || target == TARGET.SINGLE_ADJACENT_ENEMY
                || target == TARGET.SINGLE_SACRIFICE_ADJACENT_NODE
                || target == TARGET.ANY_ADJACENT_UNIT
                || target == TARGET.ANY_DAMAGED_CREATURE
                || target == TARGET.ANY_FRIENDLY_CREATURE_NOT_ON_LOCATION
				)
            {
                return TargetingType.Creature;
            }
            else if(   target == TARGET.ENEMY_NODE
                    || target == TARGET.NEUTRAL_NODE
                    || target == TARGET.FRIENDLY_NODE
                    || target == TARGET.ANY_NODE
                    || target == TARGET.ANY_ADJACENT_NODE  
                    || target == TARGET.ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD
                    || target == TARGET.ADJACENT_NODE_OR_ENEMY_CREATURE
                    || target == TARGET.ADJACENT_NODE_OR_FRIENDLY_CREATURE
                    || target == TARGET.ADJACENT_NODE_OR_ANY_CREATURE
                )
            {
                return TargetingType.Node;
            }

            return TargetingType.None;
        }

		/// <summary>
		/// A separate mapping from GetTargetPlayer: here ALL_CREATURES and
		/// ENEMIES_NOT_ON_A_LOCATION give the opponent, and the adjacent and node modes give null.
		/// </summary>
		public Player.PLAYER_ID?		TargetsPlayer()
		{
			if( targetType == TARGET.PLAYER || targetType == TARGET.ALL_FRIENDLIES )
			{
				return card.Owner;
			}

			if( targetType == TARGET.OPPONENT || targetType == TARGET.ENEMIES_NOT_ON_A_LOCATION || targetType == TARGET.ALL_ENEMIES 
			    || targetType == TARGET.ALL_CREATURES )
			{
                return Game.OpponentOfPlayerID(card.Owner);
			}

			return null;
		}

		/// <summary>
		/// Returns a non-AI copy made by the copy constructor, so its card field is null until it
		/// is assigned.
		/// </summary>
		public virtual object Clone()
		{
			return new Ability(this);
		}

		/// <summary>
		/// Raised for the card passed in, not this ability's card, and without the OkToFireEvents
		/// check that AfterAbilityActivation uses.
		/// </summary>
		public void		NotifyAbilityActivated( Card card )
		{
			AbilityActivated( card, card.Owner );
		}

    }
}
