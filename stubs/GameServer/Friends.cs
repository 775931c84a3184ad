// Stand-in for the game's server: friends and friend requests between its accounts, chat, profiles,
// the friend poll, and friend matches (a challenge to a friend, or a game code given to anyone), which
// start as the quick match's online match. An account is online while it has a session.
using System;
using System.Collections.Generic;
using System.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    public const string UnknownPlayerError = "Player not found";
    public const string AlreadyFriendsError = "Already a friend or asked";
    public const string NoFriendRequestError = "No such friend request";
    public const string NotFriendsError = "Not a friend";
    public const string NoFriendGameError = "No such game";

    // A friendship as both sides see it: the sender asked, the receiver accepts or ignores.
    public class Friendship
    {
        public int SenderId;
        public int ReceiverId;
        public FriendRequestStatus Status;
    }

    // A friend match waiting for its second player: a challenge to one friend (receiverId), or a
    // game anyone with the code joins (receiverId -1).
    public class FriendGame
    {
        public FriendMatchData Data;
    }

    public readonly List<Friendship> Friendships = new List<Friendship>();
    public readonly List<FriendGame> FriendGames = new List<FriendGame>();
    // Chat lines not yet fetched, by receiver.
    readonly Dictionary<int, List<ChatMessageData>> unreadChat = new Dictionary<int, List<ChatMessageData>>();
    // What each account's last friend list held, to tell its poll whether to fetch it again.
    readonly Dictionary<int, string> friendListSeen = new Dictionary<int, string>();
    readonly Random gameCodeRandom = new Random();

    Account AccountOf(int userId)
    {
        return accounts.FirstOrDefault(a => a.UserId == userId);
    }

    static string NameOf(Account account)
    {
        return account.UserName ?? account.Email;
    }

    bool Online(Account account)
    {
        return sessions.ContainsValue(account);
    }

    Friendship FriendshipOf(int a, int b)
    {
        return Friendships.FirstOrDefault(f => (f.SenderId == a && f.ReceiverId == b) || (f.SenderId == b && f.ReceiverId == a));
    }

    // An ignored request stays pending in its sender's list; its receiver no longer sees it.
    List<FriendInformation> FriendsOf(Account account)
    {
        var list = new List<FriendInformation>();
        foreach (Friendship f in Friendships)
        {
            if (f.SenderId != account.UserId && f.ReceiverId != account.UserId) continue;
            if (f.Status == FriendRequestStatus.Ignored && f.ReceiverId == account.UserId) continue;
            Account other = AccountOf(f.SenderId == account.UserId ? f.ReceiverId : f.SenderId);
            list.Add(new FriendInformation
            {
                status = f.Status == FriendRequestStatus.Ignored ? FriendRequestStatus.Pending : f.Status,
                username = NameOf(other),
                online = f.Status == FriendRequestStatus.Accepted && Online(other),
                senderId = f.SenderId,
                receiverId = f.ReceiverId,
            });
        }
        return list;
    }

    // The challenges waiting for this account.
    List<FriendMatchData> ChallengesTo(Account account)
    {
        return FriendGames.Where(g => g.Data.receiverId == account.UserId).Select(g => g.Data).ToList();
    }

    string FriendListSeenBy(Account account)
    {
        return string.Join(";", FriendsOf(account).Select(f => f.senderId + "," + f.receiverId + "," + f.status + "," + f.online))
            + "|" + string.Join(";", ChallengesTo(account).Select(m => m.gameCode));
    }

    Message Answer(GetFriendsMessage msg, Account account)
    {
        friendListSeen[account.UserId] = FriendListSeenBy(account);
        return new GetFriendsReply { friends = FriendsOf(account).ToArray(), friendMatches = ChallengesTo(account).ToArray() };
    }

    Message Answer(AddFriendMessage msg, Account account)
    {
        Account other = Find(msg.friendNameOrEmail);
        if (other == null || other == account) return Refuse<AddFriendReply>(UnknownPlayerError);
        if (FriendshipOf(account.UserId, other.UserId) != null) return Refuse<AddFriendReply>(AlreadyFriendsError);
        Friendships.Add(new Friendship { SenderId = account.UserId, ReceiverId = other.UserId, Status = FriendRequestStatus.Pending });
        return new AddFriendReply { friend = FriendsOf(account).First(i => i.receiverId == other.UserId) };
    }

    // Only the receiver of a pending request accepts or ignores it.
    Message Answer(ConfirmFriendRequestsMessage msg, Account account)
    {
        Friendship f = Friendships.FirstOrDefault(x => x.SenderId == msg.senderId && x.ReceiverId == msg.receiverId);
        if (f == null || f.ReceiverId != account.UserId || f.Status != FriendRequestStatus.Pending) return Refuse<ConfirmFriendRequestsReply>(NoFriendRequestError);
        f.Status = msg.status;
        return new ConfirmFriendRequestsReply();
    }

    Message Answer(RemoveFriendMessage msg, Account account)
    {
        Friendship f = Friendships.FirstOrDefault(x => x.SenderId == msg.senderId && x.ReceiverId == msg.receiverId);
        if (f == null || (f.SenderId != account.UserId && f.ReceiverId != account.UserId)) return Refuse<RemoveFriendReply>(NotFriendsError);
        Friendships.Remove(f);
        return new RemoveFriendReply();
    }

    Message Answer(FriendPollMessage msg, Account account)
    {
        string seen;
        friendListSeen.TryGetValue(account.UserId, out seen);
        List<ChatMessageData> unread;
        return new FriendPollReply
        {
            shouldUpdate = seen != FriendListSeenBy(account),
            newMessages = unreadChat.TryGetValue(account.UserId, out unread) && unread.Count > 0,
        };
    }

    // A line goes from the session's account to an accepted friend.
    Message Answer(ChatMessage msg, Account account)
    {
        ChatMessageData line = msg.chatMessage;
        Friendship f = FriendshipOf(account.UserId, line.receiverId);
        if (f == null || f.Status != FriendRequestStatus.Accepted) return Refuse<ChatReply>(NotFriendsError);
        line.senderId = account.UserId;
        line.time = DateTime.UtcNow;
        if (!unreadChat.ContainsKey(line.receiverId)) unreadChat[line.receiverId] = new List<ChatMessageData>();
        unreadChat[line.receiverId].Add(line);
        return new ChatReply { chatMessage = line };
    }

    Message Answer(GetChatMessage msg, Account account)
    {
        List<ChatMessageData> unread;
        if (!unreadChat.TryGetValue(account.UserId, out unread)) unread = new List<ChatMessageData>();
        unreadChat.Remove(account.UserId);
        return new GetChatReply { messagess = unread.ToArray() };
    }

    // By user id, or by name when no id is given.
    Message Answer(GetProfileInfoMessage msg, Account account)
    {
        Account who = msg.userId >= 0 ? AccountOf(msg.userId) : Find(msg.username);
        if (who == null) return Refuse<GetProfileInfoReply>(UnknownPlayerError);
        return new GetProfileInfoReply
        {
            profileInfo = new ProfileInformation
            {
                userId = who.UserId,
                username = NameOf(who),
                joinDate = who.Created,
                referralCode = who.UserId.ToString("X7"),
                rating = RatingOf(who),
                rank = RankOf(who),
                leaderboardRank = RankOf(who),
            }
        };
    }

    // A new game of this sender replaces its earlier one; a challenge goes to an accepted friend.
    Message Answer(CreateFriendGameMessage msg, Account account)
    {
        FriendMatchData data = msg.data;
        data.senderId = account.UserId;
        if (DeckOf(account.UserId, data.senderDeckId) == null) return Refuse<CreateFriendGameReply>(NoSuchDeckError);
        if (data.receiverId != -1)
        {
            Friendship f = FriendshipOf(account.UserId, data.receiverId);
            if (f == null || f.Status != FriendRequestStatus.Accepted) return Refuse<CreateFriendGameReply>(NotFriendsError);
        }
        FriendGames.RemoveAll(g => g.Data.senderId == account.UserId);
        do data.gameCode = gameCodeRandom.Next(10000, 100000); while (FriendGames.Any(g => g.Data.gameCode == data.gameCode));
        FriendGames.Add(new FriendGame { Data = data });
        return new CreateFriendGameReply { data = data };
    }

    // The game of that code, if this account may join it: anyone for a code game, the challenged
    // friend for a challenge.
    FriendGame JoinableGame(int gameCode, Account account)
    {
        return FriendGames.FirstOrDefault(g => g.Data.gameCode == gameCode && g.Data.senderId != account.UserId
            && (g.Data.receiverId == -1 || g.Data.receiverId == account.UserId));
    }

    // Without a deck (0) the code is only checked; with the deck chosen the match starts.
    Message Answer(JoinFriendGameMessage msg, Account account)
    {
        FriendGame game = JoinableGame(msg.gameCode, account);
        if (game == null) return Refuse<JoinFriendGameReply>(NoFriendGameError);
        if (msg.deckID == 0) return new JoinFriendGameReply();
        if (DeckOf(account.UserId, msg.deckID) == null) return Refuse<JoinFriendGameReply>(NoSuchDeckError);
        FriendGames.Remove(game);
        game.Data.receiverId = account.UserId;
        game.Data.receiverDeckId = msg.deckID;
        StartFriendMatch(game.Data);
        return new JoinFriendGameReply();
    }

    // The sender cancels its game; the challenged friend (friendId: the sender) declines it. The
    // sender waiting on its poll hears that it is off.
    Message Answer(CancelFriendGameMessage msg, Account account)
    {
        FriendGame game = FriendGames.FirstOrDefault(g => g.Data.senderId == account.UserId)
            ?? FriendGames.FirstOrDefault(g => g.Data.senderId == msg.friendId && g.Data.receiverId == account.UserId);
        if (game == null) return Refuse<CancelFriendGameReply>(NoFriendGameError);
        FriendGames.Remove(game);
        if (game.Data.senderId != account.UserId) FriendGameCancelled(game.Data);
        return new CancelFriendGameReply();
    }

    // The friend matches started, as the server paired them.
    public readonly List<FriendMatchData> StartedFriendMatches = new List<FriendMatchData>();

    DeckData DeckOf(int userId, int deckId)
    {
        return CollectionOf(AccountOf(userId)).Decks.Values.FirstOrDefault(d => d.deckId == deckId);
    }

    // An online match as the quick match makes one (the sender is P1); the joining player is
    // answered, the sender waiting on its poll hears that the match starts.
    void StartFriendMatch(FriendMatchData data)
    {
        StartedFriendMatches.Add(data);
        StartOnlineMatch(AccountOf(data.senderId), DeckOf(data.senderId, data.senderDeckId), AccountOf(data.receiverId), DeckOf(data.receiverId, data.receiverDeckId));
        Push(AccountOf(data.senderId), new StartGameMessage());
    }

    void FriendGameCancelled(FriendMatchData data)
    {
        Push(AccountOf(data.senderId), new StartGameMessage { cancelled = true });
    }
}
