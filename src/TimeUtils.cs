/*
 * Time helpers of the store and the buffs. Times in the tables are written as numbers joined by a
 * separator, "year,month,day,hour,minute,second" (missing trailing parts are 0, "0" means no
 * time); durations as "hours,minutes,seconds" counted from the right ("30" is 30 seconds, a
 * fourth part from the right is days). Sale windows follow Pacific Standard Time (UTC-8).
 */
using System;

public class TimeUtils
{
	public const int PST_OFFSET_HOURS = -8;

	public static DateTime GetPSTDateTime()
	{
		return DateTime.UtcNow.AddHours(PST_OFFSET_HOURS);
	}

	public static DateTime ConvertFromStringWithSplit(string text)
	{
		return ConvertFromStringWithSplit(text, ",");
	}

	/// <summary>
	/// DateTime.MinValue for an empty text, "0" or a text that is not a date.
	/// </summary>
	public static DateTime ConvertFromStringWithSplit(string text, string split)
	{
		if (string.IsNullOrEmpty(text) || text.Trim() == "0")
		{
			return DateTime.MinValue;
		}
		string[] parts = text.Split(new string[] { split }, StringSplitOptions.None);
		int[] values = new int[] { 1, 1, 1, 0, 0, 0 };
		for (int i = 0; i < parts.Length && i < values.Length; i++)
		{
			int value;
			if (!int.TryParse(parts[i].Trim(), out value))
			{
				return DateTime.MinValue;
			}
			values[i] = value;
		}
		try
		{
			return new DateTime(values[0], values[1], values[2], values[3], values[4], values[5]);
		}
		catch (ArgumentOutOfRangeException)
		{
			return DateTime.MinValue;
		}
	}

	public static string ConvertTimeDataToSplitString(DateTime time)
	{
		return time.Year + "," + time.Month + "," + time.Day + "," + time.Hour + "," + time.Minute + "," + time.Second;
	}

	public static TimeSpan GetTimeSpanFromString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return TimeSpan.Zero;
		}
		string[] parts = text.Split(',', ':');
		int[] values = new int[4];	// seconds, minutes, hours, days
		for (int i = 0; i < parts.Length && i < values.Length; i++)
		{
			int value;
			int.TryParse(parts[parts.Length - 1 - i].Trim(), out value);
			values[i] = value;
		}
		return new TimeSpan(values[3], values[2], values[1], values[0]);
	}

	/// <summary>
	/// "hh:mm:ss", hours counting whole days too; a negative span shows as zero.
	/// </summary>
	public static string GetTimeString(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		int hours = (int)span.TotalHours;
		return hours.ToString("00") + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
	}

	public static string GetTimeStringForIapCountDown(string duration)
	{
		return GetTimeString(GetTimeSpanFromString(duration));
	}

	/// <summary>
	/// "hh:mm" of the time left in the double-coin window.
	/// </summary>
	public static string GetTimeStringForDoubleCoinBuff(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}
		int hours = (int)span.TotalHours;
		return hours.ToString("00") + ":" + span.Minutes.ToString("00");
	}
}
