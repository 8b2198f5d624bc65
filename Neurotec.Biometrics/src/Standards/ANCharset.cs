using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a character set of a Type-1 record. The native side holds it as ANCharset_.
	/// </summary>
	[Serializable]
	public struct ANCharset
	{
		private int _index;
		private string _name;
		private string _version;

		[DllImport("NBiometrics")]
		private static extern int ANCharsetTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the pairing with ANCharset_ before the declared constructor or NativeType is
		/// first used.
		/// </summary>
		static ANCharset()
		{
			NTypeMap.AddDisposable(ANCharsetTypeOf, typeof(ANCharset), typeof(ANCharset_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANCharsetTypeOf, true); } }

		/// <summary>
		/// Index is stored as given. Zero or negative values are not rejected, and nothing ties
		/// Index to Name.
		/// </summary>
		public ANCharset(int index, string name, string version)
		{
			_index = index;
			_name = name;
			_version = version;
		}

		public int Index { get { return _index; } set { _index = value; } }
		public string Name { get { return _name; } set { _name = value; } }
		public string Version { get { return _version; } set { _version = value; } }
	}
}
