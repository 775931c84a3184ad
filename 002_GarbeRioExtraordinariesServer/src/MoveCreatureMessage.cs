/*
 * Serializable message carrying a card id and a coordinate, derived from
 * GenericServer.GameToOpponentMessage.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class MoveCreatureMessage : GenericServer.GameToOpponentMessage {
		public int cardId;
		public CoordinateData coordinate;
		public MoveCreatureMessage() {}
	
		/// <summary>
		/// Passes the session id to the base constructor; cardId and coordinate stay at their
		/// defaults until assigned.
		/// </summary>
		public MoveCreatureMessage( int sessionIdP ) : base( sessionIdP ) {
		}
	}
}
