/*
 * Friend-list entry pairing a request status with a username, an online flag and sender and
 * receiver ids.
 */
namespace GarbeRio.Extraordinaries.Server
{
	/// <summary>
	/// Pending is 0, so a default FriendInformation reads as Pending.
	/// </summary>
	public enum FriendRequestStatus
	{
		Pending = 0,
		Accepted,
		Ignored,
		Blocked
	}

	public struct FriendInformation
	{
		public FriendRequestStatus	status;
		public string	username;
		public bool		online;
		public int		receiverId;
		public int		senderId;
	}
}
