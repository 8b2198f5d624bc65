using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// Status word that ends a response APDU: SW1 in the high byte, SW2 in the low byte. 0x9000
	/// means normal processing; SW1 0x61 and 0x6C carry a length in SW2.
	/// </summary>
	[Serializable]
	public struct ApduStatus : IEquatable<ApduStatus>
	{
		private readonly ushort _value;

		public ApduStatus(ushort value)
		{
			_value = value;
		}

		public ApduStatus(byte sw1, byte sw2)
		{
			_value = (ushort)((sw1 << 8) | sw2);
		}

		public static explicit operator ushort(ApduStatus value)
		{
			return value._value;
		}

		public static explicit operator ApduStatus(ushort value)
		{
			return new ApduStatus(value);
		}

		public static bool operator ==(ApduStatus v1, ApduStatus v2)
		{
			return v1._value == v2._value;
		}

		public static bool operator !=(ApduStatus v1, ApduStatus v2)
		{
			return v1._value != v2._value;
		}

		public override bool Equals(object obj)
		{
			return obj is ApduStatus && _value == ((ApduStatus)obj)._value;
		}

		public bool Equals(ApduStatus other)
		{
			return _value == other._value;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override string ToString()
		{
			return _value.ToString("X4");
		}
	}
}
