/*
 * Stand-in for the product's NBiometricClient library (libNBiometricClient.so), written from the
 * managed callers in Neurotec.Biometrics.Client/src: the client (NBiometricClient*). A client is an engine
 * object: enroll, identify, verify and the rest go to the plain engine stand-in of libNBiometrics.so,
 * which keeps each engine's gallery in its store (list "Gallery.Id" of ids, list "Gallery.Template"
 * of template objects) and fires "GalleryChanged" after each change. With a database connection the
 * client loads that gallery from the connection's SQLite file (or ODBC database, Odbc.cpp) and writes
 * it back on each change, so a new client on the same database sees what was enrolled. Capture takes each sample of a subject from a
 * device of the device stand-in (the one set on the client, else the first of its device manager).
 */
#include "Client.h"
#include <cstring>
#include <mutex>

using namespace nbc;

namespace {

std::mutex dbLock;

HNObject Type(const char *name, const char *base) { return NStubTypeDefine(name, base); }

bool Is(HNObject hConnection, const char *type) { return hConnection && NStubTypeIs(NStubObjectType(hConnection), Type(type, "NDatabaseBiometricConnection")); }
bool IsSQLite(HNObject hConnection) { return Is(hConnection, "NSQLiteBiometricConnection"); }
bool IsOdbc(HNObject hConnection) { return Is(hConnection, "NOdbcBiometricConnection"); }

/* The gallery of the client's engine into its SQLite file (the whole table, in one transaction). */
NResult SaveGallery(HNObject hClient)
{
	HNObject connection = NStubGetObj(hClient, "DatabaseConnection");
	std::lock_guard<std::mutex> g(dbLock);
	if (IsOdbc(connection)) return OdbcSaveGallery(hClient, connection);
	if (!IsSQLite(connection)) return N_OK;
	sqlite3 *db;
	NResult r = OpenDb(NStubGetStr(connection, "FileName"), &db);
	if (r < 0) return r;
	sqlite3_stmt *insert = nullptr;
	if (sqlite3_exec(db, "BEGIN; DELETE FROM Subjects;", nullptr, nullptr, nullptr) != SQLITE_OK
		|| sqlite3_prepare_v2(db, "INSERT INTO Subjects (Id, Template) VALUES (?, ?)", -1, &insert, nullptr) != SQLITE_OK)
		r = DbError(db, "Saving the gallery");
	for (int32_t i = 0, n = NStubListCount(hClient, "Gallery.Id"); r >= 0 && i < n; i++)
	{
		const char *id = nullptr;
		HNObject t = nullptr;
		std::string bytes;
		NStubListGet(hClient, "Gallery.Id", i, NSK_STR, &id, 0);
		NStubListGet(hClient, "Gallery.Template", i, NSK_OBJ, &t, 0);
		if (t && (r = SaveObject(t, bytes)) >= 0)
		{
			sqlite3_reset(insert);
			sqlite3_bind_text(insert, 1, id ? id : "", -1, SQLITE_TRANSIENT);
			sqlite3_bind_blob(insert, 2, bytes.data(), (int)bytes.size(), SQLITE_TRANSIENT);
			if (sqlite3_step(insert) != SQLITE_DONE) r = DbError(db, "Saving the gallery");
		}
		NObjectUnref(t);
	}
	sqlite3_finalize(insert);
	if (r >= 0 && sqlite3_exec(db, "COMMIT", nullptr, nullptr, nullptr) != SQLITE_OK) r = DbError(db, "Saving the gallery");
	sqlite3_close(db);
	return r;
}

/* The engine's "GalleryChanged" callback. */
NResult GalleryChanged(HNObject hClient, void *pParam)
{
	(void)pParam;
	return SaveGallery(hClient);
}

/* The gallery of the client's engine from its SQLite file (the table made when missing). */
NResult LoadGallery(HNObject hClient, HNObject hConnection)
{
	std::lock_guard<std::mutex> g(dbLock);
	sqlite3 *db;
	NResult r = OpenDb(NStubGetStr(hConnection, "FileName"), &db);
	if (r < 0) return r;
	sqlite3_stmt *select = nullptr;
	if (sqlite3_exec(db, "CREATE TABLE IF NOT EXISTS Subjects (Id TEXT PRIMARY KEY, Template BLOB NOT NULL)", nullptr, nullptr, nullptr) != SQLITE_OK
		|| sqlite3_prepare_v2(db, "SELECT Id, Template FROM Subjects ORDER BY rowid", -1, &select, nullptr) != SQLITE_OK)
		r = DbError(db, "Loading the gallery");
	else
	{
		NStubListClear(hClient, "Gallery.Id");
		NStubListClear(hClient, "Gallery.Template");
	}
	int step;
	while (r >= 0 && (step = sqlite3_step(select)) == SQLITE_ROW)
	{
		HNObject t = nullptr;
		std::string bytes((const char *)sqlite3_column_blob(select, 1), sqlite3_column_bytes(select, 1));
		if ((r = LoadObject(bytes, &t)) < 0) break;
		NStubListInsert(hClient, "Gallery.Id", -1, NSK_STR, (const char *)sqlite3_column_text(select, 0), 0);
		NStubListInsert(hClient, "Gallery.Template", -1, NSK_OBJ, &t, 0);
		NObjectUnref(t);
	}
	if (r >= 0 && step != SQLITE_DONE) r = DbError(db, "Loading the gallery");
	sqlite3_finalize(select);
	sqlite3_close(db);
	return r;
}

NResult SetConnection(HNObject hClient, HNObject hConnection)
{
	NResult r = NStubCheckObject(hClient, Type("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	if (r < 0 || (IsSQLite(hConnection) && (r = LoadGallery(hClient, hConnection)) < 0)) return r;
	if (IsOdbc(hConnection))
	{
		std::lock_guard<std::mutex> g(dbLock);
		if ((r = OdbcLoadGallery(hClient, hConnection)) < 0) return r;
	}
	return NStubSet(hClient, "DatabaseConnection", NSK_OBJ, &hConnection, 0);
}

void Fire(HNObject h, const char *event)
{
	HNCallback cbs[32];
	int32_t n = NStubEventGetAll(h, event, cbs, 32);
	for (int32_t i = 0; i < n; i++)
	{
		((NResult (*)(HNObject, void *))NStubCallbackProc(cbs[i]))(h, NStubCallbackParam(cbs[i]));
		NCallbackFree(cbs[i]);
	}
}

/* The client's device manager (borrowed), made on first use. */
NResult DeviceManager(HNObject hClient, HNObject *phManager)
{
	NResult r = N_OK;
	if (!(*phManager = NStubGetObj(hClient, "DeviceManager")) && (r = NewDeviceManager(phManager)) >= 0)
	{
		NStubSet(hClient, "DeviceManager", NSK_OBJ, phManager, 0);
		NObjectUnref(*phManager);
	}
	return r;
}

/* Captures one sample through the client's device for its modality; the sample's status is returned. */
NResult CaptureBiometric(HNObject hClient, HNObject hBiometric, int32_t *pStatus)
{
	struct Modality { const char *type, *device; int32_t kind, notKind; };
	static const Modality modalities[] = {
		{ "NFinger", "FingerScanner", DT_FSCANNER, DT_PALM }, { "NPalm", "PalmScanner", DT_FSCANNER | DT_PALM, 0 },
		{ "NIris", "IrisScanner", DT_IRIS, 0 }, { "NSignature", "SignatureScanner", DT_SIGNATURE, 0 },
		{ "NFace", "FaceCaptureDevice", DT_CAMERA, 0 } };
	const char *type = NStubTypeName(NStubObjectType(hBiometric));
	const Modality *m = nullptr;
	for (const Modality &candidate : modalities)
		if (strcmp(type, candidate.type) == 0) m = &candidate;
	if (!m) return NStubErrorParam(N_E_NOT_SUPPORTED, "hBiometric", "%s is not captured by the client", type);
	NStubSet(hClient, "CurrentBiometric", NSK_OBJ, &hBiometric, 0);
	HNObject device = NStubGetObj(hClient, m->device), manager;
	NResult r = N_OK;
	if (!device && NStubGetI32(hClient, "UseDeviceManager"))
	{
		if ((r = DeviceManager(hClient, &manager)) < 0) return r;
		device = FindDevice(manager, m->kind, m->notKind);
	}
	*pStatus = BS_SOURCE_NOT_FOUND;
	if (device && m->kind == DT_CAMERA)
	{
		HNObject image = nullptr;
		auto start = Fn<NResult (*)(HNObject)>("NDevices", "NCaptureDeviceStartCapturing"), stop = Fn<NResult (*)(HNObject)>("NDevices", "NCaptureDeviceStopCapturing");
		auto frame = Fn<NResult (*)(HNObject, HNObject *)>("NDevices", "NCameraGetFrame");
		auto setImage = Fn<NResult (*)(HNObject, HNObject)>("NBiometrics", "NFaceSetImage");
		*pStatus = BS_OK;
		// the camera captures for this frame only, unless the caller had started it
		bool started = !NStubGetI32(device, "Capturing") && (r = start(device)) >= 0;
		if (r >= 0 && (r = frame(device, &image)) >= 0) r = setImage(hBiometric, image);
		if (started) stop(device);
		NObjectUnref(image);
	}
	else if (device)
		r = Fn<NResult (*)(HNObject, HNObject, int32_t, int32_t *)>("NDevices", "NBiometricDeviceCapture")(device, hBiometric, -1, pStatus);
	if (r < 0) return r;
	auto setStatus = Fn<NResult (*)(HNObject, int32_t)>("NBiometrics", "NBiometricSetStatus");
	if ((r = setStatus(hBiometric, *pStatus)) < 0) return r;
	Fire(hClient, "CurrentBiometricCompleted");
	return N_OK;
}

NResult CaptureSubject(HNObject hClient, HNObject hSubject, int32_t *pStatus)
{
	static const char *const lists[] = { "Finger", "Face", "Iris", "Palm", "Signature" };
	NResult r = N_OK;
	bool any = false;
	NStubSet(hClient, "CurrentSubject", NSK_OBJ, &hSubject, 0);
	*pStatus = BS_OK;
	int32_t one = 1, zero = 0;
	NStubSet(hClient, "Capturing", NSK_BOOL, &one, 4);
	NStubSet(hClient, "CancelRequested", NSK_BOOL, &zero, 4);
	for (size_t l = 0; l < sizeof(lists) / sizeof(lists[0]) && r >= 0 && *pStatus != BS_CANCELED; l++)
	{
		auto count = Fn<NResult (*)(HNObject, int32_t *)>("NBiometrics", ("NSubjectGet" + std::string(lists[l]) + "Count").c_str());
		auto get = Fn<NResult (*)(HNObject, int32_t, HNObject *)>("NBiometrics", ("NSubjectGet" + std::string(lists[l])).c_str());
		int32_t n = 0;
		r = count(hSubject, &n);
		for (int32_t i = 0; i < n && r >= 0 && *pStatus != BS_CANCELED; i++)
		{
			HNObject b = nullptr;
			int32_t status = BS_CANCELED;
			if (!NStubGetI32(hClient, "CancelRequested") && (r = get(hSubject, i, &b)) >= 0) r = CaptureBiometric(hClient, b, &status);
			NObjectUnref(b);
			if (status != BS_OK) *pStatus = status;
			any = true;
		}
	}
	NStubSet(hClient, "Capturing", NSK_BOOL, &zero, 4);
	if (r < 0) return r;
	if (!any) *pStatus = BS_OBJECT_MISSING;
	Fire(hClient, "CurrentSubjectCompleted");
	return N_OK;
}

/* Force, ForceStart, Repeat and Skip act on a capture in progress (a virtual capture waits for none of them). */
NResult WhileCapturing(HNObject hClient)
{
	NResult r = NStubCheckObject(hClient, Type("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	return r < 0 || NStubGetI32(hClient, "Capturing") ? r : Err(N_E_INVALID_OPERATION, "No capture is in progress");
}

struct CaptureWork { HNObject client, target; bool subject; };

NResult CaptureAsyncWork(void *ctx, HNObject hOperation, HNObject *phResult)
{
	(void)hOperation;
	CaptureWork *w = (CaptureWork *)ctx;
	int32_t status;
	NResult r = w->subject ? CaptureSubject(w->client, w->target, &status) : CaptureBiometric(w->client, w->target, &status);
	if (r >= 0) r = NValueCreateFromInt32(status, 0, phResult);
	NObjectUnref(w->client);
	NObjectUnref(w->target);
	delete w;
	return r;
}

NResult CaptureAsync(HNObject hClient, HNObject hTarget, bool subject, HNObject *phAsyncOperation)
{
	NResult r = NStubCheckObject(hClient, Type("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	if (r < 0 || (r = NStubCheckObject(hTarget, nullptr, subject ? "hSubject" : "hBiometric")) < 0) return r;
	if (!phAsyncOperation) return NStubErrorNull("hAsyncOperation");
	NObjectRef(hClient);
	NObjectRef(hTarget);
	*phAsyncOperation = NStubAsyncOperationStart(CaptureAsyncWork, new CaptureWork{ hClient, hTarget, subject });
	return N_OK;
}

} // namespace

NBC_API NResult NBiometricClientCreate(HNObject *phBiometricClient)
{
	if (!phBiometricClient) return NStubErrorNull("phBiometricClient");
	// the client's own settings that NBiometricClient reads by name (the engine's are declared by libNBiometrics.so)
	static const bool declared = [] {
		HNObject type = Type("NBiometricClient", "NBiometricEngine");
		NStubTypeAddProperty(type, "CurrentBiometricCompletedTimeout", NStubTypeFind("NInt32"), 0);
		NStubTypeAddProperty(type, "CustomDataSchema", Type("NBiographicDataSchema", "NObject"), 0);
		NStubTypeAddProperty(type, "Fingers.CheckForDuplicatesWhenCapturing", NStubTypeFind("NBoolean"), 0);
		return true;
	}();
	(void)declared;
	HNObject h = NStubObjectCreate(Type("NBiometricClient", "NBiometricEngine"));
	int32_t one = 1, all = -1;
	HNCallback cb = nullptr;
	NStubSet(h, "UseDeviceManager", NSK_BOOL, &one, 4);
	NStubSet(h, "LocalOperations", NSK_I32, &all, 4);
	NCallbackCreateRaw((void *)GalleryChanged, nullptr, &cb);
	NStubEventAdd(h, "GalleryChanged", cb);
	NCallbackFree(cb);
	*phBiometricClient = h;
	return N_OK;
}

NBC_API NResult NBiometricClientGetDeviceManager(HNObject hBiometricClient, HNObject *phValue)
{
	NResult r = NStubCheckObject(hBiometricClient, Type("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	if ((r = DeviceManager(hBiometricClient, phValue)) >= 0) NObjectRef(*phValue);
	return r;
}

NBC_API NResult NBiometricClientSetDatabaseConnection(HNObject hBiometricClient, HNObject hValue)
{
	return SetConnection(hBiometricClient, hValue);
}

NBC_API NResult NSQLiteBiometricConnectionCreateWithFileNameN(HNString hFileName, HNObject *phConnection)
{
	if (!phConnection) return NStubErrorNull("hConnection");
	*phConnection = NStubObjectCreate(Type("NSQLiteBiometricConnection", "NDatabaseBiometricConnection"));
	return NStubSet(*phConnection, "FileName", NSK_HSTR, &hFileName, 0);
}

NBC_API NResult NBiometricClientSetDatabaseConnectionToSQLiteN(HNObject hBiometricClient, HNString hFileName, HNObject *phConnection)
{
	if (!phConnection) return NStubErrorNull("hConnection");
	if (!hFileName) return NStubErrorNull("hFileName");
	HNObject c = nullptr;
	NResult r = NSQLiteBiometricConnectionCreateWithFileNameN(hFileName, &c);
	if (r >= 0 && (r = SetConnection(hBiometricClient, c)) >= 0) *phConnection = c;
	else NObjectUnref(c);
	return r;
}

NBC_API NResult NBiometricClientSetDatabaseConnectionToOdbcN(HNObject hBiometricClient, HNString hConnectionString, HNString hTableName, HNObject *phConnection)
{
	if (!phConnection) return NStubErrorNull("hConnection");
	HNObject c = NStubObjectCreate(Type("NOdbcBiometricConnection", "NDatabaseBiometricConnection"));
	NStubSet(c, "ConnectionString", NSK_HSTR, &hConnectionString, 0);
	NStubSet(c, "TableName", NSK_HSTR, &hTableName, 0);
	NResult r = SetConnection(hBiometricClient, c);
	if (r >= 0) *phConnection = c;
	else NObjectUnref(c);
	return r;
}

NBC_API NResult NBiometricClientCapture(HNObject hBiometricClient, HNObject hSubject, int32_t *pValue)
{
	NResult r = NStubCheckObject(hBiometricClient, Type("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	if (r < 0 || (r = NStubCheckObject(hSubject, nullptr, "hSubject")) < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	return CaptureSubject(hBiometricClient, hSubject, pValue);
}

NBC_API NResult NBiometricClientCaptureBiometric(HNObject hBiometricClient, HNObject hBiometric, int32_t *pValue)
{
	NResult r = NStubCheckObject(hBiometricClient, Type("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	if (r < 0 || (r = NStubCheckObject(hBiometric, nullptr, "hBiometric")) < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	return CaptureBiometric(hBiometricClient, hBiometric, pValue);
}

NBC_API NResult NBiometricClientCaptureAsync(HNObject hBiometricClient, HNObject hSubject, HNObject *phAsyncOperation)
{
	return CaptureAsync(hBiometricClient, hSubject, true, phAsyncOperation);
}

NBC_API NResult NBiometricClientCaptureBiometricAsync(HNObject hBiometricClient, HNObject hBiometric, HNObject *phAsyncOperation)
{
	return CaptureAsync(hBiometricClient, hBiometric, false, phAsyncOperation);
}

NBC_API NResult NBiometricClientCancel(HNObject hBiometricClient)
{
	NResult r = NStubCheckObject(hBiometricClient, Type("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	int32_t one = 1;
	return r < 0 || !NStubGetI32(hBiometricClient, "Capturing") ? r : NStubSet(hBiometricClient, "CancelRequested", NSK_BOOL, &one, 4);
}

NBC_API NResult NBiometricClientForce(HNObject hBiometricClient) { return WhileCapturing(hBiometricClient); }
NBC_API NResult NBiometricClientForceStart(HNObject hBiometricClient) { return WhileCapturing(hBiometricClient); }
NBC_API NResult NBiometricClientRepeat(HNObject hBiometricClient) { return WhileCapturing(hBiometricClient); }
NBC_API NResult NBiometricClientSkip(HNObject hBiometricClient) { return WhileCapturing(hBiometricClient); }
