/*
 * Wraps a native unsegmenter that takes a finger position and four images and returns one image.
 * The static constructor registers the type so that native handles can be wrapped as this class.
 * The public constructor creates the native object, and Process forwards the position and the four
 * image handles to native code, then wraps the handle that comes back.
 */
using System.Runtime.InteropServices;
using Neurotec.Images;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	public sealed class NFingerUnsegmenter : NObject
	{
		#region Static initializers

		#region Dll Imports

		[DllImport("NBiometrics", EntryPoint = "NFingerUnsegmenterTypeOf")]
		private static extern int NFingerUnsegmenterTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", EntryPoint = "NFingerUnsegmenterCreate")]
		private static extern int NFingerUnsegmenterCreate(out HNObject hSelf);

		[DllImport("NBiometrics", EntryPoint = "NFingerUnsegmenterProcess")]
		private static extern int NFingerUnsegmenterProcess(HNObject hSelf, NFPosition position, HNObject hImage1, HNObject hImage2, HNObject hImage3, HNObject hImage4, out HNObject hImage);

		#endregion

		static NFingerUnsegmenter()
		{
			NTypeMap.Add(NFingerUnsegmenterTypeOf, typeof(NFingerUnsegmenter), h => new NFingerUnsegmenter(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NFingerUnsegmenterTypeOf, true); }
		}

		#endregion

		private static HNObject Create()
		{
			HNObject handle;
			NResult.Check(NFingerUnsegmenterCreate(out handle));
			return handle;
		}

		private NFingerUnsegmenter(HNObject handle)
			: base(handle)
		{
		}

		public NFingerUnsegmenter()
			: base(Create())
		{
		}

		/// <summary>
		/// No argument is checked here: the position and all four image handles go straight to the
		/// native call, and the returned handle is wrapped as an NImage only after NResult.Check
		/// accepts the result code.
		/// </summary>
		public NImage Process(NFPosition position, NImage image1, NImage image2, NImage image3, NImage image4)
		{
			HNObject hImage;
			NResult.Check(NFingerUnsegmenterProcess(SafeHandle, position, NObject.ToHandle(image1), NObject.ToHandle(image2), NObject.ToHandle(image3), NObject.ToHandle(image4), out hImage));
			return NObject.FromHandle<NImage>(hImage);
		}
	}
}
