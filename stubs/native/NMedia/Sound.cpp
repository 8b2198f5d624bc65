/*
 * Stand-in for the product's NMedia library: NSoundBuffer. A sound buffer is an NCore object of
 * type NSoundBuffer whose native state holds the sound format, sample rate, length, capacity and
 * an NBuffer of interleaved samples (shared with the caller for wrappers). Format conversions go
 * through normalised values in [-1, 1]; files are RIFF WAVE, read and written here by hand.
 */
#include "Media.h"
#include <algorithm>
#include <cmath>
#include <cstring>

using namespace nmedia;

extern "C" NResult NArrayGetCount(HNObject hArray, int32_t *pValue);
extern "C" NResult NArrayCopyTo(HNObject hArray, void *arValues, size_t valuesSize);

namespace {

struct Sound {
	uint32_t format = 0;
	int32_t sampleRate = 0, length = 0, capacity = 0;
	HNObject samples = nullptr; /* NBuffer (own reference) */
	size_t offset = 0;          /* first sample inside samples (wrappers of a part) */
	bool wrapper = false;       /* a wrapper cannot grow */
};

HNObject SoundType() { return NStubTypeDefine("NSoundBuffer", "NObject"); }

void FreeSound(void *p)
{
	Sound *s = (Sound *)p;
	NObjectUnref(s->samples);
	delete s;
}

size_t BlockSize(uint32_t format) { return (size_t)(FmtBitsPerSample(format) + 7) / 8; }

NResult CheckSound(HNObject h, const char *param, Sound **pp)
{
	NResult r = NStubCheckObject(h, SoundType(), param);
	if (r < 0) return r;
	*pp = (Sound *)NStubObjectGetNative(h);
	return *pp ? N_OK : NStubErrorParam(N_E_ARGUMENT, param, "The sound buffer has no samples");
}

uint8_t *Data(Sound *s)
{
	uint8_t *p = (uint8_t *)NStubBufferPtr(s->samples, nullptr);
	return p ? p + s->offset : nullptr;
}

/* A clone's own samples (a wrapper's clone no longer shares the caller's buffer). */
void *CopySound(const void *p)
{
	const Sound *src = (const Sound *)p;
	Sound *s = new Sound(*src);
	s->samples = NStubBufferCreate(nullptr, BlockSize(src->format) * (size_t)std::max(src->capacity, 1));
	s->offset = 0;
	s->wrapper = false;
	if (!s->samples) { delete s; return nullptr; }
	memcpy(Data(s), Data((Sound *)src), BlockSize(src->format) * (size_t)src->capacity);
	return s;
}

NResult CheckFormat(uint32_t format, int32_t sampleRate, int32_t count)
{
	if (!SoundFormatValid(format)) return NStubErrorParam(N_E_ARGUMENT, "soundFormat", "Invalid sound format 0x%08X", format);
	if (sampleRate <= 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "sampleRate", "sampleRate must be positive");
	if (count < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "sampleCount", "sampleCount is negative");
	return N_OK;
}

NResult NewSound(uint32_t format, int32_t sampleRate, int32_t length, HNObject *ph, Sound **pp)
{
	if (!ph) return NStubErrorNull("phSoundBuffer");
	NResult r = CheckFormat(format, sampleRate, length);
	if (r < 0) return r;
	Sound *s = new Sound();
	s->format = format;
	s->sampleRate = sampleRate;
	s->length = s->capacity = length;
	s->samples = NStubBufferCreate(nullptr, BlockSize(format) * (size_t)std::max(length, 1));
	HNObject h = NStubObjectCreate(SoundType());
	NStubObjectSetNativeEx(h, s, FreeSound, CopySound);
	*ph = h;
	if (pp) *pp = s;
	return N_OK;
}

double ReadValue(const uint8_t *p, int bits, int cf)
{
	switch (bits)
	{
	case 8: return cf == CF_SIGNED ? *(const int8_t *)p / 128.0 : (*p - 128) / 128.0;
	case 16: { uint16_t v; memcpy(&v, p, 2); return cf == CF_SIGNED ? (int16_t)v / 32768.0 : (v - 32768.0) / 32768.0; }
	case 32:
	{
		uint32_t v; memcpy(&v, p, 4);
		if (cf == CF_FLOAT) { float f; memcpy(&f, p, 4); return f; }
		return cf == CF_SIGNED ? (int32_t)v / 2147483648.0 : (v - 2147483648.0) / 2147483648.0;
	}
	default:
	{
		uint64_t v; memcpy(&v, p, 8);
		if (cf == CF_FLOAT) { double d; memcpy(&d, p, 8); return d; }
		return cf == CF_SIGNED ? (double)(int64_t)v / 9223372036854775808.0 : ((double)v - 9223372036854775808.0) / 9223372036854775808.0;
	}
	}
}

void WriteValue(uint8_t *p, int bits, int cf, double v)
{
	if (cf == CF_FLOAT)
	{
		if (bits == 32) { float f = (float)v; memcpy(p, &f, 4); }
		else memcpy(p, &v, 8);
		return;
	}
	v = std::max(-1.0, std::min(1.0, v));
	switch (bits)
	{
	case 8: { long s = std::min(127L, lround(v * 128)); *p = (uint8_t)(cf == CF_SIGNED ? s : s + 128); break; }
	case 16: { long s = std::min(32767L, lround(v * 32768)); uint16_t u = (uint16_t)(cf == CF_SIGNED ? s : s + 32768); memcpy(p, &u, 2); break; }
	case 32: { int64_t s = std::min((int64_t)2147483647, (int64_t)llround(v * 2147483648.0)); uint32_t u = (uint32_t)(cf == CF_SIGNED ? s : s + 2147483648LL); memcpy(p, &u, 4); break; }
	default: { double d = v * 9223372036854775807.0; int64_t s = (int64_t)d; uint64_t u = cf == CF_SIGNED ? (uint64_t)s : (uint64_t)s ^ 0x8000000000000000ull; memcpy(p, &u, 8); break; }
	}
}

/* Copies count samples; mono to stereo duplicates, stereo to mono averages. */
NResult CopySamples(uint32_t srcFormat, int32_t srcRate, const uint8_t *src, uint32_t dstFormat, int32_t dstRate, uint8_t *dst, int32_t count)
{
	if (srcRate != dstRate) return NStubError(N_E_NOT_SUPPORTED, "Sample rate conversion (%d to %d) is not supported", srcRate, dstRate);
	if (count <= 0) return N_OK;
	if (srcFormat == dstFormat) { memmove(dst, src, BlockSize(srcFormat) * (size_t)count); return N_OK; }
	int sc = FmtChannels(srcFormat), dc = FmtChannels(dstFormat);
	int sb = FmtBitsPerChannel(srcFormat), db = FmtBitsPerChannel(dstFormat);
	int sf = FmtChannelFormat(srcFormat), df = FmtChannelFormat(dstFormat);
	size_t sBlock = BlockSize(srcFormat), dBlock = BlockSize(dstFormat);
	for (int32_t i = 0; i < count; i++)
	{
		double v[2];
		for (int c = 0; c < sc; c++) v[c] = ReadValue(src + i * sBlock + c * (sb / 8), sb, sf);
		for (int c = 0; c < dc; c++)
		{
			double out = sc == dc ? v[c] : sc == 1 ? v[0] : (v[0] + v[1]) / 2;
			WriteValue(dst + i * dBlock + c * (db / 8), db, df, out);
		}
	}
	return N_OK;
}

NResult SamplesOf(HNObject hSamples, uint32_t format, int32_t count, const char *param, uint8_t **pp)
{
	if (!hSamples) return NStubErrorNull(param);
	size_t size = 0;
	*pp = (uint8_t *)NStubBufferPtr(hSamples, &size);
	if (count < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "sampleCount", "sampleCount is negative");
	if (size < BlockSize(format) * (size_t)count) return NStubErrorParam(N_E_ARGUMENT, param, "The buffer is too small for %d samples", count);
	return N_OK;
}

NResult Range(int32_t index, int32_t count, int32_t length, const char *what)
{
	if (index < 0 || count < 0 || (int64_t)index + count > length)
		return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "The %s range (%d, %d) lies outside %d samples", what, index, count, length);
	return N_OK;
}

NResult Reserve(Sound *s, int32_t capacity)
{
	if (capacity <= s->capacity) return N_OK;
	if (s->wrapper) return NStubError(N_E_INVALID_OPERATION, "A sound buffer wrapper cannot grow");
	size_t block = BlockSize(s->format);
	HNObject bigger = NStubBufferCreate(nullptr, block * (size_t)capacity);
	memcpy(NStubBufferPtr(bigger, nullptr), Data(s), block * (size_t)s->length);
	NObjectUnref(s->samples);
	s->samples = bigger;
	s->offset = 0;
	s->capacity = capacity;
	return N_OK;
}

/* ---- WAV ---- */

uint32_t Le32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
uint16_t Le16(const uint8_t *p) { return (uint16_t)(p[0] | p[1] << 8); }
void Put32(std::vector<uint8_t> &v, uint32_t x) { for (int i = 0; i < 4; i++) v.push_back((uint8_t)(x >> (8 * i))); }
void Put16(std::vector<uint8_t> &v, uint16_t x) { v.push_back((uint8_t)x); v.push_back((uint8_t)(x >> 8)); }

/* The subtypes (WAVE format tags) read here: integer PCM and IEEE float. */
const uint32_t AudioSubtypes[] = { 1, 3 };

NResult FromPcm(int tag, int channels, int32_t rate, int bits, const uint8_t *data, size_t dataSize, HNObject *ph);

NResult WavRead(const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	if (n < 12 || memcmp(p, "RIFF", 4) || memcmp(p + 8, "WAVE", 4)) return NStubError(N_E_FILE_FORMAT, "Not a WAV file");
	int tag = 0, channels = 0, bits = 0;
	uint32_t rate = 0;
	const uint8_t *data = nullptr;
	size_t dataSize = 0, pos = 12;
	while (pos + 8 <= n)
	{
		uint32_t size = Le32(p + pos + 4);
		const uint8_t *body = p + pos + 8;
		if (size > n - pos - 8) size = (uint32_t)(n - pos - 8);
		if (!memcmp(p + pos, "fmt ", 4) && size >= 16)
		{
			tag = Le16(body); channels = Le16(body + 2); rate = Le32(body + 4); bits = Le16(body + 14);
			if (tag == 0xFFFE && size >= 26) tag = Le16(body + 24);
		}
		else if (!memcmp(p + pos, "data", 4)) { data = body; dataSize = size; }
		pos += 8 + size + (size & 1);
	}
	if (!data || !channels) return NStubError(N_E_FILE_FORMAT, "The WAV file has no format or no data");
	NResult r = FromPcm(tag, channels, (int32_t)rate, bits, data, dataSize, ph);
	if (r >= 0 && pRead) *pRead = pos < n ? pos : n;
	return r;
}

/* Whether samples of a WAVE format tag, channel count and bits make a sound buffer. */
bool PcmSupported(int tag, int channels, int bits)
{
	return (tag == (int)AudioSubtypes[0] || tag == (int)AudioSubtypes[1]) && channels >= 1 && channels <= 2 && (tag != 3 || bits == 32 || bits == 64)
		&& (bits == 8 || bits == 16 || bits == 24 || bits == 32 || bits == 64);
}

/* A sound buffer of interleaved samples of a WAVE format tag. */
NResult FromPcm(int tag, int channels, int32_t rate, int bits, const uint8_t *data, size_t dataSize, HNObject *ph)
{
	if (!PcmSupported(tag, channels, bits))
		return NStubError(N_E_NOT_SUPPORTED, "Sound with format tag %d, %d channels and %d bits is not supported", tag, channels, bits);
	int log = bits == 8 ? 3 : bits == 16 ? 4 : bits == 64 ? 6 : 5;
	int cf = tag == 3 ? CF_FLOAT : bits == 8 ? CF_UNSIGNED : CF_SIGNED;
	uint32_t format = (uint32_t)channels | (uint32_t)channels << 12 | (uint32_t)cf << 16 | (uint32_t)log << 20;
	size_t srcBlock = (size_t)channels * bits / 8;
	int32_t count = (int32_t)(dataSize / srcBlock);
	HNObject h;
	Sound *s;
	NResult r = NewSound(format, rate, count, &h, &s);
	if (r < 0) return r;
	uint8_t *out = Data(s);
	if (bits == 24)
	{
		/* 24-bit samples widen to 32 bits (no 24-bit sound format exists). */
		for (size_t i = 0; i < (size_t)count * channels; i++)
		{
			uint32_t v = (uint32_t)data[i * 3] << 8 | (uint32_t)data[i * 3 + 1] << 16 | (uint32_t)data[i * 3 + 2] << 24;
			memcpy(out + i * 4, &v, 4);
		}
	}
	else memcpy(out, data, srcBlock * count);
	*ph = h;
	return N_OK;
}

NResult WavWrite(Sound *s, std::vector<uint8_t> &out)
{
	uint32_t f = s->format;
	int bits = FmtBitsPerChannel(f), cf = FmtChannelFormat(f), channels = FmtChannels(f);
	/* WAV stores 8-bit samples unsigned and wider integer samples signed. */
	int outCf = cf == CF_FLOAT ? CF_FLOAT : bits == 8 ? CF_UNSIGNED : CF_SIGNED;
	uint32_t outFormat = (f & ~0xF0000u) | (uint32_t)outCf << 16;
	size_t block = BlockSize(outFormat), dataSize = block * (size_t)s->length;
	out.clear();
	out.insert(out.end(), { 'R', 'I', 'F', 'F' });
	Put32(out, (uint32_t)(36 + dataSize + (dataSize & 1)));
	out.insert(out.end(), { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
	Put32(out, 16);
	Put16(out, (uint16_t)(cf == CF_FLOAT ? 3 : 1));
	Put16(out, (uint16_t)channels);
	Put32(out, (uint32_t)s->sampleRate);
	Put32(out, (uint32_t)(s->sampleRate * block));
	Put16(out, (uint16_t)block);
	Put16(out, (uint16_t)bits);
	out.insert(out.end(), { 'd', 'a', 't', 'a' });
	Put32(out, (uint32_t)dataSize);
	size_t start = out.size();
	out.resize(start + dataSize + (dataSize & 1));
	return CopySamples(f, s->sampleRate, Data(s), outFormat, s->sampleRate, out.data() + start, s->length);
}

NResult Load(const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	if (!ph) return NStubErrorNull("phSoundBuffer");
	return WavRead(p, n, pRead, ph);
}

NResult Encode(HNObject h, std::vector<uint8_t> &out)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	return r < 0 ? r : WavWrite(s, out);
}

} // namespace

/* ---- creation ---- */

NM_API NResult NSoundBufferCreate(uint32_t format, int32_t sampleRate, int32_t sampleCount, uint32_t flags, HNObject *ph)
{
	(void)flags;
	return NewSound(format, sampleRate, sampleCount, ph, nullptr);
}

static NResult Wrap(uint32_t format, int32_t sampleRate, int32_t srcCount, HNObject hSamples, int32_t index, int32_t count, HNObject *ph)
{
	if (!ph) return NStubErrorNull("phSoundBuffer");
	NResult r = CheckFormat(format, sampleRate, srcCount);
	uint8_t *p;
	if (r < 0 || (r = SamplesOf(hSamples, format, srcCount, "hSamples", &p)) < 0 || (r = Range(index, count, srcCount, "sample")) < 0) return r;
	Sound *s = new Sound();
	s->format = format;
	s->sampleRate = sampleRate;
	s->length = s->capacity = count;
	NObjectRef(hSamples);
	s->samples = hSamples;
	s->offset = BlockSize(format) * (size_t)index;
	s->wrapper = true;
	HNObject h = NStubObjectCreate(SoundType());
	NStubObjectSetNativeEx(h, s, FreeSound, CopySound);
	*ph = h;
	return N_OK;
}

NM_API NResult NSoundBufferCreateWrapperN(uint32_t format, int32_t sampleRate, int32_t sampleCount, HNObject hSamples, uint32_t flags, HNObject *ph)
{
	(void)flags;
	return Wrap(format, sampleRate, sampleCount, hSamples, 0, sampleCount, ph);
}

NM_API NResult NSoundBufferCreateWrapperForPartN(uint32_t format, int32_t sampleRate, int32_t srcSampleCount, HNObject hSamples, int32_t sampleIndex, int32_t sampleCount, uint32_t flags, HNObject *ph)
{
	(void)flags;
	return Wrap(format, sampleRate, srcSampleCount, hSamples, sampleIndex, sampleCount, ph);
}

NM_API NResult NSoundBufferCreateWrapperForSoundBufferPart(HNObject hSrc, int32_t sampleIndex, int32_t sampleCount, uint32_t flags, HNObject *ph)
{
	(void)flags;
	Sound *src;
	NResult r = CheckSound(hSrc, "hSrcSoundBuffer", &src);
	if (r < 0 || (r = Range(sampleIndex, sampleCount, src->length, "sample")) < 0) return r;
	if ((r = Wrap(src->format, src->sampleRate, src->capacity, src->samples, 0, src->capacity, ph)) < 0) return r;
	Sound *s = (Sound *)NStubObjectGetNative(*ph);
	s->offset = src->offset + BlockSize(src->format) * (size_t)sampleIndex;
	s->length = s->capacity = sampleCount;
	return N_OK;
}

NM_API NResult NSoundBufferCreateFromDataPartN(uint32_t format, int32_t sampleRate, int32_t srcSampleCount, HNObject hSamples, int32_t sampleIndex, int32_t sampleCount, uint32_t flags, HNObject *ph)
{
	(void)flags;
	uint8_t *p;
	NResult r = CheckFormat(format, sampleRate, srcSampleCount);
	if (r < 0 || (r = SamplesOf(hSamples, format, srcSampleCount, "hSamples", &p)) < 0 || (r = Range(sampleIndex, sampleCount, srcSampleCount, "sample")) < 0) return r;
	Sound *s;
	if ((r = NewSound(format, sampleRate, sampleCount, ph, &s)) < 0) return r;
	memcpy(Data(s), p + BlockSize(format) * (size_t)sampleIndex, BlockSize(format) * (size_t)sampleCount);
	return N_OK;
}

NM_API NResult NSoundBufferCreateFromDataN(uint32_t format, int32_t sampleRate, int32_t sampleCount, HNObject hSamples, uint32_t flags, HNObject *ph)
{
	return NSoundBufferCreateFromDataPartN(format, sampleRate, sampleCount, hSamples, 0, sampleCount, flags, ph);
}

NM_API NResult NSoundBufferCreateFromSoundBufferPart(uint32_t format, HNObject hSrc, int32_t sampleIndex, int32_t sampleCount, uint32_t flags, HNObject *ph)
{
	(void)flags;
	Sound *src, *s;
	NResult r = CheckSound(hSrc, "hSrcSoundBuffer", &src);
	if (r < 0 || (r = Range(sampleIndex, sampleCount, src->length, "sample")) < 0) return r;
	if ((r = NewSound(format, src->sampleRate, sampleCount, ph, &s)) < 0) return r;
	r = CopySamples(src->format, src->sampleRate, Data(src) + BlockSize(src->format) * (size_t)sampleIndex, format, s->sampleRate, Data(s), sampleCount);
	if (r < 0) { NObjectUnref(*ph); *ph = nullptr; }
	return r;
}

NM_API NResult NSoundBufferCreateFromSoundBuffer(uint32_t format, HNObject hSrc, uint32_t flags, HNObject *ph)
{
	Sound *src;
	NResult r = CheckSound(hSrc, "hSrcSoundBuffer", &src);
	return r < 0 ? r : NSoundBufferCreateFromSoundBufferPart(format, hSrc, 0, src->length, flags, ph);
}

NM_API NResult NSoundBufferCrop(HNObject h, int32_t sampleIndex, int32_t sampleCount, HNObject *ph)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	return r < 0 ? r : NSoundBufferCreateFromSoundBufferPart(s->format, h, sampleIndex, sampleCount, 0, ph);
}

/* ---- files ---- */

NM_API NResult NSoundBufferCreateFromFileN(HNString hFileName, uint32_t flags, HNObject *ph)
{
	(void)flags;
	std::vector<uint8_t> data;
	NResult r = ReadFile(Utf8(hFileName), data);
	return r < 0 ? r : Load(data.data(), data.size(), nullptr, ph);
}

NM_API NResult NSoundBufferCreateFromMemoryN(HNObject hBuffer, uint32_t flags, size_t *pSize, HNObject *ph)
{
	(void)flags;
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size = 0;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	return Load(p, size, pSize, ph);
}

NM_API NResult NSoundBufferCreateFromMemory(const uint8_t *buffer, size_t bufferSize, uint32_t flags, size_t *pSize, HNObject *ph)
{
	(void)flags;
	if (!buffer && bufferSize) return NStubErrorNull("buffer");
	return Load(buffer, bufferSize, pSize, ph);
}

NM_API NResult NSoundBufferCreateFromStream(HNObject hStream, uint32_t flags, HNObject *ph)
{
	(void)flags;
	std::vector<uint8_t> data;
	NResult r = ReadStream(hStream, data);
	return r < 0 ? r : Load(data.data(), data.size(), nullptr, ph);
}

/* ---- audio samples ---- */

NM_SUBTYPE_EXPORTS(NSoundBufferGetSupportedAudioSubtypes, NSoundBufferIsAudioSubtypeSupported, AudioSubtypes)

/* An audio format is supported when its samples make a sound buffer (see FromPcm). */
NM_API NResult NSoundBufferIsAudioFormatSupported(HNObject hFormat, NBool *pResult)
{
	NResult r = NStubCheckObject(hFormat, NStubTypeDefine("NMediaFormat", "NExpandableObject"), "hFormat");
	if (r < 0) return r;
	if (!pResult) return NStubErrorNull("result");
	*pResult = NStubGetI32(hFormat, "MediaType") == MT_AUDIO
		&& PcmSupported(NStubGetI32(hFormat, "MediaSubtype"), NStubGetI32(hFormat, "ChannelCount"), NStubGetI32(hFormat, "BitsPerChannel"));
	return N_OK;
}

/* The sample holds interleaved samples as the NAudioFormat (subtype, channels, rate, bits) describes. */
NM_API NResult NSoundBufferCreateFromAudioSampleN(HNObject hFormat, HNObject hSample, HNObject *ph)
{
	NResult r = NStubCheckObject(hFormat, NStubTypeDefine("NAudioFormat", "NMediaFormat"), "hFormat");
	if (r < 0) return r;
	if (!hSample) return NStubErrorNull("hSample");
	if (!ph) return NStubErrorNull("phSoundBuffer");
	size_t size = 0;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hSample, &size);
	return FromPcm(NStubGetI32(hFormat, "MediaSubtype"), NStubGetI32(hFormat, "ChannelCount"), NStubGetI32(hFormat, "SampleRate"),
		NStubGetI32(hFormat, "BitsPerChannel"), p, size, ph);
}

NM_API NResult NSoundBufferCreateFromAudioSample(HNObject hFormat, const void *sample, size_t sampleSize, HNObject *ph)
{
	return WithSample(sample, sampleSize, [&](HNObject hSample) { return NSoundBufferCreateFromAudioSampleN(hFormat, hSample, ph); });
}

NM_API NResult NSoundBufferSaveToFileN(HNObject h, HNString hFileName, HNObject hReserved, uint32_t flags)
{
	(void)hReserved; (void)flags;
	std::vector<uint8_t> data;
	NResult r = Encode(h, data);
	return r < 0 ? r : WriteFile(Utf8(hFileName), data);
}

NM_API NResult NSoundBufferSaveToMemoryN(HNObject h, HNObject hReserved, uint32_t flags, HNObject *phBuffer)
{
	(void)hReserved; (void)flags;
	if (!phBuffer) return NStubErrorNull("phBuffer");
	std::vector<uint8_t> data;
	NResult r = Encode(h, data);
	if (r < 0) return r;
	*phBuffer = NStubBufferCreate(data.data(), data.size());
	return N_OK;
}

NM_API NResult NSoundBufferSaveToStream(HNObject h, HNObject hStream, HNObject hReserved, uint32_t flags)
{
	(void)hReserved; (void)flags;
	if (!hStream) return NStubErrorNull("hStream");
	std::vector<uint8_t> data;
	NResult r = Encode(h, data);
	return r < 0 ? r : NStubStreamWrite(hStream, data.data(), data.size());
}

/* ---- copies ---- */

NM_API NResult NSoundBufferCopy(HNObject hSrc, int32_t sampleIndex, HNObject hDst, int32_t dstSampleIndex, int32_t sampleCount)
{
	Sound *src, *dst;
	NResult r = CheckSound(hSrc, "hSrcSoundBuffer", &src);
	if (r < 0 || (r = CheckSound(hDst, "hDstSoundBuffer", &dst)) < 0) return r;
	if ((r = Range(sampleIndex, sampleCount, src->length, "source")) < 0 || (r = Range(dstSampleIndex, sampleCount, dst->length, "destination")) < 0) return r;
	return CopySamples(src->format, src->sampleRate, Data(src) + BlockSize(src->format) * (size_t)sampleIndex,
		dst->format, dst->sampleRate, Data(dst) + BlockSize(dst->format) * (size_t)dstSampleIndex, sampleCount);
}

NM_API NResult NSoundBufferCopyTo(HNObject h, HNObject hDst, int32_t dstSampleIndex)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	return r < 0 ? r : NSoundBufferCopy(h, 0, hDst, dstSampleIndex, s->length);
}

NM_API NResult NSoundBufferCopyDataExN(uint32_t srcFormat, int32_t srcRate, HNObject hSrcMin, HNObject hSrcMax, int32_t srcCount, HNObject hSrcSamples, int32_t srcIndex,
	uint32_t dstFormat, int32_t dstRate, HNObject hDstMin, HNObject hDstMax, int32_t dstCount, HNObject hDstSamples, int32_t dstIndex, int32_t sampleCount, uint32_t flags)
{
	(void)hSrcMin; (void)hSrcMax; (void)hDstMin; (void)hDstMax; (void)flags;
	uint8_t *src, *dst;
	NResult r = CheckFormat(srcFormat, srcRate, srcCount);
	if (r < 0 || (r = CheckFormat(dstFormat, dstRate, dstCount)) < 0) return r;
	if ((r = SamplesOf(hSrcSamples, srcFormat, srcCount, "hSrcSamples", &src)) < 0 || (r = SamplesOf(hDstSamples, dstFormat, dstCount, "hDstSamples", &dst)) < 0) return r;
	if ((r = Range(srcIndex, sampleCount, srcCount, "source")) < 0 || (r = Range(dstIndex, sampleCount, dstCount, "destination")) < 0) return r;
	return CopySamples(srcFormat, srcRate, src + BlockSize(srcFormat) * (size_t)srcIndex, dstFormat, dstRate, dst + BlockSize(dstFormat) * (size_t)dstIndex, sampleCount);
}

NM_API NResult NSoundBufferCopyDataN(uint32_t srcFormat, int32_t srcRate, int32_t srcCount, HNObject hSrcSamples, int32_t srcIndex,
	uint32_t dstFormat, int32_t dstRate, int32_t dstCount, HNObject hDstSamples, int32_t dstIndex, int32_t sampleCount, uint32_t flags)
{
	return NSoundBufferCopyDataExN(srcFormat, srcRate, nullptr, nullptr, srcCount, hSrcSamples, srcIndex, dstFormat, dstRate, nullptr, nullptr, dstCount, hDstSamples, dstIndex, sampleCount, flags);
}

NM_API NResult NSoundBufferCopyFromDataPartExN(HNObject h, uint32_t srcFormat, int32_t srcRate, HNObject hSrcMin, HNObject hSrcMax, int32_t srcCount, HNObject hSrcSamples,
	int32_t srcIndex, int32_t sampleIndex, int32_t sampleCount, uint32_t flags)
{
	(void)hSrcMin; (void)hSrcMax; (void)flags;
	Sound *s;
	uint8_t *src;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0 || (r = CheckFormat(srcFormat, srcRate, srcCount)) < 0 || (r = SamplesOf(hSrcSamples, srcFormat, srcCount, "hSrcSamples", &src)) < 0) return r;
	if ((r = Range(srcIndex, sampleCount, srcCount, "source")) < 0 || (r = Range(sampleIndex, sampleCount, s->length, "destination")) < 0) return r;
	return CopySamples(srcFormat, srcRate, src + BlockSize(srcFormat) * (size_t)srcIndex, s->format, s->sampleRate, Data(s) + BlockSize(s->format) * (size_t)sampleIndex, sampleCount);
}

NM_API NResult NSoundBufferCopyFromDataPartN(HNObject h, uint32_t srcFormat, int32_t srcRate, int32_t srcCount, HNObject hSrcSamples, int32_t srcIndex, int32_t sampleIndex, int32_t sampleCount, uint32_t flags)
{
	return NSoundBufferCopyFromDataPartExN(h, srcFormat, srcRate, nullptr, nullptr, srcCount, hSrcSamples, srcIndex, sampleIndex, sampleCount, flags);
}

NM_API NResult NSoundBufferCopyFromDataN(HNObject h, uint32_t srcFormat, int32_t srcRate, int32_t srcCount, HNObject hSrcSamples, int32_t sampleIndex, uint32_t flags)
{
	return NSoundBufferCopyFromDataPartExN(h, srcFormat, srcRate, nullptr, nullptr, srcCount, hSrcSamples, 0, sampleIndex, srcCount, flags);
}

NM_API NResult NSoundBufferCopyToDataPartExN(HNObject h, int32_t sampleIndex, uint32_t dstFormat, int32_t dstRate, HNObject hDstMin, HNObject hDstMax, int32_t dstCount,
	HNObject hDstSamples, int32_t dstIndex, int32_t sampleCount, uint32_t flags)
{
	(void)hDstMin; (void)hDstMax; (void)flags;
	Sound *s;
	uint8_t *dst;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0 || (r = CheckFormat(dstFormat, dstRate, dstCount)) < 0 || (r = SamplesOf(hDstSamples, dstFormat, dstCount, "hDstSamples", &dst)) < 0) return r;
	if ((r = Range(sampleIndex, sampleCount, s->length, "source")) < 0 || (r = Range(dstIndex, sampleCount, dstCount, "destination")) < 0) return r;
	return CopySamples(s->format, s->sampleRate, Data(s) + BlockSize(s->format) * (size_t)sampleIndex, dstFormat, dstRate, dst + BlockSize(dstFormat) * (size_t)dstIndex, sampleCount);
}

NM_API NResult NSoundBufferCopyToDataPartN(HNObject h, int32_t sampleIndex, uint32_t dstFormat, int32_t dstRate, int32_t dstCount, HNObject hDstSamples, int32_t dstIndex, int32_t sampleCount, uint32_t flags)
{
	return NSoundBufferCopyToDataPartExN(h, sampleIndex, dstFormat, dstRate, nullptr, nullptr, dstCount, hDstSamples, dstIndex, sampleCount, flags);
}

NM_API NResult NSoundBufferCopyToDataN(HNObject h, uint32_t dstFormat, int32_t dstRate, int32_t dstCount, HNObject hDstSamples, int32_t dstIndex, uint32_t flags)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	return r < 0 ? r : NSoundBufferCopyToDataPartExN(h, 0, dstFormat, dstRate, nullptr, nullptr, dstCount, hDstSamples, dstIndex, s->length, flags);
}

NM_API NResult NSoundBufferAppendDataExN(HNObject h, uint32_t format, int32_t sampleRate, HNObject hMin, HNObject hMax, int32_t sampleCount, HNObject hSamples, uint32_t flags)
{
	(void)hMin; (void)hMax; (void)flags;
	Sound *s;
	uint8_t *src;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0 || (r = CheckFormat(format, sampleRate, sampleCount)) < 0 || (r = SamplesOf(hSamples, format, sampleCount, "hSamples", &src)) < 0) return r;
	if (sampleRate != s->sampleRate) return NStubError(N_E_NOT_SUPPORTED, "Sample rate conversion (%d to %d) is not supported", sampleRate, s->sampleRate);
	if ((r = Reserve(s, std::max(s->length + sampleCount, s->capacity * 2))) < 0) return r;
	if ((r = CopySamples(format, sampleRate, src, s->format, s->sampleRate, Data(s) + BlockSize(s->format) * (size_t)s->length, sampleCount)) < 0) return r;
	s->length += sampleCount;
	return N_OK;
}

NM_API NResult NSoundBufferAppendDataN(HNObject h, uint32_t format, int32_t sampleRate, int32_t sampleCount, HNObject hSamples, uint32_t flags)
{
	return NSoundBufferAppendDataExN(h, format, sampleRate, nullptr, nullptr, sampleCount, hSamples, flags);
}

NM_API NResult NSoundBufferAppend(HNObject h, HNObject hOther)
{
	Sound *s, *o;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0 || (r = CheckSound(hOther, "hOther", &o)) < 0) return r;
	if (o->sampleRate != s->sampleRate) return NStubError(N_E_NOT_SUPPORTED, "Sample rate conversion (%d to %d) is not supported", o->sampleRate, s->sampleRate);
	int32_t count = o->length;
	std::vector<uint8_t> copy(Data(o), Data(o) + BlockSize(o->format) * (size_t)count); /* the other may be this buffer */
	if ((r = Reserve(s, std::max(s->length + count, s->capacity * 2))) < 0) return r;
	if ((r = CopySamples(o->format, o->sampleRate, copy.data(), s->format, s->sampleRate, Data(s) + BlockSize(s->format) * (size_t)s->length, count)) < 0) return r;
	s->length += count;
	return N_OK;
}

NM_API NResult NSoundBufferClear(HNObject h)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0) return r;
	s->length = 0;
	return N_OK;
}

/* ---- properties ---- */

#define SOUND_GETTER(name, type, expr) \
	NM_API NResult name(HNObject h, type *pValue) \
	{ \
		Sound *s; \
		NResult r = CheckSound(h, "hSoundBuffer", &s); \
		if (r < 0) return r; \
		if (!pValue) return NStubErrorNull("pValue"); \
		*pValue = (expr); \
		return N_OK; \
	}

SOUND_GETTER(NSoundBufferGetSoundFormat, uint32_t, s->format)
SOUND_GETTER(NSoundBufferGetSampleRate, int32_t, s->sampleRate)
SOUND_GETTER(NSoundBufferGetLength, int32_t, s->length)
SOUND_GETTER(NSoundBufferGetCapacity, int32_t, s->capacity)
SOUND_GETTER(NSoundBufferGetSamplesSize, size_t, BlockSize(s->format) * (size_t)s->length)

NM_API NResult NSoundBufferSetCapacity(HNObject h, int32_t value)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0) return r;
	if (value < s->length) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Capacity is less than the length");
	if (value > s->capacity) return Reserve(s, value);
	return N_OK;
}

NM_API NResult NSoundBufferSetLength(HNObject h, int32_t value)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0) return r;
	if (value < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Length is negative");
	if ((r = Reserve(s, value)) < 0) return r;
	if (value > s->length) memset(Data(s) + BlockSize(s->format) * (size_t)s->length, 0, BlockSize(s->format) * (size_t)(value - s->length));
	s->length = value;
	return N_OK;
}

NM_API NResult NSoundBufferGetSamplesN(HNObject h, HNObject *phValue)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	*phValue = NStubBufferCreate(Data(s), BlockSize(s->format) * (size_t)s->length);
	return N_OK;
}

NM_API NResult NSoundBufferGetSample(HNObject h, int32_t index, HNObject *phValue)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	if (index < 0 || index >= s->length) return NStubErrorIndex("sampleIndex", index, s->length);
	size_t bytes = (size_t)FmtBitsPerChannel(s->format) / 8;
	*phValue = NStubArrayCreate(ChannelType(s->format), Data(s) + BlockSize(s->format) * (size_t)index, FmtChannels(s->format), bytes);
	return N_OK;
}

NM_API NResult NSoundBufferSetSample(HNObject h, int32_t index, HNObject hValue)
{
	Sound *s;
	NResult r = CheckSound(h, "hSoundBuffer", &s);
	if (r < 0) return r;
	if (!hValue) return NStubErrorNull("hValue");
	if (index < 0 || index >= s->length) return NStubErrorIndex("sampleIndex", index, s->length);
	int32_t count = 0;
	if ((r = NArrayGetCount(hValue, &count)) < 0) return r;
	if (count != FmtChannels(s->format)) return NStubErrorParam(N_E_ARGUMENT, "hValue", "The value has %d channels, the sound %d", count, FmtChannels(s->format));
	return NArrayCopyTo(hValue, Data(s) + BlockSize(s->format) * (size_t)index, BlockSize(s->format));
}
