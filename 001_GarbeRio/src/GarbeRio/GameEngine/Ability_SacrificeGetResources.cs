
/*
 * Gives the player resources equal to twice the resource cost of chosenSacrifice; for example a
 * cost of 3 gives +6.
 */
namespace GarbeRio.GameEngine
{
    /// <summary>
    /// ManipulativeMerchant
    /// </summary>
    public class Ability_SacrificeGetResources : Ability
    {

        public Ability_SacrificeGetResources(Card owner) : base(owner)
        {

        }

        public Ability_SacrificeGetResources(Ability_SacrificeGetResources c) : base(c) { }

        public override bool ActivatePlayerAbility()
        {
            // (this isn't enough anymore, as base isn't called immediately)
            PlayerEffect tmp = Customization.CreateResourceChange(chosenSacrifice.ResourceCost * 2); 
            
            // pEffect is replaced on each activation, so the base call applies the value computed
            // from the current chosenSacrifice.
            pEffect = tmp;
            
            return base.ActivatePlayerAbility();
        }

       

        public override object Clone()
        {
            return new Ability_SacrificeGetResources(this);
        }
    }
}
