using GarbeRio.Extraordinaries.Server;

/// <summary>
/// Sent in the status field of a quest progress update, where the quest status goes otherwise.
/// </summary>
public enum PROGRESS_CHANGE_TYPE
{
	REWARD_CLAIMED = (int)QuestStatus.CLAIMED
}
