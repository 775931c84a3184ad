
namespace GarbeRio.GameEngine 
{
    /// <summary>
    /// Ability that gives 1 resource per each node the casting player controls
    /// </summary>
    public class Ability_ResourceForTiles : Ability
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner of the card</param>
        public Ability_ResourceForTiles(Card owner) : base(owner)
        {

        }



        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="c"></param>
        public Ability_ResourceForTiles(Ability_ResourceForTiles c) : base(c) { }



        /// <summary>
        /// Activate this ability - each normal tile of the player gives one resource and turns neutral
        /// </summary>
        /// <returns></returns>
        public override bool ActivatePlayerAbility()
        {
            // remove if spell
            if (card is Spell && trigger == null)
            {
                // A spell cast from hand is removed there; when the ability is fired by a trigger,
                // the hand is left as it is.
                card.Game.PlayerWithID(card.Owner).RemoveCardFromHand(card);
            }


            (pEffect.pEffect as PlayerStats).resources = 0;

            // loop through the player's tiles
            foreach (Node node in card.Game.Grid.GetAllNodes()) {
                // Node search
                if ((node.GetActiveStats() as NodeStats).type == NodeStats.NODE_TYPE.NORMAL
                    && (int?)(node.GetActiveStats() as NodeStats).controlledBy == (int)card.Owner) {
                    (pEffect.pEffect as PlayerStats).resources = (pEffect.pEffect as PlayerStats).resources + 1;

                    (node.GetActiveStats() as NodeStats).controlledBy = Node.NodeOwner.NEUTRAL;
                    (node.GetPersistentStats() as NodeStats).controlledBy = Node.NodeOwner.NEUTRAL;
                }
            }
            
            
            

            // The summed resources are granted in a single base call.
            base.ActivatePlayerAbility();

            return true;
        }


        public override object Clone()
        {
            return new Ability_ResourceForTiles(this);
        }


    }
}
