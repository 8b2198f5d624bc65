/*
 * Wraps a native fingerprint examiner object from the NBiometrics library. Each public method
 * checks its reference arguments for null, passes managed objects to a P/Invoke entry point as
 * handles through ToHandle, and wraps any returned handle as an NImage or NAsyncOperation with
 * FromHandle. Every instance call passes the same SafeHandle, so the initialize methods and the
 * ridge, singular-point and image queries all act on one native examiner. Each native result code
 * goes through NResult.Check before any out value is read.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Drawing;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	public sealed class NFingerExaminer : NObject
	{
		#region Static initializers

		#region Dll Imports

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerTypeOf")]
		private static extern int NFingerExaminerTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerCreate")]
		private static extern int NFingerExaminerCreate(out HNObject hSelf);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerInitializeFromOriginalImageAsync")]
		private static extern int NFingerExaminerInitializeFromOriginalImageAsync(HNObject hSelf, HNObject hEngine, HNObject hImage, out HNObject phOperation);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerInitializeFromOriginalImage")]
		private static extern int NFingerExaminerInitializeFromOriginalImage(HNObject hSelf, HNObject hEngine, HNObject hImage);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerInitializeFromOriginalImageEx")]
		private static extern int NFingerExaminerInitializeFromOriginalImageEx(HNObject hSelf, HNObject hImage);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerInitializeFromBinarizedImage")]
		private static extern int NFingerExaminerInitializeFromBinarizedImage(HNObject hSelf, HNObject hImage);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerGetBinarizedImage")]
		private static extern int NFingerExaminerGetBinarizedImage(HNObject hSelf, out HNObject hImage);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerCalculateRidgeCount")]
		private static extern int NFingerExaminerCalculateRidgeCount(HNObject hSelf, int x1, int y1, int x2, int y2, out int value);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerFindRidgeIntersections")]
		private static extern int NFingerExaminerFindRidgeIntersections(HNObject hSelf, int x1, int y1, int x2, int y2, out IntPtr arValues, out int valueCount);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerFindSingularPoints")]
		private static extern int NFingerExaminerFindSingularPoints(HNObject hSelf, HNObject hRecord);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerGetSkeletonImage")]
		private static extern int NFingerExaminerGetSkeletonImage(HNObject hSelf, out HNObject hImage);

		[DllImport("NBiometrics", EntryPoint = "NFingerExaminerEnhanceLatentImage")]
		private static extern int NFingerExaminerEnhanceLatentImage(HNObject hSelf, HNObject hLatentImage, out HNObject hEnhancedImage);

		#endregion

		static NFingerExaminer()
		{
			// Registers the native type query with a factory that wraps a raw handle in this
			// class, which is what the private handle constructor is for; the static constructor
			// runs this once, before the class is first used.
			NTypeMap.Add(NFingerExaminerTypeOf, typeof(NFingerExaminer), h => new NFingerExaminer(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NFingerExaminerTypeOf, true); }
		}

		#endregion

		private static HNObject Create()
		{
			HNObject handle;
			NResult.Check(NFingerExaminerCreate(out handle));
			return handle;
		}

		private NFingerExaminer(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Create runs inside the base initializer, so the native examiner exists before the
		/// NObject constructor gets its handle, and a failed native create throws before any
		/// wrapper is built.
		/// </summary>
		public NFingerExaminer()
			: base(Create())
		{
		}

		[Obsolete("Use InitializeFromOriginalImage(NImage) instead.")]
		public NAsyncOperation InitializeFromOriginalImageAsync(NBiometricEngine engine, NImage image)
		{
			if (engine == null) throw new ArgumentNullException("engine");
			if (image == null) throw new ArgumentNullException("image");

			HNObject hOperation;
			NResult.Check(NFingerExaminerInitializeFromOriginalImageAsync(SafeHandle, NObject.ToHandle(engine), NObject.ToHandle(image), out hOperation));
			return NObject.FromHandle<NAsyncOperation>(hOperation);
		}

		[Obsolete("Use InitializeFromOriginalImage(NImage) instead.")]
		public void InitializeFromOriginalImage(NBiometricEngine engine, NImage image)
		{
			if (engine == null) throw new ArgumentNullException("engine");
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(NFingerExaminerInitializeFromOriginalImage(SafeHandle, NObject.ToHandle(engine), NObject.ToHandle(image)));
		}

		public void InitializeFromOriginalImage(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(NFingerExaminerInitializeFromOriginalImageEx(SafeHandle, NObject.ToHandle(image)));
		}

		public void InitializeFromBinarizedImage(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(NFingerExaminerInitializeFromBinarizedImage(SafeHandle, NObject.ToHandle(image)));
		}

		/// <summary>
		/// The coordinates go to native code unchecked, and nothing here checks that an image was
		/// loaded; the count comes back through the out parameter.
		/// </summary>
		public int CalculateRidgeCount(int x1, int y1, int x2, int y2)
		{
			int value;
			NResult.Check(NFingerExaminerCalculateRidgeCount(SafeHandle, x1, y1, x2, y2, out value));
			return value;
		}

		public Point[] FindRidgeIntersections(int x1, int y1, int x2, int y2)
		{
			IntPtr arValues;
			int valueCount;
			NResult.Check(NFingerExaminerFindRidgeIntersections(SafeHandle, x1, y1, x2, y2, out arValues, out valueCount));
			// The native call hands back a pointer and a count, and the ValueTypeArray takes the
			// pointer. Zeroing arValues right after that means the finally block no longer passes
			// the original pointer to NCore.Free. If the ValueTypeArray constructor throws first,
			// arValues still holds the pointer and the finally block frees it.
			try
			{
				using (ValueTypeArray<Point> buffer = new ValueTypeArray<Point>(arValues, valueCount, true))
				{
					arValues = IntPtr.Zero;
					valueCount = 0;
					return buffer.ToArray();
				}
			}
			finally
			{
				NCore.Free(arValues);
			}
		}

		public NImage EnhanceLatentImage(NImage latentImage)
		{
			if (latentImage == null) throw new ArgumentNullException("latentImage");

			HNObject hImage;
			NResult.Check(NFingerExaminerEnhanceLatentImage(SafeHandle, NObject.ToHandle(latentImage), out hImage));
			return NObject.FromHandle<NImage>(hImage);
		}

		/// <summary>
		/// Nothing is returned: the record goes to native code by handle, so any result ends up in
		/// that record.
		/// </summary>
		public void FindSingularPoints(NFRecord record)
		{
			if (record == null) throw new ArgumentNullException("record");

			NResult.Check(NFingerExaminerFindSingularPoints(SafeHandle, NObject.ToHandle(record)));
		}

		/// <summary>
		/// Each read asks the native examiner for its current binarized image; this getter and
		/// SkeletonImage pass no extra flag to GetObject, unlike NativeType.
		/// </summary>
		public NImage BinarizedImage
		{
			get { return GetObject<NImage>(NFingerExaminerGetBinarizedImage); }
		}

		public NImage SkeletonImage
		{
			get { return GetObject<NImage>(NFingerExaminerGetSkeletonImage); }
		}
	}
}
