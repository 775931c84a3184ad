/*
 * Value record holding ids and deck ids for a sender and a receiver, the sender's level and rank,
 * and a game code.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public struct FriendMatchData
	{
		public int receiverDeckId;
		public int receiverId;
		public int senderDeckId;
		public int senderLevel;
		public int senderRank;
		public int senderId;
		public int gameCode;
	}
}
