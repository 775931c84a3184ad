/*
 * Turns raw player statistics into bracket labels using threshold tables, keeps them in a static
 * key/value store and attaches that store, along with caller-given key/value pairs, to analytics
 * events sent through FlurryAndroid. Each table maps a label to the lowest amount that earns it,
 * and keyToAmount picks the table for a statistic key. The store starts out null and is created by
 * the first SetPlayerData call, so events reported before then carry no player data.
 */
using System.Collections.Generic;

public class EventReporter
{
    private static Dictionary<string, string> playerData;

    /// <summary>
    /// Thresholds must be listed in ascending order, because amountToString walks the keys in turn
    /// and stops at the first one above the value.
    /// </summary>
    private static Dictionary<string, int> influenceAmounts = new Dictionary<string, int>() { { "Freeloader", 0 }, { "Small spender", 501 }, { "Regular spender", 3001 }, { "Big spender", 8001 }, { "Whale", 30001 } };
    private static Dictionary<string, int> onlineMatchesPlayed = new Dictionary<string, int>() { { "Beginner", 0 }, { "Regular", 21 }, { "Advanced", 201 }, { "Addict", 501 } };
    private static Dictionary<string, int> friendMatchesPlayed = new Dictionary<string, int>() { { "Beginner", 0 }, { "Regular", 21 }, { "Advanced", 201 }, { "Addict", 501 } };
    private static Dictionary<string, int> playerLevel = new Dictionary<string, int>() { { "Beginner", 0 }, { "Regular", 15 }, { "Advanced", 40 }, { "Addict", 80 } };
    private static Dictionary<string, int> playerRating = new Dictionary<string, int>() { { "Beginner", 0 }, { "Skilled", 1700 }, { "Advanced", 2000 }, { "Professional", 2500 } };
    private static Dictionary<string, int> influenceFromOfferwall = new Dictionary<string, int>() { { "Minimal", 0 }, { "Small", 5 }, { "Normal", 20 }, { "Large", 50 }, { "Huge", 100 } };

    private static Dictionary<string, Dictionary<string, int>> keyToAmount = new Dictionary<string, Dictionary<string, int>>()
    {
        { "InfluenceSpent", influenceAmounts},
        { "RankedMatches", onlineMatchesPlayed},
        { "FriendMatches", friendMatchesPlayed},
        { "InfluenceFromOfferwall", influenceFromOfferwall},
        { "PlayerRating", playerRating},
        { "PlayerLevel", playerLevel}
    };

    /// <summary>
    /// Keys with no threshold table are stored as "0" whatever the value, not as the number.
    /// </summary>
    public static void SetPlayerData(string key, int value)
    {
        string stringValue = "0";
        if (keyToAmount.ContainsKey(key))
        {
            stringValue = amountToString(keyToAmount[key], value);
        }
        SetPlayerData(key, stringValue);
    }

    public static void SetPlayerData(string key, string value)
    {
        if (playerData == null)
        {
            playerData = new Dictionary<string, string>();
        }
        // A repeated key replaces the stored label rather than adding a second entry.
        if (playerData.ContainsKey(key))
        {
            playerData[key] = value;
            return;
        }
        playerData.Add(key, value);
    }

    /// <summary>
    /// Returns the label of the last threshold not above value. For example, 2500 spent passes 0
    /// and 501 but stops at 3001, giving "Small spender". A value below the first threshold (any
    /// negative number) returns null, and anything at or above the top threshold returns the last
    /// label.
    /// </summary>
    private static string amountToString(Dictionary<string, int> amounts, int value)
    {
        string previous = null;
        foreach (string current in amounts.Keys)
        {
            if (value < amounts[current])
            {
                return previous;
            }
            previous = current;
        }
        return previous;
    }

    private static void AddPlayerData(ref Dictionary<string, string> dParams)
    {
        if (playerData == null)
        {
            return;
        }
        // Dictionary.Add throws on duplicate keys, so a caller parameter with the same name as a
        // stored player key makes ReportEvent throw.
        foreach (string text in playerData.Keys)
        {
            dParams.Add(text, playerData[text]);
        }
    }

    public static void ReportEvent(string id, bool includePlayerData = false, bool timed = false, params string[] parameters)
    {

        Dictionary<string, string> dParams = new Dictionary<string, string>();
        if (includePlayerData)
        {
            AddPlayerData(ref dParams);
        }
        // parameters are read as name/value pairs, so an odd count makes parameters[i + 1] go out
        // of range.
        for (int i = 0; i < parameters.Length; i += 2)
        {
            dParams.Add(parameters[i], parameters[i + 1]);
        }
        FlurryAndroid.logEvent(id, dParams, timed);
    }



    public static void EndTimedEvent(string id)
    {
        FlurryAndroid.endTimedEvent(id);
    }
}
