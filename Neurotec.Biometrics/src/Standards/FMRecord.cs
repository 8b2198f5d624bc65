using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// An ISO/ANSI finger minutiae record: its image size and finger views, read from a buffer of the given standard.
	/// </summary>
	public sealed class FMRecord : NObject
	{
		/// <summary>
		/// Read-only view of the record's finger views, backed by the native list.
		/// </summary>
		public sealed class FingerViewCollection : NObjectReadOnlyCollection<FmrFingerView>
		{
			[DllImport("NBiometrics")]
			private static extern int FMRecordGetFingerViewCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FMRecordGetFingerView(HNObject hRecord, int index, out HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int FMRecordGetFingerViews(HNObject hRecord, out IntPtr arhValues, out int valueCount);

			internal FingerViewCollection(FMRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// Maps an owning FMRecord back to its FingerViews collection for the base class.
				return obj => ((FMRecord)obj).FingerViews;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return FMRecordGetFingerView(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				// Bulk read of all finger views into a native-allocated array of handles.
				// SupportsGetAllOut below returns true for it.
				return FMRecordGetFingerViews(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FMRecordGetFingerViewCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		private readonly FingerViewCollection _fingerViews;

		[DllImport("NBiometrics")]
		private static extern int FMRecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int FMRecordGetSizeX(HNObject hRecord, out ushort value);

		[DllImport("NBiometrics")]
		private static extern int FMRecordGetSizeY(HNObject hRecord, out ushort value);

		[DllImport("NBiometrics")]
		private static extern int FMRecordCreateFromMemoryN(HNObject hBuffer, uint flags, BdifStandard standard, out UIntPtr pSize, out HNObject hRecord);

		static FMRecord()
		{
			// FmrFingerView and BdifTypes are listed along with the record type.
			NTypeMap.Add(FMRecordTypeOf, typeof(FMRecord), h => new FMRecord(h), typeof(FmrFingerView), typeof(BdifTypes));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FMRecordTypeOf, true); } }

		/// <summary>
		/// Runs as the argument of the this(...) chain, before any FMRecord exists. A null buffer
		/// throws ArgumentNullException before any native call. A native failure throws from
		/// NResult.Check, so no object is built.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, BdifStandard standard)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			HNObject hRecord;
			UIntPtr size;
			NResult.Check(FMRecordCreateFromMemoryN(buffer.SafeHandle, flags, standard, out size, out hRecord));
			return hRecord;
		}

		private FMRecord(HNObject handle)
			: base(handle)
		{
			_fingerViews = new FingerViewCollection(this);
		}

		/// <summary>
		/// The public path always passes flags 0. The standard chosen decides how the buffer is
		/// read.
		/// </summary>
		public FMRecord(NBuffer buffer, BdifStandard standard)
			: this(Create(buffer, 0, standard))
		{
		}

		/// <summary>
		/// A ushort, so the value is 0 to 65535. It is read from the native record on each get, as
		/// is SizeY.
		/// </summary>
		public ushort SizeX
		{
			get
			{
				ushort value;
				NResult.Check(FMRecordGetSizeX(SafeHandle, out value));
				return value;
			}
		}

		public ushort SizeY
		{
			get
			{
				ushort value;
				NResult.Check(FMRecordGetSizeY(SafeHandle, out value));
				return value;
			}
		}

		public FingerViewCollection FingerViews { get { return _fingerViews; } }
	}
}
