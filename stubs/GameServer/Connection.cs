// Stand-in for the game's server: the connection's own messages (poll, keep-alive, log lines).
using System;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    // Nothing is pushed yet: the areas with pushed messages (matches) answer the poll with them.
    Message Answer(PollMessage msg, Account account)
    {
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
