// Stand-in for UnityEngine.Hash128: a 128-bit hash written as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Hash128 : IEquatable<Hash128>
	{
		readonly uint m0, m1, m2, m3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m0 = u32_0; m1 = u32_1; m2 = u32_2; m3 = u32_3; }

		// Unity's hash of a bundle a manifest does not list is all zero.
		public bool isValid { get { return (m0 | m1 | m2 | m3) != 0; } }

		// Fewer than 32 digits are padded with zeros; anything that is not hex gives the all-zero hash.
		public static Hash128 Parse(string hashString)
		{
			string s = (hashString ?? "").Trim().PadRight(32, '0');
			uint[] u = new uint[4];
			for (int i = 0; i < 4; i++)
				if (!uint.TryParse(s.Substring(i * 8, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u[i])) return new Hash128();
			return new Hash128(u[0], u[1], u[2], u[3]);
		}

		public override string ToString() { return m0.ToString("x8") + m1.ToString("x8") + m2.ToString("x8") + m3.ToString("x8"); }
		public bool Equals(Hash128 other) { return m0 == other.m0 && m1 == other.m1 && m2 == other.m2 && m3 == other.m3; }
		public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
		public override int GetHashCode() { return (int)(m0 ^ m1 ^ m2 ^ m3); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}
}
