using System;
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A finger view of an FIRecord: its image with the record's version and line lengths.
	/// </summary>
	public sealed class FirFingerView : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int FirFingerViewTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int FirFingerViewGetVersion(HNObject hFingerView, out NVersion value);

		[DllImport("NBiometrics")]
		private static extern int FirFingerViewGetHorzLineLength(HNObject hFingerView, out ushort value);

		[DllImport("NBiometrics")]
		private static extern int FirFingerViewGetVertLineLength(HNObject hFingerView, out ushort value);

		[DllImport("NBiometrics")]
		private static extern int FirFingerViewToNImage(HNObject hFingerView, uint flags, out HNObject hImage);

		static FirFingerView()
		{
			// FirFingerViewSegmentation is listed along with the view type.
			NTypeMap.Add(FirFingerViewTypeOf, typeof(FirFingerView), h => new FirFingerView(h), typeof(FirFingerViewSegmentation));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FirFingerViewTypeOf, true); } }

		private FirFingerView(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Version, HorzLineLength and VertLineLength are each read from the native view on every
		/// get.
		/// </summary>
		public NVersion Version
		{
			get
			{
				NVersion value;
				NResult.Check(FirFingerViewGetVersion(SafeHandle, out value));
				return value;
			}
		}

		public ushort HorzLineLength
		{
			get
			{
				ushort value;
				NResult.Check(FirFingerViewGetHorzLineLength(SafeHandle, out value));
				return value;
			}
		}

		public ushort VertLineLength
		{
			get
			{
				ushort value;
				NResult.Check(FirFingerViewGetVertLineLength(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Flags are always 0. On success the handle is not disposed here and backs the returned
		/// NImage.
		/// </summary>
		public NImage ToNImage()
		{
			HNObject value;
			NResult.Check(FirFingerViewToNImage(SafeHandle, 0, out value));
			try
			{
				return FromHandle<NImage>(value);
			}
			catch
			{
				// If wrapping throws, the new native image is released here and the same exception
				// is rethrown.
				value.Dispose();
				throw;
			}
		}
	}
}
