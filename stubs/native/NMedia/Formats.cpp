/*
 * Stand-in for the product's NMedia library: the packed sample, pixel and sound format codes
 * (decoding, building, validity, names, row and block sizes), the validity tests of the media
 * enums and the text of NRgb, computed from the code layout documented in Media.h.
 */
#include "Media.h"
#include <cstdio>

using namespace nmedia;

namespace nmedia {

static int Log2(int v)
{
	int n = 0;
	while ((1 << n) < v) n++;
	return (1 << n) == v ? n : -1;
}

/* Common rules of both kinds: channel format, bit depth, and float only at 32 or 64 bits. */
static bool ChannelsValid(uint32_t f)
{
	int cf = FmtChannelFormat(f), bits = FmtBitsPerChannel(f);
	if (cf > CF_FLOAT || ((f >> 20) & 0xF) > 6) return false;
	if (cf == CF_FLOAT && bits != 32 && bits != 64) return false;
	return (f & 0xE0000000u) == 0;
}

bool PixelFormatValid(uint32_t f)
{
	int type = FmtType(f), extra = FmtExtra(f), bits = FmtBitsPerChannel(f);
	if (type != PT_GRAYSCALE && type != PT_RGB) return false;
	if (extra > EC_PALPHA || FmtChannels(f) != (type == PT_RGB ? 3 : 1) + (extra ? 1 : 0)) return false;
	if (!ChannelsValid(f)) return false;
	if (bits < 8 && (type != PT_GRAYSCALE || extra || FmtChannelFormat(f) != CF_UNSIGNED)) return false;
	if (FmtIndexed(f))
	{
		if (((f >> 24) & 0xF) > 4 || type != PT_RGB || bits != 8 || FmtChannelFormat(f) != CF_UNSIGNED || FmtSeparated(f)) return false;
	}
	return true;
}

bool SoundFormatValid(uint32_t f)
{
	int type = FmtType(f);
	if (type != ST_MONO && type != ST_STEREO) return false;
	if (FmtExtra(f) || FmtChannels(f) != type || FmtIndexed(f) || FmtBitsPerChannel(f) < 8) return false;
	return ChannelsValid(f);
}

size_t RowSize(int bitsPerPixel, uint32_t length, size_t alignment)
{
	size_t size = ((size_t)bitsPerPixel * length + 7) / 8;
	if (alignment > 1) size = (size + alignment - 1) / alignment * alignment;
	return size;
}

HNObject ChannelType(uint32_t f)
{
	int bits = FmtBitsPerChannel(f), cf = FmtChannelFormat(f);
	const char *name;
	if (cf == CF_FLOAT) name = bits == 64 ? "NDouble" : "NSingle";
	else if (bits <= 8) name = cf == CF_SIGNED ? "NInt8" : "NUInt8";
	else if (bits == 16) name = cf == CF_SIGNED ? "NInt16" : "NUInt16";
	else if (bits == 32) name = cf == CF_SIGNED ? "NInt32" : "NUInt32";
	else name = cf == CF_SIGNED ? "NInt64" : "NUInt64";
	return NStubTypeDefine(name, nullptr);
}

NResult OutString(const std::string &s, HNString *ph)
{
	if (!ph) return NStubErrorNull("pValue");
	*ph = NStubStringFromUtf8(s.c_str(), (ptrdiff_t)s.size());
	return N_OK;
}

/* The names of the managed constants: Grayscale8U, RgbPA16S, Rgb8UIndexed4, Stereo32F... */
static std::string FormatName(uint32_t f, bool sound)
{
	if (f == 0) return "Undefined";
	std::string s = sound ? (FmtType(f) == ST_STEREO ? "Stereo" : FmtType(f) == ST_MONO ? "Mono" : "Unknown")
		: (FmtType(f) == PT_RGB ? "Rgb" : FmtType(f) == PT_GRAYSCALE ? "Grayscale" : "Unknown");
	if (FmtExtra(f) == EC_ALPHA) s += "A";
	else if (FmtExtra(f) == EC_PALPHA) s += "PA";
	s += std::to_string(FmtBitsPerChannel(f));
	s += FmtChannelFormat(f) == CF_FLOAT ? "F" : FmtChannelFormat(f) == CF_SIGNED ? "S" : "U";
	if (FmtIndexed(f)) s += "Indexed" + std::to_string(FmtBitsPerIndex(f));
	if (FmtSeparated(f)) s += "Separated";
	return s;
}

static NResult Compose(int type, int extra, int channels, int channelFormat, int bitsPerChannel, int bitsPerIndex, bool separated, uint32_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	int log = Log2(bitsPerChannel);
	if (log < 0 || log > 6) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "bitsPerChannel", "bitsPerChannel %d is not a power of two up to 64", bitsPerChannel);
	int index = 0;
	if (bitsPerIndex)
	{
		index = Log2(bitsPerIndex) + 1;
		if (index <= 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "bitsPerIndex", "bitsPerIndex %d is not a power of two", bitsPerIndex);
	}
	if (type < 0 || type > 0xFF || extra < 0 || extra > 0xF || channels < 0 || channels > 0xF || channelFormat < 0 || channelFormat > 0xF)
		return NStubError(N_E_ARGUMENT, "Invalid format parts");
	*pValue = (uint32_t)type | (uint32_t)extra << 8 | (uint32_t)channels << 12 | (uint32_t)channelFormat << 16 | (uint32_t)log << 20 | (uint32_t)index << 24 | (separated ? SEPARATED : 0);
	return N_OK;
}

} // namespace nmedia

/* ---- NSampleFormat ---- */
NM_API int32_t NSampleFormatGetExtraChannel(uint32_t f) { return FmtExtra(f); }
NM_API int32_t NSampleFormatGetChannelCount(uint32_t f) { return FmtChannels(f); }
NM_API int32_t NSampleFormatGetChannelFormat(uint32_t f) { return FmtChannelFormat(f); }
NM_API int32_t NSampleFormatGetBitsPerChannel(uint32_t f) { return FmtBitsPerChannel(f); }
NM_API NBool NSampleFormatIsIndexed(uint32_t f) { return FmtIndexed(f); }
NM_API int32_t NSampleFormatGetBitsPerIndex(uint32_t f) { return FmtBitsPerIndex(f); }
NM_API int32_t NSampleFormatGetMaxPaletteLength(uint32_t f) { return FmtIndexed(f) ? 1 << FmtBitsPerIndex(f) : 0; }
NM_API NBool NSampleFormatIsSeparated(uint32_t f) { return FmtSeparated(f); }
NM_API int32_t NSampleFormatGetPlaneCount(uint32_t f) { return FmtPlanes(f); }
NM_API int32_t NSampleFormatGetBitsPerValue(uint32_t f) { return FmtBitsPerPixel(f); }
NM_API int32_t NSampleFormatGetBitsPerSample(uint32_t f) { return FmtBitsPerSample(f); }
NM_API int32_t NSampleFormatGetBitsPerPaletteEntry(uint32_t f) { return FmtIndexed(f) ? FmtBitsPerSample(f) : 0; }
NM_API size_t NSampleFormatGetBytesPerChannel(uint32_t f) { return (FmtBitsPerChannel(f) + 7) / 8; }
NM_API size_t NSampleFormatGetBytesPerValue(uint32_t f) { return (FmtBitsPerPixel(f) + 7) / 8; }
NM_API size_t NSampleFormatGetBytesPerSample(uint32_t f) { return (FmtBitsPerSample(f) + 7) / 8; }
NM_API size_t NSampleFormatGetBytesPerPaletteEntry(uint32_t f) { return FmtIndexed(f) ? (FmtBitsPerSample(f) + 7) / 8 : 0; }
NM_API NResult NSampleFormatGetChannelType(uint32_t f, HNObject *phValue)
{
	if (!phValue) return NStubErrorNull("phValue");
	*phValue = ChannelType(f);
	return N_OK;
}
NM_API NBool NExtraChannelIsValid(int32_t v) { return v >= EC_NONE && v <= EC_PALPHA; }
NM_API NBool NChannelFormatIsValid(int32_t v) { return v >= CF_UNSIGNED && v <= CF_FLOAT; }

/* ---- NPixelFormat ---- */
NM_API NBool NPixelTypeIsValid(int32_t v) { return v == 0 || v == PT_GRAYSCALE || v == PT_RGB; }
NM_API NBool NPixelTypeCanBeIndexed(int32_t v) { return v == PT_RGB; }
NM_API NBool NPixelFormatIsValid(uint32_t f) { return PixelFormatValid(f); }
NM_API int32_t NPixelFormatGetPixelType(uint32_t f) { return FmtType(f); }
NM_API int32_t NPixelFormatGetBitsPerPixel(uint32_t f) { return FmtBitsPerPixel(f); }
NM_API size_t NPixelFormatGetBytesPerPixel(uint32_t f) { return (FmtBitsPerPixel(f) + 7) / 8; }

NM_API NResult NPixelFormatCalcRowSize(int32_t bitsPerPixel, uint32_t length, size_t alignment, size_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	if (bitsPerPixel <= 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "bitsPerPixel", "bitsPerPixel is not positive");
	*pValue = RowSize(bitsPerPixel, length, alignment);
	return N_OK;
}

NM_API NResult NPixelFormatGetRowSize(uint32_t f, uint32_t length, size_t alignment, size_t *pValue)
{
	if (!PixelFormatValid(f)) return NStubErrorParam(N_E_ARGUMENT, "pixelFormat", "Invalid pixel format 0x%08X", f);
	return NPixelFormatCalcRowSize(FmtBitsPerPixel(f), length, alignment, pValue);
}

NM_API NResult NPixelFormatGetPaletteSize(uint32_t f, int32_t length, size_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	if (length < 0 || length > (FmtIndexed(f) ? 1 << FmtBitsPerIndex(f) : 0))
		return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "length", "Palette length %d is out of range", length);
	*pValue = (size_t)length * ((FmtBitsPerSample(f) + 7) / 8);
	return N_OK;
}

NM_API NResult NPixelFormatCreate(int32_t pixelType, int32_t extraChannel, int32_t channelCount, int32_t channelFormat, int32_t bitsPerChannel,
	int32_t bitsPerIndex, NBool isSeparated, uint32_t *pValue)
{
	NResult r = Compose(pixelType, extraChannel, channelCount, channelFormat, bitsPerChannel, bitsPerIndex, isSeparated != 0, pValue);
	if (r < 0) return r;
	if (!PixelFormatValid(*pValue)) return NStubError(N_E_ARGUMENT, "The parts do not form a valid pixel format");
	return N_OK;
}

static NResult Transformed(uint32_t f, uint32_t value, uint32_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	if (!PixelFormatValid(f)) return NStubErrorParam(N_E_ARGUMENT, "pixelFormat", "Invalid pixel format 0x%08X", f);
	if (!PixelFormatValid(value)) return NStubError(N_E_ARGUMENT, "Pixel format %s has no such variant", FormatName(f, false).c_str());
	*pValue = value;
	return N_OK;
}

NM_API NResult NPixelFormatGetIndexed(uint32_t f, int32_t bitsPerIndex, uint32_t *pValue)
{
	int code = Log2(bitsPerIndex) + 1;
	if (code <= 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "bitsPerIndex", "bitsPerIndex %d is not a power of two", bitsPerIndex);
	return Transformed(f, (f & ~0x0F000000u) | (uint32_t)code << 24, pValue);
}
NM_API NResult NPixelFormatGetNonIndexed(uint32_t f, uint32_t *pValue) { return Transformed(f, f & ~0x0F000000u, pValue); }
NM_API NResult NPixelFormatGetSeparated(uint32_t f, uint32_t *pValue) { return Transformed(f, f | SEPARATED, pValue); }
NM_API NResult NPixelFormatGetNonSeparated(uint32_t f, uint32_t *pValue) { return Transformed(f, f & ~SEPARATED, pValue); }
NM_API NResult NPixelFormatGetWithExtraChannel(uint32_t f, int32_t extraChannel, uint32_t *pValue)
{
	if (extraChannel < EC_NONE || extraChannel > EC_PALPHA) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "extraChannel", "Invalid extra channel %d", extraChannel);
	int channels = (FmtType(f) == PT_RGB ? 3 : 1) + (extraChannel ? 1 : 0);
	return Transformed(f, (f & ~0xFF00u) | (uint32_t)extraChannel << 8 | (uint32_t)channels << 12, pValue);
}

NM_API NResult NPixelFormatToStringN(uint32_t f, HNString hFormat, HNString *phValue)
{
	(void)hFormat;
	return OutString(FormatName(f, false), phValue);
}

/* ---- NRgb ---- */
extern "C" NResult NTypeValueToStringN(HNObject hType, const void *pValue, size_t valueSize, HNString hFormat, HNString *phValue);

/* "(red, green, blue)", each byte in the format NCore gives a byte value ("X2" gives hex digits). */
NM_API NResult NRgbToStringN(const uint8_t *pValue, HNString hFormat, HNString *phValue)
{
	if (!pValue) return NStubErrorNull("value");
	std::string s = "(";
	for (int c = 0; c < 3; c++)
	{
		HNString hText = nullptr;
		NResult r = NTypeValueToStringN(NStubTypeDefine("NUInt8", nullptr), pValue + c, 1, hFormat, &hText);
		if (r < 0) return r;
		s += std::string(c ? ", " : "") + Utf8(hText);
		NStringFree(hText);
	}
	return OutString(s + ")", phValue);
}

/* ---- NSoundFormat ---- */
NM_API NBool NSoundTypeIsValid(int32_t v) { return v >= 0 && v <= ST_STEREO; }
NM_API NBool NSoundFormatIsValid(uint32_t f) { return SoundFormatValid(f); }
NM_API int32_t NSoundFormatGetSoundType(uint32_t f) { return FmtType(f); }

NM_API NResult NSoundFormatCreate(int32_t soundType, int32_t channelCount, int32_t channelFormat, int32_t bitsPerChannel, uint32_t *pValue)
{
	NResult r = Compose(soundType, EC_NONE, channelCount, channelFormat, bitsPerChannel, 0, false, pValue);
	if (r < 0) return r;
	if (!SoundFormatValid(*pValue)) return NStubError(N_E_ARGUMENT, "The parts do not form a valid sound format");
	return N_OK;
}

NM_API NResult NSoundFormatCalcBlockSize(int32_t bitsPerSample, int32_t length, size_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	if (bitsPerSample <= 0 || length < 0) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "bitsPerSample or length is out of range");
	*pValue = ((size_t)bitsPerSample * (size_t)length + 7) / 8;
	return N_OK;
}

NM_API NResult NSoundFormatGetBlockSize(uint32_t f, int32_t length, size_t *pValue)
{
	if (!SoundFormatValid(f)) return NStubErrorParam(N_E_ARGUMENT, "soundFormat", "Invalid sound format 0x%08X", f);
	return NSoundFormatCalcBlockSize(FmtBitsPerSample(f), length, pValue);
}

NM_API NResult NSoundFormatToStringN(uint32_t f, HNString hFormat, HNString *phValue)
{
	(void)hFormat;
	return OutString(FormatName(f, true), phValue);
}

/* ---- media enums ---- */
NM_API NBool NMediaTypeIsValid(int32_t v) { return v != 0 && (v & ~3) == 0; }
NM_API NBool NMediaTypeIsValidSingle(int32_t v) { return v == 1 || v == 2; }
NM_API NBool NVideoInterlaceModeIsValid(int32_t v) { return v >= 0 && v <= 2; }
