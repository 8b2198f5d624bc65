using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds an application profile of a Type-1 record. The native side holds it as ANApplicationProfile_.
	/// </summary>
	[Serializable]
	public struct ANApplicationProfile
	{
		/// <summary>
		/// Under [Serializable] these field names are part of the serialized form, so renaming one
		/// breaks reading data written earlier.
		/// </summary>
		private string _organization;
		private string _profileName;
		private string _version;

		[DllImport("NBiometrics")]
		private static extern int ANApplicationProfileTypeOf(out HNObject hValue);

		static ANApplicationProfile()
		{
			NTypeMap.AddDisposable(ANApplicationProfileTypeOf, typeof(ANApplicationProfile), typeof(ANApplicationProfile_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANApplicationProfileTypeOf, true); } }

		/// <summary>
		/// Version is kept as a string, so nothing here parses it, compares it numerically or
		/// checks its format.
		/// </summary>
		public ANApplicationProfile(string organization, string profileName, string version)
		{
			_organization = organization;
			_profileName = profileName;
			_version = version;
		}

		public string Organization { get { return _organization; } set { _organization = value; } }
		public string ProfileName { get { return _profileName; } set { _profileName = value; } }
		public string Version { get { return _version; } set { _version = value; } }
	}
}
