// The stand-in's matches: the AI match a client plays on its own (the server is told that it starts
// and who won), and the quick match: two clients waiting are paired, each gets StartGameMessage through
// its poll, the server deals each side's hand from the deck it holds and hands each side's moves to the
// other's poll; a move it can't follow (not that side's turn, a card it didn't deal) is illegal.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    // The heroes the server's AI plays (one is picked for each match: those the client holds AI decks for), and its level.
    public int[] AIHeroes = { 13, 47, 50, 62, 191, 192 };
    public int AILevel = 1;

    // An AI match as the server knows it: who plays, the AI's hero, and the winner once told.
    public class AIMatch
    {
        public int UserId;
        public int AIHero;
        public WinnerInfo? Winner;
    }

    public readonly List<AIMatch> AIMatches = new List<AIMatch>();
    readonly Random random = new Random();

    Message Answer(StartedAIMatchMessage msg, Account account)
    {
        var match = new AIMatch { UserId = account.UserId, AIHero = AIHeroes[random.Next(AIHeroes.Length)] };
        AIMatches.Add(match);
        var reply = new StartedAIMatchReply();
        reply.playerData = new InitPlayerData { heroClass = match.AIHero, level = AILevel, name = "AI" };
        return reply;
    }

    // The winner goes to the account's last AI match that has none yet.
    Message Answer(FinishedAIMatchMessage msg, Account account)
    {
        AIMatch match = AIMatches.FindLast(m => m.UserId == account.UserId && m.Winner == null);
        if (match == null) return Refuse<FinishedAIMatchReply>("No AI match");
        match.Winner = msg.winner;
        return new FinishedAIMatchReply();
    }

    // How long a client waits for an opponent before its AI match (seconds), and the board the
    // server's matches are played on (a layout string as the client's NodeGrid reads it; unset, each
    // match is played on one of the maps of cards.xml, picked by its seed).
    public int QuickMatchWaitTime = 30;
    public string BoardLayout;

    public const string NotWaitingError = "Not waiting for a match";
    public const string NoMatchError = "No match";
    public const string IllegalMoveError = "Illegal move";

    // A match between two accounts: side 0 is P1 (it plays first), side 1 is P2.
    public class OnlineMatch
    {
        public Account[] Players = new Account[2];
        public DeckData[] Decks = new DeckData[2];
        public List<CardData>[] Piles = { new List<CardData>(), new List<CardData>() };
        public List<CardData>[] Hands = { new List<CardData>(), new List<CardData>() };
        public int[] Draws = new int[2];
        public int Turn;
        public int Seed;
        public bool Over;
        public int Winner;

        public int SideOf(Account account) { return Players[0] == account ? 0 : 1; }
    }

    public readonly List<OnlineMatch> OnlineMatches = new List<OnlineMatch>();
    readonly List<KeyValuePair<Account, DeckData>> quickMatchQueue = new List<KeyValuePair<Account, DeckData>>();
    readonly Dictionary<Account, Queue<Message>> pushed = new Dictionary<Account, Queue<Message>>();

    // The next message the poll hands to that account, or null.
    Message NextPushed(Account account)
    {
        Queue<Message> queue;
        if (!pushed.TryGetValue(account, out queue) || queue.Count == 0) return null;
        return queue.Dequeue();
    }

    void Push(Account account, Message msg)
    {
        if (!pushed.ContainsKey(account)) pushed[account] = new Queue<Message>();
        pushed[account].Enqueue(msg);
    }

    OnlineMatch MatchOf(Account account)
    {
        return OnlineMatches.FindLast(m => !m.Over && (m.Players[0] == account || m.Players[1] == account));
    }

    // An in-match request of an account whose last match is over gets that match's end, winner told
    // from its side, as its poll would (the poll no longer does); with no match it is refused.
    Message NoMatch<T>(Account account) where T : ReplyMessage, new()
    {
        OnlineMatch over = OnlineMatches.FindLast(m => m.Players.Contains(account));
        if (over == null) return Refuse<T>(NoMatchError);
        if (pushed.ContainsKey(account)) pushed[account] = new Queue<Message>(pushed[account].Where(m => !(m is NoGameMessage)));
        return new NoGameMessage { winnerInfo = over.Winner == over.SideOf(account) ? WinnerInfo.Self : WinnerInfo.Opponent };
    }

    Message Answer(WaitForQuickMatchMessage msg, Account account)
    {
        if (OldVersion(msg.clientVersion)) return new OldVersionReply();
        DeckData deck = CollectionOf(account).Decks.Values.FirstOrDefault(d => d.deckId == msg.deckId);
        if (deck == null) return Refuse<WaitForQuickMatchReply>(NoSuchDeckError);
        quickMatchQueue.RemoveAll(w => w.Key == account);
        if (quickMatchQueue.Count == 0)
        {
            quickMatchQueue.Add(new KeyValuePair<Account, DeckData>(account, deck));
        }
        else
        {
            var waiting = quickMatchQueue[0];
            quickMatchQueue.RemoveAt(0);
            foreach (Account player in StartOnlineMatch(waiting.Key, waiting.Value, account, deck).Players) Push(player, new StartGameMessage());
        }
        return new WaitForQuickMatchReply { maxWaitTime = QuickMatchWaitTime };
    }

    // A match of these two accounts with these decks (the first plays first), each side's pile
    // dealt; the callers tell the players. Friend matches start here too.
    OnlineMatch StartOnlineMatch(Account p1, DeckData deck1, Account p2, DeckData deck2)
    {
        var match = new OnlineMatch { Seed = random.Next() };
        match.Players[0] = p1;
        match.Decks[0] = deck1;
        match.Players[1] = p2;
        match.Decks[1] = deck2;
        for (int side = 0; side < 2; side++)
        {
            // Card ids as the server deals them: 20000 up for P1, 40000 up for P2, shuffled.
            int id = side == 0 ? 20000 : 40000;
            foreach (CardCountData ccd in match.Decks[side].cards)
                for (int i = 0; i < ccd.count; i++) match.Piles[side].Add(new CardData(id++, ccd.cardClass));
            match.Piles[side] = match.Piles[side].OrderBy(c => random.Next()).ToList();
        }
        OnlineMatches.Add(match);
        return match;
    }

    // Refused once the server has paired the account (its StartGameMessage waits in its poll).
    Message Answer(CancelWaitForQuickMatch msg, Account account)
    {
        if (quickMatchQueue.RemoveAll(w => w.Key == account) == 0) return Refuse<CancelWaitForQuickMatchReply>(NotWaitingError);
        return new CancelWaitForQuickMatchReply();
    }

    string MapOf(OnlineMatch match)
    {
        string[] maps = XDocument.Load(CardsFile).Root.Elements("maps").Select(m => (string)m.Element("Definition")).ToArray();
        return maps[Math.Abs(match.Seed) % maps.Length];
    }

    // The playerData are by side (P1 first): the deck's size at the start (a side may have drawn
    // already), the level of the player's experience and its rating.
    Message Answer(InitPlayerMessage msg, Account account)
    {
        OnlineMatch match = MatchOf(account);
        if (match == null) return Refuse<InitPlayerReply>(NoMatchError);
        var reply = new InitPlayerReply { myPlayerId = match.SideOf(account) + 1, randomSeed = match.Seed, boardLayout = BoardLayout ?? MapOf(match) };
        reply.playerData = new InitPlayerData[2];
        for (int side = 0; side < 2; side++)
        {
            Account player = match.Players[side];
            reply.playerData[side] = new InitPlayerData { name = player.UserName ?? player.Email, heroClass = match.Decks[side].heroId, deckSize = match.Decks[side].cards.Sum(c => c.count), level = LevelWithXP(ProgressOf(player).Experience), rating = (int)RatingOf(player) };
        }
        return reply;
    }

    // A side's draw at the start of its turn: seven the first time, then one (a hand holds eight).
    Message Answer(CurrentHandMessage msg, Account account)
    {
        OnlineMatch match = MatchOf(account);
        if (match == null) return NoMatch<CurrentHandReply>(account);
        int side = match.SideOf(account);
        for (int i = match.Draws[side] == 0 ? 7 : 1; i > 0 && match.Piles[side].Count > 0 && match.Hands[side].Count < 8; i--)
        {
            match.Hands[side].Add(match.Piles[side][0]);
            match.Piles[side].RemoveAt(0);
        }
        match.Draws[side]++;
        return new CurrentHandReply { cards = match.Hands[side].ToArray() };
    }

    // A move of the side with the turn goes to the other side's poll; a card played from the hand
    // leaves it, and a creature the server didn't deal into that hand is illegal (IllegalActionReply).
    Message Relay(Account account, ToOpponentMessage msg, CardData fromHand, ReplyMessage reply)
    {
        OnlineMatch match = MatchOf(account);
        if (match == null) return NoMatch<IllegalActionReply>(account);
        int side = match.SideOf(account);
        if (match.Turn != side) return Refuse<IllegalActionReply>(IllegalMoveError);
        if (fromHand != null)
        {
            CardData held = match.Hands[side].FirstOrDefault(c => c.id == fromHand.id);
            if (held != null) match.Hands[side].Remove(held);
            else if (msg is DeployCreatureMessage) return Refuse<IllegalActionReply>(IllegalMoveError);
        }
        if (msg is EndTurnMessage) match.Turn = 1 - side;
        Push(match.Players[1 - side], msg);
        return reply;
    }

    Message Answer(DeployCreatureMessage msg, Account account) { return Relay(account, msg, msg.card, new DeployCreatureReply()); }
    Message Answer(MoveCreatureMessage msg, Account account) { return Relay(account, msg, null, new MoveCreatureReply()); }
    Message Answer(ActivateAbilityMessage msg, Account account) { return Relay(account, msg, msg.card, new ActivateAbilityReply()); }
    Message Answer(ActivateAbilityTargetNodeMessage msg, Account account) { return Relay(account, msg, msg.card, new ActivateAbilityTargetNodeReply()); }
    Message Answer(ActivateAbilityTargetCreatureMessage msg, Account account) { return Relay(account, msg, msg.card, new ActivateAbilityTargetCreatureReply()); }
    Message Answer(EndTurnMessage msg, Account account) { return Relay(account, msg, null, new EndTurnReply()); }

    // The side that forfeits loses; the other's poll hands it the match's end.
    Message Answer(ForfeitMessage msg, Account account)
    {
        OnlineMatch match = MatchOf(account);
        if (match == null) return NoMatch<ForfeitReply>(account);
        match.Over = true;
        match.Winner = 1 - match.SideOf(account);
        Push(match.Players[match.Winner], new NoGameMessage { winnerInfo = WinnerInfo.Self });
        return new ForfeitReply();
    }
}
