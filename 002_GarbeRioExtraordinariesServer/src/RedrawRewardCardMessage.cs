/*
 * Serializable request carrying a rarity and a level; the three-argument constructor fills both,
 * the parameterless one leaves them 0.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	[Serializable]
	public class RedrawRewardCardMessage : GenericServer.ToServerMessage {
		public int rarity;
		public int level;

		public RedrawRewardCardMessage() {}
	
		public RedrawRewardCardMessage( int sessionIdP, int rarity, int level ) : base( sessionIdP ) {
			// this. is required because the parameters shadow the fields of the same name.
			this.rarity = rarity;
			this.level = level;
		}
	}
}
