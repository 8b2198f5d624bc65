using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
	/// <summary>
	/// The core library's name and its memory helpers. Memory comes from the one native allocator
	/// of the core, so a block that native code returns can be freed here and the other way round.
	/// </summary>
	public static class NCore
	{
		public const string Library = "NCore";
		public const string NCoreDll = "NCore";

		#region Native methods

		[DllImport(NCoreDll)]
		private static extern IntPtr NAlloc(UIntPtr size);

		[DllImport(NCoreDll)]
		private static extern IntPtr NCAlloc(UIntPtr size);

		[DllImport(NCoreDll)]
		private static extern void NFree(IntPtr ptr);

		#endregion

		#region Memory

		public static IntPtr Alloc(int size)
		{
			return Alloc((UIntPtr)checked((uint)size));
		}

		/// <summary>
		/// Throws OutOfMemoryException when the allocator gives nothing for a non-zero size.
		/// </summary>
		public static IntPtr Alloc(UIntPtr size)
		{
			IntPtr ptr = NAlloc(size);
			if (ptr == IntPtr.Zero && size != UIntPtr.Zero)
			{
				throw new OutOfMemoryException();
			}
			return ptr;
		}

		/// <summary>
		/// Same as Alloc, with the block filled with zeros.
		/// </summary>
		public static IntPtr CAlloc(int size)
		{
			return CAlloc((UIntPtr)checked((uint)size));
		}

		public static IntPtr CAlloc(UIntPtr size)
		{
			IntPtr ptr = NCAlloc(size);
			if (ptr == IntPtr.Zero && size != UIntPtr.Zero)
			{
				throw new OutOfMemoryException();
			}
			return ptr;
		}

		/// <summary>
		/// A zero pointer is ignored.
		/// </summary>
		public static void Free(IntPtr ptr)
		{
			if (ptr != IntPtr.Zero)
			{
				NFree(ptr);
			}
		}

		/// <summary>
		/// Copies size bytes from src to dst (memcpy order: destination first).
		/// </summary>
		public static void Copy(IntPtr dst, IntPtr src, int size)
		{
			Copy(dst, src, (UIntPtr)checked((uint)size));
		}

		public static unsafe void Copy(IntPtr dst, IntPtr src, UIntPtr size)
		{
			Buffer.MemoryCopy((void*)src, (void*)dst, (ulong)size, (ulong)size);
		}

		#endregion

		#region Native representation of managed types

		/// <summary>
		/// The type that stands for a managed value in native memory: enums and bool are 32-bit
		/// ints, char is one byte unless the API is wide, every other type stands as itself.
		/// </summary>
		public static Type GetNativeType(Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (NTypeMap.IsEnum(type) || type == typeof(bool))
			{
				return typeof(int);
			}
			if (type == typeof(char) && !NTypes.WCharApi)
			{
				return typeof(byte);
			}
			return type;
		}

		public static int GetNativeSize(Type type)
		{
			Type nativeType = GetNativeType(type);
			return nativeType == typeof(char) ? sizeof(char) : Marshal.SizeOf(nativeType);
		}

		/// <summary>
		/// Reads count structures of type T that lie one after another at ptr.
		/// </summary>
		public static T[] GetArray<T>(IntPtr ptr, int count) where T : struct
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", "count is less than zero");
			}
			T[] result = new T[count];
			int size = Marshal.SizeOf(typeof(T));
			for (int i = 0; i < count; i++)
			{
				result[i] = (T)Marshal.PtrToStructure((IntPtr)((long)ptr + (long)i * size), typeof(T));
			}
			return result;
		}

		#endregion
	}
}
