using UnityEngine;
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
    /// <summary>
    /// Orders effects by type so ADDITIVE (1) sorts before REPLACE (2); CompareTo casts its
    /// argument, so it must be a NodeEffect or the call throws.
    /// </summary>
    public class NodeEffect : System.IComparable
    {
        public static int effigyOfMorenaEffect = 13;
        public static int frequencyTransmitterEffect = 14;
        public static int inertiaWellEffect = 15;
        public static int diplomatEffect = 16;
        public static int buildingContractor = 17;

        public enum AREA
        {
            SINGLE_NODE = 1,
            ADJACENT = 2,
            ALL = 3
        }

        public enum NODE_EFFECT_TYPE
        {
            ADDITIVE =  1,   // this effect is applied in addition to any Node Card in existence
            REPLACE = 2  // this effect replaces the effect of any existing Node Cards in existence
        }

        public enum TARGET
        {
            FRIENDLIES = 1,
            ENEMIES = 2
        }

        public int nodeEffectID;
        public int creatureEffectID;
        public AREA area;
        public CreatureVariables creatureEffect;
        public bool applyCreatureEffectOnce;
        public bool isPersistentCreatureEffect;
        public bool onlyDeployedCreature;           // affects only the creature deployed.
        public bool forceExhaustDeployedCreature;   // forces exhaust state only on creature deployed.
        public NodeVariables nodeEffect;
        public NODE_EFFECT_TYPE type;
        public TARGET? neLimitedTo;
        public TARGET? ceLimitedTo;
        public GameConstants.Faction? limitedToFaction;
        public bool onlyEmptyNodes;
        private List<Node> affectedNodes = new List<Node>(8);
        private Card effectParent;

        public Card EffectParent
        {
            get
            {
                return effectParent; 
            }
            set 
            { 
                effectParent = value; 
            }
        }

        /// <summary>
        /// Copy constructor. It deep-copies the creature and node variables but shares the parent
        /// card. creatureEffectID, onlyDeployedCreature and forceExhaustDeployedCreature are
        /// copied, and the new instance starts with an empty affected-node list.
        /// </summary>
        public NodeEffect (NodeEffect c)
        {
            nodeEffectID = c.nodeEffectID;
            creatureEffectID = c.creatureEffectID;
            onlyDeployedCreature = c.onlyDeployedCreature;
            forceExhaustDeployedCreature = c.forceExhaustDeployedCreature;
            area = c.area;
            if (c.creatureEffect != null)
            {
                creatureEffect = c.creatureEffect.MakeCopy();
            }
            if (c.nodeEffect != null)
            {
                nodeEffect = c.nodeEffect.MakeCopy();
            }
            type = c.type;
            neLimitedTo = c.neLimitedTo;
            ceLimitedTo = c.ceLimitedTo;
            limitedToFaction = c.limitedToFaction;
            effectParent = c.effectParent;
            onlyEmptyNodes = c.onlyEmptyNodes;
            applyCreatureEffectOnce = c.applyCreatureEffectOnce;
            isPersistentCreatureEffect = c.isPersistentCreatureEffect;
        }

        public NodeEffect() { }

        /// <summary>
        /// Flips ownership on whichever variable sets are present; either may be null.
        /// </summary>
        public void SwapOwner()
        {
            if (creatureEffect != null)
            {
                creatureEffect.SwapOwner();
            }
            if (nodeEffect != null)
            {
                nodeEffect.SwapOwner();
            }
        }

        // Applies the node effect to the passed in Node according to the parameters set in the class.
        public void ApplyNodeEffect( Node node )
        {
            // SINGLE_NODE appends to the existing list, while ADJACENT and ALL replace it with the
            // grid's list. Applying twice as SINGLE_NODE therefore keeps both nodes for later
            // removal.
            switch ( area )
            {
                case AREA.SINGLE_NODE:
                    affectedNodes.Add(node);
                    node.AddEffect(this);
                    return;

                case AREA.ADJACENT:
                    affectedNodes = node.Grid.AdjacentNodesTo(node);
                    break;

                case AREA.ALL:
                    affectedNodes = node.Grid.GetAllNodes();
                    break;

                default:

                    // Any AREA value outside the three members throws before any node is touched.
                    throw new System.NotSupportedException();
            }

            foreach ( Node showNode in affectedNodes )
            {
                showNode.AddEffect(this);
            }
        }

        // Removes the node effect from every Node it was applied to.
        public void RemoveNodeEffect()
        {
            // Only removes from nodes recorded by the last ApplyNodeEffect; the list is not
            // cleared afterwards.
            foreach (Node effectedNode in affectedNodes)
            {
                effectedNode.RemoveEffect(this);
            }
        }

        public int CompareTo(object x)
        {
            return (int)this.type - (int)((x as NodeEffect).type);
        }
    }

}
