/*
 * Per-level record with a nullable int per rarity, so a missing entry is null rather than 0.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public struct RewardCards
	{
		public int level;
		public int? common;
		public int? uncommon;
		public int? rare;
	}
}
