/*
 * Reply carrying a single DeckData field.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SaveDeckReply : GenericServer.ReplyMessage {
		public DeckData deck;
		public SaveDeckReply() {
		}
	}
}
