using System;
using UnityEngine;

public static class ColorUtil
{
	/// <summary>"RRGGBB" in upper-case hex, alpha left out.</summary>
	public static string RGBToHex(Color c)
	{
		return Hex(c.r) + Hex(c.g) + Hex(c.b);
	}

	private static string Hex(float v)
	{
		return ((int)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f)).ToString("X2");
	}
}
