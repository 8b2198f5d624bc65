/*
 * Wraps a reference-counted native object handle and keeps a shared map from raw handles to weak
 * references of managed NObject wrappers. FromHandle resolves a wrapper in three steps, checking
 * the type each time. It tries the handle's own weak reference first, then the map under its lock
 * when caching is asked for, and only then builds a new wrapper through the registry entry for the
 * native type. ReleaseHandle removes the map entry only if it still belongs to this handle, then
 * drops the native reference if one is owned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Neurotec.Interop
{
	public sealed class HNObject : SafeHandle
	{
		/// <summary>
		/// Guarded by locking on the dictionary itself.
		/// </summary>
		internal static readonly Dictionary<IntPtr, WeakReference> _objectMap = new Dictionary<IntPtr, WeakReference>();
		internal static readonly HNObject Empty = new HNObject(IntPtr.Zero, false);

		/// <summary>
		/// A new zero handle that owns nothing, to start an out variable from.
		/// </summary>
		public static HNObject Zero
		{
			// Each read makes a new instance.
			get { return new HNObject(IntPtr.Zero, false); }
		}

		#region Native methods

		[DllImport("NCore")]
		private static extern int NObjectRef(HNObject hObject);

		[DllImport("NCore")]
		private static extern int NObjectRef(IntPtr hObject);

		[DllImport("NCore")]
		private static extern int NObjectUnref(IntPtr hObject);

		[DllImport("NCore")]
		private static extern int NObjectGetType(HNObject hObject, out HNObject hValue);

		#endregion

		#region Helper methods

		/// <summary>
		/// Returns null for a zero handle; throws InvalidCastException when a wrapper found or
		/// built is not an instance of type.
		/// </summary>
		internal static NObject FromHandle(HNObject handle, bool cache, Type type)
		{
			if (handle == null)
			{
				throw new ArgumentNullException("handle");
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			if (handle.IsInvalid)
			{
				return null;
			}

			NObject result = null;
			if (handle._obj != null)
			{
				result = (NObject)handle._obj.Target;
				if (result != null && !NTypeMap.IsInstance(type, result))
				{
					throw new InvalidCastException();
				}
			}

			if (result == null)
			{
				// lockTaken makes sure Monitor.Exit runs only if the lock was entered.
				bool lockTaken = false;
				try
				{
					if (cache)
					{
						Monitor.Enter(_objectMap);
						lockTaken = true;
						WeakReference wr;
						if (_objectMap.TryGetValue(handle.handle, out wr))
						{
							result = (NObject)wr.Target;
							if (result != null && !NTypeMap.IsInstance(type, result))
							{
								throw new InvalidCastException();
							}
						}
					}
					if (result == null)
					{
						HNObject hType;
						NResult.Check(NObjectGetType(handle, out hType));
						try
						{
							NObjectReg reg = NTypeMap.Get(hType, type) as NObjectReg;
							if (reg == null)
							{
								throw new InvalidOperationException("No types are registered yet for the specified handle type");
							}
							result = reg.FromHandle(handle);
							if (!NTypeMap.IsInstance(type, result))
							{
								throw new InvalidCastException();
							}
							// A new wrapper needs an owned reference: a borrowed handle takes one
							// with NObjectRef and is then flagged as owning it.
							if ((handle._state & State.OwnsHandle) != State.OwnsHandle)
							{
								NResult.Check(NObjectRef(handle.handle));
								handle._state |= State.OwnsHandle;
							}
							if (cache)
							{
								// The map entry is the handle's own weak reference, so
								// ReleaseHandle can later match it by identity.
								_objectMap[handle.handle] = handle._obj;
								handle._state |= State.Registered;
							}
						}
						finally
						{
							// The type handle from NObjectGetType is released whether or not the
							// lookup succeeds.
							hType.Dispose();
						}
					}
					else
					{
						// A wrapper already exists, so any reference this handle owned is dropped
						// and the flag cleared; its later release then unrefs nothing.
						if ((handle._state & State.OwnsHandle) == State.OwnsHandle)
						{
							NResult.Check(NObjectUnref(handle.handle));
							handle._state &= ~State.OwnsHandle;
						}
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(_objectMap);
					}
				}
			}

			return result;
		}

		#endregion

		#region HNObject

		/// <summary>
		/// OwnsHandle means release must unref, NativeAllocated means release has not yet run, and
		/// Registered means a map entry may exist.
		/// </summary>
		[Flags]
		private enum State
		{
			None = 0x00,
			OwnsHandle = 0x01,
			NativeAllocated = 0x02,
			Registered = 0x04
		}
		private State _state;
		private WeakReference _obj;

		/// <summary>
		/// Used by the marshaler for out results, which arrive already owning their reference.
		/// </summary>
		private HNObject()
			: base(IntPtr.Zero, true)
		{
			_state = State.OwnsHandle | State.NativeAllocated;
		}

		/// <summary>
		/// The base always owns, so ReleaseHandle always runs; whether it unrefs is decided by
		/// _state.
		/// </summary>
		public HNObject(IntPtr handle, bool ownsHandle)
			: base(IntPtr.Zero, true)
		{
			SetHandle(handle);
			_state = ownsHandle ? State.OwnsHandle | State.NativeAllocated : State.NativeAllocated;
		}

		/// <summary>
		/// Adds a native reference, then wraps it as owning; if the wrapper cannot be built, the
		/// reference is dropped again before rethrowing.
		/// </summary>
		internal HNObject Duplicate()
		{
			NResult.Check(NObjectRef(this));
			try
			{
				return new HNObject(handle, true);
			}
			catch
			{
				NResult.Check(NObjectUnref(handle));
				throw;
			}
		}

		internal bool IsRegistered
		{
			get { return (_state & State.Registered) == State.Registered; }
		}

		internal WeakReference Obj
		{
			get { return _obj; }
			set { _obj = value; }
		}

		protected override bool ReleaseHandle()
		{
			if (IsRegistered)
			{
				lock (_objectMap)
				{
					_state &= ~State.Registered;
					WeakReference wr;
					// The entry is removed only if it is this handle's weak reference, so an entry
					// added by another HNObject for the same raw value stays.
					if (_objectMap.TryGetValue(handle, out wr))
					{
						if (wr == _obj)
						{
							_objectMap.Remove(handle);
						}
					}
				}
			}
			_obj = null;

			if ((_state & State.NativeAllocated) == State.NativeAllocated)
			{
				// Cleared before the unref, so a native reference is released at most once.
				_state &= ~State.NativeAllocated;
				if (handle != IntPtr.Zero && (_state & State.OwnsHandle) == State.OwnsHandle)
				{
					return NResult.IsSucceeded(NObjectUnref(handle));
				}
			}
			return true;
		}

		public override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		#endregion
	}
}
