/*
 * Serializable request with no fields of its own; the session constructor forwards only the id to
 * the base.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class SetUserSkippedTutorialMessage : GenericServer.ToServerMessage {
		public SetUserSkippedTutorialMessage() {}
	
		public SetUserSkippedTutorialMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
