/*
 * Serializable request carrying an int faction; both constructors leave it at 0.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchasePlaysetMessage : GenericServer.ToServerMessage {
		public int faction;
		public PurchasePlaysetMessage() {}
	
		public PurchasePlaysetMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
