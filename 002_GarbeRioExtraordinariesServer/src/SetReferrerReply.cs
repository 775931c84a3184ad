/*
 * Reply carrying one int, rewardClass, defaulting to 0.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SetReferrerReply : GenericServer.ReplyMessage {
		public int rewardClass;
		public SetReferrerReply() {
		}
	}
}
