/*
 * Serializable pair of two ints, cabal and price, with no logic.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class PlaysetProduct
	{
		public int cabal;
		public int price;
	}
}
