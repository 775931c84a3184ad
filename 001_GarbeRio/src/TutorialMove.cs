/*
 * Holds one scripted opponent action: its kind, the acting card, and an optional target card or
 * node, plus the grid used to print the node's index. Only Deploy reports needing resources, and
 * ToString reads card.Name for every kind except DoNothing.
 */
using UnityEngine;
using GarbeRio.GameEngine;

public class TutorialMove
{
    public NodeGrid grid;
    public MoveType moveType;
    public Card card;
    public Card targetCard;
    public Node targetNode;
    public Player.PLAYER_ID playerID=Player.PLAYER_ID.P2;
    public int resourcesRequired;

    public enum MoveType {
        DoNothing=0,Deploy, Move, Attack,ActivateAbility,
    }

    public bool RequiresResources()
    {
        if (moveType == MoveType.Deploy)
            return true;

        return false;
    }

    public override string ToString()
    {
        if (moveType == MoveType.DoNothing) return moveType + "";

        return playerID + " " + moveType + " " + card.Name + "(id"+card.CardClass+"-"+card.CardID+") " +
          ((targetCard == null) ? string.Empty : " target : " + targetCard.Name + "(id" + targetCard.CardClass + ")" )+
          ((targetNode == null)? string.Empty :" node: " + grid.GetIndexFromReference(targetNode));
    }
}
