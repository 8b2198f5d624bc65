/*
 * Stand-in for the product's NDevices library (libNDevices.so): the device manager, the device
 * registry that device plugin modules fill (NdmDeviceCreate), connect/disconnect through a plugin,
 * the stand-in's event thread and the library info. Written from the managed callers in Neurotec.Devices.
 */
#include "Devices.h"
#include <algorithm>
#include <chrono>
#include <cstdarg>
#include <cstring>
#include <dlfcn.h>
#include <map>
#include <thread>

namespace ndev {

const uint32_t InterfaceVersions = 0x01000100u; /* 1.0 to 1.0 */

NResult Err(NResult code, const std::string &message) { return NStubError(code, "%s", message.c_str()); }
const char *Utf8(HNString h) { return NStubStringUtf8(h, nullptr); }

static std::string LibraryDir()
{
	Dl_info info;
	if (dladdr((void *)&LibraryDir, &info) && info.dli_fname)
	{
		std::string p = info.dli_fname;
		size_t s = p.find_last_of('/');
		if (s != std::string::npos) return p.substr(0, s);
	}
	return ".";
}

void *LibrarySymbol(const char *lib, const char *name)
{
	void *h = dlopen((LibraryDir() + "/lib" + lib + ".so").c_str(), RTLD_NOW | RTLD_GLOBAL);
	return h ? dlsym(h, name) : nullptr;
}

// ---- the stand-in's own thread ----

/* The thread runs while a device manager lives or work is left. The runtime that hosts the managed callers (Mono)
   waits at shutdown for every native thread that has called into it and fails when one first calls in after its
   cleanup, so the thread also leaves when that runtime shuts down. Nothing joins it. */
static std::mutex qm;
static std::condition_variable qcv;
static std::deque<std::function<void()>> queue;
static std::vector<std::function<bool()>> tickers;
static std::thread::id workerId;
static int liveManagers = 0;

static bool RuntimeShuttingDown()
{
	static auto isShuttingDown = (int (*)())dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down");
	return isShuttingDown && isShuttingDown();
}

static void Worker()
{
	std::unique_lock<std::mutex> l(qm);
	auto nextTick = std::chrono::steady_clock::now() + std::chrono::milliseconds(100);
	while ((liveManagers > 0 || !queue.empty() || !tickers.empty()) && !RuntimeShuttingDown())
	{
		if (!queue.empty())
		{
			auto f = std::move(queue.front());
			queue.pop_front();
			l.unlock();
			f();
			l.lock();
		}
		else if (std::chrono::steady_clock::now() >= nextTick)
		{
			nextTick += std::chrono::milliseconds(100);
			auto all = std::move(tickers);
			tickers.clear();
			l.unlock();
			std::vector<std::function<bool()>> keep;
			for (auto &t : all)
				if (t()) keep.push_back(t);
			l.lock();
			tickers.insert(tickers.begin(), keep.begin(), keep.end());
		}
		else qcv.wait_until(l, nextTick);
	}
	workerId = std::thread::id();
}

static void StartWorker()
{
	if (workerId == std::thread::id())
	{
		std::thread t(Worker);
		workerId = t.get_id();
		t.detach();
	}
}

static void CountManager(int delta)
{
	std::lock_guard<std::mutex> g(qm);
	liveManagers += delta;
}

void Post(std::function<void()> f)
{
	std::lock_guard<std::mutex> g(qm);
	StartWorker();
	queue.push_back(std::move(f));
	qcv.notify_all();
}

void RunAndWait(std::function<void()> f)
{
	bool onWorker;
	{
		std::lock_guard<std::mutex> g(qm);
		onWorker = std::this_thread::get_id() == workerId;
	}
	if (onWorker)
	{
		f();
		return;
	}
	std::mutex m;
	std::condition_variable cv;
	bool done = false;
	Post([&] {
		f();
		std::lock_guard<std::mutex> g(m);
		done = true;
		cv.notify_all();
	});
	std::unique_lock<std::mutex> l(m);
	cv.wait(l, [&] { return done; });
}

void AddTicker(std::function<bool()> tick)
{
	std::lock_guard<std::mutex> g(qm);
	StartWorker();
	tickers.push_back(std::move(tick));
}

void FireObjectEvent(HNObject h, const char *event)
{
	HNCallback cbs[32];
	int32_t n = NStubEventGetAll(h, event, cbs, 32);
	for (int32_t i = 0; i < n; i++)
	{
		((NResult(*)(HNObject, void *))NStubCallbackProc(cbs[i]))(h, NStubCallbackParam(cbs[i]));
		NCallbackFree(cbs[i]);
	}
}

// ---- devices ----

static std::recursive_mutex lock;
static std::vector<HNObject> registry; /* every connected device (+1) */
static std::vector<HNObject> managers; /* live device managers (weak) */

static const char *TypeName(int32_t kind)
{
	if (kind & DT_CAMERA) return "NCamera";
	if (kind & DT_MICROPHONE) return "NMicrophone";
	if (kind & DT_FINGER) return "NFingerScanner";
	if (kind & DT_PALM) return "NPalmScanner";
	if (kind & DT_IRIS) return "NIrisScanner";
	if (kind & DT_SIGNATURE) return "NSignatureScanner";
	return "NDevice";
}

static HNObject DeviceType(int32_t kind)
{
	NStubTypeDefine("NDevice", "NObject");
	NStubTypeDefine("NCaptureDevice", "NDevice");
	NStubTypeDefine("NBiometricDevice", "NDevice");
	NStubTypeDefine("NFScanner", "NBiometricDevice");
	const char *base = kind & (DT_FINGER | DT_PALM) ? "NFScanner" : kind & DT_BIOMETRIC ? "NBiometricDevice" : kind & DT_CAPTURE ? "NCaptureDevice" : "NObject";
	return NStubTypeDefine(TypeName(kind), base);
}

static void FreeDevice(void *p) { delete (Device *)p; }

Device *GetDevice(HNObject h)
{
	return h && NStubTypeIs(NStubObjectType(h), NStubTypeDefine("NDevice", "NObject")) ? (Device *)NStubObjectGetNative(h) : nullptr;
}

NResult CheckDevice(HNObject h, int32_t kind, const char *param, Device **ppDevice)
{
	NResult r = NStubCheckObject(h, nullptr, param);
	if (r < 0) return r;
	Device *d = GetDevice(h);
	if (!d || (kind && !(d->kind & kind))) return NStubErrorParam(N_E_ARGUMENT, param, "%s is not a device of this kind", param);
	if (!NStubGetI32(h, "Available")) return Err(N_E_INVALID_OPERATION, std::string("The device '") + NStubGetStr(h, "Id") + "' is disconnected");
	if (ppDevice) *ppDevice = d;
	return N_OK;
}

NResult CheckCapturing(HNObject h, int32_t kind, Device **ppDevice)
{
	NResult r = CheckDevice(h, kind, "hDevice", ppDevice);
	if (r < 0) return r;
	if (!NStubGetI32(h, "Capturing")) return Err(N_E_INVALID_OPERATION, "The device is not capturing");
	return N_OK;
}

HNObject NewDevice(HNObject hPlugin, int32_t kind, const char *id, const char *displayName, const std::vector<std::string> &files, Device **ppDevice)
{
	HNObject h = NStubObjectCreate(DeviceType(kind));
	Device *d = new Device();
	d->self = h;
	d->kind = kind;
	d->files = files;
	NStubObjectSetNative(h, d, FreeDevice);
	int32_t one = 1, biometric = kind & DT_PALM ? BT_PALM : kind & DT_FSCANNER ? BT_FINGER : kind & DT_IRIS ? BT_IRIS : kind & DT_SIGNATURE ? BT_SIGNATURE : 0;
	int32_t mediaType = kind & DT_CAMERA ? 2 /* Video */ : kind & DT_MICROPHONE ? 1 /* Audio */ : 0;
	NStubSet(h, "Id", NSK_STR, id, 0);
	NStubSet(h, "DisplayName", NSK_STR, displayName, 0);
	NStubSet(h, "Make", NSK_STR, "Virtual", 0);
	NStubSet(h, "Model", NSK_STR, TypeName(kind) + 1, 0);
	NStubSet(h, "SerialNumber", NSK_STR, id, 0);
	NStubSet(h, "DeviceType", NSK_I32, &kind, 4);
	NStubSet(h, "Available", NSK_BOOL, &one, 4);
	if (hPlugin) NStubSet(h, "Plugin", NSK_OBJ, &hPlugin, 0);
	if (biometric) NStubSet(h, "BiometricType", NSK_I32, &biometric, 4);
	if (mediaType) NStubSet(h, "MediaType", NSK_I32, &mediaType, 4);
	if ((kind & DT_CAMERA) && !files.empty()) NStubSet(h, "StillCaptureSupported", NSK_BOOL, &one, 4);
	if (kind & DT_CAMERA) NStubSet(h, "FocusSupported", NSK_BOOL, &one, 4);
	{
		std::lock_guard<std::recursive_mutex> g(lock);
		NObjectRef(h);
		registry.push_back(h);
	}
	if (ppDevice) *ppDevice = d;
	return h;
}

static bool Matches(HNObject mgr, int32_t kind)
{
	int32_t types = NStubGetI32(mgr, "DeviceTypes");
	return (types & DT_ANY) || (types & kind);
}

/* Collection changed (NCollectionChangedAction Add 0, Remove 1) to the manager's subscribers, on the thread. */
static void FireChanged(HNObject mgr, int32_t action, int32_t index, HNObject hDevice)
{
	NObjectRef(mgr);
	NObjectRef(hDevice);
	Post([=] {
		typedef NResult (*ChangedProc)(HNObject, int32_t, int32_t, void *, int32_t, int32_t, void *, int32_t, void *);
		HNObject one = hDevice;
		LegacyDeviceChanged(mgr, action, hDevice);
		HNCallback cbs[32];
		int32_t n = NStubEventGetAll(mgr, "DevicesCollectionChanged", cbs, 32);
		for (int32_t i = 0; i < n; i++)
		{
			((ChangedProc)NStubCallbackProc(cbs[i]))(mgr, action, action == 0 ? index : -1, action == 0 ? &one : nullptr, action == 0,
				action == 1 ? index : -1, action == 1 ? &one : nullptr, action == 1, NStubCallbackParam(cbs[i]));
			NCallbackFree(cbs[i]);
		}
		NObjectUnref(hDevice);
		NObjectUnref(mgr);
	});
}

static void AddToManager(HNObject mgr, HNObject hDevice)
{
	Device *d = GetDevice(hDevice);
	if (!NStubGetI32(mgr, "Initialized") || !Matches(mgr, d->kind) || NStubListIndexOf(mgr, "Device", NSK_OBJ, &hDevice, 0) >= 0) return;
	int32_t index = NStubListInsert(mgr, "Device", -1, NSK_OBJ, &hDevice, 0);
	FireChanged(mgr, 0, index, hDevice);
}

void AddToManagers(HNObject hDevice)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	for (HNObject mgr : managers) AddToManager(mgr, hDevice);
}

void RemoveDevice(HNObject hDevice)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	int32_t zero = 0;
	NStubSet(hDevice, "Available", NSK_BOOL, &zero, 4);
	for (HNObject mgr : managers)
	{
		int32_t index = NStubListIndexOf(mgr, "Device", NSK_OBJ, &hDevice, 0);
		if (index < 0) continue;
		NStubListRemoveAt(mgr, "Device", index);
		FireChanged(mgr, 1, index, hDevice);
	}
	auto it = std::find(registry.begin(), registry.end(), hDevice);
	if (it != registry.end())
	{
		registry.erase(it);
		NObjectUnref(hDevice);
	}
}

static HNObject PluginManager() { return NStubPluginManagerGet("NDevices", InterfaceVersions); }

} // namespace ndev

using namespace ndev;

// ---- the interface of device plugin modules (NdmVirtual finds these beside it) ----

ND_API NResult NdmDeviceCreate(HNObject hPlugin, int32_t deviceType, const char *id, const char *displayName, const char *const *files, int32_t fileCount,
	NBool disconnectable, HNObject *phDevice)
{
	if (!id) return NStubErrorNull("id");
	std::vector<std::string> list(files, files + (fileCount > 0 ? fileCount : 0));
	HNObject h = NewDevice(hPlugin, deviceType, id, displayName ? displayName : id, list, nullptr);
	NStubSet(h, "Disconnectable", NSK_BOOL, &disconnectable, 4);
	AddToManagers(h);
	if (phDevice) *phDevice = h;
	else NObjectUnref(h);
	return N_OK;
}

ND_API NResult NdmDeviceRemove(HNObject hDevice)
{
	if (!GetDevice(hDevice)) return NStubErrorNull("hDevice");
	RemoveDevice(hDevice);
	return N_OK;
}

// ---- NDeviceManager ----

static void ForgetManager(void *p)
{
	std::lock_guard<std::recursive_mutex> g(lock);
	managers.erase(std::remove(managers.begin(), managers.end(), (HNObject)p), managers.end());
	CountManager(-1);
}

ND_API NResult NDeviceManagerCreateEx(HNObject *phDeviceManager)
{
	if (!phDeviceManager) return NStubErrorNull("hDeviceManager");
	HNObject h = NStubObjectCreate(NStubTypeDefine("NDeviceManager", "NObject"));
	int32_t any = DT_ANY, one = 1;
	NStubSet(h, "DeviceTypes", NSK_I32, &any, 4);
	NStubSet(h, "AutoPlug", NSK_BOOL, &one, 4);
	NStubObjectSetNative(h, h, ForgetManager);
	std::lock_guard<std::recursive_mutex> g(lock);
	managers.push_back(h);
	CountManager(1);
	*phDeviceManager = h;
	return N_OK;
}

ND_API NResult NDeviceManagerInitialize(HNObject hDeviceManager)
{
	NResult r = NStubCheckObject(hDeviceManager, NStubTypeDefine("NDeviceManager", "NObject"), "hDeviceManager");
	if (r < 0) return r;
	if (NStubGetI32(hDeviceManager, "Initialized")) return Err(N_E_INVALID_OPERATION, "The device manager is already initialized");
	int32_t one = 1;
	NStubSet(hDeviceManager, "Initialized", NSK_BOOL, &one, 4);
	std::lock_guard<std::recursive_mutex> g(lock);
	// plugging a plugin (AutoPlug) lists its devices in every initialized manager, this one included
	if (NStubGetI32(hDeviceManager, "AutoPlug")) NPluginManagerPlugAll(PluginManager());
	for (HNObject d : registry) AddToManager(hDeviceManager, d);
	return N_OK;
}

/* Subscribed under the name FireChanged calls, not left to the generated default's naming. */
ND_API NResult NDeviceManagerAddDevicesCollectionChanged(HNObject hDeviceManager, HNCallback hCallback) { return NStubEventAdd(hDeviceManager, "DevicesCollectionChanged", hCallback); }
ND_API NResult NDeviceManagerRemoveDevicesCollectionChanged(HNObject hDeviceManager, HNCallback hCallback) { return NStubEventRemove(hDeviceManager, "DevicesCollectionChanged", hCallback); }

ND_API NResult NDeviceManagerGetPluginManager(HNObject *phValue)
{
	if (!phValue) return NStubErrorNull("hValue");
	*phValue = PluginManager();
	return N_OK;
}

ND_API NResult NDeviceManagerGetDeviceByIdN(HNObject hDeviceManager, HNString hId, HNObject *phValue)
{
	NResult r = NStubCheckObject(hDeviceManager, nullptr, "hDeviceManager");
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("hValue");
	const char *id = Utf8(hId);
	*phValue = nullptr;
	for (int32_t i = 0, n = NStubListCount(hDeviceManager, "Device"); i < n && id; i++)
	{
		HNObject d = nullptr;
		NStubListGet(hDeviceManager, "Device", i, NSK_OBJ, &d, 0);
		const char *did = NStubGetStr(d, "Id");
		if (did && strcmp(did, id) == 0)
		{
			*phValue = d;
			return N_OK;
		}
		NObjectUnref(d);
	}
	return N_OK;
}

typedef NResult (*ConnectProc)(HNObject hPlugin, HNObject hParameters, HNObject *phDevice);

ND_API NResult NDeviceManagerConnectToDevice(HNObject hDeviceManager, HNObject hPlugin, HNObject hParameters, HNObject *phDevice)
{
	NResult r = NStubCheckObject(hDeviceManager, NStubTypeDefine("NDeviceManager", "NObject"), "hDeviceManager");
	if (r < 0 || (r = NStubCheckObject(hPlugin, NStubTypeFind("NPlugin"), "hPlugin")) < 0 || (r = NStubCheckObject(hParameters, nullptr, "hParameters")) < 0) return r;
	if (!phDevice) return NStubErrorNull("hDevice");
	if (!NStubGetI32(hDeviceManager, "Initialized")) return Err(N_E_INVALID_OPERATION, "The device manager is not initialized");
	const char *name = NStubGetStr(hPlugin, "Name");
	ConnectProc connect = name ? (ConnectProc)LibrarySymbol(name, (std::string(name) + "ConnectToDevice").c_str()) : nullptr;
	if (!connect || !NStubGetI32(hPlugin, "ConnectToDeviceSupported")) return Err(N_E_NOT_SUPPORTED, std::string("Plugin '") + (name ? name : "") + "' does not support connecting to a device");
	if (NStubGetI32(hPlugin, "State") != 128 /* Plugged */) return Err(N_E_INVALID_OPERATION, std::string("Plugin '") + name + "' is not plugged");
	return connect(hPlugin, hParameters, phDevice);
}

ND_API NResult NDeviceManagerConnectToDeviceWithStringN(HNObject hDeviceManager, HNString hPlugin, HNString hParameters, HNObject *phDevice)
{
	const char *name = Utf8(hPlugin);
	if (!name) return NStubErrorNull("hPlugin");
	HNObject pm = PluginManager(), plugin = nullptr;
	for (int32_t i = 0, n = NStubListCount(pm, "Plugins"); i < n && !plugin; i++)
	{
		HNObject p = nullptr;
		NStubListGet(pm, "Plugins", i, NSK_OBJ, &p, 0);
		const char *pn = NStubGetStr(p, "Name");
		if (pn && strcmp(pn, name) == 0) plugin = p;
		else NObjectUnref(p);
	}
	if (!plugin) return NStubErrorParam(N_E_ARGUMENT, "hPlugin", "Plugin '%s' is not found", name);
	// "Name=value;Name=value" into a property bag
	HNObject bag = nullptr;
	NPropertyBagCreate(&bag);
	std::string s = Utf8(hParameters) ? Utf8(hParameters) : "";
	for (size_t start = 0; start < s.size();)
	{
		size_t end = s.find(';', start);
		if (end == std::string::npos) end = s.size();
		std::string item = s.substr(start, end - start);
		size_t eq = item.find('=');
		if (eq != std::string::npos) NStubSet(bag, item.substr(0, eq).c_str(), NSK_STR, item.substr(eq + 1).c_str(), 0);
		start = end + 1;
	}
	NResult r = NDeviceManagerConnectToDevice(hDeviceManager, plugin, bag, phDevice);
	NObjectUnref(bag);
	NObjectUnref(plugin);
	return r;
}

ND_API NResult NDeviceManagerDisconnectFromDevice(HNObject hDeviceManager, HNObject hDevice)
{
	NResult r = NStubCheckObject(hDeviceManager, NStubTypeDefine("NDeviceManager", "NObject"), "hDeviceManager");
	if (r < 0 || (r = CheckDevice(hDevice, 0, "hDevice", nullptr)) < 0) return r;
	if (!NStubGetI32(hDevice, "Disconnectable")) return Err(N_E_INVALID_OPERATION, std::string("The device '") + NStubGetStr(hDevice, "Id") + "' is not disconnectable");
	RemoveDevice(hDevice);
	return N_OK;
}

ND_API NResult NDeviceManagerGetConnectToDeviceParameters(HNObject hPlugin, void **parhParameters, int32_t *pParameterCount)
{
	NResult r = NStubCheckObject(hPlugin, NStubTypeFind("NPlugin"), "hPlugin");
	if (r < 0) return r;
	if (!parhParameters || !pParameterCount) return NStubErrorNull("arhParameters");
	int32_t n = NStubListCount(hPlugin, "ConnectToDeviceParameters");
	HNObject *ar = (HNObject *)NCAlloc(sizeof(HNObject) * (n > 0 ? n : 1));
	for (int32_t i = 0; i < n; i++)
	{
		const char *name = nullptr;
		NStubListGet(hPlugin, "ConnectToDeviceParameters", i, NSK_STR, &name, 0);
		ar[i] = NStubObjectCreate(NStubTypeDefine("NParameterDescriptor", "NDescriptor"));
		NStubSet(ar[i], "Name", NSK_STR, name, 0);
	}
	*parhParameters = ar;
	*pParameterCount = n;
	return N_OK;
}

// ---- library info (NLibraryInfo: CharSet.Auto strings, one byte a char under Mono) ----

ND_API NResult NDevicesGetInfo(void *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	struct { char title[128], product[128], company[64], copyright[192]; int32_t major, minor, build, revision; char activated[256]; } info = {};
	strcpy(info.title, "NDevices stand-in");
	strcpy(info.product, "Virtual devices");
	strcpy(info.company, "Stand-in");
	strcpy(info.copyright, "Stand-in library, no copyright claimed");
	info.major = 1;
	memcpy(pValue, &info, sizeof(info));
	return N_OK;
}
