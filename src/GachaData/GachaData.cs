/*
 * Gacha enums plus a set of int constants.
 */
namespace GachaData
{
	public enum DetailMode
	{
		Contents,
		Rating,
		Select
	}

	public enum EXESTATUS
	{
		STS_OK,
		/// <summary>
		/// Alias of STS_OK: both names compare equal, and ToString on 0 may print either name.
		/// </summary>
		STS_SUCCESS = STS_OK,
		STS_NOGRAN,
		STS_NOCOIN,
		STS_NOITEM,
		STS_TIMEERROR,
		STS_MAINTENANCE,
		STS_CHANGE_TABLE,
		/// <summary>
		/// 99 sits apart from the 0 to 6 run above it.
		/// </summary>
		STS_NOSTATUS = 99
	}

	public enum GACHATYPE
	{
		SINGLE = 1,
		MULTI
	}

	public enum IconMark
	{
		None,
		New,
		Limited
	}

	public enum PAYSUBTYPE
	{
		NONE,
		SOUL,
		TICKET
	}

	public enum PAYTYPE
	{
		ITEM = 1,
		/// <summary>
		/// Values skip 2, so casting 2 yields an unnamed PAYTYPE.
		/// </summary>
		GRAN = 3,
		COIN = 4
	}

	/// <summary>A rate row's pickup mark (SingleRateData.pickupType, an int from the server).</summary>
	public static class PickupType
	{
		/// <summary>
		/// Plain ints, so they compare against pickupType without casts.
		/// </summary>
		public const int NONE = 0, UP = 1, EX = 2;
	}

	public enum RateType
	{
		GROUP_RATE,
		BORDER,
		BORDER_RARITY,
		SINGLE_RATE,
		OFFICIAL_STATEMENT,
		ANNOUNCEMENT
	}
}
