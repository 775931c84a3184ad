// Stand-in for the game's server: the start command. `dotnet run --project stubs/GameServer -- --port 8080`
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 0;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--port") port = int.Parse(args[i + 1]);

        GameServer server = GameServer.Start(port);
        Console.WriteLine("Game server stand-in listening on " + server.URL + " (Enter or end of input stops it)");
        Console.In.ReadToEnd();
        server.Stop();
        return 0;
    }
}
