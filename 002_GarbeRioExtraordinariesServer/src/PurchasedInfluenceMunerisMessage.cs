/*
 * Serializable request with a product id, a quantity, an int platform and two free-text strings,
 * source and reason.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchasedInfluenceMunerisMessage : GenericServer.ToServerMessage {
		public string productId;
		/// <summary>
		/// No bounds are enforced here, so zero or negative quantities are representable.
		/// </summary>
		public int quantity;
		public int platform;
		public string source;
		public string reason;

		public PurchasedInfluenceMunerisMessage() {}
	
		public PurchasedInfluenceMunerisMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
