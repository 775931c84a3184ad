/*
 * Runs the base player activation only if the game's previously deployed unit exists and cost 3 or
 * less.
 */
namespace GarbeRio.GameEngine
{
    public class Ability_DrawCardForWeak : Ability
    {
        public Ability_DrawCardForWeak(Card owner)
               : base(owner)
        {
        }

        public Ability_DrawCardForWeak(Ability_DrawCardForWeak c)
               : base(c)
        {
        }

        public override bool ActivatePlayerAbility()
        {
            Creature deployed = card.Game.PreviousUnitDeployed;
            if (deployed == null) return false;
            // Because && short-circuits, a unit costing 4 returns false without running the base
            // activation.
            return deployed.ResourceCost <= 3 && base.ActivatePlayerAbility();
        }

        public override object Clone()
        {
            return new Ability_DrawCardForWeak(this);
        }
    }
}
