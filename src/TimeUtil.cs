using System;
using UnityEngine;

/// <summary>Stopwatches for timing logs, the Unix clock and countdown text.</summary>
public static class TimeUtil
{
	private static System.Diagnostics.Stopwatch stopwatch;

	/// <summary>A new, running stopwatch.</summary>
	public static System.Diagnostics.Stopwatch CreateStopWatch()
	{
		return System.Diagnostics.Stopwatch.StartNew();
	}

	public static void LogStopWatch(System.Diagnostics.Stopwatch sw, string label)
	{
		Debug.Log("[time] " + label + ": " + sw.ElapsedMilliseconds + " ms");
	}

	/// <summary>Restarts the one shared stopwatch.</summary>
	public static void StartStopwatch()
	{
		stopwatch = System.Diagnostics.Stopwatch.StartNew();
	}

	/// <summary>Stops the shared stopwatch; the milliseconds since StartStopwatch, 0 if never started.</summary>
	public static long StopStopWatch()
	{
		if (stopwatch == null) return 0;
		stopwatch.Stop();
		return stopwatch.ElapsedMilliseconds;
	}

	/// <summary>Seconds since 1970-01-01 UTC.</summary>
	public static double GetUnixTime()
	{
		return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>"h:mm:ss" (hours not capped); a negative count shows as "0:00:00".</summary>
	public static string SecondsToString(long seconds)
	{
		if (seconds < 0) seconds = 0;
		return (seconds / 3600) + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
	}
}
