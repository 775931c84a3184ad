using System;
using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Ability that gives x strength to target unit, where x is resource count of the player
    /// </summary>
    public class Ability_ResourcesToPower : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_ResourcesToPower(Card owner) : base(owner)
        {
            
            
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true; // Discount 1/1 as well lol
            cEffect.effect = new CreatureStats();
            
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_ResourcesToPower(Ability_ResourcesToPower c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            // Current spells don't remove themselves, but if in future they happen to be triggered while in hand, this doesn't hurt
            if (card is Spell)
            {
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
            }


            // Activate only on this players resources
            Player currentPlayer = card.Game.PlayerWithID(card.Owner);
            // Read before any change, so the bonus equals the full resource count at cast time.
            PlayerStats s = currentPlayer.GetPlayerStats() as PlayerStats;


            // This ability should only have ONE target
            if (targetObjects.Count != 1)
            {
                throw new Exception("Ability given too many targets.");
            }

            Creature target = targetObjects[0];
            // don't check only on null, as types can mismatch in checks...
            if (target == null || ! (target is Creature))
            {
                throw new Exception("Ability target is of a wrong type.");
            }


            // Give all resources to the target
            CreatureStats cStats = new CreatureStats();
            // Strength goes up by the whole pool. For example, 5 resources give +5 strength, and
            // then the player drops to 0.
            cStats.strength = s.resources;
            target.ApplyAbilityEffectAdditive(cStats);
            
            
            // Remove resources afterwards
            currentPlayer.ApplyPlayerEffect(Customization.CreateResourceChange(-(s.resources ?? 0), 0), card); // Current player loses resources
            

            AfterAbilityActivation();


            return true;
        }

        public override object Clone()
        {
            return new Ability_ResourcesToPower(this);
        }


    }
}
