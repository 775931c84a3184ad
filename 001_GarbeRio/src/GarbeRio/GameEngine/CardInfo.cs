/*
 * Named card class ids, nested by kind, for the game engine.
 */
namespace GarbeRio.GameEngine
{
	public static class CardInfo
	{
		public static class Name
		{
			public const int DUPLICITY = 182;
		}
	}
}
