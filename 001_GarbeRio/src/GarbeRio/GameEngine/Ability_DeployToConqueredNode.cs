/*
 * Revives the top creature of the owner's graveyard and deploys it onto the one target node. The
 * creature is removed from the graveyard, reset to its original state and marked revived before
 * PlayController.DeployCreature places it with no deploy reason. Only after deployment is any
 * cEffect applied to it, either additively or as a replacement, depending on its type.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    public class Ability_DeployToConqueredNode : Ability
    {
        public Ability_DeployToConqueredNode(Card owner)
               : base(owner)
        {
        }

        public Ability_DeployToConqueredNode(Ability_DeployToConqueredNode c)
               : base(c)
        {
        }

        public override bool ActivateNodeAbility(List<Node> targetObjects)
        {
            if (targetObjects == null || targetObjects.Count != 1) return false;

            Node targetNode = targetObjects[0];

            Player controller = card.Game.PlayerWithID(card.Owner);
            Creature creatureToDeploy = controller.GetTopCreatureFromGraveyard();
            // An empty graveyard still returns true. A spell source then stays in hand, because
            // the removal from hand comes after this return.
            if (creatureToDeploy == null) return true; // ability activation was fine, nothing was deployed

            if (card is Spell)
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);

            controller.RemoveCardFromGraveyard(creatureToDeploy);
            creatureToDeploy = creatureToDeploy.ResetCardToOriginalState() as Creature;
            creatureToDeploy.Revived();

            card.Game.PlayController.DeployCreature(creatureToDeploy, targetNode, card.Owner, Customization.DEPLOYABLE_REASON.NONE);
            // cEffect is optional here, and a type other than ADDITIVE or REPLACE applies nothing.
            if (cEffect != null)
            {
                if (cEffect.type == CreatureEffect.TYPE.ADDITIVE)
                    creatureToDeploy.ApplyAbilityEffectAdditive(cEffect.effect);
                else if (cEffect.type == CreatureEffect.TYPE.REPLACE)
                    creatureToDeploy.ApplyAbilityEffectReplacing(cEffect.effect, false);
            }

            AfterAbilityActivation();
            return true;
        }

        public override object Clone()
        {
            return new Ability_DeployToConqueredNode(this);
        }
    }
}
