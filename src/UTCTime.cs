/*
 * Times in UTC, so the stamina clock does not move with the device's time zone.
 */
using System;

public static class UTCTime
{
	public static readonly DateTime UnixTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static DateTime Now
	{
		get { return DateTime.UtcNow; }
	}

	public static DateTime UtcFromTicks(long ticks)
	{
		return new DateTime(ticks, DateTimeKind.Utc);
	}
}
