/*
 * Holds an organization ID, a data type ID and a byte array of extended fingerprint data, and
 * formats them through the native NBiometrics library. Because the struct holds a managed array,
 * it is not handed to native code directly. Instead, ToString builds a BdifFPExtendedData_
 * counterpart with Create, passes that by reference, and disposes it afterwards. The static
 * constructor registers both types with NTypeMap through AddDisposable.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifFPExtendedData
	{
		#region Private fields

		private ushort _organizationId;
		private ushort _dataTypeId;
		/// <summary>
		/// Copying this struct copies only the array reference, so all copies share the same bytes
		/// and see each other's changes to them.
		/// </summary>
		private byte[] _data;

		#region Interop

		static BdifFPExtendedData()
		{
			NTypeMap.AddDisposable(BdifFPExtendedDataTypeOf, typeof(BdifFPExtendedData), typeof(BdifFPExtendedData_));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifFPExtendedDataTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int BdifFPExtendedDataToStringN([In] ref BdifFPExtendedData_ value, HNString hFormat, out HNString hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifFPExtendedDataTypeOf, true); }
		}

		public ushort OrganizationId
		{
			get { return _organizationId; }
			set { _organizationId = value; }
		}

		public ushort DataTypeId
		{
			get { return _dataTypeId; }
			set { _dataTypeId = value; }
		}

		public byte[] Data
		{
			get { return _data; }
			set { _data = value; }
		}

		#endregion

		#region Public constructors

		public BdifFPExtendedData(ushort organizationId, ushort dataTypeId, byte[] data)
		{
			this._organizationId = organizationId;
			this._dataTypeId = dataTypeId;
			this._data = data;
		}

		#endregion

		#region Public methods

		public override string ToString()
		{
			return ToString(null);
		}

		public string ToString(string format)
		{
			HNString hValue;

			using (NStringWrapper fFormat = new NStringWrapper(format))
			{
				BdifFPExtendedData_ value;
				BdifFPExtendedData_.Create(this, out value);
				try
				{
					NResult.Check(BdifFPExtendedDataToStringN(ref value, fFormat.Value, out hValue));
				}
				finally
				{
					// Runs in finally, so the counterpart is released even when the native call or
					// NResult.Check does not return normally.
					BdifFPExtendedData_.Dispose(ref value);
				}
			}
			using (hValue)
				return hValue.ToString();
		}

		#endregion
	}
}
