/*
 * Quest kinds numbered 0 (NULL) through 4 (DAILY) in declaration order.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public enum QuestType
	{
		NULL,
		STARTER,
		BASIC,
		CABAL,
		DAILY
	}
}
