/*
 * Wraps a native string handle and turns its contents into .NET text. The buffer is read as UTF-16
 * when the wide-char API is active and the string is wide, and as ANSI otherwise. An invalid
 * handle gives null and an empty string gives empty results. Release frees through NStringFree and
 * always reports success.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Neurotec.Interop
{
	public sealed class HNString : SafeHandle
	{
		/// <summary>
		/// Shared non-owning zero handle.
		/// </summary>
		internal static readonly HNString Empty = new HNString(IntPtr.Zero, false);

		#region Native methods

		[DllImport("NCore")]
		private static extern void NStringFree(IntPtr hString);

		[DllImport("NCore")]
		private static extern bool NStringIsEmpty(HNString hString);

		[DllImport("NCore")]
		private static extern bool NStringIsA(HNString hString);

		[DllImport("NCore")]
		private static extern bool NStringIsW(HNString hString);

		[DllImport("NCore")]
		private static extern int NStringGetBufferA(HNString hString, out int length, out IntPtr szBuffer);

		[DllImport("NCore")]
		private static extern int NStringGetBufferW(HNString hString, out int length, out IntPtr szBuffer);

		[DllImport("NCore")]
		private static extern int NStringClone(HNString hString, out HNString hResultString);

		[DllImport("NCore")]
		private static extern int NStringClone(HNString hString, out IntPtr hResultString);

		#endregion

		/// <summary>
		/// Parameterless constructor the marshaler needs for the out HNString clone results.
		/// </summary>
		private HNString()
			: base(IntPtr.Zero, true)
		{
		}

		public HNString(IntPtr handle, bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle)
		{
			SetHandle(handle);
		}

		protected override bool ReleaseHandle()
		{
			// NStringFree returns nothing, so release is always reported as successful.
			NStringFree(handle);
			return true;
		}

		internal HNString Duplicate()
		{
			HNString result;
			NResult.Check(NStringClone(this, out result));
			return result;
		}

		internal IntPtr DangerousDuplicate()
		{
			IntPtr result;
			NResult.Check(NStringClone(this, out result));
			return result;
		}

		public override string ToString()
		{
			if (IsInvalid)
			{
				return null;
			}
			if (NStringIsEmpty(this))
			{
				return String.Empty;
			}
			int length;
			IntPtr szBuffer;
			if (NTypes.WCharApi && NStringIsW(this))
			{
				NResult.Check(NStringGetBufferW(this, out length, out szBuffer));
				// length counts UTF-16 characters here.
				return Marshal.PtrToStringUni(szBuffer, length);
			}
			else
			{
				NResult.Check(NStringGetBufferA(this, out length, out szBuffer));
				return Marshal.PtrToStringAnsi(szBuffer, length);
			}
		}

		public char[] ToCharArray()
		{
			if (IsInvalid)
			{
				return null;
			}
			if (NStringIsEmpty(this))
			{
				return new char[0];
			}
			int length;
			IntPtr szBuffer;
			char[] result;
			if (NTypes.WCharApi && NStringIsW(this))
			{
				NResult.Check(NStringGetBufferW(this, out length, out szBuffer));
				result = new char[length];
				Marshal.Copy(szBuffer, result, 0, length);
				return result;
			}
			NResult.Check(NStringGetBufferA(this, out length, out szBuffer));
			// The ANSI buffer is copied as raw bytes and decoded with the system default encoding,
			// so the char count can differ from the byte length.
			byte[] temp = new byte[length];
			Marshal.Copy(szBuffer, temp, 0, length);
			return Encoding.Default.GetChars(temp);
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}
	}
}
