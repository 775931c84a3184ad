/*
 * Reply holding a list of transaction id strings and a StoreError that defaults to OK (0); the
 * list is null unless assigned.
 */
using System;
using System.Collections.Generic;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PurchasedInfluenceReply : GenericServer.ReplyMessage {
		public List<String>	transactionIds;
		public StoreError	errorCode;

		public PurchasedInfluenceReply() {}
	}
}
