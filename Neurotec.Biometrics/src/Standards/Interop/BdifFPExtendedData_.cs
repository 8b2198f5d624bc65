/*
 * Native-layout mirror of fingerprint extended data: two 16-bit ids and a handle to the data
 * buffer, converted to and from BdifFPExtendedData through NBiometrics.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards.Interop
{
	public struct BdifFPExtendedData_
	{
		public UInt16 organizationId;
		public UInt16 dataTypeId;
		public IntPtr hData;

		[DllImport("NBiometrics")]
		private static extern int BdifFPExtendedDataCreate(UInt16 organizationId, UInt16 dataTypeId, [In] byte[] data, UIntPtr dataSize, out BdifFPExtendedData_ value);
		[DllImport("NBiometrics")]
		private static extern int BdifFPExtendedDataDispose([In] ref BdifFPExtendedData_ value);

		public static BdifFPExtendedData ToStruct(ref BdifFPExtendedData_ value)
		{
			// The handle is wrapped as an NBuffer only long enough for ToArray to copy its bytes;
			// the using block disposes the wrapper after the managed object is built.
			using (NBuffer buffer = NObject.FromHandle<NBuffer>(value.hData, false, false))
			{
				return new BdifFPExtendedData(value.organizationId, value.dataTypeId, buffer.ToArray());
			}
		}

		public static void Create(BdifFPExtendedData value, out BdifFPExtendedData_ v)
		{
			// A null Data is rejected before its Length is read for the size argument.
			if (value.Data == null)
				throw new ArgumentNullException("Data");
			NResult.Check(BdifFPExtendedDataCreate(value.OrganizationId, value.DataTypeId, value.Data, new UIntPtr((uint)value.Data.Length), out v));
		}

		public static void Dispose(ref BdifFPExtendedData_ value)
		{
			NResult.Check(BdifFPExtendedDataDispose(ref value));
		}
	}
}
