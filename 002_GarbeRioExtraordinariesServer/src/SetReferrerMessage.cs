/*
 * Serializable request carrying a referrer code string, which the session constructor leaves null.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class SetReferrerMessage : GenericServer.ToServerMessage
	{
		public string referrerCode;

		public SetReferrerMessage() {}

		public SetReferrerMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
}
