using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// The panel where an incoming friend challenge is accepted or declined.
/// </summary>
public class ChallengePopup : MonoBehaviour
{
	[SerializeField]
	private SpriteText _challengeText;
	[SerializeField]
	private SpriteText _levelText;

	private FriendMatchData _data;

	public static bool Visible { get; set; }

	public void Show(FriendMatchData data)
	{
		_data = data;
		_challengeText.Text = Translations.GetString(3120, FriendsOverlay.Instance.GetPlayerName(data.senderId));
		_levelText.Text = Translations.GetString(1381, data.senderLevel);
	}

	/// <summary>
	/// Accepting joins the challenger's game by its code once a deck is chosen.
	/// </summary>
	private void Accept()
	{
		GlobalUIController.playSoundEffect();
		FriendsOverlay.Instance.HideChallengePopup();
		FriendsOverlay.Instance.ReleaseFriendMatchHandler();

		FriendMatch.friendlyMatchStarted = true;
		FriendMatch.joining = true;
		FriendMatch.joinCode = _data.gameCode;

		DeckSelection.Show(null, Translations.GetString(1148));
	}

	private void Decline()
	{
		GlobalUIController.playSoundEffect();
		FriendsOverlay.Instance.HideChallengePopup();

		MessageCreator._CancelFriendGame(new DelegateResult(Declined), _data.senderId);
	}

	private void Declined(string error)
	{
		Debug.Log("Friend challenge declined: " + (error != null ? error : "Success"));
	}
}
