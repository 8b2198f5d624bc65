using System;
using System.Runtime.InteropServices;

namespace Neurotec.SmartCards.Interop
{
	/// <summary>
	/// Resource manager context handle (PC/SC SCARDCONTEXT); releasing it releases the context.
	/// Empty stands for "no context" and is never released.
	/// </summary>
	public sealed class HSCardContext : SafeHandle
	{
		public static readonly HSCardContext Empty = new HSCardContext(IntPtr.Zero, false);

		public HSCardContext(IntPtr handle, bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle)
		{
			SetHandle(handle);
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		protected override bool ReleaseHandle()
		{
			return SCardApi.ReleaseContext(handle);
		}
	}
}
