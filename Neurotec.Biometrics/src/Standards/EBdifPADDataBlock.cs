/*
 * Wraps a native presentation attack detection data block held by the NBiometrics library. Each
 * scalar property read or write is a P/Invoke call on the object's SafeHandle, and no scalar value
 * is kept on the managed side. The public constructor gets a new native handle from Create. The
 * private handle constructor, also reached through the factory lambda registered in the static
 * constructor, builds three collection wrappers bound to that one owner. Each nested collection
 * forwards its supported list operations to matching native exports and throws
 * NotSupportedException for the rest, while the nullable properties map an absent native value to
 * null.
 */
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Collections.ObjectModel;
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Represents an PAD data block.
	/// </summary>
	public sealed class EBdifPADDataBlock : NObject
	{
		#region Nested types

		/// <summary>
		/// Represents a score block collection.
		/// </summary>
		public sealed class ScoreBlockCollection : StructCollection<BdifQualityBlock>
		{
			#region Imports
			/// <summary>
			/// Native exports for the score block list. Each takes the owning block's handle first
			/// and returns an int status code, which the overrides below hand back unchanged. Reads
			/// fill an out BdifQualityBlock, and writes pass one by reference.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetScoreBlockCount(HNObject hEBdifPADDataBlock, out Int32 value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetScoreBlockCapacity(HNObject hEBdifPADDataBlock, out Int32 value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockSetScoreBlockCapacity(HNObject hEBdifPADDataBlock, Int32 value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetScoreBlocks(HNObject hEBdifPADDataBlock, out IntPtr arValues, out Int32 valueCount);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetScoreBlock(HNObject hEBdifPADDataBlock, Int32 index, out BdifQualityBlock value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockSetScoreBlock(HNObject hEBdifPADDataBlock, Int32 index, [In] ref BdifQualityBlock value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockAddScoreBlock(HNObject hEBdifPADDataBlock, [In] ref BdifQualityBlock value, out Int32 index);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockInsertScoreBlock(HNObject hEBdifPADDataBlock, Int32 index, [In] ref BdifQualityBlock value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockRemoveScoreBlockAt(HNObject hEBdifPADDataBlock, Int32 index);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockClearScoreBlocks(HNObject hEBdifPADDataBlock);
			#endregion

			/// <summary>
			/// Internal, so outside code cannot build one; the owning block creates exactly one in
			/// its private constructor.
			/// </summary>
			internal ScoreBlockCollection(EBdifPADDataBlock owner) : base(owner) { }

			#region Overrides

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// Score blocks are plain structs, so there is no object-to-collection conversion
				// and this path throws.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Copies the score block at index straight into the out struct.
			/// </summary>
			protected override int GetNative(HNObject handle, Int32 index, out BdifQualityBlock value)
			{
				return EBdifPADDataBlockGetScoreBlock(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, Int32 valuesLength)
			{
				// The caller-allocated buffer form of a bulk read has no export here.
				// SupportsGetAll returns false to match, and bulk reads use GetAllOutNative
				// instead.
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out Int32 valueCount)
			{
				// The native side supplies the array pointer and element count through arValues
				// and valueCount. This out-pointer form is the only bulk read this collection
				// implements.
				return EBdifPADDataBlockGetScoreBlocks(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, Int32 index, ref BdifQualityBlock value)
			{
				return EBdifPADDataBlockSetScoreBlock(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref BdifQualityBlock value)
			{
				// Plain add has no export. Adding goes through AddWithOutIndexNative, which also
				// reports the index the native list gave the new entry.
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref BdifQualityBlock value, out Int32 index)
			{
				// The value is passed by ref to match the [In] ref import. The returned index
				// tells where the block landed.
				return EBdifPADDataBlockAddScoreBlock(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, Int32 index, ref BdifQualityBlock value)
			{
				return EBdifPADDataBlockInsertScoreBlock(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref BdifQualityBlock value, out Int32 index)
			{
				// Removal by value is not exported, so entries can only be removed by position
				// through RemoveAtNative or all at once through ClearNative.
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out Int32 value)
			{
				return EBdifPADDataBlockGetScoreBlockCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out Int32 value)
			{
				return EBdifPADDataBlockGetScoreBlockCapacity(handle, out value);
			}

			/// <summary>
			/// Of the three lists, only score blocks expose capacity; the other two collections
			/// throw for both the capacity getter and setter.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, Int32 value)
			{
				return EBdifPADDataBlockSetScoreBlockCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, Int32 index)
			{
				return EBdifPADDataBlockRemoveScoreBlockAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, Int32 index, Int32 count)
			{
				// With no range export, removing several entries takes one RemoveAtNative call per
				// entry.
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return EBdifPADDataBlockClearScoreBlocks(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				// Change notifications are not offered for this list, so both subscribing and
				// unsubscribing throw.
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override Boolean SupportsAddWithOutIndex
			{
				// True, matching the add path that works here: AddWithOutIndexNative is
				// implemented while AddNative throws.
				get { return true; }
			}

			protected override Boolean SupportsGetAll
			{
				get { return false; }
			}

			protected override Boolean SupportsGetAllOut
			{
				// True because GetAllOutNative is the working bulk read, in contrast to
				// SupportsGetAll above.
				get { return true; }
			}

			#endregion
		}

		/// <summary>
		/// Represents an extended data block collection.
		/// </summary>
		public sealed class ExtendedDataBlockCollection : DisposableStructCollection<EBdifExtendedDataBlock, EBdifExtendedDataBlock_>
		{
			#region Imports
			/// <summary>
			/// Native exports for the extended data block list. They exchange the native layout
			/// EBdifExtendedDataBlock_ rather than the public EBdifExtendedDataBlock, and no
			/// capacity export is declared.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetExtendedDataBlockCount(HNObject hEBdifPADDataBlock, out Int32 value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetExtendedDataBlocks(HNObject hEBdifPADDataBlock, out IntPtr arValues, out Int32 valueCount);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetExtendedDataBlock(HNObject hEBdifPADDataBlock, Int32 index, out EBdifExtendedDataBlock_ value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockSetExtendedDataBlock(HNObject hEBdifPADDataBlock, Int32 index, [In] ref EBdifExtendedDataBlock_ value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockAddExtendedDataBlock(HNObject hEBdifPADDataBlock, [In] ref EBdifExtendedDataBlock_ value, out Int32 index);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockInsertExtendedDataBlock(HNObject hEBdifPADDataBlock, Int32 index, [In] ref EBdifExtendedDataBlock_ value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockRemoveExtendedDataBlockAt(HNObject hEBdifPADDataBlock, Int32 index);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockClearExtendedDataBlocks(HNObject hEBdifPADDataBlock);
			#endregion

			/// <summary>
			/// Created once per owning block in its private constructor, like the other two
			/// collections.
			/// </summary>
			internal ExtendedDataBlockCollection(EBdifPADDataBlock owner) : base(owner) { }

			#region Overrides

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override NTypes.NativeStructToStruct<EBdifExtendedDataBlock, EBdifExtendedDataBlock_> GetToStruct()
			{
				// This delegate and the two below all come from EBdifExtendedDataBlock_. Together
				// they pair a conversion from native to managed form, a builder of the native form
				// from a managed value, and a release step for a native struct.
				return EBdifExtendedDataBlock_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<EBdifExtendedDataBlock, EBdifExtendedDataBlock_> GetCreate()
			{
				return EBdifExtendedDataBlock_.Create;
			}

			protected override NTypes.DisposeNativeStruct<EBdifExtendedDataBlock_> GetDispose()
			{
				// Supplies the release step for native structs used by this disposable collection.
				return EBdifExtendedDataBlock_.Dispose;
			}

			protected override int GetNative(HNObject handle, Int32 index, out EBdifExtendedDataBlock_ value)
			{
				// The out value is in native layout, not the public EBdifExtendedDataBlock type
				// that the collection exposes.
				return EBdifPADDataBlockGetExtendedDataBlock(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, Int32 valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out Int32 valueCount)
			{
				// Unlike score blocks, both bulk read forms throw here, and no SupportsGetAll or
				// SupportsGetAllOut override is given.
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, Int32 index, ref EBdifExtendedDataBlock_ value)
			{
				// Overwrites the element at index with the native struct, passed by ref to match
				// the [In] ref import.
				return EBdifPADDataBlockSetExtendedDataBlock(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref EBdifExtendedDataBlock_ value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref EBdifExtendedDataBlock_ value, out Int32 index)
			{
				// The only working add path; SupportsAddWithOutIndex returns true to match.
				return EBdifPADDataBlockAddExtendedDataBlock(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, Int32 index, ref EBdifExtendedDataBlock_ value)
			{
				return EBdifPADDataBlockInsertExtendedDataBlock(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref EBdifExtendedDataBlock_ value, out Int32 index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out Int32 value)
			{
				return EBdifPADDataBlockGetExtendedDataBlockCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out Int32 value)
			{
				// Capacity can be neither read nor preset for this list.
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, Int32 value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, Int32 index)
			{
				return EBdifPADDataBlockRemoveExtendedDataBlockAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, Int32 index, Int32 count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Empties the whole list in one native call; removing single entries goes through
				// RemoveAtNative.
				return EBdifPADDataBlockClearExtendedDataBlocks(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override Boolean SupportsAddWithOutIndex
			{
				get { return true; }
			}
			#endregion
		}

		/// <summary>
		/// Represents an challenge collection.
		/// </summary>
		public sealed class ChallengeCollection : NObjectCollection<NBuffer>
		{
			#region Imports
			/// <summary>
			/// Native exports for the challenge list. These trade object handles (HNObject) rather
			/// than structs. The parameter named hRecord receives the PAD block's handle from the
			/// overrides below.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetChallengeCount(HNObject hRecord, out Int32 value);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockGetChallengeN(HNObject hRecord, Int32 index, out HNObject hValue);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockSetChallengeN(HNObject hRecord, Int32 index, HNObject hValue);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockAddChallengeN(HNObject hRecord, HNObject hValue, out Int32 index);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockInsertChallengeN(HNObject hRecord, Int32 index, HNObject hValue);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockRemoveChallengeAt(HNObject hRecord, Int32 index);
			[DllImport("NBiometrics")]
			private static extern int EBdifPADDataBlockClearChallenges(HNObject hRecord);
			#endregion

			/// <summary>
			/// Holds NBuffer objects, so elements are exchanged as handles instead of copied
			/// structs.
			/// </summary>
			internal ChallengeCollection(EBdifPADDataBlock owner) : base(owner) { }

			#region Overrides

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, Int32 index, out HNObject hValue)
			{
				// Returns through hValue a handle to the challenge object at index.
				return EBdifPADDataBlockGetChallengeN(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, Int32 valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out Int32 valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, Int32 index, HNObject hValue)
			{
				// Stores the object behind hValue at position index.
				return EBdifPADDataBlockSetChallengeN(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out Int32 index)
			{
				// Appends the object behind hValue and reports the index it received. This is the
				// only add path, since AddNative throws.
				return EBdifPADDataBlockAddChallengeN(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, Int32 index, HNObject hValue)
			{
				return EBdifPADDataBlockInsertChallengeN(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out Int32 index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out Int32 value)
			{
				return EBdifPADDataBlockGetChallengeCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out Int32 value)
			{
				// As with extended data blocks, capacity is not available for challenges.
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, Int32 value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, Int32 index)
			{
				return EBdifPADDataBlockRemoveChallengeAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, Int32 index, Int32 count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Removes every challenge in one native call.
				return EBdifPADDataBlockClearChallenges(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override Boolean SupportsAddWithOutIndex
			{
				get { return true; }
			}
			#endregion
		}

		#endregion

		#region Imports
		/// <summary>
		/// Exports for the block itself: a type query, a constructor, and getter and setter pairs.
		/// Each optional value, risk level and capture date and time, has two setter overloads. One
		/// takes the value by reference; the other takes an IntPtr so that a null pointer can be
		/// passed.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockTypeOf(out HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockCreate(out HNObject hEBdifPADDataBlock);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockGetDecision(HNObject hEBdifPADDataBlock, out EBdifPADDecision value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetDecision(HNObject hEBdifPADDataBlock, EBdifPADDecision value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockGetCaptureContext(HNObject hEBdifPADDataBlock, out EBdifPADCaptureContext value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetCaptureContext(HNObject hEBdifPADDataBlock, EBdifPADCaptureContext value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockGetSupervisionLevel(HNObject hEBdifPADDataBlock, out EBdifPADSupervisionLevel value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetSupervisionLevel(HNObject hEBdifPADDataBlock, EBdifPADSupervisionLevel value);
		/// <summary>
		/// Reports the byte and a separate hasValue flag, so a stored value and "not set" can be
		/// told apart.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockGetRiskLevel(HNObject hEBdifPADDataBlock, out Byte pValue, out Boolean hasValue);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetRiskLevel(HNObject hEBdifPADDataBlock, ref Byte value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetRiskLevel(HNObject hEBdifPADDataBlock, IntPtr value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockGetCriteriaCategory(HNObject hEBdifPADDataBlock, out EBdifPADCriteriaCategory value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetCriteriaCategory(HNObject hEBdifPADDataBlock, EBdifPADCriteriaCategory value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockGetParameterN(HNObject hRecord, out HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetParameterN(HNObject hRecord, HNObject hValue);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockGetCaptureDateAndTime(HNObject hRecord, out BdifCaptureDateTime value, out Boolean hasValue);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetCaptureDateAndTime(HNObject hRecord, ref BdifCaptureDateTime value);
		[DllImport("NBiometrics")]
		private static extern int EBdifPADDataBlockSetCaptureDateAndTime(HNObject hRecord, IntPtr value);
		#endregion

		#region Private fields

		/// <summary>
		/// Assigned once per instance and never replaced. The three collection properties return
		/// these same objects, so a collection reference stays tied to this block.
		/// </summary>
		private readonly ScoreBlockCollection _scoreBlocks;
		private readonly ExtendedDataBlockCollection _extendedDataBlocks;
		private readonly ChallengeCollection _challenges;
		#endregion

		#region Constructors

		/// <summary>
		/// Registers the native type query and this managed type together with a factory lambda.
		/// The lambda wraps a handle through the private constructor, so those wrappers also get
		/// their three collections.
		/// </summary>
		static EBdifPADDataBlock()
		{
			NTypeMap.Add(new GetObjectPlain(EBdifPADDataBlockTypeOf), typeof(EBdifPADDataBlock), new FromHandlePlain(h => new EBdifPADDataBlock(h)), new Type[] { typeof(EBdifPADDataBlock) });
		}

		/// <summary>
		/// Asks the native library for a new block handle and checks the status with NResult.Check
		/// before returning it. Because the method is static, it can run inside the public
		/// constructor's this(Create()) call, before the base class receives the handle.
		/// </summary>
		private static HNObject Create()
		{
			HNObject hEBdifPADDataBlock;
			NResult.Check(EBdifPADDataBlockCreate(out hEBdifPADDataBlock));
			return hEBdifPADDataBlock;
		}

		/// <summary>
		/// Gets the NType of EBdifPADDataBlock.
		/// </summary>
		public static NType NativeType
		{
			// Looks up the NType through the same type query that the static constructor
			// registered.
			get { return GetObject<NType>(new GetObjectPlain(EBdifPADDataBlockTypeOf), true); }
		}

		/// <summary>
		/// The collections are built after base(handle), and each receives this instance as its
		/// owner.
		/// </summary>
		private EBdifPADDataBlock(HNObject handle)
			: base(handle)
		{
			_scoreBlocks = new ScoreBlockCollection(this);
			_extendedDataBlocks = new ExtendedDataBlockCollection(this);
			_challenges = new ChallengeCollection(this);
		}

		/// <summary>
		/// Constructs an empty block.
		/// </summary>
		public EBdifPADDataBlock()
			: this(Create())
		{
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets presentation attack detection decision.
		/// </summary>
		public EBdifPADDecision Decision
		{
			// Each access calls the native getter, so the result reflects the block's current
			// native state.
			get
			{
				EBdifPADDecision value;
				NResult.Check(EBdifPADDataBlockGetDecision(SafeHandle, out value));
				return value;
			}
			// The enum value is passed through with no managed-side validation.
			set { NResult.Check(EBdifPADDataBlockSetDecision(SafeHandle, value)); }
		}

		/// <summary>
		/// Gets or sets presentation attack detection capture context.
		/// </summary>
		public EBdifPADCaptureContext CaptureContext
		{
			get
			{
				EBdifPADCaptureContext value;
				// Same direct native read as Decision, with the status checked before the value is
				// returned.
				NResult.Check(EBdifPADDataBlockGetCaptureContext(SafeHandle, out value));
				return value;
			}
			set { NResult.Check(EBdifPADDataBlockSetCaptureContext(SafeHandle, value)); }
		}

		/// <summary>
		/// Gets or sets presentation attack detection supervision level.
		/// </summary>
		public EBdifPADSupervisionLevel SupervisionLevel
		{
			get
			{
				EBdifPADSupervisionLevel value;
				// Same read pattern as the other enum properties.
				NResult.Check(EBdifPADDataBlockGetSupervisionLevel(SafeHandle, out value));
				return value;
			}
			set { NResult.Check(EBdifPADDataBlockSetSupervisionLevel(SafeHandle, value)); }
		}

		/// <summary>
		/// Gets or sets presentation attack detection risk level. Null if not set.
		/// </summary>
		public Byte? RiskLevel
		{
			get
			{
				Byte value;
				Boolean hasValue;
				// The native call fills both the byte and the flag. If hasValue is false, any
				// value in the byte is ignored and null is returned.
				NResult.Check(EBdifPADDataBlockGetRiskLevel(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}

				return value;
			}
			set
			{
				// Example: assigning 5 copies it into the local val, because a ref argument needs
				// a variable rather than the Value property; the ref overload then receives it.
				// Assigning null instead selects the IntPtr overload and passes IntPtr.Zero, a
				// null pointer.
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(EBdifPADDataBlockSetRiskLevel(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(EBdifPADDataBlockSetRiskLevel(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Gets or sets presentation attack detection criteria category.
		/// </summary>
		public EBdifPADCriteriaCategory CriteriaCategory
		{
			get
			{
				EBdifPADCriteriaCategory value;
				// Follows the same checked read pattern as the other enum properties.
				NResult.Check(EBdifPADDataBlockGetCriteriaCategory(SafeHandle, out value));
				return value;
			}
			set { NResult.Check(EBdifPADDataBlockSetCriteriaCategory(SafeHandle, value)); }
		}

		/// <summary>
		/// Gets or sets presentation attack detection parameter.
		/// </summary>
		public NBuffer Parameter
		{
			// Reads the parameter through the handle-returning export and wraps the result as an
			// NBuffer.
			get { return GetObject<NBuffer>(new GetObjectWithHandle(EBdifPADDataBlockGetParameterN), true); }
			// Hands the buffer's handle to the native setter through SetObject.
			set { SetObject<NBuffer>(new SetObjectWithHandle(EBdifPADDataBlockSetParameterN), value); }
		}

		/// <summary>
		/// Gets or sets presentation attack detection capture date and time. Null if not set.
		/// </summary>
		public BdifCaptureDateTime? CaptureDateAndTime
		{
			get
			{
				BdifCaptureDateTime value;
				Boolean hasValue;
				// Mirrors RiskLevel: a false hasValue yields null, and otherwise the struct filled
				// by the native call is returned.
				NResult.Check(EBdifPADDataBlockGetCaptureDateAndTime(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}

				return value;
			}
			set
			{
				// As with RiskLevel, a present value is copied into a local so it can be passed by
				// ref, and null is passed as IntPtr.Zero through the IntPtr overload.
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(EBdifPADDataBlockSetCaptureDateAndTime(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(EBdifPADDataBlockSetCaptureDateAndTime(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Gets a score blocks collection.
		/// </summary>
		public ScoreBlockCollection ScoreBlocks
		{
			get
			{
				// Returns the wrapper built in the constructor; its contents are read from the
				// native block when the collection is used.
				return _scoreBlocks;
			}
		}

		/// <summary>
		/// Gets an extended data blocks collection.
		/// </summary>
		public ExtendedDataBlockCollection ExtendedDataBlocks
		{
			get
			{
				// Same cached wrapper pattern as ScoreBlocks.
				return _extendedDataBlocks;
			}
		}

		/// <summary>
		/// Gets a challenges collection.
		/// </summary>
		public ChallengeCollection Challenges
		{
			get
			{
				// Same cached wrapper pattern; elements are NBuffer objects exchanged by handle.
				return _challenges;
			}
		}
		#endregion
	}
}
