/// <summary>
/// Holds one compile-time string constant per achievement, pairing a lowercase field name with an
/// uppercase identifier string that callers pass in place of literal text.
/// </summary>
public static class GPGSlds 
{
	/// <summary>
	/// Because these are const, other assemblies copy the values in at compile time, so editing one
	/// requires recompiling them.
	/// </summary>
	public const string achievement_win_10_times_in_colosseum = "ACHIEVEMENT_ID_WIN_10_TIMES_IN_COLOSSEUM";
	public const string achievement_10game_winning_stream_in_colosseum = "ACHIEVEMENT_ID_10GAME_WINNING_STREAM_IN_COLOSSEUM";
	public const string achievement_maximize_level_of_1_character = "ACHIEVEMENT_ID_MAXIMIZE_LEVEL_OF_1_CHARACTER";
	public const string achievement_to_challenge_colosseum = "ACHIEVEMENT_ID_TO_CHALLENGE_COLOSSEUM";
	public const string achievement_repeat_composed_three_times = "ACHIEVEMENT_ID_REPEAT_COMPOSED_THREE_TIMES";
}
