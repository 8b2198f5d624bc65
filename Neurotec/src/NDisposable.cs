using System;

namespace Neurotec
{
	/// <summary>
	/// Base of the disposable wrappers. Dispose runs Dispose(true) once and only then marks the
	/// object disposed, so a subclass may still call Check inside its Dispose(bool); the finalizer
	/// runs Dispose(false).
	/// </summary>
	public abstract class NDisposable : IDisposable
	{
		private bool _isDisposed;

		~NDisposable()
		{
			Dispose(false);
		}

		protected abstract void Dispose(bool disposing);

		public virtual void Dispose()
		{
			if (!_isDisposed && !IsOwned)
			{
				Dispose(true);
				_isDisposed = true;
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Throws ObjectDisposedException once the object is disposed.
		/// </summary>
		protected void Check()
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException(GetType().FullName);
			}
		}

		/// <summary>
		/// True while another object (a collection or a manager) owns this one: Dispose leaves it alone.
		/// </summary>
		protected virtual bool IsOwned
		{
			get { return false; }
		}

		public virtual bool IsDisposed
		{
			get { return _isDisposed; }
		}
	}
}
