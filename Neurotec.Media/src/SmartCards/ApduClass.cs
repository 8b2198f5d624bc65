/*
 * Wraps a single APDU class byte as an immutable value type and answers questions about it by
 * passing that byte to native NMedia functions. The byte is stored unchanged in _value. Equality,
 * hashing and the explicit byte conversions work on it directly. Validity, interindustry or
 * proprietary kind, chaining, secure messaging and channel number are all computed natively.
 * Instances come either from a raw byte, which is not checked, or from the three-part constructor,
 * which has the native side build the byte.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.SmartCards
{
	[Serializable]
	public struct ApduClass : IFormattable, IEquatable<ApduClass>
	{
		/// <summary>
		/// The only state. default(ApduClass) holds 0, and every member reads this byte without
		/// changing it.
		/// </summary>
		private readonly byte _value;

		#region Private static methods

		[DllImport("NMedia")]
		private static extern int ApduClassSecureMessagingTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int ApduClassTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int ApduClassCreate(bool isLastOrTheOnly, ApduClassSecureMessaging secureMessaging, int channelNumber, out byte cls);

		[DllImport("NMedia")]
		private static extern bool ApduClassIsValid(byte value);

		[DllImport("NMedia")]
		private static extern bool ApduClassIsInterindustry(byte value);

		[DllImport("NMedia")]
		private static extern bool ApduClassIsProprietary(byte value);

		[DllImport("NMedia")]
		private static extern bool ApduClassIsInterindustryFirst(byte value);

		[DllImport("NMedia")]
		private static extern bool ApduClassIsInterindustryFurther(byte value);

		[DllImport("NMedia")]
		private static extern bool ApduClassIsInterindustryReserved(byte value);

		[DllImport("NMedia")]
		private static extern bool ApduClassIsLastOrTheOnly(byte value);

		[DllImport("NMedia")]
		private static extern ApduClassSecureMessaging ApduClassGetSecureMessaging(byte value);

		[DllImport("NMedia")]
		private static extern int ApduClassGetChannelNumber(byte value);

		[DllImport("NMedia")]
		private static extern int ApduClassToStringN(byte value, HNString hFormat, out HNString hValue);

		/// <summary>
		/// Registers the native types of the secure messaging enum and of this struct in NTypeMap,
		/// so NativeType lookups and native values map back to these CLR types. It runs before the
		/// first static member access or explicit constructor call.
		/// </summary>
		static ApduClass()
		{
			NTypeMap.Add(ApduClassSecureMessagingTypeOf, typeof(ApduClassSecureMessaging));
			NTypeMap.Add(ApduClassTypeOf, typeof(ApduClass));
		}

		#endregion

		#region Public static properties

		public static NType ApduClassSecureMessagingNativeType
		{
			get { return NObject.GetObject<NType>(ApduClassSecureMessagingTypeOf, true); }
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(ApduClassTypeOf, true); }
		}

		#endregion

		#region Public static operators

		public static explicit operator byte(ApduClass value)
		{
			return value._value;
		}

		/// <summary>
		/// There is no validation here: any byte becomes an ApduClass, so check IsValid before
		/// relying on the other queries.
		/// </summary>
		public static explicit operator ApduClass(byte value)
		{
			return new ApduClass(value);
		}

		public static bool operator ==(ApduClass v1, ApduClass v2)
		{
			return v1._value == v2._value;
		}

		public static bool operator !=(ApduClass v1, ApduClass v2)
		{
			return v1._value != v2._value;
		}

		#endregion

		public ApduClass(byte value)
		{
			_value = value;
		}

		/// <summary>
		/// The : this() call zero-fills _value first. ApduClassCreate then writes the combined byte
		/// into it through the out parameter, and the native status is checked with NResult.Check.
		/// Which channel numbers are accepted is decided natively.
		/// </summary>
		public ApduClass(bool isLastOrTheOnly, ApduClassSecureMessaging secureMessaging, int channelNumber)
			: this()
		{
			NResult.Check(ApduClassCreate(isLastOrTheOnly, secureMessaging, channelNumber, out _value));
		}

		#region Public methods

		public override bool Equals(object obj)
		{
			if (obj is ApduClass)
			{
				var value = (ApduClass)obj;
				return _value == value._value;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		public override string ToString()
		{
			return ToString(null);
		}

		/// <summary>
		/// The format string goes through an NStringWrapper that is disposed right after the native
		/// call. The second using disposes the returned native string handle once it has been
		/// turned into a managed string. ToString() passes null as the format.
		/// </summary>
		public string ToString(string format)
		{
			HNString hValue;
			using (var hFormat = new NStringWrapper(format))
			{
				NResult.Check(ApduClassToStringN(_value, hFormat, out hValue));
			}
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		/// <summary>
		/// These queries pass the stored byte to native code and cache nothing, so each read calls
		/// into NMedia again.
		/// </summary>
		public bool IsValid
		{
			get { return ApduClassIsValid(_value); }
		}

		public bool IsInterindustry
		{
			get { return ApduClassIsInterindustry(_value); }
		}

		public bool IsProprietary
		{
			get { return ApduClassIsProprietary(_value); }
		}

		public bool IsInterindustryFirst
		{
			get { return ApduClassIsInterindustryFirst(_value); }
		}

		public bool IsInterindustryFurther
		{
			get { return ApduClassIsInterindustryFurther(_value); }
		}

		public bool IsInterindustryReserved
		{
			get { return ApduClassIsInterindustryReserved(_value); }
		}

		public bool IsLastOrTheOnly
		{
			get { return ApduClassIsLastOrTheOnly(_value); }
		}

		public ApduClassSecureMessaging SecureMessaging
		{
			get { return ApduClassGetSecureMessaging(_value); }
		}

		public int ChannelNumber
		{
			get { return ApduClassGetChannelNumber(_value); }
		}

		#endregion

		#region IFormattable Members

		/// <summary>
		/// Forwards only the format to ToString(string); formatProvider is not passed on.
		/// </summary>
		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			return ToString(format);
		}

		#endregion

		#region IEquatable<ApduClass> Members

		public bool Equals(ApduClass other)
		{
			return _value == other._value;
		}

		#endregion
	}
}
