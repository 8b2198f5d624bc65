using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Base of the biometric samples a subject holds (fingers, faces, irises, palms, voices,
	/// signatures); the sample's state lives on the native side.
	/// </summary>
	public abstract class NBiometric : NExpandableObject
	{
		[DllImport("NBiometrics")]
		private static extern int NBiometricTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int NBiometricGetBiometricType(HNObject hBiometric, out NBiometricType value);

		[DllImport("NBiometrics")]
		private static extern int NBiometricGetStatus(HNObject hBiometric, out NBiometricStatus value);

		[DllImport("NBiometrics")]
		private static extern int NBiometricSetStatus(HNObject hBiometric, NBiometricStatus value);

		static NBiometric()
		{
			// The base type is registered together with its six subclasses. No factory is given,
			// since an abstract class cannot be instantiated.
			NTypeMap.Add(NBiometricTypeOf, typeof(NBiometric), typeof(NFinger), typeof(NFace), typeof(NIris), typeof(NPalm), typeof(NVoice), typeof(NSignature));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NBiometricTypeOf, true); } }

		/// <summary>
		/// The constructor is internal, so only types in this assembly can derive, and each derived
		/// type passes through a native handle.
		/// </summary>
		internal NBiometric(HNObject handle)
			: base(handle)
		{
		}

		public NBiometricType BiometricType
		{
			get
			{
				NBiometricType value;
				NResult.Check(NBiometricGetBiometricType(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Get and set both go straight to the native sample. Nothing is held on the managed side,
		/// so a set is seen at once by every wrapper of the same handle.
		/// </summary>
		public NBiometricStatus Status
		{
			get
			{
				NBiometricStatus value;
				NResult.Check(NBiometricGetStatus(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NBiometricSetStatus(SafeHandle, value));
			}
		}
	}
}
