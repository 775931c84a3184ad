/*
 * Reply with no fields of its own beyond GenericServer.ReplyMessage.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class RemoveFacebookIdReply : GenericServer.ReplyMessage {
		public RemoveFacebookIdReply() {
		}
	}
}
