// The stand-in's matches: the AI match a client plays on its own (the server is told that it starts
// and who won).
using System;
using System.Collections.Generic;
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
}
