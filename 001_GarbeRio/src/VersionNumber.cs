/// <summary>
/// Holds the program's version as a dotted compile-time constant string.
/// </summary>
public static class VersionNumber
{
	public const string VERSION_NUMBER = "1.0.0";
}
