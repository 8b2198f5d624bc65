using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// An ISO/ANSI finger image record; NSubject.ToFIRecord and CbeffRecord hand it on.
	/// </summary>
	public sealed class FIRecord : NObject
	{
		/// <summary>
		/// Read-only view of the record's finger views, backed by the native list.
		/// </summary>
		public sealed class FingerViewCollection : NObjectReadOnlyCollection<FirFingerView>
		{
			[DllImport("NBiometrics")]
			private static extern int FIRecordGetFingerViewCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int FIRecordGetFingerView(HNObject hRecord, int index, out HNObject hValue);

			internal FingerViewCollection(FIRecord owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Only the count and per-index reads are bound for these finger views. No bulk read is
			/// overridden.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return FIRecordGetFingerView(handle, index, out hValue);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return FIRecordGetFingerViewCount(handle, out value);
			}
		}

		private readonly FingerViewCollection _fingerViews;

		/// <summary>
		/// Static readonly, so it is set once when the type initializes. The constant goes through
		/// ushort before it becomes an NVersion.
		/// </summary>
		public static readonly NVersion VersionIsoG3Y2019 = (NVersion)(ushort)0x0313;

		[DllImport("NBiometrics")]
		private static extern int FIRecordTypeOf(out HNObject hValue);

		static FIRecord()
		{
			// FirFingerView and BdifTypes are listed along with the record type.
			NTypeMap.Add(FIRecordTypeOf, typeof(FIRecord), h => new FIRecord(h), typeof(FirFingerView), typeof(BdifTypes));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FIRecordTypeOf, true); } }

		private FIRecord(HNObject handle)
			: base(handle)
		{
			// Built once with this record as owner, so FingerViews always returns the same
			// collection instance.
			_fingerViews = new FingerViewCollection(this);
		}

		public FingerViewCollection FingerViews { get { return _fingerViews; } }
	}
}
