/*
 * Compares objects for hash-based collections: two INObject wrappers are equal when their safe
 * handles hold the same native handle, and any other objects fall back to object.Equals and
 * GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Neurotec.Collections
{
	internal sealed class NComparer : IEqualityComparer<object>, IEqualityComparer
	{
		public bool Equals(object x, object y)
		{
			INObject xNObject = x as INObject;
			INObject yNObject = y as INObject;
			// Both sides must be INObject, so a wrapper compared with any other value falls
			// through to object.Equals.
			if (xNObject != null && yNObject != null)
			{
				return xNObject.SafeHandle.DangerousGetHandle() == yNObject.SafeHandle.DangerousGetHandle();
			}
			return object.Equals(x, y);
		}

		public int GetHashCode(object obj)
		{
			INObject objNObject = obj as INObject;
			if (objNObject != null)
			{
				return objNObject.SafeHandle.DangerousGetHandle().GetHashCode();
			}
			return obj.GetHashCode();
		}
	}
}
