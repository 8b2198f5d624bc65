using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANSourceOrganization_
	{
		public ANSourceOrganizationType organizationType;

		public IntPtr hOrganizationName;

		public IntPtr hPointOfContact;

		public IntPtr hOrganizationCountryCode;

		[DllImport("NBiometrics")]
		private static extern int ANSourceOrganizationCreateN(ANSourceOrganizationType organizationType, HNString hOrganizationName, HNString hPointOfContact, HNString hOrganizationCountryCode, out ANSourceOrganization_ value);

		[DllImport("NBiometrics")]
		private static extern int ANSourceOrganizationDispose(in ANSourceOrganization_ value);

		public static ANSourceOrganization ToStruct(ref ANSourceOrganization_ value)
		{
			return new ANSourceOrganization(value.organizationType, new HNString(value.hOrganizationName, false).ToString(), new HNString(value.hPointOfContact, false).ToString(), new HNString(value.hOrganizationCountryCode, false).ToString());
		}

		public static void Create(ANSourceOrganization value, out ANSourceOrganization_ v)
		{
			using (NStringWrapper organizationName = new NStringWrapper(value.OrganizationName))
			using (NStringWrapper pointOfContact = new NStringWrapper(value.PointOfContact))
			using (NStringWrapper organizationCountryCode = new NStringWrapper(value.OrganizationCountryCode))
			{
				// The three string handles share a type and sit side by side, so their order must
				// match the native parameter order; a swap would compile and put each value in the
				// wrong field.
				NResult.Check(ANSourceOrganizationCreateN(value.OrganizationType, (HNString)organizationName, (HNString)pointOfContact, (HNString)organizationCountryCode, out v));
			}
		}

		public static void Dispose(ref ANSourceOrganization_ value)
		{
			NResult.Check(ANSourceOrganizationDispose(in value));
		}
	}
}
