/*
 * Reply with no fields of its own beyond GenericServer.ReplyMessage.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class StillAliveReply : GenericServer.ReplyMessage
	{
		public StillAliveReply() {}
	}
}
