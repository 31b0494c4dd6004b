/*
 * A recursive-descent parser and encoder. Each Parse method reads from index i and leaves it just
 * past what it read; any error is thrown as FormatException and caught only in JsonDecode.
 * Encoding writes into one StringBuilder and stops at the first value it cannot encode.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// JSON text to and from Hashtable (objects), ArrayList (arrays), double (every number), string,
/// bool and null. JsonDecode returns null for text that does not parse; JsonEncode returns null for
/// a value it cannot encode.
/// </summary>
public static class JSON
{
	public static object JsonDecode(string json)
	{
		if (json == null) return null;
		int index = 0;
		try {
			object value = ParseValue(json, ref index);
			SkipWhitespace(json, ref index);
			// Text left after the first value, as in "1 2", makes the whole decode null.
			return index == json.Length ? value : null;
		} catch (FormatException) {
			return null;
		}
	}

	public static string JsonEncode(object value)
	{
		StringBuilder builder = new StringBuilder();
		// On failure the partly built text is dropped.
		return EncodeValue(value, builder) ? builder.ToString() : null;
	}

	private static object ParseValue(string s, ref int i)
	{
		SkipWhitespace(s, ref i);
		if (i >= s.Length) throw new FormatException();
		char c = s[i];
		if (c == '{') return ParseObject(s, ref i);
		if (c == '[') return ParseArray(s, ref i);
		if (c == '"') return ParseString(s, ref i);
		// A number is recognised only by its first character; ParseNumber then checks the rest.
		if (c == '-' || (c >= '0' && c <= '9')) return ParseNumber(s, ref i);
		// Word compares ordinally at the current index, so any other bare word, including True,
		// throws. A shorter remainder near the end does not match.
		if (Word(s, ref i, "true")) return true;
		if (Word(s, ref i, "false")) return false;
		if (Word(s, ref i, "null")) return null;
		throw new FormatException();
	}

	private static Hashtable ParseObject(string s, ref int i)
	{
		Hashtable table = new Hashtable();
		i++;
		SkipWhitespace(s, ref i);
		// An empty object returns here. Otherwise a key must follow every comma, so {"a":1,}
		// throws.
		if (i < s.Length && s[i] == '}') { i++; return table; }
		while (true) {
			SkipWhitespace(s, ref i);
			if (i >= s.Length || s[i] != '"') throw new FormatException();
			string key = ParseString(s, ref i);
			SkipWhitespace(s, ref i);
			if (i >= s.Length || s[i] != ':') throw new FormatException();
			i++;
			// A repeated key keeps its last value.
			table[key] = ParseValue(s, ref i);
			SkipWhitespace(s, ref i);
			if (i >= s.Length) throw new FormatException();
			if (s[i] == ',') { i++; continue; }
			if (s[i] == '}') { i++; return table; }
			throw new FormatException();
		}
	}

	private static ArrayList ParseArray(string s, ref int i)
	{
		ArrayList list = new ArrayList();
		i++;
		SkipWhitespace(s, ref i);
		// An empty array returns here; a trailing comma as in [1,] throws, because a value must
		// follow.
		if (i < s.Length && s[i] == ']') { i++; return list; }
		while (true) {
			list.Add(ParseValue(s, ref i));
			SkipWhitespace(s, ref i);
			if (i >= s.Length) throw new FormatException();
			if (s[i] == ',') { i++; continue; }
			if (s[i] == ']') { i++; return list; }
			throw new FormatException();
		}
	}

	private static string ParseString(string s, ref int i)
	{
		StringBuilder sb = new StringBuilder();
		i++;
		while (i < s.Length) {
			char c = s[i++];
			if (c == '"') return sb.ToString();
			if (c != '\\') { sb.Append(c); continue; }
			// A backslash as the last character falls through to the unterminated-string throw.
			if (i >= s.Length) break;
			c = s[i++];
			switch (c) {
			case '"': case '\\': case '/': sb.Append(c); break;
			case 'b': sb.Append('\b'); break;
			case 'f': sb.Append('\f'); break;
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			case 't': sb.Append('\t'); break;
			case 'u':
				int code;
				if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) throw new FormatException();
				sb.Append((char)code);
				i += 4;
				break;
			default: throw new FormatException();
			}
		}
		throw new FormatException();
	}

	private static double ParseNumber(string s, ref int i)
	{
		// The run of number characters is taken greedily and parsed as one, so a run such as 1-2
		// fails TryParse and throws.
		int start = i;
		while (i < s.Length && "0123456789+-.eE".IndexOf(s[i]) >= 0) i++;
		double d;
		if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) throw new FormatException();
		return d;
	}

	private static bool Word(string s, ref int i, string word)
	{
		if (string.CompareOrdinal(s, i, word, 0, word.Length) != 0) return false;
		i += word.Length;
		return true;
	}

	private static void SkipWhitespace(string s, ref int i)
	{
		while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
	}

	private static bool EncodeValue(object value, StringBuilder sb)
	{
		if (value == null) { sb.Append("null"); return true; }
		// A char is written as a one-character string.
		if (value is string || value is char) { EncodeString(value.ToString(), sb); return true; }
		if (value is bool) { sb.Append((bool)value ? "true" : "false"); return true; }
		if (value is IDictionary) {
			IDictionary dict = (IDictionary)value;
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry e in dict) {
				if (!first) sb.Append(',');
				first = false;
				// Keys go through ToString, so a key 1 becomes "1"; the dictionary's own order
				// decides member order.
				EncodeString(e.Key.ToString(), sb);
				sb.Append(':');
				if (!EncodeValue(e.Value, sb)) return false;
			}
			sb.Append('}');
			return true;
		}
		if (value is IList) {
			sb.Append('[');
			bool first = true;
			foreach (object o in (IList)value) {
				if (!first) sb.Append(',');
				first = false;
				if (!EncodeValue(o, sb)) return false;
			}
			sb.Append(']');
			return true;
		}
		return EncodeNumber(value, sb);
	}

	private static bool EncodeNumber(object value, StringBuilder sb)
	{
		// Enum values are refused rather than written as their number.
		if (value is Enum) return false;
		switch (Convert.GetTypeCode(value)) {
		case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
		case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Decimal:
			sb.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
			return true;
		case TypeCode.Single: case TypeCode.Double:
			double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			// NaN and infinity have no JSON form, so the whole encode returns null.
			if (double.IsNaN(d) || double.IsInfinity(d)) return false;
			// Whole values below 1e15 in size print with no fraction: 3.0 gives "3", while 2.5
			// keeps its round-trip text "2.5".
			if (d == Math.Floor(d) && Math.Abs(d) < 1e15) sb.Append(((long)d).ToString(CultureInfo.InvariantCulture));
			else if (value is float) sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			else sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
			return true;
		}
		// Any other type, such as DateTime, makes the encode return null.
		return false;
	}

	private static void EncodeString(string s, StringBuilder sb)
	{
		sb.Append('"');
		foreach (char c in s) {
			switch (c) {
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\b': sb.Append("\\b"); break;
			case '\f': sb.Append("\\f"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if (c < ' ' || c > '~') sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
				break;
			}
		}
		sb.Append('"');
	}
}
