using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds the originating fingerprint reading system of a record. The native side holds it as ANOfrs_.
	/// </summary>
	[Serializable]
	public struct ANOfrs
	{
		private string _name;
		private ANFPMinutiaeMethod _method;
		private string _equipment;

		[DllImport("NBiometrics")]
		private static extern int ANOfrsTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the pairing with ANOfrs_. default(ANOfrs) does not run this.
		/// </summary>
		static ANOfrs()
		{
			NTypeMap.AddDisposable(ANOfrsTypeOf, typeof(ANOfrs), typeof(ANOfrs_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANOfrsTypeOf, true); } }

		/// <summary>
		/// Method accepts any underlying ANFPMinutiaeMethod value cast to it. Name and Equipment
		/// are stored as given, null included.
		/// </summary>
		public ANOfrs(string name, ANFPMinutiaeMethod method, string equipment)
		{
			_name = name;
			_method = method;
			_equipment = equipment;
		}

		public string Name { get { return _name; } set { _name = value; } }
		public ANFPMinutiaeMethod Method { get { return _method; } set { _method = value; } }
		public string Equipment { get { return _equipment; } set { _equipment = value; } }
	}
}
