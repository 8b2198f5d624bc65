using System;
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Base of the tagged-field ANSI/NIST-ITL image records: line lengths and the image.
	/// </summary>
	public class ANImageAsciiBinaryRecord : ANAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANImageAsciiBinaryRecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANImageAsciiBinaryRecordGetHorzLineLength(HNObject hRecord, out int value);

		[DllImport("NBiometrics")]
		private static extern int ANImageAsciiBinaryRecordGetVertLineLength(HNObject hRecord, out int value);

		[DllImport("NBiometrics")]
		private static extern int ANImageAsciiBinaryRecordToNImage(HNObject hRecord, uint flags, out HNObject hImage);

		/// <summary>
		/// Registers a factory so that a native handle of this type is wrapped as this class rather
		/// than its base.
		/// </summary>
		static ANImageAsciiBinaryRecord()
		{
			NTypeMap.Add(ANImageAsciiBinaryRecordTypeOf, typeof(ANImageAsciiBinaryRecord), h => new ANImageAsciiBinaryRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANImageAsciiBinaryRecordTypeOf, true); } }

		internal ANImageAsciiBinaryRecord(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Each read is a native call. A failing result code surfaces through NResult.Check.
		/// </summary>
		public int HorzLineLength
		{
			get
			{
				int value;
				NResult.Check(ANImageAsciiBinaryRecordGetHorzLineLength(SafeHandle, out value));
				return value;
			}
		}

		public int VertLineLength
		{
			get
			{
				int value;
				NResult.Check(ANImageAsciiBinaryRecordGetVertLineLength(SafeHandle, out value));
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
			NResult.Check(ANImageAsciiBinaryRecordToNImage(SafeHandle, flags, out hImage));
			// If wrapping the handle throws, it is disposed here so the native image is not left
			// without an owner. On success the returned NImage owns it.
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
