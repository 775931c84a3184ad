
/*
 * Moves all of the opponent's resources to the card's owner. The opponent's count is read once,
 * with null treated as 0, and becomes a gain for the owner and a matching loss for the opponent.
 * For example, 4 resources give the owner +4 and the opponent -4.
 */
namespace GarbeRio.GameEngine
{
    /// <summary>
    /// ShowUpHere
    /// </summary>
    public class Ability_StealResources : Ability
    {

        public Ability_StealResources(Card owner) : base(owner)
        {

        }

        public Ability_StealResources(Ability_StealResources c) : base(c) { }

        public override bool ActivatePlayerAbility()
        {
            // A spell is taken out of its owner's hand before any resources move.
            if (card is Spell)
            {
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
            }

            Player opp = card.Game.PlayerWithID(Game.OpponentOfPlayerID(card.Owner));
            PlayerStats oppStats = opp.GetPlayerStats() as PlayerStats;

            int resources = oppStats.resources ?? 0;
            PlayerEffect currentPlayerGain = Customization.CreateResourceChange(resources);
            PlayerEffect oppLoss = Customization.CreateResourceChange(-resources);
            Player currentPlayer = card.Game.PlayerWithID(card.Owner);


            // Both effects come from the single value read above, so the amounts match even though
            // the gain is applied before the loss.
            currentPlayer.ApplyPlayerEffect(currentPlayerGain, card); // Current player gets resources
            opp.ApplyPlayerEffect(oppLoss, card); // Opponent pays resources
                

            AfterAbilityActivation();

            return true;
        }
        

        public override object Clone()
        {
            return new Ability_StealResources(this);
        }
    }
}
