// Stand-in for the game's server: the connection's own messages (poll, keep-alive, log lines).
using System;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    // Messages pushed to an account (a match starts, a friend declines): its polls hand them out in order.
    readonly Dictionary<int, Queue<Message>> pushed = new Dictionary<int, Queue<Message>>();

    void Push(Account account, Message msg)
    {
        if (!pushed.ContainsKey(account.UserId)) pushed[account.UserId] = new Queue<Message>();
        pushed[account.UserId].Enqueue(msg);
    }

    Message Answer(PollMessage msg, Account account)
    {
        Queue<Message> queue;
        if (pushed.TryGetValue(account.UserId, out queue) && queue.Count > 0) return queue.Dequeue();
        return new PollReply();
    }

    Message Answer(StillAliveMessage msg, Account account)
    {
        return new StillAliveReply();
    }

    Message Answer(LogMessage msg)
    {
        Console.Error.WriteLine("GameServer: client log: " + msg.message);
        return new LogReply();
    }
}
