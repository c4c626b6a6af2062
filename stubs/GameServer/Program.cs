// Stand-in for the game server run on its own: `dotnet run --project stubs/GameServer [PORT]` listens on
// 127.0.0.1 at PORT, or at a free port, prints its address and keeps its state until it is stopped, so
// that players on two devices (two data folders) share it.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (Server server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
