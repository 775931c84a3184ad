using System;
using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Custom made ability for Trephination (or a sort of Focused Energy, but works when opponent ATTACKS and plays this)
    /// </summary>
    public class Ability_Trephination : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_Trephination(Card owner) : base(owner)
        {
            
            
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true; // 1 more dmg ignoring node status
            cEffect.effect = new CreatureStats();
            
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_Trephination(Ability_Trephination c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {
            if (card is Spell)
            {
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);


                // A spell on Duplicity destroys it
                if (targetObjects.Count == 1 && Card.AreSameClass(targetObjects[0].CardClass, CardInfo.Name.DUPLICITY)) {
                    // The destroy flag stays on this ability instance after this cast.
                    cEffect.destroysTarget = true;
                }
            }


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


            // Deal 1 dmg first
            CreatureStats cStats = new CreatureStats();
            cStats.damageTaken = 1;
            target.ApplyAbilityEffectAdditive(cStats);
            // CheckData is called right after the damage so that IsDestroyed is up to date before
            // the check below.
            target.CheckData(); // Should timely activate AI

            // Check if this unit was destroyed, if not, give +2 power
            if (!target.IsDestroyed) {
                CreatureStats xStats = new CreatureStats();
                xStats.strength = 2;
                target.ApplyAbilityEffectAdditive(xStats);
            }

            AfterAbilityActivation();


            return true;
        }

        public override object Clone()
        {
            return new Ability_Trephination(this);
        }


    }
}
