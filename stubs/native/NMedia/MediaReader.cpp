/*
 * Stand-in for the product's NMedia library: NMediaReader over files, namely WAV sound (read in
 * samples of a tenth of a second) and this library's private video files (read a frame at a
 * time). Time stamps, durations, positions and lengths are in ticks of 100 ns. A URL is read when
 * it names a file (file:// or a plain path); no other scheme is read. NMediaSource is a file with
 * its one format (a video file's frames as RGB3 samples, a WAV file's PCM or float sound); the
 * devices are such files in the virtual devices' folder (NDM_VIRTUAL_DIR, see NdmVirtual), as no
 * live device exists here. Video samples are frames with the V4L2 FourCC subtypes RGB3, BGR3 and
 * GREY (top-down rows without padding).
 */
#include "Media.h"
#include <algorithm>
#include <cctype>
#include <cstdlib>
#include <cstring>
#include <dirent.h>
#include <numeric>
#include <strings.h>

using namespace nmedia;

extern "C" NResult NVideoReaderCreateFromFileN(HNString hFileName, HNObject *phReader);
extern "C" NResult NVideoReaderGetFrameCount(HNObject hReader, int32_t *pValue);
extern "C" NResult NVideoReaderGetFrameRate(HNObject hReader, double *pValue);
extern "C" NResult NVideoReaderGetFrame(HNObject hReader, int32_t frameIndex, HNObject *phFrame);
extern "C" NResult NSoundBufferCreateFromFileN(HNString hFileName, uint32_t flags, HNObject *ph);
extern "C" NResult NSoundBufferGetSampleRate(HNObject h, int32_t *pValue);
extern "C" NResult NSoundBufferGetLength(HNObject h, int32_t *pValue);
extern "C" NResult NSoundBufferCreateFromSoundBufferPart(uint32_t format, HNObject hSrc, int32_t sampleIndex, int32_t sampleCount, uint32_t flags, HNObject *ph);
extern "C" NResult NSoundBufferGetSoundFormat(HNObject h, uint32_t *pValue);
extern "C" NResult NVideoReaderGetFrameWidth(HNObject hReader, uint32_t *pValue);
extern "C" NResult NVideoReaderGetFrameHeight(HNObject hReader, uint32_t *pValue);
extern "C" NResult NImageCreateFromDataExN(uint32_t format, uint32_t width, uint32_t height, size_t stride, size_t srcStride, HNObject hSrcPixels, uint32_t flags, HNObject *phImage);
extern "C" NResult NObjectClone(HNObject h, HNObject *ph);

namespace {

const int64_t TicksPerSecond = 10000000;
enum { STATE_STOPPED = 0, STATE_PAUSED = 1, STATE_RUNNING = 2 };

struct Reader {
	HNObject video = nullptr, sound = nullptr;
	double rate = 0;        /* frames or samples a second */
	int32_t count = 0;      /* frames or samples */
	int32_t state = STATE_STOPPED;
	int64_t position = 0;
	NBool live = 0;
	int64_t Length() const { return rate > 0 ? (int64_t)(count * (double)TicksPerSecond / rate) : 0; }
};

void FreeReader(void *p)
{
	Reader *r = (Reader *)p;
	NObjectUnref(r->video);
	NObjectUnref(r->sound);
	delete r;
}

HNObject ReaderType() { return NStubTypeDefine("NMediaReader", "NObject"); }

NResult CheckReader(HNObject h, Reader **pp)
{
	NResult r = NStubCheckObject(h, ReaderType(), "hReader");
	if (r < 0) return r;
	*pp = (Reader *)NStubObjectGetNative(h);
	return *pp ? N_OK : NStubErrorParam(N_E_ARGUMENT, "hReader", "Not a media reader");
}

NResult Times(int64_t timeStamp, int64_t duration, int64_t *pTimeStamp, int64_t *pDuration)
{
	if (pTimeStamp) *pTimeStamp = timeStamp;
	if (pDuration) *pDuration = duration;
	return N_OK;
}

NResult CheckRunning(Reader *r)
{
	return r->state == STATE_RUNNING ? N_OK : NStubError(N_E_INVALID_OPERATION, "The media reader is not started");
}

constexpr uint32_t FourCC(const char *c) { return (uint32_t)c[0] | (uint32_t)c[1] << 8 | (uint32_t)c[2] << 16 | (uint32_t)c[3] << 24; }
const uint32_t Rgb3 = FourCC("RGB3"), Bgr3 = FourCC("BGR3"), Grey = FourCC("GREY");
const uint32_t VideoSubtypes[] = { Rgb3, Bgr3, Grey };
const uint32_t Rgb8U = 0x00303003u, Grayscale8U = 0x00301001u, FlagSrcSwap = 0x1000u;
const uint32_t AudioPcm = 1, AudioFloat = 3;

/* A new NAudioFormat or NVideoFormat knows its media type. */
HNObject NewFormat(int32_t mediaType, uint32_t subtype)
{
	HNObject h = NStubObjectCreate(NStubTypeDefine(mediaType == MT_VIDEO ? "NVideoFormat" : "NAudioFormat", "NMediaFormat"));
	NStubSet(h, "MediaType", NSK_I32, &mediaType, sizeof(mediaType));
	if (subtype) NStubSet(h, "MediaSubtype", NSK_U32, &subtype, sizeof(subtype));
	return h;
}

/* What the reader reads: a video file's frames as RGB3 samples, a WAV file's sound as PCM or float samples. */
NResult FormatOf(Reader *r, HNObject *ph)
{
	NResult res;
	if (r->video)
	{
		uint32_t width = 0, height = 0, rate[2] = { (uint32_t)(r->rate * 1000 + 0.5), 1000 }; /* NURational */
		if ((res = NVideoReaderGetFrameWidth(r->video, &width)) < 0 || (res = NVideoReaderGetFrameHeight(r->video, &height)) < 0) return res;
		uint32_t divisor = std::gcd(rate[0], rate[1]);
		rate[0] /= divisor;
		rate[1] /= divisor;
		*ph = NewFormat(MT_VIDEO, Rgb3);
		NStubSet(*ph, "Width", NSK_U32, &width, sizeof(width));
		NStubSet(*ph, "Height", NSK_U32, &height, sizeof(height));
		NStubSet(*ph, "FrameRate", NSK_BLOB, rate, sizeof(rate));
		return N_OK;
	}
	uint32_t format = 0;
	if ((res = NSoundBufferGetSoundFormat(r->sound, &format)) < 0) return res;
	int32_t channels = FmtChannels(format), rate = (int32_t)r->rate, bits = FmtBitsPerChannel(format);
	*ph = NewFormat(MT_AUDIO, FmtChannelFormat(format) == CF_FLOAT ? AudioFloat : AudioPcm);
	NStubSet(*ph, "ChannelCount", NSK_I32, &channels, sizeof(channels));
	NStubSet(*ph, "SampleRate", NSK_I32, &rate, sizeof(rate));
	NStubSet(*ph, "BitsPerChannel", NSK_I32, &bits, sizeof(bits));
	return N_OK;
}

/* Formats agree when their media types and subtypes are equal and so is each other property set on both. */
bool Compatible(HNObject a, HNObject b)
{
	static const char *const names[] = { "Width", "Height", "FrameRate", "InterlaceMode", "ChannelCount", "SampleRate", "BitsPerChannel" };
	if (NStubGetI32(a, "MediaType") != NStubGetI32(b, "MediaType") || NStubGetI32(a, "MediaSubtype") != NStubGetI32(b, "MediaSubtype")) return false;
	for (const char *name : names)
	{
		size_t sizeA = 0, sizeB = 0;
		const void *pa = NStubGetBlob(a, name, &sizeA), *pb = NStubGetBlob(b, name, &sizeB);
		if (pa && pb && (sizeA != sizeB || memcmp(pa, pb, sizeA) != 0)) return false;
	}
	return true;
}

HNObject FormatType() { return NStubTypeDefine("NMediaFormat", "NExpandableObject"); }
HNObject SourceType() { return NStubTypeDefine("NMediaSource", "NObject"); }
HNObject SampleType() { return NStubTypeDefine("NVideoSample", "NObject"); }
const char *CurrentFormatName(int32_t mediaType) { return mediaType == MT_VIDEO ? "CurrentVideoFormat" : "CurrentAudioFormat"; }

NResult CheckMediaType(int32_t mediaType)
{
	return mediaType == MT_AUDIO || mediaType == MT_VIDEO ? N_OK : NStubErrorParam(N_E_ARGUMENT, "mediaType", "%d is not a single media type", mediaType);
}

NResult OutObjects(const std::vector<HNObject> &objects, HNObject **parh, int32_t *pCount)
{
	*parh = (HNObject *)NAlloc(sizeof(HNObject) * std::max<size_t>(objects.size(), 1));
	if (!*parh) return NStubError(N_E_OUT_OF_MEMORY, nullptr);
	std::copy(objects.begin(), objects.end(), *parh);
	*pCount = (int32_t)objects.size();
	return N_OK;
}

/* A URL is read when it names a file: a path, or a file:// URL on this host (%XX escapes decoded). */
NResult UrlFileName(HNString hUrl, HNString *phFileName)
{
	const char *url = Utf8(hUrl), *p;
	if (!url) return NStubErrorNull("hUrl");
	size_t scheme = strspn(url, "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789+-.");
	if (scheme < 2 || url[scheme] != ':') { *phFileName = NStubStringFromUtf8(url, -1); return N_OK; }
	if (scheme != 4 || strncasecmp(url, "file", 4) != 0)
		return NStubErrorParam(N_E_NOT_SUPPORTED, "hUrl", "The URL scheme '%.*s' is not supported; only files are read", (int)scheme, url);
	p = url + 5;
	if (p[0] == '/' && p[1] == '/')
	{
		const char *host = p + 2;
		p = host + strcspn(host, "/");
		if (p != host && (p - host != 9 || strncasecmp(host, "localhost", 9) != 0))
			return NStubErrorParam(N_E_NOT_SUPPORTED, "hUrl", "Files on host '%.*s' are not read", (int)(p - host), host);
	}
	std::string path;
	for (; *p; p++)
	{
		char hex[3] = { p[0] == '%' ? p[1] : '\0', p[0] == '%' && p[1] ? p[2] : '\0', '\0' };
		if (isxdigit((unsigned char)hex[0]) && isxdigit((unsigned char)hex[1])) { path += (char)strtol(hex, nullptr, 16); p += 2; }
		else path += *p;
	}
	*phFileName = NStubStringFromUtf8(path.c_str(), -1);
	return N_OK;
}

template <class Open> NResult OpenUrl(HNString hUrl, Open open)
{
	HNString hFileName;
	NResult r = UrlFileName(hUrl, &hFileName);
	if (r < 0) return r;
	r = open(hFileName);
	NStringFree(hFileName);
	return r;
}

} // namespace

NM_API NResult NMediaReaderCreateFromFileN(HNString hFileName, int32_t mediaTypes, NBool isLive, uint32_t flags, HNObject *phReader)
{
	(void)flags;
	if (!phReader) return NStubErrorNull("phReader");
	if (mediaTypes == 0 || (mediaTypes & ~(MT_AUDIO | MT_VIDEO))) return NStubErrorParam(N_E_ARGUMENT, "mediaTypes", "Invalid media types %d", mediaTypes);
	std::vector<uint8_t> data;
	NResult res = ReadFile(Utf8(hFileName), data);
	if (res < 0) return res;
	Reader *r = new Reader();
	r->live = isLive != 0;
	bool isVideo = data.size() >= 8 && memcmp(data.data(), "NMVIDEO1", 8) == 0;
	bool isSound = data.size() >= 12 && memcmp(data.data(), "RIFF", 4) == 0 && memcmp(data.data() + 8, "WAVE", 4) == 0;
	if (isVideo && (mediaTypes & MT_VIDEO))
	{
		if ((res = NVideoReaderCreateFromFileN(hFileName, &r->video)) >= 0 && (res = NVideoReaderGetFrameCount(r->video, &r->count)) >= 0)
			res = NVideoReaderGetFrameRate(r->video, &r->rate);
	}
	else if (isSound && (mediaTypes & MT_AUDIO))
	{
		int32_t rate = 0;
		if ((res = NSoundBufferCreateFromFileN(hFileName, 0, &r->sound)) >= 0 && (res = NSoundBufferGetLength(r->sound, &r->count)) >= 0)
			res = NSoundBufferGetSampleRate(r->sound, &rate);
		r->rate = rate;
	}
	else res = NStubError(N_E_NOT_SUPPORTED, "'%s' holds none of the media types asked for", Utf8(hFileName));
	if (res < 0) { FreeReader(r); return res; }
	*phReader = NStubObjectCreate(ReaderType());
	NStubObjectSetNative(*phReader, r, FreeReader);
	return N_OK;
}

NM_API NResult NMediaReaderStart(HNObject h) { Reader *r; NResult res = CheckReader(h, &r); if (res >= 0) r->state = STATE_RUNNING; return res; }
NM_API NResult NMediaReaderPause(HNObject h) { Reader *r; NResult res = CheckReader(h, &r); if (res >= 0) r->state = STATE_PAUSED; return res; }
NM_API NResult NMediaReaderStop(HNObject h)
{
	Reader *r;
	NResult res = CheckReader(h, &r);
	if (res >= 0) { r->state = STATE_STOPPED; r->position = 0; }
	return res;
}

/* The frame at the position; past the last one the sample is null (end of the media). */
NM_API NResult NMediaReaderReadVideoSample(HNObject h, int64_t *pTimeStamp, int64_t *pDuration, HNObject *phImage)
{
	Reader *r;
	NResult res = CheckReader(h, &r);
	if (res < 0 || (res = CheckRunning(r)) < 0) return res;
	if (!phImage) return NStubErrorNull("phImage");
	if (!r->video) return NStubError(N_E_INVALID_OPERATION, "The media reader reads no video");
	*phImage = nullptr;
	int64_t index = (int64_t)(r->position * r->rate / TicksPerSecond + 0.5);
	if (index >= r->count) return Times(r->position, 0, pTimeStamp, pDuration);
	if ((res = NVideoReaderGetFrame(r->video, (int32_t)index, phImage)) < 0) return res;
	int64_t timeStamp = (int64_t)(index * TicksPerSecond / r->rate), next = (int64_t)((index + 1) * TicksPerSecond / r->rate);
	r->position = next;
	return Times(timeStamp, next - timeStamp, pTimeStamp, pDuration);
}

/* A tenth of a second of sound from the position; at the end the sample is null. */
NM_API NResult NMediaReaderReadAudioSample(HNObject h, int64_t *pTimeStamp, int64_t *pDuration, HNObject *phSoundBuffer)
{
	Reader *r;
	NResult res = CheckReader(h, &r);
	if (res < 0 || (res = CheckRunning(r)) < 0) return res;
	if (!phSoundBuffer) return NStubErrorNull("phSoundBuffer");
	if (!r->sound) return NStubError(N_E_INVALID_OPERATION, "The media reader reads no audio");
	*phSoundBuffer = nullptr;
	int32_t first = (int32_t)(r->position * r->rate / TicksPerSecond + 0.5);
	int32_t count = std::min((int32_t)(r->rate / 10) > 0 ? (int32_t)(r->rate / 10) : 1, r->count - first);
	if (count <= 0) return Times(r->position, 0, pTimeStamp, pDuration);
	uint32_t format = 0;
	if ((res = NSoundBufferGetSoundFormat(r->sound, &format)) < 0 || (res = NSoundBufferCreateFromSoundBufferPart(format, r->sound, first, count, 0, phSoundBuffer)) < 0) return res;
	int64_t timeStamp = (int64_t)(first * TicksPerSecond / r->rate), next = (int64_t)((first + count) * TicksPerSecond / r->rate);
	r->position = next;
	return Times(timeStamp, next - timeStamp, pTimeStamp, pDuration);
}

#define READER_GETTER(name, type, expr) \
	NM_API NResult name(HNObject h, type *pValue) \
	{ \
		Reader *r; \
		NResult res = CheckReader(h, &r); \
		if (res < 0) return res; \
		if (!pValue) return NStubErrorNull("pValue"); \
		*pValue = (expr); \
		return N_OK; \
	}

READER_GETTER(NMediaReaderIsLive, NBool, r->live)
READER_GETTER(NMediaReaderGetState, int32_t, r->state)
READER_GETTER(NMediaReaderGetLength, int64_t, r->Length())
READER_GETTER(NMediaReaderGetPosition, int64_t, r->position)

NM_API NResult NMediaReaderSetPosition(HNObject h, int64_t value)
{
	Reader *r;
	NResult res = CheckReader(h, &r);
	if (res < 0) return res;
	if (value < 0 || value > r->Length()) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "The position lies outside the media");
	r->position = value;
	return N_OK;
}

NM_API NResult NMediaReaderCreateFromUrlN(HNString hUrl, int32_t mediaTypes, NBool isLive, uint32_t flags, HNObject *phReader)
{
	return OpenUrl(hUrl, [&](HNString hFileName) { return NMediaReaderCreateFromFileN(hFileName, mediaTypes, isLive, flags, phReader); });
}

/* A reader of a media source reads the source's file. */
NM_API NResult NMediaReaderCreate(HNObject hSource, int32_t mediaTypes, NBool isLive, uint32_t flags, HNObject *phReader)
{
	NResult r = NStubCheckObject(hSource, SourceType(), "hMediaSource");
	if (r < 0) return r;
	HNString hFileName = NStubStringFromUtf8(NStubGetStr(hSource, "Id"), -1);
	r = NMediaReaderCreateFromFileN(hFileName, mediaTypes, isLive, flags, phReader);
	NStringFree(hFileName);
	if (r >= 0) NStubSet(*phReader, "Source", NSK_OBJ, &hSource, sizeof(hSource));
	return r;
}

/* The next frame as an RGB3 sample; past the last one the sample is null. */
NM_API NResult NMediaReaderReadVideoSampleData(HNObject h, HNObject *phSample)
{
	Reader *r;
	int64_t timeStamp = 0, duration = 0;
	HNObject hImage = nullptr, hFormat;
	NResult res = CheckReader(h, &r);
	if (res < 0) return res;
	if (!phSample) return NStubErrorNull("hSample");
	*phSample = nullptr;
	if ((res = NMediaReaderReadVideoSample(h, &timeStamp, &duration, &hImage)) < 0 || !hImage) return res;
	if ((res = FormatOf(r, &hFormat)) < 0) { NObjectUnref(hImage); return res; }
	Image *img = GetImage(hImage);
	size_t row = (size_t)img->width * 3;
	uint32_t size = (uint32_t)(row * img->height);
	HNObject hBuffer = NStubBufferCreate(nullptr, size), hSample = NStubObjectCreate(SampleType());
	for (uint32_t y = 0; y < img->height; y++) memcpy((uint8_t *)NStubBufferPtr(hBuffer, nullptr) + y * row, ImageData(img) + y * img->stride, row);
	NStubSet(hSample, "Format", NSK_OBJ, &hFormat, sizeof(hFormat));
	NStubSet(hSample, "Buffer", NSK_OBJ, &hBuffer, sizeof(hBuffer));
	NStubSet(hSample, "Size", NSK_U32, &size, sizeof(size));
	NStubSet(hSample, "TimeStamp", NSK_I64, &timeStamp, sizeof(timeStamp));
	NStubSet(hSample, "Duration", NSK_I64, &duration, sizeof(duration));
	NObjectUnref(hFormat);
	NObjectUnref(hBuffer);
	NObjectUnref(hImage);
	*phSample = hSample;
	return N_OK;
}

/* ---- media formats ---- */

NM_API NResult NAudioFormatCreate(HNObject *phAudioFormat)
{
	if (!phAudioFormat) return NStubErrorNull("hAudioFormat");
	*phAudioFormat = NewFormat(MT_AUDIO, 0);
	return N_OK;
}

NM_API NResult NVideoFormatCreate(HNObject *phVideoFormat)
{
	if (!phVideoFormat) return NStubErrorNull("hVideoFormat");
	*phVideoFormat = NewFormat(MT_VIDEO, 0);
	return N_OK;
}

NM_API NResult NMediaFormatIsCompatibleWith(HNObject hFormat, HNObject hOtherFormat, NBool *pResult)
{
	NResult r = NStubCheckObject(hFormat, FormatType(), "hFormat");
	if (r < 0 || (r = NStubCheckObject(hOtherFormat, FormatType(), "hOtherFormat")) < 0) return r;
	if (!pResult) return NStubErrorNull("result");
	*pResult = Compatible(hFormat, hOtherFormat);
	return N_OK;
}

/* The names of the NAudioFormat subtype constants; another subtype is given as its number. */
NM_API NResult NAudioFormatMediaSubtypeToStringN(int32_t value, HNString hFormat, HNString *phValue)
{
	static const struct { int32_t value; const char *name; } names[] = {
		{ 0, "Unknown" }, { 1, "Pcm" }, { 3, "Float" }, { 8, "Dts" }, { 9, "Drm" }, { 10, "Msp1" }, { 80, "Mpeg" }, { 85, "MP3" },
		{ 146, "DolbyAC3Spdif" }, { 255, "RawAac1" }, { 353, "WMAudioV8" }, { 354, "WMAudioV9" }, { 355, "WMAudioLossless" },
		{ 356, "WmaSpdif" }, { 0x1600, "Adts" }, { 0x1610, "Aac" } };
	(void)hFormat;
	for (const auto &n : names)
		if (n.value == value) return OutString(n.name, phValue);
	return OutString(std::to_string(value), phValue);
}

/* ---- media sources ---- */

static NResult NewSource(HNString hFileName, HNObject *ph)
{
	HNObject hReader, hFormat;
	NResult r = NMediaReaderCreateFromFileN(hFileName, MT_AUDIO | MT_VIDEO, 0, 0, &hReader);
	if (r < 0) return r;
	r = FormatOf((Reader *)NStubObjectGetNative(hReader), &hFormat);
	NObjectUnref(hReader);
	if (r < 0) return r;
	const char *fileName = Utf8(hFileName), *slash = strrchr(fileName, '/');
	int32_t mediaType = NStubGetI32(hFormat, "MediaType");
	HNObject h = NStubObjectCreate(SourceType());
	NStubSet(h, "Id", NSK_STR, fileName, 0);
	NStubSet(h, "DisplayName", NSK_STR, slash ? slash + 1 : fileName, 0);
	NStubSet(h, "MediaType", NSK_I32, &mediaType, sizeof(mediaType));
	NStubListInsert(h, "Formats", -1, NSK_OBJ, &hFormat, sizeof(hFormat));
	NStubSet(h, CurrentFormatName(mediaType), NSK_OBJ, &hFormat, sizeof(hFormat));
	NObjectUnref(hFormat);
	*ph = h;
	return N_OK;
}

NM_API NResult NMediaSourceCreateFromFileN(HNString hFileName, uint32_t flags, HNObject *phSource)
{
	(void)flags;
	if (!phSource) return NStubErrorNull("hSource");
	return NewSource(hFileName, phSource);
}

NM_API NResult NMediaSourceCreateFromUrlN(HNString hUrl, uint32_t flags, HNObject *phSource)
{
	return OpenUrl(hUrl, [&](HNString hFileName) { return NMediaSourceCreateFromFileN(hFileName, flags, phSource); });
}

/* The devices: the files of the virtual devices' folder that hold media of the type asked for, in name order. */
NM_API NResult NMediaSourceEnumDevices(int32_t mediaType, uint32_t flags, HNObject **parhDevices, int32_t *pCount)
{
	(void)flags;
	if (!parhDevices) return NStubErrorNull("arhDevices");
	if (!pCount) return NStubErrorNull("deviceCount");
	if (mediaType == 0 || (mediaType & ~(MT_AUDIO | MT_VIDEO))) return NStubErrorParam(N_E_ARGUMENT, "mediaType", "Invalid media type %d", mediaType);
	std::vector<std::string> names;
	const char *folder = getenv("NDM_VIRTUAL_DIR");
	if (DIR *d = folder && *folder ? opendir(folder) : nullptr)
	{
		while (dirent *e = readdir(d))
			if (e->d_name[0] != '.') names.push_back(std::string(folder) + "/" + e->d_name);
		closedir(d);
	}
	std::sort(names.begin(), names.end());
	std::vector<HNObject> devices;
	for (const std::string &name : names)
	{
		HNString hName = NStubStringFromUtf8(name.c_str(), -1);
		HNObject h = nullptr;
		if (NewSource(hName, &h) >= 0 && (NStubGetI32(h, "MediaType") & mediaType)) devices.push_back(h);
		else NObjectUnref(h);
		NStringFree(hName);
	}
	NStubErrorClear();
	return OutObjects(devices, parhDevices, pCount);
}

NM_API NResult NMediaSourceGetFormats(HNObject h, int32_t mediaType, HNObject **parhFormats, int32_t *pCount)
{
	NResult r = NStubCheckObject(h, SourceType(), "hSource");
	if (r < 0 || (r = CheckMediaType(mediaType)) < 0) return r;
	if (!parhFormats) return NStubErrorNull("arhFormats");
	if (!pCount) return NStubErrorNull("formatCount");
	std::vector<HNObject> formats;
	for (int32_t i = 0; i < NStubListCount(h, "Formats"); i++)
	{
		HNObject hFormat = nullptr, hCopy = nullptr;
		NStubListGet(h, "Formats", i, NSK_OBJ, &hFormat, sizeof(hFormat));
		if (NStubGetI32(hFormat, "MediaType") == mediaType && NObjectClone(hFormat, &hCopy) >= 0) formats.push_back(hCopy);
		NObjectUnref(hFormat);
	}
	return OutObjects(formats, parhFormats, pCount);
}

/* A copy of the format in use (null when the source holds no such media). */
NM_API NResult NMediaSourceGetCurrentFormat(HNObject h, int32_t mediaType, HNObject *phFormat)
{
	NResult r = NStubCheckObject(h, SourceType(), "hSource");
	if (r < 0 || (r = CheckMediaType(mediaType)) < 0) return r;
	if (!phFormat) return NStubErrorNull("hFormat");
	*phFormat = nullptr;
	HNObject hFormat = NStubGetObj(h, CurrentFormatName(mediaType));
	return hFormat ? NObjectClone(hFormat, phFormat) : N_OK;
}

/* The format must agree with one that the source offers. */
NM_API NResult NMediaSourceSetCurrentFormat(HNObject h, int32_t mediaType, HNObject hFormat)
{
	NResult r = NStubCheckObject(h, SourceType(), "hSource");
	if (r < 0 || (r = CheckMediaType(mediaType)) < 0 || (r = NStubCheckObject(hFormat, FormatType(), "hFormat")) < 0) return r;
	bool offered = false;
	for (int32_t i = 0; i < NStubListCount(h, "Formats") && !offered; i++)
	{
		HNObject hOffered = nullptr;
		NStubListGet(h, "Formats", i, NSK_OBJ, &hOffered, sizeof(hOffered));
		offered = NStubGetI32(hOffered, "MediaType") == mediaType && Compatible(hOffered, hFormat);
		NObjectUnref(hOffered);
	}
	if (!offered) return NStubErrorParam(N_E_ARGUMENT, "hFormat", "The source offers no such format");
	HNObject hCopy;
	if ((r = NObjectClone(hFormat, &hCopy)) < 0) return r;
	r = NStubSet(h, CurrentFormatName(mediaType), NSK_OBJ, &hCopy, sizeof(hCopy));
	NObjectUnref(hCopy);
	return r;
}

/* ---- video samples and images ---- */

NM_API NResult NVideoSampleGetPtr(HNObject h, void **pValue)
{
	NResult r = NStubCheckObject(h, SampleType(), "hSample");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("phValue");
	HNObject hBuffer = NStubGetObj(h, "Buffer");
	*pValue = hBuffer ? NStubBufferPtr(hBuffer, nullptr) : nullptr;
	return N_OK;
}

NM_API NResult NImageCreateFromVideoSampleN(HNObject hFormat, HNObject hSample, HNObject *phImage);

NM_API NResult NVideoSampleToImage(HNObject h, HNObject *phValue)
{
	NResult r = NStubCheckObject(h, SampleType(), "hSample");
	return r < 0 ? r : NImageCreateFromVideoSampleN(NStubGetObj(h, "Format"), NStubGetObj(h, "Buffer"), phValue);
}

NM_SUBTYPE_EXPORTS(NImageGetSupportedVideoSubtypes, NImageIsVideoSubtypeSupported, VideoSubtypes)

/* The subtype and frame size of a format whose samples make images: video of a supported subtype, with a frame size. */
static NResult VideoFrameFormat(HNObject hFormat, uint32_t *pSubtype, uint32_t *pWidth, uint32_t *pHeight)
{
	*pSubtype = *pWidth = *pHeight = 0;
	NStubGet(hFormat, "MediaSubtype", NSK_U32, pSubtype, sizeof(uint32_t));
	NStubGet(hFormat, "Width", NSK_U32, pWidth, sizeof(uint32_t));
	NStubGet(hFormat, "Height", NSK_U32, pHeight, sizeof(uint32_t));
	NBool supported = 0;
	NImageIsVideoSubtypeSupported(*pSubtype, &supported);
	if (NStubGetI32(hFormat, "MediaType") != MT_VIDEO || !supported)
		return NStubErrorParam(N_E_NOT_SUPPORTED, "hFormat", "Video subtype 0x%08X is not supported", *pSubtype);
	return *pWidth && *pHeight ? N_OK : NStubErrorParam(N_E_ARGUMENT, "hFormat", "The video format has no frame size");
}

NM_API NResult NImageIsVideoFormatSupported(HNObject hFormat, NBool *pResult)
{
	NResult r = NStubCheckObject(hFormat, FormatType(), "hFormat");
	if (r < 0) return r;
	if (!pResult) return NStubErrorNull("result");
	uint32_t subtype, width, height;
	*pResult = VideoFrameFormat(hFormat, &subtype, &width, &height) >= 0;
	NStubErrorClear();
	return N_OK;
}

/* RGB3 and BGR3 frames become Rgb8U images, GREY frames Grayscale8U ones. */
NM_API NResult NImageCreateFromVideoSampleN(HNObject hFormat, HNObject hSample, HNObject *phImage)
{
	NResult r = NStubCheckObject(hFormat, NStubTypeDefine("NVideoFormat", "NMediaFormat"), "hFormat");
	uint32_t subtype, width, height;
	if (r < 0 || (r = VideoFrameFormat(hFormat, &subtype, &width, &height)) < 0) return r;
	return NImageCreateFromDataExN(subtype == Grey ? Grayscale8U : Rgb8U, width, height, 0, 0, hSample, subtype == Bgr3 ? FlagSrcSwap : 0, phImage);
}

NM_API NResult NImageCreateFromVideoSample(HNObject hFormat, const void *sample, size_t sampleSize, HNObject *phImage)
{
	return WithSample(sample, sampleSize, [&](HNObject hSample) { return NImageCreateFromVideoSampleN(hFormat, hSample, phImage); });
}
