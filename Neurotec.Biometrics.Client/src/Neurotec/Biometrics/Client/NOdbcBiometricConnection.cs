/*
 * ODBC-backed database connection. Its settings are the connection string, the table and column
 * names, and the query texts used to select, enroll, delete and clear. Unlike the other connection
 * types, which use dedicated native getters and setters, each setting is stored through
 * GetProperty and SetProperty under a string key. The only public constructor takes no arguments,
 * so a new instance is configured through these properties after creation.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Client
{
	public sealed class NOdbcBiometricConnection : NDatabaseBiometricConnection
	{
		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NOdbcBiometricConnectionTypeOf(
			[Out] out HNObject hValue);

		[DllImport("NBiometricClient")]
		private static extern int NOdbcBiometricConnectionCreate(
			[Out] out HNObject hConnection);

		#endregion

		private static HNObject Create()
		{
			HNObject h;
			// Creates the native connection with no settings passed in; the status goes through
			// NResult.Check before the handle is returned.
			NResult.Check(NOdbcBiometricConnectionCreate(out h));
			return h;
		}

		#region Static properties

		static NOdbcBiometricConnection()
		{
			// The factory maps native handles of this type to the private handle constructor.
			NTypeMap.Add(NOdbcBiometricConnectionTypeOf,
				typeof(NOdbcBiometricConnection),
				h => new NOdbcBiometricConnection(h));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NOdbcBiometricConnectionTypeOf, true); }
		}

		#endregion

		#region Public constructors

		private NOdbcBiometricConnection(HNObject handle)
			: base(handle)
		{
		}

		public NOdbcBiometricConnection()
			: this(Create())
		{

		}

		#endregion

		#region Public properties

		public string ConnectionString
		{
			// The key must match the native property name exactly. A misspelled key is not caught
			// at compile time, only when the call reaches the property lookup.
			get { return GetProperty<string>("ConnectionString"); }
			set { SetProperty<string>("ConnectionString", value); }
		}

		public string TableName
		{
			get { return GetProperty<string>("TableName"); }
			set { SetProperty<string>("TableName", value); }
		}

		public string SubjectIdColumn
		{
			get { return GetProperty<string>("SubjectIdColumn"); }
			set { SetProperty<string>("SubjectIdColumn", value); }
		}

		public string TemplateColumn
		{
			get { return GetProperty<string>("TemplateColumn"); }
			set { SetProperty<string>("TemplateColumn", value); }
		}

		public string SelectAllQuery
		{
			// Query texts are stored as given; this class does not validate, parse or escape them.
			get { return GetProperty<string>("SelectAllQuery"); }
			set { SetProperty<string>("SelectAllQuery", value); }
		}

		public string EnrollQuery
		{
			get { return GetProperty<string>("EnrollQuery"); }
			set { SetProperty<string>("EnrollQuery", value); }
		}

		public string DeleteQuery
		{
			get { return GetProperty<string>("DeleteQuery"); }
			set { SetProperty<string>("DeleteQuery", value); }
		}

		public string ClearQuery
		{
			get { return GetProperty<string>("ClearQuery"); }
			set { SetProperty<string>("ClearQuery", value); }
		}

		public string SelectSubjectQuery
		{
			get { return GetProperty<string>("SelectSubjectQuery"); }
			set { SetProperty<string>("SelectSubjectQuery", value); }
		}

		#endregion
	}
}
