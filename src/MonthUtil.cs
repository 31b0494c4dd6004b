/*
 * Maps a month number string to its three-letter English name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MonthUtil
{
	public static string ConvertName(string month)
	{
		// Only the exact strings "1" to "12" match; "01", " 1" or null fall to the default and
		// give string.Empty.
		switch (month)
		{
		case "1":
			return "Jan";
		case "2":
			return "Feb";
		case "3":
			return "Mar";
		case "4":
			return "Apr";
		case "5":
			return "May";
		case "6":
			return "Jun";
		case "7":
			return "Jul";
		case "8":
			return "Aug";
		case "9":
			return "Sep";
		case "10":
			return "Oct";
		case "11":
			return "Nov";
		case "12":
			return "Dec";
		default:
			return string.Empty;
		}
	}

	public virtual void Main()
	{
	}
}
