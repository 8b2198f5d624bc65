/*
 * Stand-in for the product's NMediaProc library: the spectrum operations of Ngip (FFT, IFFT, masks,
 * magnitude, optimal size), written from the managed callers in Neurotec.Media.Processing/src/Neurotec/Images/Processing/Ngip.cs.
 * The spectrum of a W x H grayscale image is two Grayscale64F images of W x H (real and imaginary part) in the
 * plain DFT order (the zero frequency at 0, 0) of the normalised grey values; the forward transform is not
 * scaled and the inverse divides by W H, so IFFT(FFT(image)) gives the image's values back (as Grayscale64F).
 * Powers of two go through a radix-2 FFT, other lengths through a direct DFT; the optimal size is the next
 * powers of two. A mask is a grayscale image of the spectrum's size whose normalised values scale it.
 */
#include "Proc.h"
#include <cmath>
#include <complex>
#include <vector>

using namespace nmedia;
using namespace nmproc;

namespace {

const uint32_t Grayscale64F = 0x00621001u;

typedef std::complex<double> Complex;

void Transform(std::vector<Complex> &v, bool inverse)
{
	size_t n = v.size();
	double sign = inverse ? 1 : -1;
	if (n & (n - 1))
	{
		std::vector<Complex> out(n);
		for (size_t k = 0; k < n; k++)
			for (size_t t = 0; t < n; t++) out[k] += v[t] * std::polar(1.0, sign * 2 * M_PI * (double)((k * t) % n) / n);
		v.swap(out);
		return;
	}
	for (size_t i = 1, j = 0; i < n; i++)
	{
		size_t bit = n >> 1;
		for (; j & bit; bit >>= 1) j ^= bit;
		j ^= bit;
		if (i < j) std::swap(v[i], v[j]);
	}
	for (size_t len = 2; len <= n; len <<= 1)
	{
		Complex w = std::polar(1.0, sign * 2 * M_PI / len);
		for (size_t i = 0; i < n; i += len)
		{
			Complex wk = 1;
			for (size_t k = 0; k < len / 2; k++, wk *= w)
			{
				Complex a = v[i + k], b = v[i + k + len / 2] * wk;
				v[i + k] = a + b;
				v[i + k + len / 2] = a - b;
			}
		}
	}
}

/* 2-D transform of a row-major W x H array: rows, then columns. */
void Transform2D(std::vector<Complex> &data, uint32_t w, uint32_t h, bool inverse)
{
	std::vector<Complex> line(w);
	for (uint32_t y = 0; y < h; y++)
	{
		std::copy(data.begin() + (size_t)y * w, data.begin() + (size_t)(y + 1) * w, line.begin());
		Transform(line, inverse);
		std::copy(line.begin(), line.end(), data.begin() + (size_t)y * w);
	}
	line.resize(h);
	for (uint32_t x = 0; x < w; x++)
	{
		for (uint32_t y = 0; y < h; y++) line[y] = data[(size_t)y * w + x];
		Transform(line, inverse);
		for (uint32_t y = 0; y < h; y++) data[(size_t)y * w + x] = line[y];
	}
	if (inverse)
		for (Complex &c : data) c /= (double)w * h;
}

NResult OpenSpectrum(HNObject hReal, HNObject hImaginary, View *re, View *im)
{
	NResult r = Open(hReal, "srcReal", PT_GRAYSCALE, re);
	if (r < 0 || (r = Open(hImaginary, "srcImaginary", PT_GRAYSCALE, im)) < 0) return r;
	return CheckSame(*re, *im, "srcImaginary");
}

uint32_t NextPowerOfTwo(uint32_t v)
{
	uint32_t p = 1;
	while (p < v && p < 0x80000000u) p <<= 1;
	return p;
}

} // namespace

NMP_API NResult NgipFFT(HNObject hSrc, HNObject *phReal, HNObject *phImaginary)
{
	if (!phReal) return NStubErrorNull("dstReal");
	if (!phImaginary) return NStubErrorNull("dstImaginary");
	View src, re, im;
	HNObject hRe, hIm;
	NResult r = Open(hSrc, "src", PT_GRAYSCALE, &src);
	if (r < 0 || (r = Create(Grayscale64F, src.width, src.height, 0, &src, &hRe, &re)) < 0) return r;
	if ((r = Create(Grayscale64F, src.width, src.height, 0, &src, &hIm, &im)) < 0) { NObjectUnref(hRe); return r; }
	std::vector<Complex> data((size_t)src.width * src.height);
	for (uint32_t y = 0; y < src.height; y++)
		for (uint32_t x = 0; x < src.width; x++) data[(size_t)y * src.width + x] = src.Get(x, y, 0);
	Transform2D(data, src.width, src.height, false);
	for (uint32_t y = 0; y < src.height; y++)
		for (uint32_t x = 0; x < src.width; x++)
		{
			re.Put(x, y, 0, data[(size_t)y * src.width + x].real());
			im.Put(x, y, 0, data[(size_t)y * src.width + x].imag());
		}
	*phReal = hRe;
	*phImaginary = hIm;
	return N_OK;
}

NMP_API NResult NgipIFFT(HNObject hReal, HNObject hImaginary, HNObject *phDst)
{
	if (!phDst) return NStubErrorNull("dst");
	View re, im, dst;
	HNObject h;
	NResult r = OpenSpectrum(hReal, hImaginary, &re, &im);
	if (r < 0 || (r = Create(Grayscale64F, re.width, re.height, 0, &re, &h, &dst)) < 0) return r;
	std::vector<Complex> data((size_t)re.width * re.height);
	for (uint32_t y = 0; y < re.height; y++)
		for (uint32_t x = 0; x < re.width; x++) data[(size_t)y * re.width + x] = Complex(re.Get(x, y, 0), im.Get(x, y, 0));
	Transform2D(data, re.width, re.height, true);
	for (uint32_t y = 0; y < re.height; y++)
		for (uint32_t x = 0; x < re.width; x++) dst.Put(x, y, 0, data[(size_t)y * re.width + x].real());
	*phDst = h;
	return N_OK;
}

NMP_API NResult NgipApplyMaskToSpectrum(HNObject hReal, HNObject hImaginary, HNObject hMask)
{
	View re, im, mask;
	NResult r = OpenSpectrum(hReal, hImaginary, &re, &im);
	if (r < 0 || (r = Open(hMask, "mask", PT_GRAYSCALE, &mask)) < 0) return r;
	if (mask.width != re.width || mask.height != re.height)
		return NStubErrorParam(N_E_ARGUMENT, "mask", "The mask (%ux%u) differs in size from the spectrum (%ux%u)", mask.width, mask.height, re.width, re.height);
	for (uint32_t y = 0; y < re.height; y++)
		for (uint32_t x = 0; x < re.width; x++)
		{
			double m = mask.Get(x, y, 0);
			re.Put(x, y, 0, re.Get(x, y, 0) * m);
			im.Put(x, y, 0, im.Get(x, y, 0) * m);
		}
	return N_OK;
}

NMP_API NResult NgipCreateMagnitudeFromSpectrum(HNObject hReal, HNObject hImaginary, HNObject *phMagnitude)
{
	if (!phMagnitude) return NStubErrorNull("magnitude");
	View re, im, dst;
	HNObject h;
	NResult r = OpenSpectrum(hReal, hImaginary, &re, &im);
	if (r < 0 || (r = Create(Grayscale64F, re.width, re.height, 0, &re, &h, &dst)) < 0) return r;
	for (uint32_t y = 0; y < re.height; y++)
		for (uint32_t x = 0; x < re.width; x++) dst.Put(x, y, 0, std::hypot(re.Get(x, y, 0), im.Get(x, y, 0)));
	*phMagnitude = h;
	return N_OK;
}

NMP_API NResult NgipFFTGetOptimalSize(HNObject hSrc, uint32_t *pWidth, uint32_t *pHeight)
{
	if (!pWidth) return NStubErrorNull("width");
	if (!pHeight) return NStubErrorNull("height");
	View src;
	NResult r = Open(hSrc, "src", PT_GRAYSCALE, &src);
	if (r < 0) return r;
	*pWidth = NextPowerOfTwo(src.width);
	*pHeight = NextPowerOfTwo(src.height);
	return N_OK;
}
