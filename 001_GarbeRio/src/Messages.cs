/// <summary>
/// Translation ids of the matchmaking messages.
/// </summary>
public static class Messages
{
	/// <summary>
	/// Each id must stay distinct; the values run consecutively from 3101 to 3108, so a new message
	/// would take the next one.
	/// </summary>
	public const int LookingForAMatch = 3101;
	public const int WaitingForFriend = 3102;
	public const int SyncError = 3103;
	public const int AbortingMatchmaking = 3104;
	public const int YouNeedCardsToBuildDeck = 3105;
	public const int FriendCodeInvalid = 3106;
	public const int JoiningFriendNow = 3107;
	public const int UnableToJoinFriendGame = 3108;
}
