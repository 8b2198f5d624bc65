/*
 * NistCom holds a native object made by one of several private Create helpers, each calling a
 * native NMedia function from flags, a file name, an NBuffer, a byte array or an NStream. Every
 * public constructor funnels the resulting handle into the private constructor, which also builds
 * the single ItemCollection. ItemCollection exposes the native name/value records as
 * KeyValuePair<string, string>, either by index through the base collection overrides or by key
 * through Add and the string indexer. Save writes the object to a file. Strings cross into native
 * code through NStringWrapper instances disposed right after each call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Images
{
	/// <summary>
	/// Represents object that can store and save images to nist com file.
	/// </summary>
	public sealed class NistCom : NObject, ICloneable
	{
		#region Public static properties

		public static NType NativeType { get { return GetObject<NType>(NistComTypeOf, true); } }

		#endregion

		#region Public classes

		/// <summary>
		/// Maps the DisposableStructCollection plumbing onto the native item functions using the
		/// owner's handle, so the collection keeps no separate list. Operations with no native
		/// counterpart (bulk get, capacity, range removal, add or remove with index output, change
		/// notifications) throw NotSupportedException, so any base operation that routes to them
		/// fails.
		/// </summary>
		public sealed class ItemCollection : DisposableStructCollection<KeyValuePair<string, string>, NNameStringPair_>
		{
			#region Private static methods

			[DllImport("NMedia")]
			private static extern int NistComGetItemCount(HNObject hNistCom, out int value);

			[DllImport("NMedia")]
			private static extern int NistComGetItem(HNObject hNistCom, int index, out NNameStringPair_ value);

			[DllImport("NMedia")]
			private static extern int NistComSetItem(HNObject hNistCom, int index, [In] ref NNameStringPair_ value);

			[DllImport("NMedia")]
			private static extern int NistComAddItem(HNObject hNistCom, [In] ref NNameStringPair_ value);

			[DllImport("NMedia")]
			private static extern int NistComInsertItem(HNObject hNistCom, int index, [In] ref NNameStringPair_ value);

			[DllImport("NMedia")]
			private static extern int NistComRemoveItemAt(HNObject hNistCom, int index);

			[DllImport("NMedia")]
			private static extern int NistComClearItems(HNObject hNistCom);

			[DllImport("NMedia")]
			private static extern int NistComGetValueN(HNObject hNistCom, HNString hKey, out HNString hValue);

			[DllImport("NMedia")]
			private static extern int NistComSetValueN(HNObject hNistCom, HNString hKey, HNString hValue);

			[DllImport("NMedia")]
			private static extern int NistComAddValueN(HNObject hNistCom, HNString hKey, HNString hValue);

			#endregion

			#region Internal Constructors

			internal ItemCollection(NistCom owner) : base(owner)
			{
			}

			#endregion

			#region Protected Methods

			/// <summary>
			/// Items are name/value structs converted by the delegates below rather than wrapped
			/// NObject instances, so no object factory is offered.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// These three delegates pair up: ToStruct turns a native pair into a managed
			/// KeyValuePair, Create builds a native pair from a managed one, and Dispose releases a
			/// native pair once it is no longer needed.
			/// </summary>
			protected override NTypes.NativeStructToStruct<KeyValuePair<string, string>, NNameStringPair_> GetToStruct()
			{
				return NNameStringPair_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<KeyValuePair<string, string>, NNameStringPair_> GetCreate()
			{
				return NNameStringPair_.Create;
			}

			protected override NTypes.DisposeNativeStruct<NNameStringPair_> GetDispose()
			{
				return NNameStringPair_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out NNameStringPair_ value)
			{
				return NistComGetItem(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, ref NNameStringPair_ value)
			{
				return NistComSetItem(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref NNameStringPair_ value)
			{
				return NistComAddItem(handle, ref value);
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref NNameStringPair_ value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int index, ref NNameStringPair_ value)
			{
				return NistComInsertItem(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NNameStringPair_ value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NistComGetItemCount(handle, out value);
			}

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
				return NistComRemoveItemAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NistComClearItems(handle);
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

			#region Public methods

			/// <summary>
			/// Appends by key and value through the key-based native call instead of converting to
			/// a native struct as AddNative does; both wrappers are disposed when the call returns,
			/// even if it throws.
			/// </summary>
			public void Add(string key, string value)
			{
				using (var keyWrapper = new NStringWrapper(key))
				using (var valueWrapper = new NStringWrapper(value))
				{
					NResult.Check(NistComAddValueN(_owner.SafeHandle, keyWrapper, valueWrapper));
				}
			}

			#endregion

			#region Public indexers

			/// <summary>
			/// Key-based access goes straight to the native lookup and store functions, independent
			/// of the index-based members.
			/// </summary>
			public string this[string key]
			{
				get
				{
					using (var keyWrapper = new NStringWrapper(key))
					{
						HNString hValue;
						NResult.Check(NistComGetValueN(_owner.SafeHandle, keyWrapper, out hValue));
						// The native string returned for the key is released once it has been
						// copied into a managed string, even if the conversion throws.
						using (hValue)
						{
							return hValue.ToString();
						}
					}
				}
				set
				{
					using (var keyWrapper = new NStringWrapper(key))
					using (var valueWrapper = new NStringWrapper(value))
					{
						NResult.Check(NistComSetValueN(_owner.SafeHandle, keyWrapper, valueWrapper));
					}
				}
			}

			#endregion
		}

		#endregion

		#region Private objects

		/// <summary>
		/// Assigned once in the private constructor, so Items returns the same instance for the
		/// whole life of the object.
		/// </summary>
		private readonly ItemCollection _items;

		#endregion

		#region Private static methods

		[DllImport("NMedia")]
		private static extern int NistComTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NistComCreate(uint flags, out HNObject hNistCom);

		[DllImport("NMedia")]
		private static extern int NistComCreateFromFileN(HNString hFileName, uint flags, out HNObject hNistCom);

		[DllImport("NMedia")]
		private static extern int NistComCreateFromMemoryN(HNObject hBuffer, uint flags, out UIntPtr size, out HNObject hNistCom);

		[DllImport("NMedia")]
		private static extern int NistComCreateFromMemory(byte[] buffer, UIntPtr bufferSize, uint flags, out UIntPtr size, out HNObject hNistCom);

		[DllImport("NMedia")]
		private static extern int NistComCreateFromStream(HNObject hStream, uint flags, out HNObject hNistCom);

		[DllImport("NMedia")]
		private static extern int NistComSaveToFileN(HNObject hNistCom, HNString hFileName, uint flags);

		#endregion

		#region Public static methods

		static NistCom()
		{
			// Registers the native type with a factory so handles coming back from native code can
			// be wrapped as NistCom, with no additional types listed.
			NTypeMap.Add(NistComTypeOf, typeof(NistCom), handle => new NistCom(handle), Array.Empty<Type>());
		}

		#endregion

		#region Private static methods

		private static HNObject Create(uint flags)
		{
			HNObject handle;
			NResult.Check(NistComCreate(flags, out handle));

			return handle;
		}

		/// <summary>
		/// The wrapper lives only for the native call; the returned handle is what the constructor
		/// keeps.
		/// </summary>
		private static HNObject Create(string fileName, uint flags)
		{
			using (NStringWrapper wrapper = new NStringWrapper(fileName))
			{
				HNObject handle;
				NResult.Check(NistComCreateFromFileN(wrapper, flags, out handle));
				return handle;
			}
		}

		/// <summary>
		/// Reports through size the byte count the native parser returned. The conversion is
		/// checked, so a count above int.MaxValue (for example 3,000,000,000) throws
		/// OverflowException, and the handle just created is disposed before rethrowing.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			HNObject handle;
			UIntPtr dataSize;
			NResult.Check(NistComCreateFromMemoryN(buffer.SafeHandle, flags, out dataSize, out handle));
			try
			{
				size = checked((int)(uint)dataSize);
				return handle;
			}
			catch
			{
				handle?.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Same as the overload above, with the consumed size discarded.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			return Create(buffer, flags, out size);
		}

		private static HNObject Create([In] byte[] buffer)
		{
			HNObject handle;
			UIntPtr dataSize;
			// A null array is passed with length 0 instead of throwing here; flags are always 0
			// and the consumed size is not reported.
			NResult.Check(NistComCreateFromMemory(buffer, new UIntPtr(buffer == null ? 0U : (uint)buffer.Length), 0, out dataSize, out handle));
			try
			{
				return handle;
			}
			catch
			{
				handle?.Dispose();
				throw;
			}
		}

		private static HNObject Create(NStream stream, uint flags)
		{
			// Checked before SafeHandle is read, so a null stream gives ArgumentNullException
			// rather than NullReferenceException.
			if (stream == null) throw new ArgumentNullException("stream");
			HNObject handle;
			NResult.Check(NistComCreateFromStream(stream.SafeHandle, flags, out handle));
			return handle;
		}

		#endregion

		#region Private constructors

		/// <summary>
		/// Every public constructor ends here, so _items exists for any NistCom, whatever source it
		/// was built from.
		/// </summary>
		private NistCom(HNObject handle) : base(handle)
		{
			_items = new ItemCollection(this);
		}

		#endregion

		#region Public constructors

		public NistCom(uint flags) : this(Create(flags))
		{
		}

		/// <summary>
		/// Overloads without a flags argument pass 0U to the matching Create helper.
		/// </summary>
		public NistCom() : this(Create(0U))
		{

		}

		public NistCom(string fileName, uint flags)
			: this(Create(fileName, flags))
		{
		}

		public NistCom(string fileName)
			: this(Create(fileName, 0U))
		{
		}

		public NistCom(byte[] buffer)
			: this(Create(buffer))
		{
		}

		/// <summary>
		/// size receives the byte count reported by the buffer-based Create helper, under the same
		/// overflow rule.
		/// </summary>
		public NistCom(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{
		}

		public NistCom(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{
		}

		public NistCom(NBuffer buffer)
			: this(Create(buffer, 0U))
		{
		}

		public NistCom(NStream stream, uint flags)
			: this(Create(stream, flags))
		{
		}

		public NistCom(NStream stream)
			: this(Create(stream, 0U))
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Serializes NistCom into a file.
		/// </summary>
		/// <param name="fileName">Name of the file where NistCom will be written.</param>
		public void Save(string fileName)
		{
			// Uses 0U for flags, like the constructors that take none.
			Save(fileName, 0U);
		}

		/// <summary>
		/// Serializes NistCom into a file with some customized flags.
		/// </summary>
		/// <param name="fileName">Name of the file where NistCom will be written.</param>
		/// <param name="flags">Flags indicating additional behavior.</param>
		public void Save(string fileName, uint flags)
		{
			using (NStringWrapper wrapper = new NStringWrapper(fileName))
			{
				// The file name wrapper is disposed after the native save; a failing native result
				// is raised through NResult.Check.
				NResult.Check(NistComSaveToFileN(SafeHandle, wrapper, flags));
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets collection of records that was loaded or will be saved.
		/// </summary>
		public ItemCollection Items
		{
			get
			{
				// Reads and changes made through this collection act directly on the native
				// object, since every collection call passes the owner's handle.
				return _items;
			}
		}

		#endregion
	}
}
