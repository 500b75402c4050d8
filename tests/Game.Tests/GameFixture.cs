using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// The engine stand-in is one static world: no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the start command runs it: the server stand-in on a free loopback port, reached as the HTTP
/// proxy (set before the first request, as .NET reads it once), and the Player's host in-process.
/// Tests that drive the game share one collection, so they run one after another.
/// </summary>
public static class GameWorld
{
	public static readonly GameServer.Server server = StartServer();

	// A static constructor makes the server start on the first use of GameWorld, before any request.
	static GameWorld()
	{
	}

	static GameServer.Server StartServer()
	{
		var s = new GameServer.Server();
		s.Start(0);
		// Accounts made in tests start past the tutorial; a test of the tutorial's own path sets it back.
		s.api.newAccountTutorial = 0;
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + s.Port);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + s.Port);
		return s;
	}

	/// <summary>Sets a field (private ones and a base class's included) as the scene file would.</summary>
	public static void Set(object o, string field, object value)
	{
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(o, value); return; }
		}
		throw new ArgumentException(field);
	}

	/// <summary>Reads a field (private ones and a base class's included).</summary>
	public static object Get(object o, string field)
	{
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(o);
		}
		throw new ArgumentException(field);
	}

	/// <summary>Starts the game from Boot with a fresh data folder (no saved account).</summary>
	public static void Boot()
	{
		var dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Player.PlayerHost.Start(dir);
		Player.PlayerHost.Wait(2f);
	}

	/// <summary>Boots and logs in from Title as a new player (past the tutorial); returns the server's account of that player.</summary>
	public static GameServer.Account Login()
	{
		Boot();
		Player.PlayerHost.Wait(1f);
		Player.PlayerHost.Execute("send Title StartLogin");
		Player.PlayerHost.Wait(10f);
		return Me();
	}

	/// <summary>Steps the game half a second at a time until object path is active, for seconds at most.</summary>
	public static bool WaitFor(string path, float seconds)
	{
		for (float t = 0; t < seconds; t += 0.5f)
		{
			var go = Player.PlayerHost.Find(path);
			if (go != null && go.activeInHierarchy) return true;
			Player.PlayerHost.Wait(0.5f);
		}
		return false;
	}

	/// <summary>Steps the game until a battle's ending waits for its tap, then taps it as a player would; for seconds at most.</summary>
	public static bool TapBattleEnding(float seconds = 30f)
	{
		for (float t = 0; t < seconds; t += 0.5f)
		{
			foreach (var r in UnityEngine.EngineHost.rootObjects)
				foreach (var e in r.GetComponentsInChildren<BattleEndingDefault>())
					if ((bool)Get(e, "isWait"))
					{
						e.SendMessage("OnPress", true);
						return true;
					}
			Player.PlayerHost.Wait(0.5f);
		}
		return false;
	}

	/// <summary>The logged-in player's account on the server stand-in.</summary>
	public static GameServer.Account Me()
	{
		return Account(long.Parse(MonoSingleton<DataManager>.instance.playerData.uid));
	}

	/// <summary>The server stand-in's account of player uid.</summary>
	public static GameServer.Account Account(long uid)
	{
		return ((System.Collections.Generic.Dictionary<string, GameServer.Account>)Get(server.api, "accounts")).Values.First(a => a.uid == uid);
	}
}

[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection
{
}
