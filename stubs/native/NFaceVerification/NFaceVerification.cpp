// Stand-in for the product's NFaceVerification library (libNFaceVerification.so), written from its managed
// callers in Neurotec.FaceVerification/src (NFaceVerification, its UserCollection, NFaceVerificationUser,
// NFaceVerificationEventInfo). The face engine is not rebuilt: one process-wide engine enrolls and verifies
// users by id from a virtual camera ("Virtual Camera") whose frames are the image files (read through the NMedia
// stand-in) of the folder named by NDM_VIRTUAL_DIR, the virtual devices' folder (stubs/native/NdmVirtual),
// played in name order and over again until the capture ends.
// Each frame goes to the CapturePreview callbacks. A plain, deterministic analysis of the frame's grey pixels
// stands in for face detection: the face is the box of pixels that stand out from the frame's border, its
// quality the contrast inside the box, its template the box scaled to 16x16 cells, and the score of two
// templates their correlation (0..100). Users (id, metadata, template; at most MaxUserCount) are kept in the
// named database file, in the NCore stand-in's object format, with the password they were created with.
// The liveness settings are kept and read back but not evaluated. The last Uninitialize drops the callbacks
// and restores the default settings.
#include "NCoreStub.h"

#include <dirent.h>
#include <dlfcn.h>

#include <algorithm>
#include <atomic>
#include <chrono>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <mutex>
#include <string>
#include <thread>
#include <vector>

#define NFV_API extern "C" NSTUB_EXPORT

// The generated type exports of this library.
extern "C" NResult NFaceVerificationTypeOf(HNObject *phValue);
extern "C" NResult NFaceVerificationUserTypeOf(HNObject *phValue);
extern "C" NResult NFaceVerificationEventInfoTypeOf(HNObject *phValue);

namespace
{
	// NFaceVerificationStatus
	enum { ST_SUCCESS = 1, ST_TIMEOUT = 2, ST_CANCELED = 3, ST_BAD_QUALITY = 4, ST_USER_EXISTS = 5, ST_MATCH_NOT_FOUND = 6,
		ST_CAMERA_NOT_FOUND = 7, ST_USER_NOT_FOUND = 10, ST_FACE_NOT_FOUND = 11 };
	const int MaxUserCount = 10; // NFaceVerification.MaxUserCount
	const char *const CameraFolderVariable = "NDM_VIRTUAL_DIR";
	const char *const CameraName = "Virtual Camera";
	const int FramePeriod = 20;   // ms between frames
	const int FaceContrast = 40;  // grey difference from the border that marks the face
	const int Cells = 16;         // template side
	const uint32_t Grayscale8U = 0x00301001u;

	struct Settings
	{
		uint8_t qualityThreshold = 50, livenessThreshold = 50;
		int32_t matchingThreshold = 48, livenessBlinkTimeout = 10000, livenessMode = 0, livenessAction = 0;
		std::string camera; // empty: the first available
	};

	std::recursive_mutex mtx;
	Settings settings;
	int initCount = 0;
	std::string dbFile;
	HNObject db = NULL;      // Password and the Users list (objects of NFaceVerificationUser)
	HNObject events = NULL;  // holder of the CapturePreview callbacks
	std::atomic<bool> canceled(false);

	HNObject TypeOf(NResult (*typeOf)(HNObject *))
	{
		HNObject t = NULL;
		typeOf(&t);
		return t;
	}

	HNObject Events()
	{
		std::lock_guard<std::recursive_mutex> g(mtx);
		if (!events) events = NStubObjectCreate(TypeOf(NFaceVerificationTypeOf));
		return events;
	}

	NResult NotInitialized()
	{
		return NStubError(N_E_INVALID_OPERATION, "NFaceVerification is not initialized");
	}

	std::string Str(HNString h)
	{
		const char *s = NStubStringUtf8(h, NULL);
		return s ? s : "";
	}

	NResult SaveDb()
	{
		if (dbFile.empty()) return N_OK;
		void *data;
		size_t size;
		NResult r = NStubObjectSave(db, &data, &size);
		if (r < 0) return r;
		FILE *f = fopen(dbFile.c_str(), "wb");
		bool ok = f && fwrite(data, 1, size, f) == size;
		if (f && fclose(f) != 0) ok = false;
		NFree(data);
		return ok ? N_OK : NStubError(N_E_IO, "Can not write the user database '%s'", dbFile.c_str());
	}

	int32_t IndexOf(const std::string &id)
	{
		int32_t n = NStubListCount(db, "Users");
		for (int32_t i = 0; i < n; i++)
		{
			HNObject u = NULL;
			NStubListGet(db, "Users", i, NSK_OBJ, &u, 0);
			const char *uid = NStubGetStr(u, "Id");
			bool same = uid && id == uid;
			NObjectUnref(u);
			if (same) return i;
		}
		return -1;
	}

	// The NMedia stand-in's image functions, loaded beside this library.
	struct Media
	{
		NResult (*fromFile)(HNString hFileName, HNObject hFormat, uint32_t flags, HNObject *phInfo, HNObject *phImage);
		NResult (*convert)(uint32_t pixelFormat, size_t stride, HNObject hSrcImage, uint32_t flags, HNObject *phImage);
		NResult (*width)(HNObject hImage, uint32_t *pValue);
		NResult (*height)(HNObject hImage, uint32_t *pValue);
		NResult (*stride)(HNObject hImage, size_t *pValue);
		NResult (*pixels)(HNObject hImage, HNObject *phValue);
	};

	NResult LoadMedia(const Media **ppMedia)
	{
		static Media m;
		static bool loaded = false;
		std::lock_guard<std::recursive_mutex> g(mtx);
		if (!loaded)
		{
			Dl_info info;
			std::string path = "libNMedia.so";
			if (dladdr((void *)&LoadMedia, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
				path = std::string(info.dli_fname, strrchr(info.dli_fname, '/') + 1) + path;
			void *lib = dlopen(path.c_str(), RTLD_NOW);
			if (!lib) return NStubError(N_E_DLL_NOT_FOUND, "Can not load %s: %s", path.c_str(), dlerror());
			*(void **)&m.fromFile = dlsym(lib, "NImageCreateFromFileExN");
			*(void **)&m.convert = dlsym(lib, "NImageCreateFromImageEx2");
			*(void **)&m.width = dlsym(lib, "NImageGetWidth");
			*(void **)&m.height = dlsym(lib, "NImageGetHeight");
			*(void **)&m.stride = dlsym(lib, "NImageGetStride");
			*(void **)&m.pixels = dlsym(lib, "NImageGetPixelsN");
			if (!m.fromFile || !m.convert || !m.width || !m.height || !m.stride || !m.pixels)
				return NStubError(N_E_ENTRY_POINT_NOT_FOUND, "%s lacks an NImage function", path.c_str());
			loaded = true;
		}
		*ppMedia = &m;
		return N_OK;
	}

	bool IsImage(std::string name)
	{
		std::transform(name.begin(), name.end(), name.begin(), ::tolower);
		for (const char *e : { ".png", ".jpg", ".jpeg", ".bmp", ".tif", ".tiff", ".jp2", ".wsq", ".ihead", ".webp" })
			if (name.size() > strlen(e) && name.compare(name.size() - strlen(e), strlen(e), e) == 0) return true;
		return false;
	}

	// The frames of the virtual camera: the image files of the folder, in name order.
	std::vector<std::string> Frames()
	{
		std::vector<std::string> files;
		const char *dir = getenv(CameraFolderVariable);
		DIR *d = dir && *dir ? opendir(dir) : NULL;
		if (!d) return files;
		while (dirent *e = readdir(d))
			if (IsImage(e->d_name)) files.push_back(std::string(dir) + "/" + e->d_name);
		closedir(d);
		std::sort(files.begin(), files.end());
		return files;
	}

	std::vector<std::string> CameraNames()
	{
		return Frames().empty() ? std::vector<std::string>() : std::vector<std::string>(1, CameraName);
	}

	struct Face
	{
		bool found = false;
		int quality = 0;
		int32_t rect[4] = { 0, 0, 0, 0 }; // System.Drawing.Rectangle: X, Y, Width, Height
		std::vector<uint8_t> features;  // Cells x Cells mean greys of the face box
	};

	NResult Analyse(const Media &m, HNObject hImage, Face &face)
	{
		HNObject gray = NULL, buffer = NULL;
		uint32_t w = 0, h = 0;
		size_t stride = 0, size = 0;
		NResult r = m.convert(Grayscale8U, 0, hImage, 0, &gray);
		if (r >= 0) r = m.width(gray, &w);
		if (r >= 0) r = m.height(gray, &h);
		if (r >= 0) r = m.stride(gray, &stride);
		if (r >= 0) r = m.pixels(gray, &buffer);
		if (r < 0 || w < 3 || h < 3)
		{
			NObjectUnref(gray);
			return r < 0 ? r : N_OK;
		}
		const uint8_t *px = (const uint8_t *)NStubBufferPtr(buffer, &size);
		auto at = [&](uint32_t x, uint32_t y) { return (int)px[y * stride + x]; };
		double border = 0;
		for (uint32_t x = 0; x < w; x++) border += at(x, 0) + at(x, h - 1);
		for (uint32_t y = 1; y + 1 < h; y++) border += at(0, y) + at(w - 1, y);
		border /= 2.0 * w + 2.0 * (h - 2);
		uint32_t x0 = w, y0 = h, x1 = 0, y1 = 0;
		for (uint32_t y = 0; y < h; y++)
			for (uint32_t x = 0; x < w; x++)
				if (std::fabs(at(x, y) - border) > FaceContrast)
				{
					x0 = std::min(x0, x); y0 = std::min(y0, y); x1 = std::max(x1, x); y1 = std::max(y1, y);
				}
		uint32_t bw = x1 >= x0 ? x1 - x0 + 1 : 0, bh = y1 >= y0 ? y1 - y0 + 1 : 0;
		face.found = bw >= (uint32_t)Cells && bh >= (uint32_t)Cells;
		if (face.found)
		{
			face.rect[0] = (int32_t)x0; face.rect[1] = (int32_t)y0; face.rect[2] = (int32_t)bw; face.rect[3] = (int32_t)bh;
			std::vector<double> sums(Cells * Cells);
			std::vector<int> counts(Cells * Cells);
			double sum = 0, sum2 = 0;
			for (uint32_t y = y0; y <= y1; y++)
				for (uint32_t x = x0; x <= x1; x++)
				{
					int v = at(x, y), c = (int)((y - y0) * Cells / bh) * Cells + (int)((x - x0) * Cells / bw);
					sums[c] += v; counts[c]++; sum += v; sum2 += (double)v * v;
				}
			double n = (double)bw * bh, mean = sum / n;
			face.quality = std::min(100, (int)(std::sqrt(std::max(0.0, sum2 / n - mean * mean)) * 100 / 64));
			for (int c = 0; c < Cells * Cells; c++) face.features.push_back((uint8_t)(sums[c] / counts[c] + 0.5));
		}
		NObjectUnref(buffer);
		NObjectUnref(gray);
		return N_OK;
	}

	// Correlation of two templates as 0..100.
	int Score(const std::vector<uint8_t> &a, const std::vector<uint8_t> &b)
	{
		if (a.size() != b.size() || a.empty()) return 0;
		double ma = 0, mb = 0, cov = 0, va = 0, vb = 0;
		for (size_t i = 0; i < a.size(); i++) { ma += a[i]; mb += b[i]; }
		ma /= a.size(); mb /= b.size();
		for (size_t i = 0; i < a.size(); i++)
		{
			cov += (a[i] - ma) * (b[i] - mb); va += (a[i] - ma) * (a[i] - ma); vb += (b[i] - mb) * (b[i] - mb);
		}
		if (va == 0 || vb == 0) return a == b ? 100 : 0;
		double c = cov / std::sqrt(va * vb);
		return c <= 0 ? 0 : (int)std::lround(c * 100);
	}

	// Hands one frame to every CapturePreview callback; a failing callback ends the capture with its result.
	NResult Preview(HNObject hImage, const Face &face, int32_t status)
	{
		HNCallback cbs[32];
		int32_t n = NStubEventGetAll(Events(), "CapturePreview", cbs, 32);
		if (n == 0) return N_OK;
		HNObject info = NStubObjectCreate(TypeOf(NFaceVerificationEventInfoTypeOf));
		NStubSet(info, "Image", NSK_OBJ, &hImage, 0);
		NStubSet(info, "Status", NSK_I32, &status, 0);
		NStubSet(info, "BoundingRect", NSK_BLOB, face.rect, sizeof(face.rect));
		NResult r = N_OK;
		for (int32_t i = 0; i < n; i++)
		{
			void *proc = NStubCallbackProc(cbs[i]);
			if (r >= 0 && proc) r = ((NResult (*)(HNObject, void *))proc)(info, NStubCallbackParam(cbs[i]));
			NCallbackFree(cbs[i]);
		}
		NObjectUnref(info);
		return r;
	}

	// Plays the camera's frames until one holds a face of enough quality (its features returned), the timeout
	// (ms, negative: none) passes or Cancel is called.
	NResult Capture(int32_t timeout, std::vector<uint8_t> &features, int32_t *pStatus)
	{
		std::string camera;
		uint8_t qualityThreshold;
		{
			std::lock_guard<std::recursive_mutex> g(mtx);
			camera = settings.camera;
			qualityThreshold = settings.qualityThreshold;
		}
		std::vector<std::string> frames = Frames();
		if (frames.empty() || (!camera.empty() && camera != CameraName))
		{
			*pStatus = ST_CAMERA_NOT_FOUND;
			return N_OK;
		}
		const Media *m;
		NResult r = LoadMedia(&m);
		if (r < 0) return r;
		canceled = false;
		auto start = std::chrono::steady_clock::now();
		for (size_t i = 0;; i++)
		{
			if (i > 0) std::this_thread::sleep_for(std::chrono::milliseconds(FramePeriod));
			if (canceled)
			{
				*pStatus = ST_CANCELED;
				return N_OK;
			}
			HNString hFile = NStubStringFromUtf8(frames[i % frames.size()].c_str(), -1);
			HNObject image = NULL;
			r = m->fromFile(hFile, NULL, 0, NULL, &image);
			NStringFree(hFile);
			Face face;
			if (r >= 0) r = Analyse(*m, image, face);
			int32_t status = !face.found ? ST_FACE_NOT_FOUND : face.quality < qualityThreshold ? ST_BAD_QUALITY : ST_SUCCESS;
			if (r >= 0) r = Preview(image, face, status);
			NObjectUnref(image);
			if (r < 0) return r;
			if (status == ST_SUCCESS)
			{
				features = face.features;
				*pStatus = ST_SUCCESS;
				return N_OK;
			}
			if (timeout >= 0 && std::chrono::steady_clock::now() - start >= std::chrono::milliseconds(timeout))
			{
				*pStatus = ST_TIMEOUT;
				return N_OK;
			}
		}
	}
}

NFV_API NResult NFaceVerificationInitializeN(HNString hDbName, HNString hPassword)
{
	std::lock_guard<std::recursive_mutex> g(mtx);
	std::string file = Str(hDbName), password = Str(hPassword);
	if (initCount > 0)
	{
		if (file != dbFile) return NStubError(N_E_INVALID_OPERATION, "NFaceVerification is initialized with another database");
		initCount++;
		return N_OK;
	}
	HNObject type = TypeOf(NFaceVerificationTypeOf), loaded = NULL;
	FILE *f = file.empty() ? NULL : fopen(file.c_str(), "rb");
	if (f)
	{
		std::vector<uint8_t> data;
		uint8_t chunk[4096];
		for (size_t n; (n = fread(chunk, 1, sizeof(chunk), f)) > 0;) data.insert(data.end(), chunk, chunk + n);
		fclose(f);
		NResult r = NStubObjectCreateFromMemory(type, data.data(), data.size(), 0, NULL, &loaded);
		if (r < 0) return r;
		const char *stored = NStubGetStr(loaded, "Password");
		if (password != (stored ? stored : ""))
		{
			NObjectUnref(loaded);
			return NStubErrorParam(N_E_ARGUMENT, "hPassword", "The password of the user database '%s' is wrong", file.c_str());
		}
	}
	else
	{
		loaded = NStubObjectCreate(type);
		NStubSet(loaded, "Password", NSK_STR, password.c_str(), 0);
	}
	db = loaded;
	dbFile = file;
	NResult r = SaveDb();
	if (r < 0)
	{
		NObjectUnref(db);
		db = NULL;
		return r;
	}
	initCount = 1;
	return N_OK;
}

NFV_API NResult NFaceVerificationUninitialize()
{
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (initCount == 0 || --initCount > 0) return N_OK;
	NObjectUnref(db);
	NObjectUnref(events);
	db = events = NULL;
	dbFile.clear();
	settings = Settings();
	return N_OK;
}

#define SETTING(name, type, field) \
	NFV_API NResult NFaceVerificationGet##name(type *pValue) \
	{ \
		if (!pValue) return NStubErrorNull("pValue"); \
		std::lock_guard<std::recursive_mutex> g(mtx); \
		*pValue = settings.field; \
		return N_OK; \
	} \
	NFV_API NResult NFaceVerificationSet##name(type value) \
	{ \
		std::lock_guard<std::recursive_mutex> g(mtx); \
		settings.field = value; \
		return N_OK; \
	}

SETTING(QualityThreshold, uint8_t, qualityThreshold)
SETTING(MatchingThreshold, int32_t, matchingThreshold)
SETTING(LivenessBlinkTimeout, int32_t, livenessBlinkTimeout)
SETTING(LivenessMode, int32_t, livenessMode)
SETTING(LivenessAction, int32_t, livenessAction)
SETTING(LivenessThreshold, uint8_t, livenessThreshold)

NFV_API NResult NFaceVerificationGetCameraN(HNString *phValue)
{
	if (!phValue) return NStubErrorNull("phValue");
	std::lock_guard<std::recursive_mutex> g(mtx);
	std::vector<std::string> names = CameraNames();
	std::string camera = settings.camera.empty() && !names.empty() ? names[0] : settings.camera;
	*phValue = camera.empty() ? NULL : NStubStringFromUtf8(camera.c_str(), -1);
	return N_OK;
}

NFV_API NResult NFaceVerificationSetCameraN(HNString hValue)
{
	std::lock_guard<std::recursive_mutex> g(mtx);
	settings.camera = Str(hValue);
	return N_OK;
}

NFV_API NResult NFaceVerificationGetAvailableCameraNamesN(HNString **parhValues, int32_t *pCount)
{
	if (!parhValues) return NStubErrorNull("parhValues");
	if (!pCount) return NStubErrorNull("pCount");
	std::vector<std::string> names = CameraNames();
	*parhValues = names.empty() ? NULL : (HNString *)NCAlloc(names.size() * sizeof(HNString));
	for (size_t i = 0; i < names.size(); i++) (*parhValues)[i] = NStubStringFromUtf8(names[i].c_str(), -1);
	*pCount = (int32_t)names.size();
	return N_OK;
}

NFV_API NResult NFaceVerificationEnrollN(HNString hId, int32_t timeout, HNObject hMetadata, int32_t *pStatus)
{
	if (!pStatus) return NStubErrorNull("pStatus");
	std::string id = Str(hId);
	if (id.empty()) return NStubErrorParam(N_E_ARGUMENT, "hId", "The user id is empty");
	{
		std::lock_guard<std::recursive_mutex> g(mtx);
		if (!initCount) return NotInitialized();
		if (IndexOf(id) >= 0)
		{
			*pStatus = ST_USER_EXISTS;
			return N_OK;
		}
		if (NStubListCount(db, "Users") >= MaxUserCount)
			return NStubError(N_E_INVALID_OPERATION, "The user database is full (%d users)", MaxUserCount);
	}
	std::vector<uint8_t> features;
	NResult r = Capture(timeout, features, pStatus);
	if (r < 0 || *pStatus != ST_SUCCESS) return r;
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (!initCount) return NotInitialized();
	HNObject user = NStubObjectCreate(TypeOf(NFaceVerificationUserTypeOf)), metadata = NULL;
	NStubSet(user, "Id", NSK_STR, id.c_str(), 0);
	NStubSet(user, "Template", NSK_BLOB, features.data(), features.size());
	if (hMetadata && (r = NStubObjectClone(hMetadata, &metadata)) >= 0)
	{
		NStubSet(user, "Metadata", NSK_OBJ, &metadata, 0);
		NObjectUnref(metadata);
	}
	if (r >= 0) r = NStubListInsert(db, "Users", -1, NSK_OBJ, &user, 0);
	NObjectUnref(user);
	return r < 0 ? r : SaveDb();
}

NFV_API NResult NFaceVerificationVerifyN(HNString hId, int32_t timeout, int32_t *pStatus)
{
	if (!pStatus) return NStubErrorNull("pStatus");
	std::vector<uint8_t> enrolled, features;
	int32_t threshold;
	{
		std::lock_guard<std::recursive_mutex> g(mtx);
		if (!initCount) return NotInitialized();
		int32_t index = IndexOf(Str(hId));
		if (index < 0)
		{
			*pStatus = ST_USER_NOT_FOUND;
			return N_OK;
		}
		HNObject user = NULL;
		NStubListGet(db, "Users", index, NSK_OBJ, &user, 0);
		size_t size = 0;
		const uint8_t *p = (const uint8_t *)NStubGetBlob(user, "Template", &size);
		enrolled.assign(p, p + (p ? size : 0));
		NObjectUnref(user);
		threshold = settings.matchingThreshold;
	}
	NResult r = Capture(timeout, features, pStatus);
	if (r < 0 || *pStatus != ST_SUCCESS) return r;
	*pStatus = Score(enrolled, features) >= threshold ? ST_SUCCESS : ST_MATCH_NOT_FOUND;
	return N_OK;
}

NFV_API NResult NFaceVerificationCancel()
{
	canceled = true;
	return N_OK;
}

NFV_API NResult NFaceVerificationAddCapturePreview(HNCallback hCallback)
{
	if (!hCallback) return NStubErrorNull("hCallback");
	return NStubEventAdd(Events(), "CapturePreview", hCallback);
}

NFV_API NResult NFaceVerificationRemoveCapturePreview(HNCallback hCallback)
{
	if (!hCallback) return NStubErrorNull("hCallback");
	return NStubEventRemove(Events(), "CapturePreview", hCallback);
}

// ---- users ----

NFV_API NResult NFaceVerificationGetUserCount(int32_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (!initCount) return NotInitialized();
	*pValue = NStubListCount(db, "Users");
	return N_OK;
}

NFV_API NResult NFaceVerificationGetUser(int32_t index, HNObject *phValue)
{
	if (!phValue) return NStubErrorNull("phValue");
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (!initCount) return NotInitialized();
	return NStubListGet(db, "Users", index, NSK_OBJ, phValue, 0);
}

NFV_API NResult NFaceVerificationGetUserIndexByIdN(HNString hId, int32_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (!initCount) return NotInitialized();
	*pValue = IndexOf(Str(hId));
	return N_OK;
}

NFV_API NResult NFaceVerificationGetUserByIdN(HNString hId, HNObject *phValue)
{
	if (!phValue) return NStubErrorNull("phValue");
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (!initCount) return NotInitialized();
	int32_t index = IndexOf(Str(hId));
	*phValue = NULL;
	return index < 0 ? N_OK : NStubListGet(db, "Users", index, NSK_OBJ, phValue, 0);
}

NFV_API NResult NFaceVerificationRemoveUserAt(int32_t index)
{
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (!initCount) return NotInitialized();
	NResult r = NStubListRemoveAt(db, "Users", index);
	return r < 0 ? r : SaveDb();
}

NFV_API NResult NFaceVerificationClearUsers()
{
	std::lock_guard<std::recursive_mutex> g(mtx);
	if (!initCount) return NotInitialized();
	NResult r = NStubListClear(db, "Users");
	return r < 0 ? r : SaveDb();
}
