using System.Collections.Generic;
using System.Linq;

namespace GarbeRio.GameEngine {
/// <summary>
/// This class is to define a node on the Node Grid, as well as contain the effects on the Node itself.
/// </summary>
public class Stronghold : Node {
    #region Constructors

    /// <summary>
    /// Constructor for the Node class.
    /// </summary>
    /// <param name="data">The basic stats of the Node.</param>
    public Stronghold (NodeVariables data, List<PlayerEffect> playerEffects) : base (data, playerEffects) { }

    /// <summary>
    /// Copy constructor for the Node class.
    /// </summary>
    /// <param name="copy">The stronghold to copy.</param>
    public Stronghold(Stronghold copy) : base(copy) { }

    public Stronghold(Stronghold copy, Game game, bool AI_copy) : base (copy, game, AI_copy) { }

    #endregion
    #region Overrides
    /// <summary>
    /// This method applies a given effect to the Node.
    /// </summary>
    /// <param name="ne">The NodeEffect to apply.</param>
    protected override void ApplyEffect (NodeEffect ne) {
        // The effect is copied, so clearing nodeEffect does not change the shared effect held by
        // other nodes.
        NodeEffect neCopy = new NodeEffect(ne);
        // The stronghold's own stats are shielded from effects, but the creature part still
        // reaches the creature standing on it.
        neCopy.nodeEffect = null;

        base.ApplyEffect(neCopy);
    }

    /// <summary>
    /// Ability effects are ignored, so persistentData and NeedsUpdate stay as they are.
    /// </summary>
    public override void ApplyAbilityEffect (NodeEffect ne) {
        // Do nothing we want to block abilities from changing this nodes stats
    }

    #endregion

}
}
