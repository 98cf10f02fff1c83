// Stand-in for the game's server: runs the Server until the process is killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            string data = null;
            string reports = "region_reports.log";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--reports") reports = args[i + 1];
            }
            Server server = new Server(port, data, reports);
            server.Start();
            Console.WriteLine("GameServer listening on " + server.url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
