/*
 * Converts between DateTime and whole seconds since the Unix epoch in UTC; results come back as
 * local time, and fractional seconds are truncated.
 */
using System;

public class UnixTime
{
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static long ToUnixTime( DateTime dateTime )
	{
        dateTime = dateTime.ToUniversalTime();
        return (long)dateTime.Subtract(UnixEpoch).TotalSeconds;
	}

	public static DateTime FromUnixTime( long unixTime )
	{
	    return UnixEpoch.AddSeconds( unixTime ).ToLocalTime();
	}
}
