/// <summary>
/// Gives the en_US member of Languages the name English, as a compile-time constant.
/// </summary>
public static class Language
{
	public const Languages English = Languages.en_US;
}
