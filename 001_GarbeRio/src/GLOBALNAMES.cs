/// <summary>
/// Translation ids named after their number and text.
/// </summary>
public static class GLOBALNAMES
{
	public const int TXT_1_TIE = 1;
	public const int TXT_1190_PAUSED = 1190;
	public const int TXT_1589_CAN_WE_CARRY_ON = 1589;
	public const int TXT__1632_ARE_YOU_STILL_PLAYING = 1632;
}
