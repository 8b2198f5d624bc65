using System;
using System.Runtime.InteropServices;

using Neurotec.Interop;

using N_RESULT = System.Int32;

namespace Neurotec.Licensing
{
	/// <summary>
	/// Managed wrapper over a native licence product info object, as handed out by
	/// NLicManDongleUpdateTicketInfo.GetLicenses.
	/// </summary>
	public sealed class NLicenseProductInfo : NObject
	{
		#region Static internal

		[DllImport("NLicensing")]
		private static extern N_RESULT NLicenseProductInfoTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the native type with NTypeMap so handles of this type are wrapped as this class.
		/// </summary>
		static NLicenseProductInfo()
		{
			NTypeMap.Add(NLicenseProductInfoTypeOf, typeof(NLicenseProductInfo), h => new NLicenseProductInfo(h));
		}

		#endregion

		private NLicenseProductInfo(HNObject handle)
			:base(handle)
		{

		}
	}
}
