using System;

namespace Commons
{
	/// <summary>Small shared helpers: a unit's power and how long ago a time was.</summary>
	public static class Util
	{
		/// <summary>A character's power: the sum of its four stats.</summary>
		public static long GetPower(PartyData.ListChar c)
		{
			return (long)c.hp + c.offense + c.defense + c.agility;
		}

		/// <summary>An accessory's power: the sum of the stats it adds.</summary>
		public static long GetPower(AcceEquipData.Accessory a)
		{
			return (long)a.hp + a.offense + a.defense + a.agility;
		}

		/// <summary>How long ago a unix time (seconds) was, in the largest whole unit.</summary>
		public static string GetPastString(long unixTime)
		{
			TimeSpan past = DateTime.UtcNow - DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
			if (past.TotalDays >= 1) return Localization.Format("CMN_PAST_DAYS", (int)past.TotalDays);
			if (past.TotalHours >= 1) return Localization.Format("CMN_PAST_HOURS", (int)past.TotalHours);
			return Localization.Format("CMN_PAST_MINUTES", Math.Max(0, (int)past.TotalMinutes));
		}
	}
}
