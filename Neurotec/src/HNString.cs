/*
 * Wraps a native NCore string handle as a SafeHandle, which frees it with NStringFree on release
 * and turns it into a managed string on demand. ToString reads the wide-character buffer when
 * NCore uses the wide API and the string holds wide characters, and reads the narrow buffer
 * otherwise.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public sealed class HNString : SafeHandle
	{
		[DllImport("NCore")]
		private static extern void NStringFree(IntPtr hString);

		[DllImport("NCore")]
		private static extern bool NStringIsEmpty(HNString hString);

		[DllImport("NCore")]
		private static extern bool NStringIsA(HNString hString);

		[DllImport("NCore")]
		private static extern bool NStringIsW(HNString hString);

		[DllImport("NCore", SetLastError = false)]
		private static extern int NStringGetBufferA(HNString hString, out int length, out IntPtr szBuffer);

		[DllImport("NCore", SetLastError = false)]
		private static extern int NStringGetBufferW(HNString hString, out int length, out IntPtr szBuffer);

		/// <summary>
		/// Parameterless constructor lets the interop marshaller create instances for out HNString
		/// parameters; it starts at zero and owns the handle.
		/// </summary>
		private HNString()
			: base(IntPtr.Zero, true)
		{
		}

		public HNString(IntPtr handle, bool ownsHandle)
			: base(handle, ownsHandle)
		{
		}

		protected override bool ReleaseHandle()
		{
			NStringFree(handle);
			return true;
		}

		public override string ToString()
		{
			// A zero handle gives null, unlike an empty native string, which gives string.Empty.
			if (IsInvalid) return null;
			if (NStringIsEmpty(this)) return string.Empty;
			if (NCore.WCharApi && NStringIsW(this))
			{
				int length;
				IntPtr szValue;
				// The returned length is passed on so the buffer is read by count, not up to a
				// terminator.
				NResult.Check(NStringGetBufferW(this, out length, out szValue));
				return Marshal.PtrToStringUni(szValue, length);
			}
			else
			{
				int length;
				IntPtr szValue;
				NResult.Check(NStringGetBufferA(this, out length, out szValue));
				return Marshal.PtrToStringAnsi(szValue, length);
			}
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}
	}
}
