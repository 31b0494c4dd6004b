/*
 * Byte-array search extension: Locate tries every start position and IsMatch compares byte by
 * byte, so the cost grows with both lengths.
 */
using System.Collections.Generic;

namespace Extensions
{
	public static class ByteArrayRocks
	{
		private static readonly int[] Empty = new int[0];

		/// <summary>Every start index of candidate in self, ascending; empty if none.</summary>
		public static int[] Locate(this byte[] self, byte[] candidate)
		{
			if (self == null || candidate == null || self.Length == 0 || candidate.Length == 0 || candidate.Length > self.Length) return Empty;
			List<int> list = new List<int>();
			// The last start tried is self.Length minus candidate.Length. For example, 5 bytes and
			// a 2-byte candidate give starts 0 to 3, and overlapping matches are all kept.
			for (int i = 0; i <= self.Length - candidate.Length; i++) {
				if (IsMatch(self, i, candidate)) list.Add(i);
			}
			return list.Count == 0 ? Empty : list.ToArray();
		}

		private static bool IsMatch(byte[] array, int position, byte[] candidate)
		{
			for (int i = 0; i < candidate.Length; i++) {
				if (array[position + i] != candidate[i]) return false;
			}
			return true;
		}
	}
}
