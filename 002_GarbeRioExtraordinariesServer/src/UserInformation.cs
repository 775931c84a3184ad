/*
 * Value record of account details: email, username, rating with deviation, win and loss counts,
 * influence, experience, ids, referral fields, a Facebook id, register platform, a password flag,
 * leaderboard rank and picture id.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public struct UserInformation
	{
		public string email;
		public string username;
		public double rating;
		public double ratingsDeviation;
		public int wins;
		public int losses;
		public int influence;
		public int SPexperience;
		public int userId;
		public string referralCode;
		public bool referrerSet;
		public string facebookId;
		/// <summary>
		/// Plain int, so no enum range is enforced on it.
		/// </summary>
		public int registerPlatform;
		public bool isPasswordSetByUser;
		public int leaderboardRank;
		public int profilePictureId;
	}
}
