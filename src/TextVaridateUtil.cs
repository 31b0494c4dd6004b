using System.Text.RegularExpressions;

/// <summary>Checks of the log-in and sign-up fields.</summary>
public static class TextVaridateUtil
{
	/// <summary>5 to 12 letters, digits or . _ % + -, as AddPartnerController checks ids.</summary>
	public static bool Is5to12Text(string str)
	{
		return str != null && Regex.IsMatch(str, @"^[A-Z0-9._%+-]{5,12}$", RegexOptions.IgnoreCase);
	}

	/// <summary>6 to 128 characters.</summary>
	public static bool Is6to128Text(string str)
	{
		return str != null && str.Length >= 6 && str.Length <= 128;
	}

	public static bool IsMailAddress(string str)
	{
		return str != null && Regex.IsMatch(str, @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}$", RegexOptions.IgnoreCase);
	}

	/// <summary>
	/// The blocked word found in the nickname, or string.Empty. No blocked word is listed, so none
	/// is found.
	/// </summary>
	public static string IsMatchErrorName(string nickname)
	{
		return string.Empty;
	}
}
