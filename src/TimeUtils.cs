using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Time helpers. Game timers count fixed steps of Time.fixedDeltaTime (0.02 s, 50 a second).
/// </summary>
public static class TimeUtils
{
    /// <summary>
    /// Formats for GetTimeFormat; [0] is minutes:seconds.
    /// </summary>
    public static readonly string[] TimeFormat = { "{0}:{1}" };

    /// <summary>
    /// The wall clock in milliseconds since 1970-01-01 UTC.
    /// </summary>
    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>
    /// Seconds to fixed steps, rounded to the nearest: 1 s gives 50, 0.5 s gives 25.
    /// </summary>
    public static int GetTimerDelay(float seconds)
    {
        return (int)Math.Round(seconds / Time.fixedDeltaTime);
    }

    /// <summary>
    /// Fixed steps to milliseconds: 50 steps give 1000.
    /// </summary>
    public static long GetTimestamp(int steps)
    {
        return (long)Math.Round(steps * (double)Time.fixedDeltaTime * 1000);
    }

    /// <summary>
    /// A count of fixed steps as whole minutes and seconds (rounded down; below 0 shows 0), each two
    /// digits, put into format as {0} and {1}: 6000 steps with "{0}:{1}" give "02:00".
    /// </summary>
    public static string GetTimeFormat(int steps, string format)
    {
        return GetTimeFormat(GetTimestamp(steps), format);
    }

    /// <summary>
    /// The same for milliseconds (GetTimestamp's unit).
    /// </summary>
    public static string GetTimeFormat(long milliseconds, string format)
    {
        long seconds = Math.Max(0, milliseconds / 1000);
        return string.Format(CultureInfo.InvariantCulture, format, (seconds / 60).ToString("00"), (seconds % 60).ToString("00"));
    }

    /// <summary>
    /// True when the date is today's local date.
    /// </summary>
    public static bool IsToday(this DateTime date)
    {
        return date.Date == DateTime.Now.Date;
    }
}
