using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Attributes of a voice found in a sound: its level and whether a voice is heard.
	/// </summary>
	public sealed class NSAttributes : NBiometricAttributes
	{
		[DllImport("NBiometrics")]
		private static extern int NSAttributesTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NSAttributesGetSoundLevel(HNObject hAttributes, out double value);

		/// <summary>
		/// The native entry point is named IsVoiceDetected rather than Get…; it still returns a
		/// status code and writes through an out parameter.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NSAttributesIsVoiceDetected(HNObject hAttributes, out bool value);

		static NSAttributes()
		{
			// The constructor is private, so this factory is the only way to wrap a
			// voice-attributes handle.
			NTypeMap.Add(NSAttributesTypeOf, typeof(NSAttributes), h => new NSAttributes(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NSAttributesTypeOf, true); } }

		private NSAttributes(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// This is read from the native object on each access and passed through NResult.Check.
		/// </summary>
		public double SoundLevel
		{
			get
			{
				double value;
				NResult.Check(NSAttributesGetSoundLevel(SafeHandle, out value));
				return value;
			}
		}

		public bool IsVoiceDetected
		{
			get
			{
				bool value;
				NResult.Check(NSAttributesIsVoiceDetected(SafeHandle, out value));
				return value;
			}
		}
	}
}
