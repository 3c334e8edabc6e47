// Stand-in for the game's server: starts GameServer on 127.0.0.1 at the port given on the command line
// (default 5080, the port of the shipped ServerSet), seeded from users.json beside the binary or from the file
// given as the second argument, and runs until killed.
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            string usersFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "users.json");

            using (GameServer server = new GameServer(port, usersFile))
            {
                server.Start();
                Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
