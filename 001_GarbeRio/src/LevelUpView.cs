using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// Shows the cards rewarded for a new level.
/// </summary>
public class LevelUpView : MonoBehaviour
{
	public void InitRewards(RewardCards rewards)
	{
		throw new System.NotImplementedException();
	}
}
