/*
 * Stand-in for the product's NDevices library (libNDevices.so), written from the managed callers in
 * Neurotec.Devices/src: the internal declarations its hand-written parts share. Devices are virtual:
 * a device plugin module (NdmVirtual) creates them through NdmDeviceCreate, their captures come
 * from image and WAV files (read through the NMedia stand-in) or from images pushed by the caller
 * (NVirtualCameraSource). Events run on the stand-in's own thread (Post). Every export not written
 * here is a generated weak default over the NCore store (properties such as "Id", "Available",
 * "Capturing" and the manager's "Device" list are read by those).
 */
#ifndef NDEVICES_STUB_H
#define NDEVICES_STUB_H

#include "NCoreStub.h"
#include <condition_variable>
#include <deque>
#include <functional>
#include <mutex>
#include <string>
#include <vector>

#define ND_API extern "C" NSTUB_EXPORT

/* Exports of the NCore stand-in that its public header leaves out. */
extern "C" {
NResult NObjectRef(HNObject h);
HNObject NStubPluginManagerGet(const char *interfaceType, uint32_t interfaceVersionRange);
NResult NPluginManagerPlugAll(HNObject h);
NResult NMemoryStreamCreateFromBufferN(HNObject hBuffer, int32_t access, NBool exposable, HNObject *ph);
NResult NValueCreateFromInt32(int32_t value, uint32_t attributes, HNObject *ph);
NResult NPropertyBagCreate(HNObject *ph);
}

namespace ndev {

/* NDeviceType flags, NBiometricType and NBiometricStatus values of the managed enums. */
enum {
	DT_CAMERA = 1 << 0, DT_BIOMETRIC = 1 << 1, DT_FSCANNER = 1 << 2, DT_FINGER = 1 << 3, DT_PALM = 1 << 4,
	DT_IRIS = 1 << 5, DT_CAPTURE = 1 << 6, DT_MICROPHONE = 1 << 7, DT_SIGNATURE = 1 << 8, DT_ANY = (int32_t)(1u << 31)
};
enum { BT_FINGER = 0x08, BT_IRIS = 0x10, BT_SIGNATURE = 0x80, BT_PALM = 0x20000 };
enum { BS_OK = 1, BS_TIMEOUT = 3, BS_BAD_OBJECT = 40 };
extern const uint32_t InterfaceVersions; /* the device plugin interface (NPluginManager "NDevices") */

/* A sample pushed into a virtual camera source. */
struct Pushed {
	HNObject image;
	int64_t start, duration;
};

/* Native state of every device object. */
struct Device {
	HNObject self = nullptr;           /* weak */
	int32_t kind = 0;                  /* NDeviceType flags */
	std::vector<std::string> files;    /* captured in turn */
	size_t next = 0;
	int64_t frames = 0;                /* frames given so far (time stamps) */
	bool pushedSource = false;         /* a virtual camera fed by NVirtualCameraSource */
	std::deque<Pushed> pushed;
	int32_t pushCount = 0;
	std::mutex m;
	std::condition_variable cv;
};

Device *GetDevice(HNObject h);
NResult CheckDevice(HNObject h, int32_t kind, const char *param, Device **ppDevice); /* a device of kind, connected */
NResult CheckCapturing(HNObject h, int32_t kind, Device **ppDevice);
HNObject NewDevice(HNObject hPlugin, int32_t kind, const char *id, const char *displayName, const std::vector<std::string> &files, Device **ppDevice);
void AddToManagers(HNObject hDevice);      /* lists the device in every initialized manager whose types match */
void RemoveDevice(HNObject hDevice);       /* disconnected: out of every manager's list */
void LegacyDeviceChanged(HNObject hManager, int32_t action, HNObject hDevice); /* the legacy managers follow their internal managers */

/* The stand-in's own thread: events and capture loops run there. */
void Post(std::function<void()> f);
void RunAndWait(std::function<void()> f); /* on the thread; inline when already there */
void AddTicker(std::function<bool()> tick); /* called every 100 ms on the thread until it returns false */
void FireObjectEvent(HNObject h, const char *event); /* NObjectCallback(h, pParam) subscribers */

/* Captured data (NMedia stand-in, loaded from beside this library). */
NResult NextFile(Device *d, std::string &file);
NResult LoadImage(const std::string &file, HNObject *phImage);
NResult LoadGrayscaleImage(const std::string &file, HNObject *phImage); /* an NGrayscaleImage */
NResult LoadSound(const std::string &file, HNObject *phSound);
void *LibrarySymbol(const char *lib, const char *name); /* export of lib<lib>.so beside this library, or NULL */
NResult Err(NResult code, const std::string &message);
const char *Utf8(HNString h);

} // namespace ndev

#endif
