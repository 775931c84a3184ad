/*
 * Serializable request with no fields of its own; its only data is whatever the base class holds.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class RemoveFacebookIdMessage : GenericServer.ToServerMessage
	{
		public RemoveFacebookIdMessage() {}

		public RemoveFacebookIdMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
