using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// A BER-TLV tag (ISO/IEC 8825-1) kept as the number its encoded bytes form, most significant
	/// byte first, so 0x90 is a one-byte context-specific primitive tag and 0x5F2E a two-byte one.
	/// </summary>
	[Serializable]
	public struct BerTag : IEquatable<BerTag>
	{
		private readonly int _value;

		public BerTag(int value)
		{
			_value = value;
		}

		/// <summary>
		/// Tags are written as numbers in the code (FingerMinutiaeData = 0x90), hence implicit.
		/// </summary>
		public static implicit operator BerTag(int value)
		{
			return new BerTag(value);
		}

		public static explicit operator int(BerTag value)
		{
			return value._value;
		}

		public static bool operator ==(BerTag v1, BerTag v2)
		{
			return v1._value == v2._value;
		}

		public static bool operator !=(BerTag v1, BerTag v2)
		{
			return v1._value != v2._value;
		}

		public override bool Equals(object obj)
		{
			return obj is BerTag && _value == ((BerTag)obj)._value;
		}

		public bool Equals(BerTag other)
		{
			return _value == other._value;
		}

		public override int GetHashCode()
		{
			return _value;
		}

		public override string ToString()
		{
			return _value.ToString("X2");
		}
	}
}
