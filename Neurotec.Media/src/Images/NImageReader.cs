using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Images
{
	/// <summary>
	/// 	<para> Represents a type for reading image files. It can read all types of image, that are
	/// supported by the MediaIP library (for instance, JPEG2000,PNG, BMP
	/// and others). This class represents an image reader over a stream.<newpara/>
	/// <newpara/>
	/// File or memory block containing encoded images need to be organized as streams and connected with instances
	/// of this class. The MediaIP library includes classes for managing file-based or in-memory
	/// streams - see classes derived from <see cref="Neurotec.IO.NStream"/>.
	/// </para>
	/// </summary>
	/// <seealso cref="NObject" />
	public sealed class NImageReader : NObject
	{
		#region Public static properties

		public static NType NativeType { get { return GetObject<NType>(NImageReaderTypeOf, true); } }

		#endregion

		#region Private static methods

		[DllImport("NMedia")]
		private static extern int NImageReaderTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NImageReaderGetFormatEx(HNObject hReader, out HNObject hValue);

		[DllImport("NMedia")]
		private static extern int NImageReaderRead(HNObject hReader, uint flags, IntPtr phInfo, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int NImageReaderRead(HNObject hReader, uint flags, out HNObject hInfo, out HNObject hImage);

		[DllImport("NMedia")]
		private static extern int NImageReaderReadInfo(HNObject hReader, uint flags, out HNObject hInfo);

		[DllImport("NMedia")]
		private static extern int NImageReaderGetReadSize(HNObject hReader, out UIntPtr size);

		#endregion

		#region Static constructor

		static NImageReader()
		{
			// Registers the native type with its factory so handles coming back from native calls
			// become NImageReader instances; NImageInfo and NImage are listed as types this one
			// depends on.
			NTypeMap.Add(NImageReaderTypeOf, typeof(NImageReader), handle => new NImageReader(handle), new Type[] { typeof(NImageInfo), typeof(NImage) });
		}

		#endregion


		#region Private Methods

		private NImageReader(HNObject handle) : base(handle)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Invokes the read function of a given NImageReader instance, to read an image from
		/// the file or image stream, which is connected to the given instance of NImageReader.
		/// Synchronous version of the function.
		/// </summary>
		/// <returns>
		/// Resulting NImage instance including decoded image data, or null if the data
		/// does not contain any decodable image.
		/// </returns>
		public NImage Read()
		{
			// Zero flags means default read options.
			return Read(0U);
		}

		/// <summary>
		/// Invokes the read function of a given NImageReader instance, to read an image from
		/// the file or image stream, which is connected to the given instance of NImageReader.
		/// Synchronous version of the function.
		/// </summary>
		/// <param name="flags">Flags indicating read options.</param>
		/// <returns>
		/// Resulting NImage instance including decoded image data, or null if the data
		/// does not contain any decodable image.
		/// </returns>
		public NImage Read(uint flags)
		{
			HNObject hImage;
			// IntPtr.Zero is passed for the info out-pointer, so the native side is asked for the
			// decoded image only; the other overload receives info and image together.
			NResult.Check(NImageReaderRead(SafeHandle, flags, IntPtr.Zero, out hImage));
			try
			{
				// If wrapping the handle throws, the native image is released here so it is not
				// leaked; the exception is then rethrown unchanged.
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage?.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Invokes the information function of a given NImageReader instance, to read the information about the image
		/// from the file or image stream, which is connected to the given instance of NImageReader.
		/// Synchronous version of the function.
		/// </summary>
		/// <returns>Image information read from the file or image stream.</returns>
		public NImageInfo ReadInfo()
		{
			return ReadInfo(0U);
		}

		/// <summary>
		/// Invokes the information function of a given NImageReader instance, to read the information about the image
		/// from the file or image stream, which is connected to the given instance of NImageReader.
		/// Synchronous version of the function.
		/// </summary>
		/// <param name="flags">Flags indicating read options.</param>
		/// <returns>Image information read from the file or image stream.</returns>
		public NImageInfo ReadInfo(uint flags)
		{
			HNObject hInfo;
			NResult.Check(NImageReaderReadInfo(SafeHandle, flags, out hInfo));
			try
			{
				// On a failed wrap the info handle is disposed before rethrowing, so a half-built
				// result never owns a live native object.
				return FromHandle<NImageInfo>(hInfo);
			}
			catch
			{
				hInfo?.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Gets an NImageFormat instance, that corresponds to the format of the image, contained
		/// in the file or image stream, connected to the instance of NImageReader on which this property is invoked.
		/// Only valid after NImage was read.
		/// </summary>
		public NImageFormat Format
		{
			// The format is queried from native state on each access rather than cached, so its
			// value follows what the reader has read so far.
			get { return GetObject<NImageFormat>(NImageReaderGetFormatEx, true); }
		}

		/// <summary>
		/// Gets a size of array you should alloc for reading image, in bytes.
		/// </summary>
		public int ReadSize
		{
			get
			{
				UIntPtr size;
				NResult.Check(NImageReaderGetReadSize(SafeHandle, out size));
				// The native size is unsigned and pointer-sized; the checked cast throws
				// OverflowException rather than wrapping when the size exceeds int.MaxValue, e.g.
				// 3,000,000,000 bytes fails instead of turning negative.
				return checked((int)(uint)size);
			}
		}

		#endregion
	}
}
