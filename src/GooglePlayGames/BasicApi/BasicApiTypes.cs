/*
 * Google Play Games option enums and an invitation delegate; several enums set explicit numbers
 * instead of 0-based order.
 */
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}

	public enum Gravity
	{
		TOP = 48,
		BOTTOM = 80,
		LEFT = 3,
		RIGHT = 5,
		CENTER_HORIZONTAL = 1
	}

	public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

	public enum LeaderboardCollection
	{
		Public = 1,
		Social
	}

	public enum LeaderboardStart
	{
		TopScores = 1,
		PlayerCentered
	}

	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly,
		AllTime
	}

	public enum VideoCaptureMode
	{
		/// <summary>
		/// Unknown is -1, so default(VideoCaptureMode) is File, not Unknown.
		/// </summary>
		Unknown = -1,
		File = 0,
		Stream = 1
	}

	public enum VideoCaptureOverlayState
	{
		/// <summary>
		/// No member has value 0, so default(VideoCaptureOverlayState) matches no name.
		/// </summary>
		Unknown = -1,
		Shown = 1,
		Started = 2,
		Stopped = 3,
		Dismissed = 4
	}

	public enum VideoQualityLevel
	{
		/// <summary>
		/// Levels rise from SD = 0, so the default value is SD.
		/// </summary>
		Unknown = -1,
		SD = 0,
		HD = 1,
		XHD = 2,
		FullHD = 3
	}
}
