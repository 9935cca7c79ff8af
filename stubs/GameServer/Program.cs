// Stand-in for the game's server: the console program. Usage: GameServer <port> [state.json]
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Server server = new Server(args.Length > 1 ? args[1] : null);
			server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + "/, chat socket on port " + (server.Port + 1));
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
