/*
 * Game outcome codes; Unknown is 0, so it is the default value.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public enum WinnerInfo {
		Unknown,
		Self,
		Opponent
	}
}
