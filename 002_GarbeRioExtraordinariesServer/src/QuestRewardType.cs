/*
 * Reward kinds with explicit jumps: NULL to RANDOM_CARD are 0 to 3, RANDOM_PROMO_CARD restarts at
 * 5 and RANDOM_ZAHIR_CARD at 10, so 4 and 9 name no member.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public enum QuestRewardType
	{
		NULL,
		INFLUENCE,
		CARD,
		RANDOM_CARD,
		RANDOM_PROMO_CARD = 5,
		RANDOM_COMMON_CARD,
		RANDOM_UNCOMMON_CARD,
		RANDOM_RARE_CARD,
		RANDOM_ZAHIR_CARD = 10,
		RANDOM_BEARCLAW_CARD,
		RANDOM_DANANN_CARD,
		RANDOM_VRIL_CARD,
		RANDOM_OSIRIS_CARD,
		RANDOM_DRAGON_CARD,
		RANDOM_PRIMAL_CARD,
		RANDOM_DOMINION_CARD,
		RANDOM_NETHER_CARD,
		RANDOM_NEUTRAL_CARD,
		/// <summary>
		/// Counting on from RANDOM_ZAHIR_CARD at 10, this member is 20 and the last one is 22.
		/// </summary>
		RANDOM_PROMO_VRIL_VS_DRAGON_CARD,
		RANDOM_PROMO_BEARCLAW_VS_OSIRIS_CARD,
		RANDOM_PROMO_ZAHIR_VS_DANANN_CARD,
	}
}
