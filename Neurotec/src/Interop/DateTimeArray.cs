/*
 * Stores DateTime values in native memory as Int64 tick counts and tags them all with one
 * DateTimeKind. The constructors that take DateTime arrays first check the range and allocate a
 * buffer through the static Alloc helper. They then write each value's ticks after turning it into
 * local or universal time as the kind asks. Reading back (CopyTo, ToDateTimeArray,
 * ToDateTimeValue) rebuilds each DateTime from its ticks with the stored kind. It reads either
 * from the managed Int64 array the base still holds or from the native pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class DateTimeArray : ValueTypeArray<Int64>
	{
		/// <summary>
		/// The kind given to every DateTime rebuilt from ticks; when DateTime input is written, it
		/// also picks the conversion applied first.
		/// </summary>
		private readonly DateTimeKind _kind;

		/// <summary>
		/// Runs as an argument of the this(...) chain, so the range checks happen before any base
		/// construction. A null array counts as length 0, so null with count 0 passes. Example:
		/// index 2, count 3 on a 4-element array gives 5 &gt; 4 and throws.
		/// </summary>
		private static IntPtr Alloc(DateTime[] array, int arrayIndex, int arrayCount)
		{
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "index is less than zero");
			}
			if (arrayCount < 0)
			{
				throw new ArgumentOutOfRangeException("arrayCount", "arrayCount is less than zero");
			}
			if (arrayIndex + arrayCount > (array == null ? 0 : array.Length))
			{
				throw new ArgumentException("arrayIndex plus arrayCount is greater than array length");
			}
			// The buffer is 8 bytes per element, e.g. 3 elements take 24 bytes.
			return NCore.Alloc(arrayCount * sizeof(Int64));
		}

		public DateTimeArray(int count, DateTimeKind kind)
			: base(count)
		{
			_kind = kind;
		}

		public DateTimeArray(Int64[] array, DateTimeKind kind)
			: base(array)
		{
			_kind = kind;
		}

		public DateTimeArray(Int64[] array, int arrayIndex, int arrayCount, DateTimeKind kind)
			: base(array, arrayIndex, arrayCount)
		{
			_kind = kind;
		}

		public DateTimeArray(Int64 value, int count, DateTimeKind kind)
			: base(value, count)
		{
			_kind = kind;
		}

		public DateTimeArray(DateTime[] array, DateTimeKind kind)
			: this(array, 0, array == null ? 0 : array.Length, kind)
		{
		}

		/// <summary>
		/// Chains to the IntPtr constructor that owns the new buffer, then fills it element by
		/// element.
		/// </summary>
		public DateTimeArray(DateTime[] array, int arrayIndex, int arrayCount, DateTimeKind kind)
			: this(Alloc(array, arrayIndex, arrayCount), arrayCount, kind)
		{
			for (int i = 0; i < arrayCount; i++)
			{
				DateTime value = array[arrayIndex + i];
				// Unspecified keeps the value as given; Local and Utc convert it. In .NET,
				// ToLocalTime treats an Unspecified value as UTC, and ToUniversalTime treats it as
				// local.
				switch (kind)
				{
					case DateTimeKind.Local:
						value = value.ToLocalTime();
						break;
					case DateTimeKind.Utc:
						value = value.ToUniversalTime();
						break;
				}
				// Element i sits at byte offset i * 8.
				Marshal.WriteInt64(_ptr, i * sizeof(Int64), value.Ticks);
			}
		}

		/// <summary>
		/// The same conversion as the array constructor, applied once, and the resulting ticks are
		/// repeated count times.
		/// </summary>
		public DateTimeArray(DateTime value, int count, DateTimeKind kind)
			: this((kind == DateTimeKind.Local ? value.ToLocalTime() : kind == DateTimeKind.Utc ? value.ToUniversalTime() : value).Ticks, count, kind)
		{
		}

		/// <summary>
		/// Takes ownership of ptr.
		/// </summary>
		public DateTimeArray(IntPtr ptr, int count, DateTimeKind kind)
			: this(ptr, count, true, kind)
		{
		}

		public DateTimeArray(IntPtr ptr, int count, bool ownsPtr, DateTimeKind kind)
			: base(ptr, count, ownsPtr)
		{
			_kind = kind;
		}

		/// <summary>
		/// realCount may be less than Length to copy only a prefix; 0 passes the checks and copies
		/// nothing.
		/// </summary>
		public void CopyTo(DateTime[] array, int arrayIndex, int realCount)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			if (realCount > Length)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			}
			// The checked sum throws on overflow instead of wrapping below array.Length and
			// passing the check.
			if (checked(arrayIndex + realCount) > array.Length)
			{
				throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			}
			if (realCount != 0)
			{
				// While the base still holds a managed Int64 array, ticks are read from it
				// starting at ArrayIndex; otherwise native memory is walked 8 bytes at a time.
				Int64[] arr = Array as Int64[];
				int offset = ArrayIndex;
				if (arr != null)
				{
					for (int i = 0; i < realCount; i++)
					{
						array[arrayIndex + i] = new DateTime(arr[offset + i], _kind);
					}
				}
				else
				{
					IntPtr ptr = Ptr;
					for (int i = 0; i < realCount; i++)
					{
						Int64 value = Marshal.ReadInt64(ptr);
						array[arrayIndex + i] = new DateTime(value, _kind);
						ptr = (IntPtr)checked(ptr.ToInt64() + sizeof(Int64));
					}
				}
			}
		}

		/// <summary>
		/// Builds a result array of exactly realCount and fills it; a realCount above Length throws
		/// from CopyTo.
		/// </summary>
		public DateTime[] ToDateTimeArray(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			DateTime[] result = new DateTime[realCount];
			CopyTo(result, 0, realCount);
			return result;
		}

		public void CopyTo(DateTime[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, Length);
		}

		public DateTime[] ToDateTimeArray()
		{
			return ToDateTimeArray(Length);
		}

		/// <summary>
		/// Wraps the single tick value from the base ToValue with the stored kind.
		/// </summary>
		public DateTime ToDateTimeValue()
		{
			return new DateTime(ToValue(), _kind);
		}
	}
}
