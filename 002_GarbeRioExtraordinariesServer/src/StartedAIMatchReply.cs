/*
 * Reply carrying one InitPlayerData value in playerData.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class StartedAIMatchReply : GenericServer.ReplyMessage
	{
		
		public InitPlayerData playerData;

		public StartedAIMatchReply() {}
	
	}
}
