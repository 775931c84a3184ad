/*
 * Serializable request naming a product by string id; productID is null until assigned after
 * construction.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchaseDeckMessage : GenericServer.ToServerMessage {
		public string productID;
		public PurchaseDeckMessage() {}
	
		public PurchaseDeckMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
