/*
 * Wraps a native recoverer object that is opened on a file and then queried for a buffer and an
 * image. Open creates the native object and turns its handle into this class through the type map
 * that the static constructor registers. ReadNext, Data and Image each call the native object
 * through SafeHandle, with NResult.Check on the result codes.
 */
using Neurotec.IO;
using Neurotec.Images;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public sealed class NImageRecoverer : NObject
	{
		#region Native methods

		[DllImport("NBiometrics")]
		private static extern int NImageRecovererTypeOf(
			[Out] out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NImageRecovererOpen(
			[In] HNString fileName,
			[Out] out HNObject hRecoverer);

		[DllImport("NBiometrics")]
		private static extern int NImageRecovererReadNext(
			HNObject hRecoverer,
			[Out] out bool value);

		[DllImport("NBiometrics")]
		private static extern int NImageRecovererGetData(
			HNObject hRecoverer,
			[Out] out HNObject value);

		[DllImport("NBiometrics")]
		private static extern int NImageRecovererGetImage(
			HNObject hRecoverer,
			[Out] out HNObject value);

		#endregion

		/// <summary>
		/// Registers the native type with a factory so FromHandle and GetObject can build
		/// NImageRecoverer instances from raw handles. As a static constructor, it runs before any
		/// member is used.
		/// </summary>
		static NImageRecoverer()
		{
			NTypeMap.Add(NImageRecovererTypeOf, typeof(NImageRecoverer),
				(h) => new NImageRecoverer(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NImageRecovererTypeOf, true); }
		}

		public static NImageRecoverer Open(string fileName)
		{
			HNObject handle;
			using (NStringWrapper m_fileName = new NStringWrapper(fileName))
			{
				NResult.Check(NImageRecovererOpen(m_fileName, out handle));
				try
				{
					return FromHandle<NImageRecoverer>(handle);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// The constructor is private, so instances come only from Open or from the registered
		/// factory.
		/// </summary>
		private NImageRecoverer(HNObject handle)
			: base(handle)
		{
		}

		public bool ReadNext()
		{
			bool value;
			NResult.Check(NImageRecovererReadNext(SafeHandle, out value));
			return value;
		}

		public NBuffer Data
		{
			// Each access calls the native getter again and returns the object that GetObject
			// builds from the handle it gets.
			get { return GetObject<NBuffer>(NImageRecovererGetData); }
		}

		public NImage Image
		{
			get { return GetObject<NImage>(NImageRecovererGetImage); }
		}
	}
}
