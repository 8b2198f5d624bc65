/*
 * Read-only counterpart of the struct collection. Each indexed read fetches a native TNative
 * through the owner's handle, converts it to T with toStruct, and releases it with dispose in a
 * finally block, so a failing conversion still frees the native value. The constructor requires
 * all three delegates, and the count comes from the base class.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NDisposableStructReadOnlyCollection<T, TNative> : NSimpleReadOnlyCollection<T> where T : struct
	{
		protected delegate int GetWithHandle(HNObject handle, int index, out TNative value);
		protected delegate T ToStruct([In] ref TNative value);
		protected delegate void Dispose([In] ref TNative value);

		private GetWithHandle getWithHandle;
		private ToStruct toStruct;
		private Dispose dispose;

		protected sealed override T GetInternal(int index)
		{
			TNative value;
			NResult.Check(getWithHandle(Owner.SafeHandle, index, out value));
			try
			{
				return toStruct(ref value);
			}
			finally
			{
				dispose(ref value);
			}
		}

		protected NDisposableStructReadOnlyCollection(NObject owner, GetCountWithHandle getCount, GetWithHandle get, ToStruct toStruct, Dispose dispose)
			: base(owner, getCount)
		{
			if (get == null) throw new System.ArgumentNullException("get");
			if (toStruct == null) throw new System.ArgumentNullException("toStruct");
			if (dispose == null) throw new System.ArgumentNullException("dispose");
			this.getWithHandle = get;
			this.toStruct = toStruct;
			this.dispose = dispose;
		}
	}
}
