// Stands in for the game server process: starts GameServer.Server on 127.0.0.1 and serves until "quit" on stdin or the process is ended.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// Usage: GameServer [port] [--data DIR] [--version V] [--lock NICK]...
        /// The defaults come from GameServerData/settings.json (port 9339).
        /// </summary>
        public static int Main(string[] args)
        {
            string dataDir = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--data")
                {
                    dataDir = args[i + 1];
                }
            }
            Server server = new Server(dataDir);
            int port = server.Port;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": i++; break;
                    case "--version": server.RequiredVersion = args[++i]; break;
                    case "--lock": server.LockedAccounts.Add(args[++i]); break;
                    default: port = int.Parse(args[i]); break;
                }
            }
            server.Start(port);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
            }
            if (line == null)
            {
                // No console (started in the background): keep serving until killed.
                Thread.Sleep(Timeout.Infinite);
            }
            server.Stop();
            return 0;
        }
    }
}
