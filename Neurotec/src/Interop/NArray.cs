using System;
using System.Linq;

namespace Neurotec.Interop
{
	/// <summary>
	/// Base class for working with native arrays from .NET.
	/// </summary>
	///
	/// <seealso cref="Neurotec.NDisposable" />
	public abstract class NArray : NDisposable
	{
		/// <summary>
		/// The array size in native memory.
		/// </summary>
		private readonly UIntPtr _size;

		/// <summary>
		/// The array length.
		/// </summary>
		private readonly int _length;

		/// <summary>
		/// The pointer to array in native memory.
		/// </summary>
		protected IntPtr _ptr;

		/// <summary>
		/// If pointer specified does not own array, future changes int underlying array will be visible.
		/// </summary>
		protected bool _ownsPtr;

		/// <summary>
		/// The array element size in native memory.
		/// </summary>
		protected readonly int _elementSize;

		/// <summary>
		/// Initializes a new instance of the <see cref="NArray"/> class.
		/// </summary>
		///
		/// <param name="count">
		/// Length of the new array.
		/// </param>
		/// <param name="elementSize">
		/// Size of array element in native memory.
		/// </param>
		public NArray(int count, int elementSize)
			: this(IntPtr.Zero, count, false, elementSize)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NArray"/> class.
		/// </summary>
		///
		/// <param name="ptr">
		/// Pointer to array in native memory.
		/// </param>
		/// <param name="count">
		/// Length of the <c>ptr</c> array.
		/// </param>
		/// <param name="ownsPtr">
		/// If pointer specified does not own array, future changes int underlying array will be visible.
		/// </param>
		/// <param name="elementSize">
		/// Size of array element in native memory.
		/// </param>
		public NArray(IntPtr ptr, int count, bool ownsPtr, int elementSize)
		{
			_ptr = ptr;
			// The byte size is computed in 64 bits and checked, so a huge count times element size
			// throws OverflowException instead of wrapping; for example 4-byte elements and count
			// 10 give 40. A negative count or element size also throws here, because the negative
			// product cannot convert to ulong under checked.
			_size = (UIntPtr)checked((ulong)((long)elementSize * count));
			_length = count;
			_ownsPtr = ownsPtr;
			_elementSize = elementSize;
		}

		/// <summary>
		/// Releases unmanaged resources used by this instance and, optionally, releases the managed resources also.
		/// </summary>
		///
		/// <param name='disposing'>
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// Only a pointer this instance owns is freed; borrowed pointers and pinned managed
			// data are left alone.
			if (_ownsPtr)
			{
				NCore.Free(_ptr);
			}
		}

		/// <summary>
		/// Copies data from native array to new .NET array with given length.
		/// </summary>
		///
		/// <param name="realCount">
		/// Count of elements to be copied.
		/// </param>
		///
		/// <returns>
		/// New .NET array with data copied from native array.
		/// </returns>
		public Array ToArray(int realCount)
		{
			// Dispatches to the typed override so callers on the non-generic base still get a
			// correctly typed array.
			return ToArrayInternal(realCount);
		}

		/// <summary>
		/// Converts this instance to a NETvalue.
		/// </summary>
		///
		/// <returns>
		/// NETvalue converted from this instance.
		/// </returns>
		public object ToValue()
		{
			return ToValueInternal();
		}

		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to start copying at.
		/// </param>
		public void CopyTo(Array array, int arrayIndex)
		{
			// Copies the whole array; bounds and type checks are left to the three-argument
			// overload.
			CopyTo(array, arrayIndex, _length);
		}

		/// <summary>
		/// Copies data from native array to .NET array with same length as native array.
		/// </summary>
		///
		/// <returns>
		/// .NET array containing data from native array.
		/// </returns>
		public Array ToArray()
		{
			// The result has Length elements.
			return ToArray(_length);
		}

		/// <summary>
		/// Gets pointer to native array.
		/// </summary>
		///
		/// <value>
		/// Pointer to native array.
		/// </value>
		public IntPtr Ptr
		{
			get
			{
				// Every accessor calls Check first, so reading a member after disposal goes
				// through the same guard.
				Check();
				return _ptr;
			}
		}

		/// <summary>
		/// Gets the size of this instance in native memory.
		/// </summary>
		///
		/// <value>
		/// The size.
		/// </value>
		public int Size
		{
			get
			{
				Check();
				// Throws OverflowException when the byte size does not fit in an int; LongSize and
				// NativeSize give the wider value.
				return checked((int)(uint)_size);
			}
		}

		/// <summary>
		/// Gets the size of this instance in native memory.
		/// </summary>
		///
		/// <value>
		/// The size.
		/// </value>
		public long LongSize
		{
			get
			{
				Check();
				// The checked cast throws if the size exceeds long.MaxValue, which only an
				// unsigned native size can reach.
				return checked((long)(ulong)_size);
			}
		}

		/// <summary>
		/// Gets the native size of this instance in native memory.
		/// </summary>
		///
		/// <value>
		/// The native size.
		/// </value>
		public UIntPtr NativeSize
		{
			get
			{
				Check();
				return _size;
			}
		}

		/// <summary>
		/// Gets the length of this instance.
		/// </summary>
		///
		/// <value>
		/// The length.
		/// </value>
		public int Length
		{
			get
			{
				Check();
				return _length;
			}
		}

		#region Abstract methods

		/// <summary>
		/// Copies data from native array to new .NET array with given length.
		/// </summary>
		///
		/// <param name="realCount">
		/// Count of elements to be copied.
		/// </param>
		///
		/// <returns>
		/// New .NET array with data copied from native array.
		/// </returns>
		protected abstract Array ToArrayInternal(int realCount);

		/// <summary>
		/// Converts this instance to a NETvalue.
		/// </summary>
		///
		/// <returns>
		/// NETvalue converted from this instance.
		/// </returns>
		protected abstract object ToValueInternal();

		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to start copying at.
		/// </param>
		/// <param name="realCount">
		/// Count of elements to copy.
		/// </param>
		public abstract void CopyTo(Array array, int arrayIndex, int realCount);

		#endregion
	}
}
