// Stand-in for the Google Play Games plug-in (sign-in and achievements service): PlayGamesPlatform, PlayGamesClientConfiguration. No service here: nobody is signed in.
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
	/// <summary>The client's settings, made by its Builder.</summary>
	public struct PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	/// <summary>The Play Games platform: it keeps its configuration and whether it was activated.</summary>
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform instance;
		private static PlayGamesClientConfiguration configuration = PlayGamesClientConfiguration.DefaultConfiguration;

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get { return instance ?? (instance = new PlayGamesPlatform()); }
		}

		public bool activated { get; private set; }

		/// <summary>Whether the player is signed in: never, here.</summary>
		public bool IsAuthenticated()
		{
			return false;
		}

		/// <summary>Adds steps to an incremental achievement; without a signed-in player it fails.</summary>
		public void IncrementAchievement(string achievementID, int steps, System.Action<bool> callback)
		{
			if (callback != null) callback(IsAuthenticated());
		}

		public static void InitializeInstance(PlayGamesClientConfiguration config)
		{
			configuration = config;
			instance = new PlayGamesPlatform();
		}

		/// <summary>Makes this the active social platform.</summary>
		public static PlayGamesPlatform Activate()
		{
			Instance.activated = true;
			if (DebugLogEnabled) Debug.Log("[Play Games] activated (not signed in)");
			return Instance;
		}
	}
}
