/*
 * Reply with an int influence value and an array of CardData; cards is null unless assigned.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class PurchaseBoosterReply : GenericServer.ReplyMessage {
		public int newInfluence;
		public CardData[] cards;
		public PurchaseBoosterReply() {
		}
	}
}
