using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Media
{
	/// <summary>
	/// Video format wrapper, the counterpart of NAudioFormat. Frame size, frame rate and interlace
	/// mode are read and written straight through to the native object.
	/// </summary>
	public sealed class NVideoFormat : NMediaFormat
	{
		#region Native Methods

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatTypeOf(out HNObject hValue);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatCreate(out HNObject hVideoFormat);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatGetWidth(HNObject hVideoFormat, out UInt32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatSetWidth(HNObject hVideoFormat, UInt32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatGetHeight(HNObject hVideoFormat, out UInt32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatSetHeight(HNObject hVideoFormat, UInt32 value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatGetFrameRate(HNObject hVideoFormat, out NURational value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatSetFrameRate(HNObject hVideoFormat, ref NURational value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatGetInterlaceMode(HNObject hVideoFormat, out NVideoInterlaceMode value);

		[DllImport(NMedia.DllName, CallingConvention = CallingConvention.Winapi)]
		private static extern int NVideoFormatSetInterlaceMode(HNObject hVideoFormat, NVideoInterlaceMode value);

		#endregion

		#region Constructors

		/// <summary>
		/// NResult.Check throws on a failing native code, so only a handle from a successful create
		/// is ever returned and wrapped.
		/// </summary>
		private static HNObject Create()
		{
			HNObject hVideoFormat;
			NResult.Check(NVideoFormatCreate(out hVideoFormat));
			return hVideoFormat;
		}

		/// <summary>
		/// Registers the native type with NTypeMap so that handles of this type are wrapped as
		/// NVideoFormat. NVideoInterlaceMode is registered alongside it.
		/// </summary>
		static NVideoFormat()
		{
			NTypeMap.Add(NVideoFormat.NVideoFormatTypeOf, typeof(NVideoFormat), (h) => new NVideoFormat(h), typeof(NVideoInterlaceMode));
		}

		private NVideoFormat(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Creates a new native video format; the private constructor wraps an existing handle.
		/// </summary>
		public NVideoFormat()
			: this(Create())
		{
		}

		#endregion

		/// <summary>
		/// Hides the base member so that it gives the video format's own native type, not that of
		/// NMediaFormat.
		/// </summary>
		public static new NType NativeType
		{
			get
			{
				return GetObject<NType>(NVideoFormatTypeOf, true);
			}
		}

		#region Properties

		/// <summary>
		/// Each get and set goes to the native object. Nothing is cached here, so a read always
		/// reflects the current native state.
		/// </summary>
		public uint Width
		{
			get
			{
				UInt32 value;
				NResult.Check(NVideoFormatGetWidth(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NVideoFormatSetWidth(SafeHandle, value));
			}
		}

		public uint Height
		{
			get
			{
				UInt32 value;
				NResult.Check(NVideoFormatGetHeight(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NVideoFormatSetHeight(SafeHandle, value));
			}
		}

		public NURational FrameRate
		{
			get
			{
				NURational value;
				NResult.Check(NVideoFormatGetFrameRate(SafeHandle, out value));
				return value;
			}
			set
			{
				// Passed by ref because the native setter takes the rational by pointer. Only the
				// setter's local copy is handed over.
				NResult.Check(NVideoFormatSetFrameRate(SafeHandle, ref value));
			}
		}

		public NVideoInterlaceMode InterlaceMode
		{
			get
			{
				NVideoInterlaceMode value;
				NResult.Check(NVideoFormatGetInterlaceMode(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NVideoFormatSetInterlaceMode(SafeHandle, value));
			}
		}

		#endregion
	}
}
