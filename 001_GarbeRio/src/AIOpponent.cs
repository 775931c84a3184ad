/*
 * Drives a computer-controlled player. A background thread searches copies of the game with a
 * depth-limited minimax and alpha-beta pruning, while the main thread polls IsAIMoveReady and then
 * calls MakeMove to play the chosen move on the real game. The Collect* methods fill
 * availableMoves on whichever AIOpponent owns a game copy, and TransformMove remaps a move's cards
 * and nodes onto another game's objects. SimulateMoves plays each candidate on its own copy and
 * scores it with the copy's evaluation function, and the best root move lands in readyMoves.
 * CollectMoves resets the static bestScore and startTime at the start of each search. SetLevel
 * should run before BeginTurn, because it sets the static search depth that both the search and
 * move generation read.
 */
using System;
using System.Threading;

using System.Collections.Generic;
using UnityEngine;

using GarbeRio.GameEngine;

/// <summary>
/// Class representing the AI-controlled opponent player
/// </summary>
public class AIOpponent : Player
{
    /// <summary>
    /// Background search thread, replaced by each StartAIthread call and joined there once the
    /// previous search has set its move ready.
    /// </summary>
    public Thread AIThread = null;
    /// <summary>
    /// Set by the search thread when AILoop catches an exception and read by MakeMoveSimple to end
    /// the turn instead of picking a move; StartAIthread clears it.
    /// </summary>
    private bool AIfinishTurn = false;
	/// <summary>
	/// Candidate moves produced by the Collect* methods of this player; during a search it is the
	/// copy's maxPlayer whose list gets filled, and AddMove appends without clearing.
	/// </summary>
	private List<AIMove> availableMoves = new List<AIMove>(8);
	
	/// <summary>
	/// Holds the best root move of the current search (AddBestMove keeps at most one entry);
	/// MakeMoveComplex plays and removes its last entry.
	/// </summary>
	public List<AIMove> readyMoves = new List<AIMove>(1);
	/// <summary>
	/// Handshake flag: false from StartAIthread until AILoop finishes, so readyMoves must not be
	/// read while it is false. Starts true because no search is running yet.
	/// </summary>
	private bool AImoveReady = true;

	/// <summary>
	/// Builds a player from an existing one, passing the AI_copy flag to the base; unlike the other
	/// constructor it leaves Instance unchanged.
	/// </summary>
	public AIOpponent(Player player, Game aGame, PlayController playController, bool AI_copy) : base(player, aGame, playController, AI_copy) { }

	/// <summary>
	/// Registers the new opponent as the static Instance, overwriting any earlier one.
	/// </summary>
	public AIOpponent(Player.PLAYER_ID id, Game aGame, PlayController playController) : base(id, aGame, playController) 
	{
		Instance = this;
	}

	public static AIOpponent Instance;
	
	/// <summary>
	/// Static, so every AIOpponent, including the players inside game copies, reads the depth set
	/// by SetLevel. It is 0 until SetLevel runs, and at depth 0 SimulateMoves returns an evaluation
	/// without choosing any move.
	/// </summary>
	private static int AISearchDepth = 0;

	/// <summary>
	/// Shared by the whole search: startTime feeds isTimeLimitReached and bestScore is the bar
	/// AddBestMove must beat; CollectMoves resets both at the start of each search.
	/// </summary>
	private static DateTime startTime;
	private static int bestScore = int.MinValue;
	/// <summary>
	/// Maximum search time, copied from AIConfig when the class is first initialised.
	/// </summary>
	private static TimeSpan TIMELIMIT = AIConfig.AI_TIMELIMIT;
	
	/// <summary>
	/// Adjusts AI's level based on the player's Prestige Rank
	/// </summary>
	public void SetLevel(int level)
	{
		// A level below 10, or advanced AI switched off, gives depth 1; for example level 12 with
		// advanced AI gives depth 2. Depth 1 also drops the DoNothing option in
		// CollectMovesSimple.
		if (level < 10 || !SaveManager.GetUseAdvancedAI()) // first not-so-good opponent for the tutorial (for now until we create a tutorial aware AI)
		{
			AISearchDepth = 1;
		}
		else
		{
			AISearchDepth = 2;
		}
        
		Debug.Log("AI Level set to: " + AISearchDepth);
	}
	
	/// <summary>
	/// Starts the AI's move search for its turn
	/// </summary>
	public void BeginTurn()
	{
		// Returns at once; the move is not available until IsAIMoveReady reports true.
		StartAIthread();
	}

	private void StartAIthread()
	{
        // Only one search may run at a time. The thread writes to availableMoves, readyMoves and
        // the static score and clock fields. A search that has set its move ready is only
        // returning, and is waited for.
        if (AIThread != null && AImoveReady)
        {
            AIThread.Join();
        }
        if (AIThread != null && AIThread.IsAlive)
        {
            throw new Exception("AI thread is already running!");
        }
		
		// The flags are reset before the thread starts, so a poll of IsAIMoveReady right after
		// this call already sees false, and the previous candidates are gone.
		AImoveReady = false;
		AIfinishTurn = false;
		availableMoves.Clear();
		
		// UI event handlers are unregistered while the search runs; MakeMoveSimple registers them
		// again with the same true argument.
		if (MainGameUIController.Instance != null)
		{
			MainGameUIController.Instance.UnregisterEventHandlers(true);
		}
		
		// Named thread running AILoop, which sets AImoveReady back to true when it is done, even
		// after an exception.
		AIThread = new Thread(AILoop);
        AIThread.Name = "AI";
		AIThread.Start();
	}
	
	/// <summary>
	/// Polled from the main thread; once true, the search thread has finished its work and
	/// readyMoves holds its result.
	/// </summary>
	public bool IsAIMoveReady()
	{
		return AImoveReady;
	}

	/// <summary>
	/// Makes AI move and returns true if the turn is over
	/// </summary>
	public bool MakeMove()
	{
		// Plays the searched move via MakeMoveComplex; the priority-based MakeMoveSimple path is
		// not reached from here.
		return MakeMoveComplex();
	}
	
	public bool MakeMoveComplex()
	{
		// A null readyMoves counts as a finished turn.
		if (readyMoves == null)
		{
			return true;
		}
		
		// Local flag, separate from the field: it is true only when a move other than DoNothing
		// was played, and it decides whether another search starts within the same turn.
		bool AIfinishTurn = false;
		
		if (readyMoves.Count > 0)
		{
			DebugSupport.PrintMoves(readyMoves);
			// Takes the last entry; after a search readyMoves holds at most one move, the one set
			// by AddBestMove.
			AIMove move = readyMoves[readyMoves.Count - 1];
			// The move references objects of a search copy, so it is remapped onto this player's
			// real game before it is executed.
			TransformMove(move);
			
			// A move the play controller rejects ends the turn at once and stays in readyMoves.
			if (!ExecuteMove(move, playController))
			{
				return true;
			}
			
			AIfinishTurn = (move.moveType != AIMove.MoveType.DoNothing);
			readyMoves.RemoveAt(readyMoves.Count - 1);
		}
		
		// Example: a Deploy is played and the game goes on, so a new search starts and false tells
		// the caller to keep polling. A DoNothing move, an empty readyMoves on entry, or game over
		// all return true.
		if (readyMoves.Count == 0)
		{
			if (AIfinishTurn && !game.IsGameOver())
			{
				StartAIthread();
				return false;
			}
			return true;
		}
		
		return false;
	}
	
	public bool MakeMoveSimple()
	{
		// Priority-based path: rather than playing a searched move, it executes the
		// highest-priority entry of availableMoves. It ends the turn when the search failed, when
		// no move qualifies, or when the controller rejects the move.
		bool AIfinishTurn = false;
		
		if (MainGameUIController.Instance != null)
		{
			MainGameUIController.Instance.RegisterEventHandlers(true);
		}
		
		// The field is set by AILoop's exception handler or by a previous end of turn here, and
		// cleared by StartAIthread.
		if (this.AIfinishTurn)
		{
			Debug.Log("- AI: end turn");
			AIfinishTurn = true;
		}
		else
		{
			AIMove move = GetHighestPriorityMove(availableMoves);
			
			if (move != null)
			{
				AIfinishTurn = !ExecuteMove(move, playController);
			}
			else
			{
				AIfinishTurn = true;
			}
		}
		
		if (AIfinishTurn)
		{
			this.AIfinishTurn = true;
			// Ends the turn by passing the opposing player's ID to EndTurn.
			playController.EndTurn(game.OpposingPlayer.PlayerID);
		}
		else
		{
			// A successful move starts another search, so the AI keeps acting in the same turn.
			StartAIthread();
		}
		
		return AIfinishTurn;
	}

    private bool ExecuteMove(AIMove move, PlayController pc)
    {
        return ExecuteMove(move, pc, false);
    }
    private bool ExecuteMove(AIMove move, PlayController pc, bool failedOnce)
    {
        // A null controller falls back to this player's own controller; the search passes each
        // copy's controller, so simulated moves go to the copy rather than the real game.
        PlayController finalPlayerController = null;
        if (pc != null)
            finalPlayerController = pc;
        else
            finalPlayerController = this.playController;

        bool result = false;
        // Returns the controller's success flag; a move type not listed leaves result false.
        switch (move.moveType)
        {
            case AIMove.MoveType.Deploy:
                result = finalPlayerController.DeployCreature(PlayerID, move.card as Creature, move.targetNode);
                break;
            case AIMove.MoveType.Move:
                result = finalPlayerController.MoveCreature(PlayerID, move.card as Creature, move.targetNode);
                break;
            case AIMove.MoveType.ActivateAbility:
                // A creature target takes precedence over a node target; with neither, the ability
                // is activated without a target.
                if (move.targetCard != null)
                {
                    result = finalPlayerController.ActivateAbilityWithTargetCreature(PlayerID, move.card, move.targetCard as Creature);
                }
                else if (move.targetNode != null)
                {
                    result = finalPlayerController.ActivateAbilityWithTargetNode(PlayerID, move.card, move.targetNode);
                }
                else
                {
                    result = finalPlayerController.ActivateAbility(PlayerID, move.card);
                }
                break;
            case AIMove.MoveType.ActivateSacrificeAbility:
                result = finalPlayerController.ActivateAbility(PlayerID, move.card);
                break;
            case AIMove.MoveType.ActivateHeroAbility:
                if (move.targetCard != null)
                {
                    result = finalPlayerController.ActivateAbilityWithTargetCreature(PlayerID, move.card as Hero, move.targetCard as Creature);
                }
                else if (move.targetNode != null)
                {
                    result = finalPlayerController.ActivateAbilityWithTargetNode(PlayerID, move.card, move.targetNode);
                }
                else
                {
                    result = finalPlayerController.ActivateAbility(PlayerID, move.card as Hero);
                }
                break;
            // DoNothing needs no controller call and always reports success.
            case AIMove.MoveType.DoNothing:
                result = true;
                break;
        }
        return result;
    }
	
	void AILoop()
	{
        try
        {
            // Pauses half a second before searching; this runs on the AI thread, so the main
            // thread keeps running.
            Thread.Sleep(500);
            CollectMoves();
        }
        catch (Exception e)
        {
            // Any failure in the search, including the hero-in-hand exception from
            // CollectHandCardMoves, is logged, clears the candidates and marks the turn finished
            // for MakeMoveSimple.
            Debug.LogError("--------- AI Exception -------"+e.Message+e.Source);

            availableMoves.Clear();
            AIfinishTurn = true;
        }
        
		// Set last, after readyMoves and the other fields are written, so a poll that sees true
		// finds the finished result.
		AImoveReady = true;
	}
	
	private void CollectMoves()
	{
        // The search runs on a copy with this player as the side to move, leaving the real game
        // for MakeMove.
        AIGameCopy gameNode = MakeGameCopy(game, playerID);
		
		// The clock and best score are reset here so the time limit and AddBestMove apply to this
		// search only; the window starts as the full int range.
		startTime = DateTime.Now;
		int alpha = int.MinValue;
		int beta = int.MaxValue;
		bestScore = alpha;
		// The return value is ignored; the chosen move reaches readyMoves through AddBestMove at
		// the root depth.
		SimulateMoves(gameNode, AISearchDepth, alpha, beta);
	}
	
	private int SimulateMoves(AIGameCopy gameNode, int depth, int alpha, int beta)
	{
		// Leaf: score the copy as it stands.
		if (depth == 0)
		{
            return gameNode.EvaluationFunction();
		}

        // Fills the availableMoves list of the copy's side to move; the true argument also
        // collects hero abilities and, above depth 1, a DoNothing option.
        gameNode.maxPlayer.CollectMovesSimple(true);

        int moveCount = gameNode.maxPlayer.availableMoves.Count;
		// With nothing to play, the position is scored as a leaf, and at the root readyMoves stays
		// as it was.
		if (moveCount == 0)
		{
			DebugSupport.Print("No available moves for AI at depth "+depth+" ------ ");
			return gameNode.EvaluationFunction();
		}
		
		// One fresh copy of this node per candidate, all made before any move is simulated so
		// every child starts from the same position.
		AIGameCopy[] childNode = new AIGameCopy[moveCount];
		for (int i = 0; i < moveCount; i++)
		{
            childNode[i] = MakeGameCopy(gameNode, gameNode.maxPlayer.PlayerID);
		}

        AIMove move = null;
        // P2 is treated as the maximizing side and raises alpha; any other ID minimizes and lowers
        // beta.
        if (gameNode.maxPlayer.PlayerID == Player.PLAYER_ID.P2)
        {
            for (int i = 0; i < moveCount; i++)
            {
                move = gameNode.maxPlayer.availableMoves[i];
                // The move object was generated against gameNode; TransformMove rewrites it in
                // place to point at the child's cards and nodes before it is simulated there.
                childNode[i].maxPlayer.TransformMove(move);

                SimulateMove(childNode[i], move);

                int score2;
                // After a real action the same side may act again, so the child is first searched
                // one level deeper without ending the turn, and that score can raise alpha too.
                // DoNothing skips this and goes straight to ending the turn.
                if (move.moveType != AIMove.MoveType.DoNothing)
                {
                    score2 = SimulateMoves(childNode[i], depth - 1, alpha, beta);
                    if (score2 > alpha)
                    {
                        alpha = score2;
                    }

                    // Forces a garbage collection after each even-indexed candidate other than
                    // DoNothing.
                    if (i % 2 == 0)
                    {
                        GC.Collect();
                    }
                }

                // Hands the child to the other side and ends P2's turn there; the next line then
                // scores the opponent's reply one level deeper.
                childNode[i].SwapMaxPlayer();
                childNode[i].PlayController.EndTurn(Player.PLAYER_ID.P2);

                int score = SimulateMoves(childNode[i], depth - 1, alpha, beta);

                gameNode.AddChild(childNode[i], move, score, true, " : " + score + ">" + alpha);

                if (score > alpha)
                {
                    alpha = score;
                }

                // Only at the root does a candidate become the AI's move. AddBestMove receives the
                // running alpha, so a later candidate replaces an earlier one only when it raises
                // alpha above bestScore. Example: root scores 10, 30, 20 keep the move that scored
                // 30.
                if (depth == AISearchDepth)
                {
                    AddBestMove(move, alpha);
                }

                // Beta cutoff: the minimizing parent already has a reply at least this good for
                // it, so the remaining candidates are skipped.
                if (alpha >= beta)
                {
                    break;
                }

                // The clock is checked only between candidates, so a candidate already in progress
                // finishes even past TIMELIMIT; deeper levels also stop early once it is reached.
                if (isTimeLimitReached())
                {
                    break;
                }
            }
            return alpha;
        }
        else
        {
            for (int i = 0; i < moveCount; i++)
            {
                move = gameNode.maxPlayer.availableMoves[i];
                // Moves of the minimizing side are tagged as P1 before they are simulated.
                move.playerID = Player.PLAYER_ID.P1;
                childNode[i].maxPlayer.TransformMove(move);

                SimulateMove(childNode[i], move);

                int score2;
                // Mirror of the maximizing branch: a further action by the same side can only
                // lower beta.
                if (move.moveType != AIMove.MoveType.DoNothing)
                {
                    score2 = SimulateMoves(childNode[i], depth - 1, alpha, beta);
                    if (score2 < beta)
                    {
                        beta = score2;
                    }
                }

                // Ends P1's turn on the child so that the next level scores the maximizing side's
                // reply.
                childNode[i].SwapMaxPlayer();
                childNode[i].PlayController.EndTurn(Player.PLAYER_ID.P1);

                int score = SimulateMoves(childNode[i], depth - 1, alpha, beta);
                
                gameNode.AddChild(childNode[i], move, score, false, " : " + score + "<" + beta);
                
                if (score < beta)
                {
                    beta = score;
                }
                
                // Alpha cutoff: the maximizing parent can already reach at least alpha elsewhere.
                if (beta <= alpha)
                {
                    break;
                }

                if (isTimeLimitReached())
                {
                    break;
                }
            }
            return beta;
        }
	}

    private void AddBestMove(AIMove move, int score)
    {
        // Strictly greater, so a tie keeps the earlier move; the list is cleared so that it holds
        // only the current best.
        if (score > bestScore)
        {
            readyMoves.Clear();
            readyMoves.Add(move);
            bestScore = score;
        }
    }

	private bool isTimeLimitReached()
	{
		// Elapsed wall-clock time since CollectMoves set startTime.
		if (DateTime.Now - startTime > TIMELIMIT)
		{
            return true;
        }
		return false;
	}
	
	private static void SimulateMove(AIGameCopy game, AIMove move)
	{
		// The copy's own player executes the move through the copy's controller, which is the pc
		// branch of ExecuteMove.
		game.maxPlayer.ExecuteMove(move, game.PlayController);
	}
	
	private void CollectMovesSimple()
	{
		CollectMovesSimple(false);
	}
	
	private void CollectMovesSimple(bool AI)
	{
		// SimulateMoves passes true; false omits hero abilities and DoNothing.
		if (AI)
		{
			CollectCreatureMoveAttackAndAbilitiesMoves();
			CollectHandCardMoves();
			CollectHeroAbilityMoves();
			
			// Reads the static depth, not the current level, so with depth 2 DoNothing is offered
			// at every searched level, letting a turn end without further actions.
			if (AISearchDepth > 1)
			{
				AddMove(AIMove.MoveType.DoNothing, null, null, null, null);
				Debug.Log("Added DoNothing move");
			}
		}
		else
		{
			CollectCreatureMoveAttackAndAbilitiesMoves();
			CollectHandCardMoves();
		}
	}

	
	private void CollectHandCardMoves()
	{
        foreach (Card card in HandCards.cards)
		{
            if (card is Spell)
			{
				CollectHandSpellMoves(card as Spell);
			}
			else if (card is Creature)
			{
				CollectDeployMoves(card as Creature);
			}
			else if (card is Hero)
			{
				// A hero in hand is treated as a deck error; on the AI thread, AILoop catches this
				// exception and clears availableMoves.
				throw new Exception("AI has hero card in hand - check decks for errors. card id = " + card.CardClass);
			}
		}
	}

	private void CollectDeployMoves(Creature card)
	{
		// The creature must be deployable at all before any node is tried; each empty node
		// accepted by CanDeployToNode then yields its own Deploy move.
		bool canDeploy = Customization.PlayerDeploysCreature(game, PlayerID, card, true);
		if (!canDeploy)
		{
			return;
		}

		List<Node> allNodes = game.Grid.GetAllNodes();
		foreach (Node node in allNodes)
		{
			bool canDeployToNode = Customization.CanDeployToNode(PlayerID, card, node);
			if (canDeployToNode && node.Card == null)
			{
                AddMove(AIMove.MoveType.Deploy, card, null, node, game.Grid);
            }
		}
	}

	private void CollectHandSpellMoves(Spell card)
	{
        if (card.Ability == null)
		{
            return;
		}
		
		// Spells without an ability, or that cannot be cast now, produce no move.
		if (!Customization.CanActivateSpell(game, PlayerID, card) || !AICheckShouldUseSpell(card))
		{
            return;
		}

		if (card.Ability.GetTargetingType() == Ability.TargetingType.Creature)
		{
			List<Creature> targets = FindAbilityCreatureTargets(card);
			foreach (Creature target in targets)
			{
				if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
				{
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, target);
				}
			}
		}
		else if (card.Ability.GetTargetingType() == Ability.TargetingType.Node)
		{
			List<Node> targets = FindAbilityNodeTargets(card);
			foreach (Node target in targets)
			{
				if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
				{
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, null, target, game.Grid);
				}
			}
		}
		else if (card.Ability.requiresSacrifice)
		{
			// A spell whose ability needs a sacrifice gets one move per friendly creature that
			// passes validation, with that creature as the sacrifice.
			List<Creature> targets = FindFriendlyCreatureTargets();
			foreach (Creature target in targets)
			{
				if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
				{
                    AddAbilityMove(AIMove.MoveType.ActivateSacrificeAbility, card, target);
				}
			}
		}
		else
		{
            // Any other spell is cast once with no target.
            AddAbilityMove(AIMove.MoveType.ActivateAbility, card);
		}
    }

	private void CollectCreatureMoveAttackAndAbilitiesMoves()
	{
		List<Creature> creatures = game.Grid.GetCreaturesForPlayer(PlayerID);
		foreach (Creature creature in creatures)
		{
			CollectMovesForCreature(creature);
			CollectAbilityMovesForCreature(creature);
		}
	}
	
	private void CollectMovesForCreature(Creature card)
	{
        // Exhausted creatures get no Move, but their abilities are still collected by
        // CollectCreatureMoveAttackAndAbilitiesMoves.
        if ((card.GetActiveStats() as CreatureStats).exhausted == true)
		{
			return;
		}

        // One Move per adjacent node the creature may enter.
        List<Node> adjacentNodes = game.Grid.AdjacentNodesTo(card.HostNode);
		foreach (Node node in adjacentNodes)
		{
            bool canEnter = Customization.CanEnterNode(card, node);
            if (canEnter && AICheckShouldMove(card, node))
            {
                AddMove(AIMove.MoveType.Move, card, null, node, game.Grid);
            }
		}
	}
	
	/// <summary>
	/// Chooses or orders movement for one creature over possibleNodes. A capturable stronghold, or
	/// an adjacent defender owned by the local player, adds one Move with a priority and returns
	/// true. Otherwise no move is added: possibleNodes is reordered in place, or cleared when the
	/// creature already stands on a goal node.
	/// </summary>
	private bool ChooseMovementTarget(Creature card, List<Node> possibleNodes)
	{
		bool antiSwarmMode = false;
		bool allowGoingBack = false;
		List<Node> targetNodes;
		 
		// if there are stronghold nodes, go to them first
		foreach (Node node in possibleNodes)
		{
			if (node is Stronghold && card.CanConquerStrongholdNode(node) && Customization.CanEnterNode(card, node))
			{
				AIMove move = AddMove(AIMove.MoveType.Move, card, null, node, game.Grid);
				move.priority = 100;
				return true;
			}
		}
		
		foreach (Node node in possibleNodes)
		{
			// Fight priorities: attacker wins 80, not over or tie 75, defender wins 30; only the
			// first such defender is considered.
			if (node.Card != null && node.Card.Owner == game.LocalPlayerID)
			{
				Creature defender = node.Card;
                
                Customization.FightEventHelper helper1;
                Customization.FightEventHelper helper2;
				Customization.FIGHT_RESULT result = Customization.CheckFightResult(card, defender, out helper1, out helper2, true);
				
				AIMove move = AddMove(AIMove.MoveType.Move, card, null, node, game.Grid);
				if (result == Customization.FIGHT_RESULT.ATTACKER_WINS)
				{
					move.priority = 80;
				}
				else if (result == Customization.FIGHT_RESULT.NOT_OVER)
				{
					move.priority = 75;
				}
				else if (result == Customization.FIGHT_RESULT.TIE)
				{
					move.priority = 75;
				}
				else if (result == Customization.FIGHT_RESULT.DEFENDER_WINS)
				{
					move.priority = 30;
				}
				
				return true;
			}
		}
		
		// Runs once, or twice when no uncontrolled resource node exists: the second pass sets
		// antiSwarmMode and heads for the local player's stronghold.
		while (true)
		{
		    // Creatures that cannot conquer chase enemies: the P1 creatures' nodes are sorted by
		    // distance from this creature, and possibleNodes is ordered toward the nearest without
		    // stepping away from it.
		    if ((card.GetActiveStats() as CreatureStats).canConquer == false)
		    {
                List<Creature> enemies = FindEnemyCreatureTargets();
		        targetNodes = new List<Node>();
                foreach (Creature enemy in enemies)
                {
                    targetNodes.Add(enemy.HostNode);
                }

		        SortMovementOptions(card, targetNodes, card.HostNode, true);
		        
		        if (targetNodes.Count == 0)
		        {
		            return false;
		        }
		        
		        SortMovementOptions(card, possibleNodes, targetNodes[0], allowGoingBack);
		        break;
		    }
		    else
		    {
		        // normal move
		        if (card.Ability != null && card.Ability.pEffect != null && (card.Ability.pEffect.pEffect as PlayerStats).resources != null && 
		            (card.Ability.pEffect.pEffect as PlayerStats).resources > 0)
		        {
		            // Creatures whose ability grants resources head for four nodes placed around
		            // this player's Stronghold column x; which rows are used depends on whether
		            // the stronghold's row y is 0.
		            targetNodes = new List<Node>(4);
		            int x, y;
		            game.Grid.GetIndexFromReference(Stronghold, out x, out y);
		            
		            if (y == 0)
		            {
		                // resource node "on" our side
		                targetNodes.Add(game.Grid.GetNode(x-2, 2));
		                targetNodes.Add(game.Grid.GetNode(x+2, 2));
		                targetNodes.Add(game.Grid.GetNode(x-1, 1));
		                targetNodes.Add(game.Grid.GetNode(x+1, 1));
		            }
		            else
		            {
		                // resource node "on" enemy side
		                targetNodes.Add(game.Grid.GetNode(x-2, 3));
		                targetNodes.Add(game.Grid.GetNode(x+2, 3));
		                targetNodes.Add(game.Grid.GetNode(x-1, 4));
		                targetNodes.Add(game.Grid.GetNode(x+1, 4));
		            }
		            
		            // cut out inaccessible ones
		            for (int i = targetNodes.Count - 1; i >= 0; i--)
		            {
                        // If the creature already stands on a goal node, possibleNodes is cleared
                        // so it stays put, and true is returned; nodes held by the opposing player
                        // are dropped.
                        if (targetNodes[i].Card == card)
                        {
                            possibleNodes.Clear();
                            return true;
                        }
		                else if (targetNodes[i].Card != null && targetNodes[i].Card.Owner == game.OpposingPlayer.PlayerID)
		                {
		                    targetNodes.RemoveAt(i);
		                }
                    }
                    
		            // Goal nodes are sorted by distance from the creature, and possibleNodes is
		            // then ordered toward the nearest one.
		            SortMovementOptions(card, targetNodes, card.HostNode, true);
		            
		            if (targetNodes.Count == 0)
		            {
		                return true;
		            }
		            
		            SortMovementOptions(card, possibleNodes, targetNodes[0], allowGoingBack);
		            break;
		        }
		        else if ((card.GetActiveStats() as CreatureStats).strength > 2 || antiSwarmMode)
		        {
		            // Creatures with strength above 2, or any creature on the anti-swarm pass,
		            // advance on the local player's stronghold.
		            SortMovementOptions(card, possibleNodes, game.LocalPlayer.Stronghold, allowGoingBack);
		            break;
		        }
		        else
		        {
		            // Otherwise the goal is the nearest RESOURCE_1 or RESOURCE_2 node not
		            // controlled by this player; the cast to int? compares the enum values
		            // numerically.
		            List<Node> filteredNodes = game.Grid.GetAllNodesWithCondition(delegate(Node n)
		            {
		                NodeStats stats = n.GetActiveStats() as NodeStats;
		                if ((stats.type == NodeStats.NODE_TYPE.RESOURCE_1 || 
		                 stats.type == NodeStats.NODE_TYPE.RESOURCE_2) && 
		                ((int?)stats.controlledBy != (int)PlayerID))
                        {
                            return true;
                        }
                        return false;
		            });
		            
		            Node closestNode = null;
		            // Starting at 99, a node must be fewer than 99 steps away to count; at equal
		            // distance the first node found is kept.
		            int distance = 99;
		            foreach (Node node in filteredNodes)
		            {
		                int tempDistance = game.Grid.GetDistanceBetweenNodes(node, card.HostNode);
		                if (tempDistance < distance)
		                {
		                    closestNode = node;
		                    distance = tempDistance;
		                }
		            }
		            
		            if (closestNode == null)
    		        {
    		            antiSwarmMode = true;
    		            continue;
    		        }
    		        
		            SortMovementOptions(card, possibleNodes, closestNode, allowGoingBack);
		        }
		    }
		    break;
		}
		
		return false;
	}
	
	private void SortMovementOptions(Creature card, List<Node> possibleNodes, Node target, bool allowGoingBack)
	{
		// Orders possibleNodes in place by distance to target, nearest first. Unless
		// allowGoingBack is set, a node farther from target than the creature's current node is
		// removed. Example: with the creature 2 away and nodes A=2, B=1, C=3, the result is [B, A]
		// and C is dropped.
		int distToSelf = game.Grid.GetDistanceBetweenNodes(card.HostNode, target);
		 
		List<KeyValuePair<int, Node>> list = new List<KeyValuePair<int, Node>>(4);
        for (int i = possibleNodes.Count - 1; i >= 0; i--)
        {
            Node node = possibleNodes[i];
			int distToNext = game.Grid.GetDistanceBetweenNodes(node, target);
			if (distToNext > distToSelf && !allowGoingBack)
			{
				possibleNodes.RemoveAt(i);
				continue;
			}
			
			KeyValuePair<int, Node> pair = new KeyValuePair<int, Node>(distToNext, node);
			
			// Each pair is inserted before the first strictly larger key, so equal keys go after
			// existing ones; because the loop runs backwards, nodes at equal distance end up in
			// reverse input order.
			bool inserted = false;
			for (int j = 0; j < list.Count; j++)
			{
				KeyValuePair<int, Node> pair2 = list[j];
				if (pair.Key < pair2.Key)
				{
					list.Insert(j, pair);
					inserted = true;
					break;
				}
			}
			
			if (!inserted)
			{
				list.Add(pair);
			}
		}
		
		// possibleNodes is rebuilt from the sorted list, so callers see the change through the
		// same List.
		possibleNodes.Clear();
		foreach (KeyValuePair<int, Node> pair in list)
		{
		    possibleNodes.Add(pair.Value);
		}
    }

	
	private void CollectAbilityMovesForCreature(Card card)
	{
		// Creature abilities follow the same targeting split as spells; a sacrifice ability still
		// becomes ActivateSacrificeAbility through AddAbilityMove, with a null sacrifice when no
		// target was given.
		if (card.Ability == null || !Customization.CanActivateAbility(game, PlayerID, card) || 
		    !AICheckShouldUseCreatureAbility(card as Creature))
		{
            return;
		}

		if (card.Ability.GetTargetingType() == Ability.TargetingType.Creature)
		{
			List<Creature> targets = FindAbilityCreatureTargets(card);
			foreach (Creature target in targets)
			{
				if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
				{
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, target);
				}
			}
		}
		else if (card.Ability.GetTargetingType() == Ability.TargetingType.Node)
		{
			List<Node> targets = FindAbilityNodeTargets(card);
			foreach (Node target in targets)
			{
				if (Customization.ValidateAbilityTarget(game, PlayerID, card, target))
				{
                    AddAbilityMove(AIMove.MoveType.ActivateAbility, card, null, target, game.Grid);
				}
			}
		}
		else
		{
            AddAbilityMove(AIMove.MoveType.ActivateAbility, card);
		}
	}
	
	private void CollectHeroAbilityMoves()
	{
		// The hero check runs before the ability is read, and HeroCanActivateAbility is asked
		// again for each target.
		if (!AICheckShouldUseHeroAbility(heroCard))
		{
            return;
		}
		
		Ability ability = heroCard.Ability;
		if (Customization.HeroCanActivateAbility(heroCard) && Customization.CanActivateAbility(game, PlayerID, heroCard))
		{
			if (ability.GetTargetingType() == Ability.TargetingType.Creature)
			{
				List<Creature> targets = FindAbilityCreatureTargets(heroCard);
				foreach (Creature target in targets)
				{
                    if (Customization.ValidateAbilityTarget(game, PlayerID, heroCard, target) && Customization.HeroCanActivateAbility(heroCard))
					{
						AddAbilityMove(AIMove.MoveType.ActivateHeroAbility, heroCard, target);
					}
                }
			}
			else if (ability.GetTargetingType() == Ability.TargetingType.Node)
			{
				List<Node> targets = FindAbilityNodeTargets(heroCard);
				foreach (Node target in targets)
				{
                    if (Customization.ValidateAbilityTarget(game, PlayerID, heroCard, target) && Customization.HeroCanActivateAbility(heroCard))
					{
						AddAbilityMove(AIMove.MoveType.ActivateHeroAbility, heroCard, target, game.Grid);
					}
				}
			}
			else if (ability.requiresSacrifice)
			{
				List<Creature> targets = FindFriendlyCreatureTargets();
				foreach (Creature target in targets)
				{
					if (Customization.ValidateAbilityTarget(game, PlayerID, heroCard, target))
					{
						AddAbilityMove(AIMove.MoveType.ActivateSacrificeAbility, heroCard, target);
					}
				}
			}
			else
			{
                AddAbilityMove(AIMove.MoveType.ActivateHeroAbility, heroCard);
            }
		}
	}
	#region ability target finding methods
	
	private List<Creature> FindAbilityCreatureTargets(Card card)
	{
		// Named card classes get dedicated target finders before the ability's recommended target
		// type is consulted.
		if (Card.AreSameClass(card.CardClass, Card.CARD_ID.FERAL_SHAMAN_1)) return FindTargetsForFeralShaman();
		if (Card.AreSameClass(card.CardClass, Card.CARD_ID.TREPHINATION_1)) return FindTargetsForTrephination();
		if (Card.AreSameClass(card.CardClass, Card.CARD_ID.OVERHEAT_1) || Card.AreSameClass(card.CardClass, Card.CARD_ID.OVERHEAT_2)) return FindEnemyCreatureTargets();
		if (Card.AreSameClass(card.CardClass, Card.CARD_ID.UNDERWORLD_STROKE_1) || Card.AreSameClass(card.CardClass, Card.CARD_ID.UNDERWORLD_STROKE_2) ) return FindTargetsForUnderworldStroke();

		switch (card.Ability.recommendedTargetType)
		{
			case Ability.TARGET.SINGLE_ADJACENT_ENEMY:
				return FindAdjacentCreatureTarget(card as Creature, false);
			case Ability.TARGET.SINGLE_ADJACENT_FRIENDLY:
				return FindAdjacentCreatureTarget(card as Creature, true);
			case Ability.TARGET.FRIENDLY_CREATURE:
			case Ability.TARGET.SACRIFICE_ADJACENT_UNITS:
				return FindFriendlyCreatureTargets();
			case Ability.TARGET.ENEMY_CREATURE:
				return FindEnemyCreatureTargets();
			case Ability.TARGET.ANY_CREATURE:
				return FindAnyCreatureTargets();
            case Ability.TARGET.ANY_DAMAGED_CREATURE:
                return FindAnyDamagedCreatureTargets();
		}
		
		// Unhandled target types log an error and return an empty list, so the card gets no move.
		Debug.LogError("Creature targeting method "+card.Ability.recommendedTargetType+" not implemented for card "+card.Name);
		return new List<Creature>(0);
	}
	
	private List<Node> FindAbilityNodeTargets(Card card)
	{
		if (Card.AreSameClass(card.CardClass, Card.CARD_ID.SIDHS_SHUFFLE_1) || Card.AreSameClass(card.CardClass, Card.CARD_ID.SIDHS_SHUFFLE_2)) return FindTargetsForSidth();
		
		switch (card.Ability.recommendedTargetType)
		{
			case Ability.TARGET.ANY_ADJACENT_NODE:
				return FindAnyEmptyAdjacentNode(card as Creature);
			case Ability.TARGET.ALL_FRIENDLY_NODES_INCLUDING_STRONGHOLD:
				return FindAnyFriendlyNode();
			case Ability.TARGET.ANY_NODE:
				return FindAnyNode();
		}
		
		Debug.LogError("Node targeting method "+card.Ability.recommendedTargetType+" not implemented for card "+card.Name);
		return new List<Node>(0);
	}
	
	private List<Creature> FindTargetsForTrephination()
	{
	    NodeGrid grid = game.Grid;
	    return grid.GetAllCreaturesWithCondition(delegate (Creature creature)
	    {
	        // Creatures not owned by P2 qualify with exactly 1 HP left, and P2's own creatures
	        // with more than 1. Example: a P1 creature at 1 HP and a P2 creature at 3 HP are both
	        // targets.
	        return creature.Owner != Player.PLAYER_ID.P2 ? creature.HPLeft == 1 : creature.HPLeft > 1;
	    });
	}
	
	private List<Creature> FindTargetsForFeralShaman()
	{
	    NodeGrid grid = game.Grid;
	    return grid.GetAllCreaturesWithCondition(delegate (Creature creature)
	    {
	        // Only P2's creatures with exactly 1 HP left.
	        return creature.Owner == Player.PLAYER_ID.P2 && creature.HPLeft == 1;
	    });
	}
	
	private List<Node> FindTargetsForSidth()
	{
	    NodeGrid grid = game.Grid;
	    return grid.GetAllNodesWithCondition(delegate (Node node)
	    {
	        // Non-stronghold nodes of any type other than NORMAL that P2 does not control.
	        if (!(node is Stronghold))
	        {
	            NodeStats stats = node.GetActiveStats() as NodeStats;
	            if (stats.controlledBy != Node.NodeOwner.P2 && stats.type != NodeStats.NODE_TYPE.NORMAL)
	            {
	                return true;
	            }
	        }
	        return false;
	    });
	}
	
	private List<Creature> FindAdjacentCreatureTarget(Creature card, bool friendly)
	{
		List<Node> adjacentNodes = game.Grid.AdjacentNodesTo(card.HostNode);
		List<Creature> target = new List<Creature>(4);
		foreach (Node node in adjacentNodes)
		{
			if (node.Card != null)
			{
				if (friendly && node.Card.Owner == PlayerID)
				{
					target.Add(node.Card);
				}
				else if (!friendly && node.Card.Owner != PlayerID)
				{
					target.Add(node.Card);
				}
			}
		}
		
		return target;
	}
	
	private List<Creature> FindTargetsForUnderworldStroke()
	{
	    NodeGrid grid = game.Grid;
	    return grid.GetAllCreaturesWithCondition(delegate (Creature creature)
	    {
	        // P1 creatures that still have movement points.
	        if (creature.Owner == Player.PLAYER_ID.P1)
	        {
	            CreatureStats stats = creature.GetActiveStats() as CreatureStats;
	            return stats.movementPoints > 0;
	        }
	        return false;
	    });
	}
	
	private List<Node> FindAnyNode()
	{
		return game.Grid.GetAllNodes();
	}
	
	private List<Node> FindAnyFriendlyNode()
	{
	    return game.Grid.GetAllNodesWithCondition(delegate(Node node)
	    {
	        NodeStats stats = node.GetActiveStats() as NodeStats;
            // Compares NodeOwner and PLAYER_ID by their numeric values, so the two enums must stay
            // numbered alike; a null controlledBy never matches.
            if ((int?)stats.controlledBy == (int)PlayerID)
            {
                return true;
            }
            return false;
        });
	}

	private List<Node> FindAnyEmptyAdjacentNode(Creature card)
	{
		List<Node> resultList = new List<Node>();
		List<Node> adjacentNodes = game.Grid.AdjacentNodesTo(card.HostNode);
		foreach (Node node in adjacentNodes)
		{
			if (node.Card != null)
			{
				resultList.Add(node);
			}
		}
		return resultList;
	}
	
	private List<Creature> FindAnyCreatureTargets()
	{
		return game.Grid.GetAllCreatures();
	}

	private List<Creature> FindEnemyCreatureTargets()
	{
		return game.Grid.GetCreaturesForPlayer(Player.PLAYER_ID.P1); // only the human player is supposed to be P1 
	}

	private List<Creature> FindFriendlyCreatureTargets()
	{
		return game.Grid.GetCreaturesForPlayer(PlayerID);
	}

    private List<Creature> FindAnyDamagedCreatureTargets()
    {
        NodeGrid grid = game.Grid;
        List<Creature> creatures = grid.GetAllCreaturesWithCondition(delegate(Creature creature)
        {
            // Any creature of either side that has taken damage.
            return creature.DamageTaken > 0;
        });
        
        return creatures;
    }
	
	#endregion
	
	#region filtering
	
	private List<AIMove> FindAllFreeMoves(List<AIMove> moves)
	{
		return FindAllResourceRelatedMoves(moves, false);
	}
	
	private List<AIMove> FindAllResourceMoves(List<AIMove> moves)
	{
		return FindAllResourceRelatedMoves(moves, true);
	}
	
	/// <summary>
	/// Splits moves by RequiresResources: true keeps only the moves that need resources, false only
	/// those that do not; order is kept.
	/// </summary>
	private List<AIMove> FindAllResourceRelatedMoves(List<AIMove> moves, bool resourcesNeeded)
	{
		List<AIMove> resultList = new List<AIMove>(8);
		foreach (AIMove move in moves)
		{
			bool requiresResources = move.RequiresResources();
			if (requiresResources && resourcesNeeded == true)
			{
                resultList.Add(move);
            }
			else if (!requiresResources && !resourcesNeeded)
			{
                resultList.Add(move);
            }
		}
		return resultList;
	}
	
	#endregion
	
	// this method is used to optimize depth 1 searches where AI isn't allowed "time to think"
	// using the bot-like AI behavior here inside of search creates a better looking opponent
	#region AICheckShould(permission) methods
	
	private bool AICheckShouldMove(Creature card, Node targetNode)
	{
		return true;
	}
	
	private bool AICheckShouldUseCreatureAbility(Creature card)
	{
		return true;
	}
	
	private bool AICheckShouldUseHeroAbility(Hero card)
	{
	    // This hero's ability is never collected, whatever priority GetHeroMovePriority would give
	    // it.
	    if (Card.AreSameClass(card.CardClass, Card.CARD_ID.HERO_ASHLAR_ABILITY_TEST))
	    {
	        return false;
	    }
	    
		return true;
	}
	
	private bool AICheckShouldUseSpell(Spell card)
	{
		return true;
	}
	
	#endregion
	
	#region grade moves methods
	
	private void SetPriorityForMove(AIMove move)
	{
		// Default 50; spells and heroes get their class-specific value, and the creature ability
		// of NIL_TOUCH_1 gets 0.
		int basePriority = 50;
		
		if (move.card is Spell)
		{
			basePriority = GetSpellPriority(move.card as Spell);
		}
		else if (move.card is Hero)
		{
			basePriority = GetHeroMovePriority(move.card as Hero);
		}
		else if (move.card is Creature && move.moveType == AIMove.MoveType.ActivateAbility &&
                Card.AreSameClass(move.card.CardClass, Card.CARD_ID.NIL_TOUCH_1))
        {
            // Priority 0 is below GetHighestPriorityMove's floor of 1, so such a move is never
            // picked there.
            basePriority = 0;
		}
		
		move.priority = basePriority;
	}
	
	private int GetHeroMovePriority(Hero hero)
	{
		switch (hero.CardClass)
		{
			case Card.CARD_ID.HERO_ASHLAR_ABILITY_TEST:
				return 45; // this one is only in the case where AI is sure there are no better moves and no other usable hero
				
			case Card.CARD_ID.HERO_ANZAN_ABILITY_TEST:
				// The priority comes from AIExtensions, given 2, the hand size and the number of
				// cards left in the deck.
				return AIExtensions.GetPriorityForCardDrawing(2, HandSize, deck.cards.Count);
		}
		
		return 50;
	}
	
	private int GetSpellPriority(Spell spell)
	{
		switch (spell.CardClass)
		{
			case Card.CARD_ID.TRACTATE_OF_SHADOW_1:
				// Same helper as the Anzan hero, here given 3 with the hand size and deck count.
				int tractatePriority = AIExtensions.GetPriorityForCardDrawing(3, HandSize, deck.cards.Count);
                
				return tractatePriority;
				
			case Card.CARD_ID.ASHES_OF_LIFE_AND_DEATH_1:
				return 0; // only use this spell if there are no other option
		}
		return 50;
	}
	
	#endregion
	
	private AIMove GetHighestPriorityMove(List<AIMove> moveList)
	{
		if (moveList == null)
		{
			return null;
		}
		
		// Starts at 1, so moves with priority 0 or less are never chosen, and >= lets a later move
		// win a tie. Example: priorities 50, 0, 50 pick the third; all 0 returns null.
		int highestPriority = 1;
		AIMove move = null;
		foreach (AIMove aMove in moveList)
		{
			if (aMove.priority >= highestPriority)
			{
                highestPriority = aMove.priority;
				move = aMove;
			}
		}
		
		return move;
	}
	
    private AIGameCopy MakeGameCopy(Game game, Player.PLAYER_ID maxPlayerID)
    {
        // The controller and the copy refer to each other, so the controller's game is set only
        // once the copy exists.
        PlayController pc = new PlayController(true);
        AIGameCopy newGame = new AIGameCopy(game, pc, maxPlayerID);
        pc.game = newGame;
        return newGame;
    }
    
	private void TransformMove(AIMove move)
	{
		// Maps a move built against another game onto this player's objects: any hero becomes this
		// player's HeroCard, and the grid becomes this game's grid.
		if (move.card is Hero)
		{
			move.card = HeroCard;
		}
        
		move.grid = game.Grid;
        
        List<Creature> friendly = FindFriendlyCreatureTargets();
        List<Creature> enemy = FindEnemyCreatureTargets();
		// Card-playing moves take the first hand card with the same CardID; if none matches, the
		// reference is left as it was.
		if (move.moveType == AIMove.MoveType.Deploy || move.moveType == AIMove.MoveType.ActivateAbility || move.moveType == AIMove.MoveType.ActivateSacrificeAbility)
        {
            if (HandCards.cards != null)
            {
                Card dupCard = null;
                foreach (Card handCard in HandCards.cards)
                {
                    if (handCard.CardID == move.card.CardID)
                    {
                        dupCard = handCard;
                        break;
                    }
                }
                if (dupCard != null)
                {
                    move.card = dupCard;
                }
            }
        }
        // Moves and abilities then take a friendly board creature with the same CardID, which
        // overrides a hand match for ActivateAbility.
        if (move.moveType == AIMove.MoveType.Move || move.moveType == AIMove.MoveType.ActivateAbility)
        {
            if (friendly != null)
            {
                foreach (Creature creature in friendly)
                {
                    if (creature.CardID == move.card.CardID)
                    {
                        move.card = creature;
                        break;
                    }
                }
            }
        }
        
        // The target is looked up among enemies and then among friendlies, so a friendly match
        // with the same CardID wins.
        if (move.targetCard != null)
        {
            foreach (Creature creature in enemy)
            {
                if (creature.CardID == move.targetCard.CardID)
                {
                    move.targetCard = creature;
                    break;
                }
            }
            foreach (Creature creature in friendly)
            {
                if (creature.CardID == move.targetCard.CardID)
                {
                    move.targetCard = creature;
                    break;
                }
            }
            // The ability's chosen sacrifice is pointed at the matching friendly creature again,
            // because AddAbilityMove wrote it on the card's shared ability and a later move for
            // the same card may have overwritten it.
            if (move.card.Ability != null && move.card.Ability.requiresSacrifice)
            {
                foreach (Creature creature in friendly)
                {
                    if (creature.CardID == move.targetCard.CardID)
                    {
                        move.card.Ability.chosenSacrifice = creature;
                        break;
                    }
                }
            }
        }
        
        // Nodes are matched by grid position: the indices from the move's own grid pick the node
        // at the same place in this game's grid.
        if (move.targetNode != null)
        {
            KeyValuePair<int, int> indices = move.targetNode.Grid.GetIndexFromReference(move.targetNode);
            move.targetNode = game.Grid.GetNode(indices.Key, indices.Value);
        }
	}
	
	private AIMove AddMove(AIMove.MoveType moveType, Card card, Card targetCard, Node targetNode, NodeGrid grid)
	{
        // Every generated move is appended to availableMoves and returned, so callers can set its
        // priority.
        AIMove move = new AIMove();
		move.moveType = moveType;
		move.card = card;
		move.targetCard = targetCard;
		move.targetNode = targetNode;
		move.grid = grid;

		availableMoves.Add(move);
        return move;
	}

	private AIMove AddMove(AIMove.MoveType moveType, Card card)
	{
		return AddMove(moveType, card, null);
	}

	private AIMove AddMove(AIMove.MoveType moveType, Card card, Card targetCard)
    {
        return AddMove(moveType, card, targetCard, null, null);
	}
	
	private AIMove AddAbilityMove(AIMove.MoveType moveType, Card card)
	{
		return AddAbilityMove(moveType, card, null, null, null);
	}
	
	private AIMove AddAbilityMove(AIMove.MoveType moveType, Card card, Card targetCard)
	{
		return AddAbilityMove(moveType, card, targetCard, null, null);
	}
	
	private AIMove AddAbilityMove(AIMove.MoveType moveType, Card card, Node node, NodeGrid grid)
	{
		return AddAbilityMove(moveType, card, null, node, grid);
	}
	
	private AIMove AddAbilityMove(AIMove.MoveType moveType, Card card, Card targetCard, Node node, NodeGrid grid)
	{
		// A sacrifice ability turns the move into ActivateSacrificeAbility and stores the target
		// as the sacrifice on the card's ability; with a null target, the sacrifice is null.
		if (card.Ability.requiresSacrifice)
		{
            card.Ability.chosenSacrifice = targetCard;
			moveType = AIMove.MoveType.ActivateSacrificeAbility;
		}
		return AddMove(moveType, card, targetCard, node, grid);
	}
}
