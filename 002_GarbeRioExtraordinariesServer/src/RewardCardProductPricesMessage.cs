/*
 * Serializable request with no fields of its own; constructing it with a session id only forwards
 * that id to the base.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class RewardCardProductPricesMessage : GenericServer.ToServerMessage {
		public RewardCardProductPricesMessage() {}
	
		public RewardCardProductPricesMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
