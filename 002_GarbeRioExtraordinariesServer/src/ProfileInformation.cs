/*
 * Value record of a user profile: join date, referral code, username, rating and its deviation,
 * rank, win and loss counts, experience and ids.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
	public struct ProfileInformation
	{
		/// <summary>
		/// DateTime is a value type, so a default struct holds DateTime.MinValue here rather than
		/// null.
		/// </summary>
		public DateTime		joinDate;
		public string       referralCode;
		public string 		username;
		public double		ratingsDeviation;
		public double		rating;
		public int			profilePictureId;
		public int			rank;
		public int			wins;
		public int			losses;
		public int			SPexperience;
		public int			userId;
		public int			leaderboardRank;
	}
}
