/*
 * Serializable request with no payload; the second constructor forwards the session id to the
 * base.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class StartedAIMatchMessage : GenericServer.ToServerMessage 
	{
		public StartedAIMatchMessage() {}
		public StartedAIMatchMessage(int sessionIdP ) : base(sessionIdP ) {}
	}
}
