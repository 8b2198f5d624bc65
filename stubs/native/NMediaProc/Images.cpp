/*
 * Stand-in for the product's NMediaProc library: the grayscale (Ngip) and RGB (Nrgbip) image operations,
 * written from the managed callers in Neurotec.Media.Processing/src/Neurotec/Images/Processing. Each operation comes as
 * <Op> (a new image of the source's format), <Op>Dst (into an image of the same format and size) and
 * <Op>Same (in place). Values are normalised channel values (see Proc.h); the alpha channel is kept unless
 * an operation names it. The conventions the callers leave open:
 * - brightness/contrast: v' = (v - 0.5) * tan((contrast + 1) * pi / 4) + 0.5 + brightness, so 0, 0 changes
 *   nothing; brightness is a share of the full range, contrast runs from -1 (flat grey) towards 1.
 * - colour matrix: 3 rows of 4 doubles, out[i] = m[i][0] r + m[i][1] g + m[i][2] b + m[i][3].
 * - alpha blends: result = B + M (A - B) + offset, over A's format and size (B must match): the single
 *   alpha is M = alpha I, the colour form M = diag(r, g, b) with a for the alpha channel, the matrix form
 *   M and the offsets are the colour matrix above.
 * - scale: nearest neighbour or bilinear from a source rectangle to a destination rectangle.
 * - rotated copy: the (2 radiusX + 1) x (2 radiusY + 1) box centred on (centerX, centerY), turned by angle
 *   degrees (x right, y down), fills the result, sampled bilinearly; what falls outside the source is the
 *   background (Ngip: a grey level 0-255; Nrgbip: the colour, or the nearest edge pixel when
 *   interpolateBackground is set).
 */
#include "Proc.h"
#include <dlfcn.h>
#include <algorithm>
#include <cmath>
#include <cstring>
#include <mutex>
#include <string>

using namespace nmedia;
using namespace nmproc;

namespace nmproc {

void *MediaFn(const char *name)
{
	static void *lib = nullptr;
	static std::mutex mtx;
	std::lock_guard<std::mutex> g(mtx);
	if (!lib)
	{
		Dl_info info;
		std::string path = "libNMedia.so";
		if (dladdr((void *)&MediaFn, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
			path = std::string(info.dli_fname, strrchr(info.dli_fname, '/') + 1) + path;
		if (!(lib = dlopen(path.c_str(), RTLD_NOW)))
		{
			NStubError(N_E_DLL_NOT_FOUND, "Can not load %s: %s", path.c_str(), dlerror());
			return nullptr;
		}
	}
	void *p = dlsym(lib, name);
	if (!p) NStubError(N_E_ENTRY_POINT_NOT_FOUND, "libNMedia.so lacks %s", name);
	return p;
}

double View::Get(uint32_t x, uint32_t y, int c) const
{
	const uint8_t *p = data + (size_t)y * img->stride + ((size_t)x * channels + c) * (bits / 8);
	switch (bits)
	{
	case 8: return cf == CF_SIGNED ? (*(const int8_t *)p + 128) / 255.0 : *p / 255.0;
	case 16: { uint16_t v; memcpy(&v, p, 2); return cf == CF_SIGNED ? ((int16_t)v + 32768.0) / 65535.0 : v / 65535.0; }
	case 32:
	{
		if (cf == CF_FLOAT) { float f; memcpy(&f, p, 4); return f; }
		uint32_t v; memcpy(&v, p, 4);
		return cf == CF_SIGNED ? ((int32_t)v + 2147483648.0) / 4294967295.0 : v / 4294967295.0;
	}
	default:
	{
		if (cf == CF_FLOAT) { double d; memcpy(&d, p, 8); return d; }
		uint64_t v; memcpy(&v, p, 8);
		return cf == CF_SIGNED ? ((double)(int64_t)v + 9223372036854775808.0) / 18446744073709551615.0 : v / 18446744073709551615.0;
	}
	}
}

void View::Put(uint32_t x, uint32_t y, int c, double v) const
{
	uint8_t *p = data + (size_t)y * img->stride + ((size_t)x * channels + c) * (bits / 8);
	if (cf == CF_FLOAT)
	{
		if (bits == 32) { float f = (float)v; memcpy(p, &f, 4); }
		else memcpy(p, &v, 8);
		return;
	}
	v = std::max(0.0, std::min(1.0, v));
	switch (bits)
	{
	case 8: { long u = lround(v * 255); *p = (uint8_t)(cf == CF_SIGNED ? u - 128 : u); break; }
	case 16: { long u = lround(v * 65535); uint16_t s = (uint16_t)(cf == CF_SIGNED ? u - 32768 : u); memcpy(p, &s, 2); break; }
	case 32: { uint32_t s = (uint32_t)llround(v * 4294967295.0); if (cf == CF_SIGNED) s ^= 0x80000000u; memcpy(p, &s, 4); break; }
	default: { uint64_t s = (uint64_t)(v * 18446744073709551615.0); if (cf == CF_SIGNED) s ^= 0x8000000000000000ull; memcpy(p, &s, 8); break; }
	}
}

double View::Sample(double x, double y, int c, bool bilinear) const
{
	x = std::max(0.0, std::min(x, width - 1.0));
	y = std::max(0.0, std::min(y, height - 1.0));
	if (!bilinear) return Get((uint32_t)lround(x), (uint32_t)lround(y), c);
	uint32_t x0 = (uint32_t)x, y0 = (uint32_t)y, x1 = std::min(x0 + 1, width - 1), y1 = std::min(y0 + 1, height - 1);
	double fx = x - x0, fy = y - y0;
	return (Get(x0, y0, c) * (1 - fx) + Get(x1, y0, c) * fx) * (1 - fy) + (Get(x0, y1, c) * (1 - fx) + Get(x1, y1, c) * fx) * fy;
}

NResult Open(HNObject h, const char *param, int pixelType, View *v)
{
	NResult r = NStubCheckObject(h, NStubTypeDefine("NImage", "NObject"), param);
	if (r < 0) return r;
	Image *img = (Image *)NStubObjectGetNative(h);
	if (!img) return NStubErrorParam(N_E_ARGUMENT, param, "The image has no pixels");
	uint32_t f = img->format;
	if (FmtType(f) != pixelType)
		return NStubErrorParam(N_E_ARGUMENT, param, "The image is not %s (pixel format 0x%08X)", pixelType == PT_RGB ? "RGB" : "grayscale", f);
	if (FmtIndexed(f) || FmtSeparated(f) || FmtBitsPerChannel(f) < 8)
		return NStubErrorParam(N_E_NOT_SUPPORTED, param, "Pixel format 0x%08X is not supported (indexed, separated or under 8 bits a channel)", f);
	*v = View{ h, img, img->width, img->height, FmtChannels(f), FmtChannels(f) - (FmtExtra(f) ? 1 : 0), FmtBitsPerChannel(f), FmtChannelFormat(f), ImageData(img) };
	return N_OK;
}

NResult Create(uint32_t format, uint32_t width, uint32_t height, size_t stride, const View *resolutionOf, HNObject *ph, View *v)
{
	typedef NResult (*CreateFn)(uint32_t, uint32_t, uint32_t, size_t, uint32_t, HNObject *);
	CreateFn create = (CreateFn)MediaFn("NImageCreateEx");
	if (!create) return N_E_ENTRY_POINT_NOT_FOUND;
	HNObject h = nullptr;
	NResult r = create(format, width, height, stride, 0, &h);
	if (r >= 0 && (r = Open(h, "hResultImage", FmtType(format), v)) < 0) NObjectUnref(h);
	if (r < 0) return r;
	if (resolutionOf)
	{
		v->img->horzResolution = resolutionOf->img->horzResolution;
		v->img->vertResolution = resolutionOf->img->vertResolution;
	}
	*ph = h;
	return N_OK;
}

NResult CheckSame(const View &a, const View &b, const char *param)
{
	if (a.img->format != b.img->format || a.width != b.width || a.height != b.height)
		return NStubErrorParam(N_E_ARGUMENT, param, "The images differ in format or size (0x%08X %ux%u, 0x%08X %ux%u)",
			a.img->format, a.width, a.height, b.img->format, b.width, b.height);
	return N_OK;
}

} // namespace nmproc

namespace {

/* A per-pixel operation of one or two images: Apply fills the normalised channel values of pixel x, y. */
struct PixelOp {
	virtual void Apply(const View &a, const View *b, uint32_t x, uint32_t y, double *out) const = 0;
};

void Run(const PixelOp &op, const View &a, const View *b, const View &dst)
{
	double out[4];
	for (uint32_t y = 0; y < a.height; y++)
		for (uint32_t x = 0; x < a.width; x++)
		{
			op.Apply(a, b, x, y, out);
			for (int c = 0; c < dst.channels; c++) dst.Put(x, y, c, out[c]);
		}
}

/* The three forms over one image (hB NULL) or two: a new image (phResult), into hDst, or in place (both NULL). */
NResult Forms(int type, const PixelOp &op, HNObject hA, HNObject hB, HNObject hDst, HNObject *phResult)
{
	View a, b, dst;
	NResult r = Open(hA, hB ? "hImageA" : "hImage", type, &a);
	if (r < 0 || (hB && ((r = Open(hB, "hImageB", type, &b)) < 0 || (r = CheckSame(a, b, "hImageB")) < 0))) return r;
	if (phResult)
	{
		HNObject h;
		if ((r = Create(a.img->format, a.width, a.height, 0, &a, &h, &dst)) < 0) return r;
		Run(op, a, hB ? &b : nullptr, dst);
		*phResult = h;
		return N_OK;
	}
	if (!hDst) dst = a;
	else if ((r = Open(hDst, hB ? "hResultImage" : "hDstImage", type, &dst)) < 0 || (r = CheckSame(a, dst, hB ? "hResultImage" : "hDstImage")) < 0) return r;
	Run(op, a, hB ? &b : nullptr, dst);
	return N_OK;
}

NResult NullOut(HNObject *ph, const char *param) { return ph ? N_OK : NStubErrorNull(param); }

struct Invert : PixelOp {
	void Apply(const View &a, const View *, uint32_t x, uint32_t y, double *out) const override
	{
		for (int c = 0; c < a.channels; c++) out[c] = c < a.colors ? 1 - a.Get(x, y, c) : a.Get(x, y, c);
	}
};

struct BrightnessContrast : PixelOp {
	double brightness[3], factor[3];
	BrightnessContrast(double rb, double rc, double gb, double gc, double bb, double bc)
		: brightness{ rb, gb, bb }, factor{ std::tan((rc + 1) * M_PI / 4), std::tan((gc + 1) * M_PI / 4), std::tan((bc + 1) * M_PI / 4) } {}
	void Apply(const View &a, const View *, uint32_t x, uint32_t y, double *out) const override
	{
		for (int c = 0; c < a.channels; c++)
			out[c] = c < a.colors ? (a.Get(x, y, c) - 0.5) * factor[c] + 0.5 + brightness[c] : a.Get(x, y, c);
	}
};

struct ColorMatrix : PixelOp {
	const double *m;
	explicit ColorMatrix(const double *matrix) : m(matrix) {}
	void Apply(const View &a, const View *, uint32_t x, uint32_t y, double *out) const override
	{
		double v[3] = { a.Get(x, y, 0), a.Get(x, y, 1), a.Get(x, y, 2) };
		for (int i = 0; i < 3; i++) out[i] = m[i * 4] * v[0] + m[i * 4 + 1] * v[1] + m[i * 4 + 2] * v[2] + m[i * 4 + 3];
		if (a.channels > 3) out[3] = a.Get(x, y, 3);
	}
};

/* result = B + M (A - B) + offset; M is 3x4 (colours, offsets last) and alpha the weight of the alpha channel. */
struct Blend : PixelOp {
	double m[12] = {}, alpha;
	Blend(const double *matrix, double alphaWeight) : alpha(alphaWeight) { memcpy(m, matrix, sizeof(m)); }
	Blend(double r, double g, double b, double a) : alpha(a) { m[0] = r; m[5] = g; m[10] = b; }
	void Apply(const View &a, const View *b, uint32_t x, uint32_t y, double *out) const override
	{
		double d[3];
		for (int c = 0; c < 3; c++) d[c] = a.Get(x, y, c) - b->Get(x, y, c);
		for (int i = 0; i < 3; i++) out[i] = b->Get(x, y, i) + m[i * 4] * d[0] + m[i * 4 + 1] * d[1] + m[i * 4 + 2] * d[2] + m[i * 4 + 3];
		if (a.channels > 3) out[3] = b->Get(x, y, 3) + alpha * (a.Get(x, y, 3) - b->Get(x, y, 3));
	}
};

/* One brightness and contrast for every colour channel (a grey image has one). */
struct SameBrightnessContrast : BrightnessContrast {
	SameBrightnessContrast(double b, double c) : BrightnessContrast(b, c, b, c, b, c) {}
};

NResult ScaleArea(const View &src, uint32_t srcLeft, uint32_t srcTop, uint32_t srcWidth, uint32_t srcHeight,
	const View &dst, uint32_t dstLeft, uint32_t dstTop, uint32_t dstWidth, uint32_t dstHeight, int32_t mode)
{
	if (mode != 0 && mode != 1) return NStubErrorParam(N_E_INVALID_ENUM_ARGUMENT, "interpolationMode", "Unknown interpolation mode %d", mode);
	if (!srcWidth || !srcHeight || (uint64_t)srcLeft + srcWidth > src.width || (uint64_t)srcTop + srcHeight > src.height)
		return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "The source rectangle is empty or lies outside the source image");
	if ((uint64_t)dstLeft + dstWidth > dst.width || (uint64_t)dstTop + dstHeight > dst.height)
		return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "The destination rectangle lies outside the destination image");
	if (src.img->format != dst.img->format) return NStubErrorParam(N_E_ARGUMENT, "hDstImage", "The images differ in pixel format");
	double sx = (double)srcWidth / dstWidth, sy = (double)srcHeight / dstHeight;
	for (uint32_t y = 0; y < dstHeight; y++)
		for (uint32_t x = 0; x < dstWidth; x++)
		{
			/* the centre of the destination pixel in source pixel-centre coordinates */
			double fx = srcLeft + (x + 0.5) * sx - 0.5, fy = srcTop + (y + 0.5) * sy - 0.5;
			fx = std::max((double)srcLeft, std::min(fx, srcLeft + srcWidth - 1.0));
			fy = std::max((double)srcTop, std::min(fy, srcTop + srcHeight - 1.0));
			for (int c = 0; c < dst.channels; c++) dst.Put(dstLeft + x, dstTop + y, c, src.Sample(fx, fy, c, mode == 1));
		}
	return N_OK;
}

NResult Scale(int type, HNObject hSrc, uint32_t srcLeft, uint32_t srcTop, uint32_t srcWidth, uint32_t srcHeight,
	uint32_t dstWidth, uint32_t dstHeight, int32_t mode, HNObject *phResult)
{
	View src, dst;
	HNObject h;
	NResult r = NullOut(phResult, "phResultImage");
	if (r < 0 || (r = Open(hSrc, "hSrcImage", type, &src)) < 0 || (r = Create(src.img->format, dstWidth, dstHeight, 0, &src, &h, &dst)) < 0) return r;
	if ((r = ScaleArea(src, srcLeft, srcTop, srcWidth, srcHeight, dst, 0, 0, dstWidth, dstHeight, mode)) < 0) { NObjectUnref(h); return r; }
	*phResult = h;
	return N_OK;
}

NResult ScaleDst(int type, HNObject hSrc, uint32_t srcLeft, uint32_t srcTop, uint32_t srcWidth, uint32_t srcHeight,
	HNObject hDst, uint32_t dstLeft, uint32_t dstTop, uint32_t dstWidth, uint32_t dstHeight, int32_t mode)
{
	View src, dst;
	NResult r = Open(hSrc, "hSrcImage", type, &src);
	if (r < 0 || (r = Open(hDst, "hDstImage", type, &dst)) < 0) return r;
	return ScaleArea(src, srcLeft, srcTop, srcWidth, srcHeight, dst, dstLeft, dstTop, dstWidth, dstHeight, mode);
}

/* background: normalised colour, or NULL for the nearest edge pixel */
void Rotate(const View &src, const View &dst, int32_t cx, int32_t cy, double angle, int32_t rx, int32_t ry, const double *background)
{
	double a = angle * M_PI / 180, cs = std::cos(a), sn = std::sin(a);
	double sx = (2.0 * rx + 1) / dst.width, sy = (2.0 * ry + 1) / dst.height;
	for (uint32_t y = 0; y < dst.height; y++)
		for (uint32_t x = 0; x < dst.width; x++)
		{
			double dx = (x + 0.5) * sx - 0.5 - rx, dy = (y + 0.5) * sy - 0.5 - ry;
			double fx = cx + dx * cs - dy * sn, fy = cy + dx * sn + dy * cs;
			bool inside = fx > -0.5 && fy > -0.5 && fx < src.width - 0.5 && fy < src.height - 0.5;
			for (int c = 0; c < dst.channels; c++)
				dst.Put(x, y, c, inside || !background ? src.Sample(fx, fy, c, true) : c < dst.colors ? background[c] : 1.0);
		}
}

NResult RotatedCopy(int type, HNObject hImage, HNObject hDst, int32_t cx, int32_t cy, double angle, int32_t rx, int32_t ry, const double *background,
	uint32_t width, uint32_t height, size_t stride, HNObject *phResult)
{
	View src, dst;
	HNObject h = nullptr;
	NResult r = Open(hImage, "hImage", type, &src);
	if (r < 0) return r;
	if (hDst)
	{
		if ((r = Open(hDst, "hDstImage", type, &dst)) < 0) return r;
		if (dst.img->format != src.img->format) return NStubErrorParam(N_E_ARGUMENT, "hDstImage", "The images differ in pixel format");
	}
	else if ((r = NullOut(phResult, "hResultImage")) < 0 || (r = Create(src.img->format, width, height, stride, &src, &h, &dst)) < 0) return r;
	Rotate(src, dst, cx, cy, angle, rx, ry, background);
	if (h) *phResult = h;
	return N_OK;
}

const double *Matrix(const double *m, const char *param)
{
	if (!m) NStubErrorNull(param);
	return m;
}

} // namespace

/* ---- Ngip (grayscale) ---- */

NMP_API NResult NgipInvert(HNObject hImage, HNObject *phResult)
{
	NResult r = NullOut(phResult, "hResultImage");
	return r < 0 ? r : Forms(PT_GRAYSCALE, Invert(), hImage, nullptr, nullptr, phResult);
}
NMP_API NResult NgipInvertDst(HNObject hImage, HNObject hDst) { return hDst ? Forms(PT_GRAYSCALE, Invert(), hImage, nullptr, hDst, nullptr) : NStubErrorNull("hDstImage"); }
NMP_API NResult NgipInvertSame(HNObject hImage) { return Forms(PT_GRAYSCALE, Invert(), hImage, nullptr, nullptr, nullptr); }

NMP_API NResult NgipAdjustBrightnessContrast(HNObject hImage, double brightness, double contrast, HNObject *phResult)
{
	NResult r = NullOut(phResult, "hResultImage");
	return r < 0 ? r : Forms(PT_GRAYSCALE, SameBrightnessContrast(brightness, contrast), hImage, nullptr, nullptr, phResult);
}
NMP_API NResult NgipAdjustBrightnessContrastDst(HNObject hImage, HNObject hDst, double brightness, double contrast)
{
	return hDst ? Forms(PT_GRAYSCALE, SameBrightnessContrast(brightness, contrast), hImage, nullptr, hDst, nullptr) : NStubErrorNull("hDstImage");
}
NMP_API NResult NgipAdjustBrightnessContrastSame(HNObject hImage, double brightness, double contrast)
{
	return Forms(PT_GRAYSCALE, SameBrightnessContrast(brightness, contrast), hImage, nullptr, nullptr, nullptr);
}

NMP_API NResult NgipScale(HNObject hSrc, uint32_t srcLeft, uint32_t srcTop, uint32_t srcWidth, uint32_t srcHeight,
	uint32_t dstWidth, uint32_t dstHeight, int32_t mode, HNObject *phResult)
{
	return Scale(PT_GRAYSCALE, hSrc, srcLeft, srcTop, srcWidth, srcHeight, dstWidth, dstHeight, mode, phResult);
}
NMP_API NResult NgipScaleDst(HNObject hSrc, uint32_t srcLeft, uint32_t srcTop, uint32_t srcWidth, uint32_t srcHeight,
	HNObject hDst, uint32_t dstLeft, uint32_t dstTop, uint32_t dstWidth, uint32_t dstHeight, int32_t mode)
{
	return ScaleDst(PT_GRAYSCALE, hSrc, srcLeft, srcTop, srcWidth, srcHeight, hDst, dstLeft, dstTop, dstWidth, dstHeight, mode);
}

NMP_API NResult NgipRotatedCopy(HNObject hImage, int32_t cx, int32_t cy, double angle, int32_t rx, int32_t ry, int32_t backgroundColor,
	uint32_t width, uint32_t height, size_t stride, HNObject *phResult)
{
	double bg[3] = { backgroundColor / 255.0, backgroundColor / 255.0, backgroundColor / 255.0 };
	return RotatedCopy(PT_GRAYSCALE, hImage, nullptr, cx, cy, angle, rx, ry, bg, width, height, stride, phResult);
}
NMP_API NResult NgipRotatedCopyDst(HNObject hImage, HNObject hDst, int32_t cx, int32_t cy, double angle, int32_t rx, int32_t ry, int32_t backgroundColor)
{
	double bg[3] = { backgroundColor / 255.0, backgroundColor / 255.0, backgroundColor / 255.0 };
	return hDst ? RotatedCopy(PT_GRAYSCALE, hImage, hDst, cx, cy, angle, rx, ry, bg, 0, 0, 0, nullptr) : NStubErrorNull("hDstImage");
}

/* ---- Nrgbip (RGB) ---- */

struct NRgb { uint8_t red, green, blue; };

NMP_API NResult NrgbipInvert(HNObject hImage, HNObject *phResult)
{
	NResult r = NullOut(phResult, "hResultImage");
	return r < 0 ? r : Forms(PT_RGB, Invert(), hImage, nullptr, nullptr, phResult);
}
NMP_API NResult NrgbipInvertDst(HNObject hImage, HNObject hDst) { return hDst ? Forms(PT_RGB, Invert(), hImage, nullptr, hDst, nullptr) : NStubErrorNull("hDstImage"); }
NMP_API NResult NrgbipInvertSame(HNObject hImage) { return Forms(PT_RGB, Invert(), hImage, nullptr, nullptr, nullptr); }

NMP_API NResult NrgbipAdjustBrightnessContrast(HNObject hImage, double brightness, double contrast, HNObject *phResult)
{
	NResult r = NullOut(phResult, "hResultImage");
	return r < 0 ? r : Forms(PT_RGB, SameBrightnessContrast(brightness, contrast), hImage, nullptr, nullptr, phResult);
}
NMP_API NResult NrgbipAdjustBrightnessContrastDst(HNObject hImage, HNObject hDst, double brightness, double contrast)
{
	return hDst ? Forms(PT_RGB, SameBrightnessContrast(brightness, contrast), hImage, nullptr, hDst, nullptr) : NStubErrorNull("hDstImage");
}
NMP_API NResult NrgbipAdjustBrightnessContrastSame(HNObject hImage, double brightness, double contrast)
{
	return Forms(PT_RGB, SameBrightnessContrast(brightness, contrast), hImage, nullptr, nullptr, nullptr);
}

NMP_API NResult NrgbipAdjustChannelsBrightnessContrast(HNObject hImage, double rb, double rc, double gb, double gc, double bb, double bc, HNObject *phResult)
{
	NResult r = NullOut(phResult, "hResultImage");
	return r < 0 ? r : Forms(PT_RGB, BrightnessContrast(rb, rc, gb, gc, bb, bc), hImage, nullptr, nullptr, phResult);
}
NMP_API NResult NrgbipAdjustChannelsBrightnessContrastDst(HNObject hImage, HNObject hDst, double rb, double rc, double gb, double gc, double bb, double bc)
{
	return hDst ? Forms(PT_RGB, BrightnessContrast(rb, rc, gb, gc, bb, bc), hImage, nullptr, hDst, nullptr) : NStubErrorNull("hDstImage");
}
NMP_API NResult NrgbipAdjustChannelsBrightnessContrastSame(HNObject hImage, double rb, double rc, double gb, double gc, double bb, double bc)
{
	return Forms(PT_RGB, BrightnessContrast(rb, rc, gb, gc, bb, bc), hImage, nullptr, nullptr, nullptr);
}

NMP_API NResult NrgbipColorMatrixTransform(HNObject hImage, const double *m, HNObject *phResult)
{
	NResult r = NullOut(phResult, "pHResultImage");
	if (r < 0 || !Matrix(m, "colorMatrix")) return r < 0 ? r : N_E_ARGUMENT_NULL;
	return Forms(PT_RGB, ColorMatrix(m), hImage, nullptr, nullptr, phResult);
}
NMP_API NResult NrgbipColorMatrixTransformDst(HNObject hImage, HNObject hResult, const double *m)
{
	if (!hResult) return NStubErrorNull("hResultImage");
	return Matrix(m, "colorMatrix") ? Forms(PT_RGB, ColorMatrix(m), hImage, nullptr, hResult, nullptr) : N_E_ARGUMENT_NULL;
}
NMP_API NResult NrgbipColorMatrixTransformSame(HNObject hImage, const double *m)
{
	return Matrix(m, "colorMatrix") ? Forms(PT_RGB, ColorMatrix(m), hImage, nullptr, nullptr, nullptr) : N_E_ARGUMENT_NULL;
}

NMP_API NResult NrgbipAlphaBlend(HNObject hA, HNObject hB, double alpha, HNObject *phResult)
{
	NResult r = NullOut(phResult, "pHResultImage");
	return r < 0 ? r : Forms(PT_RGB, Blend(alpha, alpha, alpha, alpha), hA, hB, nullptr, phResult);
}
NMP_API NResult NrgbipAlphaBlendDst(HNObject hA, HNObject hB, HNObject hResult, double alpha)
{
	return hResult ? Forms(PT_RGB, Blend(alpha, alpha, alpha, alpha), hA, hB, hResult, nullptr) : NStubErrorNull("hResultImage");
}
NMP_API NResult NrgbipAlphaBlendSame(HNObject hA, HNObject hB, double alpha)
{
	return Forms(PT_RGB, Blend(alpha, alpha, alpha, alpha), hA, hB, nullptr, nullptr);
}

NMP_API NResult NrgbipAlphaBlendColor(HNObject hA, HNObject hB, double r, double g, double b, double a, HNObject *phResult)
{
	NResult res = NullOut(phResult, "pHResultImage");
	return res < 0 ? res : Forms(PT_RGB, Blend(r, g, b, a), hA, hB, nullptr, phResult);
}
NMP_API NResult NrgbipAlphaBlendColorDst(HNObject hA, HNObject hB, HNObject hResult, double r, double g, double b, double a)
{
	return hResult ? Forms(PT_RGB, Blend(r, g, b, a), hA, hB, hResult, nullptr) : NStubErrorNull("hResultImage");
}
NMP_API NResult NrgbipAlphaBlendColorSame(HNObject hA, HNObject hB, double r, double g, double b, double a)
{
	return Forms(PT_RGB, Blend(r, g, b, a), hA, hB, nullptr, nullptr);
}

/* The matrix form keeps A's alpha (weight 1). */
NMP_API NResult NrgbipAlphaBlendColorMatrix(HNObject hA, HNObject hB, const double *m, HNObject *phResult)
{
	NResult r = NullOut(phResult, "pHResultImage");
	if (r < 0 || !Matrix(m, "cm")) return r < 0 ? r : N_E_ARGUMENT_NULL;
	return Forms(PT_RGB, Blend(m, 1.0), hA, hB, nullptr, phResult);
}
NMP_API NResult NrgbipAlphaBlendColorMatrixDst(HNObject hA, HNObject hB, HNObject hResult, const double *m)
{
	if (!hResult) return NStubErrorNull("hResultImage");
	return Matrix(m, "cm") ? Forms(PT_RGB, Blend(m, 1.0), hA, hB, hResult, nullptr) : N_E_ARGUMENT_NULL;
}
NMP_API NResult NrgbipAlphaBlendColorMatrixSame(HNObject hA, HNObject hB, const double *m)
{
	return Matrix(m, "cm") ? Forms(PT_RGB, Blend(m, 1.0), hA, hB, nullptr, nullptr) : N_E_ARGUMENT_NULL;
}

NMP_API NResult NrgbipRotatedCopy(HNObject hImage, int32_t cx, int32_t cy, double angle, int32_t rx, int32_t ry, NBool interpolateBackground, NRgb backgroundColor,
	uint32_t width, uint32_t height, size_t stride, HNObject *phResult)
{
	double bg[3] = { backgroundColor.red / 255.0, backgroundColor.green / 255.0, backgroundColor.blue / 255.0 };
	return RotatedCopy(PT_RGB, hImage, nullptr, cx, cy, angle, rx, ry, interpolateBackground ? nullptr : bg, width, height, stride, phResult);
}

NMP_API NResult NrgbipScale(HNObject hSrc, uint32_t srcLeft, uint32_t srcTop, uint32_t srcWidth, uint32_t srcHeight,
	uint32_t dstWidth, uint32_t dstHeight, int32_t mode, HNObject *phResult)
{
	return Scale(PT_RGB, hSrc, srcLeft, srcTop, srcWidth, srcHeight, dstWidth, dstHeight, mode, phResult);
}
NMP_API NResult NrgbipScaleDst(HNObject hSrc, uint32_t srcLeft, uint32_t srcTop, uint32_t srcWidth, uint32_t srcHeight,
	HNObject hDst, uint32_t dstLeft, uint32_t dstTop, uint32_t dstWidth, uint32_t dstHeight, int32_t mode)
{
	return ScaleDst(PT_RGB, hSrc, srcLeft, srcTop, srcWidth, srcHeight, hDst, dstLeft, dstTop, dstWidth, dstHeight, mode);
}
