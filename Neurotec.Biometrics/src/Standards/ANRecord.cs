/*
 * ANRecord wraps a native record object from the NBiometrics library and keeps almost none of its
 * state in managed memory. Each property getter and setter forwards to a P/Invoke call with
 * SafeHandle, and NResult.Check turns a failing status into an exception. The static constructor
 * registers a factory with NTypeMap, which is how native record handles become ANRecord instances.
 * The constructor then builds two nested collection views bound to the record: FieldCollection
 * reads, creates and removes fields through native calls, and ConformanceTestResultCollection
 * exposes conformance results as read-only structs. BeginUpdate and EndUpdate each forward to one
 * native call, and the wrapper keeps no nesting count, so pairing them is up to the caller.
 */
using System;
using System.Linq;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// The record's data, fields, version and validation state all live in the native object behind
	/// SafeHandle; the only managed state is the two collection views created in the constructor.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "This is placed in Standards namespace")]
	public class ANRecord : NObject
	{
		#region Public fields

		/// <summary>
		/// FieldData has the same value, 999, as MaxFieldNumber, while FieldLen and FieldIdc take
		/// the two lowest numbers, 1 and 2.
		/// </summary>
		public const int MaxFieldNumber = 999;
		public const int FieldLen = 1;
		public const int FieldIdc = 2;
		public const int FieldData = 999;

		/// <summary>
		/// These are two upper bounds for Idc, 255 and 99; the Idc setter below does not compare
		/// against either and passes the value to the native side unchanged.
		/// </summary>
		public const int MaxIdc = 255;
		public const int MaxIdcV5 = 99;

		/// <summary>
		/// The two flags are separate bits, 0x100 and 0x200, so they can be combined with OR; for
		/// example 0x300 carries both. Neither is read anywhere in this class.
		/// </summary>
		public const uint FlagMergeDuplicateFields = 0x00000100;
		public const uint FlagRecoverFromBinaryData = 0x00000200;

		/// <summary>
		/// ANMakeModelSerialNumber stores its make, model and serial number as plain strings in its
		/// constructor and setters without comparing them to these 50-character limits.
		/// </summary>
		public const int MaxMakeLength = 50;
		public const int MaxModelLength = 50;
		public const int MaxSerialNumberLength = 50;

		/// <summary>
		/// Each annotation text has a minimum length of 1, so an empty string falls outside the
		/// range even though ANAnnotation itself accepts one.
		/// </summary>
		public const int MinAnnotationProcessingAlgorithmNameLength = 1;
		public const int MaxAnnotationProcessingAlgorithmNameLengthV50 = 64;

		public const int MinAnnotationProcessingAlgorithmOwnerLength = 1;
		public const int MaxAnnotationProcessingAlgorithmOwnerLength = 64;

		public const int MinAnnotationProcessDescriptionLength = 1;
		public const int MaxAnnotationProcessDescriptionLengthV50 = 64;

		/// <summary>
		/// This three-character value lies inside the 1 to 64 range defined above for the algorithm
		/// owner.
		/// </summary>
		public const string UnknownAnnotationProcessingAlgorithmOwner = "N/A";

		#endregion

		#region Private fields

		/// <summary>
		/// Assigned once in the constructor and never replaced, so every read of Fields returns
		/// this same view; it holds no copy of the fields and queries the native record on each
		/// access.
		/// </summary>
		private readonly FieldCollection _fields;
		/// <summary>
		/// Like _fields, created once per record; its contents come from the native record whenever
		/// they are read.
		/// </summary>
		private readonly ConformanceTestResultCollection _conformaceTesResults;

		#endregion

		#region Native methods

		/// <summary>
		/// Runs before the first use of ANRecord, so NativeType and the wrapping of native handles
		/// already see this registration. The lambda is the factory that turns a native handle into
		/// an ANRecord through the internal constructor, and the extra types are passed to the same
		/// registration.
		/// </summary>
		static ANRecord()
		{
			NTypeMap.Add(ANRecordTypeOf, typeof(ANRecord), hRecord => new ANRecord(hRecord), typeof(ANAsciiRecord), typeof(ANBinaryRecord), typeof(ANAsciiBinaryRecord), typeof(ANTemplate), typeof(ANField), typeof(ANRecordType), typeof(BdifTypes), typeof(ANMakeModelSerialNumber), typeof(ANAnnotation));
		}

		/// <summary>
		/// Fetches the native type descriptor through ANRecordTypeOf on every access rather than
		/// caching it in a field.
		/// </summary>
		public static NType NativeType { get { return GetObject<NType>(ANRecordTypeOf, true); } }



		/// <summary>
		/// Every native function here returns an int status code; the managed members below pass
		/// each one to NResult.Check before using any out value.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordTypeOf(out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordBeginUpdate(HNObject hRecord);
		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordEndUpdate(HNObject hRecord);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordGetRecordTypeEx(HNObject hRecord, out HNObject value);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordIsValidated(HNObject hRecord, out bool value);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordValidate(HNObject hRecord);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordCheckValidity(HNObject hRecord, out bool value);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordGetLength(HNObject hRecord, out UIntPtr value);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordGetVersion(HNObject hRecord, out NVersion value);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordGetIdc(HNObject hRecord, out int value);
		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordSetIdc(HNObject hRecord, int value);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordGetDataN(HNObject hRecord, out HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
		private static extern int ANRecordSetDataN(HNObject hRecord, HNObject hValue);

		#endregion

		/// <summary>
		/// Forwards directly to the native call; an EndUpdate must be issued separately, because
		/// this class records nothing about an update that is open.
		/// </summary>
		public void BeginUpdate()
		{
			NResult.Check(ANRecordBeginUpdate(SafeHandle));
		}

		/// <summary>
		/// Calling this without a preceding BeginUpdate is not guarded here; any error comes back
		/// from the native status through NResult.Check.
		/// </summary>
		public void EndUpdate()
		{
			NResult.Check(ANRecordEndUpdate(SafeHandle));
		}

		/// <summary>
		/// Returns the native out-value only after the status has been checked, so a failing call
		/// throws and the bool is never read.
		/// </summary>
		public bool CheckValidity()
		{
			bool result;
			NResult.Check(ANRecordCheckValidity(SafeHandle, out result));
			return result;
		}

		#region Public properties

		/// <summary>
		/// Gets an object, which contains this record.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public ANTemplate Owner
		{
			// An explicit cast: a null owner passes through as null, while an owner of any other
			// type throws InvalidCastException.
			get { return (ANTemplate)base.Owner; }
		}

		/// <summary>
		///Gets the instance of <see cref="ANRecordType"/> class, containing type of this record.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public ANRecordType RecordType
		{
			// Fetched with the Ex getter through GetObject on every access, so it reflects the
			// native record's current type.
			get { return GetObject<ANRecordType>(ANRecordGetRecordTypeEx, true); }
		}

		/// <summary>
		/// Returns a value that indicates whether this instance has been validated and not modified or reported as invalid since that validation.
		/// </summary>
		public bool IsValidated
		{
			// Reads a flag the native record maintains, unlike CheckValidity, which is a separate
			// native call.
			get
			{
				bool result;
				NResult.Check(ANRecordIsValidated(SafeHandle, out result));
				return result;
			}
		}

		/// <summary>
		/// Gets the length, in bytes, of this record's binary representation.
		/// </summary>
		public int Length
		{
			get
			{
				UIntPtr result;
				NResult.Check(ANRecordGetLength(SafeHandle, out result));
				// The native size type is narrowed first to uint and then to int inside checked; a
				// length above int.MaxValue (2,147,483,647), for example 3,000,000,000 bytes,
				// throws OverflowException instead of becoming negative.
				return checked((int)(uint)result);
			}
		}

		/// <summary>
		/// Gets a <see cref="NVersion"/> structure, containing all three parts of version number, which this record follows.
		/// </summary>
		public NVersion Version
		{
			get
			{
				// NVersion is filled in by the native call as a value type; no handle or ownership
				// is involved.
				NVersion result;
				NResult.Check(ANRecordGetVersion(SafeHandle, out result));
				return result;
			}
		}

		/// <summary>
		/// Gets or sets an identification of the user who transmitted this record.
		/// </summary>
		public int Idc
		{
			// Read from the native record on every access; nothing is cached.
			get
			{
				int result;
				NResult.Check(ANRecordGetIdc(SafeHandle, out result));
				return result;
			}
			// No range check happens here: setting 300, which is above both MaxIdc and MaxIdcV5,
			// still reaches the native call, and any rejection comes back through NResult.Check.
			set
			{
				NResult.Check(ANRecordSetIdc(SafeHandle, value));
			}
		}

		/// <summary>
		/// Gets or sets the instance of <see cref="Neurotec.IO.NBuffer"/> class, containing the data of this record.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public Neurotec.IO.NBuffer Data
		{
			// Wraps the native buffer handle through GetObject on each read, so two reads can
			// yield separate wrapper objects.
			get { return GetObject<Neurotec.IO.NBuffer>(ANRecordGetDataN, true); }
			// Hands the buffer's handle to the native record through SetObject.
			set { SetObject<Neurotec.IO.NBuffer>(ANRecordSetDataN, value); }
		}

		/// <summary>
		/// Gets a collection of fields, contained in this record.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public FieldCollection Fields
		{
			// Returns the single view created in the constructor.
			get { return _fields; }
		}

		/// <summary>
		/// A read-only view; count and indexed reads are the only operations it forwards to native
		/// code.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public ConformanceTestResultCollection ConformanceTestResults
		{
			get { return _conformaceTesResults; }
		}

		#endregion

		#region Internal constructors

		/// <summary>
		/// Reached through the factory registered in the static constructor. The base constructor
		/// stores the handle first, so both collections are built over an owner whose SafeHandle is
		/// already usable.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Called from native code")]
		internal ANRecord(HNObject handle)
			: base(handle)
		{
			_fields = new FieldCollection(this);
			_conformaceTesResults = new ConformanceTestResultCollection(this);
		}

		#endregion

		#region Public classes

		/// <summary>
		/// A live view of the record's fields. Reads, count, capacity and removal by index go to
		/// native calls, and new fields are created natively through the Add and Insert overloads,
		/// which take a field number and text rather than a prebuilt ANField.
		/// </summary>
		public sealed class FieldCollection : Collections.ObjectModel.NObjectCollection<ANField>
		{
			#region Native methods

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordGetFieldCount(HNObject hRecord, out int value);

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordGetFieldEx(HNObject hRecord, int index, out HNObject value);

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordGetFieldCapacity(HNObject hRecord, out int value);
			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordSetFieldCapacity(HNObject hRecord, int value);

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordAddFieldN(HNObject hRecord, int fieldNumber, HNString hValue, out int fieldIndex, out HNObject hField);
			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordAddFieldExN(HNObject hRecord, int fieldNumber, HNString hName, HNString hValue, out int fieldIndex, out HNObject hField);

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordInsertFieldN(HNObject hRecord, int index, int fieldNumber, HNString hValue, out HNObject hField);
			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordInsertFieldExN(HNObject hRecord, int index, int fieldNumber, HNString hName, HNString hValue, out HNObject hField);

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordRemoveFieldAt(HNObject hRecord, int index);

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordGetFieldByNumberEx(HNObject hRecord, int fieldNumber, out HNObject hField);

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordGetFieldIndexByNumber(HNObject hRecord, int fieldNumber, out int value);


			#endregion

			#region Internal constructors

			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "This method is called internally")]
			internal FieldCollection(ANRecord owner)
				: base(owner)
			{
			}

			#endregion

			#region Protected methods

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Indexed access forwards the position straight to the native getter; out-of-range
			/// handling is left to the native status.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return ANRecordGetFieldEx(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Replacing, adding or inserting an existing field object through the generic
			/// base-class paths is refused, as is Clear; fields enter the record only through the
			/// Add and Insert methods below.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// The count is read from the native record on each call, so it reflects fields added
			/// or removed through any path.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANRecordGetFieldCount(handle, out value);
			}

			/// <summary>
			/// Capacity is held by the native record; the setter below only passes the requested
			/// value on.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return ANRecordGetFieldCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return ANRecordSetFieldCapacity(handle, value);
			}

			/// <summary>
			/// Removal by position is the removal path that reaches native code.
			/// </summary>
			protected override int RemoveAtNative(Neurotec.Interop.HNObject handle, int index)
			{
				return ANRecordRemoveFieldAt(handle, index);
			}

			protected override int RemoveRangeNative(Neurotec.Interop.HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				throw new NotSupportedException();
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Convenience overload that discards the position the native side reports.
			/// </summary>
			public ANField Add(int fieldNumber, string value)
			{
				int fieldIndex;
				return Add(fieldNumber, value, out fieldIndex);
			}

			/// <summary>
			/// The value is wrapped in an NStringWrapper only for the duration of the native call,
			/// and the using block releases it as soon as the call returns. The returned handle is
			/// then wrapped with the collection's Owner; if wrapping throws, the handle is disposed
			/// before the exception is rethrown so the native field reference is not leaked.
			/// </summary>
			public ANField Add(int fieldNumber, string value, out int fieldIndex)
			{
				HNObject hField;
				using (NStringWrapper stringWrapper0 = new NStringWrapper(value))
				{
					NResult.Check(ANRecordAddFieldN(_owner.SafeHandle, fieldNumber, (HNString)stringWrapper0, out fieldIndex, out hField));
				}
				try
				{
					return FromHandle<ANField>(hField, true, Owner);
				}
				catch
				{
					hField.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Same as the two-argument Add but also passes a field name; the index is discarded.
			/// </summary>
			public ANField Add(int fieldNumber, string name, string value)
			{
				int fieldIndex;
				return Add(fieldNumber, name, value, out fieldIndex);
			}

			/// <summary>
			/// The wrappers are declared value first, but the native call takes the name before the
			/// value, so stringWrapper1 (name) is passed ahead of stringWrapper0 (value).
			/// </summary>
			public ANField Add(int fieldNumber, string name, string value, out int fieldIndex)
			{
				HNObject hField;
				using (NStringWrapper stringWrapper0 = new NStringWrapper(value))
				using (NStringWrapper stringWrapper1 = new NStringWrapper(name))
				{
					NResult.Check(ANRecordAddFieldExN(_owner.SafeHandle, fieldNumber, (HNString)stringWrapper1, (HNString)stringWrapper0, out fieldIndex, out hField));
				}
				try
				{
					return FromHandle<ANField>(hField, true, Owner);
				}
				catch
				{
					hField.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Inserts at a caller-chosen position, so no index is returned; the handle is wrapped
			/// and cleaned up on failure in the same way as in Add.
			/// </summary>
			public ANField Insert(int index, int fieldNumber, string value)
			{
				HNObject hField;
				using (NStringWrapper stringWrapper0 = new NStringWrapper(value))
				{
					NResult.Check(ANRecordInsertFieldN(_owner.SafeHandle, index, fieldNumber, (HNString)stringWrapper0, out hField));
				}
				try
				{
					return FromHandle<ANField>(hField, true, Owner);
				}
				catch
				{
					hField.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Inserting with a name follows the same name-before-value argument order as the named
			/// Add.
			/// </summary>
			public ANField Insert(int index, int fieldNumber, string name, string value)
			{
				HNObject hField;
				using (NStringWrapper stringWrapper0 = new NStringWrapper(value))
				using (NStringWrapper stringWrapper1 = new NStringWrapper(name))
				{
					NResult.Check(ANRecordInsertFieldExN(_owner.SafeHandle, index, fieldNumber, (HNString)stringWrapper1, (HNString)stringWrapper0, out hField));
				}
				try
				{
					return FromHandle<ANField>(hField, true, Owner);
				}
				catch
				{
					hField.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Returns the position reported by the native lookup; Contains treats -1 as meaning
			/// that no field has this number.
			/// </summary>
			public int IndexOf(int fieldNumber)
			{
				int index;
				NResult.Check(ANRecordGetFieldIndexByNumber(_owner.SafeHandle, fieldNumber, out index));
				return index;
			}

			/// <summary>
			/// For example, if the record has no field with the given number, IndexOf yields -1 and
			/// this returns false.
			/// </summary>
			public bool Contains(int fieldNumber)
			{
				return IndexOf(fieldNumber) != -1;
			}

			/// <summary>
			/// Looks a field up by its number instead of its position; the returned handle is
			/// wrapped, or disposed if wrapping fails.
			/// </summary>
			public ANField GetByNumber(int fieldNumber)
			{
				HNObject hField;
				NResult.Check(ANRecordGetFieldByNumberEx(_owner.SafeHandle, fieldNumber, out hField));
				try
				{
					return FromHandle<ANField>(hField, true, Owner);
				}
				catch
				{
					hField.Dispose();
					throw;
				}
			}

			#endregion
		}

		/// <summary>
		/// A read-only view of the record's conformance test results. Each native struct is
		/// converted to a BdifConformanceTest through the ToStruct, Create and Dispose delegates
		/// supplied below, and only count and indexed reads reach native code.
		/// </summary>
		public sealed class ConformanceTestResultCollection : Collections.ObjectModel.DisposableStructCollection<BdifConformanceTest, Interop.BdifConformanceTest_>
		{
			#region Native methods

			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordGetConformanceTestResultCount(HNObject hTemplate, out int value);
			[System.Runtime.InteropServices.DllImport("NBiometrics")]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5122:PInvokeDeclarationsShouldBeSafeCritical", Justification = "This is platform image decoder, so it will be handled as safe and not as critical")]
			private static extern int ANRecordGetConformanceTestResult(HNObject hTemplate, int index, out Standards.Interop.BdifConformanceTest_ value);

			#endregion

			#region Internal constructors

			internal ConformanceTestResultCollection(ANRecord owner)
				: base(owner)
			{
			}

			#endregion

			#region Protected methods

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// The base collection uses this delegate to turn each native struct it fetches into a
			/// managed BdifConformanceTest.
			/// </summary>
			protected override NTypes.NativeStructToStruct<BdifConformanceTest, Standards.Interop.BdifConformanceTest_> GetToStruct()
			{
				return Standards.Interop.BdifConformanceTest_.ToStruct;
			}

			/// <summary>
			/// Supplies the routine the base collection uses to build a native struct from a
			/// managed value.
			/// </summary>
			protected override NTypes.CreateNativeStruct<BdifConformanceTest, Standards.Interop.BdifConformanceTest_> GetCreate()
			{
				return Standards.Interop.BdifConformanceTest_.Create;
			}

			/// <summary>
			/// Supplies the routine the base collection uses to release a native struct once it is
			/// no longer needed.
			/// </summary>
			protected override NTypes.DisposeNativeStruct<Standards.Interop.BdifConformanceTest_> GetDispose()
			{
				return Standards.Interop.BdifConformanceTest_.Dispose;
			}

			/// <summary>
			/// Fetches one result by position into a native struct, which the base collection
			/// converts and releases.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out Standards.Interop.BdifConformanceTest_ value)
			{
				return ANRecordGetConformanceTestResult(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref Standards.Interop.BdifConformanceTest_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddNative(HNObject handle, ref Standards.Interop.BdifConformanceTest_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref Standards.Interop.BdifConformanceTest_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int InsertNative(HNObject handle, int index, ref Standards.Interop.BdifConformanceTest_ value)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref Standards.Interop.BdifConformanceTest_ value, out int index)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// The number of results is read from the native record each time it is asked for.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANRecordGetConformanceTestResultCount(handle, out value);
			}

			/// <summary>
			/// Capacity has no native counterpart for results, so reading or setting it throws
			/// NotSupportedException.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				throw new NotImplementedException();
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			#endregion
		}
		#endregion
	}
}
