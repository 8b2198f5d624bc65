/*
 * Builds a native string handle from a managed string for NCore calls. With the wide API the
 * native side is handed pinned addresses of the characters and of a zeroed header; otherwise the
 * text is converted through NCore.StringEncoding. Dispose releases the handle, then frees
 * whichever pins exist.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Neurotec
{
	public sealed class NStringWrapper : NDisposable
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct NStringHeader
		{
			public IntPtr data1;
			public IntPtr data2;
			public int data3;
			public int data4;
			public int data5;
			public int data6;
		}

		[DllImport("NCore")]
		private static extern int NStringCreateWrapperW(
			[In] IntPtr szValue, int length, [In] IntPtr pStringHeader, out HNString hString);


		[DllImport("NCore", CharSet = CharSet.Unicode, SetLastError = false)]
		private static extern int NEncodingGetStringN(Neurotec.Text.NEncoding encoding, string data, UIntPtr dataSize, out HNString hValue);

		private GCHandle headerHandle;
		private GCHandle valueHandle;
		private HNString hValue;

		public NStringWrapper(string value)
		{
			if (value == null)
			{
				// A null input gives a zero, non-owning handle, whose ToString returns null.
				hValue = new HNString(IntPtr.Zero, false);
			}
			else if (NCore.WCharApi)
			{
				// Pinning keeps both addresses passed below fixed until Dispose frees them.
				valueHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
				headerHandle = GCHandle.Alloc(new NStringHeader(), GCHandleType.Pinned);
				NResult.Check(NStringCreateWrapperW(valueHandle.AddrOfPinnedObject(), value.Length, headerHandle.AddrOfPinnedObject(), out hValue));
			}
			else
			{
				// The size is in bytes, so 5 characters give 10.
				NResult.Check(NEncodingGetStringN(NCore.StringEncoding, value, new UIntPtr((uint)value.Length * sizeof(char)), out hValue));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				hValue.Dispose();
			}
			if (headerHandle.IsAllocated)
			{
				headerHandle.Free();
			}
			if (valueHandle.IsAllocated)
			{
				valueHandle.Free();
			}
		}

		public HNString Handle
		{
			get { return hValue; }
		}

		public static implicit operator HNString(NStringWrapper value)
		{
			return value.hValue;
		}
	}
}
