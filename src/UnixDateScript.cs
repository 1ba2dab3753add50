using System;

/// <summary>
/// Unix time: the epoch, the time now in seconds, and the local date of a unix time.
/// </summary>
public static class UnixDateScript
{
	public static readonly DateTime EpochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static uint FromNowDateTime()
	{
		return (uint)(DateTime.UtcNow - EpochDate).TotalSeconds;
	}

	public static DateTime ToDateTime(long unixTime)
	{
		return EpochDate.AddSeconds(unixTime).ToLocalTime();
	}
}
