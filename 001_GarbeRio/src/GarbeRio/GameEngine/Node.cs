using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeRio.GameEngine {
/// <summary>
/// This class is to define a node on the Node Grid, as well as contain the effects on the Node itself.
/// </summary>
public class Node {
    //General
    public bool AI_COPY = false;
    /// <summary>
    /// Only the AI-copy constructor sets this; other nodes get it through NodeGrid.SetNode, so it
    /// stays null until the node is placed.
    /// </summary>
    private NodeGrid grid;					//The grid that the Node is a part of.

    //Stats form
    //Even though these are actually the Node's stats, in the class they are represented by a NodeVariables object
    private NodeVariables persistentData;	//The basic stats of the Node.
    private NodeVariables currentData;		//The stats that include the original stats plus any temporary effects.

    //Dynamic from cards
    private Creature creatureCard;							    // The card on the node

    //Dynamic from effects
    private List<PlayerEffect> origPlayerEffects = new List<PlayerEffect>();  // Copy of all the playerStats from every effect on the node
    private List<NodeEffect> origNodeEffects = new List<NodeEffect>();	// Copy of all the NodeStats from every effect on the node
    protected List<NodeEffect> dynNodeEffects = new List<NodeEffect>();	        // Copy of cards node effects including extra additional effects

    public bool visited;
    private bool needsUpdate = true;

    /// <summary>
    /// Constructor for the Node class.
    /// </summary>
    /// <param name="data">The basic stats of the Node.</param>
    public Node (NodeVariables data, List<PlayerEffect> playerEffects) {
        // Both stat sets are copied, so later edits to the passed-in data or to this node never
        // reach each other.
        this.persistentData = data.MakeCopy();
        // Active stats start equal to the persistent ones until RefreshEffects layers the dynamic
        // effects on top.
        this.currentData = persistentData.MakeCopy();

        // If there are player effects copy them
        if (playerEffects != null) {
            foreach (PlayerEffect pe in playerEffects) {
                // Each player effect is copied, so the caller's list and its objects can change
                // without affecting this node.
                this.origPlayerEffects.Add(new PlayerEffect (pe));
            }
        }
    }

    /// <summary>
    /// Copy constructor for the Node class.
    /// </summary>
    /// <param name="copy">The node to copy.</param>
    public Node (Node copy) : this (copy, null, false) { }

    /// <summary>
    /// With AI_copy set, the current stats are kept, the grid is taken from the given game, and the
    /// creature is left for NodeGrid.CopyGridNodesFrom to add as a copy. Otherwise the creature
    /// reference is shared and the stats restart from persistent data.
    /// </summary>
    public Node (Node copy, Game game, bool AI_copy) {
        this.persistentData = copy.persistentData.MakeCopy();

        if (AI_copy) {
            this.AI_COPY = true;
            // The game must not be null when AI_copy is true.
            this.grid = game.Grid;
            this.currentData = copy.currentData.MakeCopy();
        }
        else {
            this.creatureCard = copy.creatureCard;
            this.currentData = persistentData.MakeCopy();
        }

        // Copy the player effects
        foreach (PlayerEffect pe in copy.origPlayerEffects) {
            this.origPlayerEffects.Add(new PlayerEffect (pe));
        }

        //Copy the node effects
        foreach (NodeEffect ne in copy.origNodeEffects) {
            // dynNodeEffects is not copied, so a copied node starts with no dynamic effects.
            this.origNodeEffects.Add(new NodeEffect (ne));
        }
    }

    #region Events
    /// <summary>
    /// Defines the card node played node event.
    /// </summary>
    public static event Action<Card, Node> CardPlayedOnNodeEvent = delegate { };

    /// <summary>
    /// Defines the card left node event.
    /// </summary>
    public static event Action<Card, Node> CardLeftNodeEvent = delegate { };
    #endregion

    #region Effects & Stats
    /// <summary>
    /// Gets the currentData (persistentData plus effects).
    /// </summary>
    public NodeVariables GetActiveStats () {
        // Stats are rebuilt lazily, so repeated reads cost nothing until an effect or the card
        // changes.
        if (needsUpdate) {
            RefreshEffects();
        }
        return currentData;
    }

    /// <summary>
    /// Resets the current stats to straight persistent data
    /// </summary>
    public void ResetActiveStats () {
        // This does not clear NeedsUpdate, so the next GetActiveStats call may rebuild the effects
        // again.
        this.currentData = persistentData.MakeCopy ();
    }

    /// <summary>
    /// Gets the persistent data (original stats plus persistent effect stats).
    /// </summary>
    public NodeVariables GetPersistentStats () {
        return persistentData;
    }

    public enum NodeOwner { P1 = 1, P2, NEUTRAL };
    #endregion

    #region Properties
    /// <summary>
    /// The card on the node.
    /// </summary>
    public Creature Card {
        // The card on the node
        get { return creatureCard; }
        set {
            // The events fire only when AIExtensions allows it, so lookahead copies can swap cards
            // without notifying listeners or marking the node dirty.
            if (AIExtensions.OkToFireEvents()) {
                if (value != null) {
                    // Fire the played on node event
                    CardPlayedOnNodeEvent((Card)value, this);
                    NeedsUpdate = true;
                }
                else {
                    // Fire the removed from node event
                    CardLeftNodeEvent((Card)creatureCard, this);
                    NeedsUpdate = true;
                }
            }
            creatureCard = value;
        }
    }

    public List<NodeEffect> DynNodeEffects {
        get { return dynNodeEffects; }
    }

    public NodeGrid Grid {
        get { return grid; }
        set { grid = value; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Adds a node effect to this node and refreshes the effects.
    /// </summary>
    public void AddEffect (NodeEffect effect) {
        dynNodeEffects.Add (effect);
        NeedsUpdate = true;
    }

    /// <summary>
    /// Removes a node effect to this node and refreshes the effects.
    /// </summary>
    public void RemoveEffect (NodeEffect effect) {
        dynNodeEffects.Remove (effect);
        NeedsUpdate = true;
    }

    /// <summary>
    /// Refreshes all the effects on the node and the card.
    /// </summary>
    public void RefreshEffects () {
        // Reset the currentData to the persistentData
        currentData = persistentData.MakeCopy ();
        if (creatureCard != null)
            creatureCard.RefreshActiveStats ();

        //sort the effects
        dynNodeEffects.Sort ();

        // Apply all the node effects second to most to least
        int index = dynNodeEffects.Count - 1;
        // This runs backwards because ApplyEffect can remove a run-once effect from this same
        // list; going in reverse keeps the remaining indices valid.
        for (int i = index; i >= 0; i--) {
            NodeEffect ne = dynNodeEffects[i];
            ApplyEffect (ne);
        }

        // This is set only at the end because RemoveEffect inside the loop sets it back to true.
        NeedsUpdate = false;
    }

    public bool NeedsUpdate {
        get { return needsUpdate; }
        set { needsUpdate = value; }
    }

    /// <summary>
    /// This method applies a given effect to the Node.
    /// </summary>
    /// <param name="ne">The NodeEffect to apply.</param>
    protected virtual void ApplyEffect(NodeEffect ne) {
        // If the node is only for empty nodes and a creature is on it then 
        // don't apply the effect
        if (ne.onlyEmptyNodes && this.Card != null)
            return;

        if (ne.type == NodeEffect.NODE_EFFECT_TYPE.ADDITIVE) {
            // Apply the node effect
            if (ne.nodeEffect != null) {
                // A FRIENDLIES or ENEMIES limit compares the effect's source owner with the node's
                // persistent owner. With no limit the effect always applies.
                if ((ne.neLimitedTo == NodeEffect.TARGET.FRIENDLIES && (int)ne.EffectParent.Owner == (int)Customization.NodePersistentOwner(this)) ||
                    (ne.neLimitedTo == NodeEffect.TARGET.ENEMIES && (int)ne.EffectParent.Owner != (int)Customization.NodePersistentOwner(this)) ||
                    (!ne.neLimitedTo.HasValue))
                        currentData.ApplyAdditive(ne.nodeEffect);
            }

            // Apply the creature effect
            if (ne.creatureEffect != null && creatureCard != null) {
                if ((ne.ceLimitedTo == NodeEffect.TARGET.FRIENDLIES && creatureCard.Owner == ne.EffectParent.Owner) ||
                    (ne.ceLimitedTo == NodeEffect.TARGET.ENEMIES && creatureCard.Owner != ne.EffectParent.Owner) ||
                    (!ne.ceLimitedTo.HasValue)) {

                    // When onlyDeployedCreature is set, only a creature with WasDeployed receives
                    // the effect.
                    if (!ne.onlyDeployedCreature || (ne.onlyDeployedCreature && creatureCard.WasDeployed)) {
                        // Persistent creature effects go through the ability path, and the others
                        // go through the temporary path.
                        if (ne.isPersistentCreatureEffect)
                            creatureCard.ApplyAbilityEffectAdditive(ne.creatureEffect);
                        else
                            creatureCard.ApplyEffectAdditive(ne.creatureEffect);
                    }

                    // A run-once effect is removed after it matches a creature's owner filter,
                    // even if the deployed check skipped applying it.
                    if (ne.applyCreatureEffectOnce)
                        RemoveEffect(ne);
                }
            }
        }
        else if (ne.type == NodeEffect.NODE_EFFECT_TYPE.REPLACE) {
            // Apply the node effect
            if (ne.nodeEffect != null) {
                if ((ne.neLimitedTo == NodeEffect.TARGET.FRIENDLIES && (int)ne.EffectParent.Owner == (int)Customization.NodePersistentOwner(this)) ||
                    (ne.neLimitedTo == NodeEffect.TARGET.ENEMIES && (int)ne.EffectParent.Owner != (int)Customization.NodePersistentOwner(this)) ||
                    (!ne.neLimitedTo.HasValue)) {
                        // A REPLACE effect overwrites values instead of adding to them, so the
                        // order set by the sort decides which one wins.
                        currentData.ApplyReplacing(ne.nodeEffect);
                    }
            }

            // Apply the creature effect
            if (ne.creatureEffect != null && creatureCard != null) {
                if ((ne.ceLimitedTo == NodeEffect.TARGET.FRIENDLIES && creatureCard.Owner == ne.EffectParent.Owner) ||
                    (ne.ceLimitedTo == NodeEffect.TARGET.ENEMIES && creatureCard.Owner != ne.EffectParent.Owner) ||
                    (!ne.ceLimitedTo.HasValue)) {
                    if (!ne.onlyDeployedCreature || (ne.onlyDeployedCreature && creatureCard.WasDeployed)) {
                        if (ne.isPersistentCreatureEffect)
                            creatureCard.ApplyAbilityEffectReplacing(ne.creatureEffect, false);
                        else
                            creatureCard.ApplyEffectReplacing(ne.creatureEffect);
                        }

                    if (ne.applyCreatureEffectOnce)
                        RemoveEffect(ne);
                    }
            }
        }
        else throw new System.NotImplementedException ("Unknown effect type.");
    }

    /// <summary>
    /// Applies the ability effect passed in.
    /// </summary>
    public virtual void ApplyAbilityEffect(NodeEffect ne) {
        // An effect of any other type changes nothing here, but the node is still marked for
        // refresh.
        if (ne.type == NodeEffect.NODE_EFFECT_TYPE.ADDITIVE)
            persistentData.ApplyAdditive(ne.nodeEffect);
        else if (ne.type == NodeEffect.NODE_EFFECT_TYPE.REPLACE)
            persistentData.ApplyReplacing(ne.nodeEffect);

        NeedsUpdate = true;
    }

    public void ApplyPlayerEffectsForPlayer(Game game, Player player) {
        // Check the player IDs
        NodeOwner? owner = Customization.NodeOwner(this);

        // This compares through int because NodeOwner and PLAYER_ID are separate enums that share
        // numeric values, with P1 = 1.
        if ((int)owner != (int)player.PlayerID || owner == null)
            return;

        // A node with no player effects grants nothing, so the loop is skipped.
        if (origPlayerEffects.Count == 0)
            return;

        // Apply all the nodes effects to the player
        foreach (PlayerEffect pe in origPlayerEffects) {
            // A draw effect takes precedence, so any pEffect on the same entry is not applied.
            if (pe.drawCards > 0) {
                // We need to add cards to this player's deck.
                // use the Game controller to draw cards
                Player.PLAYER_ID pid = (Player.PLAYER_ID)owner;
                game.PlayController.DrawCards(pid, pe.drawCards, true, true);
            }
            else if (pe.pEffect != null)
                player.ApplyPlayerEffect(pe, this);
        }
    }

    public int GetResourceForPlayer(Player.PLAYER_ID PlayerID) {
        if ((int)Customization.NodeOwner(this) != (int)PlayerID)
            return 0;

        int resources = 0;
        foreach (PlayerEffect pe in origPlayerEffects)
            resources += (pe.pEffect as PlayerStats).resources ?? 0;
        return resources;
    }

    public int GetDominationForPlayer(Player.PLAYER_ID PlayerID) {
        if ((int)Customization.NodeOwner(this) != (int)PlayerID)
            return 0;

        int domination = 0;
        foreach (PlayerEffect pe in origPlayerEffects)
            domination += (pe.pEffect as PlayerStats).domination ?? 0;
        return domination;
    }
    #endregion

    #region Overrides 
    public override string ToString() {
        string info = string.Empty;
        if (this.Card != null)
            info += this.Card.Name + "\n";
        info += "Persistent info: \n" + persistentData.ToString();
        info += "\n\n";
        info += "Active info: \n" + GetActiveStats().ToString();
        info += "\n\n";
        info += "Number of active effects: " + dynNodeEffects.Count;
        info += "\n";
        return info;
    }
    #endregion
}
}
