/*
 * Stand-in for the product's NBiometricClient library (libNBiometricClient.so), written from the
 * managed callers in Neurotec.Biometrics.Client/src/Neurotec/Biometrics/Ffv: Nffv, the process-wide fingerprint
 * enroll/verify engine with its user database. Images come from the first fingerprint scanner of the
 * device stand-in (the virtual scanner over the folder NDM_VIRTUAL_DIR names); a user's record is the
 * plain record of Common.cpp, verification scores it against a new scan with the fingerprint matcher
 * stand-in of libNBiometrics.so. Users (id, record, image) are kept in the SQLite file named at
 * initialization, so they survive a new initialization on the same file.
 */
#include "Client.h"
#include <algorithm>
#include <mutex>

using namespace nbc;

namespace {

/* NffvStatus values of the managed enum. */
enum { NS_TEMPLATE_CREATED = 1, NS_NO_SCANNER = 2, NS_SCANNER_TIMEOUT = 3, NS_USER_CANCELED = 4, NS_QUALITY_CHECK_FAILED = 100 };

std::recursive_mutex lock;
bool initialized = false, canceled = false;
std::string dbName;
HNObject manager = nullptr;
std::vector<HNObject> users; /* NffvUser objects (+1) in database order */
const uint8_t DefaultQualityThreshold = 30; /* thresholds hold for one initialization */
const int32_t DefaultMatchingThreshold = 48;
uint8_t qualityThreshold = DefaultQualityThreshold;
int32_t matchingThreshold = DefaultMatchingThreshold;

NResult CheckInitialized() { return initialized ? N_OK : Err(N_E_INVALID_OPERATION, "Nffv is not initialized"); }

/* An NffvUser with its id, record and images. */
HNObject NewUser(int32_t id, HNObject hRecord, HNObject hImage)
{
	HNObject u = NStubObjectCreate(NStubTypeDefine("NffvUser", "NObject"));
	NStubSet(u, "Id", NSK_I32, &id, 4);
	NStubSet(u, "Record", NSK_OBJ, &hRecord, 0);
	NStubSet(u, "Image", NSK_OBJ, &hImage, 0);
	return u;
}

NResult Exec(const char *sql, int32_t id, const std::string *record, const std::string *image)
{
	sqlite3 *db;
	sqlite3_stmt *s = nullptr;
	NResult r = OpenDb(dbName.c_str(), &db);
	if (r < 0) return r;
	if (sqlite3_prepare_v2(db, sql, -1, &s, nullptr) != SQLITE_OK) r = DbError(db, dbName.c_str());
	else
	{
		if (sqlite3_bind_parameter_count(s) > 0) sqlite3_bind_int(s, 1, id);
		if (record) sqlite3_bind_blob(s, 2, record->data(), (int)record->size(), SQLITE_TRANSIENT);
		if (image) sqlite3_bind_blob(s, 3, image->data(), (int)image->size(), SQLITE_TRANSIENT);
		if (sqlite3_step(s) != SQLITE_DONE) r = DbError(db, dbName.c_str());
	}
	sqlite3_finalize(s);
	sqlite3_close(db);
	return r;
}

NResult LoadUsers()
{
	sqlite3 *db;
	sqlite3_stmt *s = nullptr;
	NResult r = OpenDb(dbName.c_str(), &db);
	if (r < 0) return r;
	if (sqlite3_exec(db, "CREATE TABLE IF NOT EXISTS NffvUsers (Id INTEGER PRIMARY KEY, Record BLOB NOT NULL, Image BLOB NOT NULL)", nullptr, nullptr, nullptr) != SQLITE_OK
		|| sqlite3_prepare_v2(db, "SELECT Id, Record, Image FROM NffvUsers ORDER BY Id", -1, &s, nullptr) != SQLITE_OK)
		r = DbError(db, dbName.c_str());
	while (r >= 0 && sqlite3_step(s) == SQLITE_ROW)
	{
		HNObject record = nullptr, image = nullptr;
		std::string recordBytes((const char *)sqlite3_column_blob(s, 1), sqlite3_column_bytes(s, 1));
		std::string imageBytes((const char *)sqlite3_column_blob(s, 2), sqlite3_column_bytes(s, 2));
		if ((r = LoadObject(recordBytes, &record)) >= 0 && (r = ImageFromBytes(imageBytes, &image)) >= 0)
			users.push_back(NewUser(sqlite3_column_int(s, 0), record, image));
		NObjectUnref(record);
		NObjectUnref(image);
	}
	sqlite3_finalize(s);
	sqlite3_close(db);
	return r;
}

/* One scan: the image and its record, or a status other than TemplateCreated. */
NResult Scan(int32_t timeout, int32_t *pStatus, HNObject *phImage, HNObject *phRecord)
{
	*phImage = *phRecord = nullptr;
	HNObject scanner = FindDevice(manager, DT_FSCANNER, DT_PALM);
	if (!scanner)
	{
		*pStatus = NS_NO_SCANNER;
		return N_OK;
	}
	NResult r = Fn<NResult (*)(HNObject, int32_t, HNObject *)>("NDevices", "NFScannerCapture")(scanner, timeout, phImage);
	if (r < 0)
	{
		NStubErrorClear();
		*pStatus = NS_SCANNER_TIMEOUT;
		return N_OK;
	}
	int32_t quality;
	if ((r = RecordFromImage(*phImage, phRecord, &quality)) < 0) return r;
	*pStatus = canceled ? NS_USER_CANCELED : quality < qualityThreshold ? NS_QUALITY_CHECK_FAILED : NS_TEMPLATE_CREATED;
	return N_OK;
}

int32_t IndexOf(int32_t id)
{
	for (size_t i = 0; i < users.size(); i++)
		if (NStubGetI32(users[i], "Id") == id) return (int32_t)i;
	return -1;
}

NResult OutUser(int32_t index, HNObject *phUser)
{
	if (!phUser) return NStubErrorNull("hValue");
	if (index < 0 || index >= (int32_t)users.size()) return NStubErrorIndex("index", index, (long)users.size());
	NObjectRef(users[index]);
	*phUser = users[index];
	return N_OK;
}

NResult Remove(int32_t index)
{
	if (index < 0 || index >= (int32_t)users.size()) return NStubErrorIndex("index", index, (long)users.size());
	NResult r = Exec("DELETE FROM NffvUsers WHERE Id = ?", NStubGetI32(users[index], "Id"), nullptr, nullptr);
	if (r < 0) return r;
	NObjectUnref(users[index]);
	users.erase(users.begin() + index);
	return N_OK;
}

} // namespace

NBC_API NResult NffvInitializeExN(HNString hDbName)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	if (initialized) return Err(N_E_INVALID_OPERATION, "Nffv is already initialized");
	const char *name = NStubStringUtf8(hDbName, nullptr);
	if (!name || !*name) return NStubErrorNull("hDbName");
	dbName = name;
	qualityThreshold = DefaultQualityThreshold;
	matchingThreshold = DefaultMatchingThreshold;
	NResult r = LoadUsers();
	if (r >= 0 && (r = NewDeviceManager(&manager)) >= 0)
	{
		initialized = true;
		return N_OK;
	}
	for (HNObject u : users) NObjectUnref(u);
	users.clear();
	return r;
}

NBC_API NResult NffvUninitialize()
{
	std::lock_guard<std::recursive_mutex> g(lock);
	for (HNObject u : users) NObjectUnref(u);
	users.clear();
	NObjectUnref(manager);
	manager = nullptr;
	initialized = false;
	return N_OK;
}

NBC_API NResult NffvEnrollEx(int32_t timeout, int32_t *pStatus, HNObject *phUser)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	if (r < 0) return r;
	if (!pStatus || !phUser) return NStubErrorNull("status");
	*phUser = nullptr;
	HNObject image, record;
	canceled = false;
	if ((r = Scan(timeout, pStatus, &image, &record)) >= 0 && *pStatus == NS_TEMPLATE_CREATED)
	{
		int32_t id = 1;
		for (HNObject u : users) id = std::max(id, NStubGetI32(u, "Id") + 1);
		std::string recordBytes, imageBytes;
		if ((r = SaveObject(record, recordBytes)) >= 0 && (r = ImageToBytes(image, imageBytes)) >= 0
			&& (r = Exec("INSERT INTO NffvUsers (Id, Record, Image) VALUES (?, ?, ?)", id, &recordBytes, &imageBytes)) >= 0)
		{
			users.push_back(NewUser(id, record, image));
			NObjectRef(users.back());
			*phUser = users.back();
		}
	}
	NObjectUnref(image);
	NObjectUnref(record);
	return r;
}

NBC_API NResult NffvVerify(HNObject hUser, int32_t timeout, int32_t *pStatus, int32_t *pScore)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	if (r < 0 || (r = NStubCheckObject(hUser, NStubTypeDefine("NffvUser", "NObject"), "hUser")) < 0) return r;
	if (!pStatus || !pScore) return NStubErrorNull("score");
	*pScore = 0;
	HNObject image, record;
	canceled = false;
	if ((r = Scan(timeout, pStatus, &image, &record)) >= 0 && *pStatus == NS_TEMPLATE_CREATED)
	{
		auto create = Fn<NResult (*)(NBool, HNObject *)>("NBiometrics", "NfmCreateEx");
		auto verify = Fn<NResult (*)(HNObject, HNObject, HNObject, void **, int32_t *)>("NBiometrics", "NfmVerifyN");
		std::string probe, gallery;
		HNObject matcher = nullptr;
		if ((r = SaveObject(record, probe)) >= 0 && (r = SaveObject(NStubGetObj(hUser, "Record"), gallery)) >= 0 && (r = create(0, &matcher)) >= 0)
		{
			HNObject a = NStubBufferCreate(probe.data(), probe.size()), b = NStubBufferCreate(gallery.data(), gallery.size());
			r = verify(matcher, a, b, nullptr, pScore);
			NObjectUnref(a);
			NObjectUnref(b);
		}
		NObjectUnref(matcher);
	}
	NObjectUnref(image);
	NObjectUnref(record);
	return r;
}

NBC_API NResult NffvCancel()
{
	std::lock_guard<std::recursive_mutex> g(lock);
	canceled = true;
	return CheckInitialized();
}

NBC_API NResult NffvGetQualityThreshold(uint8_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	*pValue = qualityThreshold;
	return N_OK;
}

NBC_API NResult NffvSetQualityThreshold(uint8_t value)
{
	qualityThreshold = value;
	return N_OK;
}

NBC_API NResult NffvGetMatchingThreshold(int32_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	*pValue = matchingThreshold;
	return N_OK;
}

NBC_API NResult NffvSetMatchingThreshold(int32_t value)
{
	if (value < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "The matching threshold is negative");
	matchingThreshold = value;
	return N_OK;
}

NBC_API NResult NffvGetUserCount(int32_t *pValue)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = (int32_t)users.size();
	return N_OK;
}

NBC_API NResult NffvGetUserEx(int32_t index, HNObject *phValue)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	return r < 0 ? r : OutUser(index, phValue);
}

NBC_API NResult NffvGetUserByIdEx(int32_t id, HNObject *phValue)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	if (r < 0) return r;
	int32_t index = IndexOf(id);
	return index < 0 ? NStubErrorParam(N_E_ARGUMENT, "id", "No user has the id %d", id) : OutUser(index, phValue);
}

NBC_API NResult NffvGetUserIndexById(int32_t id, int32_t *pValue)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = IndexOf(id);
	return N_OK;
}

NBC_API NResult NffvRemoveUser(int32_t index)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	return r < 0 ? r : Remove(index);
}

NBC_API NResult NffvClearUsers()
{
	std::lock_guard<std::recursive_mutex> g(lock);
	NResult r = CheckInitialized();
	while (r >= 0 && !users.empty()) r = Remove((int32_t)users.size() - 1);
	return r;
}

NBC_API NResult NffvUserGetId(HNObject hUser, int32_t *pValue)
{
	NResult r = NStubCheckObject(hUser, NStubTypeDefine("NffvUser", "NObject"), "hUser");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = NStubGetI32(hUser, "Id");
	return N_OK;
}

NBC_API NResult NffvUserGetRecord(HNObject hUser, HNObject *phRecord)
{
	NResult r = NStubCheckObject(hUser, NStubTypeDefine("NffvUser", "NObject"), "hUser");
	if (r < 0) return r;
	if (!phRecord) return NStubErrorNull("hRecord");
	return NStubObjectClone(NStubGetObj(hUser, "Record"), phRecord);
}

NBC_API NResult NffvUserGetImageEx(HNObject hUser, HNObject *phImage)
{
	NResult r = NStubCheckObject(hUser, NStubTypeDefine("NffvUser", "NObject"), "hUser");
	if (r < 0) return r;
	if (!phImage) return NStubErrorNull("hImage");
	return NStubGet(hUser, "Image", NSK_OBJ, phImage, 0);
}

NBC_API NResult NffvUserGetOriginalImage(HNObject hUser, HNObject *phImage) { return NffvUserGetImageEx(hUser, phImage); }
