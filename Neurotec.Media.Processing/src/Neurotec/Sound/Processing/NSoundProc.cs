/*
 * Exposes native sound-buffer routines as static methods: one measures the sound level of a
 * buffer, the other resamples a buffer to a new sample rate. Each checks its argument for null,
 * passes the buffer's SafeHandle to the native call, and hands the status code to NResult.Check.
 * The static constructor registers the native types for the resample method enumeration and for
 * this class.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Sound.Processing
{
	public static class NSoundProc
	{
		#region Native methods

		[DllImport("NMediaProc")]
		private static extern int NSoundResampleMethodTypeOf(out HNObject hValue);

		[DllImport("NMediaProc")]
		private static extern int NSoundProcTypeOf(out HNObject hValue);

		[DllImport("NMediaProc")]
		private static extern int NspGetSoundLevel(HNObject hSoundBuffer, out double soundLevel);

		[DllImport("NMediaProc")]
		private static extern int NspResample(HNObject hSoundBuffer, int newSampleRate, NSoundResampleMethod method, out HNObject hValue);

		#endregion

		static NSoundProc()
		{
			// Maps the native type of NSoundResampleMethod to its managed enum, so native values
			// of that type resolve to the enum.
			NTypeMap.Add(new NObject.GetObjectPlain(NSoundResampleMethodTypeOf), typeof(NSoundResampleMethod));
			NTypeMap.Add(new NObject.GetObjectPlain(NSoundProcTypeOf), typeof(NSoundProc), new Type[] { typeof(NSoundBuffer) });
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NSoundProcTypeOf, true);
			}
		}

		public static double GetSoundLevel(NSoundBuffer soundBuffer)
		{
			if (soundBuffer == null)
			{
				throw new ArgumentNullException("soundBuffer");
			}

			// The native call writes the level into this local, which is returned once the status
			// has been passed to NResult.Check.
			double soundLevel;
			NResult.Check(NspGetSoundLevel(soundBuffer.SafeHandle, out soundLevel));
			return soundLevel;
		}

		public static NSoundBuffer Resample(NSoundBuffer soundBuffer, int newSampleRate, NSoundResampleMethod method)
		{
			if (soundBuffer == null)
			{
				throw new ArgumentNullException("soundBuffer");
			}

			HNObject handle;
			// The native call creates a new buffer at newSampleRate; the input buffer is passed by
			// handle, and its handle is not replaced here.
			NResult.Check(NspResample(soundBuffer.SafeHandle, newSampleRate, method, out handle));
			return NObject.FromHandle<NSoundBuffer>(handle);
		}
	}
}
