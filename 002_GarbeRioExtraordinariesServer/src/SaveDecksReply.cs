/*
 * Reply carrying two separate DeckData lists, decks and failed, each null unless assigned.
 */
using System.Collections.Generic;

namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SaveDecksReply : GenericServer.ReplyMessage {
		public List<DeckData> decks;
		public List<DeckData> failed;

		public SaveDecksReply() {
		}
	}
}
