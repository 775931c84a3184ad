/*
 * Reply with no fields of its own beyond GenericServer.ReplyMessage.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SellCardToVendorReply : GenericServer.ReplyMessage 
	{
		public SellCardToVendorReply() {
		}
	}
}
