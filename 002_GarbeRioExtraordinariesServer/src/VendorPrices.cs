/*
 * Lookup table of six prices indexed by rarity and an elite flag.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	public class VendorPrices
	{
		/// <summary>
		/// Public and replaceable, so assigning an array of another length changes which rarities
		/// are valid.
		/// </summary>
		public int[] prices;
		public VendorPrices(){ prices = new int[6];}

		/// <summary>
		/// Index is rarity*2 plus 1 when elite: rarity 1 elite reads prices[3], rarity 2 non-elite
		/// reads prices[4]; with six slots only rarities 0 to 2 fit, and rarity 3 or any negative
		/// rarity throws IndexOutOfRangeException.
		/// </summary>
		public int GetPrice( int rarity, bool elite ) {
			return prices[rarity*2 + Convert.ToInt32(elite)];
		}
	}
}
