using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Collections.ObjectModel;
using Neurotec.Drawing;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Represents an ANSI/NIST v.4 Type-21 record.
	/// </summary>
	public sealed class ANType21Record : ANAsciiBinaryRecord
	{
		#region Static

		#region Constants

		/// <summary>
		/// Specifies the index of the <c>MDI</c> field, which indicates "Medical data internal file pointer".
		/// </summary>
		public const int FieldMdi = 6;

		/// <summary>
		/// Specifies the index of the <c>AFT</c> field, which indicates "Associated context format".
		/// </summary>
		public const int FieldAft = 15;

		/// <summary>
		/// Specifies the index of the <c>SEG</c> field, which indicates "Segment".
		/// </summary>
		public const int FieldSeg = 16;

		/// <summary>
		/// Specifies the index of the <c>TIX</c> field, which indicates "Temporal index".
		/// </summary>
		public const int FieldTix = 19;

		/// <summary>
		/// Specifies the index of the <c>COM</c> field, which indicates "Comment".
		/// </summary>
		public const int FieldCom = 20;

		/// <summary>
		/// Specifies the index of the <c>ACN</c> field, which indicates "Associated context number".
		/// </summary>
		public const int FieldAcn = 21;

		/// <summary>
		/// Specifies the index of the <c>ICDR</c> field, which indicates "Image capture date range".
		/// </summary>
		public const int FieldIcdr = 22;

		/// <summary>
		/// Specifies the minimum <c>MDI</c> length.
		/// </summary>
		public const int MinMdiLength = 1;

		/// <summary>
		/// Specifies the maximum <c>MDI</c> length.
		/// </summary>
		public const int MaxMdiLength = 500;

		/// <summary>
		/// Specifies the minimum <c>ACN</c> (Associated Context Number).
		/// </summary>
		public const int MinAssociatedContextNumber = 1;

		/// <summary>
		/// Specifies the maximum <c>ACN</c> (Associated Context Number).
		/// </summary>
		public const int MaxAssociatedContextNumber = 255;

		/// <summary>
		/// Specifies the maximum associated context number length.
		/// </summary>
		public const int MaxAssociatedContextNumberLength = 3;

		/// <summary>
		/// Specifies the minimum number of segments.
		/// </summary>
		public const byte MinSegmentCount = 1;

		/// <summary>
		/// Specifies the maximum number of segments.
		/// </summary>
		public const byte MaxSegmentCount = 99;

		/// <summary>
		/// Specifies the minimum number of segment vertices (also indicating the minimum vertex index).
		/// </summary>
		public const byte MinSegmentVertexCount = 1;

		/// <summary>
		/// Specifies the maximum number of segment vertices (also indicating the maximum vertex index).
		/// </summary>
		public const byte MaxSegmentVertexCount = 99;

		/// <summary>
		/// Specifies the minimum segment internal file pointer length.
		/// </summary>
		public const byte MinSegmentInternalFilePointerLength = 1;

		/// <summary>
		/// Specifies the maximum segment internal file pointer length.
		/// </summary>
		public const byte MaxSegmentInternalFilePointerLength = 15;

		/// <summary>
		/// Specifies the maximum comment length.
		/// </summary>
		public const int MaxCommentLength = 126;

		#endregion

		#region Native methods

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordGetAssociatedContextFormat(HNObject hRecord, out ANFileFormat_ value, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordGetAssociatedContextFormatFileTypeN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordGetAssociatedContextFormatDecodingInstructionsN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordSetAssociatedContextFormatEx(HNObject hRecord, [In] ref ANFileFormat_ value);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordSetAssociatedContextFormatN(HNObject hRecord, HNString hFileType, HNString hDecodingInstructions);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordGetAssociatedContextNumber(HNObject hRecord, out uint value);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordSetAssociatedContextNumber(HNObject hRecord, uint value);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordGetCaptureDateRangeN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordSetCaptureDateRangeN(HNObject hRecord, HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordGetCommentN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANType21RecordSetCommentN(HNObject hRecord, HNString hValue);

		#endregion

		static ANType21Record()
		{
			// Registers the native type with its managed wrapper and factory, so handles of this
			// type come back as ANType21Record; ANMedicalDevice is passed as a related type.
			NTypeMap.Add(ANType21RecordTypeOf, typeof(ANType21Record), h => new ANType21Record(h), new Type[] { typeof(ANMedicalDevice) });
		}

		/// <summary>
		/// Gets the <see cref="NType"/> for the <see cref="ANType21Record"/> class.
		/// </summary>
		public static NType NativeType
		{
			// The native type object is looked up through the same type-of function registered in
			// the static constructor.
			get { return NObject.GetObject<NType>(ANType21RecordTypeOf, true); }
		}
		#endregion

		#region Collections
		/// <summary>
		/// Represents a collection of medical devices <see cref="ANMedicalDevice"/>.
		/// </summary>
		public sealed class MedicalDeviceCollection : DisposableStructCollection<ANMedicalDevice, ANMedicalDevice_>
		{
			#region Native methods
			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetMedicalDeviceCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetMedicalDevice(HNObject hRecord, int index, out ANMedicalDevice_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordSetMedicalDevice(HNObject hRecord, int index, [In] ref ANMedicalDevice_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordAddMedicalDevice(HNObject hRecord, [In] ref ANMedicalDevice_ value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordInsertMedicalDevice(HNObject hRecord, int index, [In] ref ANMedicalDevice_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordRemoveMedicalDeviceAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordClearMedicalDevices(HNObject hRecord);
			#endregion

			/// <summary>
			/// The owner supplies the native handle that every override below receives.
			/// </summary>
			internal MedicalDeviceCollection(ANType21Record owner)
				: base(owner)
			{
			}

			#region Overrides

			/// <summary>
			/// Gets a function that converts <see cref="NObject"/> to a collection object.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets a function that converts native structure to a managed one.
			/// </summary>
			protected override NTypes.NativeStructToStruct<ANMedicalDevice, ANMedicalDevice_> GetToStruct()
			{
				// Converts a native medical device struct into the managed ANMedicalDevice when an
				// item is read.
				return ANMedicalDevice_.ToStruct;
			}

			/// <summary>
			/// Gets a function that creates a native structure.
			/// </summary>
			protected override NTypes.CreateNativeStruct<ANMedicalDevice, ANMedicalDevice_> GetCreate()
			{
				// Used to build a native struct from a managed device before set, add or insert.
				return ANMedicalDevice_.Create;
			}

			/// <summary>
			/// Gets a function that disposes the native structure.
			/// </summary>
			protected override NTypes.DisposeNativeStruct<ANMedicalDevice_> GetDispose()
			{
				// Frees what Create or a native get allocated in a native struct; the base
				// collection pairs it with those calls.
				return ANMedicalDevice_.Dispose;
			}

			/// <summary>
			/// Gets a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out ANMedicalDevice_ value)
			{
				return ANType21RecordGetMedicalDevice(handle, index, out value);
			}

			/// <summary>
			/// Gets multiple values from the collection instance.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets all values from the collection instance. Memory is allocated by the method.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Sets a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, ref ANMedicalDevice_ value)
			{
				return ANType21RecordSetMedicalDevice(handle, index, ref value);
			}

			/// <summary>
			/// Appends new value to the native collection instance.
			/// </summary>
			protected override int AddNative(HNObject handle, ref ANMedicalDevice_ value)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Appends new value to the native collection instance and gets its index.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref ANMedicalDevice_ value, out int index)
			{
				// Add goes through this path because SupportsAddWithOutIndex is true; AddNative is
				// never the route used.
				return ANType21RecordAddMedicalDevice(handle, ref value, out index);
			}

			/// <summary>
			/// Inserts a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int InsertNative(HNObject handle, int index, ref ANMedicalDevice_ value)
			{
				return ANType21RecordInsertMedicalDevice(handle, index, ref value);
			}

			/// <summary>
			/// Removes a value from the native collection instance and gets the index of the removed value.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANMedicalDevice_ value, out int index)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets the count of elements in the collection instance.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType21RecordGetMedicalDeviceCount(handle, out value);
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}
			/// <summary>
			/// Removes a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANType21RecordRemoveMedicalDeviceAt(handle, index);
			}
			/// <summary>
			/// Removes a <paramref name="count"/> of values at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}
			/// <summary>
			/// Removes all values from the collection instance.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				return ANType21RecordClearMedicalDevices(handle);
			}

			/// <summary>
			/// Adds callback for the <see cref="NCollection.NCollectionChanged"/> <paramref name="hObject"/>.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Removes callback from the <see cref="NCollection.NCollectionChanged"/> <paramref name="hObject"/>.
			/// </summary>
			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets a flag determining whether this <see cref="NCollectionBase{T,TNative}"/> supports add or remove operations with output index.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				// Makes the base class route additions through AddWithOutIndexNative, which
				// returns the new index.
				get { return true; }
			}
			#endregion

			#region Public methods
			/// <summary>
			/// Adds a medical device to this collection.
			/// </summary>
			/// <param name="deviceType">The device type.</param>
			/// <param name="deviceManufacturer">The device manufacturer.</param>
			/// <param name="deviceMake">The device make.</param>
			/// <param name="deviceModel">The device model.</param>
			/// <param name="deviceSerialNumber">The device serial number.</param>
			/// <param name="comment">The comment.</param>
			/// <returns>
			/// The index of the added device.
			/// </returns>
			public int Add(string deviceType, string deviceManufacturer, string deviceMake, string deviceModel, string deviceSerialNumber, string comment)
			{
				// Builds the device from its parts and returns the index the native library
				// assigned to it.
				return base.Add(new ANMedicalDevice(deviceType, deviceManufacturer, deviceMake, deviceModel, deviceSerialNumber, comment));
			}

			/// <summary>
			/// Inserts a medical device at <paramref name="index"/> into this collection.
			/// </summary>
			/// <param name="index">The index.</param>
			/// <param name="deviceType">The device type.</param>
			/// <param name="deviceManufacturer">The device manufacturer.</param>
			/// <param name="deviceMake">The device make.</param>
			/// <param name="deviceModel">The device model.</param>
			/// <param name="deviceSerialNumber">The device serial number.</param>
			/// <param name="comment">The comment.</param>
			public void Insert(int index, string deviceType, string deviceManufacturer, string deviceMake, string deviceModel, string deviceSerialNumber,
				string comment)
			{
				// Index checking, if any, is done by the base collection or the native insert
				// call.
				base.Insert(index, new ANMedicalDevice(deviceType, deviceManufacturer, deviceMake, deviceModel, deviceSerialNumber, comment));
			}

			#endregion

		}

		/// <summary>
		/// Represents a collection of segments <see cref="ANSegment"/>.
		/// </summary>
		public sealed class SegmentCollection : DisposableStructCollection<ANSegment, ANSegment_>
		{
			#region Native methods
			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetSegmentCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetSegment(HNObject hRecord, int index, out ANSegment_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordSetSegment(HNObject hRecord, int index, [In] ref ANSegment_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordAddSegment(HNObject hRecord, [In] ref ANSegment_ value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordInsertSegment(HNObject hRecord, int index, [In] ref ANSegment_ value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordRemoveSegmentAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordClearSegments(HNObject hRecord);
			#endregion

			/// <summary>
			/// Segments have their vertices in SegmentVerticesCollection, which takes this
			/// collection as its base.
			/// </summary>
			internal SegmentCollection(ANType21Record owner)
				: base(owner)
			{
			}

			#region Overrides

			/// <summary>
			/// Gets a function that converts <see cref="NObject"/> to a collection object.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets a function that converts native structure to a managed one.
			/// </summary>
			protected override NTypes.NativeStructToStruct<ANSegment, ANSegment_> GetToStruct()
			{
				return ANSegment_.ToStruct;
			}

			/// <summary>
			/// Gets a function that creates a native structure.
			/// </summary>
			protected override NTypes.CreateNativeStruct<ANSegment, ANSegment_> GetCreate()
			{
				return ANSegment_.Create;
			}

			/// <summary>
			/// Gets a function that disposes the native structure.
			/// </summary>
			protected override NTypes.DisposeNativeStruct<ANSegment_> GetDispose()
			{
				return ANSegment_.Dispose;
			}

			/// <summary>
			/// Gets a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out ANSegment_ value)
			{
				return ANType21RecordGetSegment(handle, index, out value);
			}

			/// <summary>
			/// Gets multiple values from the collection instance.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets all values from the collection instance. Memory is allocated by the method.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Sets a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, ref ANSegment_ value)
			{
				return ANType21RecordSetSegment(handle, index, ref value);
			}

			/// <summary>
			/// Appends new value to the native collection instance.
			/// </summary>
			protected override int AddNative(HNObject handle, ref ANSegment_ value)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Appends new value to the native collection instance and gets its index.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegment_ value, out int index)
			{
				// Returns the index of the new segment; that index is the one the vertex
				// collection uses to reach its points.
				return ANType21RecordAddSegment(handle, ref value, out index);
			}

			/// <summary>
			/// Inserts a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int InsertNative(HNObject handle, int index, ref ANSegment_ value)
			{
				return ANType21RecordInsertSegment(handle, index, ref value);
			}

			/// <summary>
			/// Removes a value from the native collection instance and gets the index of the removed value.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegment_ value, out int index)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets the count of elements in the collection instance.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType21RecordGetSegmentCount(handle, out value);
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}
			/// <summary>
			/// Removes a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				// Removing a segment shifts later indexes down, so any vertex access for a later
				// segment must use the new index.
				return ANType21RecordRemoveSegmentAt(handle, index);
			}
			/// <summary>
			/// Removes a <paramref name="count"/> of values at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}
			/// <summary>
			/// Removes all values from the collection instance.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				// Clearing drops every segment in the native record at once.
				return ANType21RecordClearSegments(handle);
			}

			/// <summary>
			/// Adds callback for the <see cref="NCollection.NCollectionChanged"/> <paramref name="hObject"/>.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Removes callback from the <see cref="NCollection.NCollectionChanged"/> <paramref name="hObject"/>.
			/// </summary>
			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets a flag determining whether this <see cref="NCollectionBase{T,TNative}"/> supports add or remove operations with output index.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				// Routes additions through AddWithOutIndexNative so the caller gets the new
				// segment index.
				get { return true; }
			}
			#endregion
		}

		/// <summary>
		/// Represents a collection of segment vertices <see cref="Point"/>.
		/// </summary>
		public sealed class SegmentVerticesCollection : StructArrayCollection<Point, ANSegment>
		{
			#region Native methods
			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetSegmentVertexCount(HNObject hRecord, int minutiaIndex, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetSegmentVertex(HNObject hRecord, int minutiaIndex, int index, out Point value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetSegmentVertices(HNObject hRecord, int minutiaIndex, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordSetSegmentVertex(HNObject hRecord, int minutiaIndex, int index, [In] ref Point value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordAddSegmentVertex(HNObject hRecord, int minutiaIndex, [In] ref Point value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordInsertSegmentVertex(HNObject hRecord, int minutiaIndex, int index, [In] ref Point value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordRemoveSegmentVertexAt(HNObject hRecord, int minutiaIndex, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordClearSegmentVertices(HNObject hRecord, int minutiaIndex);
			#endregion

			/// <summary>
			/// The segment collection is the base: every call here carries the segment index as
			/// baseIndex.
			/// </summary>
			internal SegmentVerticesCollection(ANType21Record owner, SegmentCollection segmentCollection)
				: base(owner, segmentCollection)
			{
			}

			#region Overrides

			/// <summary>
			/// Gets a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int GetNative(HNObject handle, int baseIndex, int index, out Point value)
			{
				// baseIndex selects the segment and index selects the vertex within it; the native
				// parameter named minutiaIndex receives the segment index.
				return ANType21RecordGetSegmentVertex(handle, baseIndex, index, out value);
			}

			/// <summary>
			/// Gets multiple values from the collection instance.
			/// </summary>
			protected override int GetAllNative(HNObject handle, int baseIndex, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets all values from the collection instance. Memory is allocated by the method.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, int baseIndex, out IntPtr arValues, out int valueCount)
			{
				// The native side allocates the array and returns its length; the base class
				// copies the points out and frees it.
				return ANType21RecordGetSegmentVertices(handle, baseIndex, out arValues, out valueCount);
			}

			/// <summary>
			/// Sets a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int SetNative(HNObject handle, int baseIndex, int index, ref Point value)
			{
				return ANType21RecordSetSegmentVertex(handle, baseIndex, index, ref value);
			}

			/// <summary>
			/// Appends new value to the native collection instance.
			/// </summary>
			protected override int AddNative(HNObject handle, int baseIndex, ref Point value)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Appends new value to the native collection instance and gets its index.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, int baseIndex, ref Point value, out int index)
			{
				// Appends a point to the segment given by baseIndex and returns its position
				// within that segment.
				return ANType21RecordAddSegmentVertex(handle, baseIndex, ref value, out index);
			}

			/// <summary>
			/// Inserts a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int InsertNative(HNObject handle, int baseIndex, int index, ref Point value)
			{
				return ANType21RecordInsertSegmentVertex(handle, baseIndex, index, ref value);
			}

			/// <summary>
			/// Removes a value from the native collection instance and gets the index of the removed value.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, int baseIndex, ref Point value, out int index)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets the count of elements in the collection instance.
			/// </summary>
			protected override int GetCountNative(HNObject handle, int baseIndex, out int value)
			{
				return ANType21RecordGetSegmentVertexCount(handle, baseIndex, out value);
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, int baseIndex, out int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, int baseIndex, int value)
			{
				throw new NotSupportedException();
			}
			/// <summary>
			/// Removes a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int baseIndex, int index)
			{
				// Removing a vertex shifts later vertices of the same segment down by one.
				return ANType21RecordRemoveSegmentVertexAt(handle, baseIndex, index);
			}
			/// <summary>
			/// Removes a <paramref name="count"/> of values at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int baseIndex, int index, int count)
			{
				throw new NotImplementedException();
			}
			/// <summary>
			/// Removes all values from the collection instance.
			/// </summary>
			protected override int ClearNative(HNObject handle, int baseIndex)
			{
				// Clears only the vertices of the segment at baseIndex; the segment itself stays.
				return ANType21RecordClearSegmentVertices(handle, baseIndex);
			}

			/// <summary>
			/// Gets a flag determining whether this <see cref="NCollectionBase{T,TNative}"/> supports add or remove operations with output index.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			/// <summary>
			/// Gets a flag determining whether this <see cref="StructArrayCollection{T,TS}"/> supports getting all values with memory allocated by the native method.
			/// </summary>
			protected override bool SupportsGetAllOut
			{
				// Reading all vertices uses the native-allocated array path through
				// GetAllOutNative.
				get { return true; }
			}

			/// <summary>
			/// Gets a flag determining whether this <see cref="StructArrayCollection{T,TS}"/> supports <c>getAll</c> method.
			/// </summary>
			protected override bool SupportsGetAll
			{
				// The caller-buffer path is turned off, so GetAllNative is never chosen for
				// reading all vertices.
				get { return false; }
			}

			#endregion
		}

		/// <summary>
		/// Represents a collection of time indexes <see cref="ANTimeIndex"/>.
		/// </summary>
		public sealed class TimeIndexCollection : StructCollection<ANTimeIndex>
		{
			#region Native methods
			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetTimeIndexCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetTimeIndex(HNObject hRecord, int index, out ANTimeIndex value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordGetTimeIndexes(HNObject hRecord, out IntPtr arValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordSetTimeIndex(HNObject hRecord, int index, [In] ref ANTimeIndex value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordAddTimeIndex(HNObject hRecord, [In] ref ANTimeIndex value, out int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordInsertTimeIndex(HNObject hRecord, int index, [In] ref ANTimeIndex value);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordRemoveTimeIndexAt(HNObject hRecord, int index);

			[DllImport("NBiometrics")]
			private static extern int ANType21RecordClearTimeIndexes(HNObject hRecord);
			#endregion

			/// <summary>
			/// Time indexes are plain structs with no native resources, so this uses
			/// StructCollection without create or dispose hooks.
			/// </summary>
			internal TimeIndexCollection(ANType21Record owner) : base(owner) { }

			#region Overrides

			/// <summary>
			/// Gets a function that converts <see cref="NObject"/> to a collection object.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out ANTimeIndex value)
			{
				// The struct is read straight from native memory as ANTimeIndex, with no
				// conversion step.
				return ANType21RecordGetTimeIndex(handle, index, out value);
			}

			/// <summary>
			/// Gets multiple values from the collection instance.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets all values from the collection instance. Memory is allocated by the method.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				// The native library allocates the returned array; the base class reads valueCount
				// items from it and releases it.
				return ANType21RecordGetTimeIndexes(handle, out arValues, out valueCount);
			}

			/// <summary>
			/// Sets a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, ref ANTimeIndex value)
			{
				return ANType21RecordSetTimeIndex(handle, index, ref value);
			}

			/// <summary>
			/// Appends new value to the native collection instance.
			/// </summary>
			protected override int AddNative(HNObject handle, ref ANTimeIndex value)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Appends new value to the native collection instance and gets its index.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref ANTimeIndex value, out int index)
			{
				// Returns the index the native library gave the new time index.
				return ANType21RecordAddTimeIndex(handle, ref value, out index);
			}

			/// <summary>
			/// Inserts a value at <paramref name="index"/> to the collection instance.
			/// </summary>
			protected override int InsertNative(HNObject handle, int index, ref ANTimeIndex value)
			{
				return ANType21RecordInsertTimeIndex(handle, index, ref value);
			}

			/// <summary>
			/// Removes a value from the native collection instance and gets the index of the removed value.
			/// </summary>
			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANTimeIndex value, out int index)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets the count of elements in the collection instance.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType21RecordGetTimeIndexCount(handle, out value);
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Gets or sets the count of the allocated elements in the collection instance.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}
			/// <summary>
			/// Removes a value at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				// Removing an entry shifts later entries down by one.
				return ANType21RecordRemoveTimeIndexAt(handle, index);
			}
			/// <summary>
			/// Removes a <paramref name="count"/> of values at <paramref name="index"/> from the collection instance.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}
			/// <summary>
			/// Removes all values from the collection instance.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				return ANType21RecordClearTimeIndexes(handle);
			}

			/// <summary>
			/// Adds callback for the <see cref="NCollection.NCollectionChanged"/> <paramref name="hObject"/>.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Removes callback from the <see cref="NCollection.NCollectionChanged"/> <paramref name="hObject"/>.
			/// </summary>
			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Gets a flag determining whether this collection supports add operations with output index.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				// Additions go through AddWithOutIndexNative, which also reports the new index.
				get { return true; }
			}
			/// <summary>
			/// Gets a flag determining whether this collection supports <c>getAll</c> method.
			/// </summary>
			protected override bool SupportsGetAll
			{
				// The caller-buffer path is off, so reading all items never reaches GetAllNative.
				get { return false; }
			}

			/// <summary>
			/// Gets a flag determining whether this collection supports getting all values with memory allocated by the native method.
			/// </summary>
			protected override bool SupportsGetAllOut
			{
				// Reading all items uses GetAllOutNative, where the native side allocates the
				// array.
				get { return true; }
			}

			#endregion
		}
		
		#endregion

		#region Private fields

		private readonly MedicalDeviceCollection _medicalDevices;
		private readonly SegmentCollection _segments;
		private readonly SegmentVerticesCollection _segmentsVertices;
		private readonly TimeIndexCollection _timeIndexes;

		#endregion

		/// <summary>
		/// Only reachable through the factory registered in the static constructor, which wraps an
		/// existing native handle.
		/// </summary>
		private ANType21Record(HNObject handle)
			: base(handle)
		{
			// The collections hold no data of their own; each one reads and writes the native
			// record through this owner on every access.
			_medicalDevices = new MedicalDeviceCollection(this);
			_segments = new SegmentCollection(this);
			// The vertex collection is built on top of the segment collection, so _segments must
			// be created before it; vertices are addressed by a segment index into that
			// collection.
			_segmentsVertices = new SegmentVerticesCollection(this, _segments);
			_timeIndexes = new TimeIndexCollection(this);
		}

		/// <summary>
		/// Sets the record's associated context format values.
		/// </summary>
		public void SetAssociatedContextFormat(string fileType, string decodingInstructions)
		{
			// Both strings are wrapped before the call and released when the using blocks end,
			// after the native call has returned.
			using (NStringWrapper fileTypeWrapper = new NStringWrapper(fileType))
			using (NStringWrapper decodingInstructionsWrapper = new NStringWrapper(decodingInstructions))
			{
				// Sets file type and decoding instructions together in one native call, so either
				// both are applied or the call fails as a whole.
				NResult.Check(ANType21RecordSetAssociatedContextFormatN(SafeHandle, (HNString)fileTypeWrapper, (HNString)decodingInstructionsWrapper));
			}
		}

		/// <summary>
		/// Gets or sets the associated context format.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANFileFormat? AssociatedContextFormat
		{
			get
			{
				ANFileFormat_ result;
				bool hasValue;
				// Native call first; result is only read after the check passes, so a failed call
				// throws before any struct conversion or disposal happens.
				NResult.Check(ANType21RecordGetAssociatedContextFormat(SafeHandle, out result, out hasValue));
				// The native struct may own unmanaged strings, so it is disposed in finally even
				// when hasValue is false or ToStruct throws.
				try
				{
					// When hasValue is false the field is absent and the getter returns null
					// rather than a default-built format.
					return hasValue ? ANFileFormat_.ToStruct(ref result) : (ANFileFormat?)null;
				}
				finally
				{
					ANFileFormat_.Dispose(ref result);
				}
			}
			set
			{
				// Null is rejected here, so the property cannot be used to clear the field; a
				// format value must always be supplied to the setter.
				if (value != null)
				{
					ANFileFormat_ valueStruct;
					// Create builds a native struct from the managed value; it must be paired with
					// Dispose below or its native memory is kept.
					ANFileFormat_.Create(value.Value, out valueStruct);
					try
					{
						NResult.Check(ANType21RecordSetAssociatedContextFormatEx(SafeHandle, ref valueStruct));
					}
					finally
					{
						// Disposed after the native call returns, so the native side must not keep
						// pointers into this struct past the call.
						ANFileFormat_.Dispose(ref valueStruct);
					}
				}
				else
				{
					// Thrown for null only; a non-null value that the native library rejects
					// surfaces through NResult.Check instead.
					throw new ArgumentException("AssociatedContextFormat can not be null");
				}
			}
		}

		/// <summary>
		/// Gets the file type.
		/// </summary>
		public string FileType
		{
			// Read-only view of the file type part of the associated context format; it is changed
			// through SetAssociatedContextFormat or AssociatedContextFormat.
			get { return GetString(ANType21RecordGetAssociatedContextFormatFileTypeN); }
		}

		/// <summary>
		/// Gets the decoding instructions.
		/// </summary>
		public string DecodingInstructions
		{
			// Read-only view of the decoding instructions part of the associated context format;
			// it changes together with the file type.
			get { return GetString(ANType21RecordGetAssociatedContextFormatDecodingInstructionsN); }
		}

		/// <summary>
		/// Gets or sets the associated context number.
		/// </summary>
		public uint AssociatedContextNumber
		{
			get
			{
				uint result;
				// Range checks on the number, if any, are left to the native library;
				// NResult.Check turns a failure code into an exception.
				NResult.Check(ANType21RecordGetAssociatedContextNumber(SafeHandle, out result));
				return result;
			}
			set
			{
				// Values outside MinAssociatedContextNumber to MaxAssociatedContextNumber, 1 to
				// 255, are not checked here; any such check happens natively.
				NResult.Check(ANType21RecordSetAssociatedContextNumber(SafeHandle, value));
			}
		}

		/// <summary>
		/// Gets or sets the comment.
		/// </summary>
		public string Comment
		{
			get { return GetString(ANType21RecordGetCommentN); }
			// The length limit of MaxCommentLength, 126 characters, is not checked on this side
			// before the string is passed to the native setter.
			set { SetString(ANType21RecordSetCommentN, value); }
		}

		/// <summary>
		/// Gets or sets the capture date range.
		/// </summary>
		public string CaptureDateRange
		{
			get { return GetString(ANType21RecordGetCaptureDateRangeN); }
			// The date range is passed through as a plain string with no parsing or format check
			// on the managed side.
			set { SetString(ANType21RecordSetCaptureDateRangeN, value); }
		}

		/// <summary>
		/// Gets the medical devices.
		/// </summary>
		public MedicalDeviceCollection MedicalDevices
		{
			// The same collection instance is returned on every call; it reads live data from the
			// native record.
			get { return _medicalDevices; }
		}

		/// <summary>
		/// Gets the segments.
		/// </summary>
		public SegmentCollection Segments
		{
			get { return _segments; }
		}

		/// <summary>
		/// Gets the segments vertices.
		/// </summary>
		public SegmentVerticesCollection SegmentsVertices
		{
			// Vertex access needs a segment index as well as a vertex index, since the points are
			// held per segment.
			get { return _segmentsVertices; }
		}

		/// <summary>
		/// Gets the time indexes.
		/// </summary>
		public TimeIndexCollection TimeIndexes
		{
			// Returns the single collection made in the constructor; it holds no copy of the data.
			get { return _timeIndexes; }
		}
	}
}
