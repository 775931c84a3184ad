/*
 * Serializable request naming one card by int id; cardId is 0 until assigned after construction.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class SellCardToVendorMessage : GenericServer.ToServerMessage {
		public int cardId;

		public SellCardToVendorMessage() {}
	
		public SellCardToVendorMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
