using System;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Managed base of the collections that belong to a native object. It keeps the owner, whose
	/// handle every native call of a derived collection takes, and gives derived collections the
	/// handle helpers of NObject.
	/// </summary>
	public abstract class NObjectPartBase
	{
		protected readonly NObject _owner;

		protected NObjectPartBase(NObject owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// The owner as a plain object; collections keep it alive with GC.KeepAlive until a native
		/// call on its handle has returned.
		/// </summary>
		protected virtual object PlainOwner
		{
			get { return _owner; }
		}

		protected NObject Owner
		{
			get { return _owner; }
		}

		protected static HNObject ToHandle(NObject obj)
		{
			return NObject.ToHandle(obj);
		}

		protected static T FromHandle<T>(HNObject handle, bool cache) where T : NObject
		{
			return NObject.FromHandle<T>(handle, cache);
		}

		protected static T FromHandle<T>(HNObject handle, bool cache, object owner) where T : NObject
		{
			return NObject.FromHandle<T>(handle, cache, owner);
		}

		protected static void UnrefArray(IntPtr arhValues, int count)
		{
			NObject.UnrefArray(arhValues, count);
		}
	}
}
