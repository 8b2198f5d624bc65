/*
 * Wraps a native image-file object that is opened from a file name, with an optional NImageFormat,
 * and then asked for images one at a time through ReadImage. The static constructor registers the
 * type with NTypeMap so native handles of this type can be wrapped by the private constructor.
 * Close simply disposes the object.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Images
{
	[Obsolete("Use NImageReader instead.")]
	public sealed class NImageFile : NObject
	{
		#region Static

		#region Native methods

		[DllImport("NMedia")]
		private static extern int NImageFileTypeOf([Out] out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NImageFileCreateN(HNString hFileName, HNObject hImageFormat, out HNObject hImageFile);

		[DllImport("NMedia")]
		private static extern int NImageFileReadImage(HNObject hImageFile, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int NImageFileGetFormatEx(HNObject hImageFile, out HNObject hValue);

		#endregion

		static NImageFile()
		{
			// Registering the native type and a factory lambda lets generic handle wrapping build
			// NImageFile instances through the private constructor.
			NTypeMap.Add(NImageFileTypeOf, typeof(NImageFile), h => new NImageFile(h), new Type[0]);
		}

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(NImageFileTypeOf, true);
			}
		}

		public static NImageFile FromFile(string fileName)
		{
			// The format is passed as null, which this overload sends to native code through
			// ToHandle.
			return FromFile(fileName, null);
		}

		public static NImageFile FromFile(string fileName, NImageFormat imageFormat)
		{
			using (NStringWrapper fileNameWrapper = new NStringWrapper(fileName))
			{
				HNObject handle;
				// The optional format is converted with ToHandle before the native create call.
				NResult.Check(NImageFileCreateN((HNString)fileNameWrapper, ToHandle(imageFormat), out handle));
				try
				{
					return new NImageFile(handle);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}
		}

		#endregion

		private NImageFile(HNObject handle)
			: base(handle)
		{
		}

		public void Close()
		{
			Dispose();
		}

		/// <summary>
		/// Each call asks the native file object for an image and wraps the new handle. The handle
		/// is disposed if wrapping fails.
		/// </summary>
		public NImage ReadImage()
		{
			HNObject handle;
			NResult.Check(NImageFileReadImage(SafeHandle, out handle));
			try
			{
				return FromHandle<NImage>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}

		public NImageFormat Format
		{
			get
			{
				return GetObject<NImageFormat>(NImageFileGetFormatEx, true);
			}
		}
	}
}
