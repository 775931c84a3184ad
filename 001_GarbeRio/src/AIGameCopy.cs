using GarbeRio.GameEngine;

/// <summary>
/// A copy of a game for the AI's search. Moves simulated on it leave the source game untouched.
/// maxPlayer is the side whose moves are searched next.
/// </summary>
public class AIGameCopy : Game
{
	public AIOpponent maxPlayer;

	public AIGameCopy(Game game, PlayController pc, Player.PLAYER_ID maxPlayerID) : base()
	{
		AI_COPY = true;
		type = game.Type;
		turnNumber = game.TurnNumber;
		playerWithTurn = game.PlayerIDWithTurn;
		localPlayerID = game.LocalPlayerID;
		gameOver = game.IsGameOver();
		boardLayout = game.BoardLayout;
		randomSeed = game.RandomSeed;
		randomizer = new System.Random(randomSeed);
		playController = pc;

		// The grid must be filled before the players are copied, because a player copy looks up
		// its stronghold on this game's grid.
		grid = new NodeGrid(game.Grid, true);
		grid.CopyGridNodesFrom(game.Grid, this);

		players[0] = new AIOpponent(game.Players[0], this, pc, true);
		players[1] = new AIOpponent(game.Players[1], this, pc, true);

		maxPlayer = PlayerWithID(maxPlayerID) as AIOpponent;
	}

	public void SwapMaxPlayer()
	{
		maxPlayer = PlayerWithID(OpponentOfPlayerID(maxPlayer.PlayerID)) as AIOpponent;
	}

	/// <summary>
	/// Logs a searched move with its score; max tells whether the maximizing side made it.
	/// </summary>
	public void AddChild(AIGameCopy child, AIMove move, int score, bool max, string info)
	{
		DebugSupport.Print((max ? "MAX " : "MIN ") + move + info);
	}
}
