/*
 * Wraps a native iris image record so .NET code can build it, parse it, convert it and edit its
 * header fields and image list. Each constructor first calls a private static Create overload that
 * checks the arguments, calls one native create entry point and hands back a record handle. The
 * private constructor then wraps that handle and attaches an IrisImageCollection, which shares the
 * handle with the record. Properties hold no managed copies: each get or set goes straight to the
 * native record. The static constructor registers the native enum and record types with NTypeMap,
 * so handles returned by the library can be wrapped as IIRecord.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Managed view of one native record. Its whole state lives behind SafeHandle, and the record
	/// and its IrisImages collection both read and write it through that handle.
	/// </summary>
	public sealed class IIRecord : NObject, ICloneable
	{
		#region Nested types

		/// <summary>
		/// Lists the images of the owning record by index straight from native storage. New entries
		/// can only be made by the native Add calls defined here, never by inserting an existing
		/// managed object.
		/// </summary>
		public sealed class IrisImageCollection : Neurotec.Collections.ObjectModel.NObjectCollection<IirIrisImage>
		{
			#region Interop

			[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisImageCount")]
			private static extern int IIRecordGetIrisImageCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisImage")]
			private static extern int IIRecordGetIrisImage(HNObject hRecord, int index, out HNObject hValue);

			[DllImport("NBiometrics", EntryPoint = "IIRecordRemoveIrisImageAt")]
			private static extern int IIRecordRemoveIrisImageAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", EntryPoint = "IIRecordClearIrisImages")]
			private static extern int IIRecordClearIrisImages(HNObject hRecord);

			[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisImageCapacity")]
			private static extern int IIRecordGetIrisImageCapacity(HNObject hRecord, out int value);

			[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisImageCapacity")]
			private static extern int IIRecordSetIrisImageCapacity(HNObject hRecord, int value);

			[DllImport("NBiometrics", EntryPoint = "IIRecordAddIrisImage")]
			private static extern int IIRecordAddIrisImage(HNObject hRecord, out HNObject hIrisImage);

			[DllImport("NBiometrics", EntryPoint = "IIRecordAddIrisImageFromNImage")]
			private static extern int IIRecordAddIrisImageFromNImage(HNObject hRecord, IirImageFormat imageFormat, BdifEyePosition irisPosition, HNObject hImage, out HNObject hIrisImage);

			[DllImport("NBiometrics", EntryPoint = "IIRecordAddIrisImageFromNImageEx")]
			private static extern int IIRecordAddIrisImageFromNImageEx(HNObject hRecord, IirImageFormat imageFormat, BdifEyePosition irisPosition, IirImageKind imageType, HNObject hImage, out HNObject hIrisImage);

			[DllImport("NBiometrics", EntryPoint = "IIRecordAddIrisImageFromImageDataN")]
			private static extern int IIRecordAddIrisImageFromImageDataN(HNObject hRecord, BdifEyePosition irisPosition, HNObject hImageBuffer, out HNObject hIrisImage);

			[DllImport("NBiometrics", EntryPoint = "IIRecordAddIrisImageFromImageDataExN")]
			private static extern int IIRecordAddIrisImageFromImageDataExN(HNObject hRecord, BdifEyePosition irisPosition, IirImageKind imageType, HNObject hImageBuffer, out HNObject hIrisImage);

			#endregion

			/// <summary>
			/// The collection keeps the owning record and uses its handle for every native call, so
			/// it only lives as long as that record.
			/// </summary>
			internal IrisImageCollection(IIRecord owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Index checks are left to the base collection or the native call. The wrapper for the
			/// returned handle is created by the base class.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return IIRecordGetIrisImage(handle, index, out hValue);
			}

			/// <summary>
			/// Replacing an element is not supported. Any base-class path that reaches this
			/// override throws NotSupportedException.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Appending an already created image handle is not supported. Use one of the Add
			/// overloads below, which let the native record create the image itself.
			/// </summary>
			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Inserting at a position is not supported, so images stay in the order in which the
			/// Add overloads created them.
			/// </summary>
			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return IIRecordGetIrisImageCount(handle, out value);
			}

			/// <summary>
			/// Capacity is only reserved native storage. Changing it does not change the image
			/// count reported by GetCountNative.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return IIRecordGetIrisImageCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return IIRecordSetIrisImageCapacity(handle, value);
			}

			/// <summary>
			/// Removal shifts later images down by one, so any index kept by the caller becomes
			/// stale after this call.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return IIRecordRemoveIrisImageAt(handle, index);
			}

			protected override int ClearNative(HNObject handle)
			{
				return IIRecordClearIrisImages(handle);
			}

			/// <summary>
			/// Appends an empty image to the record and returns its wrapper. The fields are filled
			/// in afterwards through the returned object.
			/// </summary>
			public IirIrisImage Add()
			{
				HNObject hValue;
				// hValue is only wrapped once NResult.Check has returned for the native status.
				NResult.Check(IIRecordAddIrisImage(_owner.SafeHandle, out hValue));
				try
				{
					return FromHandle<IirIrisImage>(hValue, true);
				}
				catch
				{
					// If wrapping fails, the fresh native handle is released here so it is not
					// left unowned, and the original exception is then rethrown.
					hValue.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Adds an image built from an NImage in the given format and eye position. The
			/// overload below also takes an IirImageKind.
			/// </summary>
			public IirIrisImage Add(IirImageFormat imageFormat, BdifEyePosition irisPosition, Neurotec.Images.NImage image)
			{
				// The null check comes before the native call, so a null image never reaches
				// native code and no image is added.
				if (image == null) throw new ArgumentNullException("image");

				HNObject hValue;
				NResult.Check(IIRecordAddIrisImageFromNImage(_owner.SafeHandle, imageFormat, irisPosition, image.SafeHandle, out hValue));
				try
				{
					return FromHandle<IirIrisImage>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Same as the previous overload, but the image kind is passed to
			/// IIRecordAddIrisImageFromNImageEx.
			/// </summary>
			public IirIrisImage Add(IirImageFormat imageFormat, BdifEyePosition irisPosition, IirImageKind imageType, Neurotec.Images.NImage image)
			{
				if (image == null) throw new ArgumentNullException("image");

				HNObject hValue;
				NResult.Check(IIRecordAddIrisImageFromNImageEx(_owner.SafeHandle, imageFormat, irisPosition, imageType, image.SafeHandle, out hValue));
				try
				{
					return FromHandle<IirIrisImage>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Adds an image from an encoded data buffer. Unlike the NImage overloads, no
			/// IirImageFormat is passed to the native call.
			/// </summary>
			public IirIrisImage Add(BdifEyePosition irisPosition, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");

				HNObject hValue;
				NResult.Check(IIRecordAddIrisImageFromImageDataN(_owner.SafeHandle, irisPosition, imageBuffer.SafeHandle, out hValue));
				try
				{
					return FromHandle<IirIrisImage>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Buffer variant that also passes an IirImageKind, through
			/// IIRecordAddIrisImageFromImageDataExN.
			/// </summary>
			public IirIrisImage Add(BdifEyePosition irisPosition, IirImageKind imageType, NBuffer imageBuffer)
			{
				if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");

				HNObject hValue;
				NResult.Check(IIRecordAddIrisImageFromImageDataExN(_owner.SafeHandle, irisPosition, imageType, imageBuffer.SafeHandle, out hValue));
				try
				{
					return FromHandle<IirIrisImage>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		#endregion

		/// <summary>
		/// Limit constants for image counts, named per version. The V10 total of 131070 is exactly
		/// twice the 65535 per-iris value.
		/// </summary>
		public const int MaxIrisImageCountPerIrisV10 = 65535;
		public const int MaxIrisImageCountV10 = 131070;
		public const int MaxIrisImageCountV20 = 65535;

		/// <summary>
		/// Bit value that can be passed in the uint flags argument of the constructors, which
		/// forward it unchanged to the native create calls.
		/// </summary>
		public const uint FlagProcessIrisFirstIrisImageOnly = 4096;

		/// <summary>
		/// Set once in the static constructor. VersionIso10 and VersionAnsi10 hold the same value,
		/// so only the Standard property tells those two records apart.
		/// </summary>
		public static readonly NVersion VersionIso10;
		public static readonly NVersion VersionAnsi10;
		public static readonly NVersion VersionIso20;
		public static readonly NVersion VersionIsoG3Y2021;
		/// <summary>
		/// The current aliases point at VersionIso20 and VersionAnsi10. VersionIsoG3Y2021 is not
		/// chosen as a current version.
		/// </summary>
		public static readonly NVersion VersionIsoCurrent;
		public static readonly NVersion VersionAnsiCurrent;

		/// <summary>
		/// Created once in the private constructor, so every instance has a non-null collection
		/// bound to its own handle.
		/// </summary>
		private readonly IrisImageCollection _irisImages;

		#region Interop

		#region Type

		/// <summary>
		/// TypeOf entry points return native type descriptors. The static constructor registers
		/// them with NTypeMap, and the NativeType properties read them back.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "IirIrisOcclusionsTypeOf")]
		private static extern int IirIrisOcclusionsTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "IirIrisOcclusionFillingTypeOf")]
		private static extern int IirIrisOcclusionFillingTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "IirIrisBoundaryTypeOf")]
		private static extern int IirIrisBoundaryTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "IirImageFormatTypeOf")]
		private static extern int IirImageFormatTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "IirImageTransformationTypeOf")]
		private static extern int IirImageTransformationTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "IIRecordTypeOf")]
		private static extern int IIRecordTypeOf(out HNObject hValue);

		#endregion

		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateEx2")]
		private static extern int IIRecordCreateEx2(BdifStandard standard, NVersion version, uint flags, out HNObject hRecord);

		/// <summary>
		/// pSize receives a byte count from the native parser, which Create converts to int and can
		/// pass back as size.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateFromMemoryN")]
		private static extern int IIRecordCreateFromMemoryN(HNObject hBuffer, uint flags, BdifStandard standard, out UIntPtr pSize, out HNObject hRecord);

		/// <summary>
		/// Array variant: the length is passed in explicitly as a UIntPtr next to the managed byte
		/// array.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateFromMemory")]
		private static extern int IIRecordCreateFromMemory(byte[] buffer, UIntPtr bufferSize, uint flags, BdifStandard standard, out UIntPtr pSize, out HNObject hRecord);

		/// <summary>
		/// Builds a new record from an existing one under the target standard and version. The same
		/// call serves both copy constructors.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateFromIIRecordEx")]
		private static extern int IIRecordCreateFromIIRecordEx(HNObject hSrcRecord, uint flags, BdifStandard standard, NVersion version, out HNObject hRecord);

		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateFromNImage")]
		private static extern int IIRecordCreateFromNImage(HNObject hImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, IirImageKind imageType, uint flags, BdifStandard standard, NVersion version, out HNObject hRecord);

		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateFromNImageEx")]
		private static extern int IIRecordCreateFromNImageEx(HNObject hImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, uint flags, BdifStandard standard, NVersion version, out HNObject hRecord);

		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateFromImageDataN")]
		private static extern int IIRecordCreateFromImageDataN(BdifStandard standard, NVersion version, BdifEyePosition irisPosition, HNObject hImageBuffer, out HNObject hRecord);

		[DllImport("NBiometrics", EntryPoint = "IIRecordCreateFromImageDataExN")]
		private static extern int IIRecordCreateFromImageDataExN(BdifStandard standard, NVersion version, BdifEyePosition irisPosition, IirImageKind imageType, HNObject hImageBuffer, out HNObject hRecord);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetStandard")]
		private static extern int IIRecordGetStandard(HNObject hRecord, out BdifStandard value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetVersion")]
		private static extern int IIRecordGetVersion(HNObject hRecord, out NVersion value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetCbeffProductId")]
		private static extern int IIRecordGetCbeffProductId(HNObject hRecord, out uint value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetCbeffProductId")]
		private static extern int IIRecordSetCbeffProductId(HNObject hRecord, uint value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetCaptureDeviceId")]
		private static extern int IIRecordGetCaptureDeviceId(HNObject hRecord, out ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetCaptureDeviceId")]
		private static extern int IIRecordSetCaptureDeviceId(HNObject hRecord, ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisHorzOrientation")]
		private static extern int IIRecordGetIrisHorzOrientation(HNObject hRecord, out BdifIrisOrientation value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisHorzOrientation")]
		private static extern int IIRecordSetIrisHorzOrientation(HNObject hRecord, BdifIrisOrientation value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisVertOrientation")]
		private static extern int IIRecordGetIrisVertOrientation(HNObject hRecord, out BdifIrisOrientation value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisVertOrientation")]
		private static extern int IIRecordSetIrisVertOrientation(HNObject hRecord, BdifIrisOrientation value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisScanType")]
		private static extern int IIRecordGetIrisScanType(HNObject hRecord, out BdifIrisScanType value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisScanType")]
		private static extern int IIRecordSetIrisScanType(HNObject hRecord, BdifIrisScanType value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisOcclusions")]
		private static extern int IIRecordGetIrisOcclusions(HNObject hRecord, out IirIrisOcclusions value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisOcclusions")]
		private static extern int IIRecordSetIrisOcclusions(HNObject hRecord, IirIrisOcclusions value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisOcclusionFilling")]
		private static extern int IIRecordGetIrisOcclusionFilling(HNObject hRecord, out IirIrisOcclusionFilling value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisOcclusionFilling")]
		private static extern int IIRecordSetIrisOcclusionFilling(HNObject hRecord, IirIrisOcclusionFilling value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisBoundaryExtraction")]
		private static extern int IIRecordGetIrisBoundaryExtraction(HNObject hRecord, out IirIrisBoundary value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisBoundaryExtraction")]
		private static extern int IIRecordSetIrisBoundaryExtraction(HNObject hRecord, IirIrisBoundary value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIrisDiameter")]
		private static extern int IIRecordGetIrisDiameter(HNObject hRecord, out ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIrisDiameter")]
		private static extern int IIRecordSetIrisDiameter(HNObject hRecord, ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetImageFormat")]
		private static extern int IIRecordGetImageFormat(HNObject hRecord, out IirImageFormat value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetImageFormat")]
		private static extern int IIRecordSetImageFormat(HNObject hRecord, IirImageFormat value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetRawImageWidth")]
		private static extern int IIRecordGetRawImageWidth(HNObject hRecord, out ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetRawImageWidth")]
		private static extern int IIRecordSetRawImageWidth(HNObject hRecord, ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetRawImageHeight")]
		private static extern int IIRecordGetRawImageHeight(HNObject hRecord, out ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetRawImageHeight")]
		private static extern int IIRecordSetRawImageHeight(HNObject hRecord, ushort value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetIntensityDepth")]
		private static extern int IIRecordGetIntensityDepth(HNObject hRecord, out byte value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetIntensityDepth")]
		private static extern int IIRecordSetIntensityDepth(HNObject hRecord, byte value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetImageTransformation")]
		private static extern int IIRecordGetImageTransformation(HNObject hRecord, out IirImageTransformation value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetImageTransformation")]
		private static extern int IIRecordSetImageTransformation(HNObject hRecord, IirImageTransformation value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetDeviceUniqueIdentifierN")]
		private static extern int IIRecordGetDeviceUniqueIdentifierN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetDeviceUniqueIdentifierN")]
		private static extern int IIRecordSetDeviceUniqueIdentifierN(HNObject hRecord, HNString hValue);

		[DllImport("NBiometrics", EntryPoint = "IIRecordGetGuid")]
		private static extern int IIRecordGetGuid(HNObject hRecord, out Guid value);

		[DllImport("NBiometrics", EntryPoint = "IIRecordSetGuid")]
		private static extern int IIRecordSetGuid(HNObject hRecord, [In]ref Guid value);

		#endregion

		/// <summary>
		/// Every constructor path begins in one of these Create overloads. They run before the base
		/// constructor, so a bad argument throws before any wrapper exists.
		/// </summary>
		private static HNObject Create(BdifStandard standard, NVersion version, uint flags)
		{
			HNObject hRecord;
			NResult.Check(IIRecordCreateEx2(standard, version, flags, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Callers that do not need the size go through here, and the size out value is discarded.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, BdifStandard standard)
		{
			int size;
			return Create(buffer, flags, standard, out size);
		}

		/// <summary>
		/// Parses a record from an NBuffer and reports the native size through size as an int.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags, BdifStandard standard, out int size)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			HNObject hRecord;
			UIntPtr pSize;
			NResult.Check(IIRecordCreateFromMemoryN(buffer.SafeHandle, flags, standard, out pSize, out hRecord));
			try
			{
				// checked makes the int conversion throw OverflowException when the native size is
				// above int.MaxValue, for example 3000000000. The catch then disposes hRecord
				// before rethrowing.
				size = checked((int)(uint)pSize);
				return hRecord;
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The only overload that takes a byte array. It always passes flags as 0 and discards the
		/// parsed size.
		/// </summary>
		private static HNObject Create(byte[] buffer, BdifStandard standard)
		{
			HNObject hRecord;
			UIntPtr pSize;
			// A null buffer is not rejected here: it is passed with a length of 0, and the native
			// status decides the outcome.
			NResult.Check(IIRecordCreateFromMemory(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), 0, standard, out pSize, out hRecord));
			try
			{
				return hRecord;
			}
			catch
			{
				hRecord.Dispose();
				throw;
			}
		}

		/// <summary>
		/// A null source throws ArgumentNullException before the native call. flags, standard and
		/// version control the conversion.
		/// </summary>
		private static HNObject Create(IIRecord srcRecord, uint flags, BdifStandard standard, NVersion version)
		{
			if (srcRecord == null) throw new ArgumentNullException("srcRecord");

			HNObject hRecord;
			NResult.Check(IIRecordCreateFromIIRecordEx(srcRecord.SafeHandle, flags, standard, version, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Takes an IirImageKind and calls IIRecordCreateFromNImage. Unlike
		/// IrisImageCollection.Add, here it is the overload without a kind that calls the Ex entry
		/// point.
		/// </summary>
		private static HNObject Create(Neurotec.Images.NImage nImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, IirImageKind imageType, uint flags, BdifStandard standard, NVersion version)
		{
			if (nImage == null) throw new ArgumentNullException("nImage");

			HNObject hRecord;
			NResult.Check(IIRecordCreateFromNImage(nImage.SafeHandle, imageFormat, irisPosition, imageType, flags, standard, version, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Builds a record from an NImage without an image kind, using IIRecordCreateFromNImageEx.
		/// </summary>
		private static HNObject Create(Neurotec.Images.NImage nImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, uint flags, BdifStandard standard, NVersion version)
		{
			if (nImage == null) throw new ArgumentNullException("nImage");

			HNObject hRecord;
			NResult.Check(IIRecordCreateFromNImageEx(nImage.SafeHandle, imageFormat, irisPosition, flags, standard, version, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Builds a one-image record from an encoded buffer. No flags argument exists for this
		/// path.
		/// </summary>
		private static HNObject Create(BdifStandard standard, NVersion version, BdifEyePosition irisPosition, NBuffer imageBuffer)
		{
			if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");

			HNObject hRecord;
			NResult.Check(IIRecordCreateFromImageDataN(standard, version, irisPosition, imageBuffer.SafeHandle, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Same as the previous overload, but the IirImageKind is forwarded to
		/// IIRecordCreateFromImageDataExN.
		/// </summary>
		private static HNObject Create(BdifStandard standard, NVersion version, BdifEyePosition irisPosition, IirImageKind imageType, NBuffer imageBuffer)
		{
			if (imageBuffer == null) throw new ArgumentNullException("imageBuffer");

			HNObject hRecord;
			NResult.Check(IIRecordCreateFromImageDataExN(standard, version, irisPosition, imageType, imageBuffer.SafeHandle, out hRecord));
			return hRecord;
		}

		/// <summary>
		/// Runs once before the first use of the type. It fills the readonly version fields and
		/// then registers the native types.
		/// </summary>
		static IIRecord()
		{
			VersionIso10 = (NVersion)(ushort)0x0100;
			VersionAnsi10 = (NVersion)(ushort)0x0100;
			VersionIso20 = (NVersion)(ushort)0x0200;
			VersionIsoG3Y2021 = (NVersion)(ushort)0x315;
			// The current aliases are assigned after the fields they copy, because static fields
			// here are set in the order of these statements.
			VersionIsoCurrent = VersionIso20;
			VersionAnsiCurrent = VersionAnsi10;

			// Maps each native enum type to its managed enum, so values passed through the generic
			// NObject machinery convert to the matching .NET type.
			NTypeMap.Add(IirIrisOcclusionsTypeOf, typeof(IirIrisOcclusions));
			NTypeMap.Add(IirIrisOcclusionFillingTypeOf, typeof(IirIrisOcclusionFilling));
			NTypeMap.Add(IirIrisBoundaryTypeOf, typeof(IirIrisBoundary));
			NTypeMap.Add(IirImageFormatTypeOf, typeof(IirImageFormat));
			NTypeMap.Add(IirImageTransformationTypeOf, typeof(IirImageTransformation));

			// Registers a factory that wraps a native record handle through the private
			// constructor, and lists IirIrisImage alongside the record type.
			NTypeMap.Add(IIRecordTypeOf, typeof(IIRecord), (h) => { return new IIRecord(h); }, new[] {
				typeof(IirIrisImage)});
		}

		/// <summary>
		/// Each NativeType property fetches its descriptor through the same TypeOf entry point that
		/// the static constructor registers.
		/// </summary>
		public static NType IirIrisOcclusionsNativeType
		{
			get
			{
				return GetObject<NType>(IirIrisOcclusionsTypeOf, true);
			}
		}

		public static NType IirIrisOcclusionFillingNativeType
		{
			get
			{
				return GetObject<NType>(IirIrisOcclusionFillingTypeOf, true);
			}
		}

		public static NType IirIrisBoundaryNativeType
		{
			get
			{
				return GetObject<NType>(IirIrisBoundaryTypeOf, true);
			}
		}

		public static NType IirImageFormatNativeType
		{
			get
			{
				return GetObject<NType>(IirImageFormatTypeOf, true);
			}
		}

		public static NType IirImageTransformationNativeType
		{
			get
			{
				return GetObject<NType>(IirImageTransformationTypeOf, true);
			}
		}

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>(IIRecordTypeOf, true);
			}
		}

		/// <summary>
		/// Every public constructor chains here, so the handle is owned by NObject before the image
		/// collection is attached to it.
		/// </summary>
		private IIRecord(HNObject handle)
			: base(handle)
		{
			_irisImages = new IrisImageCollection(this);
		}

		/// <summary>
		/// Creates an empty record for the given standard and version. flags go to
		/// IIRecordCreateEx2 unchanged.
		/// </summary>
		public IIRecord(BdifStandard standard, NVersion version, uint flags)
			: this(Create(standard, version, flags))
		{
		}

		/// <summary>
		/// Same as the previous constructor with flags set to 0.
		/// </summary>
		public IIRecord(BdifStandard standard, NVersion version)
			: this(Create(standard, version, 0))
		{
		}

		/// <summary>
		/// Parses a record from a byte array with flags 0. How many bytes were used is not exposed.
		/// </summary>
		public IIRecord(byte[] buffer, BdifStandard standard)
			: this(Create(buffer, standard))
		{
		}

		/// <summary>
		/// Parses from an NBuffer with flags 0. Use the next overload to pass flags such as
		/// FlagProcessIrisFirstIrisImageOnly.
		/// </summary>
		public IIRecord(NBuffer buffer, BdifStandard standard)
			: this(Create(buffer, 0, standard))
		{
		}

		public IIRecord(NBuffer buffer, uint flags, BdifStandard standard)
			: this(Create(buffer, flags, standard))
		{
		}

		/// <summary>
		/// Converts srcRecord to the target standard and version. Standard and Version have no
		/// setters, so building a new record this way is how those two values change.
		/// </summary>
		public IIRecord(IIRecord srcRecord, BdifStandard standard, NVersion version)
			: this(Create(srcRecord, 0, standard, version))
		{
		}

		public IIRecord(IIRecord srcRecord, uint flags, BdifStandard standard, NVersion version)
			: this(Create(srcRecord, flags, standard, version))
		{
		}

		/// <summary>
		/// The next four constructors build a record around a single image. Those without a flags
		/// argument pass 0.
		/// </summary>
		public IIRecord(Neurotec.Images.NImage nImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, BdifStandard standard, NVersion version)
			: this(Create(nImage, imageFormat, irisPosition, 0, standard, version))
		{
		}

		public IIRecord(Neurotec.Images.NImage nImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, uint flags, BdifStandard standard, NVersion version)
			: this(Create(nImage, imageFormat, irisPosition, flags, standard, version))
		{
		}

		public IIRecord(Neurotec.Images.NImage nImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, IirImageKind imageType, BdifStandard standard, NVersion version)
			: this(Create(nImage, imageFormat, irisPosition, imageType, 0, standard, version))
		{
		}

		public IIRecord(Neurotec.Images.NImage nImage, IirImageFormat imageFormat, BdifEyePosition irisPosition, IirImageKind imageType, uint flags, BdifStandard standard, NVersion version)
			: this(Create(nImage, imageFormat, irisPosition, imageType, flags, standard, version))
		{
		}

		/// <summary>
		/// Builds a record from encoded image data in an NBuffer. The format comes from the buffer,
		/// since no IirImageFormat is passed.
		/// </summary>
		public IIRecord(BdifStandard standard, NVersion version, BdifEyePosition irisPosition, NBuffer imageBuffer)
			: this(Create(standard, version, irisPosition, imageBuffer))
		{
		}

		public IIRecord(BdifStandard standard, NVersion version, BdifEyePosition irisPosition, IirImageKind imageType, NBuffer imageBuffer)
			: this(Create(standard, version, irisPosition, imageType, imageBuffer))
		{
		}

		/// <summary>
		/// Read-only; fixed when the record is created. It is read from native code on every
		/// access.
		/// </summary>
		public BdifStandard Standard
		{
			get
			{
				BdifStandard value;
				NResult.Check(IIRecordGetStandard(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Read-only, like Standard. Compare it with the Version fields together with Standard,
		/// because ISO 1.0 and ANSI 1.0 share a value.
		/// </summary>
		public NVersion Version
		{
			get
			{
				NVersion value;
				NResult.Check(IIRecordGetVersion(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Each property below makes one native call per get or set, with nothing cached in managed
		/// code. Range or format checks happen natively and come back as a status for
		/// NResult.Check.
		/// </summary>
		public uint CbeffProductId
		{
			get
			{
				uint value;
				NResult.Check(IIRecordGetCbeffProductId(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetCbeffProductId(SafeHandle, value));
			}
		}

		/// <summary>
		/// The ushort type limits the value to 0 through 65535 before it reaches native code.
		/// </summary>
		public ushort CaptureDeviceId
		{
			get
			{
				ushort value;
				NResult.Check(IIRecordGetCaptureDeviceId(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetCaptureDeviceId(SafeHandle, value));
			}
		}

		/// <summary>
		/// Horizontal and vertical orientation are stored and set separately. Changing one does not
		/// touch the other.
		/// </summary>
		public BdifIrisOrientation IrisHorzOrientation
		{
			get
			{
				BdifIrisOrientation value;
				NResult.Check(IIRecordGetIrisHorzOrientation(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIrisHorzOrientation(SafeHandle, value));
			}
		}

		public BdifIrisOrientation IrisVertOrientation
		{
			get
			{
				BdifIrisOrientation value;
				NResult.Check(IIRecordGetIrisVertOrientation(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIrisVertOrientation(SafeHandle, value));
			}
		}

		public BdifIrisScanType IrisScanType
		{
			get
			{
				BdifIrisScanType value;
				NResult.Check(IIRecordGetIrisScanType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIrisScanType(SafeHandle, value));
			}
		}

		/// <summary>
		/// IirIrisOcclusions and IrisOcclusionFilling are separate native fields, each with its own
		/// entry point.
		/// </summary>
		public IirIrisOcclusions IrisOcclusions
		{
			get
			{
				IirIrisOcclusions value;
				NResult.Check(IIRecordGetIrisOcclusions(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIrisOcclusions(SafeHandle, value));
			}
		}

		public IirIrisOcclusionFilling IrisOcclusionFilling
		{
			get
			{
				IirIrisOcclusionFilling value;
				NResult.Check(IIRecordGetIrisOcclusionFilling(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIrisOcclusionFilling(SafeHandle, value));
			}
		}

		public IirIrisBoundary IrisBoundaryExtraction
		{
			get
			{
				IirIrisBoundary value;
				NResult.Check(IIRecordGetIrisBoundaryExtraction(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIrisBoundaryExtraction(SafeHandle, value));
			}
		}

		/// <summary>
		/// The ushort type caps the value at 65535 on the managed side.
		/// </summary>
		public ushort IrisDiameter
		{
			get
			{
				ushort value;
				NResult.Check(IIRecordGetIrisDiameter(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIrisDiameter(SafeHandle, value));
			}
		}

		/// <summary>
		/// This is the record-level format. Each Add overload that takes an NImage also passes its
		/// own IirImageFormat for the image it creates.
		/// </summary>
		public IirImageFormat ImageFormat
		{
			get
			{
				IirImageFormat value;
				NResult.Check(IIRecordGetImageFormat(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetImageFormat(SafeHandle, value));
			}
		}

		/// <summary>
		/// Width and height are separate ushort fields, each from 0 to 65535, and are set
		/// independently.
		/// </summary>
		public ushort RawImageWidth
		{
			get
			{
				ushort value;
				NResult.Check(IIRecordGetRawImageWidth(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetRawImageWidth(SafeHandle, value));
			}
		}

		public ushort RawImageHeight
		{
			get
			{
				ushort value;
				NResult.Check(IIRecordGetRawImageHeight(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetRawImageHeight(SafeHandle, value));
			}
		}

		/// <summary>
		/// A byte, so the value is limited to 0 through 255.
		/// </summary>
		public byte IntensityDepth
		{
			get
			{
				byte value;
				NResult.Check(IIRecordGetIntensityDepth(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetIntensityDepth(SafeHandle, value));
			}
		}

		public IirImageTransformation ImageTransformation
		{
			get
			{
				IirImageTransformation value;
				NResult.Check(IIRecordGetImageTransformation(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(IIRecordSetImageTransformation(SafeHandle, value));
			}
		}

		/// <summary>
		/// Conversion between the native string handle and string is done by the NObject helpers
		/// GetString and SetString.
		/// </summary>
		public string DeviceUniqueIdentifier
		{
			get
			{
				return GetString(IIRecordGetDeviceUniqueIdentifierN);
			}
			set
			{
				SetString(IIRecordSetDeviceUniqueIdentifierN, value);
			}
		}

		/// <summary>
		/// Stored as a Guid value in the native record. The getter fills a local through the out
		/// parameter.
		/// </summary>
		public Guid Guid
		{
			get
			{
				Guid value;
				NResult.Check(IIRecordGetGuid(SafeHandle, out value));
				return value;
			}
			set
			{
				// Passed by ref only because the native call takes a pointer. It is marked [In]
				// and refers to the setter's local copy, so the caller's value does not change.
				NResult.Check(IIRecordSetGuid(SafeHandle, ref value));
			}
		}

		/// <summary>
		/// Returns the same collection object on every call. Its contents are read from the native
		/// record on demand.
		/// </summary>
		public IrisImageCollection IrisImages
		{
			get
			{
				return _irisImages;
			}
		}
	}
}
