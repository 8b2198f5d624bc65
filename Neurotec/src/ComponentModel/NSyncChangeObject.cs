/*
 * Brackets a change on a shared object by holding that object's monitor from OnChanging until
 * OnChanged, while an inner lock guards the flag. Dispose with disposing true calls OnChanged,
 * which releases a monitor that is still held.
 */
using System;
using System.Threading;

namespace Neurotec.ComponentModel
{
	public class NSyncChangeObject : NDisposable
	{
		private readonly object _lockObject = new object();
		private object _syncObject;
		private bool _isChanging;

		public NSyncChangeObject(object syncObject)
		{
			if (syncObject == null)
				throw new ArgumentNullException("syncObject");
			_syncObject = syncObject;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				OnChanged();
			}
			_syncObject = null;
		}

		public override void Dispose()
		{
			lock (_lockObject)
			{
				base.Dispose();
			}
		}

		public void OnChanging()
		{
			lock (_lockObject)
			{
				Check();
				// A second OnChanging before OnChanged throws instead of waiting, even when it
				// comes from another thread.
				if (_isChanging)
				{
					throw new InvalidOperationException("Already changing");
				}
				// OnChanged must later run on this same thread, because Monitor.Exit releases only
				// a lock that the caller owns.
				Monitor.Enter(_syncObject);
				_isChanging = true;
			}
		}

		public void OnChanged()
		{
			lock (_lockObject)
			{
				Check();
				if (_isChanging)
				{
					_isChanging = false;
					Monitor.Exit(_syncObject);
				}
			}
		}

		public bool IsChanging
		{
			get
			{
				lock (_lockObject)
				{
					Check();
					return _isChanging;
				}
			}
		}
	}
}
