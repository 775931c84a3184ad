/*
 * Reply holding one StoreError; a default instance reads OK because OK is 0.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchasedInfluenceMunerisReply : GenericServer.ReplyMessage {
		public StoreError errorCode;

		public PurchasedInfluenceMunerisReply() {}
	}
}
