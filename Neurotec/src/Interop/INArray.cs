using System;
using System.Linq;

namespace Neurotec.Interop
{
	/// <summary>
	/// Interface for working with fixed size arrays from .NET and can be marshaled to/from unmanaged array.
	/// </summary>
	///
	/// <typeparam name="T">
	/// Type of array elements.
	/// </typeparam>
	public interface INArray<T>
	{
		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to to start copying at.
		/// </param>
		/// <param name="realCount">
		/// Count of elements to be copied.
		/// </param>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>array</c> is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>arrayIndex</c> plus <c>realCount</c> is greater than length of array to copy to.
		/// </exception>
		/// <exception cref="RankException">
		/// Thrown when <c>array</c> is not of rank 1 (not a one Dimensional Array).
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when <c>arrayIndex</c> or <c>realCount</c> is less than zero.
		/// </exception>
		/// <exception cref="ArrayTypeMismatchException">
		/// Thrown when <c>array</c> element type is not same as type of elements in this instance.
		/// </exception>
		void CopyTo(T[] array, int arrayIndex, int realCount);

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
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		T[] ToArray(int realCount);

		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to to start copying at.
		/// </param>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>array</c> is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>arrayIndex</c> plus <c>realCount</c> is greater than length of array to copy to.
		/// </exception>
		/// <exception cref="RankException">
		/// Thrown when <c>array</c> is not of rank 1 (not a one Dimensional Array).
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when <c>arrayIndex</c> or <c>realCount</c> is less than zero.
		/// </exception>
		/// <exception cref="ArrayTypeMismatchException">
		/// Thrown when <c>array</c> element type is not same as type of elements in this instance.
		/// </exception>
		void CopyTo(T[] array, int arrayIndex);

		/// <summary>
		/// Copies data from native array to .NET array with same length as native array.
		/// </summary>
		///
		/// <returns>
		/// .NET array containing data from native array.
		/// </returns>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		T[] ToArray();

		/// <summary>
		/// Converts this instance to a TValue.
		/// </summary>
		///
		/// <returns>
		/// TValue converted from this instance.
		/// </returns>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Thrown when underlying native array length is not one.
		/// </exception>
		T ToValue();
	}
}
