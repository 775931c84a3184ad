// Stand-in for the game's server: the connection's own messages (poll, keep-alive, log lines).
using System;
using GarbeRio.Extraordinaries.Server;
using GenericServer;

public partial class GameServer
{
    // The poll hands over the next message pushed to the account (matches: StartGameMessage, the
    // opponent's moves, NoGameMessage), else PollReply.
    Message Answer(PollMessage msg, Account account)
    {
        return NextPushed(account) ?? new PollReply();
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
