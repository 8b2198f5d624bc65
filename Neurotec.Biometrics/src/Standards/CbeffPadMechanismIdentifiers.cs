/*
 * Holds four mechanism codes numbered 1 to 4 under the ISO/IEC SC37 prefix, plus the NativeType
 * lookup through NObject.GetObject. Being internal, these are visible only within this assembly.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	internal class CbeffPadMechanismIdentifiers
	{
		public const UInt16 IsoIecJtc1SC37BiometricsChallengeInvoluntaryResponse = 1;
		public const UInt16 IsoIecJtc1SC37BiometricsChallengeVoluntaryResponse = 2;
		public const UInt16 IsoIecJtc1SC37BiometricsChallengeResponseAsCombination = 3;
		public const UInt16 IsoIecJtc1SC37BiometricsNonStimulatedObservationOfLiveness = 4;

		[DllImport("NBiometrics", EntryPoint = "CbeffPadMechanismIdentifiersTypeOf")]
		private static extern int CbeffPadMechanismIdentifiersTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffPadMechanismIdentifiers"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// Nothing is cached; each read repeats the native lookup.
				return NObject.GetObject<NType>(CbeffPadMechanismIdentifiersTypeOf, true);
			}
		}
	}
}
