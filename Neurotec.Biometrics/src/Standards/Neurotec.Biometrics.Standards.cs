namespace Neurotec.Biometrics.Standards
{
	using Neurotec;
	using System;
	using System.Runtime.InteropServices;
	using Neurotec.Interop;

	/// <summary>
	/// CBEFF format identifiers of ISO/IEC JTC1 SC37 biometrics general purpose data.
	/// </summary>
	public static class CbeffSBFormatIdentifiers
	{
		/// <summary>
		/// ISO/IEC JTC1 SC37 Biometrics General Purpose Data (DER).
		/// </summary>
		public const ushort IsoIecJtc1SC37BiometricsGeneralPurposeDer = 1;

		/// <summary>
		/// ISO/IEC JTC1 SC37 Biometrics General Purpose Data (PER).
		/// </summary>
		public const ushort IsoIecJtc1SC37BiometricsGeneralPurposePer = 2;

		/// <summary>
		/// ISO/IEC JTC1 SC37 Biometrics General Purpose Data (XER).
		/// </summary>
		public const ushort IsoIecJtc1SC37BiometricsGeneralPurposeXer = 3;

		/// <summary>
		/// ISO/IEC JTC1 SC37 Biometrics General Purpose Data (DER). Security Options.
		/// </summary>
		public const ushort IsoIecJtc1SC37BiometricsGeneralPurposeDerSO = 4;

		/// <summary>
		/// ISO/IEC JTC1 SC37 Biometrics General Purpose Data (PER). Security Options.
		/// </summary>
		public const ushort IsoIecJtc1SC37BiometricsGeneralPurposePerSO = 5;

		/// <summary>
		/// ISO/IEC JTC1 SC37 Biometrics General Purpose Data (XER). Security Options.
		/// </summary>
		public const ushort IsoIecJtc1SC37BiometricsGeneralPurposeXerSO = 6;

		#region Native methods

		[DllImport("NBiometrics")]
		private static extern int CbeffSBFormatIdentifiersTypeOf(out HNObject hValue);

		#endregion

		/// <summary>
		/// Gets NType that represents native Neurotec.Biometrics.Standards.CbeffSBFormatIdentifiers structure.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// Ownership of the returned type handle is taken over by the managed wrapper, so
				// the caller must not release it separately.
				return NObject.GetObject<NType>(CbeffSBFormatIdentifiersTypeOf, /*transferOwnership*/ true);
			}
		}
	}

	/// <summary>
	/// A single extended data block of an extensible biometric data interchange record.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct EBdifExtendedDataBlock
	{
		private ushort _organizationId;
		private ushort _dataTypeId;
		/// <summary>
		/// Because this field is a reference, copying the struct shares the same byte array between
		/// copies.
		/// </summary>
		private byte[] _data;

		#region Native methods

		[DllImport("NBiometrics")]
		private static extern int EBdifExtendedDataBlockTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int EBdifExtendedDataBlockToStringN([In] ref Neurotec.Biometrics.Standards.Interop.EBdifExtendedDataBlock_ value, HNString hFormat, out HNString hValue);

		#endregion

		static EBdifExtendedDataBlock()
		{
			// Registering the mapping in the static constructor ensures it exists before any
			// instance is marshalled to or from the native type system.
			NTypeMap.AddDisposable(EBdifExtendedDataBlockTypeOf, typeof(EBdifExtendedDataBlock), typeof(Neurotec.Biometrics.Standards.Interop.EBdifExtendedDataBlock_));
		}

		/// <summary>
		/// Gets NType that represents native Neurotec.Biometrics.Standards.EBdifExtendedDataBlock structure.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(EBdifExtendedDataBlockTypeOf, /*transferOwnership*/ true);
			}
		}

		/// <summary>
		/// Initializes a new instance of Neurotec.Biometrics.Standards.EBdifExtendedDataBlock structure.
		/// </summary>
		public EBdifExtendedDataBlock(ushort organizationId, ushort dataTypeId, byte[] data)
		{
			this._organizationId = organizationId;
			this._dataTypeId = dataTypeId;
			// The array is stored by reference, so later changes to the caller's array are visible
			// through Data; a null array is accepted here.
			this._data = data;
		}

		/// <summary>
		/// Gets textual representation of current Neurotec.Biometrics.Standards.EBdifExtendedDataBlock object.
		/// </summary>
		/// <returns>
		/// String that represents the current Neurotec.Biometrics.Standards.EBdifExtendedDataBlock object.
		/// </returns>
		public override string ToString()
		{
			return ToString(null);
		}

		/// <summary>
		/// Gets textual representation of current Neurotec.Biometrics.Standards.EBdifExtendedDataBlock object using a given format.
		/// </summary>
		/// <param name="format">The format used to represent Neurotec.Biometrics.Standards.EBdifExtendedDataBlock object.</param>
		/// <returns>
		/// String that represents the current Neurotec.Biometrics.Standards.EBdifExtendedDataBlock object.
		/// </returns>
		public string ToString(string format)
		{
			HNString hValue;
			// A null format is passed through the wrapper as well; the parameterless ToString
			// relies on this to request the default representation.
			using (var hFormat = new NStringWrapper(format))
			{
				Neurotec.Biometrics.Standards.Interop.EBdifExtendedDataBlock_ value;
				// The managed struct holds a byte[] reference, so it is copied into the interop
				// layout before the native call; the native side only sees this copy.
				Neurotec.Biometrics.Standards.Interop.EBdifExtendedDataBlock_.Create(this, out value);
				try
				{
					// NResult.Check turns a failing native result code into an exception; hValue is
					// then never wrapped by the using below.
					NResult.Check(EBdifExtendedDataBlockToStringN(ref value, (HNString)hFormat, out hValue));
				}
				finally
				{
					Neurotec.Biometrics.Standards.Interop.EBdifExtendedDataBlock_.Dispose(ref value);
				}
			}
			// The native call hands ownership of the returned string handle to the caller, so it
			// is released here after being read into a managed string.
			using (hValue)
			{
				return hValue.ToString();
			}
		}

		/// <summary>
		/// Gets or sets the organization id.
		/// </summary>
		public ushort OrganizationId
		{
			get
			{
				return this._organizationId;
			}
			set
			{
				this._organizationId = value;
			}
		}

		/// <summary>
		/// Gets or sets the data type id.
		/// </summary>
		public ushort DataTypeId
		{
			get
			{
				return this._dataTypeId;
			}
			set
			{
				this._dataTypeId = value;
			}
		}

		/// <summary>
		/// Gets or sets the data bytes.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return this._data;
			}
			set
			{
				this._data = value;
			}
		}
	}
}
