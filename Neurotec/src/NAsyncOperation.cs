using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
	/// <summary>
	/// A native operation that runs in the background: its status, waiting for its end, its
	/// result and its error.
	/// </summary>
	public class NAsyncOperation : NObject
	{
		[DllImport("NCore")]
		private static extern int NAsyncOperationTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NAsyncOperationGetStatus(HNObject hAsyncOperation, out NAsyncStatus value);

		/// <summary>
		/// Blocks until the operation is completed, canceled or faulted.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NAsyncOperationWait(HNObject hAsyncOperation);

		[DllImport("NCore")]
		private static extern int NAsyncOperationCancel(HNObject hAsyncOperation);

		/// <summary>
		/// Fails with the operation's error when the operation faulted.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NAsyncOperationGetResult(HNObject hAsyncOperation, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NAsyncOperationGetError(HNObject hAsyncOperation, out HNObject hValue);

		static NAsyncOperation()
		{
			NTypeMap.Add(NAsyncOperationTypeOf, typeof(NAsyncOperation), h => new NAsyncOperation(h));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NAsyncOperationTypeOf, true); }
		}

		protected NAsyncOperation(HNObject handle)
			: base(handle)
		{
		}

		public NAsyncStatus Status
		{
			get
			{
				NAsyncStatus value;
				NResult.Check(NAsyncOperationGetStatus(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// The error of a faulted operation; null otherwise.
		/// </summary>
		public Exception Error
		{
			get
			{
				HNObject hError;
				NResult.Check(NAsyncOperationGetError(SafeHandle, out hError));
				using (hError)
				{
					return NError.Get(hError);
				}
			}
		}

		/// <summary>
		/// Waits for the operation and returns its result converted to a managed object.
		/// </summary>
		public object Result
		{
			get
			{
				using (NValue value = GetResultValue())
				{
					return NValue.ToObject(value);
				}
			}
		}

		public void Wait()
		{
			NResult.Check(NAsyncOperationWait(SafeHandle));
		}

		public void Cancel()
		{
			NResult.Check(NAsyncOperationCancel(SafeHandle));
		}

		protected NValue GetResultValue()
		{
			Wait();
			return GetObject<NValue>(NAsyncOperationGetResult);
		}
	}

	/// <summary>
	/// An operation whose result is a T. All operations share one native type, so the typed
	/// wrapper is made here by FromHandle rather than by the type map.
	/// </summary>
	public sealed class NAsyncOperation<T> : NAsyncOperation
	{
		private NAsyncOperation(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Takes over the handle; a null or invalid handle gives null.
		/// </summary>
		public static NAsyncOperation<T> FromHandle(HNObject handle)
		{
			if (handle == null || handle.IsInvalid)
			{
				return null;
			}
			return new NAsyncOperation<T>(handle);
		}

		public new T Result
		{
			get
			{
				using (NValue value = GetResultValue())
				{
					return value == null ? default(T) : value.ToType<T>();
				}
			}
		}
	}
}
