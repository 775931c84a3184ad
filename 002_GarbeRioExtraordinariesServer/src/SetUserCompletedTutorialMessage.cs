/*
 * Serializable request carrying one int tutorial id; neither constructor sets it, so it starts at
 * 0.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class SetUserCompletedTutorialMessage : GenericServer.ToServerMessage
	{
		public int tutorialId;

		public SetUserCompletedTutorialMessage() {}

		public SetUserCompletedTutorialMessage( int sessionIdP ) : base( sessionIdP ) {}
	}
}
