/*
 * Plain value record for one chat message: sender and receiver ids, text and timestamp.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	public struct ChatMessageData
	{
		public int senderId;
		public int receiverId;
		public string message;
		public DateTime time;
	}
}
