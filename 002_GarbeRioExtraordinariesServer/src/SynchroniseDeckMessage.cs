/*
 * Serializable request carrying a DeckData and a modified flag; the flag starts false because
 * neither constructor sets it.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class SynchroniseDeckMessage : GenericServer.ToServerMessage
	{
		public DeckData deck;
		public bool modified;
		public SynchroniseDeckMessage() {}
	
		public SynchroniseDeckMessage( int sessionIdP ) : base( sessionIdP ) {}
	}
}
