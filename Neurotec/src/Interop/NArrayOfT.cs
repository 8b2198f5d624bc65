using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Neurotec.Interop
{
	/// <summary>
	/// Base class for working with arrays from .NET and can be marshaled to/from unmanaged array.
	/// </summary>
	///
	/// <typeparam name="T">
	/// Type of array elements.
	/// </typeparam>
	///
	/// <seealso cref="Neurotec.Interop.NArray" />
	/// <seealso cref="Neurotec.Interop.INArray{T}" />
	public abstract class NArray<T> : NArray, INArray<T>
	{
		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to copy at.
		/// </param>
		/// <param name="realCount">
		/// Count of elements to be copied.
		/// </param>
		public abstract void CopyTo(T[] array, int arrayIndex, int realCount);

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
		public abstract T[] ToArray(int realCount);

		/// <summary>
		/// Converts this instance to a NETvalue.
		/// </summary>
		///
		/// <returns>
		/// NETvalue converted from this instance.
		/// </returns>
		public new abstract T ToValue();

		/// <summary>
		/// Allocates no memory here: the pointer stays zero and is not owned, so derived classes
		/// must supply storage.
		/// </summary>
		protected NArray(int count, int elementSize)
			: base(count, elementSize)
		{
		}

		/// <summary>
		/// With ownsPtr true, Dispose frees ptr through NCore.Free, so it must be memory that call
		/// can release.
		/// </summary>
		protected NArray(IntPtr ptr, int count, bool ownsPtr, int elementSize)
			: base(ptr, count, ownsPtr, elementSize)
		{
		}

		/// <summary>
		/// Bridges the untyped base call to the typed abstract ToArray so both entry points share
		/// one implementation.
		/// </summary>
		protected override Array ToArrayInternal(int realCount)
		{
			return ToArray(realCount);
		}

		/// <summary>
		/// Boxes the typed value for callers that use the non-generic base.
		/// </summary>
		protected override object ToValueInternal()
		{
			return ToValue();
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			// Copies Length elements, so the target needs at least arrayIndex + Length slots.
			CopyTo(array, arrayIndex, Length);
		}

		public new T[] ToArray()
		{
			return ToArray(Length);
		}
	}
}
