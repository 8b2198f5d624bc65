/*
 * Reads the owner's struct values by index through a native get delegate on each access, and
 * copies all of them at once through getAll in CopyTo, keeping the owner alive across each native
 * call.
 */
using System;
using System.Collections.Generic;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NStructReadOnlyCollection<T> : NSimpleReadOnlyCollection<T> where T : struct
	{
		protected delegate int GetAllDelegate(IntPtr handle, IntPtr arValues, int valueLength);
		protected delegate int GetDelegate(IntPtr handle, int index, out T value);

		private GetDelegate get;
		private GetAllDelegate getAll;

		protected NStructReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, GetAllDelegate getAll)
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
			// The target must hold Count values from arrayIndex: Count 5, arrayIndex 3 and a
			// length-7 array give 8 > 7 and throw.
			int valueCount = Count;
			if (arrayIndex + valueCount > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			// getAll writes straight into the array region wrapped by the NBuffer; the checked
			// result is compared to Count and any other number throws.
			using (NBuffer buffer = new NBuffer(array, arrayIndex, (valueCount)))
			{
				if (NResult.Check(getAll(Owner.Handle, buffer.Ptr, buffer.Count)) != (valueCount))
				{
					throw new Exception("Unexpected returned count");
				}
				GC.KeepAlive(Owner);
			}
		}

		#endregion
	}
}
