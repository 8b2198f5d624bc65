using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds the destination and originating agency names of a Type-1 record. The native side holds it as ANAgencyNames_.
	/// </summary>
	[Serializable]
	public struct ANAgencyNames
	{
		private string _destinationAgency;
		private string _originatingAgency;

		[DllImport("NBiometrics")]
		private static extern int ANAgencyNamesTypeOf(out HNObject hValue);

		/// <summary>
		/// default(ANAgencyNames) does not run this. The declared constructor or NativeType does,
		/// and either one registers the pairing with ANAgencyNames_ first.
		/// </summary>
		static ANAgencyNames()
		{
			NTypeMap.AddDisposable(ANAgencyNamesTypeOf, typeof(ANAgencyNames), typeof(ANAgencyNames_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANAgencyNamesTypeOf, true); } }

		/// <summary>
		/// Both names are stored as passed, null included. Nothing here trims them or checks their
		/// length.
		/// </summary>
		public ANAgencyNames(string destinationAgency, string originatingAgency)
		{
			_destinationAgency = destinationAgency;
			_originatingAgency = originatingAgency;
		}

		public string DestinationAgency { get { return _destinationAgency; } set { _destinationAgency = value; } }
		public string OriginatingAgency { get { return _originatingAgency; } set { _originatingAgency = value; } }
	}
}
