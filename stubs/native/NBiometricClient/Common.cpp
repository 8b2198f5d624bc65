/*
 * Stand-in for the product's NBiometricClient library (libNBiometricClient.so), written from the
 * managed callers in Neurotec.Biometrics.Client/src: what its parts share - the other stand-ins' exports (found
 * beside this library), devices of the device stand-in, SQLite files, and a plain fingerprint
 * record computed from an image's pixels (not the product's extractor: one minutia a darker 16 x 16
 * cell, at its darkest pixel, so the same image gives the same record and another image another).
 */
#include "Client.h"
#include "../NMedia/Media.h"
#include <algorithm>
#include <cmath>
#include <cstring>
#include <dlfcn.h>

namespace nbc {

static std::string LibraryDir()
{
	Dl_info info;
	if (dladdr((void *)&LibraryDir, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
		return std::string(info.dli_fname, strrchr(info.dli_fname, '/'));
	return ".";
}

void *Symbol(const char *lib, const char *name)
{
	void *h = dlopen((LibraryDir() + "/lib" + lib + ".so").c_str(), RTLD_NOW | RTLD_GLOBAL);
	return h ? dlsym(h, name) : nullptr;
}

NResult Err(NResult code, const std::string &message) { return NStubError(code, "%s", message.c_str()); }

HNObject FindDevice(HNObject hDeviceManager, int32_t kind, int32_t notKind)
{
	for (int32_t i = 0, n = hDeviceManager ? NStubListCount(hDeviceManager, "Device") : 0; i < n; i++)
	{
		HNObject d = nullptr;
		NStubListGet(hDeviceManager, "Device", i, NSK_OBJ, &d, 0);
		int32_t type = d ? NStubGetI32(d, "DeviceType") : 0;
		NObjectUnref(d);
		if ((type & kind) == kind && !(type & notKind)) return d;
	}
	return nullptr;
}

NResult NewDeviceManager(HNObject *phDeviceManager)
{
	auto create = Fn<NResult (*)(HNObject *)>("NDevices", "NDeviceManagerCreateEx");
	auto initialize = Fn<NResult (*)(HNObject)>("NDevices", "NDeviceManagerInitialize");
	if (!create || !initialize) return Err(N_E_DLL_NOT_FOUND, "The device stand-in (libNDevices.so) is not beside libNBiometricClient.so");
	NResult r = create(phDeviceManager);
	if (r >= 0 && (r = initialize(*phDeviceManager)) < 0) NObjectUnref(*phDeviceManager);
	return r;
}

NResult DbError(sqlite3 *db, const char *what) { return Err(N_E_IO, std::string(what) + ": " + sqlite3_errmsg(db)); }

NResult OpenDb(const char *fileName, sqlite3 **ppDb)
{
	if (!fileName || !*fileName) return NStubErrorNull("fileName");
	if (sqlite3_open(fileName, ppDb) == SQLITE_OK) return N_OK;
	NResult r = DbError(*ppDb, fileName);
	sqlite3_close(*ppDb);
	return r;
}

NResult SaveObject(HNObject h, std::string &bytes)
{
	void *data = nullptr;
	size_t size = 0;
	NResult r = NStubObjectSave(h, &data, &size);
	if (r >= 0) bytes.assign((const char *)data, size);
	NFree(data);
	return r;
}

NResult LoadObject(const std::string &bytes, HNObject *ph) { return NStubObjectCreateFromMemory(nullptr, bytes.data(), bytes.size(), 0, nullptr, ph); }

/* 8-bit grayscale copy of an image and its pixels. */
static NResult Gray(HNObject hImage, HNObject *phGray, nmedia::Image **ppImage)
{
	auto convert = Fn<NResult (*)(uint32_t, size_t, HNObject, uint32_t, HNObject *)>("NMedia", "NImageCreateFromImageEx2");
	if (!convert) return Err(N_E_DLL_NOT_FOUND, "The media stand-in (libNMedia.so) is not beside libNBiometricClient.so");
	NResult r = convert(0x00301001u /* Grayscale8U */, 0, hImage, 0, phGray);
	if (r < 0) return r;
	*ppImage = (nmedia::Image *)NStubObjectGetNative(*phGray);
	if (!*ppImage || !(*ppImage)->pixels) return Err(N_E_ARGUMENT, "The image has no pixels");
	return N_OK;
}

static const uint8_t *Pixels(nmedia::Image *img) { return (const uint8_t *)NStubBufferPtr(img->pixels, nullptr) + img->offset; }

NResult RecordFromImage(HNObject hImage, HNObject *phRecord, int32_t *pQuality)
{
	auto create = Fn<NResult (*)(NBool, uint16_t, uint16_t, uint16_t, uint16_t, uint32_t, HNObject *)>("NBiometrics", "NFRecordCreateEx");
	if (!create) return Err(N_E_DLL_NOT_FOUND, "The biometrics stand-in (libNBiometrics.so) is not beside libNBiometricClient.so");
	HNObject gray = nullptr;
	nmedia::Image *img;
	NResult r = Gray(hImage, &gray, &img);
	if (r < 0)
	{
		NObjectUnref(gray);
		return r;
	}
	const uint8_t *p = Pixels(img);
	uint32_t w = img->width, h = img->height;
	double sum = 0, sum2 = 0;
	for (uint32_t y = 0; y < h; y++)
		for (uint32_t x = 0; x < w; x++)
		{
			sum += p[y * img->stride + x];
			sum2 += (double)p[y * img->stride + x] * p[y * img->stride + x];
		}
	double n = (double)w * h, mean = n ? sum / n : 0, deviation = n ? std::sqrt(std::max(0.0, sum2 / n - mean * mean)) : 0;
	*pQuality = (int32_t)std::min(100.0, deviation * 100 / 64);
	uint16_t resolution = (uint16_t)(img->horzResolution > 0 ? img->horzResolution : 500);
	if ((r = create(0, (uint16_t)w, (uint16_t)h, resolution, resolution, 0, phRecord)) < 0)
	{
		NObjectUnref(gray);
		return r;
	}
	uint8_t quality = (uint8_t)*pQuality;
	NStubSet(*phRecord, "Quality", NSK_U8, &quality, 1);
	const uint32_t cell = 16;
	for (uint32_t cy = 0; cy + cell <= h; cy += cell)
		for (uint32_t cx = 0; cx + cell <= w; cx += cell)
		{
			double cellSum = 0, left = 0, top = 0;
			uint32_t darkX = cx, darkY = cy;
			for (uint32_t y = cy; y < cy + cell; y++)
				for (uint32_t x = cx; x < cx + cell; x++)
				{
					uint8_t v = p[y * img->stride + x];
					cellSum += v;
					left += x < cx + cell / 2 ? v : -v;
					top += y < cy + cell / 2 ? v : -v;
					if (v < p[darkY * img->stride + darkX]) darkX = x, darkY = y;
				}
			if (cellSum / (cell * cell) >= mean) continue;
			// NFMinutia as the matcher stand-in reads it: X, Y, Type (End 1, Bifurcation 2), RawAngle, Quality, Curvature, G
			struct { uint16_t x, y; int32_t type; uint8_t rawAngle, quality, curvature, g; } m;
			m.x = (uint16_t)darkX;
			m.y = (uint16_t)darkY;
			m.type = (darkX + darkY) % 2 ? 1 : 2;
			m.rawAngle = (uint8_t)((std::atan2(top, left) + M_PI) * 128 / M_PI);
			m.quality = quality;
			m.curvature = m.g = 0;
			NStubListInsert(*phRecord, "Minutia", -1, NSK_BLOB, &m, sizeof(m));
		}
	NObjectUnref(gray);
	return N_OK;
}

NResult ImageToBytes(HNObject hImage, std::string &bytes)
{
	HNObject gray = nullptr;
	nmedia::Image *img;
	NResult r = Gray(hImage, &gray, &img);
	if (r >= 0)
	{
		uint32_t size[2] = { img->width, img->height };
		bytes.assign((const char *)size, sizeof(size));
		for (uint32_t y = 0; y < img->height; y++) bytes.append((const char *)Pixels(img) + y * img->stride, img->width);
	}
	NObjectUnref(gray);
	return r;
}

NResult ImageFromBytes(const std::string &bytes, HNObject *phImage)
{
	auto create = Fn<NResult (*)(uint32_t, uint32_t, uint32_t, size_t, size_t, HNObject, uint32_t, HNObject *)>("NMedia", "NImageCreateFromDataExN");
	uint32_t size[2];
	if (bytes.size() < sizeof(size)) return Err(N_E_FORMAT, "The stored image is truncated");
	memcpy(size, bytes.data(), sizeof(size));
	if (bytes.size() != sizeof(size) + (size_t)size[0] * size[1]) return Err(N_E_FORMAT, "The stored image is truncated");
	HNObject pixels = NStubBufferCreate(bytes.data() + sizeof(size), bytes.size() - sizeof(size));
	NResult r = create(0x00301001u, size[0], size[1], 0, size[0], pixels, 0, phImage);
	NObjectUnref(pixels);
	return r;
}

} // namespace nbc
