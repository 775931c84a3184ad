// Stand-in for the game's server: leaderboards and rank, from the accounts' ratings (every account
// starts at 1500, as the client's rating test does; equal ratings share a rank).
using System.Collections.Generic;
using System.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    public const double StartRating = 1500;

    // How many players a leaderboard lists; around the player: how many above and below.
    const int LeaderboardSize = 100;
    const int PeopleNearMe = 5;

    readonly Dictionary<Account, double> ratings = new Dictionary<Account, double>();

    double RatingOf(Account account)
    {
        double rating;
        return ratings.TryGetValue(account, out rating) ? rating : StartRating;
    }

    int RankOf(Account account)
    {
        double rating = RatingOf(account);
        return 1 + accounts.Count(a => RatingOf(a) > rating);
    }

    // Sets an account's rating (what the results of its matches would do).
    public void SetRating(string emailOrName, double rating)
    {
        lock (gate) ratings[Find(emailOrName)] = rating;
    }

    // The best first; with peopleNearMe, the players ranked around the asking one.
    Message Answer(GetLeaderboardsMessage msg, Account account)
    {
        List<Account> ordered = accounts.OrderByDescending(RatingOf).ThenBy(a => a.UserId).ToList();
        int first = 0;
        int count = LeaderboardSize;
        if (msg.peopleNearMe)
        {
            first = System.Math.Max(0, ordered.IndexOf(account) - PeopleNearMe);
            count = 2 * PeopleNearMe + 1;
        }
        var list = new List<LeaderboardPlayerData>();
        for (int i = first; i < ordered.Count && i < first + count; i++)
        {
            Account a = ordered[i];
            list.Add(new LeaderboardPlayerData { rank = RankOf(a), name = a.UserName ?? a.Email, rating = RatingOf(a), boardRank = i + 1 });
        }
        return new GetLeaderboardsReply { leaderboards = list };
    }

    Message Answer(GetRankMessage msg, Account account)
    {
        return new GetRankReply { rank = RankOf(account), rating = (int)RatingOf(account) };
    }
}
