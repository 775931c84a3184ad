/*
 * Serializable request carrying a voucher string, a newStyle flag and a language string; the
 * session constructor sets none of them, so newStyle starts false.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class RedeemVoucherMessage : GenericServer.ToServerMessage {
		public string voucher;
		public bool newStyle;
		public string language;

		public RedeemVoucherMessage() {}
	
		public RedeemVoucherMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
