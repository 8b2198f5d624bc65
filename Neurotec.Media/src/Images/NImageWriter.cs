using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Images
{
	/// <summary>
	/// Represents a type for writing image files. It can write all types of image, that
	/// are supported by the MediaIP library (for instance, JPEG2000,
	/// PNG, BMP and others).
	/// </summary>
	/// <remarks>
	/// <para>
	///  File or memory block containing encoded images need to be organized as streams and connected with instances
	///  of this class. The MediaIP library includes classes for managing file-based or in-memory
	///  streams - see classes derived from <see cref="Neurotec.IO.NStream"/>.
	///  It can be used to write an image to created stream.
	/// </para>
	/// </remarks>
	public sealed class NImageWriter : NObject
	{
		#region Public static properties

		public static NType NativeType { get { return GetObject<NType>(NImageWriterTypeOf, true); } }

		#endregion

		#region Private static methods

		[DllImport("NMedia")]
		private static extern int NImageWriterTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NImageWriterWrite(HNObject hWriter, HNObject hImage, HNObject hInfo, uint flags);

		[DllImport("NMedia")]
		private static extern int NImageWriterGetBuffer(HNObject hWriter, out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NImageWriterGetFormatEx(HNObject hWriter, out HNObject hValue);

		#endregion

		#region Static constructor

		static NImageWriter()
		{
			// Registers the factory that turns native writer handles into NImageWriter; NImageInfo
			// and NImage are declared as dependent types.
			NTypeMap.Add(NImageWriterTypeOf, typeof(NImageWriter), handle => new NImageWriter(handle), new Type[] { typeof(NImageInfo), typeof(NImage) });
		}

		#endregion

		#region Private Methods

		private NImageWriter(HNObject handle) : base(handle)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Invokes the write function of a given NImageWriter instance, to write an image (passed as argument)
		/// into the file or image stream, which is connected to the given instance of NImageWriter.
		/// Synchronous version of the function.
		/// </summary>
		/// <param name="image">Instance of NImage, containing the image to be written.</param>
		/// <param name="info">Instance of NImageInfo, containing the image information.</param>
		/// <param name="flags">Flags indicating write options.</param>
		public void Write(NImage image, NImageInfo info, uint flags)
		{
			if (image == null) throw new ArgumentNullException("image");
			// The image must not be null, but info goes through ToHandle, so null info reaches the
			// native writer as an empty handle.
			NResult.Check(NImageWriterWrite(SafeHandle, image.SafeHandle, ToHandle(info), flags));
		}

		/// <summary>
		/// Gets an instance of NBuffer type, containing image data in encoded form,
		/// i.e. in same format as the image written into NImageWriter instance.
		/// </summary>
		public Neurotec.IO.NBuffer GetBuffer()
		{
			HNObject hValue;
			NResult.Check(NImageWriterGetBuffer(SafeHandle, out hValue));
			try
			{
				// If wrapping the buffer handle throws, the native buffer is disposed so it is not
				// leaked, and the exception is rethrown.
				return FromHandle<Neurotec.IO.NBuffer>(hValue);
			}
			catch
			{
				hValue?.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Gets an NImageFormat instance, that corresponds to the format of the image
		/// written by the instance of NImageWriter on which this property is invoked.
		/// </summary>
		public NImageFormat Format
		{
			// Read from native state on every access.
			get { return GetObject<NImageFormat>(NImageWriterGetFormatEx, true); }
		}

		#endregion
	}
}
