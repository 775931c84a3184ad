/*
 * Plays the tutorial opponent one scripted step at a time. BeginTurn starts a worker thread that
 * waits half a second, advances moveNumber and stores the move returned by TutorialOpponentMoves
 * in tutorialMove. MakeMove joins that worker, runs the stored move through the play controller,
 * and starts a new worker unless the move ended the turn. ExecuteMove sets the shared finishTurn
 * flag: Deploy keeps the turn going, Move and DoNothing end it, and ActivateAbility leaves it
 * unchanged. moveNumber is never reset here, so the script index counts across turns.
 */
using System;
using GarbeRio.GameEngine;
using System.Threading;
using UnityEngine;

public class TutorialOpponent : Player {

    TutorialMove tutorialMove;
    public bool showTutorialText=false;
    public Node deploymentNode=null;
    // AI Stuff
    private Thread TutorialOpponentThread;

    public TutorialOpponent(PLAYER_ID id, Game aGame, PlayController playController) :
        base(id, aGame,playController)
    {
        // TutorialOpponentMoves sets showTutorialText through this static, so it must be assigned
        // before the first worker runs.
        Instance = this;
        game = aGame;
    }
    public void BeginTurn()
    {
        StartTutorialOpponentThread();
    }

    public bool MakeMove() {
        if (tutorialMove != null)
        {
          // The worker hands on the move as its last act, so waiting for it to end lets the next
          // step's thread start.
          TutorialOpponentThread.Join();
          ExecuteMove(tutorialMove,playController);

        }
        

        // After a Deploy the turn continues, so a fresh worker fetches the next step. The IsAlive
        // check avoids the exception that StartTutorialOpponentThread throws for a running worker.
        if (!finishTurn && (TutorialOpponentThread == null || !TutorialOpponentThread.IsAlive))
            StartTutorialOpponentThread();
        return finishTurn;
    }

    /// <summary>
    /// Whether the worker thread has prepared the next move for MakeMove.
    /// </summary>
    public bool IsMoveReady()
    {
        return tutorialMove != null;
    }

    private void StartTutorialOpponentThread()
    {
        // Only one worker may exist at a time, because each worker writes the same tutorialMove
        // field.
        if (TutorialOpponentThread != null && TutorialOpponentThread.IsAlive)
        {
            throw new Exception("AI thread is already running!");
        }

        if (MainGameUIController.Instance != null)
            MainGameUIController.Instance.UnregisterEventHandlers(true);

        TutorialOpponentThread = new Thread(AILoop);
        TutorialOpponentThread.Name = "TutorialOpponentThread";
        TutorialOpponentThread.Start();
    }
    
    private int moveNumber=0;
    
    private void AILoop()
    {
        try
        {
            Thread.Sleep(500);
            moveNumber++;
            TutorialMove move = TutorialOpponentMoves.GetMove(this,moveNumber);
            tutorialMove=move;
        }
        catch (System.Exception e)
        {
            // A failure leaves tutorialMove null, so IsMoveReady stays false and MakeMove runs
            // nothing.
            UnityEngine.Debug.LogError("--------- AI Exception -------" + e.Message + e.Source);
        }
    }

    bool finishTurn = false;

    /// <summary>
    /// A non-null pc is used in place of the stored controller.
    /// </summary>
    public bool ExecuteMove(TutorialMove move,PlayController pc) {
        PlayController controller = null;
        if (pc != null)
        {
            controller = pc;
        }
        else
        {
            controller = playController;
        }

        bool success = false;
        switch (move.moveType) {
            case TutorialMove.MoveType.Deploy:
                success = controller.DeployCreature(PlayerID, move.card as Creature, move.targetNode);
                finishTurn = false;
                break;
            case TutorialMove.MoveType.Move:
                success = controller.MoveCreature(PlayerID, move.card as Creature, move.targetNode);
                finishTurn = true;
                break;
            case TutorialMove.MoveType.ActivateAbility:
                success = controller.ActivateAbility(PlayerID,move.card);
              
                break;
            
            case TutorialMove.MoveType.DoNothing:
                success = true;
                finishTurn = true;
                showTutorialText = true;
                break;
        }

        // Clearing the move makes IsMoveReady false until the next worker stores one.
        tutorialMove = null;
        return success;
    }
    private void EndTurn()
    {
        playController.EndTurn(PLAYER_ID.P2);
    }

    public Game Game{
        get{ return game; }
        }

    public static TutorialOpponent Instance;
}
