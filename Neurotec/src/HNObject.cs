/*
 * Wraps a native NCore object handle as a SafeHandle and ties its lifetime to the native object's
 * disposal. On construction it registers a disposed callback. If the native side disposes the
 * object first, that callback marks it disposed and closes the wrapper. ReleaseHandle frees the
 * object when owned, or else removes the callback, then waits until pDisposedCallback clears
 * before freeing the delegate's GCHandle. Both paths lock on the instance and check
 * nativeDisposed, so the native teardown step runs once.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Neurotec
{
	public sealed class HNObject : SafeHandle
	{
		bool ownsHandle;
		volatile bool nativeDisposed;
		/// <summary>
		/// Keeps the callback delegate alive so the function pointer given to NCore stays callable;
		/// it is freed only after pDisposedCallback is zero.
		/// </summary>
		GCHandle hDisposedCallback;
		/// <summary>
		/// Nonzero while the callback is registered; volatile because ReleaseHandle polls it
		/// outside the lock.
		/// </summary>
		volatile IntPtr pDisposedCallback;

		[DllImport("NCore", EntryPoint = "NObjectFree")]
		static extern bool NObjectFree(IntPtr hObject);

		[DllImport("NCore", EntryPoint = "NObjectAddDisposedCallback")]
		static extern int NObjectAddDisposedCallback(IntPtr hObject, IntPtr pCallback, IntPtr pParam);

		[DllImport("NCore", EntryPoint = "NObjectRemoveDisposedCallback")]
		static extern int NObjectRemoveDisposedCallback(IntPtr hObject, IntPtr pCallback, IntPtr pParam);

		HNObject()
			: base(IntPtr.Zero, true)
		{
			this.ownsHandle = true;
			// A zero handle makes IsInvalid true, and nativeDisposed blocks any native call.
			this.nativeDisposed = true;
		}

		public HNObject(IntPtr handle, bool ownsHandle)
			: base(IntPtr.Zero, true)
		{
			this.SetHandle(handle);
			this.ownsHandle = ownsHandle;
			this.Subscribe();
		}

		void OnDisposed(IntPtr hObject, IntPtr pParam)
		{
			bool wasLocked = false;
			try
			{
				Monitor.Enter(this, ref wasLocked);
				this.pDisposedCallback = IntPtr.Zero;
				if (!this.nativeDisposed)
				{
					this.nativeDisposed = true;
					this.Close();
				}
			}
			finally
			{
				if (wasLocked) Monitor.Exit(this);
			}
		}

		internal void Subscribe()
		{
			bool wasLocked = false;
			try
			{
				Monitor.Enter(this, ref wasLocked);
				if (this.pDisposedCallback == IntPtr.Zero)
				{
					NObject.NObjectCallback callback = this.OnDisposed;
					GCHandle handle = GCHandle.Alloc(callback, GCHandleType.Normal);
					try
					{
						IntPtr pDelegate = Marshal.GetFunctionPointerForDelegate(callback);
						// The pointer is stored only when registration succeeds, but the GCHandle
						// is kept in both cases.
						if (NResult.Check(NObjectAddDisposedCallback(this.handle, pDelegate, IntPtr.Zero)) >= 0)
						{
							this.pDisposedCallback = pDelegate;
						}
						this.hDisposedCallback = handle;
					}
					catch
					{
						handle.Free();
						throw;
					}
				}
			}
			finally
			{
				if (wasLocked) Monitor.Exit(this);
			}
		}

		internal void ClaimHandle()
		{
			// Ownership can move from false to true only once.
			if (ownsHandle) throw new InvalidOperationException("handle is already claimed");
			ownsHandle = true;
		}

		protected override bool ReleaseHandle()
		{
			bool wasLocked = false;
			try
			{
				Monitor.Enter(this, ref wasLocked);
				if (!this.nativeDisposed)
				{
					this.nativeDisposed = true;
					// A callback that is still registered must be removed or waited for before its
					// delegate can be freed.
					bool shouldWait = this.pDisposedCallback != IntPtr.Zero;
					if (this.ownsHandle)
					{
						if (NObjectFree(handle))
						{
							shouldWait = false;
						}
					}
					if (shouldWait)
					{
						if (NObjectRemoveDisposedCallback(handle, pDisposedCallback, IntPtr.Zero) > 0)
						{
							this.pDisposedCallback = IntPtr.Zero;
						}
					}
				}
			}
			finally
			{
				if (wasLocked) Monitor.Exit(this);
			}
			// Spins outside the lock so OnDisposed, which takes the same lock, can run and clear
			// the pointer.
			while (pDisposedCallback != IntPtr.Zero)
			{
				Thread.Sleep(0);
			}
			hDisposedCallback.Free();
			return true;
		}

		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}
	}
}
