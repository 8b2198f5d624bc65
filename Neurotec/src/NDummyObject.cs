/*
 * Wraps a handle as an NObject bound to a non-null source; detaching drops the source and disposes
 * the wrapper.
 */
using System;

namespace Neurotec
{
	internal sealed class NDummyObject : NObject
	{
		private NObject source;

		public NDummyObject(IntPtr handle, NObject source) : base(new Interop.HNObject(handle, false))
		{
			if (source == null)
				throw new ArgumentNullException("source");
			this.source = source;
		}

		internal NObject GetSource()
		{
			return source;
		}

		internal void DetachFromSource()
		{
			if (source != null)
			{
				// Cleared first, so repeated calls skip Dispose.
				source = null;
				Dispose();
			}
		}
	}
}
