/*
 * Native-layout mirror holding two object handles, a definition and a value, converted to and from
 * FcrImageReferenceColourDefinitionAndValue through the NBiometrics library, with each native
 * result passed to NResult.Check.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards.Interop
{
	public struct FcrImageReferenceColourDefinitionAndValue_
	{
		public IntPtr hDefinition;
		public IntPtr hValue;

		[DllImport("NBiometrics")]
		private static extern int FcrImageReferenceColourDefinitionAndValueCreateN(HNObject hDefinition, HNObject hValue, out FcrImageReferenceColourDefinitionAndValue_ value);
		[DllImport("NBiometrics")]
		private static extern int FcrImageReferenceColourDefinitionAndValueDispose([In] ref FcrImageReferenceColourDefinitionAndValue_ value);

		public static FcrImageReferenceColourDefinitionAndValue ToStruct(ref FcrImageReferenceColourDefinitionAndValue_ value)
		{
			// Unlike the extended-data mirrors, ToStruct keeps each handle as an NBuffer object,
			// so the result holds those buffers rather than copied arrays.
			return new FcrImageReferenceColourDefinitionAndValue(NObject.FromHandle<NBuffer>(value.hDefinition), NObject.FromHandle<NBuffer>(value.hValue));
		}

		public static void Create(FcrImageReferenceColourDefinitionAndValue value, out FcrImageReferenceColourDefinitionAndValue_ v)
		{
			// Create passes the handles obtained from NObject.ToHandle straight to the native
			// create call, with no wrapper objects to keep alive.
			NResult.Check(FcrImageReferenceColourDefinitionAndValueCreateN(NObject.ToHandle(value.Definition), NObject.ToHandle(value.Value), out v));
		}

		public static void Dispose(ref FcrImageReferenceColourDefinitionAndValue_ value)
		{
			NResult.Check(FcrImageReferenceColourDefinitionAndValueDispose(ref value));
		}
	}
}
