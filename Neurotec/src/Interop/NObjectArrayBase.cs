using System;

namespace Neurotec.Interop
{
	/// <summary>
	/// Base for arrays of native object handles; each element is pointer-sized, and the array may
	/// own the buffer, the handles in it, both or neither.
	/// </summary>
	public abstract class NObjectArrayBase<T> : NativeArray<T> where T : class
	{
		protected readonly bool _ownsHandles;

		public NObjectArrayBase(int count, bool ownsHandles)
			: base(count, IntPtr.Size)
		{
			// With zero elements no memory is allocated, so _ptr keeps whatever the base set.
			if (count != 0)
			{
				_ptr = NCore.CAlloc(NativeSize);
				_ownsPtr = true;
			}
			_ownsHandles = ownsHandles;
		}

		public NObjectArrayBase(IntPtr ptr, int count, bool ownsPtr, bool ownsHandles)
			: base(ptr, count, ownsPtr, IntPtr.Size)
		{
			_ownsHandles = ownsHandles;
		}

		protected override sealed void Dispose(bool disposing)
		{
			if (_ownsHandles)
			{
				// Handles are released before base disposal, which may free the buffer they are
				// read from.
				NObject.UnrefElements(_ptr, base.Length);
			}
			base.Dispose(disposing);
		}

		public new T[] ToArray(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			T[] array = new T[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}
	}
}
