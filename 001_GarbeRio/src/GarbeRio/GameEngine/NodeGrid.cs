using System;
using System.Collections.Generic;
using System.Linq;

namespace GarbeRio.GameEngine {
/// <summary>
/// This class holds all the nodes in a grid and provides methods to view them.
/// </summary>
public class NodeGrid {
    /// <summary>
    /// This flag is set only by the copy constructor and carries no other meaning here.
    /// </summary>
    public bool AI_COPY = false;


    //fixed size game so this is how we store it
    private Node[,] grid;   //represented as grid[width, height]
    private int width;
    private int height;

    
    //we use dictionaries to store the various layouts
    static Dictionary<int, string> layouts;

    /// <summary>
    /// Private constructor to prevent the default constructor.
    /// </summary>
    private NodeGrid () { }

    /// <summary>
    /// Constructor for the Node Grid class.
    /// </summary>
    /// <param name="aWidth">The width of the NodeGrid.</param>
    /// <param name="aHeight">The height of the NodeGrid.</param>
    public NodeGrid(int aWidth, int aHeight) {
        width = aWidth;
        height = aHeight;
        grid = new Node[width,height];
    }

    /// <summary>
    /// Copy constructor for the Node Grid class.
    /// </summary>
    /// <param name="copy">The grid to copy.</param>
    public NodeGrid (NodeGrid copy, bool AI_copy) {
        this.AI_COPY = AI_copy;
        width = copy.width;
        height = copy.height;
        // Only the dimensions are copied here. The array stays empty until CopyGridNodesFrom fills
        // it.
        grid = new Node [width, height];
    }

    /// <summary>
    /// Both grids must be the same size and every cell in copy must be filled.
    /// </summary>
    public void CopyGridNodesFrom (NodeGrid copy, Game copyGame) {
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                // Strongholds are checked first so that the copy keeps the subclass and its
                // ApplyEffect overrides.
                if (copy.grid[i, j] is Stronghold)
                    grid[i, j] = new Stronghold(copy.grid[i, j] as Stronghold, copyGame, true);
                else
                    grid[i, j] = new Node (copy.grid[i, j], copyGame, true);
            }
        }

        // Creatures are copied in a second pass, once every node exists, so each copied creature
        // is bound to its new node.
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                Creature originalCard = copy.grid[i, j].Card;
                if (originalCard != null)
                    grid[i, j].Card = new Creature (originalCard, grid[i, j], copyGame, true);
            }
        }
    }
    
    
    /// <summary>
    /// We have many different layouts, we load them in as json and store them in this NodeGrid.
    /// </summary>
    public static void SetLayouts(Dictionary<int, string> aLayouts) {
        // The layouts are copied into a new dictionary, so the caller can change its own
        // dictionary afterwards without affecting this one.
        layouts = new Dictionary<int, string>(aLayouts);
    }

    /// <summary>
    /// Gets how many layouts we have
    /// </summary>
    public static int GetLayoutCount() {
        if (layouts == null)
            throw new Exception("No Layouts");
        return layouts.Count;
    }

    /// <summary>
    /// Gets a particular layout by its id
    /// </summary>
    public static string GetLayout(int id) {
        if (layouts == null)
            throw new Exception("No Layouts");
        // An unknown id throws KeyNotFoundException.
        return layouts[id];
    }

    /// <summary>
    /// Returns a random layout (as Json) from the list of Layouts.
    /// </summary>
    /// <returns>The Json-formatted map to be parsed.</returns>
    public static string GetRandomLayout() {

        if (layouts == null || layouts.Count < 1)
            throw new Exception("No layouts");

        // A new Random is created on each call. Calls made in quick succession can get the same
        // seed and return the same layout.
        System.Random random = new System.Random();
        string[] temp = new string[layouts.Count];
        layouts.Values.CopyTo(temp, 0);   //copy to a normal array for random index

        // The upper bound is exclusive, so every index from 0 to Count-1 can be picked.
        int selection = random.Next(0, layouts.Count);

        return temp[selection];
    }

    #region Properties
    /// <summary>
    /// Gets the array of nodes for the game.
    /// </summary>
    public Node[,] Nodes {
        get { return grid; }
    }

    #endregion


    #region Methods

    /// <summary>
    /// Gets all the nodes in the grid in a simple list.
    /// </summary>
    /// <returns>The list of all Nodes in the grid.</returns>
    public List<Node> GetAllNodes () {
        // The capacity is only a hint. Nodes that fail IsNodeInGame are left out.
        List<Node> nodes = new List<Node> (25);

        foreach (Node node in grid) {
            if (!Customization.IsNodeInGame (node)) continue;
            nodes.Add (node);
        }
        return nodes;
    }

    /// <summary>
    /// Takes a predicate and returns all the nodes that is true when passed to that predicate.
    /// </summary>
    /// <returns>All nodes that satisfy the condition</returns>
    public List<Node> GetAllNodesWithCondition (Predicate<Node> condition) {
        List<Node> outNodes = new List<Node> (8);

        foreach (Node node in GetAllNodes ())
            if (condition (node)) outNodes.Add (node);

        return outNodes;
    }

    /// <summary>
    /// Gets the linear distance between 2 nodes.
    /// </summary>
    /// <param name="n1">First node.</param>
    /// <param name="n2">Second node.</param>
    public int GetDistanceBetweenNodes (Node n1, Node n2) {
        KeyValuePair<int, int> n1Position = GetIndexFromReference (n1);
        KeyValuePair<int, int> n2Position = GetIndexFromReference (n2);

        int xDiff = n1Position.Key - n2Position.Key;
        int yDiff = n1Position.Value - n2Position.Value;

        xDiff = Math.Abs (xDiff);
        yDiff = Math.Abs (yDiff);

        // This is the Manhattan distance, so (0,0) to (2,3) gives 5. A node that is not found sits
        // at (-1,-1) and still gets a distance.
        return xDiff + yDiff;
    }

    /// <summary>
    /// Returns whether 2 nodes are connected together across passable nodes or themselves. Is used by the highlighting function.
    /// </summary>
    /// <param name="n1">A reference to node 1</param>
    /// <param name="n2">A reference to node 2</param>
    /// <param name="isPassable">A function that evaluates whether a node in the path is passable.</param>
    public bool AreNodesConnected (Node n1, Node n2, Func<Node, Node.NodeOwner, bool> isPassable) {
        // If the references are the same then they are connected trivially
        if (n1 == n2) return true;

        // Set all the nodes with visited to false
        foreach (Node node in grid) {
            // Every cell must be filled, because the reset walks the whole array, including nodes
            // that are out of play.
            node.visited = false;
        }

        // Create a queue to store the nodes we need to check
        List<Node> queue = new List<Node> ();

        // Start with the first node
        queue.Add (n1);

        // While we have nodes left in our queue
        while (queue.Count > 0) {
            // Dequeue the first node
            Node node = queue[0];
            // Set the node to visited
            node.visited = true;

            // Get all the adjacent nodes and foreach of them if they are the target node return true.
            // Otherwise if they are passable, add them to the queue.
            List<Node> adjacentNodes = this.AdjacentNodesTo (node);
            foreach (Node n in adjacentNodes) {
                // The target counts as reached even when isPassable would reject it, so only the
                // path in between must be passable.
                if (n == n2)
                    return true;

                // Nodes are marked visited only when they are dequeued, so one node can be queued
                // more than once. The result stays correct, but the search repeats work.
                if (!n.visited && isPassable (n, Customization.NodeOwner (n1)))
                    queue.Add (n);
            }

            // Remove the first node in the queue
            queue.RemoveAt (0);
        }

        // If we reach here then we were not able to find a path to the target node and we return false.
        return false;
    }

    /// <summary>
    /// Looks through the Nodes for a card that has the given ID.
    /// </summary>
    /// <param name="id">The CardID to look for.</param>
    /// <returns>A reference to the card that has that ID, or null.</returns>
    public Card GetCardWithID (int id) {
        foreach (Node node in grid) {
            if (node.Card != null && node.Card.CardID == id) 
                return node.Card;
        }
        return null;
    }

    /// <summary>
    /// Gets all the nodes adjacent to the node passed in.
    /// </summary>
    /// <param name="node">The node parameter to match.</param>
    /// <returns>A list of all nodes adjacent to the given node.</returns>
    public List<Node> AdjacentNodesTo (Node node) {
        List<Node> nodes = new List<Node> (4);

        KeyValuePair<int, int> position = GetIndexFromReference (node);
        int x = position.Key;
        int y = position.Value;

        // A node that is not on this grid has no neighbours.
        if (x == -1) return nodes;

        if (x - 1 >= 0 && Customization.IsNodeInGame (grid[x-1, y]))					//left
            nodes.Add (grid[x - 1, y]);
        if (x + 1 < width && Customization.IsNodeInGame (grid[x + 1, y]))				//right
            nodes.Add (grid[x + 1, y]);
        if (y - 1 >= 0 && Customization.IsNodeInGame (grid[x, y - 1]))				//top
            nodes.Add (grid[x, y - 1]);
        if (y + 1 < height && Customization.IsNodeInGame (grid[x, y + 1]))				//bottom
            nodes.Add (grid[x, y + 1]);

        return nodes;
    }
    
    /// <summary>
    /// Sets the node at the given position to the node given
    /// </summary>
    public void SetNode (int column, int row, Node node) {
        // The node's Grid back-reference is set here, so every placed node knows its grid.
        node.Grid = this;
        grid[column, row] = node;
    }

    /// <summary>
    /// Gets node at the index given
    /// </summary>
    public Node GetNode (int column, int row) {
        return grid[column, row];
    }

    /// <summary>
    /// Gets the number of cards belonging to a given player.
    /// </summary>
    /// <param name="playerID">The PlayerID to check for.</param>
    /// <returns>The number of matching cards.</returns>
    public int NumberOfCardsForPlayer (Player.PLAYER_ID playerID) {
        return NumberOfCardsWithCondition(card => card.Owner == playerID);
    }

    /// <summary>
    /// Gets the number of cards of a given faction and ownership in the Node grid.
    /// </summary>
    /// <param name="faction">The Faction to check for.</param>
    /// <param name="owner">The owner of that faction.</param>
    /// <returns>The number of cards that satisfy the conditions.</returns>
    public int NumberOfCardsOfFaction (GameConstants.Faction faction, Player.PLAYER_ID owner) {
        return NumberOfCardsWithCondition(card => card.Owner == owner && card.Faction == faction);
    }

    /// <summary>
    /// Gets the number of cards with any given condition present.
    /// </summary>
    /// <param name="condition">A function that takes a Card as a parameter and returns a boolean</param>
    /// <returns>The number of cards that satisfy that condition.</returns>
    public int NumberOfCardsWithCondition (Predicate<Card> condition) {
        int n = 0;
        foreach (Node node in grid) {
            if (node.Card != null && condition(node.Card)) n++;
        }
        return n;
    }

    /// <summary>
    /// Gets a list of all creatures that are on nodes in a grid.
    /// </summary>
    public List<Creature> GetAllCreaturesWithCondition(Predicate<Creature> condition) {
        List<Creature> creatures = new List<Creature>(8);

        foreach (Node node in grid) {
            if (node.Card != null && condition(node.Card))
                creatures.Add(node.Card);
        }
        return creatures;
    }

    /// <summary>
    /// Gets a list of the creatures on the nodes in the grid.
    /// </summary>
    /// <returns>A list of creatures.</returns>
    public List<Creature> GetAllCreatures () {
        List<Creature> creatures = new List<Creature> (16);

        foreach (Node node in grid) {
            if (node.Card != null)
                creatures.Add (node.Card);
        }
        return creatures;
    }

    /// <summary>
    /// Gets the creatures present on the grid for the player specified
    /// </summary>
    /// <param name="playerID">The player to get the creatures for.</param>
    /// <returns>A list of creatures belonging to that player.</returns>
    public List<Creature> GetCreaturesForPlayer (Player.PLAYER_ID playerID) {
        List<Creature> creatures = new List<Creature> (25);
        foreach (Node node in grid) {
            if (node.Card != null && node.Card.Owner == playerID)
                creatures.Add (node.Card);
        }
        return creatures;
    }

    /// <summary>
    /// Gets the score that the grid gives the player.
    /// </summary>
    /// <param name="player">The player to get the grid score for.</param>
    /// <returns>The score that the player gets based on the grid.</returns>
    public int GetNodeGridScoreForPlayer (Player player) {
        int score = 0;
        List<Node> nodesInPlay = this.GetAllNodes ();

        // Nodes will give grid score once controll is established
        int temp = this.GetResourcesForPlayer (player.PlayerID, nodesInPlay) * 3;
        score += temp;

        return score;
    }

    public int GetResourcesForPlayer(Player.PLAYER_ID playerID) {
        return GetResourcesForPlayer(playerID, null);
    }

    public int GetResourcesForPlayer(Player.PLAYER_ID playerID, List<Node> nodes) {
        // A null list means all nodes that are in play.
        if (nodes == null)
            nodes = GetAllNodes();

        int resources = 0;

        foreach (Node node in nodes)
            resources += node.GetResourceForPlayer(playerID);

        return resources;
    }

    /// <summary>
    /// Triggers the method on the card corresponding to that trigger in the xml file.
    /// </summary>
    /// <param name="trigger">The trigger that has been triggered.</param>
    public void RelayTriggerToAllCards (GameConstants.Trigger trigger) {
        foreach (Node node in grid) {
            if (node.Card != null)
                node.Card.Trigger (trigger);
        }
    }

    /// <summary>
    /// Gets the index into nodes given a reference to a node. Or whether or not the node is present.
    /// </summary>
    /// <param name="node">The Node to find the index for.</param>
    /// <returns>The index for the node or -1 for not found.</returns>
    public KeyValuePair<int, int> GetIndexFromReference (Node node) {
        int x, y;
        this.GetIndexFromReference(node, out x, out y);
        return new KeyValuePair<int, int>(x, y);
    }

    /// <summary>
    /// Gets the index from the reference but uses 2 out variables instead.
    /// </summary>
    public void GetIndexFromReference (Node node, out int x, out int y) {
        x = -1; y = -1;
        for (int col = 0; col < width; col++) {
            for (int row = 0; row < height; row++) {
                // This uses Equals, and a null cell throws here, so the grid must be fully filled.
                if (grid[col,row].Equals(node)) {
                    x = col;
                    y = row;
                    return;
                }
            }
        }
    }
    #endregion

    public override string ToString() {
        bool t = true;
        string output = string.Empty;
        // transpose it for printing
        for (int j = 0; j < width; j++) {
            for (int i = 0; i < height; i++) {
                if (grid[i, j].Card != null)
                    output += grid[i, j].Card.Name.Substring(0, 5) + "  ";
                else if ((grid[i, j].GetActiveStats() as NodeStats).deployableForP1 == t)
                    output += "\t\t1\t\t";
                else if ((grid[i, j].GetActiveStats() as NodeStats).deployableForP2 == t)
                    output += "\t\t2\t\t";
                else if ((grid[i, j].GetActiveStats() as NodeStats).outOfGame == t)
                    output += "\t\t_\t\t";
                else
                    output += "\t\t0\t\t";
            }
            output += "\n";
        }
        return output;
    }
}
}
