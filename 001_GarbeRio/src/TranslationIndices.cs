/// <summary>
/// Translation ids of the texts named rather than numbered in the code.
/// </summary>
public static class TranslationIndices
{
	public const int GameLobby_AreYouSureQuit = 3001;
	public const int Chat_No = 3002;
	public const int Chat_Yes = 3003;
	public const int QuickChallenge_Tooltip = 3004;
}
