using UnityEngine;
using GarbeRio.Extraordinaries.Server;

/// <summary>
/// What the client knows of the logged-in player and its session, shared by every screen.
/// </summary>
public static class MainSupport
{
	public static string accountName;
	/// <summary>
	/// Holds the plain password, which the login hashes before sending.
	/// </summary>
	public static string accountPasswordHash;
	public static string facebook_id;
	public static string playerNick;
	public static int userId;
	public static int playerRank;
	public static int playerRating;
	public static int opponentLevel;
	public static int opponentRating;
	public static string opponentName;
	public static InitPlayerData MyData;

	public static string referralCode;
	public static bool referrerSet;
	public static bool canMakePayments;
	public static bool defaultDeckChosen;
	public static bool boosterChosen;

	public static int RankedMatches;
	public static int FriendMatches;

	public static bool offlinePopupShown;
	public static bool emailPopupShown;
	public static bool registerPopupShown;

	public static GameState gameState;
	/// <summary>
	/// The scene that ScriptLoader loads; null when none is queued.
	/// </summary>
	public static string levelToLoad;

	public static int ChosenScreenWidth;
	public static int ChosenScreenHeight;
	public static bool IsIphone5;
	public static bool CameraPixelPerfect;

	public static string AccountName
	{
		get { return accountName; }
		set { accountName = value; }
	}

	public static string PlayerNick
	{
		get { return playerNick; }
		set { playerNick = value; }
	}

	public static int UserId
	{
		get { return userId; }
		set { userId = value; }
	}

	public static bool IsLoggedIn()
	{
		return ConnectionManager.SessionId != -1;
	}

	/// <summary>
	/// An error text that is also a translation key gives its translation; any other error is
	/// shown as it is.
	/// </summary>
	public static string TranslationFromError(string error)
	{
		string translated = Translations.GetString(error);
		return translated != null ? translated : error;
	}

	/// <summary>
	/// No browser is opened here: the address is only logged.
	/// </summary>
	public static void OpenURL(string url)
	{
		Debug.Log("OpenURL: " + url);
	}
}
