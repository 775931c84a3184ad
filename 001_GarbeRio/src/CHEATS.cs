/// <summary>
/// Two static switches, each false unless code sets it.
/// </summary>
public static class CHEATS
{
	public static bool DisableNodeGridShadows = false;
	public static bool DisableOpponentsCards = false;
}
