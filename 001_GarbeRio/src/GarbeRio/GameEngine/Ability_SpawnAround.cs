/*
 * Once per game, deploys copies of the owning creature onto each targeted node that is empty and
 * not a Stronghold. Each copy gets its own ID, has its abilities and effects cleared, and then
 * takes the owner's persistent stats with strength 1, no damage and exhausted set.
 */
using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    public class Ability_SpawnAround : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public Ability_SpawnAround(Card owner) : base(owner)
        {
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true;
            cEffect.effect = new CreatureStats();
            nEffect = new NodeEffect();
            nEffect.nodeEffect = new NodeStats();
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_SpawnAround(Ability_SpawnAround c) : base(c) { }

        /// <summary>
        /// Static, so one counter is shared by all instances; each spawned copy takes the next
        /// value, starting at 50000.
        /// </summary>
        private static int unitCounterExceedingDeckCardGap = 50000;

        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateNodeAbility(List<Node> targetObjects)
        {
            // Resurrection check
            if (usedThisGame) {
                return false;
            }

            // Set before the loop, so a second activation returns false even when no node
            // qualified the first time.
            usedThisGame = true;

            // The template starts from the owner's persistent stats; only strength, damage taken
            // and exhausted are overridden. For example, an owner at 4 strength with 2 damage
            // yields copies at 1 strength with 0 damage.
            CreatureStats cs = ((this.card as Creature).GetPersistentStats().MakeCopy() as CreatureStats);
            cs.strength = 1;
            cs.damageTaken = 0;
            cs.exhausted = true;


            foreach (Node targetNode in targetObjects) {
                if (targetNode.Card != null || targetNode is Stronghold) {
                    continue;
                }
                
                Creature a = new Creature( CardManager.GetCopyOfCard(this.card.CardClass) as Creature);
                a.NewOwner(this.card.Owner);
                a.OriginalOwner = this.card.Owner;
                a.Game = this.card.Game;
                a.CardID = unitCounterExceedingDeckCardGap++;

                card.Game.PlayController.DeployCreature(a, targetNode, card.Owner);
                // Clearing happens after deployment, and the template is then written straight
                // into the persistent stats.
                a.ClearAllAbilitiesAndEffects();
                a.GetPersistentStats().ApplyReplacing(cs);

            }


            

            return true;
        }

        public override object Clone()
        {
            return new Ability_SpawnAround(this);
        }


    }
}
