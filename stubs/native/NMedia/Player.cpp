/*
 * Stand-in for the product's NMedia library: NAudioPlayer and NWaveformRenderer. There is no
 * sound device here, so the player keeps only its state and a position that advances with the
 * clock while it plays and stops at the end of the sound. The renderer draws the minimum and
 * maximum of the samples of each image column as a vertical line over the background.
 */
#include "Media.h"
#include <algorithm>
#include <chrono>
#include <cmath>
#include <cstring>
#include <mutex>

using namespace nmedia;

extern "C" NResult NArrayGetCount(HNObject hArray, int32_t *pValue);
extern "C" NResult NArrayCopyTo(HNObject hArray, void *arValues, size_t valuesSize);
extern "C" NResult NArrayGetElementType(HNObject hArray, HNObject *phValue);
extern "C" NResult NSoundBufferGetSoundFormat(HNObject h, uint32_t *pValue);
extern "C" NResult NSoundBufferGetSampleRate(HNObject h, int32_t *pValue);
extern "C" NResult NSoundBufferGetLength(HNObject h, int32_t *pValue);
extern "C" NResult NSoundBufferCopyToDataN(HNObject h, uint32_t dstFormat, int32_t dstRate, int32_t dstCount, HNObject hDstSamples, int32_t dstIndex, uint32_t flags);

namespace {

const uint32_t Mono64F = 0x00621001u;

double Now()
{
	return std::chrono::duration<double>(std::chrono::steady_clock::now().time_since_epoch()).count();
}

struct Player {
	std::mutex lock;
	double duration = 0, position = 0, startedAt = 0;
	bool playing = false;

	/* The position, moved on by the time played; playing ends at the end of the sound. */
	double Position()
	{
		if (playing)
		{
			double now = Now(), p = position + (now - startedAt);
			if (p >= duration) { p = duration; playing = false; }
			position = p;
			startedAt = now;
		}
		return position;
	}
};

void FreePlayer(void *p) { delete (Player *)p; }

HNObject PlayerType() { return NStubTypeDefine("NAudioPlayer", "NObject"); }

NResult CheckPlayer(HNObject h, Player **pp)
{
	NResult r = NStubCheckObject(h, PlayerType(), "hPlayer");
	if (r < 0) return r;
	*pp = (Player *)NStubObjectGetNative(h);
	return *pp ? N_OK : NStubErrorParam(N_E_ARGUMENT, "hPlayer", "Not a player");
}

/* All samples of a sound buffer as mono doubles. */
NResult MonoSamples(HNObject hSound, std::vector<double> &samples, int32_t *pRate)
{
	int32_t length = 0;
	NResult r = NSoundBufferGetLength(hSound, &length);
	if (r < 0 || (r = NSoundBufferGetSampleRate(hSound, pRate)) < 0) return r;
	HNObject hBuffer = NStubBufferCreate(nullptr, sizeof(double) * (size_t)std::max(length, 1));
	r = NSoundBufferCopyToDataN(hSound, Mono64F, *pRate, length, hBuffer, 0, 0);
	if (r >= 0)
	{
		const double *p = (const double *)NStubBufferPtr(hBuffer, nullptr);
		samples.assign(p, p + length);
	}
	NObjectUnref(hBuffer);
	return r;
}

/* A colour property (an array of 1, 3 or 4 channel values, bytes or 0..1 numbers) as RGBA. */
void Color(HNObject h, const char *name, const double defaultRgba[4], double rgba[4])
{
	memcpy(rgba, defaultRgba, 4 * sizeof(double));
	HNObject hArray = NStubGetObj(h, name);
	int32_t count = 0;
	HNObject hType = nullptr;
	if (!hArray || NArrayGetCount(hArray, &count) < 0 || count < 1 || count > 4 || NArrayGetElementType(hArray, &hType) < 0) return;
	const char *type = NStubTypeName(hType);
	double v[4] = { 0, 0, 0, 1 };
	if (!strcmp(type, "NDouble")) NArrayCopyTo(hArray, v, count * sizeof(double));
	else if (!strcmp(type, "NSingle")) { float f[4]; NArrayCopyTo(hArray, f, count * sizeof(float)); for (int i = 0; i < count; i++) v[i] = f[i]; }
	else if (!strcmp(type, "NUInt8")) { uint8_t b[4]; NArrayCopyTo(hArray, b, count); for (int i = 0; i < count; i++) v[i] = b[i] / 255.0; }
	else if (!strcmp(type, "NInt32")) { int32_t b[4]; NArrayCopyTo(hArray, b, count * sizeof(int32_t)); for (int i = 0; i < count; i++) v[i] = b[i] / 255.0; }
	else return;
	if (count < 3) { rgba[0] = rgba[1] = rgba[2] = v[0]; rgba[3] = count == 2 ? v[1] : 1; }
	else { memcpy(rgba, v, 3 * sizeof(double)); rgba[3] = count == 4 ? v[3] : 1; }
}

} // namespace

/* ---- NAudioPlayer ---- */

NM_API NResult NAudioPlayerCreate(HNObject *phPlayer)
{
	if (!phPlayer) return NStubErrorNull("phPlayer");
	*phPlayer = NStubObjectCreate(PlayerType());
	NStubObjectSetNative(*phPlayer, new Player(), FreePlayer);
	return N_OK;
}

NM_API NResult NAudioPlayerSetSoundBuffer(HNObject hPlayer, HNObject hSoundBuffer)
{
	Player *p;
	NResult r = CheckPlayer(hPlayer, &p);
	if (r < 0) return r;
	int32_t length = 0, rate = 1;
	if (hSoundBuffer && ((r = NSoundBufferGetLength(hSoundBuffer, &length)) < 0 || (r = NSoundBufferGetSampleRate(hSoundBuffer, &rate)) < 0)) return r;
	if ((r = NStubSet(hPlayer, "SoundBuffer", NSK_OBJ, &hSoundBuffer, sizeof(hSoundBuffer))) < 0) return r;
	std::lock_guard<std::mutex> guard(p->lock);
	p->duration = hSoundBuffer ? (double)length / rate : 0;
	p->position = 0;
	p->playing = false;
	return N_OK;
}

NM_API NResult NAudioPlayerPlay(HNObject hPlayer)
{
	Player *p;
	NResult r = CheckPlayer(hPlayer, &p);
	if (r < 0) return r;
	if (!NStubGetObj(hPlayer, "SoundBuffer")) return NStubError(N_E_INVALID_OPERATION, "The player has no sound buffer");
	std::lock_guard<std::mutex> guard(p->lock);
	if (p->Position() >= p->duration) p->position = 0;
	p->playing = p->duration > 0;
	p->startedAt = Now();
	return N_OK;
}

NM_API NResult NAudioPlayerPause(HNObject hPlayer)
{
	Player *p;
	NResult r = CheckPlayer(hPlayer, &p);
	if (r < 0) return r;
	std::lock_guard<std::mutex> guard(p->lock);
	p->Position();
	p->playing = false;
	return N_OK;
}

NM_API NResult NAudioPlayerStop(HNObject hPlayer)
{
	Player *p;
	NResult r = CheckPlayer(hPlayer, &p);
	if (r < 0) return r;
	std::lock_guard<std::mutex> guard(p->lock);
	p->playing = false;
	p->position = 0;
	return N_OK;
}

NM_API NResult NAudioPlayerGetPositionSeconds(HNObject hPlayer, double *pValue)
{
	Player *p;
	NResult r = CheckPlayer(hPlayer, &p);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	std::lock_guard<std::mutex> guard(p->lock);
	*pValue = p->Position();
	return N_OK;
}

NM_API NResult NAudioPlayerSetPositionSeconds(HNObject hPlayer, double value)
{
	Player *p;
	NResult r = CheckPlayer(hPlayer, &p);
	if (r < 0) return r;
	std::lock_guard<std::mutex> guard(p->lock);
	if (!(value >= 0 && value <= p->duration)) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Position %g lies outside the sound (%g s)", value, p->duration);
	p->position = value;
	p->startedAt = Now();
	return N_OK;
}

NM_API NResult NAudioPlayerGetIsPlaying(HNObject hPlayer, NBool *pValue)
{
	Player *p;
	NResult r = CheckPlayer(hPlayer, &p);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	std::lock_guard<std::mutex> guard(p->lock);
	p->Position();
	*pValue = p->playing;
	return N_OK;
}

/* ---- NWaveformRenderer ---- */

NM_API NResult NWaveformRendererCreate(HNObject *phRenderer)
{
	if (!phRenderer) return NStubErrorNull("phRenderer");
	*phRenderer = NStubObjectCreate(NStubTypeDefine("NWaveformRenderer", "NObject"));
	return N_OK;
}

NM_API NResult NWaveformRendererSetSoundBuffer(HNObject hRenderer, HNObject hSoundBuffer)
{
	NResult r = NStubCheckObject(hRenderer, NStubTypeDefine("NWaveformRenderer", "NObject"), "hRenderer");
	return r < 0 ? r : NStubSet(hRenderer, "SoundBuffer", NSK_OBJ, &hSoundBuffer, sizeof(hSoundBuffer));
}

NM_API NResult NWaveformRendererRender(HNObject hRenderer, double startSeconds, double endSeconds, HNObject hImage)
{
	NResult r = NStubCheckObject(hRenderer, NStubTypeDefine("NWaveformRenderer", "NObject"), "hRenderer");
	Image *img;
	if (r < 0 || (r = CheckImage(hImage, "hImage", &img)) < 0) return r;
	HNObject hSound = NStubGetObj(hRenderer, "SoundBuffer");
	if (!hSound) return NStubError(N_E_INVALID_OPERATION, "The renderer has no sound buffer");
	if (!(startSeconds >= 0 && endSeconds > startSeconds)) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Invalid time range %g to %g", startSeconds, endSeconds);
	std::vector<double> samples;
	int32_t rate = 1;
	if ((r = MonoSamples(hSound, samples, &rate)) < 0) return r;
	static const double White[4] = { 1, 1, 1, 1 }, Black[4] = { 0, 0, 0, 1 };
	double background[4], foreground[4];
	Color(hRenderer, "BackgroundColor", White, background);
	Color(hRenderer, "ForegroundColor", Black, foreground);
	PixelArea a = AreaOf(img);
	double perColumn = (endSeconds - startSeconds) * rate / img->width;
	for (uint32_t x = 0; x < img->width; x++)
	{
		/* The column's samples, at least the one nearest to its start. */
		int64_t first = (int64_t)(startSeconds * rate + x * perColumn), last = (int64_t)(startSeconds * rate + (x + 1) * perColumn);
		double lo = 0, hi = 0;
		bool any = false;
		for (int64_t i = first; i <= std::max(first, last - 1); i++)
		{
			if (i < 0 || i >= (int64_t)samples.size()) continue;
			lo = any ? std::min(lo, samples[i]) : samples[i];
			hi = any ? std::max(hi, samples[i]) : samples[i];
			any = true;
		}
		/* Amplitude +1 is the top row, -1 the bottom one. */
		double half = (img->height - 1) / 2.0;
		long top = lround(half - std::min(1.0, hi) * half), bottom = lround(half - std::max(-1.0, lo) * half);
		for (uint32_t y = 0; y < img->height; y++)
			WritePixel(a, a.data + (size_t)y * a.stride, x, any && (long)y >= top && (long)y <= bottom ? foreground : background);
	}
	return N_OK;
}
