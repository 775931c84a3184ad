/*
 * Reply carrying a list of RewardCards entries, null unless assigned; each entry keeps its own
 * level.
 */
using System.Collections.Generic;

namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class SetPlayerExperienceReply : GenericServer.ReplyMessage
	{
		public List<RewardCards> rewardCards;
		public SetPlayerExperienceReply() {
		}
	}
}
