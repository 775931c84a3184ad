/*
 * Swaps a targeted creature for the top creature in its owner's graveyard, on the same node. After
 * a single-target check it returns true without changes if that graveyard holds no creature.
 * Otherwise it takes the replacement out of the graveyard and resets it, then sends the target to
 * the graveyard. The replacement gets cEffect and is deployed on the stored node for the target's
 * owner.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    public class Ability_ReplaceTargetUnitWithDiscardedUnit : Ability
    {
        public Ability_ReplaceTargetUnitWithDiscardedUnit(Card owner) : base(owner)
        {
            
        }
        
        
        public Ability_ReplaceTargetUnitWithDiscardedUnit(Ability_ReplaceTargetUnitWithDiscardedUnit c) : base(c) { }



        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // Check for null
            if (targetObjects == null || targetObjects.Count != 1)
            {
                return false;
            }

            Creature target = targetObjects[0];
            // The target's owner, not the card's owner, decides which graveyard is used and who
            // controls the replacement.
            Player.PLAYER_ID owner = target.Owner;
            
            Player currentOwner = card.Game.PlayerWithID(owner);

            if (currentOwner.GetTopCreatureFromGraveyard() == null)
            {
                // An empty graveyard counts as success with nothing changed, and
                // AfterAbilityActivation is not called.
                return true;
            }



            // Current spells don't remove themselves, but if in future they happen to be triggered while in hand, this doesn't hurt
            if (card is Spell)
            {
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
            }


            // Node must be stored before destroying target (obviously)
            Node n = target.HostNode;
           
            // The replacement is taken before the target goes to the graveyard, so the target
            // cannot be picked as its own replacement.
            Creature newTarget = currentOwner.GetTopCreatureFromGraveyard();
            currentOwner.RemoveCardFromGraveyard(newTarget);

            // If the reset card is not a Creature, newTarget becomes null; the old target is still
            // removed, but nothing is deployed.
            newTarget = newTarget.ResetCardToOriginalState() as Creature;



            // Destroy the old target
            target.Removed();
            target.ResetStats();
            target.AddToGraveyard();

            // The node stored earlier is used because the target has already left the board by
            // this point.
            if (newTarget != null) {
                newTarget.Revived();

                // Add effects (if any)
                if (cEffect.type == CreatureEffect.TYPE.ADDITIVE)
                {
                    newTarget.ApplyAbilityEffectAdditive(cEffect.effect);
                }
                else if (cEffect.type == CreatureEffect.TYPE.REPLACE)
                {
                    newTarget.ApplyAbilityEffectReplacing(cEffect.effect);
                }


                // Deploy the new target
                newTarget.Game.PlayController.DeployCreature(newTarget, n, owner);
            }
            
            AfterAbilityActivation();


            return true;
        }

        public override object Clone()
        {
            return new Ability_ReplaceTargetUnitWithDiscardedUnit(this);
        }



    }
}
