/*
 * Wraps a native callback handle as a SafeHandle; a zero handle is invalid. Release calls
 * NCallbackFree and reports whether the result code succeeded. Duplicate clones through
 * NCallbackClone, either into an owning wrapper or into a raw pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class HNCallback : SafeHandle
	{
		/// <summary>
		/// Shared non-owning zero handle.
		/// </summary>
		internal static readonly HNCallback Empty = new HNCallback(IntPtr.Zero, false);

		#region Native methods

		[DllImport("NCore")]
		private static extern int NCallbackFree(IntPtr hCallback);

		[DllImport("NCore")]
		private static extern int NCallbackClone(HNCallback hCallback, out HNCallback hResultCallback);

		[DllImport("NCore")]
		private static extern int NCallbackClone(HNCallback hCallback, out IntPtr hResultCallback);

		#endregion

		/// <summary>
		/// Parameterless constructor the interop marshaler needs to build the out HNCallback
		/// results.
		/// </summary>
		private HNCallback()
			: base(IntPtr.Zero, true)
		{
		}

		public HNCallback(IntPtr handle, bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle)
		{
			SetHandle(handle);
		}

		protected override bool ReleaseHandle()
		{
			return NResult.IsSucceeded(NCallbackFree(handle));
		}

		internal HNCallback Duplicate()
		{
			HNCallback result;
			NResult.Check(NCallbackClone(this, out result));
			return result;
		}

		internal IntPtr DangerousDuplicate()
		{
			IntPtr result;
			NResult.Check(NCallbackClone(this, out result));
			return result;
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}
	}
}
