using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Reads decoded JSON tables (numbers arrive as doubles). A missing key, or a null value, gives the
/// default argument, else the type's default.
/// </summary>
public static class JSonUtil
{
	public static int GetIntValue(this Hashtable data, string key)
	{
		return GetIntValue(data, key, 0);
	}

	/// <summary>Converts a double, any other number or a numeric string.</summary>
	public static int GetIntValue(this Hashtable data, string key, int defaultValue)
	{
		object value = data[key];
		if (value == null) return defaultValue;
		return Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	public static T GetValue<T>(this Hashtable data, string key)
	{
		return GetValue<T>(data, key, default(T));
	}

	/// <summary>The stored object cast to T.</summary>
	public static T GetValue<T>(this Hashtable data, string key, T defaultValue)
	{
		object value = data[key];
		if (value == null) return defaultValue;
		return (T)value;
	}

	/// <summary>A null list gives an empty array.</summary>
	public static int[] ArrayListToIntArr(ArrayList list)
	{
		if (list == null) return new int[0];
		int[] arr = new int[list.Count];
		for (int i = 0; i < list.Count; i++) arr[i] = Convert.ToInt32(list[i], CultureInfo.InvariantCulture);
		return arr;
	}

	/// <summary>
	/// The matrix is indexed [x, y]. The list holds one row per y (a list of width values), or all
	/// values row after row in one flat list.
	/// </summary>
	public static byte[,] ArrayListToByte2DArr(ArrayList list, int width, int height)
	{
		byte[,] matrix = new byte[width, height];
		if (list == null) return matrix;
		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				object value = null;
				ArrayList row = y < list.Count ? list[y] as ArrayList : null;
				if (row != null) value = x < row.Count ? row[x] : null;
				else if (y * width + x < list.Count && !(list[0] is ArrayList)) value = list[y * width + x];
				if (value != null) matrix[x, y] = Convert.ToByte(value, CultureInfo.InvariantCulture);
			}
		}
		return matrix;
	}

	/// <summary>A two-element [x, y] list.</summary>
	public static Vector2 ArrayListToVector2(ArrayList xy)
	{
		return new Vector2(Convert.ToSingle(xy[0], CultureInfo.InvariantCulture), Convert.ToSingle(xy[1], CultureInfo.InvariantCulture));
	}

	/// <summary>Adds the entry, or replaces the value of an existing key.</summary>
	public static void AddDict<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key, TValue value)
	{
		dict[key] = value;
	}

	/// <summary>Sets the key.</summary>
	public static void AddHash(Hashtable hash, object key, object value)
	{
		hash[key] = value;
	}
}
