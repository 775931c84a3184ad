public static class DebugOptions
{
	/// <summary>
	/// When true, SaveManager.IsFreshInstall answers FreshInstall.
	/// </summary>
	public static bool Debug = false;
	public static bool FreshInstall = false;
}
