using System;

namespace TALDAREN
{
	/// <summary>
	/// The game's clock: unix time in seconds kept in step with the server (Adjust takes the
	/// server's time and keeps the difference), and the texts of times and spans.
	/// </summary>
	public class Clock : Singleton<Clock>
	{
		private long offset = 0;

		private static long LocalTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public void Adjust(long serverUnixTime)
		{
			offset = serverUnixTime - LocalTime();
		}

		public long GetTime()
		{
			return LocalTime() + offset;
		}

		/// <summary>
		/// A span in seconds in its two largest units ("1d 2h", "3h 4m", "5m 6s", "7s"); a negative
		/// span is written with a minus sign.
		/// </summary>
		public string ConvertShieldFormatText(long seconds)
		{
			string sign = seconds < 0 ? "-" : string.Empty;
			TimeSpan span = TimeSpan.FromSeconds(Math.Abs(seconds));
			long days = (long)span.TotalDays;
			string text;
			if (days > 0)
			{
				text = days + LocalizeManager.Get("Time_Days") + " " + span.Hours + LocalizeManager.Get("Time_Hours");
			}
			else if (span.Hours > 0)
			{
				text = span.Hours + LocalizeManager.Get("Time_Hours") + " " + span.Minutes + LocalizeManager.Get("Time_Minutes");
			}
			else if (span.Minutes > 0)
			{
				text = span.Minutes + LocalizeManager.Get("Time_Minutes") + " " + span.Seconds + LocalizeManager.Get("Time_Seconds");
			}
			else
			{
				text = span.Seconds + LocalizeManager.Get("Time_Seconds");
			}
			return sign + text;
		}

		public string RemainTime(int seconds)
		{
			return ConvertShieldFormatText(seconds);
		}

		/// <summary>
		/// The time gone by since a unix time, in its largest unit ("3d", "2h", "5m", "10s").
		/// </summary>
		public string ConvertPastTimeFormatText(long unixTime)
		{
			long past = Math.Max(0, GetTime() - unixTime);
			TimeSpan span = TimeSpan.FromSeconds(past);
			if (span.TotalDays >= 1) return (long)span.TotalDays + LocalizeManager.Get("Time_Days");
			if (span.Hours > 0) return span.Hours + LocalizeManager.Get("Time_Hours");
			if (span.Minutes > 0) return span.Minutes + LocalizeManager.Get("Time_Minutes");
			return span.Seconds + LocalizeManager.Get("Time_Seconds");
		}

		/// <summary>
		/// A unix time as the local date and time.
		/// </summary>
		public string ConvertDateFormatText(long unixTime)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime.ToString("yyyy/MM/dd HH:mm");
		}
	}
}
