/*
 * Exposes validity checks and native type descriptors for the byte-order, seek-origin, file-mode,
 * file-access and file-share enumerations by forwarding to functions exported from the NCore
 * library. The static constructor runs before any member is first used and records each native
 * type-of function against its managed type in NTypeMap. That way these enum types and the class
 * itself are registered before any checker or property is reached. The public methods pass the
 * value straight to the matching native function and return its result, with no managed check of
 * their own. Each NativeType property fetches its type descriptor through the same type-of
 * function that was registered.
 */
namespace Neurotec.IO
{
	public static class NIOTypes
	{
		#region Imports
		#region NByteOrder

		/// <summary>
		/// The type-of imports write a native type handle to their out parameter and return an int
		/// status; they serve both the registrations in the static constructor and the NativeType
		/// properties below.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NByteOrderTypeOf(out Neurotec.Interop.HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern bool NByteOrderIsValid(Neurotec.IO.NByteOrder value);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern Neurotec.IO.NByteOrder NByteOrderGetSystem();
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern bool NByteOrderIsReverse(Neurotec.IO.NByteOrder byteOrder);

		#endregion NByteOrder

		#region SeekOrigin

		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NSeekOriginTypeOf(out Neurotec.Interop.HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern bool NSeekOriginIsValid(System.IO.SeekOrigin value);

		#endregion SeekOrigin

		#region FileMode

		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NFileModeTypeOf(out Neurotec.Interop.HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern bool NFileModeIsValid(System.IO.FileMode value);

		#endregion FileMode

		#region FileAccess

		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NFileAccessTypeOf(out Neurotec.Interop.HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern bool NFileAccessIsValid(System.IO.FileAccess value);

		#endregion FileAccess

		#region FileShare

		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NFileShareTypeOf(out Neurotec.Interop.HNObject hValue);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern bool NFileShareIsValid(System.IO.FileShare value);

		#endregion FileShare

		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NIOTypesTypeOf(out Neurotec.Interop.HNObject hValue);
		#endregion

		/// <summary>
		/// Pairs each type-of function with the managed type it describes; NIOTypes itself is
		/// paired with NIOTypesTypeOf, the same function the NativeType property at the end reads.
		/// </summary>
		static NIOTypes()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(NByteOrderTypeOf), typeof(NByteOrder));
			NTypeMap.Add(new NObject.GetObjectPlain(NSeekOriginTypeOf), typeof(System.IO.SeekOrigin));
			NTypeMap.Add(new NObject.GetObjectPlain(NFileModeTypeOf), typeof(System.IO.FileMode));
			NTypeMap.Add(new NObject.GetObjectPlain(NFileAccessTypeOf), typeof(System.IO.FileAccess));
			NTypeMap.Add(new NObject.GetObjectPlain(NFileShareTypeOf), typeof(System.IO.FileShare));
			NTypeMap.Add(new NObject.GetObjectPlain(NIOTypesTypeOf), typeof(NIOTypes));
		}

		#region Public static methods
		#region Byte order

		/// <summary>
		/// Validity is decided entirely in native code; an NByteOrder cast from an integer outside
		/// the declared members is passed through unchanged for the native side to judge.
		/// </summary>
		public static bool IsByteOrderValid(NByteOrder value)
		{
			return NByteOrderIsValid(value);
		}

		public static Neurotec.IO.NByteOrder GetByteOrderSystem()
		{
			return NByteOrderGetSystem();
		}

		/// <summary>
		/// Delegates to native code, which receives the byte order exactly as given;
		/// GetByteOrderSystem returns the native side's own order for comparison.
		/// </summary>
		public static bool IsByteOrderReverse(NByteOrder value)
		{
			return NByteOrderIsReverse(value);
		}

		#endregion

		#region Seek origin

		public static bool IsSeekOriginValid(System.IO.SeekOrigin value)
		{
			return NSeekOriginIsValid(value);
		}

		#endregion

		#region File mode

		public static bool IsFileModeValid(System.IO.FileMode value)
		{
			return NFileModeIsValid(value);
		}

		#endregion

		#region File access

		public static bool IsFileAccessValid(System.IO.FileAccess value)
		{
			return NFileAccessIsValid(value);
		}

		#endregion

		#region File share

		public static bool IsFileShareValid(System.IO.FileShare value)
		{
			return NFileShareIsValid(value);
		}

		#endregion

		#endregion

		#region Public static properties
		#region Byte order

		public static Neurotec.NType NByteOrderNativeType
		{
			get { return NObject.GetObject<NType>(NByteOrderTypeOf, true); }
		}

		#endregion

		#region Seek origin

		public static Neurotec.NType SeekOriginNativeType
		{
			get { return NObject.GetObject<NType>(NSeekOriginTypeOf, true); }
		}

		#endregion

		#region File mode

		public static Neurotec.NType FileModeNativeType
		{
			get { return NObject.GetObject<NType>(NFileModeTypeOf, true); }
		}

		#endregion

		#region File access

		public static Neurotec.NType FileAccessNativeType
		{
			get { return NObject.GetObject<NType>(NFileAccessTypeOf, true); }
		}

		#endregion

		#region File share

		public static Neurotec.NType FileShareNativeType
		{
			get { return NObject.GetObject<NType>(NFileShareTypeOf, true); }
		}

		#endregion

		public static Neurotec.NType NativeType
		{
			get { return NObject.GetObject<NType>(NIOTypesTypeOf, true); }
		}

		#endregion
	}
}
