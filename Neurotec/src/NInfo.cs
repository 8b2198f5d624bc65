/*
 * Base for disposable info holders: disposal frees the data through DisposeData only when it is
 * owned, and always calls ResetData afterwards.
 */
using System;

namespace Neurotec
{
	public abstract class NInfo : NDisposable
	{
		private readonly Boolean _ownsData;

		protected abstract void DisposeData();

		protected abstract void ResetData();

		protected NInfo(Boolean ownsData)
		{
			_ownsData = ownsData;
		}

		protected override void Dispose(Boolean disposing)
		{
			if (_ownsData)
			{
				DisposeData();
			}
			ResetData();
		}
	}
}
