using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// The panel where an incoming friend challenge is accepted or declined.
/// </summary>
public class ChallengePopup : MonoBehaviour
{
	public static bool Visible { get; set; }

	public void Show(FriendMatchData data)
	{
		throw new System.NotImplementedException();
	}
}
