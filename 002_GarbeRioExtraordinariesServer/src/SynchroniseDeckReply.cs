/*
 * Reply carrying a single DeckData field.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SynchroniseDeckReply : GenericServer.ReplyMessage
	{
		public DeckData deck;
		public SynchroniseDeckReply() {

		}
	}
}
