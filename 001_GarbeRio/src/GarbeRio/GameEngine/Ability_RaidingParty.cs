using System.Collections.Generic;

namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Ability that gains +1 strength per other unit owned
    /// </summary>
    public class Ability_RaidingParty : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_RaidingParty(Card owner) : base(owner)
        {
            // The effect starts empty and is rebuilt on each activation from the current board
            // count.
            cEffect = new CreatureEffect();
            cEffect.okIfInStronghold = true; // Discount 1/1 as well lol
            cEffect.effect = new CreatureStats();
            
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_RaidingParty(Ability_RaidingParty c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <param name="targetObjects"></param>
        /// <returns></returns>
        public override bool ActivateCreatureAbility(List<Creature> targetObjects)
        {

            CreatureStats s = new CreatureStats();
            // Counts every card the owner has on the grid, then subtracts one for this unit. For
            // example, with 4 cards on board the bonus is +3 strength; a lone unit gets +0.
            s.strength = card.Game.Grid.NumberOfCardsForPlayer(card.Owner) - 1; // Discount ourselves, which is still on board
           
            // The effect is replaced rather than edited, so repeated activations never stack an
            // old bonus on top of a new one.
            cEffect = new CreatureEffect();
            cEffect.type = CreatureEffect.TYPE.ADDITIVE; // Since this is normal card play it should be additive
            cEffect.effect = s;

            

            return base.ActivateCreatureAbility(targetObjects);
            

        }

        public override object Clone()
        {
            return new Ability_RaidingParty(this);
        }


    }
}
