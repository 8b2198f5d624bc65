/*
 * Stand-in for the product's NMediaProc library: sound processing (NSoundProc), written from the managed
 * callers in Neurotec.Media.Processing/src/Neurotec/Sound/Processing. Sound buffers are the NMedia stand-in's, read and
 * made through its exports; samples are taken as normalised values in [-1, 1] (NMedia's conversion to 64F).
 * The sound level is the root mean square of all samples of all channels (0 for silence or no samples).
 * Resampling gives a buffer of the same format at the new rate, round(length * newRate / rate) samples long:
 * Fastest holds the previous sample, Default and MediumQuality interpolate linearly, BestQuality sums a
 * Lanczos (a = 4) windowed sinc, low-passed below the lower of the two Nyquist frequencies.
 */
#include "Proc.h"
#include <algorithm>
#include <cmath>
#include <vector>

using namespace nmedia;
using namespace nmproc;

namespace {

struct SoundFns {
	NResult (*getFormat)(HNObject, uint32_t *);
	NResult (*getRate)(HNObject, int32_t *);
	NResult (*getLength)(HNObject, int32_t *);
	NResult (*copyTo)(HNObject, uint32_t, int32_t, int32_t, HNObject, int32_t, uint32_t);
	NResult (*create)(uint32_t, int32_t, int32_t, uint32_t, HNObject *);
	NResult (*copyFrom)(HNObject, uint32_t, int32_t, int32_t, HNObject, int32_t, uint32_t);
};

NResult Fns(SoundFns *f)
{
	if (!(*(void **)&f->getFormat = MediaFn("NSoundBufferGetSoundFormat")) || !(*(void **)&f->getRate = MediaFn("NSoundBufferGetSampleRate"))
		|| !(*(void **)&f->getLength = MediaFn("NSoundBufferGetLength")) || !(*(void **)&f->copyTo = MediaFn("NSoundBufferCopyToDataN"))
		|| !(*(void **)&f->create = MediaFn("NSoundBufferCreate")) || !(*(void **)&f->copyFrom = MediaFn("NSoundBufferCopyFromDataN")))
		return N_E_ENTRY_POINT_NOT_FOUND;
	return N_OK;
}

/* The 64F format with the channels of format (Mono64F, Stereo64F). */
uint32_t Float64Of(uint32_t format) { return (format & 0xFFu) | ((uint32_t)FmtChannels(format) << 12) | (CF_FLOAT << 16) | (6u << 20); }

/* The samples of hSound as normalised doubles (interleaved), with its format, rate and length. */
NResult Read(const SoundFns &f, HNObject hSound, uint32_t *pFormat, int32_t *pRate, int32_t *pLength, std::vector<double> &samples)
{
	NResult r;
	if (!hSound) return NStubErrorNull("hSoundBuffer");
	if ((r = f.getFormat(hSound, pFormat)) < 0 || (r = f.getRate(hSound, pRate)) < 0 || (r = f.getLength(hSound, pLength)) < 0) return r;
	size_t n = (size_t)*pLength * FmtChannels(*pFormat);
	HNObject hBuffer = NStubBufferCreate(nullptr, std::max<size_t>(n, 1) * sizeof(double));
	if ((r = f.copyTo(hSound, Float64Of(*pFormat), *pRate, *pLength, hBuffer, 0, 0)) >= 0)
	{
		const double *p = (const double *)NStubBufferPtr(hBuffer, nullptr);
		samples.assign(p, p + n);
	}
	NObjectUnref(hBuffer);
	return r;
}

double Sinc(double x) { return x == 0 ? 1 : std::sin(M_PI * x) / (M_PI * x); }

} // namespace

NMP_API NResult NspGetSoundLevel(HNObject hSound, double *pLevel)
{
	if (!pLevel) return NStubErrorNull("soundLevel");
	SoundFns f;
	uint32_t format;
	int32_t rate, length;
	std::vector<double> s;
	NResult r = Fns(&f);
	if (r < 0 || (r = Read(f, hSound, &format, &rate, &length, s)) < 0) return r;
	double sum = 0;
	for (double v : s) sum += v * v;
	*pLevel = s.empty() ? 0 : std::sqrt(sum / s.size());
	return N_OK;
}

NMP_API NResult NspResample(HNObject hSound, int32_t newRate, int32_t method, HNObject *phResult)
{
	if (!phResult) return NStubErrorNull("hValue");
	if (newRate <= 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "newSampleRate", "newSampleRate must be positive");
	if (method < 0 || method > 3) return NStubErrorParam(N_E_INVALID_ENUM_ARGUMENT, "method", "Unknown resample method %d", method);
	SoundFns f;
	uint32_t format;
	int32_t rate, length;
	std::vector<double> s;
	NResult r = Fns(&f);
	if (r < 0 || (r = Read(f, hSound, &format, &rate, &length, s)) < 0) return r;
	int channels = FmtChannels(format);
	int32_t newLength = (int32_t)std::llround((double)length * newRate / rate);
	std::vector<double> out((size_t)newLength * channels);
	double step = (double)rate / newRate, fc = std::min(1.0, (double)newRate / rate), a = 4;
	auto at = [&](int64_t i, int c) { return s[(size_t)std::max<int64_t>(0, std::min<int64_t>(i, length - 1)) * channels + c]; };
	for (int32_t i = 0; i < newLength; i++)
	{
		double t = i * step;
		int64_t i0 = (int64_t)std::floor(t);
		for (int c = 0; c < channels; c++)
		{
			double v;
			if (method == 1) v = at(i0, c);
			else if (method != 3) v = at(i0, c) + (t - i0) * (at(i0 + 1, c) - at(i0, c));
			else
			{
				double sum = 0, weights = 0, half = a / fc;
				for (int64_t k = (int64_t)std::ceil(t - half); k <= (int64_t)std::floor(t + half); k++)
				{
					if (k < 0 || k >= length) continue;
					double u = fc * (t - k), w = Sinc(u) * Sinc(u / a);
					sum += s[(size_t)k * channels + c] * w;
					weights += w;
				}
				v = weights != 0 ? sum / weights : 0;
			}
			out[(size_t)i * channels + c] = v;
		}
	}
	HNObject h, hBuffer;
	if ((r = f.create(format, newRate, newLength, 0, &h)) < 0) return r;
	hBuffer = NStubBufferCreate(out.empty() ? nullptr : out.data(), std::max<size_t>(out.size(), 1) * sizeof(double));
	r = f.copyFrom(h, Float64Of(format), newRate, newLength, hBuffer, 0, 0);
	NObjectUnref(hBuffer);
	if (r < 0) { NObjectUnref(h); return r; }
	*phResult = h;
	return N_OK;
}
