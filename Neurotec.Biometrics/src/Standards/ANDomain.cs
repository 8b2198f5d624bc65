using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds the domain name and version of a Type-1 record. The native side holds it as ANDomain_.
	/// </summary>
	[Serializable]
	public struct ANDomain
	{
		private string _name;
		private string _version;

		[DllImport("NBiometrics")]
		private static extern int ANDomainTypeOf(out HNObject hValue);

		static ANDomain()
		{
			NTypeMap.AddDisposable(ANDomainTypeOf, typeof(ANDomain), typeof(ANDomain_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANDomainTypeOf, true); } }

		public ANDomain(string name, string version)
		{
			_name = name;
			_version = version;
		}

		public string Name { get { return _name; } set { _name = value; } }
		public string Version { get { return _version; } set { _version = value; } }
	}
}
