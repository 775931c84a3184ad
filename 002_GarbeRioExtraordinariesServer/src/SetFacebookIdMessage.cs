/*
 * Serializable request carrying a user id string and an email string.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class SetFacebookIdMessage : GenericServer.ToServerMessage {
		public string userId;
		public string email;

		public SetFacebookIdMessage() {}

		/// <summary>
		/// Sets only userId; email stays null unless assigned afterwards.
		/// </summary>
		public SetFacebookIdMessage( int sessionIdP, string newUserId) : base( sessionIdP )
		{
			userId = newUserId;
		}
	}
}
