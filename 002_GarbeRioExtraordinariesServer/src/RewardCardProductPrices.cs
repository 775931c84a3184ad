/*
 * Value record of five int prices: two unlock prices and three redraw prices, named by rarity.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public struct RewardCardProductPrices
	{
		public int unlockUncommon;
		public int unlockRare;
		public int redrawCommon;
		public int redrawUncommon;
		public int redrawRare;
	}
}
