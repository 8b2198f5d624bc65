/*
 * Keeps native arrays of object handles and turns them into typed managed NObject arrays.
 * NObjectArrayBase allocates or adopts the pointer-sized slots. When OwnsHandles is set, it
 * releases one reference per slot on Dispose before the memory is freed. NObjectArray requires an
 * element type derived from NObject and adds a reference for each element it writes. On reading,
 * it wraps each handle with HNObject.FromHandle using the stored cache flag and type, then assigns
 * the stored owner. NObjectArray<T> only fixes the type to T and casts the results.
 */
using System;
using System.Runtime.InteropServices;


namespace Neurotec.Interop
{
	public class NObjectArray : NObjectArrayBase
	{
		/// <summary>
		/// Element type used both for created result arrays and when wrapping handles. It is passed
		/// to FromHandle together with _cache, and _owner is copied onto every object read out.
		/// </summary>
		private readonly Type _type;
		private readonly bool _cache;
		private readonly object _owner;

		public NObjectArray(Type type, int count)
			: this(type, count, true, false)
		{
		}


		/// <summary>
		/// The element type comes from the array's runtime type, or is NObject when array is null,
		/// which gives an empty array.
		/// </summary>
		public NObjectArray(Array array)
			: this(((object)array == null) ? typeof(NObject) : ((object)array).GetType().GetElementType(),
			((object)array != null) ? array.Length : 0, true, false)
		{
			if ((object)array == null)
			{
				return;
			}
			IntPtr intPtr = _ptr;
			for (int i = 0; i < Length; i = checked(i + 1))
			{
				IntPtr value;
				NObject nObject = (NObject)array.GetValue(i);
				if ((object)nObject == null)
				{
					value = IntPtr.Zero;
				}
				else
				{
                    value = nObject.SafeHandle.DangerousGetHandle();
                    // The slot holds its own reference. Because this constructor sets ownsHandles,
                    // that reference is balanced by the UnrefElements call in
                    // NObjectArrayBase.Dispose.
                    NObject.Ref(value);
				}
				Marshal.WriteIntPtr(intPtr, value);
                intPtr = (IntPtr)checked((long)intPtr + IntPtr.Size);
			}
		}


        public NObjectArray(Type type, int count, bool ownsHandles, bool cache, object owner = null)
			: base(count, ownsHandles)
		{
			if (!NTypeMap.Is<NObject>(type))
			{
				throw new ArgumentException("type does not derive from NObject", "type");
			}
			_type = type;
			_cache = cache;
			_owner = owner;
		}


		public NObjectArray(Type type, IntPtr ptr, int count)
			: this(type, ptr, count, true, true, false)
		{
		}


        public NObjectArray(Type type, IntPtr ptr, int count, bool ownsPtr, bool ownsHandles, bool cache, object owner = null)
			: base(ptr, count, ownsPtr, ownsHandles)
		{
			if (!NTypeMap.Is<NObject>(type))
			{
				throw new ArgumentException("type does not derive from NObject", "type");
			}
			_type = type;
			_cache = cache;
			_owner = owner;
		}


		protected override Array ToArrayInternal(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			// Creates an array of _type rather than of NObject, so NObjectArray<T> can cast the
			// result to T[].
			Array array = Array.CreateInstance(_type, realCount);
			CopyTo(array, 0, realCount);
			return array;
		}


		protected override object ToValueInternal()
		{
			// Only a one-element array has a single value, so both zero elements and several
			// elements throw.
			if (Length != 1)
			{
				throw new InvalidOperationException("NObjectArray contains more than one element");
			}
			IntPtr intPtr = Marshal.ReadIntPtr(_ptr);
			if (intPtr == IntPtr.Zero)
			{
				return null;
			}
			// When the array owns its handles, an extra reference is taken, so the owning HNObject
			// wrapper below can release its own reference without taking away the array's.
			if (OwnsHandles)
			{
				NObject.Ref(intPtr);
			}
			NObject nObject = null;
			try
			{
				HNObject hNObject = new HNObject(intPtr, OwnsHandles);
				try
				{
					nObject = HNObject.FromHandle(hNObject, _cache, _type);
					nObject._owner = _owner;
					return nObject;
				}
				finally
				{
					// If FromHandle produced no object, or returned one that does not use this new
					// handle, the temporary handle is disposed here.
					if ((object)nObject == null || (object)nObject.SafeHandle != (object)hNObject)
					{
						hNObject.Dispose();
					}
				}
			}
			finally
			{
				// When no object was produced, the reference added above is dropped.
				if (OwnsHandles && (object)nObject == null)
				{
					NObject.Unref(intPtr);
				}
			}
		}


		/// <summary>
		/// Converts each slot the same way as ToValueInternal, and zero handles become null
		/// entries. Each element is stored before the next slot is read, so a failure leaves
		/// earlier entries set.
		/// </summary>
		public override void CopyTo(Array array, int arrayIndex, int realCount)
		{
			Check();
			if ((object)array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (array.Rank != 1)
			{
				throw new RankException("array is multidimensional");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			if (realCount > Length)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			}
			checked
			{
				if (arrayIndex + realCount > array.Length)
				{
					throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
				}
				IntPtr intPtr = _ptr;
				// The pointer advances in the for-iterator, so the continue statements still move
				// on to the next slot.
				for (int i = 0; i < realCount; intPtr = (IntPtr)((long)intPtr + IntPtr.Size), i++)
				{
					IntPtr handle = Marshal.ReadIntPtr(intPtr);
					if (handle == IntPtr.Zero)
					{
						array.SetValue(null, arrayIndex + i);
						continue;
					}
					if (OwnsHandles)
					{
						NObject.Ref(handle);
					}
					NObject nObject = null;
					try
					{
						HNObject hNObject = new HNObject(handle, OwnsHandles);
						try
						{
							nObject = HNObject.FromHandle(hNObject, _cache, _type);
							nObject._owner = _owner;
							array.SetValue(nObject, arrayIndex + i);
							continue;
						}
						finally
						{
							if ((object)nObject == null || (object)nObject.SafeHandle != (object)hNObject)
							{
								hNObject.Dispose();
							}
						}
					}
					finally
					{
						if (OwnsHandles && (object)nObject == null)
						{
							NObject.Unref(handle);
						}
					}
				}
			}
		}
	}

	public sealed class NObjectArray<T> : NObjectArray, INativeArray<T>
		where T : NObject
	{
		public NObjectArray(int count)
			: this(count, true, false)
		{
		}


		public NObjectArray(T[] array)
			: base(array)
		{
		}


        public NObjectArray(int count, bool ownsHandles, bool cache, object owner = null)
			: base(typeof(T), count, ownsHandles, cache, owner)
		{
		}


		public NObjectArray(IntPtr ptr, int count)
			: this(ptr, count, true, true, false)
		{
		}


		public NObjectArray(IntPtr ptr, int count, bool ownsPtr, bool ownsHandles, bool cache, object owner = null)
			: base(typeof(T), ptr, count, ownsPtr, ownsHandles, cache, owner)
		{
		}


		public void CopyTo(T[] array, int arrayIndex, int realCount)
		{
			base.CopyTo(array, arrayIndex, realCount);
		}


		/// <summary>
		/// The base creates an array of typeof(T), which is why the cast to T[] holds.
		/// </summary>
		public new T[] ToArray(int realCount)
		{
			return (T[])(object)base.ToArray(realCount);
		}


		public void CopyTo(T[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}


		public new T[] ToArray()
		{
			return (T[])(object)base.ToArray();
		}


		public new T ToValue()
		{
			return (T)base.ToValue();
		}
	}
	public abstract class NObjectArrayBase : NativeArray
	{
		protected readonly bool OwnsHandles;

		/// <summary>
		/// Memory is allocated only for a non-zero count. With zero, _ptr stays zero and nothing is
		/// owned.
		/// </summary>
		protected NObjectArrayBase(int count, bool ownsHandles)
			: base(count, IntPtr.Size)
		{
			if (count != 0)
			{
                _ptr = NCore.CAlloc(NativeSize);
				_ownsPtr = true;
			}
			OwnsHandles = ownsHandles;
		}


		protected NObjectArrayBase(IntPtr ptr, int count, bool ownsPtr, bool ownsHandles)
			: base(ptr, count, ownsPtr, IntPtr.Size)
		{
			OwnsHandles = ownsHandles;
		}


		protected sealed override void Dispose(bool disposing)
		{
			// Runs before base.Dispose, because UnrefElements reads the handles from memory that
			// the base frees.
			if (OwnsHandles)
			{
				NObject.UnrefElements(_ptr, Length);
			}
			base.Dispose(disposing);
		}
	}
}
