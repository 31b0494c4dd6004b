using System.Globalization;

/// <summary>Number text for the GUI.</summary>
public static class FormatterUtil
{
	/// <summary>Thousands separated by commas: 12000 gives "12,000".</summary>
	public static string comma(int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}
}
