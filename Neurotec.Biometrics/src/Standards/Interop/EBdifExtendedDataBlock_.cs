/*
 * Native-layout mirror of an extended data block: organization id, data type id and a data handle,
 * converted to and from EBdifExtendedDataBlock through NBiometrics, in the same shape as the
 * fingerprint extended-data mirror.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards.Interop
{
	public struct EBdifExtendedDataBlock_
	{
		public UInt16 organizationId;
		public UInt16 dataTypeId;
		public IntPtr hData;

		[DllImport("NBiometrics")]
		private static extern int EBdifExtendedDataBlockCreate(UInt16 organizationId, UInt16 dataTypeId, [In] byte[] data, UIntPtr dataSize, out EBdifExtendedDataBlock_ value);
		[DllImport("NBiometrics")]
		private static extern int EBdifExtendedDataBlockDispose([In] ref EBdifExtendedDataBlock_ value);

		public static EBdifExtendedDataBlock ToStruct(ref EBdifExtendedDataBlock_ value)
		{
			// The bytes are copied out with ToArray, so the returned block holds its own array,
			// and the buffer wrapper is disposed on leaving the using block.
			using (NBuffer buffer = NObject.FromHandle<NBuffer>(value.hData, false, false))
			{
				return new EBdifExtendedDataBlock(value.organizationId, value.dataTypeId, buffer.ToArray());
			}
		}

		public static void Create(EBdifExtendedDataBlock value, out EBdifExtendedDataBlock_ v)
		{
			if (value.Data == null)
				throw new ArgumentNullException("Data");
			// The size passed is the array length in bytes, so a 12-byte array gives a dataSize of
			// 12.
			NResult.Check(EBdifExtendedDataBlockCreate(value.OrganizationId, value.DataTypeId, value.Data, new UIntPtr((uint)value.Data.Length), out v));
		}

		public static void Dispose(ref EBdifExtendedDataBlock_ value)
		{
			NResult.Check(EBdifExtendedDataBlockDispose(ref value));
		}
	}
}
