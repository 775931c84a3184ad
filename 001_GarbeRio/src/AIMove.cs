using GarbeRio.GameEngine;

/// <summary>
/// One move found by the AI's search: which card acts, how, and on which target.
/// </summary>
public class AIMove
{
	public NodeGrid grid;
	public MoveType moveType;
	public Card card;
	public Card targetCard;
	public Node targetNode;
	public Player.PLAYER_ID playerID = Player.PLAYER_ID.P2;
	public int priority;

	public enum MoveType
	{
		DoNothing = 0, Deploy, Move, ActivateAbility, ActivateSacrificeAbility, ActivateHeroAbility
	}

	/// <summary>
	/// Deploying a creature and casting a spell are paid from resources.
	/// </summary>
	public bool RequiresResources()
	{
		return moveType == MoveType.Deploy || card is Spell;
	}

	public override string ToString()
	{
		// DoNothing moves have no card.
		if (moveType == MoveType.DoNothing) return moveType + "";

		return playerID + " " + moveType + " " + card.Name + "(id" + card.CardClass + "-" + card.CardID + ")" +
			((targetCard == null) ? string.Empty : " target: " + targetCard.Name + "(id" + targetCard.CardClass + ")") +
			((targetNode == null) ? string.Empty : " node: " + targetNode.Grid.GetIndexFromReference(targetNode));
	}
}
