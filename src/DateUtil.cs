using System;

public static class DateUtil
{
	/// <summary>Seconds as hours, rounded by "ceil" (up), "floor" (down) or else to the nearest.</summary>
	public static int ToHours(int seconds, string rounding)
	{
		double hours = seconds / 3600.0;
		if (rounding == "ceil") return (int)Math.Ceiling(hours);
		if (rounding == "floor") return (int)Math.Floor(hours);
		return (int)Math.Round(hours);
	}
}
