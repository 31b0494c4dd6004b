using UnityEngine;

/// <summary>Debug log lines of a label and a value.</summary>
public static class LogUtil
{
	public static void LogA(string label, object value = null)
	{
		Debug.Log(value == null ? label : label + " : " + value);
	}
}
