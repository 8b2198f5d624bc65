/*
 * Wraps a native NBiometrics record object for type-20 data and exposes its fields as .NET
 * properties and collections. Every getter and setter calls a P/Invoke function on the record's
 * SafeHandle and hands the returned status code to NResult.Check. Repeating fields (acquisition
 * sources, segments, segment vertices and time indexes) are nested collection classes. Each one
 * overrides the base collection's hooks so that get, set, add, insert, remove-at, clear and count
 * reach the matching native function, and the hooks it cannot serve throw NotSupportedException.
 * The static constructor registers the native types with NTypeMap, including a factory that calls
 * the private constructor. That constructor builds the four collections once, creating the segment
 * collection before the vertex collection that depends on it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public sealed class ANType20Record : ANImageAsciiBinaryRecord
	{
		#region Constants

		/// <summary>
		/// Public field numbers inside the record for callers that address fields by number; no
		/// member of this class reads them.
		/// </summary>
		public const int FieldCar = 3;
		public const int FieldAqs = 14;
		public const int FieldSft = 15;
		public const int FieldSeg = 16;
		public const int FieldShps = 17;
		public const int FieldSvps = 18;
		public const int FieldTix = 19;
		public const int FieldSrn = 21;
		public const int FieldIcdr = 22;

		/// <summary>
		/// Length, count and number limits published for callers. The setters and collection
		/// methods in this class do not compare their input against these values before making the
		/// native call.
		/// </summary>
		public const int MaxAqcuisitionSourceCount = 9;
		public const int MinAnalogToDigitalConversionLength = 1;
		public const int MaxAnalogToDigitalConversionLength = 200;
		public const int MinRadioTransmissionFormatLength = 1;
		public const int MaxRadioTransmissionFormatLength = 200;
		public const int MinSpecialCharacteristicsLength = 1;
		public const int MaxSpecialCharacteristicsLength = 200;
		public const int MinRepresentationNumber = 1;
		public const int MaxRepresentationNumber = 255;
		public const int MaxRepresentationNumberLength = 3;
		public const byte MinSegmentCount = 1;
		public const byte MaxSegmentCount = 99;
		public const byte MinSegmentVertexCount = 1;
		public const int MaxSegmentVertexCount = 99;
		public const byte MinSegmentInternalFilePointerLength = 1;
		public const byte MaxSegmentInternalFilePointerLength = 15;

		#endregion

		#region Nested Types

		#region AcquisitionSourceCollection

		/// <summary>
		/// Exposes the record's acquisition sources as a list of managed ANAcquisitionSource
		/// values, each moved to and from the native record through its ANAcquisitionSource_
		/// marshal form.
		/// </summary>
		public sealed class AcquisitionSourceCollection : DisposableStructCollection<ANAcquisitionSource, ANAcquisitionSource_>
		{
			#region Static Methods

			#region Native

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetAcquisitionSourceCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetAcquisitionSource(HNObject hRecord, int index, out ANAcquisitionSource_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordSetAcquisitionSource(HNObject hRecord, int index, [In]ref ANAcquisitionSource_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordAddAcquisitionSource(HNObject hRecord, [In]ref ANAcquisitionSource_ value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordInsertAcquisitionSource(HNObject hRecord, int index, [In]ref ANAcquisitionSource_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordRemoveAcquisitionSourceAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordClearAcquisitionSources(HNObject hRecord);

			#endregion

			#endregion

			#region Constructors

			/// <summary>
			/// Bound to its owning record. Each hook receives that record's handle, so the
			/// collection holds no copy of the data and reads the native record on every access.
			/// </summary>
			internal AcquisitionSourceCollection(ANType20Record owner)
				: base(owner)
			{
			}

			#endregion

			#region Methods

			#region AbstractDisposableCollection<ANAcquisitionSource,ANAcquisitionSource_,ANType20Record.AcquisitionSourceCollection> Members

			/// <summary>
			/// The elements are structs, not NObject instances, so there is no object-to-element
			/// converter to supply.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Supplies the converter from the native ANAcquisitionSource_ form to the managed
			/// struct. It is used on values that GetNative returns.
			/// </summary>
			protected override NTypes.NativeStructToStruct<ANAcquisitionSource, ANAcquisitionSource_> GetToStruct()
			{
				return ANAcquisitionSource_.ToStruct;
			}

			/// <summary>
			/// Supplies the builder that turns a managed ANAcquisitionSource into its native form
			/// before SetNative, AddWithOutIndexNative or InsertNative receive it by reference.
			/// </summary>
			protected override NTypes.CreateNativeStruct<ANAcquisitionSource, ANAcquisitionSource_> GetCreate()
			{
				return ANAcquisitionSource_.Create;
			}

			/// <summary>
			/// Supplies the release step for a native ANAcquisitionSource_ once it has been
			/// converted or passed on. This is the same create, use, dispose pattern that
			/// SourceRepresentationFormat follows below.
			/// </summary>
			protected override NTypes.DisposeNativeStruct<ANAcquisitionSource_> GetDispose()
			{
				return ANAcquisitionSource_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANAcquisitionSource_ value)
			{
				return ANType20RecordGetAcquisitionSource(handle, index, out value);
			}

			/// <summary>
			/// Neither bulk-read hook has a native counterpart for acquisition sources, so the only
			/// read that reaches the library is the indexed GetNative.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANAcquisitionSource_ value)
			{
				return ANType20RecordSetAcquisitionSource(handle, index, ref value);
			}

			/// <summary>
			/// Adding must go through AddWithOutIndexNative, which also returns the new element's
			/// position. This plain form only throws.
			/// </summary>
			protected override int AddNative(HNObject handle, ref ANAcquisitionSource_ value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The native add appends the value and reports through the out parameter the index it
			/// landed at.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref ANAcquisitionSource_ value, out int index)
			{
				return ANType20RecordAddAcquisitionSource(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANAcquisitionSource_ value)
			{
				return ANType20RecordInsertAcquisitionSource(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANAcquisitionSource_ value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType20RecordGetAcquisitionSourceCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Removal works by position only. RemoveWithOutIndexNative and RemoveRangeNative both
			/// throw, so removing by value or by range never reaches native code.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANType20RecordRemoveAcquisitionSourceAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return ANType20RecordClearAcquisitionSources(handle);
			}

			/// <summary>
			/// Change notifications are not wired to the native record for this collection. Both
			/// subscribe hooks throw.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			#endregion

			/// <summary>
			/// Convenience overload that packs the four parts into a new ANAcquisitionSource and
			/// forwards it to the inherited Add, returning the index that Add reports.
			/// </summary>
			public int Add(ANAcquisitionSourceType acquisitionSourceType, string analogToDigital, string radioTransmissionFormat, string specialCharacteristics)
			{
				return Add(new ANAcquisitionSource(acquisitionSourceType, analogToDigital, radioTransmissionFormat, specialCharacteristics));
			}

			/// <summary>
			/// Same packing as the Add overload, but it inserts at the given position through the
			/// inherited Insert, which reaches InsertNative.
			/// </summary>
			public void Insert(int index, ANAcquisitionSourceType acquisitionSourceType, string analogToDigital, string radioTransmissionFormat, string specialCharacteristics)
			{
				Insert(index, new ANAcquisitionSource(acquisitionSourceType, analogToDigital, radioTransmissionFormat, specialCharacteristics));
			}

			#region Properties

			/// <summary>
			/// Tells the base collection that this collection supports the index-returning add,
			/// because the plain AddNative above throws.
			/// </summary>
			protected override bool SupportsAddWithOutIndex { get { return true; } }

			#endregion

			#endregion
		}

		#endregion

		#region SegmentCollection

		/// <summary>
		/// Exposes the record's segments as managed ANSegment values, converted through the
		/// ANSegment_ marshal form in the same way as acquisition sources. The vertex points of a
		/// segment are reached separately through SegmentVerticesCollection.
		/// </summary>
		public sealed class SegmentCollection : DisposableStructCollection<ANSegment, ANSegment_>
		{
			#region Static Methods

			#region Native

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetSegmentCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetSegment(HNObject hRecord, int index, out ANSegment_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordSetSegment(HNObject hRecord, int index, [In]ref ANSegment_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordAddSegment(HNObject hRecord, [In]ref ANSegment_ value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordInsertSegment(HNObject hRecord, int index, [In]ref ANSegment_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordRemoveSegmentAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordClearSegments(HNObject hRecord);

			#endregion

			#endregion

			#region Constructors

			/// <summary>
			/// The same SegmentCollection instance is passed to the vertex collection's
			/// constructor, so the two share one view of the segments.
			/// </summary>
			internal SegmentCollection(ANType20Record owner)
				: base(owner)
			{
			}

			#endregion

			#region Methods

			#region AbstractDisposableCollection<ANSegment,ANSegment_,ANType20Record.SegmentCollection> Members

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Converter, builder and release delegates for the ANSegment_ marshal form, used
			/// around every native read and write of a segment.
			/// </summary>
			protected override NTypes.NativeStructToStruct<ANSegment, ANSegment_> GetToStruct()
			{
				return ANSegment_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANSegment, ANSegment_> GetCreate()
			{
				return ANSegment_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANSegment_> GetDispose()
			{
				return ANSegment_.Dispose;
			}


			protected override int GetNative(HNObject handle, int index, out ANSegment_ value)
			{
				return ANType20RecordGetSegment(handle, index, out value);
			}

			/// <summary>
			/// No bulk read of segments exists natively, so reads go one index at a time through
			/// GetNative.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANSegment_ value)
			{
				return ANType20RecordSetSegment(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANSegment_ value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Appends a segment natively and returns its position.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegment_ value, out int index)
			{
				return ANType20RecordAddSegment(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANSegment_ value)
			{
				return ANType20RecordInsertSegment(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegment_ value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType20RecordGetSegmentCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Removing a segment uses the native remove-at. Any vertices stored with it are
			/// reached only through that segment's index, so the remaining segments' indexes are
			/// what later vertex calls will address.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANType20RecordRemoveSegmentAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return ANType20RecordClearSegments(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region Properties

			/// <summary>
			/// Points the base class at AddWithOutIndexNative, since AddNative throws.
			/// </summary>
			protected override bool SupportsAddWithOutIndex { get { return true; } }

			#endregion

			#endregion
		}

		#endregion

		#region ANType20VertexCollection

		/// <summary>
		/// Two-level collection of vertex points. Every hook takes a baseIndex that selects a
		/// segment, and index then selects a point within that segment; for example, baseIndex 2
		/// and index 0 address the first vertex of the third segment.
		/// </summary>
		public sealed class SegmentVerticesCollection : StructArrayCollection<Drawing.Point, ANSegment>
		{
			#region Static Methods

			#region Native

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetSegmentVertexCount(HNObject hRecord, int minutiaIndex, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetSegmentVertex(HNObject hRecord, int minutiaIndex, int index, out Drawing.Point value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetSegmentVertices(HNObject hRecord, int minutiaIndex, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordSetSegmentVertex(HNObject hRecord, int minutiaIndex, int index, [In]ref Drawing.Point value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordAddSegmentVertex(HNObject hRecord, int minutiaIndex, [In]ref Drawing.Point value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordInsertSegmentVertex(HNObject hRecord, int minutiaIndex, int index, [In]ref Drawing.Point value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordRemoveSegmentVertexAt(HNObject hRecord, int minutiaIndex, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordClearSegmentVertices(HNObject hRecord, int minutiaIndex);

			#endregion

			#endregion

			#region Constructors

			/// <summary>
			/// Receives the segment collection so the base class can relate vertex lists to
			/// segments. The owner record's constructor must therefore create the segment
			/// collection first.
			/// </summary>
			internal SegmentVerticesCollection(ANType20Record owner, SegmentCollection segmentCollection)
				: base(owner, segmentCollection)
			{
			}

			#endregion

			#region Methods

			#region ANType20VerticesCollection members

			/// <summary>
			/// Reads a single point of segment baseIndex straight into a Drawing.Point with no
			/// marshal conversion, because the point type is passed to native code as-is.
			/// </summary>
			protected override int GetNative(HNObject handle, int baseIndex, int index, out Drawing.Point value)
			{
				return ANType20RecordGetSegmentVertex(handle, baseIndex, index, out value);
			}

			/// <summary>
			/// The caller-buffer bulk read is unsupported; SupportsGetAll below reports this.
			/// </summary>
			protected override int GetAllNative(HNObject handle, int baseIndex, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Bulk read in which native code returns a pointer to the point array of segment
			/// baseIndex together with its count. This is the bulk path the base class is told to
			/// use.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, int baseIndex, out IntPtr arValues, out int valueCount)
			{
				return ANType20RecordGetSegmentVertices(handle, baseIndex, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int baseIndex, int index, ref Drawing.Point value)
			{
				return ANType20RecordSetSegmentVertex(handle, baseIndex, index, ref value);
			}

			protected override int AddNative(HNObject handle, int baseIndex, ref Drawing.Point value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Appends a point to segment baseIndex and reports its position within that segment.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, int baseIndex, ref Drawing.Point value, out int index)
			{
				return ANType20RecordAddSegmentVertex(handle, baseIndex, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int baseIndex, int index, ref Drawing.Point value)
			{
				return ANType20RecordInsertSegmentVertex(handle, baseIndex, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, int baseIndex, ref Drawing.Point value, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Counts the points of one segment only, not of all segments together.
			/// </summary>
			protected override int GetCountNative(HNObject handle, int baseIndex, out int value)
			{
				return ANType20RecordGetSegmentVertexCount(handle, baseIndex, out value);
			}

			protected override int GetCapacityNative(HNObject handle, int baseIndex, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int baseIndex, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int baseIndex, int index)
			{
				return ANType20RecordRemoveSegmentVertexAt(handle, baseIndex, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int baseIndex, int index, int count)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Clears the points of segment baseIndex only. Other segments and the segment entry
			/// itself stay as they are.
			/// </summary>
			protected override int ClearNative(HNObject handle, int baseIndex)
			{
				return ANType20RecordClearSegmentVertices(handle, baseIndex);
			}

			#endregion


			#region Properties

			/// <summary>
			/// These flags direct the base class to the index-returning add and to the
			/// pointer-returning bulk read, matching the hooks above that are implemented rather
			/// than throwing.
			/// </summary>
			protected override bool SupportsAddWithOutIndex { get { return true; } }
			protected override bool SupportsGetAllOut { get { return true; } }
			protected override bool SupportsGetAll { get { return false; } }

			#endregion

			#endregion
		}

		#endregion

		#region ANType20TimeIndexCollection

		/// <summary>
		/// Collection of ANTimeIndex values. There is no separate marshal form here, so values pass
		/// to and from native code directly and no converter delegates are overridden.
		/// </summary>
		public sealed class TimeIndexCollection : StructCollection<ANTimeIndex>
		{
			#region Static Methods

			#region Native

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetTimeIndexCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetTimeIndex(HNObject hRecord, int index, out ANTimeIndex value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordGetTimeIndexes(HNObject hRecord, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordSetTimeIndex(HNObject hRecord, int index, [In]ref ANTimeIndex value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordAddTimeIndex(HNObject hRecord, [In]ref ANTimeIndex value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordInsertTimeIndex(HNObject hRecord, int index, [In]ref ANTimeIndex value);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordRemoveTimeIndexAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType20RecordClearTimeIndexes(HNObject hRecord);

			#endregion

			#endregion

			#region Constructors

			internal TimeIndexCollection(ANType20Record owner)
				: base(owner)
			{
			}

			#endregion

			#region Methods

			#region TimeIndexCollection<,> members

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Reads one time index by position straight into the managed struct.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out ANTimeIndex value)
			{
				return ANType20RecordGetTimeIndex(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Bulk read in which native code returns an array pointer and its count.
			/// SupportsGetAllOut below enables this path.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return ANType20RecordGetTimeIndexes(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref ANTimeIndex value)
			{
				return ANType20RecordSetTimeIndex(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANTimeIndex value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Appends natively and reports the new position.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref ANTimeIndex value, out int index)
			{
				return ANType20RecordAddTimeIndex(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANTimeIndex value)
			{
				return ANType20RecordInsertTimeIndex(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANTimeIndex value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType20RecordGetTimeIndexCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Removal is by position; value-based and range removal throw.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANType20RecordRemoveTimeIndexAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return ANType20RecordClearTimeIndexes(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			#endregion

			#region Properties

			/// <summary>
			/// Flags that steer the base class to the hooks implemented here: index-returning add,
			/// and the out-pointer bulk read instead of the caller-buffer one.
			/// </summary>
			protected override bool SupportsAddWithOutIndex { get { return true; } }
			protected override bool SupportsGetAll { get { return false; } }
			protected override bool SupportsGetAllOut { get { return true; } }

			#endregion

			#endregion
		}

		#endregion

		#endregion

		#region Static Fields

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "GUID difficult to break up.")]
		static ANType20Record()
		{
			// Maps the native cardinality type to the managed ANSrnCardinality enum.
			NTypeMap.Add(ANSrnCardinalityTypeOf, typeof(ANSrnCardinality));
			// Maps the native record type to this class, with a factory delegate that wraps an
			// existing handle through the private constructor. This delegate is the only creation
			// path visible here, because the constructor is private.
			NTypeMap.Add(ANType20RecordTypeOf, typeof(ANType20Record), delegate(HNObject handle) { return new ANType20Record(handle); }, typeof(ANAcquisitionSource));
		}

		#endregion

		#region Static Methods

		#region Native

		[DllImport("NBiometrics")]
		private static extern int ANSrnCardinalityTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordTypeOf(out HNObject hValue);

		/// <summary>
		/// Native accessors behind the record-level properties. The source representation format is
		/// read whole together with a has-value flag, or as its two strings separately, and it can
		/// be written either as a struct or as two strings.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int ANType20RecordGetSrnCardinality(HNObject hRecord, out ANSrnCardinality value);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordSetSrnCardinality(HNObject hRecord, ANSrnCardinality value);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordGetSourceRepresentationFormat(HNObject hRecord, out ANFileFormat_ value, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordGetSourceRepresentationFormatFileTypeN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordGetSourceRepresentationFormatDecodingInstructionsN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordSetSourceRepresentationFormatEx(HNObject hRecord, [In]ref ANFileFormat_ value);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordSetSourceRepresentationFormatN(HNObject hRecord, HNString hFileType, HNString hDecodingInstructions);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordGetRepresentationNumber(HNObject hRecord, out uint value);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordSetRepresentationNumber(HNObject hRecord, uint value);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordGetCaptureDateRangeN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType20RecordSetCaptureDateRangeN(HNObject hRecord, HNString hValue);

		#endregion

		#region Properties

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Class do what it must.")]
		public static NType ANSrnCardinalityNativeType { get { return NObject.GetObject<NType>(ANSrnCardinalityTypeOf, true); } }
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Class do what it must.")]
		public static NType NativeType { get { return NObject.GetObject<NType>(ANType20RecordTypeOf, true); } }

		#endregion

		#endregion

		#region Fields

		/// <summary>
		/// Created once in the constructor and returned unchanged by the collection properties.
		/// They hold no element data, only the route to the owner's handle.
		/// </summary>
		private readonly AcquisitionSourceCollection _acquisitionSources;
		private readonly SegmentCollection _segments;
		private readonly SegmentVerticesCollection _segmentsVertices;
		private readonly TimeIndexCollection _timeIndexes;

		#endregion

		#region Constructors

		private ANType20Record(HNObject handle)
			: base(handle)
		{
			// Order matters: _segments must exist before _segmentsVertices, which is built on it.
			_acquisitionSources = new AcquisitionSourceCollection(this);
			_segments = new SegmentCollection(this);
			_segmentsVertices = new SegmentVerticesCollection(this, _segments);
			_timeIndexes = new TimeIndexCollection(this);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the source representation format from its two string parts. Both strings are
		/// wrapped as native strings that stay alive for the call and are released when the using
		/// blocks end, even if the call fails.
		/// </summary>
		public void SetSourceRepresentationFormat(string fileType, string decodingInstructions)
		{
			using (NStringWrapper hFileType = new NStringWrapper(fileType))
			using (NStringWrapper hDecodingInstructions = new NStringWrapper(decodingInstructions))
			{
				NResult.Check(ANType20RecordSetSourceRepresentationFormatN(SafeHandle, (HNString)hFileType, (HNString)hDecodingInstructions));
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reads and writes the cardinality value stored in the native record, passing it by value
		/// in both directions.
		/// </summary>
		public ANSrnCardinality SrnCardinality
		{
			get
			{
				ANSrnCardinality value;

				NResult.Check(ANType20RecordGetSrnCardinality(SafeHandle, out value));

				return value;
			}
			set { NResult.Check(ANType20RecordSetSrnCardinality(SafeHandle, value)); }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANFileFormat? SourceRepresentationFormat
		{
			// Reads the format together with a has-value flag. When the flag is false the result
			// is null, but the out struct is still disposed in the finally block, whichever branch
			// returns.
			get
			{
				ANFileFormat_ format;
				bool hasValue;

				NResult.Check(ANType20RecordGetSourceRepresentationFormat(SafeHandle, out format, out hasValue));

				try
				{
					return hasValue ? ANFileFormat_.ToStruct(ref format) : (ANFileFormat?)null;
				}
				finally
				{
					ANFileFormat_.Dispose(ref format);
				}
			}
			// Null is rejected with ArgumentException. A present value is converted into native
			// form, sent, and the native form is released in finally even when the native call
			// fails.
			set
			{
				if (value.HasValue)
				{
					ANFileFormat_ format;

					ANFileFormat_.Create(value.Value, out format);
					try
					{
						NResult.Check(ANType20RecordSetSourceRepresentationFormatEx(SafeHandle, ref format));
					}
					finally
					{
						ANFileFormat_.Dispose(ref format);
					}
				}
				else
				{
					throw new ArgumentException("SourceRepresentationFormat can not be null");
				}
			}
		}

		/// <summary>
		/// Read-only views of the two parts of the source representation format, each fetched as
		/// its own native string. Writing them happens through SetSourceRepresentationFormat or the
		/// SourceRepresentationFormat setter.
		/// </summary>
		public string FileType { get { return GetString(ANType20RecordGetSourceRepresentationFormatFileTypeN); } }
		public string DecodingInstructions { get { return GetString(ANType20RecordGetSourceRepresentationFormatDecodingInstructionsN); } }

		/// <summary>
		/// Unsigned representation number. The setter passes the value straight through without
		/// comparing it to MinRepresentationNumber or MaxRepresentationNumber.
		/// </summary>
		public uint RepresentationNumber
		{
			get
			{
				uint value;

				NResult.Check(ANType20RecordGetRepresentationNumber(SafeHandle, out value));

				return value;
			}
			set
			{
				NResult.Check(ANType20RecordSetRepresentationNumber(SafeHandle, value));
			}
		}

		/// <summary>
		/// Text value read and written through the GetString and SetString helpers with the native
		/// capture date range functions.
		/// </summary>
		public string CaptureDateRange
		{
			get { return GetString(ANType20RecordGetCaptureDateRangeN); }
			set { SetString(ANType20RecordSetCaptureDateRangeN, value); }
		}

		/// <summary>
		/// Each collection property returns the same instance on every call, so references held by
		/// callers stay bound to this record.
		/// </summary>
		public AcquisitionSourceCollection AcquisitionSources { get { return _acquisitionSources; } }

		public SegmentCollection Segments { get { return _segments; } }

		/// <summary>
		/// Vertex lists are addressed per segment. A segment index taken from Segments is the
		/// baseIndex that these vertex calls use.
		/// </summary>
		public SegmentVerticesCollection SegmentsVertices { get { return _segmentsVertices; } }

		public TimeIndexCollection TimeIndexes { get { return _timeIndexes; } }

		#endregion
	}
}
