using System.Collections.Generic;
using GooglePlayGames;

/// <summary>
/// The game's Google Play achievements: CountPlus counts one step of an achievement and reports the
/// count to Play Games when the player is signed in there.
/// </summary>
public static class GPGSAchievement
{
	public enum AchieveType
	{
		CARD_LV_MAX,
		COLOSSEUM_JOIN,
		COLOSSEUM_WIN_TOTAL_10,
		COLOSSEUM_WIN_STREAM_10,
		COMPOSITE_CARD_3_TIMES,
	}

	private static Dictionary<AchieveType, int> counts = new Dictionary<AchieveType, int>();

	public static void CountPlus(AchieveType type)
	{
		int n;
		counts.TryGetValue(type, out n);
		counts[type] = n + 1;
		var platform = PlayGamesPlatform.Instance;
		if (platform.IsAuthenticated()) platform.IncrementAchievement(type.ToString(), 1, null);
	}
}
