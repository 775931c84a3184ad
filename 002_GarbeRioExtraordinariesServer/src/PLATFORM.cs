/*
 * Platform codes with every value written out, so reordering the members cannot change the number
 * behind a name.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public enum PLATFORM
	{
		UNDEFINED				= 0,
		WEB						= 1,
		ANDROID					= 2,
		IOS						= 3,
		IOS_CN					= 4,
		WP7						= 5,
		ANDROID_SAMSUNG			= 6,
		MAC						= 7,
		WP8						= 8,
		MUNERIS_AMAZON			= 9,
		MUNERIS_GOOGLE			= 10,
		MUNERIS_SAMSUNG			= 11,
		MUNERIS_IOS				= 12,
	}
}
