/*
 * Payload-free message derived from GenericServer.ToOpponentMessage rather than ToServerMessage.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class StillAliveMessage : GenericServer.ToOpponentMessage
	{

		public StillAliveMessage() {}
		
		public StillAliveMessage(int sessionIdP) : base(sessionIdP) {}
	}
}
