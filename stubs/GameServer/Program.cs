// Stand-in for the game's server: the console start of the loopback proxy-server.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>Port from the first argument, else GAME_SERVER_PORT, else 18080. Runs until killed or stdin closes.</summary>
		public static void Main(string[] args)
		{
			int port = 18080;
			string p = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (!string.IsNullOrEmpty(p)) port = int.Parse(p);
			var server = new Server();
			server.api.verbose = true;
			server.Start(port);
			Console.WriteLine("GameServer listening on " + server.Port);
			var done = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
			// Stdin of /dev/null (a background job) or GAME_SERVER_STDIN=ignore: run until killed.
			string stdin = null;
			try { stdin = new System.IO.FileInfo("/proc/self/fd/0").LinkTarget; } catch (Exception) { }
			if (stdin != "/dev/null" && Environment.GetEnvironmentVariable("GAME_SERVER_STDIN") != "ignore")
			{
				new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
			}
			done.WaitOne();
			server.Stop();
		}
	}
}
