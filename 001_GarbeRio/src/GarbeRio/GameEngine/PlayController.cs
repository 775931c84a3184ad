using System;
using System.Collections.Generic;

using GarbeRio;
using GarbeRio.GameEngine;
using UnityEngine;

using Enum = System.Enum;

namespace GarbeRio.GameEngine
{
	public class PlayController
	{
		public Game game;
		public bool AI_COPY = false;

		private static PlayController instance;

		/// <summary>
		/// The most recently constructed controller with a game becomes the static Instance and
		/// replaces any earlier one.
		/// </summary>
		public PlayController(Game aGame)
		{
			game = aGame;
			instance = this;
		}

		/// <summary>
		/// This constructor leaves game null and does not register the instance, so any method that
		/// touches game will fail until game is set.
		/// </summary>
		public PlayController(bool isAI)
		{
			AI_COPY = isAI;
		}
		
		// Copy constructor
		public PlayController(PlayController c)
		{
			game = c.game;
			FightStartingEvent = c.FightStartingEvent;
			FightOverEvent = c.FightOverEvent;
			PlayerDeployedCreatureToNodeEvent = c.PlayerDeployedCreatureToNodeEvent;
			PlayerForfeitEvent = c.PlayerForfeitEvent;
			CreatureDeployed = c.CreatureDeployed;
			
		}

		public static bool InstanceExists()
		{
			return instance != null;
		}

		public static PlayController Instance
		{
			get { return instance; }
		}

		static public void Release()
		{
			instance = null;
		}
		
		static public PlayController LocalInstance
		{
			get 
			{
				if (instance == null)
				{
					throw (new InvalidOperationException("PlayController instance not created."));
				}
				
				// Each read builds a fresh copy that shares the game and the event handlers of the
				// registered instance, but the copy is not itself registered.
				return new PlayController(instance);
			}
		}
		
		#region Events
		public event Action FightStartingEvent = delegate {};
		public event Action FightOverEvent = delegate {};
		public event Action<Player.PLAYER_ID, Card> CreatureDeployed = delegate {};
		public event Action<Player.PLAYER_ID, Node> PlayerDeployedCreatureToNodeEvent = delegate {};
		public event Action<Player.PLAYER_ID> PlayerForfeitEvent = delegate {};
		#endregion //Events

		/// <summary>
		/// Returns false only when the card is not the player's or it is not their turn; spells
		/// always return true whether or not the ability activated.
		/// </summary>
		public bool PlayCard(Player.PLAYER_ID playerID, Card card, Node toNode, out bool deployed)
		{
			deployed = false;
			
			// Setup some error checking (AI could potentially get past the
			// validation in the client layer.
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn)
			{				
				return false;
			}
			
			if (card is Creature)
			{
				Creature creature = card as Creature;
				// A creature already on the board is moved; one without a host node is deployed,
				// and deployed is set true before the attempt, so it reads true even when
				// deployment fails. The quests hear of a move or deploy that took place.
				if (creature.HostNode != null)
				{
					if (!MoveCreature(playerID, creature, toNode))
						return false;
					QuestManager.Instance.Trigger(QuestManager.Triggers.CREATURE_MOVED, new object[] { playerID, card, toNode });
					return true;
				}
				else
				{
					deployed = true;
					if (!DeployCreature(playerID, creature, toNode))
						return false;
					QuestManager.Instance.Trigger(QuestManager.Triggers.CREATURE_DEPLOYED, new object[] { playerID, card, toNode });
					return true;
				}
			}
			else if (card is Spell)
			{
				ActivateAbility(playerID, card);
			}
			
			return true;
		}
		
		public void FireFightStartingEvent()
		{
			FightStartingEvent();
		}
		
		public void FireFightOverEvent()
		{
			FightOverEvent();
		}

		public virtual bool DeployCreature(Player.PLAYER_ID playerID, Creature critter, Node toNode)
		{			
			// Setup some error checking (AI could potentially get past the
			// validation in the client layer.
			if (critter.Owner != playerID || playerID != game.PlayerIDWithTurn)
			{				
				return RecordMove(false);
			}
							
			Customization.DEPLOYABLE_REASON reason;
			bool okToDeploy = Customization.CanDeployToNode(playerID, critter, toNode, out reason);

			if (!okToDeploy)
			{
				return RecordMove(false);
			}

			//Check to see if we need to pay anything to deploy creature
			okToDeploy = Customization.PlayerDeploysCreature(game, playerID, critter, toNode, true, reason);
			if (!okToDeploy)
			{
				return RecordMove(false);			
			}
			
			//Assume its OK to deploy if we got this far
			bool success = Customization.PlayerDeploysCreature(game, playerID, critter, toNode, false, reason);

			Debug.Log("Deploying creature: " + success);

			if (success)
			{
				game.PlayerWithID(playerID).RemoveCardFromHand(critter);

				// A blazing dragon may land on an occupied node; the displaced creature goes back
				// to its original owner's deck, and that owner draws one card as a non-normal
				// draw.
				if(critter.deployment == Creature.DEPLOYMENT_STYLE.BLAZING_DRAGON && toNode.Card != null)
				{	
					Creature removedCard = toNode.Card;
					Player removedCardOwner = removedCard.Game.PlayerWithID(removedCard.OriginalOwner);
					removedCard.Removed();
					removedCardOwner.AddCardToDeck(new Deck.CardInfo(removedCard.CardClass, removedCard.CardID));
					removedCard.Game.PlayController.DrawCards (removedCard.OriginalOwner, 1, false, false);
				}

				Player player = game.PlayerWithID(playerID);
				PlayerStats stats = player.GetPlayerStats() as PlayerStats;
				
				// Counters count down per deployment and are cleared to null at zero, so null
				// means no allowance rather than zero remaining; for example 2 becomes 1, then 0,
				// which is stored as null.
				if(stats.deployUnitsForFree != null)
				{
					stats.deployUnitsForFree--;
					if(stats.deployUnitsForFree != null && stats.deployUnitsForFree <= 0)
						stats.deployUnitsForFree = null;
				}
				
				if(stats.nonOptionalDeployment != null)
				{
					stats.nonOptionalDeployment--;
					
					if(stats.nonOptionalDeployment != null && stats.nonOptionalDeployment <= 0)
						stats.nonOptionalDeployment = null;
				}
				
				// The inner deploy records the move, so it is recorded once.
				DeployCreature(critter, toNode, playerID, reason);
				return true;
			}
		
			return RecordMove(false);
		}
		
		public virtual bool DeployCreature(Creature critter, Node toNode, Player.PLAYER_ID playerID, Customization.DEPLOYABLE_REASON reason = Customization.DEPLOYABLE_REASON.NONE)
		{
			critter.WasDeployed = true;
			
			critter.HostNode = toNode;
			Customization.CreatureDeployedToNode(critter, toNode);

			critter.Trigger(GameConstants.Trigger.DEPLOYED);
			if(PlayerDeployedCreatureToNodeEvent != null && AIExtensions.OkToFireEvents())
				PlayerDeployedCreatureToNodeEvent(playerID, toNode);
			
			//Set this so the AI can figure out the tokens to go along with the unit
			game.PreviousUnitDeployed = critter;
			// The trigger is chosen from the deploying player's point of view: P1 deployments
			// count as allied and all others as enemy.
			GameConstants.Trigger trigger = playerID == Player.PLAYER_ID.P1 ?
				GameConstants.Trigger.ALLIED_UNIT_WAS_DEPLOYED : GameConstants.Trigger.ENEMY_UNIT_WAS_DEPLOYED;
			game.Grid.RelayTriggerToAllCards(trigger);
			
			//Deploying a creature to a node also exhausts the creature.
			//If we are deploying this unit for free as part of an ability,
			//it doesn't get exhausted.
			if((reason & Customization.DEPLOYABLE_REASON.DEPLOYMENT_STYLE) != Customization.DEPLOYABLE_REASON.DEPLOYMENT_STYLE &&
			   (reason & Customization.DEPLOYABLE_REASON.DEPLOYMENT_POINT) != Customization.DEPLOYABLE_REASON.DEPLOYMENT_POINT)
			{
				if(critter.deployment != Creature.DEPLOYMENT_STYLE.DEVICE)
					Customization.ExhaustCreature(critter);
			}
			else if(critter.deployment == Creature.DEPLOYMENT_STYLE.BLAZING_DRAGON)
			{
				// BLAZING DRAGON ONLY
				Customization.ExhaustCreature(critter);
			}

			Debug.Log ("About to call CreatureDeployed");
			// The event is initialised to an empty delegate, so this branch returns true unless
			// every handler has been removed.
			if (CreatureDeployed != null)
			{				
				CreatureDeployed(playerID, critter);
				return RecordMove (true);
			}
			
			return RecordMove (false);
		}

		public virtual bool MoveCreature(Player.PLAYER_ID playerID, Creature critter, Node toNode)
		{
			// Can't enter nodes that are marked by EntryDeniedNodeEffects.
			if (!Customization.CanEnterNode(critter, toNode))
			{
				return RecordMove (false);
			}

			// Setup some error checking (AI could potentially get past the
			// validation in the client layer.
			if (critter.Owner != playerID || playerID != game.PlayerIDWithTurn)
			{				
				return RecordMove (false);
			}
				
			//If the node is occupied, see if its us or them.
			Creature critterInHostNode = toNode.Card;
			if (critterInHostNode != null && critterInHostNode.Owner == playerID)
			{
				//Can't attack our own critters...ask player to activate their ability
				return RecordMove (false);
			}
			
			// Leaving an inertia well costs 2 resources, paid as an additive -2 effect once the
			// checks above have accepted the move.
			foreach(NodeEffect nodeEffect in critter.HostNode.DynNodeEffects)
			{
				if(nodeEffect.nodeEffectID == NodeEffect.inertiaWellEffect)
				{
					//Check to see if they have enough resources
					if(((PlayerStats)game.PlayerWithID(playerID).GetPlayerStats()).resources < 2)
						return RecordMove(false);
					
					//Otherwise pay 2 resources instead
					PlayerEffect effect = new PlayerEffect();
					effect.pEffect = new PlayerStats();
					effect.type = PlayerEffect.TYPE.ADDITIVE;
					(effect.pEffect as PlayerStats).resources = -2;
					
					game.PlayerWithID(playerID).ApplyPlayerEffect(effect, critter, false);
					break;
				}
			}
						
			if (critterInHostNode != null)
			{					
				#region Executing Attack

				//Add in a special case for Snow Child
				if(critter.CardClass == CardInfo.Name.DUPLICITY && critter.Ability.usedThisTurn)
				{
					((Ability_AttackTakingNoDamage)critter.Ability).CustomFight(critter, critterInHostNode);
					goto Move;
				}
				else
				{
					critter.previousAttackedUnit = critterInHostNode;
					critterInHostNode.previousAttackedUnit = critter;
					critter.Trigger(GameConstants.Trigger.ATTACKS);
					critterInHostNode.Trigger(GameConstants.Trigger.ATTACKED);
					critter.CheckData();
					critterInHostNode.CheckData();
					
					// Attack and attacked triggers can destroy or displace either creature; if
					// that happens no fight is resolved and the attacker proceeds to the move
					// step.
					if(critter.IsDestroyed || critterInHostNode.IsDestroyed || 
					   critter.HostNode == null || critterInHostNode.HostNode == null)
						goto Move;
					
					if (FightStartingEvent != null && AIExtensions.OkToFireEvents())
					{
						FightStartingEvent();
					}
					
					Customization.FIGHT_RESULT result = Customization.ResolveFight(critterInHostNode, critter);
					critter.Trigger (GameConstants.Trigger.AFTER_FIGHT);
					critterInHostNode.Trigger (GameConstants.Trigger.AFTER_FIGHT);
					
					// Only an attacker win falls through to the move step, so the winner advances
					// into the emptied node; a draw, a defender win or an unfinished fight returns
					// without moving.
					if (result == Customization.FIGHT_RESULT.ATTACKER_WINS)
					{
						critter.Trigger (GameConstants.Trigger.KILLED_ENEMY);
						critter.Trigger (GameConstants.Trigger.FIGHT_OVER);
						critterInHostNode.CheckData();
					}
					else if (result == Customization.FIGHT_RESULT.NOT_OVER)
					{
						critter.Trigger (GameConstants.Trigger.FIGHT_OVER);
						critterInHostNode.Trigger (GameConstants.Trigger.FIGHT_OVER);
						Customization.CreatureFinishedAttack(critter);
						critter.CheckData();
						critterInHostNode.CheckData();
						return RecordMove (true);
					}
					else if (result == Customization.FIGHT_RESULT.DEFENDER_WINS)
					{						
						critterInHostNode.Trigger (GameConstants.Trigger.KILLED_ENEMY);
						critterInHostNode.Trigger (GameConstants.Trigger.FIGHT_OVER);
						critter.CheckData();
						critterInHostNode.CheckData();
						return RecordMove(true);
					}
					else //DRAW
					{						
						critter.Trigger (GameConstants.Trigger.KILLED_ENEMY);
						critterInHostNode.Trigger (GameConstants.Trigger.KILLED_ENEMY);
						critter.CheckData();
						critterInHostNode.CheckData();
						return RecordMove(true);
					}
				}
				#endregion //Executing attack
			}
			critter.CheckData();
			// The node can still be occupied here after the early jumps, in which case only the
			// node's entry effect is applied and the host node stays the same.
			Move:
			
			if (toNode.Card == null)
			{			
				critter.HostNode = toNode;
				Customization.CreatureMovedToNode(game, critter, toNode);
				critter.Trigger(GameConstants.Trigger.MOVED);
			}
			else
			{
				Customization.CreatureMovedToNodeEffect(critter, toNode);
			}
			
			if (FightOverEvent != null && AIExtensions.OkToFireEvents())
			{
				FightOverEvent();
			}
			
			// Any move clears WasDeployed, including one that ended in a fight.
			critter.WasDeployed = false;
			return RecordMove (true);
		}

		public virtual bool EndTurn(Player.PLAYER_ID playerID)
		{
			if (game.PlayerIDWithTurn != playerID)
			{
				return RecordMove (false);
			}
			
			//Relay the end of turn event to all the cards in the grid
			game.Grid.RelayTriggerToAllCards(GameConstants.Trigger.END_TURN);
			
			// Reset the effects on the player.
			Player player = game.PlayerWithID(playerID);
			PlayerStats stats = (player.GetPlayerStats() as PlayerStats);
			stats.deployUnitsForFree = null;
			stats.nonOptionalDeployment = null;
					
			game.ChangeTurn();
			return RecordMove (true);
		}
		
		public virtual void Forfeit(Player.PLAYER_ID player)
		{
			if(PlayerForfeitEvent != null && AIExtensions.OkToFireEvents())
				PlayerForfeitEvent(player);
			
			// The forfeiting player's opponent wins whether or not forfeit events are allowed to
			// fire.
			game.GameOver(Game.OpponentOfPlayerID(player), Game.VictoryType.Forfeit);
		}
		
		
		public virtual bool ActivateAbility(Player.PLAYER_ID playerID, Card card)
		{
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn)
			{				
				return RecordMove (false);
			}
			
			if (!Customization.CanActivateAbility(game, playerID, card))
			{
				return RecordMove (false);
			}
			
			// Dont wait for the return as Abilities that need more than the 
			// activate function are responsible for continuing after the
			// prepare function is completed.
			if (!card.PrepareForAbilityActivation())
			{
				return RecordMove (false);
			}
			return RecordMove (card.Ability.Activate());
		}
		
		public virtual bool ActivateAbilityWithTargetNode(Player.PLAYER_ID playerID, Card card, Node target)
		{
			// Setup some error checking (AI could potentially get past the
			// validation in the client layer.
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn)
			{				
				return RecordMove (false);
			}
			
			if (!Customization.CanActivateAbility(game, playerID, card))
			{
				return RecordMove (false);
			}
			
			if (!Customization.ValidateAbilityTarget(game, playerID, card, target))
			{
				return RecordMove (false);
			}
			
			List<Node> targetList = new List<Node>();
			targetList.Add(target);
			
			
			// Dont wait for the return as Abilities that need more than the 
			// activate function are responsible for continuing after the
			// prepare function is completed.
			if (!card.PrepareForAbilityActivation())
			{
				return RecordMove (false);
			}
			return RecordMove (card.Ability.ActivateNodeAbility(targetList));
		}
		
		public virtual bool ActivateAbilityWithTargetCreature(Player.PLAYER_ID playerID, Card card, Creature target)
		{
			// Setup some error checking (AI could potentially get past the
			// validation in the client layer.
			if (card.Owner != playerID || playerID != game.PlayerIDWithTurn)
			{				
				return RecordMove (false);
			}
			
			if (!Customization.CanActivateAbility(game, playerID, card))
			{
				return RecordMove (false);
			}
			
			if (!Customization.ValidateAbilityTarget(game, playerID, card, target))
			{
				return RecordMove (false);
			}
			
			List<Creature> targetList = new List<Creature>();
			targetList.Add(target);
			
			
			// Dont wait for the return as Abilities that need more than the 
			// activate function are responsible for continuing after the
			// prepare function is completed.
			if (!card.PrepareForAbilityActivation())
			{
				return RecordMove (false);
			}
			return RecordMove (card.Ability.ActivateCreatureAbility(targetList));
		}

		/// <summary>
		/// abilityRelated is not read. A zero or negative count draws nothing and still returns
		/// true.
		/// </summary>
		public virtual bool DrawCards (Player.PLAYER_ID playerID, int howMany, bool abilityRelated = false, bool normalDraw = true)
		{
			for(int i=0; i < howMany; i++)
			{
				game.PlayerWithID(playerID).MoveCardFromDeckToHand(normalDraw);
			}
			return true;
		}
		
		public virtual bool DrawCardsFromGraveyard(Player.PLAYER_ID playerID, int howMany)
		{
			for(int i =0 ; i < howMany; i++)
			{
				game.PlayerWithID(playerID).MoveCardFromGraveyardToHand();
			}
			return true;
		}
		
		/// <summary>
		/// The whole count is handed to the player in a single call, unlike the other pile methods,
		/// which loop once per card.
		/// </summary>
		public virtual bool DiscardCards(Player.PLAYER_ID playerID, int howMany)
		{
			game.PlayerWithID(playerID).DiscardFromHand(howMany);
			return true;
		}
		
		public virtual bool DiscardFromDeck(Player.PLAYER_ID playerID, int howMany)
		{
			for(int i =0 ; i < howMany; i++)
			{
				game.PlayerWithID(playerID).MoveCardFromDeckToGraveyard();
			}
			return true;		
		}
		
		public virtual bool RemoveCardsFromGraveyard(Player.PLAYER_ID playerID, int howMany)
		{
			for(int i =0 ; i < howMany; i++)
			{
				game.PlayerWithID(playerID).RemoveCardFromGraveyard();
			}
			return true;		
		}
		
		public virtual bool MoveCardsFromGraveyardToDeck(Player.PLAYER_ID playerID, int howMany)
		{
			for(int i =0 ; i < howMany; i++)
			{
				game.PlayerWithID((playerID)).MoveCardFromGraveyardToDeck();
			}
			return true;		
		}
		
		public virtual bool ShuffleCardsFromGraveyardToDeck(Player.PLAYER_ID playerID, int howMany)
		{
			for(int i =0 ; i < howMany; i++)
			{
				game.PlayerWithID((playerID)).MoveCardFromGraveyardToDeckShuffle();
			}
			return true;		
		}
		
		/// <summary>
		/// Every successful call is passed through here so Customization.PlayerMadeMove runs once
		/// per accepted move; a false result is returned unchanged and records nothing.
		/// </summary>
		public bool RecordMove(bool returnValue = true)
		{
			if (returnValue)
			{
				Customization.PlayerMadeMove(game);
			}
			
			return returnValue;
		}
	}
}
