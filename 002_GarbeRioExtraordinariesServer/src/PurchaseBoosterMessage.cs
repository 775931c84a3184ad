/*
 * Serializable request naming a product by string id; the session constructor sets only the base
 * session, leaving productID null.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchaseBoosterMessage : GenericServer.ToServerMessage {
		public string productID;
		public PurchaseBoosterMessage() {}
	
		public PurchaseBoosterMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
