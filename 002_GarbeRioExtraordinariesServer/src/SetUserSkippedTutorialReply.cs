/*
 * Reply with one success flag, false unless set.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SetUserSkippedTutorialReply : GenericServer.ReplyMessage {
		public bool success;
		public SetUserSkippedTutorialReply() {
		}
	}
}
