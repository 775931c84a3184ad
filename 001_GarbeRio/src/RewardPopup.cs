using UnityEngine;

/// <summary>
/// Shows the influence and cards of rewards the player has not seen yet.
/// </summary>
public class RewardPopup : MonoBehaviour
{
	public static RewardPopup _Create()
	{
		throw new System.NotImplementedException();
	}

	public void AddInfluence(int influence)
	{
		throw new System.NotImplementedException();
	}

	public void AddCard(int cardId)
	{
		throw new System.NotImplementedException();
	}
}
