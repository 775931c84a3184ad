/*
 * Quest states numbered 0 (NULL) through 4 (CLAIMED) in declaration order.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public enum QuestStatus
	{
		NULL,
		LOCKED,
		IN_PROGRESS,
		COMPLETE,
		CLAIMED
	}
}
