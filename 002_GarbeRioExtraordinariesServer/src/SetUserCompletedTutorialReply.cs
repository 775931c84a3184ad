/*
 * Reply with no fields of its own beyond GenericServer.ReplyMessage.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SetUserCompletedTutorialReply : GenericServer.ReplyMessage {
		public SetUserCompletedTutorialReply() {}
	}
}
