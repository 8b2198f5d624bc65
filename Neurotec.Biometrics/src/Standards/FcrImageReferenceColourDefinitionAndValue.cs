/*
 * Holds a serializable pair of NBuffer values, a definition and a value, for an FCR image
 * reference colour. Its static constructor registers the native type with NTypeMap as disposable,
 * tied to an interop counterpart struct.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.IO;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct FcrImageReferenceColourDefinitionAndValue
	{
		#region Native methods

		[DllImport("NBiometrics")]
		private static extern int FcrImageReferenceColourDefinitionAndValueTypeOf(out HNObject hValue);

		static FcrImageReferenceColourDefinitionAndValue()
		{
			// Registered with AddDisposable rather than Add, and paired with the interop struct
			// defined in the Interop namespace.
			Neurotec.NTypeMap.AddDisposable(FcrImageReferenceColourDefinitionAndValueTypeOf, typeof(FcrImageReferenceColourDefinitionAndValue), typeof(Neurotec.Biometrics.Standards.Interop.FcrImageReferenceColourDefinitionAndValue_));
		}

		#endregion

		public static Neurotec.NType NativeType
		{
			get { return Neurotec.NObject.GetObject<Neurotec.NType>(FcrImageReferenceColourDefinitionAndValueTypeOf, true); }
		}

		/// <summary>
		/// Stores both arguments as given, with no validation.
		/// </summary>
		public FcrImageReferenceColourDefinitionAndValue(Neurotec.IO.NBuffer definition, Neurotec.IO.NBuffer value)
		{
			_definition = definition;
			_value = value;
		}

		#region Public properties

		/// <summary>
		/// Because this is a struct, it is copied on assignment, so setting Definition on a copy
		/// leaves the original unchanged.
		/// </summary>
		public Neurotec.IO.NBuffer Definition
		{
			get { return _definition; }
			set { _definition = value; }
		}
		public Neurotec.IO.NBuffer Value
		{
			get { return _value; }
			set { _value = value; }
		}

		#endregion

		#region Private fields

		private Neurotec.IO.NBuffer _definition;
		private Neurotec.IO.NBuffer _value;

		#endregion
	}
}
