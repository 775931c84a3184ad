/*
 * Reply with two flags and a winner; a fresh instance has both flags false and winnerInfo Unknown,
 * since Unknown is 0.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class NoGameMessage : GenericServer.ReplyMessage {
		public bool notExists;
		public bool expired;
		public WinnerInfo winnerInfo;

		public NoGameMessage() {}
	}
}
