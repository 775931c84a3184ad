
namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Removes one card from the player's discard pile if possible,
    /// otherwise the player draws a card; afterwards targets the opponent with a draw.
    /// </summary>
    public class Ability_RemoveOrDrawCard : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_RemoveOrDrawCard(Card owner) : base(owner)
        {
            
        }
        
        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_RemoveOrDrawCard(Ability_RemoveOrDrawCard c) : base(c) { }



        /// <summary>
        /// Activate this ability
        /// </summary>
        /// <returns></returns>
        public override bool ActivatePlayerAbility()
        {
            // First attempt: remove one discarded card and draw nothing.
            pEffect.removeDiscardedCards = 1;
            pEffect.drawCards = 0;
            if (Customization.CanRemoveCardsFromDiscard(card)) {
                base.ActivatePlayerAbility();

            } else {
                // Draw a card instead
                pEffect.removeDiscardedCards = 0;
                pEffect.drawCards = 1;
                targetType = TARGET.PLAYER;
                base.ActivatePlayerAbility();
            }

            
            // Now opponent
            pEffect.removeDiscardedCards = 0;
            pEffect.drawCards = 1;

            targetType = TARGET.OPPONENT;
            card.Game.PlayerWithID(Game.OpponentOfPlayerID(card.Owner)).ApplyPlayerEffect(pEffect, card, false);
            
            
            


            return true;
        }

        public override object Clone()
        {
            return new Ability_RemoveOrDrawCard(this);
        }


    }
}
