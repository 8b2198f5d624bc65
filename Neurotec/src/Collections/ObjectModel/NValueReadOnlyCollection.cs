/*
 * Reads values one at a time through get and in bulk through getAll. CopyTo picks its route by
 * whether NCore.GetNativeType reports T itself as its native type; the returned count must equal
 * Count on either route.
 */
using System;
using System.Collections.Generic;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NValueReadOnlyCollection<T> : NSimpleReadOnlyCollection<T> where T : struct
	{
		protected delegate int GetAllDelegate(IntPtr handle, IntPtr arValues, int valueLength);
		protected delegate int GetDelegate(IntPtr handle, int index, out T value);

		private GetDelegate get;
		private GetAllDelegate getAll;

		protected NValueReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, GetAllDelegate getAll)
			: base(owner, getCount)
		{
			if (get == null) throw new ArgumentNullException("get");
			if (getAll == null) throw new ArgumentNullException("getAll");
			this.get = get;
			this.getAll = getAll;
		}

		protected sealed override T GetInternal(int index)
		{
			T value;
			NResult.Check(get(Owner.Handle, index, out value));
			GC.KeepAlive(Owner);
			return value;
		}

		#region ICollection<T>

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			int valueCount = Count;
			// arrayIndex plus Count must fit in the array, or nothing is copied.
			if (arrayIndex + valueCount > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			if (NCore.GetNativeType(typeof(T)) == typeof(T))
			{
				// When T is its own native type, getAll writes straight into the array region
				// wrapped by the NBuffer.
				using (NBuffer buffer = new NBuffer(array, arrayIndex, (valueCount)))
				{
					if (NResult.Check(getAll(Owner.Handle, buffer.Ptr, buffer.Count)) != (valueCount))
					{
						throw new Exception("Unexpected returned count");
					}
					GC.KeepAlive(Owner);
				}
			}
			else
			{
				// Otherwise the values go into a separate buffer of Count elements made for
				// typeof(T), and only after the returned count is checked does buffer.CopyTo move
				// them into the array starting at arrayIndex.
				using (NBuffer buffer = new NBuffer(typeof(T), (valueCount)))
				{
					if (NResult.Check(getAll(Owner.Handle, buffer.Ptr, buffer.Count)) != valueCount)
					{
						throw new Exception("Unexpected returned count");
					}
					GC.KeepAlive(Owner);
					buffer.CopyTo(array, arrayIndex);
				}
			}
		}

		#endregion
	}
}
