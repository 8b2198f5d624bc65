/*
 * Stand-in for the product's NBiometricClient library (libNBiometricClient.so), written from the
 * managed callers in Neurotec.Biometrics.Client/src: the ODBC database connection, over the unixODBC driver
 * manager (Debian's unixodbc-dev). The client's gallery is read with the connection's
 * SelectAllQuery (rows of id, template) and written back with its ClearQuery and one EnrollQuery a
 * subject (parameters id, template), each as the caller gave it. A query left unset is made from
 * TableName, SubjectIdColumn and TemplateColumn, with its values as parameters. The table is the
 * caller's: it is not created here.
 */
#include "Client.h"
#include <sql.h>
#include <sqlext.h>

namespace nbc {

namespace {

struct Odbc
{
	SQLHENV env = SQL_NULL_HENV;
	SQLHDBC dbc = SQL_NULL_HDBC;
	~Odbc()
	{
		if (dbc != SQL_NULL_HDBC)
		{
			SQLDisconnect(dbc);
			SQLFreeHandle(SQL_HANDLE_DBC, dbc);
		}
		if (env != SQL_NULL_HENV) SQLFreeHandle(SQL_HANDLE_ENV, env);
	}
};

/* Success, or a statement that touched no row (SQL_NO_DATA). */
bool Done(SQLRETURN rc) { return SQL_SUCCEEDED(rc) || rc == SQL_NO_DATA; }

NResult OdbcError(SQLSMALLINT type, SQLHANDLE h, const char *what)
{
	SQLCHAR state[6] = {}, message[512] = {};
	SQLINTEGER native;
	SQLSMALLINT length;
	SQLGetDiagRec(type, h, 1, state, &native, message, sizeof(message), &length);
	return Err(N_E_IO, std::string(what) + ": [" + (const char *)state + "] " + (const char *)message);
}

std::string Setting(HNObject hConnection, const char *name, const char *fallback)
{
	const char *value = NStubGetStr(hConnection, name);
	return value && *value ? value : fallback;
}

/* The caller's query, else one made from the table and column names. */
std::string Query(HNObject hConnection, const char *name)
{
	const char *given = NStubGetStr(hConnection, name);
	if (given && *given) return given;
	std::string table = Setting(hConnection, "TableName", "Subjects"), id = Setting(hConnection, "SubjectIdColumn", "SubjectId"),
		t = Setting(hConnection, "TemplateColumn", "Template");
	if (std::string(name) == "SelectAllQuery") return "SELECT " + id + ", " + t + " FROM " + table;
	if (std::string(name) == "EnrollQuery") return "INSERT INTO " + table + " (" + id + ", " + t + ") VALUES (?, ?)";
	return "DELETE FROM " + table;
}

NResult Connect(HNObject hConnection, Odbc &odbc)
{
	std::string connectionString = Setting(hConnection, "ConnectionString", "");
	if (connectionString.empty()) return NStubErrorNull("ConnectionString");
	SQLAllocHandle(SQL_HANDLE_ENV, SQL_NULL_HANDLE, &odbc.env);
	SQLSetEnvAttr(odbc.env, SQL_ATTR_ODBC_VERSION, (SQLPOINTER)SQL_OV_ODBC3, 0);
	SQLAllocHandle(SQL_HANDLE_DBC, odbc.env, &odbc.dbc);
	SQLRETURN rc = SQLDriverConnect(odbc.dbc, nullptr, (SQLCHAR *)connectionString.c_str(), SQL_NTS, nullptr, 0, nullptr, SQL_DRIVER_NOPROMPT);
	if (!SQL_SUCCEEDED(rc))
	{
		NResult r = OdbcError(SQL_HANDLE_DBC, odbc.dbc, "Connecting to the ODBC database");
		SQLFreeHandle(SQL_HANDLE_DBC, odbc.dbc);
		odbc.dbc = SQL_NULL_HDBC;
		return r;
	}
	return N_OK;
}

} // namespace

NResult OdbcLoadGallery(HNObject hClient, HNObject hConnection)
{
	Odbc odbc;
	NResult r = Connect(hConnection, odbc);
	if (r < 0) return r;
	SQLHSTMT s;
	SQLAllocHandle(SQL_HANDLE_STMT, odbc.dbc, &s);
	std::string sql = Query(hConnection, "SelectAllQuery");
	if (!SQL_SUCCEEDED(SQLExecDirect(s, (SQLCHAR *)sql.c_str(), SQL_NTS))) r = OdbcError(SQL_HANDLE_STMT, s, "Loading the gallery");
	else
	{
		NStubListClear(hClient, "Gallery.Id");
		NStubListClear(hClient, "Gallery.Template");
	}
	while (r >= 0 && SQL_SUCCEEDED(SQLFetch(s)))
	{
		char id[1024];
		SQLLEN length;
		std::string bytes;
		char chunk[4096];
		if (!SQL_SUCCEEDED(SQLGetData(s, 1, SQL_C_CHAR, id, sizeof(id), &length)) || length == SQL_NULL_DATA) id[0] = 0;
		SQLRETURN rc;
		while ((rc = SQLGetData(s, 2, SQL_C_BINARY, chunk, sizeof(chunk), &length)) == SQL_SUCCESS || rc == SQL_SUCCESS_WITH_INFO)
		{
			if (length == SQL_NULL_DATA) break;
			bytes.append(chunk, length == SQL_NO_TOTAL || length > (SQLLEN)sizeof(chunk) ? sizeof(chunk) : (size_t)length);
		}
		HNObject t = nullptr;
		if ((r = LoadObject(bytes, &t)) < 0) break;
		NStubListInsert(hClient, "Gallery.Id", -1, NSK_STR, id, 0);
		NStubListInsert(hClient, "Gallery.Template", -1, NSK_OBJ, &t, 0);
		NObjectUnref(t);
	}
	SQLFreeHandle(SQL_HANDLE_STMT, s);
	return r;
}

NResult OdbcSaveGallery(HNObject hClient, HNObject hConnection)
{
	Odbc odbc;
	NResult r = Connect(hConnection, odbc);
	if (r < 0) return r;
	SQLSetConnectAttr(odbc.dbc, SQL_ATTR_AUTOCOMMIT, (SQLPOINTER)SQL_AUTOCOMMIT_OFF, 0);
	SQLHSTMT s;
	SQLAllocHandle(SQL_HANDLE_STMT, odbc.dbc, &s);
	std::string clear = Query(hConnection, "ClearQuery"), enroll = Query(hConnection, "EnrollQuery");
	if (!Done(SQLExecDirect(s, (SQLCHAR *)clear.c_str(), SQL_NTS))
		|| !SQL_SUCCEEDED(SQLFreeStmt(s, SQL_CLOSE)) || !SQL_SUCCEEDED(SQLPrepare(s, (SQLCHAR *)enroll.c_str(), SQL_NTS)))
		r = OdbcError(SQL_HANDLE_STMT, s, "Saving the gallery");
	for (int32_t i = 0, n = NStubListCount(hClient, "Gallery.Id"); r >= 0 && i < n; i++)
	{
		const char *id = nullptr;
		HNObject t = nullptr;
		std::string bytes;
		NStubListGet(hClient, "Gallery.Id", i, NSK_STR, &id, 0);
		NStubListGet(hClient, "Gallery.Template", i, NSK_OBJ, &t, 0);
		r = t ? SaveObject(t, bytes) : N_OK;
		NObjectUnref(t);
		SQLLEN idLength = SQL_NTS, bytesLength = (SQLLEN)bytes.size();
		if (r < 0 || !t) continue;
		SQLBindParameter(s, 1, SQL_PARAM_INPUT, SQL_C_CHAR, SQL_VARCHAR, 255, 0, (SQLPOINTER)(id ? id : ""), 0, &idLength);
		SQLBindParameter(s, 2, SQL_PARAM_INPUT, SQL_C_BINARY, SQL_LONGVARBINARY, bytes.size(), 0, (SQLPOINTER)bytes.data(), bytesLength, &bytesLength);
		if (!Done(SQLExecute(s))) r = OdbcError(SQL_HANDLE_STMT, s, "Saving the gallery");
	}
	SQLFreeHandle(SQL_HANDLE_STMT, s);
	SQLEndTran(SQL_HANDLE_DBC, odbc.dbc, r >= 0 ? SQL_COMMIT : SQL_ROLLBACK);
	return r;
}

} // namespace nbc
