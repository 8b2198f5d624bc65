using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// An element of a biographic data schema: its name, the database column it is kept in and its
	/// type. The native side holds it as NBiographicDataElement_.
	/// </summary>
	[Serializable]
	public struct NBiographicDataElement
	{
		private string _name;
		private string _dbColumn;
		private NDBType _dbType;

		[DllImport("NBiometrics")]
		private static extern int NBiographicDataElementTypeOf(out HNObject hValue);

		static NBiographicDataElement()
		{
			NTypeMap.AddDisposable(NBiographicDataElementTypeOf, typeof(NBiographicDataElement), typeof(NBiographicDataElement_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(NBiographicDataElementTypeOf, true); } }

		public NBiographicDataElement(string name, string dbColumn, NDBType dbType)
		{
			_name = name;
			_dbColumn = dbColumn;
			_dbType = dbType;
		}

		public string Name { get { return _name; } set { _name = value; } }
		public string DbColumn { get { return _dbColumn; } set { _dbColumn = value; } }
		public NDBType DbType { get { return _dbType; } set { _dbType = value; } }
	}
}
