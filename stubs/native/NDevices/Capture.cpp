/*
 * Stand-in for the product's NDevices library (libNDevices.so): capture by the virtual devices.
 * Cameras give the images of their files in turn (or the images pushed into an NVirtualCameraSource),
 * microphones the sound of their WAV files, biometric devices put the next image into the biometric
 * and raise their preview events; images and sound are read by the NMedia stand-in. Written from
 * the managed callers in Neurotec.Devices.
 */
#include "Devices.h"
#include "../NMedia/Media.h"
#include <chrono>
#include <cstring>
#include <fstream>
#include <iterator>

namespace ndev {

static const uint32_t Grayscale8U = 0x00301001u;
static const int64_t FrameTicks = 1000000; /* 10 frames a second, in 100 ns ticks */

NResult NextFile(Device *d, std::string &file)
{
	std::lock_guard<std::mutex> g(d->m);
	if (d->files.empty()) return Err(N_E_INVALID_OPERATION, "The device has nothing to capture");
	file = d->files[d->next++ % d->files.size()];
	return N_OK;
}

template <typename F> static F Media(const char *name) { return (F)LibrarySymbol("NMedia", name); }

NResult LoadImage(const std::string &file, HNObject *phImage)
{
	auto load = Media<NResult (*)(HNString, HNObject, uint32_t, HNObject *, HNObject *)>("NImageCreateFromFileExN");
	if (!load) return Err(N_E_DLL_NOT_FOUND, "libNMedia.so is not found beside libNDevices.so");
	HNString name = NStubStringFromUtf8(file.c_str(), -1);
	NResult r = load(name, nullptr, 0, nullptr, phImage);
	NStringFree(name);
	return r;
}

static void FreeImage(void *p)
{
	nmedia::Image *img = (nmedia::Image *)p;
	NObjectUnref(img->pixels);
	NObjectUnref(img->info);
	delete img;
}

NResult LoadGrayscaleImage(const std::string &file, HNObject *phImage)
{
	auto convert = Media<NResult (*)(uint32_t, size_t, HNObject, uint32_t, HNObject *)>("NImageCreateFromImageEx2");
	HNObject src = nullptr, gray = nullptr;
	NResult r = LoadImage(file, &src);
	if (r < 0) return r;
	r = convert(Grayscale8U, 0, src, 0, &gray);
	NObjectUnref(src);
	if (r < 0) return r;
	HNObject type = NStubTypeDefine("NGrayscaleImage", "NImage");
	if (NStubTypeIs(NStubObjectType(gray), type))
	{
		*phImage = gray;
		return N_OK;
	}
	// the NMedia stand-in types every image NImage: the same pixels under the NGrayscaleImage type
	nmedia::Image *img = new nmedia::Image(*(nmedia::Image *)NStubObjectGetNative(gray));
	NObjectRef(img->pixels);
	NObjectRef(img->info);
	*phImage = NStubObjectCreate(type);
	NStubObjectSetNative(*phImage, img, FreeImage);
	NObjectUnref(gray);
	return N_OK;
}

NResult LoadSound(const std::string &file, HNObject *phSound)
{
	auto load = Media<NResult (*)(HNString, uint32_t, HNObject *)>("NSoundBufferCreateFromFileN");
	if (!load) return Err(N_E_DLL_NOT_FOUND, "libNMedia.so is not found beside libNDevices.so");
	HNString name = NStubStringFromUtf8(file.c_str(), -1);
	NResult r = load(name, 0, phSound);
	NStringFree(name);
	return r;
}

/* The next frame of a camera: a pushed sample (waiting for one up to the timeout) or the next file. */
static NResult NextFrame(Device *d, int64_t *pTimeStamp, int64_t *pDuration, HNObject *phImage)
{
	if (d->pushedSource)
	{
		std::unique_lock<std::mutex> l(d->m);
		if (!d->cv.wait_for(l, std::chrono::seconds(5), [d] { return !d->pushed.empty(); })) return Err(N_E_TIMEOUT, "No sample was pushed to the virtual camera");
		Pushed p = d->pushed.front();
		d->pushed.pop_front();
		*phImage = p.image;
		if (pTimeStamp) *pTimeStamp = p.start;
		if (pDuration) *pDuration = p.duration;
		return N_OK;
	}
	std::string file;
	NResult r = NextFile(d, file);
	if (r < 0) return r;
	if (pTimeStamp) *pTimeStamp = d->frames * FrameTicks;
	if (pDuration) *pDuration = FrameTicks;
	d->frames++;
	return LoadImage(file, phImage);
}

static NResult SetCapturing(HNObject h, NBool value)
{
	NResult r = CheckDevice(h, 0, "hDevice", nullptr);
	if (r < 0) return r;
	if (NStubGetI32(h, "Capturing") == value) return N_OK;
	NStubSet(h, "Capturing", NSK_BOOL, &value, 4);
	NObjectRef(h);
	Post([h] {
		FireObjectEvent(h, "IsCapturingChanged");
		NObjectUnref(h);
	});
	return N_OK;
}

static NResult GetArray(const std::vector<int32_t> &values, int32_t *value, int32_t length)
{
	if (value) memcpy(value, values.data(), sizeof(int32_t) * std::min<size_t>(values.size(), length > 0 ? length : 0));
	return (NResult)values.size();
}

/* Capture into a biometric object: the next image, previews on the stand-in's thread. */
static NResult CaptureImage(HNObject hDevice, HNObject hBiometric, int32_t *pStatus, HNObject *phImage)
{
	Device *d;
	NResult r = CheckDevice(hDevice, DT_BIOMETRIC, "hDevice", &d);
	if (r < 0) return r;
	RunAndWait([&] {
		std::string file;
		HNObject image = nullptr;
		*pStatus = BS_OK;
		if (NextFile(d, file) < 0)
		{
			*pStatus = BS_TIMEOUT;
			return;
		}
		if ((r = LoadImage(file, &image)) < 0) return;
		HNCallback cbs[32];
		int32_t n = NStubEventGetAll(hDevice, "Preview", cbs, 32);
		for (int32_t i = 0; i < n; i++)
		{
			if (d->kind & DT_SIGNATURE)
				((NResult(*)(HNObject, HNObject, int32_t *, void *))NStubCallbackProc(cbs[i]))(hDevice, image, pStatus, NStubCallbackParam(cbs[i]));
			else
				((NResult(*)(HNObject, HNObject, int32_t *, void *, int32_t, void *))NStubCallbackProc(cbs[i]))(hDevice, image, pStatus, nullptr, 0, NStubCallbackParam(cbs[i]));
			NCallbackFree(cbs[i]);
		}
		if (hBiometric)
		{
			const char *setter = d->kind & DT_FSCANNER ? "NFrictionRidgeSetImage" : d->kind & DT_IRIS ? "NIrisSetImage" : "NSignatureSetImage";
			auto setImage = (NResult(*)(HNObject, HNObject))LibrarySymbol("NBiometrics", setter);
			auto setStatus = (NResult(*)(HNObject, int32_t))LibrarySymbol("NBiometrics", "NBiometricSetStatus");
			if (setImage) setImage(hBiometric, image);
			else NStubSet(hBiometric, "Image", NSK_OBJ, &image, 0);
			if (setStatus) setStatus(hBiometric, *pStatus);
			else NStubSet(hBiometric, "Status", NSK_I32, pStatus, 4);
			n = NStubEventGetAll(hDevice, "CapturePreview", cbs, 32);
			for (int32_t i = 0; i < n; i++)
			{
				((NResult(*)(HNObject, HNObject, void *))NStubCallbackProc(cbs[i]))(hDevice, hBiometric, NStubCallbackParam(cbs[i]));
				NCallbackFree(cbs[i]);
			}
		}
		if (phImage) *phImage = image;
		else NObjectUnref(image);
	});
	return r < 0 ? r : N_OK;
}

static NResult CaptureEx(HNObject hDevice, int32_t *pStatus, void **parhObjects, int32_t *pObjectCount, HNObject *phImage)
{
	if (!phImage || !pStatus) return NStubErrorNull("hImage");
	*phImage = nullptr;
	if (parhObjects) *parhObjects = nullptr;
	if (pObjectCount) *pObjectCount = 0;
	return CaptureImage(hDevice, nullptr, pStatus, phImage);
}

} // namespace ndev

using namespace ndev;

// ---- NCaptureDevice ----

ND_API NResult NCaptureDeviceStartCapturing(HNObject hDevice) { return SetCapturing(hDevice, 1); }
ND_API NResult NCaptureDeviceStopCapturing(HNObject hDevice) { return SetCapturing(hDevice, 0); }

ND_API NResult NCaptureDeviceGetFormats(HNObject hDevice, void **parhFormats, int32_t *pFormatCount)
{
	NResult r = CheckDevice(hDevice, DT_CAPTURE, "hDevice", nullptr);
	if (r < 0) return r;
	if (!parhFormats || !pFormatCount) return NStubErrorNull("arhFormats");
	*parhFormats = nullptr;
	*pFormatCount = 0;
	return N_OK;
}

// ---- NCamera ----

ND_API NResult NCameraGetFrameEx(HNObject hDevice, int64_t *pTimeStamp, int64_t *pDuration, HNObject *phImage)
{
	Device *d;
	NResult r = CheckCapturing(hDevice, DT_CAMERA, &d);
	if (r < 0) return r;
	if (!phImage) return NStubErrorNull("hImage");
	return NextFrame(d, pTimeStamp, pDuration, phImage);
}

ND_API NResult NCameraGetFrame(HNObject hDevice, HNObject *phImage) { return NCameraGetFrameEx(hDevice, nullptr, nullptr, phImage); }

ND_API NResult NCameraGetStillFormats(HNObject hDevice, void **parhFormats, int32_t *pFormatCount) { return NCaptureDeviceGetFormats(hDevice, parhFormats, pFormatCount); }

ND_API NResult NCameraFocus(HNObject hDevice, int32_t *pStatus)
{
	NResult r = CheckDevice(hDevice, DT_CAMERA, "hDevice", nullptr);
	if (r < 0) return r;
	if (pStatus) *pStatus = 1; /* NCameraStatus.Ok */
	return N_OK;
}

ND_API NResult NCameraResetFocus(HNObject hDevice) { return CheckDevice(hDevice, DT_CAMERA, "hDevice", nullptr); }

ND_API NResult NCameraCaptureStill(HNObject hDevice, int32_t *pStatus)
{
	Device *d;
	NResult r = CheckDevice(hDevice, DT_CAMERA, "hDevice", &d);
	if (r < 0) return r;
	if (!pStatus) return NStubErrorNull("status");
	if (d->pushedSource) return Err(N_E_NOT_SUPPORTED, "The virtual camera does not capture stills");
	std::string file;
	if ((r = NextFile(d, file)) < 0) return r;
	std::ifstream in(file, std::ios::binary);
	if (!in) return Err(N_E_FILE_NOT_FOUND, "Can not read '" + file + "'");
	std::vector<char> data((std::istreambuf_iterator<char>(in)), std::istreambuf_iterator<char>());
	HNObject buffer = NStubBufferCreate(data.data(), data.size()), stream = nullptr, id = nullptr, properties = nullptr;
	NMemoryStreamCreateFromBufferN(buffer, 1 /* read */, 0, &stream);
	NObjectUnref(buffer);
	NValueCreateFromInt32((int32_t)d->frames++, 0, &id);
	NPropertyBagCreate(&properties);
	NStubSet(properties, "FileName", NSK_STR, file.c_str(), 0);
	NObjectRef(hDevice);
	Post([=] {
		HNCallback cbs[32];
		int32_t n = NStubEventGetAll(hDevice, "StillCaptured", cbs, 32);
		for (int32_t i = 0; i < n; i++)
		{
			((NResult(*)(HNObject, HNObject, HNObject, HNObject, void *))NStubCallbackProc(cbs[i]))(hDevice, stream, id, properties, NStubCallbackParam(cbs[i]));
			NCallbackFree(cbs[i]);
		}
		NObjectUnref(stream);
		NObjectUnref(id);
		NObjectUnref(properties);
		NObjectUnref(hDevice);
	});
	*pStatus = 1; /* NCameraStatus.Ok */
	return N_OK;
}

// ---- NMicrophone ----

ND_API NResult NMicrophoneGetSoundSampleEx(HNObject hDevice, int64_t *pTimeStamp, int64_t *pDuration, HNObject *phSoundBuffer)
{
	Device *d;
	NResult r = CheckCapturing(hDevice, DT_MICROPHONE, &d);
	if (r < 0) return r;
	if (!phSoundBuffer) return NStubErrorNull("hSoundBuffer");
	std::string file;
	if ((r = NextFile(d, file)) < 0 || (r = LoadSound(file, phSoundBuffer)) < 0) return r;
	if (pTimeStamp) *pTimeStamp = d->frames * FrameTicks;
	if (pDuration) *pDuration = FrameTicks;
	d->frames++;
	return N_OK;
}

ND_API NResult NMicrophoneGetSoundSample(HNObject hDevice, HNObject *phSoundBuffer) { return NMicrophoneGetSoundSampleEx(hDevice, nullptr, nullptr, phSoundBuffer); }

// ---- NBiometricDevice and the scanners ----

ND_API NResult NBiometricDeviceCapture(HNObject hDevice, HNObject hBiometric, int32_t timeoutMilliseconds, int32_t *pStatus)
{
	(void)timeoutMilliseconds;
	Device *d;
	NResult r = CheckDevice(hDevice, DT_BIOMETRIC, "hDevice", &d);
	if (r < 0 || (r = NStubCheckObject(hBiometric, nullptr, "hBiometric")) < 0) return r;
	if (!pStatus) return NStubErrorNull("pStatus");
	const char *expected = d->kind & DT_PALM ? "NPalm" : d->kind & DT_FSCANNER ? "NFinger" : d->kind & DT_IRIS ? "NIris" : "NSignature";
	if (strcmp(NStubTypeName(NStubObjectType(hBiometric)), expected) != 0)
		return NStubErrorParam(N_E_ARGUMENT, "hBiometric", "The device captures %s, not %s", expected, NStubTypeName(NStubObjectType(hBiometric)));
	return CaptureImage(hDevice, hBiometric, pStatus, nullptr);
}

ND_API NResult NBiometricDeviceCancel(HNObject hDevice) { return CheckDevice(hDevice, DT_BIOMETRIC, "hDevice", nullptr); }
ND_API NResult NBiometricDeviceStartSequence(HNObject hDevice) { return CheckDevice(hDevice, DT_BIOMETRIC, "hDevice", nullptr); }
ND_API NResult NBiometricDeviceEndSequence(HNObject hDevice) { return CheckDevice(hDevice, DT_BIOMETRIC, "hDevice", nullptr); }

ND_API NResult NFScannerCapture(HNObject hDevice, int32_t timeoutMilliseconds, HNObject *phImage)
{
	int32_t status;
	(void)timeoutMilliseconds;
	return CaptureEx(hDevice, &status, nullptr, nullptr, phImage);
}

ND_API NResult NFScannerCaptureEx(HNObject hDevice, int32_t impressionType, int32_t position, const int32_t *missingPositions, int32_t missingPositionCount,
	NBool automatic, int32_t timeoutMilliseconds, int32_t *pStatus, void **parhObjects, int32_t *pObjectCount, HNObject *phImage)
{
	return CaptureEx(hDevice, pStatus, parhObjects, pObjectCount, phImage);
}

ND_API NResult NFScannerGetSupportedImpressionTypes(HNObject hDevice, int32_t *value, int32_t valueLength)
{
	NResult r = CheckDevice(hDevice, DT_FSCANNER, "hDevice", nullptr);
	return r < 0 ? r : GetArray({ 0 /* LiveScanPlain */ }, value, valueLength);
}

ND_API NResult NFScannerGetSupportedPositions(HNObject hDevice, int32_t *value, int32_t valueLength)
{
	NResult r = CheckDevice(hDevice, DT_FSCANNER, "hDevice", nullptr);
	return r < 0 ? r : GetArray({ 0 /* Unknown */ }, value, valueLength);
}

ND_API NResult NIrisScannerCapture(HNObject hDevice, int32_t position, int32_t timeoutMilliseconds, HNObject *phImage)
{
	int32_t status;
	return CaptureEx(hDevice, &status, nullptr, nullptr, phImage);
}

ND_API NResult NIrisScannerCaptureEx(HNObject hDevice, int32_t position, const int32_t *missingPositions, int32_t missingPositionCount, NBool automatic,
	int32_t timeoutMilliseconds, int32_t *pStatus, void **parhObjects, int32_t *pObjectCount, HNObject *phImage)
{
	return CaptureEx(hDevice, pStatus, parhObjects, pObjectCount, phImage);
}

ND_API NResult NIrisScannerGetSupportedPositions(HNObject hDevice, int32_t *value, int32_t valueLength)
{
	NResult r = CheckDevice(hDevice, DT_IRIS, "hDevice", nullptr);
	return r < 0 ? r : GetArray({ 1 /* Right */, 2 /* Left */ }, value, valueLength);
}

ND_API NResult NSignatureScannerCapture(HNObject hDevice, int32_t timeoutMilliseconds, HNObject *phImage)
{
	int32_t status;
	return CaptureEx(hDevice, &status, nullptr, nullptr, phImage);
}

ND_API NResult NSignatureScannerCaptureEx(HNObject hDevice, int32_t timeoutMilliseconds, int32_t *pStatus, void **parhObjects, int32_t *pObjectCount,
	HNObject *phImage, void **parhVectors, int32_t *pVectorCount)
{
	if (parhVectors) *parhVectors = nullptr;
	if (pVectorCount) *pVectorCount = 0;
	return CaptureEx(hDevice, pStatus, parhObjects, pObjectCount, phImage);
}

// ---- NVirtualCameraSource: a camera in the manager that gives the images pushed into it ----

static void FreeSource(void *camera)
{
	RemoveDevice((HNObject)camera);
	NObjectUnref((HNObject)camera);
}

ND_API NResult NVirtualCameraSourceConnect(HNObject hDeviceManager, HNObject *phSource)
{
	NResult r = NStubCheckObject(hDeviceManager, NStubTypeDefine("NDeviceManager", "NObject"), "hDeviceManager");
	if (r < 0) return r;
	if (!phSource) return NStubErrorNull("phSource");
	static int32_t count = 0;
	std::string id = "VirtualCamera" + std::to_string(++count);
	Device *d;
	HNObject camera = NewDevice(nullptr, DT_CAPTURE | DT_CAMERA, id.c_str(), ("Virtual camera " + std::to_string(count)).c_str(), {}, &d);
	d->pushedSource = true;
	int32_t one = 1;
	NStubSet(camera, "Disconnectable", NSK_BOOL, &one, 4);
	AddToManagers(camera);
	*phSource = NStubObjectCreate(NStubTypeDefine("NVirtualCameraSource", "NObject"));
	NStubSet(*phSource, "Camera", NSK_OBJ, &camera, 0);
	NStubObjectSetNative(*phSource, camera, FreeSource); /* the camera goes with its source */
	return N_OK;
}

ND_API NResult NVirtualCameraSourcePushSample(HNObject hSource, HNObject hImage, int64_t start, int64_t duration, int32_t *pIndex)
{
	NResult r = NStubCheckObject(hSource, NStubTypeDefine("NVirtualCameraSource", "NObject"), "hSource");
	if (r < 0 || (r = NStubCheckObject(hImage, NStubTypeDefine("NImage", "NObject"), "hImage")) < 0) return r;
	Device *d;
	if ((r = CheckDevice(NStubGetObj(hSource, "Camera"), DT_CAMERA, "hSource", &d)) < 0) return r;
	std::lock_guard<std::mutex> g(d->m);
	NObjectRef(hImage);
	d->pushed.push_back({ hImage, start, duration });
	if (pIndex) *pIndex = d->pushCount;
	d->pushCount++;
	d->cv.notify_all();
	return N_OK;
}

ND_API NResult NVirtualCameraSourcePushFileSample(HNObject hSource, HNString hFileName, int64_t start, int64_t duration, int32_t *pIndex)
{
	if (!hFileName) return NStubErrorNull("hFileName");
	HNObject image = nullptr;
	NResult r = LoadImage(Utf8(hFileName), &image);
	if (r < 0) return r;
	r = NVirtualCameraSourcePushSample(hSource, image, start, duration, pIndex);
	NObjectUnref(image);
	return r;
}
