// Stand-in for the Google Play Games plug-in: the types its interfaces in src/GooglePlayGames name (no game code uses them; nothing here talks to a service).
namespace GooglePlayGames
{
	/// <summary>Gives the sign-in tokens (id token, e-mail) of the signed-in player.</summary>
	public interface TokenClient
	{
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	/// <summary>The native client's configuration.</summary>
	public class PlatformConfiguration
	{
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>Status of a request to the service.</summary>
	public enum ResponseStatus
	{
	}

	/// <summary>Status codes of the Google Play services.</summary>
	public enum CommonStatusCodes
	{
	}

	/// <summary>The signed-in player's play statistics.</summary>
	public class PlayerStats
	{
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	/// <summary>An event (a counted player action) of the game.</summary>
	public interface IEvent
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>An invitation to a multiplayer match.</summary>
	public class Invitation
	{
	}

	/// <summary>A turn-based multiplayer match.</summary>
	public class TurnBasedMatch
	{
	}
}

namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>A device found nearby.</summary>
	public struct EndpointDetails
	{
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>Changes to a saved game's description.</summary>
	public struct SavedGameMetadataUpdate
	{
	}
}

namespace GooglePlayGames.BasicApi.Video
{
	/// <summary>What video capture the device can do.</summary>
	public class VideoCapabilities
	{
	}

	/// <summary>The state of a video capture.</summary>
	public class VideoCaptureState
	{
	}
}

namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>The status a Google Play services call ends with (Java binding).</summary>
	public class Status
	{
	}
}

namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>A connection to Google Play services (Java binding).</summary>
	public class GoogleApiClient
	{
	}

	/// <summary>The pending result of a Google Play services call (Java binding).</summary>
	public class PendingResult<R>
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	/// <summary>The player's statistics (Java binding).</summary>
	public interface PlayerStats
	{
	}

	/// <summary>The answer of loadPlayerStats (Java binding).</summary>
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
