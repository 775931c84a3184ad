/*
 * Builds board nodes from a compact layout string and places them in a NodeGrid. Each node is
 * written as a kind letter followed by one digit. InitFromString reads two characters at a time,
 * builds a NodeStats and an effect list for each pair, and fills the grid row by row with five
 * nodes per row.
 */
using System;

namespace GarbeRio.GameEngine {
    /// <summary>
    /// Defines algorithms for initializing NodeGrids
    /// </summary>
    public static class NodeGridInitializer {
        /// <summary>
        /// initilizes the active node grid from a string description
        /// </summary>
        /// <param name="grid">grid to initialize</param>
        /// <param name="boardLayout">string description for board</param>
        public static bool InitFromString(NodeGrid grid, string boardLayout) {
            // A null layout makes String.Copy throw. An odd trailing character is never read,
            // because the loop needs at least two characters left.
            string board = String.Copy(boardLayout);
            int x = 0;
            int y = 0;
            while (board.Length >= 2) {
                char c = board[0];
                // The parameter is a single character, so it parses to 0 through 9. A non-digit
                // makes int.Parse throw.
                int param = int.Parse(board[1].ToString());

                // remove parsed chars
                board = board.Remove(0, 2);

                System.Collections.Generic.List<PlayerEffect> nodeEffects = new System.Collections.Generic.List<PlayerEffect>();
                // Every effect list starts with this change, but Normal and Empty nodes pass null
                // instead and get no effects.
                nodeEffects.Add(Customization.CreateResourceChange(0, 1));

                Node res = null;

                NodeStats resStats = new NodeStats();
                resStats.canTarget = true;
                resStats.controlledBy = Node.NodeOwner.NEUTRAL;
                resStats.deployableForOwner = false;
                resStats.deployableForP1 = false;
                resStats.deployableForP2 = false;
                resStats.inactive = false;
                resStats.outOfGame = false;
                switch (c) {
                    case 'N': // Normal
                        resStats.type = NodeStats.NODE_TYPE.NORMAL;
                        res = new Node(resStats, null);
                        break;
                    // For a digit other than 1 or 2, the type keeps the NodeStats default, while
                    // the resource effect still uses the digit.
                    case 'R': // Resource
                        if (param == -1) {
                            return false;
                        }
                        nodeEffects.Add(Customization.CreateResourceChange(param, 0));
                        if (param == 1) {
                            resStats.type = NodeStats.NODE_TYPE.RESOURCE_1;
                        }
                        if (param == 2) {
                            resStats.type = NodeStats.NODE_TYPE.RESOURCE_2;
                        }
                        res = new Node(resStats, nodeEffects);
                        break;
                    // Only digits 1 and 2 name an owner. That owner's deploy flag and
                    // deployableForOwner are set, and the stronghold cannot be targeted.
                    case 'S': // Stronghold
                        if (param == 1) {
                            resStats.controlledBy = Node.NodeOwner.P1;
                            resStats.deployableForP1 = true;
                        }
                        else if (param == 2) {
                            resStats.controlledBy = Node.NodeOwner.P2;
                            resStats.deployableForP2 = true;
                        }
                        else {
                            throw new NotSupportedException("Stronghold has no owner");
                        }
                        resStats.deployableForOwner = true;
                        resStats.canTarget = false;
                        resStats.type = NodeStats.NODE_TYPE.STRONGHOLD;
                        nodeEffects.Add(Customization.CreateResourceChange(2, 0));
                        res = new Stronghold(resStats, nodeEffects);
                        break;
                    case 'E': // Empty
                        resStats.outOfGame = true;
                        res = new Node(resStats, null);
                        break;
                    case 'D': // Deploy
                        resStats.deployableForOwner = true;
                        resStats.type = NodeStats.NODE_TYPE.DEPLOY;
                        res = new Node(resStats, nodeEffects);
                        break;
                    case 'C': // Card
                        if (param == -1) {
                            return false;
                        }
                        throw new System.NotImplementedException("Card nodes not implemented.");
                    // An unrecognised letter leaves res null, and that null is still placed in the
                    // grid and uses up a position.
                    default: break;
                }

                // Fills row-major with a width of five. "S1N0R2" places a P1 stronghold at (0,0),
                // a normal node at (1,0) and a resource-2 node at (2,0), and a sixth pair would
                // start row 1 at (0,1).
                grid.SetNode(x, y, res);
                x++;
                if (x >= 5) {
                    y++;
                    x = 0;
                }
            }

            return true;
        }
    }
}
