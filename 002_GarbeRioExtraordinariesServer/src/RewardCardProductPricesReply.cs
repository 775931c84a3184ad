/*
 * Reply wrapping one RewardCardProductPrices struct, so an unset reply holds all five prices as 0.
 */
namespace GarbeRio.Extraordinaries.Server
{
	[System.Serializable]
	public class RewardCardProductPricesReply : GenericServer.ReplyMessage {
		public RewardCardProductPrices prices;

		public RewardCardProductPricesReply() {
		}
	}
}
