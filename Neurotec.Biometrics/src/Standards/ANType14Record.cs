using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.Drawing;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-14 (finger image) record with its finger segments and the vertices of its alternate
	/// segments.
	/// </summary>
	public sealed class ANType14Record : ANFPImageAsciiBinaryRecord
	{
		/// <summary>
		/// Read-only view of the record's segments, read from the native record on each access.
		/// </summary>
		public sealed class SegmentCollection : StructReadOnlyCollection<ANFSegment>
		{
			[DllImport("NBiometrics")]
			private static extern int ANType14RecordGetSegmentCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType14RecordGetSegment(HNObject hRecord, int index, out ANFSegment value);

			[DllImport("NBiometrics")]
			private static extern int ANType14RecordGetSegments(HNObject hRecord, out IntPtr arValues, out int valueCount);

			internal SegmentCollection(ANType14Record owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out ANFSegment value)
			{
				// Reads one segment by index straight from the native record.
				return ANType14RecordGetSegment(handle, index, out value);
			}

			/// <summary>
			/// Only the bulk read into a native-allocated array is bound. This caller-buffer form
			/// throws, and SupportsGetAllOut below returns true.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return ANType14RecordGetSegments(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType14RecordGetSegmentCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		private readonly SegmentCollection _segments;

		[DllImport("NBiometrics")]
		private static extern int ANType14RecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType14RecordGetAlternateSegmentCount(HNObject hRecord, out int value);

		[DllImport("NBiometrics")]
		private static extern int ANType14RecordGetAlternateSegmentVertices(HNObject hRecord, int index, out IntPtr arValues, out int valueCount);

		static ANType14Record()
		{
			// ANFSegment, the struct the segment collection reads, is listed along with the record
			// type.
			NTypeMap.Add(ANType14RecordTypeOf, typeof(ANType14Record), h => new ANType14Record(h), typeof(ANFSegment));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType14RecordTypeOf, true); } }

		private ANType14Record(HNObject handle)
			: base(handle)
		{
			// Built once with this record as owner, so Segments always returns the same collection
			// instance.
			_segments = new SegmentCollection(this);
		}

		public SegmentCollection Segments { get { return _segments; } }

		/// <summary>
		/// The vertices of each alternate segment, one array a segment.
		/// </summary>
		public Point[][] AlternateSegmentsVertices
		{
			// The count is read first, then each array by index 0 to count-1. A count of 0 gives
			// an empty outer array. A new array is built on every get, so with a count of 2 there
			// are two native calls for vertices, each copied to its own Point[].
			get
			{
				int count;
				NResult.Check(ANType14RecordGetAlternateSegmentCount(SafeHandle, out count));
				var result = new Point[count][];
				for (int i = 0; i < count; i++)
				{
					IntPtr arValues;
					int valueCount;
					NResult.Check(ANType14RecordGetAlternateSegmentVertices(SafeHandle, i, out arValues, out valueCount));
					try
					{
						result[i] = NCore.GetArray<Point>(arValues, valueCount);
					}
					finally
					{
						// Freed in finally so the native array is released even when the copy into
						// managed Points throws.
						NCore.Free(arValues);
					}
				}
				return result;
			}
		}
	}
}
