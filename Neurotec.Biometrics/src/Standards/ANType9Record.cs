using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-9 (minutiae) record. In the standard format (MinutiaeFormat true) the minutiae, cores and
	/// deltas are read through the collections; otherwise FMRecordBuffer may hold them as an ISO/ANSI
	/// finger minutiae record.
	/// </summary>
	public sealed class ANType9Record : ANAsciiRecord
	{
		/// <summary>
		/// Read-only view of the record's minutiae, read from the native record on each access.
		/// </summary>
		public sealed class MinutiaCollection : StructReadOnlyCollection<ANFPMinutia>
		{
			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetMinutiaCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetMinutia(HNObject hRecord, int index, out ANFPMinutia value);

			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetMinutiae(HNObject hRecord, out IntPtr arValues, out int valueCount);

			internal MinutiaCollection(ANType9Record owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out ANFPMinutia value)
			{
				// Reads one minutia by index straight from the native record.
				return ANType9RecordGetMinutia(handle, index, out value);
			}

			/// <summary>
			/// Only the bulk read into a native-allocated array is bound for minutiae. This
			/// caller-buffer form throws, and SupportsGetAllOut below returns true.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				// The native side allocates the array and returns its length in valueCount.
				return ANType9RecordGetMinutiae(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType9RecordGetMinutiaCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Read-only view of the record's cores, read from the native record on each access.
		/// </summary>
		public sealed class CoreCollection : StructReadOnlyCollection<ANFCore>
		{
			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetCoreCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetCore(HNObject hRecord, int index, out ANFCore value);

			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetCores(HNObject hRecord, out IntPtr arValues, out int valueCount);

			internal CoreCollection(ANType9Record owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out ANFCore value)
			{
				return ANType9RecordGetCore(handle, index, out value);
			}

			/// <summary>
			/// Only the native-allocated bulk read is bound for cores. This caller-buffer form
			/// throws.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return ANType9RecordGetCores(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType9RecordGetCoreCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Read-only view of the record's deltas, read from the native record on each access.
		/// </summary>
		public sealed class DeltaCollection : StructReadOnlyCollection<ANFDelta>
		{
			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetDeltaCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetDelta(HNObject hRecord, int index, out ANFDelta value);

			[DllImport("NBiometrics")]
			private static extern int ANType9RecordGetDeltas(HNObject hRecord, out IntPtr arValues, out int valueCount);

			internal DeltaCollection(ANType9Record owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out ANFDelta value)
			{
				return ANType9RecordGetDelta(handle, index, out value);
			}

			/// <summary>
			/// Only the native-allocated bulk read is bound for deltas. This caller-buffer form
			/// throws.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return ANType9RecordGetDeltas(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType9RecordGetDeltaCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		private readonly MinutiaCollection _minutiae;
		private readonly CoreCollection _cores;
		private readonly DeltaCollection _deltas;

		[DllImport("NBiometrics")]
		private static extern int ANType9RecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType9RecordGetMinutiaeFormat(HNObject hRecord, out bool value);

		[DllImport("NBiometrics")]
		private static extern int ANType9RecordGetImpressionType(HNObject hRecord, out BdifFPImpressionType value);

		[DllImport("NBiometrics")]
		private static extern int ANType9RecordGetFMRecordBuffer(HNObject hRecord, out HNObject hValue);

		static ANType9Record()
		{
			// The minutia, core and delta structs that the three collections read are listed along
			// with the record type.
			NTypeMap.Add(ANType9RecordTypeOf, typeof(ANType9Record), h => new ANType9Record(h), typeof(ANFPMinutia), typeof(ANFCore), typeof(ANFDelta));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType9RecordTypeOf, true); } }

		private ANType9Record(HNObject handle)
			: base(handle)
		{
			// Each collection keeps this record as owner. They are built once here, so Minutiae,
			// Cores and Deltas always return the same instances.
			_minutiae = new MinutiaCollection(this);
			_cores = new CoreCollection(this);
			_deltas = new DeltaCollection(this);
		}

		/// <summary>
		/// Read from the native record on every get. Nothing is kept on the managed side, so a
		/// change made natively shows up at once.
		/// </summary>
		public bool MinutiaeFormat
		{
			get
			{
				bool value;
				NResult.Check(ANType9RecordGetMinutiaeFormat(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Read anew from the native record on each get, like MinutiaeFormat.
		/// </summary>
		public BdifFPImpressionType ImpressionType
		{
			get
			{
				BdifFPImpressionType value;
				NResult.Check(ANType9RecordGetImpressionType(SafeHandle, out value));
				return value;
			}
		}

		public NBuffer FMRecordBuffer
		{
			// Fetched through GetObject on each get and wrapped as an NBuffer.
			get { return GetObject<NBuffer>(ANType9RecordGetFMRecordBuffer, true); }
		}

		public MinutiaCollection Minutiae { get { return _minutiae; } }

		public CoreCollection Cores { get { return _cores; } }

		public DeltaCollection Deltas { get { return _deltas; } }
	}
}
