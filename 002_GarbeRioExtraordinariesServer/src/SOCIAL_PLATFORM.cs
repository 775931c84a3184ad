/*
 * Social platform codes: UNDEFINED is 0, then FACEBOOK 1 through GOOGLE 4.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public enum SOCIAL_PLATFORM
	{
		UNDEFINED	= 0,
		FACEBOOK,
		TWITTER,
		GAMECENTER,
		GOOGLE,
	}
}
