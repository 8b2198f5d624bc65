/*
 * Wraps the NMedia native image-format registry. Each NImageFormat holds a native handle and
 * forwards queries and open calls through P/Invoke, checking every returned status with
 * NResult.Check. Static members find a format by file name or media type, pick a reader by probing
 * a file, buffer or stream, or return a named format. Instance members open readers and writers
 * bound to that one format and report its names and capabilities. The static constructor creates
 * one shared collection that reads the format count and each format by index from the native side,
 * then registers the class with NTypeMap so native handles of this type map to NImageFormat. Each
 * new native handle is wrapped with FromHandle and disposed if the wrapping throws.
 */
using System;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Images
{
	#region NImageFormat

	public sealed class NImageFormat : NObject
	{
		#region Static fields

		/// <summary>
		/// Read-only view over the global format registry rather than over an owning object. Only
		/// the count and by-index lookups reach native code, while bulk retrieval, conversion and
		/// change notification throw NotSupportedException. Any base-class path that depends on
		/// those members fails.
		/// </summary>
		public sealed class ImageFormatCollection : NObjectReadOnlyCollection<NImageFormat>
		{
			#region Imports
			[DllImport("NMedia")]
			[ResourceExposure(ResourceScope.None)]
			private static extern int NImageFormatGetFormatCount(out int value);

			[DllImport("NMedia")]
			[ResourceExposure(ResourceScope.None)]
			private static extern int NImageFormatGetFormatEx(int index, out HNObject hValue);
			#endregion

			#region Constructors

			/// <summary>
			/// Passes null as the owner handle because the registry is global. GetNative and
			/// GetCountNative ignore the handle argument they receive.
			/// </summary>
			internal ImageFormatCollection() : base(null) { }

			#endregion

			#region Protected methods

			/// <summary>
			/// No converter is provided, so callers get items through GetNative only.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The handle parameter is unused because the lookup is by index into the global
			/// registry.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NImageFormatGetFormatEx(index, out hValue);
			}

			/// <summary>
			/// Bulk copying is unsupported, so items are fetched one index at a time.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The count comes straight from the native registry on each call, so it reflects
			/// whatever formats the library currently reports.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NImageFormatGetFormatCount(out value);
			}

			/// <summary>
			/// The registry collection offers no change events, and subscribing or unsubscribing
			/// throws.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			#endregion
		}

		/// <summary>
		/// Single shared instance, assigned once in the static constructor and returned unchanged
		/// by Formats.
		/// </summary>
		private static readonly ImageFormatCollection formats;
		#endregion

		/// <summary>
		/// Supplies the native type descriptor used both by the NTypeMap registration and by
		/// NativeType.
		/// </summary>
		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatTypeOf(out HNObject hValue);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatSelectExN(HNString hFileName, FileAccess fileAccess, out HNObject hImageFormat);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatSelectByInternetMediaTypeN(HNString hInternetMediaType, FileAccess fileAccess, out HNObject hImageFormat);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatSelectReaderFromFileN(HNString hFileName, uint flags, out HNObject hReader);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatSelectReaderFromMemoryN(HNObject hBuffer, uint flags, out HNObject hReader);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatSelectReaderFromStream(HNObject hStream, uint flags, out HNObject hReader);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetTiffEx(out HNObject value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetJpegEx(out HNObject value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetWebPEx(out HNObject value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetPngEx(out HNObject value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetWsqEx(out HNObject value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetJpeg2KEx(out HNObject value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetBmpEx(out HNObject value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetIHeadEx(out HNObject value);

		/// <summary>
		/// The Open*, CreateInfo and getter imports below take this format's handle first, whereas
		/// the Select* imports above choose the format or reader themselves.
		/// </summary>
		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatOpenReaderFromFileN(HNObject hImageFormat, HNString hFileName, uint flags, out HNObject hReader);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatOpenReaderFromMemoryN(HNObject hImageFormat, HNObject hBuffer, uint flags, out HNObject hReader);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatOpenReaderFromStream(HNObject hImageFormat, HNObject hStream, uint flags, out HNObject hReader);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatCreateInfo(HNObject hImageFormat, HNObject hImage, uint flags, out HNObject hInfo);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatOpenWriterToFileN(HNObject hImageFormat, HNString hFileName, uint flags, out HNObject hWriter);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatOpenWriterToMemory(HNObject hImageFormat, uint flags, out HNObject hWriter);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatOpenWriterToStream(HNObject hImageFormat, HNObject hStream, uint flags, out HNObject hWriter);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetNameN(HNObject hImageFormat, out HNString hValue);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetDefaultFileExtensionN(HNObject hImageFormat, out HNString hValue);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetDefaultInternetMediaTypeN(HNObject hImageFormat, out HNString hValue);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetFileFilterN(HNObject hImageFormat, out HNString hValue);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatGetInternetMediaTypeN(HNObject hImageFormat, out HNString hValue);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatCanRead(HNObject hImageFormat, out bool value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatCanWrite(HNObject hImageFormat, out bool value);

		[DllImport("NMedia")]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NImageFormatCanWriteMultiple(HNObject hImageFormat, out bool value);

		/// <summary>
		/// Creates the collection before registering the type. The NTypeMap entry pairs the native
		/// type-of function with a factory that wraps a handle through the private constructor, and
		/// lists four related types after it.
		/// </summary>
		static NImageFormat()
		{
			formats = new ImageFormatCollection();

			NTypeMap.Add(NImageFormatTypeOf, typeof(NImageFormat), (h) => { return new NImageFormat(h); },
				typeof(NImage),
				typeof(NImageInfo),
				typeof(NImageReader),
				typeof(NImageWriter));
		}

		public static NType NativeType
		{
			get
			{
				// Passes true like the other format-returning getters, while the reader, writer
				// and info wrappers below call FromHandle without that argument.
				return GetObject<NType>(NImageFormatTypeOf, true);
			}
		}

		#region Public static methods

		/// <summary>
		/// Converts the file name into a native string that the using block releases after the
		/// call. The native side picks a format from the name and the requested FileAccess, and the
		/// returned handle is wrapped as an NImageFormat.
		/// </summary>
		public static NImageFormat Select(string fileName, FileAccess fileAccess)
		{
			unsafe
			{
				using (var hFileName = new NStringWrapper(fileName))
				{
					HNObject hImageFormat;
					// The status is checked before the out handle is used, so a failing call
					// throws without any wrapping attempt.
					NResult.Check(NImageFormatSelectExN(hFileName, fileAccess, out hImageFormat));
					try
					{
						return FromHandle<NImageFormat>(hImageFormat, true);
					}
					catch
					{
						// If wrapping fails, the raw handle is released here so it does not leak,
						// and the bare throw rethrows with the original stack. Each open and
						// select method below repeats this pattern.
						hImageFormat.Dispose();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Same flow as Select, but the lookup key is an internet media type string instead of a
		/// file name.
		/// </summary>
		public static NImageFormat SelectByInternetMediaType(string internetMediaType, FileAccess fileAccess)
		{
			unsafe
			{
				using (var hInternetMediaType = new NStringWrapper(internetMediaType))
				{
					HNObject hImageFormat;
					NResult.Check(NImageFormatSelectByInternetMediaTypeN(hInternetMediaType, fileAccess, out hImageFormat));
					try
					{
						return FromHandle<NImageFormat>(hImageFormat, true);
					}
					catch
					{
						hImageFormat.Dispose();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// The overloads without flags forward 0 as the flags value.
		/// </summary>
		public static NImageReader SelectReader(string fileName)
		{
			return SelectReader(fileName, 0);
		}

		/// <summary>
		/// Probes the file through the native library and returns a reader directly, without
		/// exposing which format was chosen.
		/// </summary>
		public static NImageReader SelectReader(string fileName, uint flags)
		{
			unsafe
			{
				using (var hFileName = new NStringWrapper(fileName))
				{
					HNObject hReader;
					NResult.Check(NImageFormatSelectReaderFromFileN(hFileName, flags, out hReader));
					try
					{
						return FromHandle<NImageReader>(hReader);
					}
					catch
					{
						hReader.Dispose();
						throw;
					}
				}
			}
		}

		public static NImageReader SelectReader(NBuffer buffer)
		{
			return SelectReader(buffer, 0);
		}

		public static NImageReader SelectReader(NBuffer buffer, uint flags)
		{
			unsafe
			{
				// The null check comes before buffer.SafeHandle is read, so a null argument yields
				// ArgumentNullException naming the parameter rather than a NullReferenceException.
				if (buffer == null) throw new ArgumentNullException("buffer");
				HNObject hReader;
				NResult.Check(NImageFormatSelectReaderFromMemoryN(buffer.SafeHandle, flags, out hReader));
				try
				{
					return FromHandle<NImageReader>(hReader);
				}
				catch
				{
					hReader.Dispose();
					throw;
				}
			}
		}

		public static NImageReader SelectReader(NStream stream)
		{
			return SelectReader(stream, 0);
		}

		public static NImageReader SelectReader(NStream stream, uint flags)
		{
			unsafe
			{
				// The same ordering applies here: the argument is validated before its handle is
				// passed to native code.
				if (stream == null) throw new ArgumentNullException("stream");
				HNObject hReader;
				NResult.Check(NImageFormatSelectReaderFromStream(stream.SafeHandle, flags, out hReader));
				try
				{
					return FromHandle<NImageReader>(hReader);
				}
				catch
				{
					hReader.Dispose();
					throw;
				}
			}
		}

		public static NImageFormat Tiff
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetTiffEx, true);
			}
		}

		public static NImageFormat Jpeg
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetJpegEx, true);
			}
		}

		public static NImageFormat WebP
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetWebPEx, true);
			}
		}

		/// <summary>
		/// Makes no native call and always returns null, so code iterating these getters or using
		/// Gif directly must handle null.
		/// </summary>
		public static NImageFormat Gif
		{
			get
			{
				return null;
			}
		}

		public static NImageFormat Png
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetPngEx, true);
			}
		}

		public static NImageFormat Wsq
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetWsqEx, true);
			}
		}

		public static NImageFormat Jpeg2K
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetJpeg2KEx, true);
			}
		}

		public static NImageFormat Bmp
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetBmpEx, true);
			}
		}

		public static NImageFormat IHead
		{
			get
			{
				return GetObject<NImageFormat>(NImageFormatGetIHeadEx, true);
			}
		}

		/// <summary>
		/// Returns the shared instance on every call, so every caller observes the same collection
		/// object.
		/// </summary>
		public static ImageFormatCollection Formats
		{
			get
			{
				return formats;
			}
		}

		#endregion

		#region Public methods

		public NImageReader OpenReader(string fileName)
		{
			return OpenReader(fileName, 0);
		}

		/// <summary>
		/// Passes this format's SafeHandle, so the file is read as this format rather than
		/// detected. Compare SelectReader, which chooses the format.
		/// </summary>
		public NImageReader OpenReader(string fileName, uint flags)
		{
			unsafe
			{
				using (var hFileName = new NStringWrapper(fileName))
				{
					HNObject hReader;
					NResult.Check(NImageFormatOpenReaderFromFileN(SafeHandle, hFileName, flags, out hReader));
					try
					{
						return FromHandle<NImageReader>(hReader);
					}
					catch
					{
						hReader.Dispose();
						throw;
					}
				}
			}
		}

		public NImageReader OpenReader(NBuffer buffer)
		{
			return OpenReader(buffer, 0);
		}

		/// <summary>
		/// Memory variant of OpenReader. The buffer is validated before its handle is passed along
		/// with this format's handle.
		/// </summary>
		public NImageReader OpenReader(NBuffer buffer, uint flags)
		{
			unsafe
			{
				if (buffer == null) throw new ArgumentNullException("buffer");
				HNObject hReader;
				NResult.Check(NImageFormatOpenReaderFromMemoryN(SafeHandle, buffer.SafeHandle, flags, out hReader));
				try
				{
					return FromHandle<NImageReader>(hReader);
				}
				catch
				{
					hReader.Dispose();
					throw;
				}
			}
		}

		public NImageReader OpenReader(NStream stream)
		{
			return OpenReader(stream, 0);
		}

		public NImageReader OpenReader(NStream stream, uint flags)
		{
			unsafe
			{
				if (stream == null) throw new ArgumentNullException("stream");
				HNObject hReader;
				NResult.Check(NImageFormatOpenReaderFromStream(SafeHandle, stream.SafeHandle, flags, out hReader));
				try
				{
					return FromHandle<NImageReader>(hReader);
				}
				catch
				{
					hReader.Dispose();
					throw;
				}
			}
		}

		public NImageInfo CreateInfo(NImage image)
		{
			return CreateInfo(image, 0);
		}

		/// <summary>
		/// Builds an NImageInfo for the given image under this format, with the flags forwarded
		/// unchanged. A null image throws before any native call.
		/// </summary>
		public NImageInfo CreateInfo(NImage image, uint flags)
		{
			unsafe
			{
				if (image == null) throw new ArgumentNullException("image");
				HNObject hInfo;
				NResult.Check(NImageFormatCreateInfo(SafeHandle, image.SafeHandle, flags, out hInfo));
				try
				{
					return FromHandle<NImageInfo>(hInfo);
				}
				catch
				{
					hInfo.Dispose();
					throw;
				}
			}
		}

		public NImageWriter OpenWriter(string fileName)
		{
			return OpenWriter(fileName, 0);
		}

		/// <summary>
		/// Opens a writer that targets the named file using this format. The native string for the
		/// name lives only for the duration of the call.
		/// </summary>
		public NImageWriter OpenWriter(string fileName, uint flags)
		{
			unsafe
			{
				using (var hFileName = new NStringWrapper(fileName))
				{
					HNObject hWriter;
					NResult.Check(NImageFormatOpenWriterToFileN(SafeHandle, hFileName, flags, out hWriter));
					try
					{
						return FromHandle<NImageWriter>(hWriter);
					}
					catch
					{
						hWriter.Dispose();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Calls the uint overload. The constant 0 converts implicitly to uint but not to string or
		/// NStream, so the call resolves to the memory writer.
		/// </summary>
		public NImageWriter OpenWriter()
		{
			return OpenWriter(0);
		}

		/// <summary>
		/// Writes to memory, since the native call takes no file or stream target, only this
		/// format's handle and the flags.
		/// </summary>
		public NImageWriter OpenWriter(uint flags)
		{
			unsafe
			{
				HNObject hWriter;
				NResult.Check(NImageFormatOpenWriterToMemory(SafeHandle, flags, out hWriter));
				try
				{
					return FromHandle<NImageWriter>(hWriter);
				}
				catch
				{
					hWriter.Dispose();
					throw;
				}
			}
		}

		public NImageWriter OpenWriter(NStream stream)
		{
			return OpenWriter(stream, 0);
		}

		/// <summary>
		/// Stream variant. The stream is null-checked first, then its handle is passed with this
		/// format's handle.
		/// </summary>
		public NImageWriter OpenWriter(NStream stream, uint flags)
		{
			unsafe
			{
				if (stream == null) throw new ArgumentNullException("stream");
				HNObject hWriter;
				NResult.Check(NImageFormatOpenWriterToStream(SafeHandle, stream.SafeHandle, flags, out hWriter));
				try
				{
					return FromHandle<NImageWriter>(hWriter);
				}
				catch
				{
					hWriter.Dispose();
					throw;
				}
			}
		}

		public string Name
		{
			get
			{
				// The lambda adapts the extern to the delegate shape GetString expects. Each of
				// the following string properties does the same with its own native getter.
				return GetString((HNObject hObject, out HNString hValue) => NImageFormatGetNameN(hObject, out hValue));
			}
		}

		public string DefaultFileExtension
		{
			get
			{
				return GetString((HNObject hObject, out HNString hValue) => NImageFormatGetDefaultFileExtensionN(hObject, out hValue));
			}
		}

		public string DefaultInternetMediaType
		{
			get
			{
				return GetString((HNObject hObject, out HNString hValue) => NImageFormatGetDefaultInternetMediaTypeN(hObject, out hValue));
			}
		}

		public string FileFilter
		{
			get
			{
				return GetString((HNObject hObject, out HNString hValue) => NImageFormatGetFileFilterN(hObject, out hValue));
			}
		}

		public string InternetMediaType
		{
			get
			{
				return GetString((HNObject hObject, out HNString hValue) => NImageFormatGetInternetMediaTypeN(hObject, out hValue));
			}
		}

		/// <summary>
		/// Queries native code on every access with no caching. CanWrite and CanWriteMultiple
		/// follow the same pattern.
		/// </summary>
		public bool CanRead
		{
			get
			{
				unsafe
				{
					bool value;
					NResult.Check(NImageFormatCanRead(SafeHandle, out value));
					return value;
				}
			}
		}

		public bool CanWrite
		{
			get
			{
				unsafe
				{
					bool value;
					NResult.Check(NImageFormatCanWrite(SafeHandle, out value));
					return value;
				}
			}
		}

		public bool CanWriteMultiple
		{
			get
			{
				unsafe
				{
					bool value;
					NResult.Check(NImageFormatCanWriteMultiple(SafeHandle, out value));
					return value;
				}
			}
		}

		#endregion

		/// <summary>
		/// Private, so instances arise only from native handles through the NTypeMap factory
		/// registered in the static constructor.
		/// </summary>
		private NImageFormat(HNObject handle) : base(handle) { }
	}

	#endregion
}
