/*
 * Serializable request carrying an old and a new experience value as ints.
 */
using System;

namespace GarbeRio.Extraordinaries.Server
{
    [Serializable]
    public class SetPlayerExperience : GenericServer.ToServerMessage
    {
		public int oldExperience;
        public int newExperience;

		public SetPlayerExperience() {}

        /// <summary>
        /// Copies both values as given; nothing checks that newXP exceeds oldXP, so equal or lower
        /// values pass through unchanged.
        /// </summary>
        public SetPlayerExperience( int sessionIdP, int oldXP, int newXP) : base(sessionIdP)
        {
			oldExperience = oldXP;
			newExperience = newXP;
        }
    }
}
