/*
 * Turns a managed string or char array into a native string handle for NCore calls, and releases
 * what it allocated on Dispose. With NTypes.WCharApi set, a string is pinned and wrapped over a
 * separately allocated header, while a char array goes to NStringCreateFromStrOrCharsW. Otherwise
 * both are converted through NEncodingGetStringN. A null input gives a zero handle that is not
 * owned.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Text;

namespace Neurotec.Interop
{
	public sealed class NStringWrapper : NDisposable
	{
		/// <summary>
		/// Header buffer size passed to NStringCreateWrapperW: 24 bytes on a 32-bit process, 32
		/// bytes on a 64-bit one.
		/// </summary>
		private static readonly int HeaderSize = IntPtr.Size == 4 ? 6 * sizeof(int) : 4 * sizeof(long);

		private IntPtr _pHeader;

		private GCHandle _valueHandle;

		private readonly HNString _hValue;

		[DllImport("NCore", CharSet = CharSet.Unicode)]
		private static extern int NStringCreateWrapperW(IntPtr szValue, int length, IntPtr pStringHeader, out HNString hString);

		[DllImport("NCore", CharSet = CharSet.Unicode)]
		private static extern int NStringCreateFromStrOrCharsW([In] char[] value, int length, out HNString hString);

		[DllImport("NCore", CharSet = CharSet.Unicode)]
		private static extern int NEncodingGetStringN(NEncoding encoding, string data, UIntPtr dataSize, out HNString hValue);

		[DllImport("NCore", CharSet = CharSet.Unicode)]
		private static extern int NEncodingGetStringN(NEncoding encoding, [In] char[] data, UIntPtr dataSize, out HNString hValue);

		public NStringWrapper(string value)
		{
			if (value == null)
			{
				_hValue = new HNString(IntPtr.Zero, false);
			}
			else if (NTypes.WCharApi)
			{
				// _hValue is built over the pin and _pHeader, so both must live as long as it does
				// and are freed only in Dispose.
				_valueHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
				_pHeader = NCore.Alloc(HeaderSize);
				NResult.Check(NStringCreateWrapperW(_valueHandle.AddrOfPinnedObject(), value.Length, _pHeader, out _hValue));
			}
			else
			{
				// dataSize is in bytes, two per UTF-16 char, so "abc" passes 6.
				NResult.Check(NEncodingGetStringN(NTypes.StringEncoding, value, (UIntPtr)checked((ulong)value.Length * 2uL), out _hValue));
			}
		}


		public NStringWrapper(char[] value)
		{
			if (value == null)
			{
				_hValue = new HNString(IntPtr.Zero, false);
			}
			else if (NTypes.WCharApi)
			{
				NResult.Check(NStringCreateFromStrOrCharsW(value, value.Length, out _hValue));
			}
			else
			{
				NResult.Check(NEncodingGetStringN(NTypes.StringEncoding, value, (UIntPtr)checked((ulong)value.Length * 2uL), out _hValue));
			}
		}


		protected override void Dispose(bool disposing)
		{
			// The handle is disposed before the header and the pin it was built over are freed.
			_hValue.Dispose();
			if (_pHeader != IntPtr.Zero)
			{
				NCore.Free(_pHeader);
				_pHeader = IntPtr.Zero;
			}
			if (_valueHandle.IsAllocated)
			{
				_valueHandle.Free();
			}
		}

		public HNString Handle
		{
			get
			{
				return _hValue;
			}
		}

		/// <summary>
		/// Same as Handle.
		/// </summary>
		public HNString Value
		{
			get
			{
				return _hValue;
			}
		}

		public static implicit operator HNString(NStringWrapper value)
		{
			return value._hValue;
		}
	}
}
