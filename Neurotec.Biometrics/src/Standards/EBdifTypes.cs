/*
 * Links native type descriptors from the NBiometrics library to managed enum and class types, and
 * exposes several of them as NType values. The static constructor registers every pairing in
 * NTypeMap once, before any member of the class is used. Each property then asks NObject.GetObject
 * to build an NType from the matching native TypeOf function.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public static class EBdifTypes
	{
		#region Native methods

		/// <summary>
		/// Each import fills hValue with a handle to the native type object for one type.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int EBdifFPCaptureDeviceTechnologyTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int EBdifPADDecisionTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int EBdifPADCaptureContextTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int EBdifPADSupervisionLevelTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int EBdifPADCriteriaCategoryTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int EBdifTypesTypeOf(out HNObject hValue);

		/// <summary>
		/// The C# runtime runs this once, before the first access to any static member, so the
		/// mappings exist before any property below is read.
		/// </summary>
		static EBdifTypes()
		{
			Neurotec.NTypeMap.Add(EBdifFPCaptureDeviceTechnologyTypeOf, typeof(EBdifFPCaptureDeviceTechnology));
			Neurotec.NTypeMap.Add(EBdifPADDecisionTypeOf, typeof(EBdifPADDecision));
			Neurotec.NTypeMap.Add(EBdifPADCaptureContextTypeOf, typeof(EBdifPADCaptureContext));
			Neurotec.NTypeMap.Add(EBdifPADSupervisionLevelTypeOf, typeof(EBdifPADSupervisionLevel));
			Neurotec.NTypeMap.Add(EBdifPADCriteriaCategoryTypeOf, typeof(EBdifPADCriteriaCategory));
			// One native type is mapped here to two managed types: this class and
			// EBdifExtendedDataBlock.
			Neurotec.NTypeMap.Add(EBdifTypesTypeOf, typeof(EBdifTypes), typeof(EBdifExtendedDataBlock));
		}

		#endregion

		public static Neurotec.NType EBdifPADDecisionNativeType
		{
			// The native function is passed as a delegate rather than called here, so the handle
			// comes from NObject.GetObject.
			get { return Neurotec.NObject.GetObject<Neurotec.NType>(EBdifPADDecisionTypeOf, true); }
		}
		public static Neurotec.NType EBdifPADCaptureContextNativeType
		{
			get { return Neurotec.NObject.GetObject<Neurotec.NType>(EBdifPADCaptureContextTypeOf, true); }
		}
		public static Neurotec.NType EBdifPADSupervisionLevelNativeType
		{
			get { return Neurotec.NObject.GetObject<Neurotec.NType>(EBdifPADSupervisionLevelTypeOf, true); }
		}
		public static Neurotec.NType EBdifPADCriteriaCategoryNativeType
		{
			get { return Neurotec.NObject.GetObject<Neurotec.NType>(EBdifPADCriteriaCategoryTypeOf, true); }
		}
		public static Neurotec.NType NativeType
		{
			get { return Neurotec.NObject.GetObject<Neurotec.NType>(EBdifTypesTypeOf, true); }
		}
	}
}
