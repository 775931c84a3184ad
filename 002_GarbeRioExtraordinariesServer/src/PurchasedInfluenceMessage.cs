/*
 * Serializable request carrying a receipt string, a signature string and an int platform, all
 * three set after construction.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchasedInfluenceMessage : GenericServer.ToServerMessage {
		public string receipt;
		public string signature;
		/// <summary>
		/// Plain int rather than an enum type, so no range is enforced on it here.
		/// </summary>
		public int platform;

		public PurchasedInfluenceMessage() {}
	
		public PurchasedInfluenceMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
