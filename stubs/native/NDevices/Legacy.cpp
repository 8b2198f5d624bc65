/*
 * Stand-in for the product's NDevices library (libNDevices.so): the legacy device API (CameraMan/Camera,
 * FPScannerMan/FPScanner, IrisCameraMan/IrisCamera), thin handles over the virtual devices of an
 * internal device manager. Scanning runs on the stand-in's thread: a fingerprint scanner that captures
 * reports FingerPlaced, ImageScanned (an NGrayscaleImage of its next file) and FingerRemoved every
 * 100 ms, an iris camera IrisesAcquired (its next two files). Written from the managed callers in
 * Neurotec.Devices/src/DeviceManager.
 */
#include "Devices.h"
#include "../NMedia/Media.h"
#include <algorithm>
#include <cstring>

namespace ndev {

extern "C" NResult NDeviceManagerCreateEx(HNObject *phDeviceManager);
extern "C" NResult NDeviceManagerInitialize(HNObject hDeviceManager);
extern "C" NResult NCameraGetFrame(HNObject hDevice, HNObject *phImage);
extern "C" NResult NCaptureDeviceStartCapturing(HNObject hDevice);
extern "C" NResult NCaptureDeviceStopCapturing(HNObject hDevice);

enum { CB_CAPTURING, CB_PLACED, CB_REMOVED, CB_SCANNED, CB_IRISES, CB_COUNT };

struct Item {
	void *cb[CB_COUNT] = {};
	void *param[CB_COUNT] = {};
	bool ticking = false, oneImage = false;
	HNObject left = nullptr, right = nullptr; /* the last irises acquired */
};

struct Man {
	const char *itemType;
	int32_t deviceTypes;
	int refs = 0;
	HNObject manager = nullptr;
	std::vector<HNObject> items; /* +1 */
	void *addedCb = nullptr, *addedParam = nullptr, *removedCb = nullptr, *removedParam = nullptr;
};

static Man cameraMan{ "Camera", DT_CAMERA }, fpScannerMan{ "FPScanner", DT_FSCANNER }, irisCameraMan{ "IrisCamera", DT_IRIS };
static std::recursive_mutex lock;

static void FreeItem(void *p)
{
	Item *item = (Item *)p;
	NObjectUnref(item->left);
	NObjectUnref(item->right);
	delete item;
}

static Item *ItemOf(HNObject h) { return h ? (Item *)NStubObjectGetNative(h) : nullptr; }

static HNObject Find(Man &man, HNObject hDevice)
{
	for (HNObject item : man.items)
		if (NStubGetObj(item, "Device") == hDevice) return item;
	return nullptr;
}

static HNObject AddItem(Man &man, HNObject hDevice)
{
	HNObject item = NStubObjectCreate(NStubTypeDefine(man.itemType, "NObject"));
	NStubObjectSetNative(item, new Item(), FreeItem);
	NStubSet(item, "Device", NSK_OBJ, &hDevice, 0);
	NStubSet(item, "Id", NSK_STR, NStubGetStr(hDevice, "Id"), 0);
	Device *d = GetDevice(hDevice);
	HNObject image = nullptr;
	if (&man == &cameraMan && !d->files.empty() && LoadImage(d->files[0], &image) >= 0)
	{
		nmedia::Image *img = (nmedia::Image *)NStubObjectGetNative(image);
		struct { int32_t width, height; float rate; } format = { (int32_t)img->width, (int32_t)img->height, 10 };
		NStubSet(item, "VideoFormat", NSK_BLOB, &format, sizeof(format));
		NObjectUnref(image);
	}
	man.items.push_back(item);
	return item;
}

static NResult Initialize(Man &man)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	if (man.refs++ > 0) return N_OK;
	NResult r = NDeviceManagerCreateEx(&man.manager);
	if (r < 0) return r;
	NStubSet(man.manager, "DeviceTypes", NSK_I32, &man.deviceTypes, 4);
	if ((r = NDeviceManagerInitialize(man.manager)) < 0) return r;
	for (int32_t i = 0, n = NStubListCount(man.manager, "Device"); i < n; i++)
	{
		HNObject d = nullptr;
		NStubListGet(man.manager, "Device", i, NSK_OBJ, &d, 0);
		AddItem(man, d);
		NObjectUnref(d);
	}
	return N_OK;
}

static void Uninitialize(Man &man)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	if (man.refs == 0 || --man.refs > 0) return;
	for (HNObject item : man.items)
	{
		NStubSet(item, "Capturing", NSK_BOOL, &man.refs, 4);
		NObjectUnref(item);
	}
	man.items.clear();
	NObjectUnref(man.manager);
	man.manager = nullptr;
}

/* A device came or went in one of the internal managers (on the stand-in's thread); the managed callbacks
   run outside the lock, as the managed managers take their own lock around them and around Uninitialize. */
void LegacyDeviceChanged(HNObject hManager, int32_t action, HNObject hDevice)
{
	void *cb = nullptr, *param = nullptr;
	HNObject item = nullptr;
	{
		std::lock_guard<std::recursive_mutex> g(lock);
		for (Man *man : { &cameraMan, &fpScannerMan, &irisCameraMan })
		{
			if (man->manager != hManager) continue;
			item = Find(*man, hDevice);
			if (action == 0 && !item)
			{
				item = AddItem(*man, hDevice);
				NObjectRef(item);
				cb = man->addedCb;
				param = man->addedParam;
			}
			else if (action == 1 && item)
			{
				man->items.erase(std::find(man->items.begin(), man->items.end(), item));
				cb = man->removedCb;
				param = man->removedParam;
			}
			else item = nullptr;
		}
	}
	if (cb) ((void (*)(HNObject, void *))cb)(item, param);
	NObjectUnref(item);
}

static NResult GetCount(Man &man, int32_t *pValue)
{
	if (!pValue) return NStubErrorNull("value");
	std::lock_guard<std::recursive_mutex> g(lock);
	if (!man.refs) return Err(N_E_INVALID_OPERATION, std::string(man.itemType) + "Man is not initialized");
	*pValue = (int32_t)man.items.size();
	return N_OK;
}

static NResult GetItem(Man &man, int32_t index, HNObject *pValue)
{
	if (!pValue) return NStubErrorNull("value");
	std::lock_guard<std::recursive_mutex> g(lock);
	if (index < 0 || index >= (int32_t)man.items.size()) return NStubErrorIndex("index", index, (long)man.items.size());
	*pValue = man.items[index];
	return N_OK;
}

static NResult GetFromDevice(Man &man, HNObject hDevice, HNObject *pValue)
{
	if (!pValue) return NStubErrorNull("value");
	std::lock_guard<std::recursive_mutex> g(lock);
	*pValue = Find(man, hDevice);
	return *pValue ? N_OK : NStubErrorParam(N_E_ARGUMENT, "hDevice", "The device is not one of this manager's");
}

static NResult GetManager(Man &man, HNObject *ph)
{
	if (!ph) return NStubErrorNull("hDeviceManager");
	std::lock_guard<std::recursive_mutex> g(lock);
	*ph = man.manager;
	NObjectRef(man.manager);
	return N_OK;
}

static NResult SetCallback(HNObject h, int which, void *cb, void *param)
{
	Item *item = ItemOf(h);
	if (!item) return NStubErrorNull("hScanner");
	item->cb[which] = cb;
	item->param[which] = param;
	return N_OK;
}

static void Call(HNObject h, int which)
{
	Item *item = ItemOf(h);
	if (item->cb[which]) ((void (*)(HNObject, void *))item->cb[which])(h, item->param[which]);
}

static void SetItemCapturing(HNObject h, NBool value)
{
	NStubSet(h, "Capturing", NSK_BOOL, &value, 4);
	NObjectRef(h);
	Post([h] {
		Call(h, CB_CAPTURING);
		NObjectUnref(h);
	});
}

/* One scan of a fingerprint scanner or one acquisition of an iris camera, every tick while capturing. */
static bool Scan(HNObject h)
{
	Item *item = ItemOf(h);
	Device *d = GetDevice(NStubGetObj(h, "Device"));
	if (!NStubGetI32(h, "Capturing") || !d || !NStubGetI32(d->self, "Available"))
	{
		item->ticking = false;
		NObjectUnref(h);
		return false;
	}
	std::string file, file2;
	HNObject image = nullptr, image2 = nullptr;
	if (d->kind & DT_IRIS)
	{
		if (NextFile(d, file) >= 0 && NextFile(d, file2) >= 0 && LoadGrayscaleImage(file, &image) >= 0 && LoadGrayscaleImage(file2, &image2) >= 0)
		{
			std::swap(item->left, image);
			std::swap(item->right, image2);
			NObjectUnref(image);
			NObjectUnref(image2);
			if (item->cb[CB_IRISES]) ((void (*)(HNObject, HNObject, HNObject, void *))item->cb[CB_IRISES])(h, item->left, item->right, item->param[CB_IRISES]);
		}
	}
	else if (NextFile(d, file) >= 0 && LoadGrayscaleImage(file, &image) >= 0)
	{
		Call(h, CB_PLACED);
		if (item->cb[CB_SCANNED]) ((void (*)(HNObject, HNObject, void *))item->cb[CB_SCANNED])(h, image, item->param[CB_SCANNED]);
		NObjectUnref(image);
		Call(h, CB_REMOVED);
		if (item->oneImage)
		{
			int32_t zero = 0;
			NStubSet(h, "Capturing", NSK_BOOL, &zero, 4);
			Call(h, CB_CAPTURING);
		}
	}
	return true;
}

static NResult StartScanning(HNObject h, bool oneImage)
{
	Item *item = ItemOf(h);
	if (!item) return NStubErrorNull("hScanner");
	NResult r = CheckDevice(NStubGetObj(h, "Device"), 0, "hScanner", nullptr);
	if (r < 0) return r;
	item->oneImage = oneImage;
	if (!NStubGetI32(h, "Capturing")) SetItemCapturing(h, 1);
	if (!item->ticking)
	{
		item->ticking = true;
		NObjectRef(h);
		AddTicker([h] { return Scan(h); });
	}
	return N_OK;
}

static NResult StopScanning(HNObject h)
{
	if (!ItemOf(h)) return NStubErrorNull("hScanner");
	if (NStubGetI32(h, "Capturing")) SetItemCapturing(h, 0);
	return N_OK;
}

} // namespace ndev

using namespace ndev;

// ---- CameraMan / Camera ----

ND_API NResult CameraManInitialize() { return Initialize(cameraMan); }
ND_API void CameraManUninitialize() { Uninitialize(cameraMan); }
ND_API NResult CameraManGetCameraCount(int32_t *pValue) { return GetCount(cameraMan, pValue); }
ND_API NResult CameraManGetCamera(int32_t index, HNObject *pValue) { return GetItem(cameraMan, index, pValue); }
ND_API NResult CameraManGetCameraFromDevice(HNObject hDevice, HNObject *phCamera) { return GetFromDevice(cameraMan, hDevice, phCamera); }
ND_API NResult CameraManGetDeviceManager(HNObject *ph) { return GetManager(cameraMan, ph); }

ND_API NResult CameraStartCapturing(HNObject hCamera)
{
	NResult r = NCaptureDeviceStartCapturing(hCamera ? NStubGetObj(hCamera, "Device") : nullptr);
	int32_t one = 1;
	return r < 0 ? r : NStubSet(hCamera, "Capturing", NSK_BOOL, &one, 4);
}

ND_API NResult CameraStopCapturing(HNObject hCamera)
{
	NResult r = NCaptureDeviceStopCapturing(hCamera ? NStubGetObj(hCamera, "Device") : nullptr);
	int32_t zero = 0;
	return r < 0 ? r : NStubSet(hCamera, "Capturing", NSK_BOOL, &zero, 4);
}

ND_API NResult CameraGetCurrentFrame(HNObject hCamera, HNObject *phImage) { return NCameraGetFrame(hCamera ? NStubGetObj(hCamera, "Device") : nullptr, phImage); }

ND_API NResult CameraGetVideoFormats(HNObject hCamera, void *videoFormats)
{
	size_t size = 0;
	const void *format = hCamera ? NStubGetBlob(hCamera, "VideoFormat", &size) : nullptr;
	if (!hCamera) return NStubErrorNull("hCamera");
	if (videoFormats && format) memcpy(videoFormats, format, size);
	return format ? 1 : 0;
}

// ---- FPScannerMan / FPScanner ----

ND_API NResult FPScannerManInitialize() { return Initialize(fpScannerMan); }
ND_API NResult FPScannerManInitializeWithModulesN(HNString hModules) { (void)hModules; return Initialize(fpScannerMan); }
ND_API void FPScannerManUninitialize() { Uninitialize(fpScannerMan); }
ND_API NResult FPScannerManGetScannerCount(int32_t *pValue) { return GetCount(fpScannerMan, pValue); }
ND_API NResult FPScannerManGetScanner(int32_t index, HNObject *pValue) { return GetItem(fpScannerMan, index, pValue); }
ND_API NResult FPScannerManGetScannerFromDevice(HNObject hDevice, HNObject *phScanner) { return GetFromDevice(fpScannerMan, hDevice, phScanner); }
ND_API NResult FPScannerManGetDeviceManager(HNObject *ph) { return GetManager(fpScannerMan, ph); }

ND_API NResult FPScannerManGetAvailableModulesN(HNString *phValue)
{
	if (!phValue) return NStubErrorNull("hValue");
	HNObject pm = NStubPluginManagerGet("NDevices", InterfaceVersions);
	std::string modules;
	for (int32_t i = 0, n = NStubListCount(pm, "Plugins"); i < n; i++)
	{
		HNObject p = nullptr;
		NStubListGet(pm, "Plugins", i, NSK_OBJ, &p, 0);
		modules += (modules.empty() ? "" : ";") + std::string(NStubGetStr(p, "Name"));
		NObjectUnref(p);
	}
	*phValue = NStubStringFromUtf8(modules.c_str(), -1);
	return N_OK;
}

ND_API NResult FPScannerManSetScannerAddedCallbackEx(void *pCallback, void *pParam)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	fpScannerMan.addedCb = pCallback;
	fpScannerMan.addedParam = pParam;
	return N_OK;
}

ND_API NResult FPScannerManSetScannerRemovedCallbackEx(void *pCallback, void *pParam)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	fpScannerMan.removedCb = pCallback;
	fpScannerMan.removedParam = pParam;
	return N_OK;
}

ND_API NResult FPScannerSetIsCapturingChangedCallback(HNObject h, void *cb, void *param) { return SetCallback(h, CB_CAPTURING, cb, param); }
ND_API NResult FPScannerSetFingerPlacedCallback(HNObject h, void *cb, void *param) { return SetCallback(h, CB_PLACED, cb, param); }
ND_API NResult FPScannerSetFingerRemovedCallback(HNObject h, void *cb, void *param) { return SetCallback(h, CB_REMOVED, cb, param); }
ND_API NResult FPScannerSetImageScannedCallback(HNObject h, void *cb, void *param) { return SetCallback(h, CB_SCANNED, cb, param); }
ND_API NResult FPScannerStartCapturing(HNObject h) { return StartScanning(h, false); }
ND_API NResult FPScannerStartCapturingForOneImage(HNObject h) { return StartScanning(h, true); }
ND_API NResult FPScannerStopCapturing(HNObject h) { return StopScanning(h); }

// ---- IrisCameraMan / IrisCamera ----

ND_API NResult IrisCameraManInitialize() { return Initialize(irisCameraMan); }
ND_API void IrisCameraManUninitialize() { Uninitialize(irisCameraMan); }
ND_API NResult IrisCameraManGetCameraCount(int32_t *pValue) { return GetCount(irisCameraMan, pValue); }
ND_API NResult IrisCameraManGetCamera(int32_t index, HNObject *pValue) { return GetItem(irisCameraMan, index, pValue); }
ND_API NResult IrisCameraManGetCameraFromDevice(HNObject hDevice, HNObject *phCamera) { return GetFromDevice(irisCameraMan, hDevice, phCamera); }
ND_API NResult IrisCameraManGetDeviceManager(HNObject *ph) { return GetManager(irisCameraMan, ph); }
ND_API NResult IrisCameraSetIrisesAcquiredCallback(HNObject h, void *cb, void *param) { return SetCallback(h, CB_IRISES, cb, param); }
ND_API NResult IrisCameraStartCapturing(HNObject h) { return StartScanning(h, false); }
ND_API NResult IrisCameraStopCapturing(HNObject h) { return StopScanning(h); }

ND_API NResult IrisCameraGetImages(HNObject h, HNObject *phLeftIris, HNObject *phRightIris)
{
	Item *item = ItemOf(h);
	if (!item) return NStubErrorNull("hCamera");
	if (!phLeftIris || !phRightIris) return NStubErrorNull("hLeftIris");
	if (!item->left) return Err(N_E_INVALID_OPERATION, "No irises were acquired yet");
	NObjectRef(item->left);
	NObjectRef(item->right);
	*phLeftIris = item->left;
	*phRightIris = item->right;
	return N_OK;
}
