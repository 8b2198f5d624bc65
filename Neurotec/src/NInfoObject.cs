/*
 * Holds a pointer to native data that subclasses copy into a managed object with UpdateData.
 * Disposal frees the data through FreeData only when owned, then zeroes the pointer and calls
 * ResetData. PData runs Check before returning the pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public abstract class NInfoObject : NDisposable
	{
		private IntPtr _pData;
		private readonly Boolean _ownsData;

		protected abstract void FreeData(IntPtr pData);

		protected abstract void ResetData();

		protected NInfoObject(IntPtr pData, Boolean ownsData)
		{
			_pData = pData;
			_ownsData = ownsData;
		}

		protected void UpdateData(Object data)
		{
			Marshal.PtrToStructure(_pData, data);
		}

		protected override void Dispose(Boolean disposing)
		{
			if (_ownsData)
			{
				FreeData(_pData);
			}
			_pData = IntPtr.Zero;
			ResetData();
		}

		protected IntPtr PData
		{
			get
			{
				Check();
				return _pData;
			}
		}
	}
}
