using System;
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Base of the binary ANSI/NIST-ITL image records: image resolution, line lengths and the image.
	/// </summary>
	public class ANImageBinaryRecord : ANBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANImageBinaryRecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANImageBinaryRecordGetImageResolution(HNObject hRecord, out uint value);

		[DllImport("NBiometrics")]
		private static extern int ANImageBinaryRecordGetHorzLineLength(HNObject hRecord, out int value);

		[DllImport("NBiometrics")]
		private static extern int ANImageBinaryRecordGetVertLineLength(HNObject hRecord, out int value);

		[DllImport("NBiometrics")]
		private static extern int ANImageBinaryRecordToNImage(HNObject hRecord, uint flags, out HNObject hImage);

		/// <summary>
		/// Registers a factory so that a native handle of this type is wrapped as
		/// ANImageBinaryRecord rather than its base.
		/// </summary>
		static ANImageBinaryRecord()
		{
			NTypeMap.Add(ANImageBinaryRecordTypeOf, typeof(ANImageBinaryRecord), h => new ANImageBinaryRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANImageBinaryRecordTypeOf, true); } }

		/// <summary>
		/// Internal: instances come from the factory above or from derived classes.
		/// </summary>
		internal ANImageBinaryRecord(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// This is unsigned, unlike the signed line lengths. Every read of these properties is a
		/// native call checked by NResult.Check.
		/// </summary>
		public uint ImageResolution
		{
			get
			{
				uint value;
				NResult.Check(ANImageBinaryRecordGetImageResolution(SafeHandle, out value));
				return value;
			}
		}

		public int HorzLineLength
		{
			get
			{
				int value;
				NResult.Check(ANImageBinaryRecordGetHorzLineLength(SafeHandle, out value));
				return value;
			}
		}

		public int VertLineLength
		{
			get
			{
				int value;
				NResult.Check(ANImageBinaryRecordGetVertLineLength(SafeHandle, out value));
				return value;
			}
		}

		public NImage ToNImage()
		{
			return ToNImage(0);
		}

		public NImage ToNImage(uint flags)
		{
			HNObject hImage;
			NResult.Check(ANImageBinaryRecordToNImage(SafeHandle, flags, out hImage));
			// If wrapping the handle throws, it is disposed before rethrowing so the native image
			// is not lost. On success the returned NImage holds it.
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}
	}
}
