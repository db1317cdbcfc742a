// Stand-in for the game's API server: the console start. Reads the port setting (--port N or GAME_SERVER_PORT,
// 0 = a free port), prints the base URL on its first line and serves until killed or standard input ends
// (a terminal or /dev/null on standard input, as for a background job, is not watched: then only a kill stops it).
using System;
using System.IO;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 0;
			string seed = null;
			string env = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (!string.IsNullOrEmpty(env)) int.TryParse(env, out port);
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") int.TryParse(args[i + 1], out port);
				if (args[i] == "--seed") seed = args[i + 1];
			}
			var server = new GameServer(seed);
			Console.WriteLine("listening " + server.Start(port));
			Console.Out.Flush();
			if (Console.IsInputRedirected && !StdinIsDevNull()) { while (Console.In.ReadLine() != null) { } }
			else Thread.Sleep(Timeout.Infinite);
			server.Stop();
			return 0;
		}

		static bool StdinIsDevNull()
		{
			try { return new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null"; }
			catch (Exception) { return false; }
		}
	}
}
