/*
 * Lets the owning creature move onto one targeted node and fight any creature standing there, even
 * if it is exhausted or has already spent its movement. ActivateNodeAbility clears the exhausted
 * flag and movement points and asks Customization.CanEnterNode. If entry is refused it restores
 * both values and returns false; otherwise it applies cEffect and hands off to CustomFight.
 * CustomFight fires the attack triggers and resolves the fight. When there was no defender, the
 * attacker won, or a trigger destroyed either side, it moves onto the node if empty or applies the
 * node effect; other results return early.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    // Custom ability created for Mercenary Moogle, should move the unit on node you target
    public class Ability_MoveWithPower : Ability
    {
        public Ability_MoveWithPower(Card owner) : base(owner)
        {
            
        }

        public Ability_MoveWithPower(Ability_MoveWithPower c) : base(c) { }

        public override bool ActivateNodeAbility(List<Node> targetObjects)
        {
            // BeforeAbilityActivation runs before the target check, so it also runs when the call
            // then returns false.
            BeforeAbilityActivation();

            // Exactly one node must be targeted; a null, empty or longer list returns false with
            // no stat changes.
            if (targetObjects == null || targetObjects.Count != 1)
            {
                return false;
            }

            // Direct cast: an owning card that is not a Creature throws InvalidCastException here.
            Creature critter = (Creature) card;

            // Re-activating this card
            Creature defender = targetObjects[0].Card as Creature;

            CreatureStats current = critter.GetActiveStats() as CreatureStats;
            // Both values are read before the persistent stats are overwritten, so the refusal
            // branch below can put them back.
            var savedExhausted = (critter.GetActiveStats() as CreatureStats).exhausted;
            var savedMovementPointsUsed = (critter.GetActiveStats() as CreatureStats).movementPointsUsed;

            CreatureVariables currentPersistent =  critter.GetPersistentStats();
            (currentPersistent as CreatureStats).exhausted = false;
            (currentPersistent as CreatureStats).movementPointsUsed = 0;
            // Applied as a replacing effect, the reset stats let the entry check see a creature
            // that has not moved or been exhausted.
            critter.ApplyAbilityEffectReplacing(currentPersistent);

            // Try to see if we can enter, otherwise - don't activate this ability
            // and revert back changes done above
            if (!Customization.CanEnterNode(critter, targetObjects[0]))
            {
                (currentPersistent as CreatureStats).exhausted = savedExhausted;
                (currentPersistent as CreatureStats).movementPointsUsed = savedMovementPointsUsed;
                // The saved values are reapplied the same way they were cleared, so a refused move
                // leaves the creature as it was.
                critter.ApplyAbilityEffectReplacing(currentPersistent);

                return false;
            }
            
            // The bonus is applied only after entry is allowed and before CustomFight, so it is
            // already in place when the fight is resolved.
            if (cEffect != null)
            {
                // Note: these are bonuses that ARE applied even when the creature would be transformed
                if (cEffect.type == CreatureEffect.TYPE.ADDITIVE)
                {
                    critter.ApplyAbilityEffectAdditive(cEffect.effect);
                }
                else if (cEffect.type == CreatureEffect.TYPE.REPLACE)
                {
                    critter.ApplyAbilityEffectReplacing(cEffect.effect);
                }
            }

            // CustomFight's result is discarded; once this line is reached the ability reports
            // true whatever the fight outcome.
            CustomFight(critter, defender, targetObjects[0]);
            
            AfterAbilityActivation();
            return true;
        }
        
        public override object Clone()
        {
            return new Ability_MoveWithPower(this);
        }

        /// <summary>
        /// Returns the result of PlayController.RecordMove on every path; toNode is entered only
        /// when no fight stops the flow early.
        /// </summary>
        private bool CustomFight(Creature critter, Creature defender, Node toNode) {

            if (defender != null) {
                // #1: Critter started the fight
                // Trigger Attack
                critter.previousAttackedUnit = defender;
                // Set before the ATTACKS trigger fires, so it already holds the defender while
                // that trigger runs.
                critter.Trigger(GameConstants.Trigger.ATTACKS);

                // Trigger get attacked on defender
                defender.Trigger(GameConstants.Trigger.ATTACKED);
                // CheckData runs on both creatures before IsDestroyed is tested below. If either
                // side is destroyed or has lost its node, the fight is skipped and control falls
                // through to the move code.
                critter.CheckData();
                defender.CheckData();

                // check if critter or defender was destroyed
                if (!critter.IsDestroyed && !defender.IsDestroyed && critter.HostNode != null && defender.HostNode != null) {
                    if (AIExtensions.OkToFireEvents())
                    {
                        card.Game.PlayController.FireFightStartingEvent();
                    }

                    // ResolveFight receives the defender first and the critter second.
                    Customization.FIGHT_RESULT fightResult = Customization.ResolveFight(defender, critter);
                    
                    critter.Trigger(GameConstants.Trigger.AFTER_FIGHT);
                    defender.Trigger(GameConstants.Trigger.AFTER_FIGHT);
                    
                    critter.CheckData();
                    defender.CheckData();

                    // Fight result check
                    if (fightResult == Customization.FIGHT_RESULT.ATTACKER_WINS) {
                        // On an attacker win only the critter gets KILLED_ENEMY and FIGHT_OVER,
                        // then control falls through to the move code below.
                        critter.Trigger(GameConstants.Trigger.KILLED_ENEMY);

                        critter.Trigger(GameConstants.Trigger.FIGHT_OVER);

                        critter.CheckData();
                    } else if (fightResult == Customization.FIGHT_RESULT.NOT_OVER)
                    {
                        // A fight that is not over ends the attack and records the move without
                        // changing the critter's node.
                        critter.Trigger(GameConstants.Trigger.FIGHT_OVER);
                        defender.Trigger(GameConstants.Trigger.FIGHT_OVER);

                        Customization.CreatureFinishedAttack(critter);

                        return card.Game.PlayController.RecordMove();
                    } else if (fightResult == Customization.FIGHT_RESULT.DEFENDER_WINS) {
                        // defender won the fight
                        defender.Trigger(GameConstants.Trigger.KILLED_ENEMY);

                        // On a defender win only the defender is triggered, and the critter does
                        // not move.
                        defender.Trigger(GameConstants.Trigger.FIGHT_OVER);
                        
                        return card.Game.PlayController.RecordMove();
                    } else {
                        // Any other result triggers KILLED_ENEMY on both sides and returns without
                        // moving.
                        critter.Trigger(GameConstants.Trigger.KILLED_ENEMY);
                        defender.Trigger(GameConstants.Trigger.KILLED_ENEMY);
                        
                        // no shot result, return

                        return card.Game.PlayController.RecordMove();
                    }
                }
            } else {
                // With no defender the critter just refreshes its data and goes on to the move.
                critter.CheckData();
            }

            // Our job here is done! Fight is over, move to the node if it is empty
            if (toNode.Card == null) {
                // The critter takes the node only if it is empty; an occupied node only applies
                // its effect to the critter.
                critter.HostNode = toNode;
                Customization.CreatureMovedToNode(critter.Game, critter, toNode);
                critter.Trigger(GameConstants.Trigger.MOVED);
            } else {
                // we are just applying node effect
                Customization.CreatureMovedToNodeEffect(critter, toNode);
            }

            if (AIExtensions.OkToFireEvents())
            {
                card.Game.PlayController.FireFightOverEvent();
            }

            // Reached on the no-defender, attacker-win and destroyed-during-triggers paths, before
            // the move is recorded.
            critter.
                WasDeployed = false;

            return card.Game.PlayController.RecordMove();


        }
        
    }
}
