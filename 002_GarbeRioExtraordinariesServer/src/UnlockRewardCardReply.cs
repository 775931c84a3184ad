/*
 * Reply carrying one int, cardclass, defaulting to 0.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class UnlockRewardCardReply : GenericServer.ReplyMessage {
		public int cardclass;

		public UnlockRewardCardReply() {
		}
	}
}
