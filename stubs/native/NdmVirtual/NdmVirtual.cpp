/*
 * Stand-in for the product's NdmVirtual library (libNdmVirtual.so), the virtual devices plugin module
 * of the NDevices plugin manager, written from its managed caller (Neurotec.Devices.Virtual) and the
 * NDevices stand-in. Plugged, it makes a camera, a fingerprint scanner, an iris scanner and a signature
 * scanner from the image files, and a microphone from the WAV files, of the folder that the environment
 * variable NDM_VIRTUAL_DIR names; each device captures its files in turn (sorted by name). Connecting
 * through the plugin (DeviceType, FileName: a file or a folder) adds one more, disconnectable, device.
 */
#include "NCoreStub.h"
#include <algorithm>
#include <cstdlib>
#include <cstring>
#include <dirent.h>
#include <dlfcn.h>
#include <string>
#include <sys/stat.h>
#include <vector>

#define NV_API extern "C" NSTUB_EXPORT

extern "C" HNObject NStubPluginModuleDefine(const char *name, const char *title, const char *version, const char *interfaceType,
	const char *pluginName, uint32_t interfaceVersionRange, int32_t priority);
extern "C" NResult NObjectUnref(HNObject h);

/* NDeviceType flags */
enum { CAMERA = 1 << 0, BIOMETRIC = 1 << 1, FSCANNER = 1 << 2, FINGER = 1 << 3, PALM = 1 << 4, IRIS = 1 << 5, CAPTURE = 1 << 6, MICROPHONE = 1 << 7, SIGNATURE = 1 << 8 };

typedef NResult (*CreateProc)(HNObject, int32_t, const char *, const char *, const char *const *, int32_t, NBool, HNObject *);
typedef NResult (*RemoveProc)(HNObject);

static std::vector<HNObject> devices; /* made when plugged (+1) */

static void *NDevices(const char *name)
{
	Dl_info info;
	std::string dir = ".";
	if (dladdr((void *)&NDevices, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
		dir = std::string(info.dli_fname, strrchr(info.dli_fname, '/'));
	void *lib = dlopen((dir + "/libNDevices.so").c_str(), RTLD_NOW | RTLD_GLOBAL);
	return lib ? dlsym(lib, name) : nullptr;
}

static bool HasExtension(const std::string &f, std::initializer_list<const char *> extensions)
{
	std::string lower = f;
	std::transform(lower.begin(), lower.end(), lower.begin(), ::tolower);
	for (const char *e : extensions)
		if (lower.size() > strlen(e) && lower.compare(lower.size() - strlen(e), strlen(e), e) == 0) return true;
	return false;
}

static bool IsImage(const std::string &f) { return HasExtension(f, { ".png", ".jpg", ".jpeg", ".bmp", ".tif", ".tiff", ".jp2", ".wsq", ".ihead", ".webp" }); }
static bool IsSound(const std::string &f) { return HasExtension(f, { ".wav" }); }

static std::vector<std::string> Files(const std::string &path, bool sound)
{
	std::vector<std::string> files;
	struct stat st;
	if (stat(path.c_str(), &st) != 0) return files;
	if (!S_ISDIR(st.st_mode))
	{
		files.push_back(path);
		return files;
	}
	if (DIR *d = opendir(path.c_str()))
	{
		while (dirent *e = readdir(d))
			if (sound ? IsSound(e->d_name) : IsImage(e->d_name)) files.push_back(path + "/" + e->d_name);
		closedir(d);
	}
	std::sort(files.begin(), files.end());
	return files;
}

static NResult Create(HNObject hPlugin, int32_t kind, const std::string &id, const std::string &name, const std::vector<std::string> &files, NBool disconnectable, HNObject *ph)
{
	CreateProc create = (CreateProc)NDevices("NdmDeviceCreate");
	if (!create) return NStubError(N_E_DLL_NOT_FOUND, "libNDevices.so is not found beside libNdmVirtual.so");
	std::vector<const char *> list;
	for (auto &f : files) list.push_back(f.c_str());
	return create(hPlugin, kind, id.c_str(), name.c_str(), list.data(), (int32_t)list.size(), disconnectable, ph);
}

static const struct { const char *name; int32_t kind; } Kinds[] = {
	{ "Camera", CAPTURE | CAMERA }, { "FingerScanner", BIOMETRIC | FSCANNER | FINGER }, { "IrisScanner", BIOMETRIC | IRIS },
	{ "SignatureScanner", BIOMETRIC | SIGNATURE }, { "Microphone", CAPTURE | MICROPHONE }, { "PalmScanner", BIOMETRIC | FSCANNER | PALM }
};

NV_API NResult NdmVirtualModuleOf(HNObject *phValue)
{
	if (!phValue) return NStubErrorNull("hValue");
	*phValue = NStubPluginModuleDefine("NdmVirtual", "Virtual devices", "1.0.0.0", "NDevices", "NdmVirtual", 0x01000100u, 0);
	return N_OK;
}

/* Called by the NCore stand-in's plugin manager when the plugin is plugged. */
NV_API NResult NdmVirtualPlug(HNObject hPlugin)
{
	int32_t one = 1;
	NStubSet(hPlugin, "ConnectToDeviceSupported", NSK_BOOL, &one, 4);
	if (NStubListCount(hPlugin, "ConnectToDeviceParameters") == 0)
	{
		NStubListInsert(hPlugin, "ConnectToDeviceParameters", -1, NSK_STR, "DeviceType", 0);
		NStubListInsert(hPlugin, "ConnectToDeviceParameters", -1, NSK_STR, "FileName", 0);
	}
	const char *dir = getenv("NDM_VIRTUAL_DIR");
	if (!dir || !*dir) return N_OK;
	std::vector<std::string> images = Files(dir, false), sounds = Files(dir, true);
	for (int i = 0; i < 5; i++)
	{
		const std::vector<std::string> &files = Kinds[i].kind & MICROPHONE ? sounds : images;
		if (files.empty()) continue;
		HNObject h = nullptr;
		NResult r = Create(hPlugin, Kinds[i].kind, std::string("NdmVirtual.") + Kinds[i].name, std::string("Virtual ") + Kinds[i].name, files, 0, &h);
		if (r < 0) return r;
		devices.push_back(h);
	}
	return N_OK;
}

NV_API NResult NdmVirtualUnplug(HNObject hPlugin)
{
	RemoveProc remove = (RemoveProc)NDevices("NdmDeviceRemove");
	for (HNObject h : devices)
	{
		if (remove) remove(h);
		NObjectUnref(h);
	}
	devices.clear();
	return N_OK;
}

/* NDeviceManager.ConnectToDevice through this plugin: DeviceType (Camera, FingerScanner, PalmScanner, IrisScanner,
   SignatureScanner, Microphone) and FileName (a file, or a folder whose files are captured in turn). */
NV_API NResult NdmVirtualConnectToDevice(HNObject hPlugin, HNObject hParameters, HNObject *phDevice)
{
	const char *type = NStubGetStr(hParameters, "DeviceType"), *file = NStubGetStr(hParameters, "FileName");
	if (!type) return NStubErrorParam(N_E_ARGUMENT, "parameters", "DeviceType is missing");
	if (!file) return NStubErrorParam(N_E_ARGUMENT, "parameters", "FileName is missing");
	for (auto &k : Kinds)
		if (strcmp(k.name, type) == 0)
		{
			std::vector<std::string> files = Files(file, (k.kind & MICROPHONE) != 0);
			if (files.empty()) return NStubError(N_E_FILE_NOT_FOUND, "No file to capture is found at '%s'", file);
			return Create(hPlugin, k.kind, std::string(type) + ":" + file, std::string("Virtual ") + type + " (" + file + ")", files, 1, phDevice);
		}
	return NStubErrorParam(N_E_ARGUMENT, "parameters", "DeviceType '%s' is not known", type);
}
