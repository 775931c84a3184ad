/*
 * Reply with two strings, description and error_description, each null unless assigned.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class RedeemVoucherReply : GenericServer.ReplyMessage {
		public string description;
		public string error_description;

		public RedeemVoucherReply() {
		}
	}
}
