/*
 * Reply type with no fields of its own beyond those of GenericServer.GameReplyMessage.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class MoveCreatureReply : GenericServer.GameReplyMessage {
		public MoveCreatureReply() {
		}
	}
}
