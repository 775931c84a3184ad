/*
 * Maps the current tutorial and a move counter to a scripted TutorialMove. GetMove stores the
 * opponent in a static field that the builder methods read, so they only work when called through
 * it. Deployment takes the first hand card and the first free deployable node. Movement takes the
 * first of the player's creatures on the grid and its first enterable neighbour that is not a
 * stronghold. AbilityActivation takes the first hand card as a spell.
 */
using GarbeRio.GameEngine;
using System.Collections.Generic;
using UnityEngine;

public class TutorialOpponentMoves
{
    static TutorialOpponent tutOpponent;

    public static TutorialMove GetMove(TutorialOpponent tutOpponent, int moveNumber)
    {
        TutorialMove move = new TutorialMove();

        // This must be set before any builder runs, because each builder reads the static rather
        // than a parameter.
        TutorialOpponentMoves.tutOpponent = tutOpponent;

        switch (TutorialManager.Instance.CurrentTutorial)
        {
            case TutorialManager.TutorialProgress.RULES_1:

                // A counter with no case returns the fresh TutorialMove from the start of the
                // method, whose default kind is DoNothing with a null card. For example, RULES_1
                // at counter 5 yields that move, and ExecuteMove then ends the turn.
                switch (moveNumber)
                {
                    case 1:
                        move = Deployment();
                        // showTutorialText is set through the static Instance, not the tutOpponent
                        // argument.
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    case 2:
                        move = Movement();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    case 3:
                        move = Deployment();
                        break;
                    case 4:
                        move = Movement();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    
                }
                break;
            case TutorialManager.TutorialProgress.RULES_2:

                switch (moveNumber)
                {
                    case 1:
                        move = Deployment();
                        break;
                    case 2:
                        move = Movement();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    case 3:
                        move = Movement();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    case 4:
                        move = AbilityActivation();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    case 5:
                        move = Deployment();
                        break;
                    case 6:
                        move = Movement();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    case 7:
                        move = DoNothing();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;

                }
                break;

            // RULES_3 opens with doing nothing, so the opponent's first turn ends at once.
            case TutorialManager.TutorialProgress.RULES_3:

                switch (moveNumber)
                {
                    case 1:
                        move = DoNothing();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    case 2:
                        move = Deployment();
                        break;
                    case 3:
                        move = Movement();
                        TutorialOpponent.Instance.showTutorialText = true;
                        break;
                    
                }
                break;
        }
        return move;
    }

    static private TutorialMove Movement()
    {
        TutorialMove move = new TutorialMove();
        move.moveType = TutorialMove.MoveType.Move;
        move.grid = tutOpponent.Game.Grid;
        List<Creature> creatures = tutOpponent.Game.Grid.GetCreaturesForPlayer(tutOpponent.PlayerID);
        // This takes the first creature the grid lists for the player. An empty list throws here,
        // and the worker's catch logs the exception.
        move.card = creatures[0];
        move.targetNode = GetMoveNode(move.card);

        return move;
    }

    static private TutorialMove Deployment()
    {
        TutorialMove move = new TutorialMove();
        move.moveType = TutorialMove.MoveType.Deploy;
        move.grid = tutOpponent.Game.Grid;
        // If the first hand card is not a Creature, the cast yields null.
        move.card = tutOpponent.HandCards.cards[0] as Creature;
        move.targetNode = GetDeploymentNode(tutOpponent, move.card);
        

        return move;    
    }

    static private TutorialMove AbilityActivation()
    {
        TutorialMove move = new TutorialMove();
        move.moveType = TutorialMove.MoveType.ActivateAbility;
        move.grid = tutOpponent.Game.Grid;
        // If the first hand card is not a Spell, the cast yields null.
        move.card = tutOpponent.HandCards.cards[0] as Spell;

        return move;
    }

    static private TutorialMove DoNothing()
    {
        TutorialMove move = new TutorialMove();
        move.moveType = TutorialMove.MoveType.DoNothing;
        return move;
    }

    /// <summary>
    /// A preset deploymentNode wins. Otherwise nodes are scanned in GetAllNodes order, and the
    /// first one that Customization allows and that holds no card is returned. If there is none,
    /// the result is null.
    /// </summary>
    static Node GetDeploymentNode(TutorialOpponent tutOpponent, Card card)
    {
        if (tutOpponent.deploymentNode != null) return tutOpponent.deploymentNode;

        foreach (Node node in Game.Instance.Grid.GetAllNodes())
        {
            bool deployableToNode = false;

            deployableToNode = Customization.CanDeployToNode(card.Owner, card as Creature, node);
                
            if (deployableToNode)
            {
                if (node.Card == null)
                    return node;
            }
        }
        return null;
    }

    private static Node GetMoveNode(Card card)
    {
        // An exhausted creature gets no target, so the move is built with a null node.
        if (((card as Creature).GetActiveStats() as CreatureStats).exhausted == true) return null;

        List<Node> nodes = card.Game.Grid.AdjacentNodesTo((card as Creature).HostNode);
        foreach (Node node in nodes)
        {
            // Strongholds are skipped even when the creature could enter them.
            if (!(node is Stronghold) && Customization.CanEnterNode(card as Creature, node))
            {
                return node;
            }
        }
        return null;
    }
}
