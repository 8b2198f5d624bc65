using System;
using System.Runtime.InteropServices;

namespace Neurotec.SmartCards.Interop
{
	/// <summary>
	/// Card connection handle (PC/SC SCARDHANDLE). Releasing it disconnects with the disposition
	/// given to Dispose(SCardAction), or resets the card when none was given.
	/// </summary>
	public sealed class HSCard : SafeHandle
	{
		private SCardAction _disposition = SCardAction.Reset;

		public HSCard(IntPtr handle, bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle)
		{
			SetHandle(handle);
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		public void Dispose(SCardAction disposition)
		{
			_disposition = disposition;
			Dispose();
		}

		protected override bool ReleaseHandle()
		{
			return SCardApi.Disconnect(handle, _disposition);
		}
	}
}
