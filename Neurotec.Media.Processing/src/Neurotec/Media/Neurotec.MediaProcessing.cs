/*
 * Exposes a native list of execution providers as a read-only .NET list. A list can be built from
 * a managed list of providers, parsed from a string, or wrapped from a native handle returned
 * elsewhere. All three routes end in the private handle constructor, which also builds the
 * ItemCollection. Count, indexing and enumeration all go through ItemCollection to the native
 * list, and the two editing methods act on the native object directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Neurotec.Collections;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.Media.Processing;
namespace Neurotec.Media
{
	public sealed class NNetExecutionProviderList : NObject, IReadOnlyList<NNetExecutionProvider>
	{
		/// <summary>
		/// Created once per instance in the private constructor; Count, the indexer and enumeration
		/// all delegate to it.
		/// </summary>
		private readonly ItemCollection _items;

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListTypeOf")]
		private static extern int NNetExecutionProviderListTypeOf(out HNObject hValue);

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListCreate")]
		private static extern int NNetExecutionProviderListCreate(IntPtr arhExecutionProviders, int executionProviderCount, out HNObject hSelf);

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListParse")]
		private static extern int NNetExecutionProviderListParse(HNString hValue, out HNObject phValue);

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListToFront")]
		private static extern int NNetExecutionProviderListToFront(HNObject hSelf, HNObject hPrefered);

		[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListRemove")]
		private static extern int NNetExecutionProviderListRemove(HNObject hSelf, HNObject hPrefered);

		/// <summary>
		/// Builds a native array of raw handles with one pointer-sized slot per provider and passes
		/// it along with the number of handles written. For example, three providers in a 64-bit
		/// process take 24 bytes, and provider 2 is written at offset 16. A null or empty list
		/// passes a zero pointer and a count of 0.
		/// </summary>
		private static HNObject Create(IList<NNetExecutionProvider> executionProviders)
		{
			IntPtr arhExecutionProviders = executionProviders == null || executionProviders.Count == 0
				? IntPtr.Zero
				: NCore.CAlloc(IntPtr.Size * executionProviders.Count);
			int count = 0;
			try
			{
				if (executionProviders != null)
				{
					for (int i = 0; i < executionProviders.Count; i++)
					{
						using (HNObject hObject = executionProviders[i].SafeHandle)
						{
							// A provider with an invalid handle is not counted, so count can end
							// up below the list size.
							if (hObject.IsInvalid)
							{
								continue;
							}
							// Each stored handle gets an extra reference so that it stays alive
							// while the native create call reads the array.
							Ref(hObject.DangerousGetHandle());
							System.Runtime.InteropServices.Marshal.WriteIntPtr(arhExecutionProviders, i * IntPtr.Size, hObject.DangerousGetHandle());
							count++;
						}
					}
				}

				HNObject hList;
				NResult.Check(NNetExecutionProviderListCreate(arhExecutionProviders, count, out hList));
				return hList;
			}
			finally
			{
				// Runs whether or not the native create succeeded and receives the same count, so
				// the release covers exactly the references taken in the loop.
				UnrefArray(arhExecutionProviders, count);
			}

		}

		public IEnumerator<NNetExecutionProvider> GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		static NNetExecutionProviderList()
		{
			NTypeMap.Add(NNetExecutionProviderListTypeOf, typeof(NNetExecutionProviderList), h => new NNetExecutionProviderList(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NNetExecutionProviderListTypeOf); }
		}

		/// <summary>
		/// Every instance passes through here, whether it comes from Create, Parse or the factory
		/// registered with NTypeMap, so _items is never null.
		/// </summary>
		private NNetExecutionProviderList(HNObject handle)
			: base(handle)
		{
			this._items = new ItemCollection(this);
		}

		public NNetExecutionProviderList(IList<NNetExecutionProvider> executionProviders)
			: this(Create(executionProviders))
		{
		}

		/// <summary>
		/// Null is rejected before any native work, and the text is held in a native string only
		/// for the length of the parse call.
		/// </summary>
		public static NNetExecutionProviderList Parse(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			using (var hValueStr = new NStringWrapper(value))
			{
				HNObject hHandle;
				NResult.Check(NNetExecutionProviderListParse(hValueStr, out hHandle));
				return FromHandle<NNetExecutionProviderList>(hHandle);
			}
		}

		/// <summary>
		/// A null argument throws ArgumentNullException before native code runs; otherwise both
		/// handles go to the native export and its result code is checked.
		/// </summary>
		public void ToFront(NNetExecutionProviderList list)
		{
			if (list == null)
				throw new ArgumentNullException("list");
			NResult.Check(NNetExecutionProviderListToFront(this.SafeHandle, list.SafeHandle));
		}

		/// <summary>
		/// Follows the same pattern as ToFront but calls the native remove export, with this list
		/// as the target and the argument as the second handle.
		/// </summary>
		public void Remove(NNetExecutionProviderList list)
		{
			if (list == null)
				throw new ArgumentNullException("list");
			NResult.Check(NNetExecutionProviderListRemove(this.SafeHandle, list.SafeHandle));
		}

		public ItemCollection Items
		{
			get { return this._items; }
		}

		public int Count
		{
			get { return Items.Count; }
		}

		public NNetExecutionProvider this[int index]
		{
			get { return Items[index]; }
		}

		/// <summary>
		/// A read-only view whose count and items are fetched from the owning native list through
		/// the three native exports below. Operations the native list does not offer, such as
		/// change notifications, object conversion or filling a buffer the caller supplies, throw
		/// NotSupportedException.
		/// </summary>
		public sealed class ItemCollection : NObjectReadOnlyCollection<NNetExecutionProvider>
		{
			[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListGetItemCount")]
			private static extern int NNetExecutionProviderListGetItemCount(HNObject hSelf, out int value);

			[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListGetItem")]
			private static extern int NNetExecutionProviderListGetItem(HNObject hSelf, int index, out HNObject phValue);

			[DllImport(NMediaProc.DllName, EntryPoint = "NNetExecutionProviderListGetItems")]
			private static extern int NNetExecutionProviderListGetItems(HNObject hSelf, out IntPtr items, out int count);

			internal ItemCollection(NNetExecutionProviderList owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NNetExecutionProviderListGetItem(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NNetExecutionProviderListGetItems(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NNetExecutionProviderListGetItemCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Tells the base collection to fetch all items through GetAllOutNative, where the
			/// native side supplies both the array and its length, rather than through
			/// GetAllNative, which throws.
			/// </summary>
			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}
	}
}
