/*
 * Stand-in for the product's NMedia library (libNMedia.so), written from the managed callers in
 * Neurotec.Media/src: the internal declarations the hand-written NMedia parts share. They sit over
 * the NCore stand-in (NCoreStub.h); every export not written here comes from the generated weak
 * defaults.
 */
#ifndef NMEDIA_STUB_H
#define NMEDIA_STUB_H

#include "NCoreStub.h"
#include <algorithm>
#include <cstring>
#include <string>
#include <vector>

#define NM_API extern "C" NSTUB_EXPORT

/* ---- packed sample format codes (pixel and sound formats share the layout) ----
   bits 0-7 type, 8-11 extra channel, 12-15 channel count, 16-19 channel format (U, S, F),
   20-23 log2 of bits per channel, 24-27 index code (bits per index = 1 << (code - 1)),
   bit 28 separated (one plane per channel). */
namespace nmedia {

enum { PT_GRAYSCALE = 1, PT_RGB = 3, ST_MONO = 1, ST_STEREO = 2 };
enum { EC_NONE = 0, EC_ALPHA = 1, EC_PALPHA = 2 };
enum { CF_UNSIGNED = 0, CF_SIGNED = 1, CF_FLOAT = 2 };
enum { SEPARATED = 0x10000000u };
enum { MT_AUDIO = 1, MT_VIDEO = 2 }; /* NMediaType */

inline int FmtType(uint32_t f) { return (int)(f & 0xFF); }
inline int FmtExtra(uint32_t f) { return (int)((f >> 8) & 0xF); }
inline int FmtChannels(uint32_t f) { return (int)((f >> 12) & 0xF); }
inline int FmtChannelFormat(uint32_t f) { return (int)((f >> 16) & 0xF); }
inline int FmtBitsPerChannel(uint32_t f) { return f ? 1 << ((f >> 20) & 0xF) : 0; }
inline int FmtBitsPerIndex(uint32_t f) { int c = (int)((f >> 24) & 0xF); return c ? 1 << (c - 1) : 0; }
inline bool FmtIndexed(uint32_t f) { return ((f >> 24) & 0xF) != 0; }
inline bool FmtSeparated(uint32_t f) { return (f & SEPARATED) != 0; }
inline int FmtBitsPerSample(uint32_t f) { return FmtChannels(f) * FmtBitsPerChannel(f); }
inline int FmtBitsPerPixel(uint32_t f) { return FmtIndexed(f) ? FmtBitsPerIndex(f) : FmtSeparated(f) ? FmtBitsPerChannel(f) : FmtBitsPerSample(f); }
inline int FmtPlanes(uint32_t f) { return FmtSeparated(f) ? FmtChannels(f) : 1; }
bool PixelFormatValid(uint32_t f);
bool SoundFormatValid(uint32_t f);
size_t RowSize(int bitsPerPixel, uint32_t length, size_t alignment);
HNObject ChannelType(uint32_t f); /* borrowed NType of one channel value */

/* ---- images ---- */
struct Image {
	uint32_t format = 0, width = 0, height = 0;
	size_t stride = 0;
	HNObject pixels = nullptr;     /* NBuffer (own reference); a wrapper shares the caller's */
	size_t offset = 0;             /* first pixel inside pixels */
	float horzResolution = 0, vertResolution = 0;
	NBool aspectRatio = 0;
	std::vector<uint8_t> palette;  /* entries of the non-indexed format (RGB or RGBA 8U) */
	int paletteLength = 0;
	HNObject info = nullptr;       /* NImageInfo read with the image (own reference) */
};
/* A described pixel area that is not necessarily an NImage (caller data). */
struct PixelArea {
	uint32_t format, width, height;
	size_t stride;
	uint8_t *data;
	const uint8_t *palette;        /* RGB or RGBA 8U entries, NULL if none */
	int paletteLength;
};

Image *GetImage(HNObject h);                 /* native state of an NImage (NULL if not one) */
NResult CheckImage(HNObject h, const char *param, Image **ppImage);
NResult NewImage(uint32_t format, uint32_t width, uint32_t height, size_t stride, HNObject *ph, Image **ppImage);
uint8_t *ImageData(Image *img);
PixelArea AreaOf(Image *img);
NResult CopyArea(const PixelArea &src, uint32_t srcLeft, uint32_t srcTop, const PixelArea &dst, uint32_t dstLeft, uint32_t dstTop,
	uint32_t width, uint32_t height, uint32_t flags);
void ReadPixel(const PixelArea &a, const uint8_t *row, uint32_t x, double rgba[4]);
void WritePixel(const PixelArea &a, uint8_t *row, uint32_t x, const double rgba[4]);

/* ---- image codecs (Codecs.cpp) ---- */
NResult LoadImage(const uint8_t *data, size_t size, HNObject hFormat, size_t *pSizeRead, HNObject *phInfo, HNObject *phImage);
NResult SaveImage(HNObject hImage, HNObject hFormat, HNObject hInfo, std::vector<uint8_t> &out);
NResult ReadFile(const char *fileName, std::vector<uint8_t> &data);
NResult WriteFile(const char *fileName, const std::vector<uint8_t> &data);
NResult ReadStream(HNObject hStream, std::vector<uint8_t> &data);
NResult TiffDecode(const uint8_t *p, size_t n, HNObject *ph);           /* LibraryCodecs.cpp */
NResult TiffEncode(HNObject hImage, std::vector<uint8_t> &out);
NResult WebPDecode(const uint8_t *p, size_t n, HNObject *ph);
NResult WebPEncode(HNObject hImage, bool lossless, float quality, std::vector<uint8_t> &out);
NResult Jpeg2KDecode(const uint8_t *p, size_t n, HNObject *ph);
NResult Jpeg2KEncode(HNObject hImage, float ratio, int profile, std::vector<uint8_t> &out);

/* ---- helpers ---- */
inline const char *Utf8(HNString h) { return NStubStringUtf8(h, nullptr); }
NResult OutString(const std::string &s, HNString *ph);
template <class F> NResult WithSample(const void *sample, size_t size, F f) /* f(an NBuffer of the caller's bytes) */
{
	if (!sample && size) return NStubErrorNull("sample");
	HNObject hSample = NStubBufferCreate(sample, size);
	NResult r = f(hSample);
	NObjectUnref(hSample);
	return r;
}

} // namespace nmedia

/* The two exports that list the subtypes of the array `values` (an NAlloc'd copy) and tell whether
   one is among them. */
#define NM_SUBTYPE_EXPORTS(listName, isName, values) \
	NM_API NResult listName(uint32_t **parValues, int32_t *pCount) \
	{ \
		if (!parValues) return NStubErrorNull("arValues"); \
		if (!pCount) return NStubErrorNull("valueCount"); \
		if (!(*parValues = (uint32_t *)NAlloc(sizeof(values)))) return NStubError(N_E_OUT_OF_MEMORY, nullptr); \
		memcpy(*parValues, values, sizeof(values)); \
		*pCount = (int32_t)(sizeof(values) / sizeof(values[0])); \
		return N_OK; \
	} \
	NM_API NResult isName(uint32_t value, NBool *pResult) \
	{ \
		if (!pResult) return NStubErrorNull("result"); \
		*pResult = std::find(std::begin(values), std::end(values), value) != std::end(values); \
		return N_OK; \
	}

#endif
