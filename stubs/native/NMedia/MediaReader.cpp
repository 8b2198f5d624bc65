/*
 * Stand-in for the product's NMedia library: NMediaReader over files, namely WAV sound (read in
 * samples of a tenth of a second) and this library's private video files (read a frame at a
 * time). Time stamps, durations, positions and lengths are in ticks of 100 ns. There are no live
 * devices here.
 */
#include "Media.h"
#include <algorithm>
#include <cstring>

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

namespace {

const int64_t TicksPerSecond = 10000000;
enum { MT_AUDIO = 1, MT_VIDEO = 2 };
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
