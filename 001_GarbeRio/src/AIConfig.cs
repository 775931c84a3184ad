using System;

public static class AIConfig
{
	/// <summary>
	/// How long one search of AIOpponent may run before it stops trying further moves.
	/// </summary>
	public static readonly TimeSpan AI_TIMELIMIT = TimeSpan.FromSeconds(5);
}
