// Stand-in for the Unity player (console): loads the first scene (Boot), runs the frame loop and reads typed commands.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string dataDir = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR");
			if (string.IsNullOrEmpty(dataDir)) dataDir = Path.Combine(Directory.GetCurrentDirectory(), ".persistent");
			PlayerHost.Start(dataDir);
			// "--link URL": the app opened from a link (PlayerHost.OpenLink).
			if (args.Length > 1 && args[0] == "--link") PlayerHost.OpenLink(args[1]);
			PlayerHost.Frames(PlayerHost.framesPerCommand);
			if (Console.IsInputRedirected) RunScripted();
			else RunInteractive();
			Console.Out.Flush();
			Environment.Exit(0);
			return 0;
		}

		/// <summary>Piped input: each line is run in turn, the game advancing only through the commands (repeatable).</summary>
		static void RunScripted()
		{
			string line;
			while ((line = Console.ReadLine()) != null && !EngineHost.quitRequested)
				if (!Run(line)) return;
		}

		/// <summary>A terminal: the game keeps running at 30 frames a second while waiting for a line.</summary>
		static void RunInteractive()
		{
			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string l;
				while ((l = Console.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();
			while (!lines.IsCompleted && !EngineHost.quitRequested)
			{
				if (lines.TryTake(out var line, (int)(EngineHost.frameStep * 1000)))
				{
					if (!Run(line)) return;
				}
				else PlayerHost.Frames(1);
			}
		}

		static bool Run(string line)
		{
			var t = line.Trim();
			if (t.Length == 0 || t.StartsWith("#")) return true;
			if (t == "quit" || t == "exit")
			{
				Console.WriteLine("bye");
				return false;
			}
			Console.WriteLine("> " + t);
			Console.WriteLine(PlayerHost.Execute(t));
			return true;
		}
	}
}
