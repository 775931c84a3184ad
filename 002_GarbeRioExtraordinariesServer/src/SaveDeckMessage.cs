/*
 * Serializable request carrying one DeckData; the session constructor leaves deck at its default.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class SaveDeckMessage : GenericServer.ToServerMessage {
		public DeckData deck;
		public SaveDeckMessage() {}
	
		public SaveDeckMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
