/*
 * Serializable request carrying one int card class; neither constructor sets it, so cardClass is 0
 * until assigned.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchaseCardMessage : GenericServer.ToServerMessage {
		public int cardClass;
		public PurchaseCardMessage() {}
	
		public PurchaseCardMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
