/*
 * Reply carrying a single int, newInfluence, which defaults to 0.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class PurchasePlaysetReply : GenericServer.ReplyMessage {
		public int newInfluence;
		public PurchasePlaysetReply() {
		}
	}
}
