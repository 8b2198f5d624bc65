/*
 * Stand-in for the product's NMedia library: NImage. An image is an NCore object of type NImage
 * whose native state (nmedia::Image) holds the format, size, stride, an NBuffer of pixels (shared
 * with the caller for wrappers), resolution, palette and the info read with it. Conversions between
 * any two pixel formats go through normalised RGBA values; same-format copies are plain row copies.
 * Also here: the typed images' pixels, YCbCr planes, NImages' recolouring and the bitmap handles
 * that Mono's System.Drawing takes (libgdiplus bitmaps).
 */
#include "Media.h"
#include <algorithm>
#include <cmath>
#include <cstring>

using namespace nmedia;

extern "C" NResult NArrayGetCount(HNObject hArray, int32_t *pValue);
extern "C" NResult NArrayCopyTo(HNObject hArray, void *arValues, size_t valuesSize);

namespace nmedia {

enum {
	FLAG_DST_SWAP = 0x100, FLAG_DST_ALPHA_FIRST = 0x200, FLAG_DST_BOTTOM_TO_TOP = 0x400,
	FLAG_SRC_SWAP = 0x1000, FLAG_SRC_ALPHA_FIRST = 0x2000, FLAG_SRC_BOTTOM_TO_TOP = 0x4000
};

static HNObject ImageType() { return NStubTypeDefine("NImage", "NObject"); }

static void FreeImage(void *p)
{
	Image *img = (Image *)p;
	NObjectUnref(img->pixels);
	NObjectUnref(img->info);
	delete img;
}

/* A clone's own pixels (a wrapper's clone no longer shares the caller's buffer) and info. */
static void *CopyImage(const void *p)
{
	const Image *src = (const Image *)p;
	Image *img = new Image(*src);
	img->offset = 0;
	img->pixels = NStubBufferCreate(nullptr, src->stride * src->height);
	img->info = nullptr;
	if (!img->pixels || (src->info && NStubObjectClone(src->info, &img->info) < 0)) { FreeImage(img); return nullptr; }
	memcpy(ImageData(img), ImageData((Image *)src), (src->height - 1) * src->stride + RowSize(FmtBitsPerPixel(src->format), src->width, 1));
	return img;
}

Image *GetImage(HNObject h)
{
	if (!h || !NStubTypeIs(NStubObjectType(h), ImageType())) return nullptr;
	return (Image *)NStubObjectGetNative(h);
}

NResult CheckImage(HNObject h, const char *param, Image **ppImage)
{
	NResult r = NStubCheckObject(h, ImageType(), param);
	if (r < 0) return r;
	*ppImage = (Image *)NStubObjectGetNative(h);
	if (!*ppImage) return NStubErrorParam(N_E_ARGUMENT, param, "The image has no pixels");
	return N_OK;
}

static NResult CheckFormat(uint32_t format, uint32_t width, uint32_t height)
{
	if (!PixelFormatValid(format)) return NStubErrorParam(N_E_ARGUMENT, "pixelFormat", "Invalid pixel format 0x%08X", format);
	if (FmtSeparated(format)) return NStubErrorParam(N_E_NOT_SUPPORTED, "pixelFormat", "Separated pixel formats are not supported");
	if (width == 0 || height == 0) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Image width and height must be positive");
	return N_OK;
}

/* The typed image classes are the images of their one pixel format. */
static HNObject TypeOfFormat(uint32_t format)
{
	switch (format)
	{
	case 0x00301001u: return NStubTypeDefine("NGrayscaleImage", "NImage");
	case 0x00303003u: return NStubTypeDefine("NRgbImage", "NImage");
	case 0x00001001u: return NStubTypeDefine("NMonochromeImage", "NImage");
	default: return ImageType();
	}
}

/* Every image has an info (views read its Transform); a loaded image gets its format's instead. */
static HNObject Attach(Image *img)
{
	if (!img->info) img->info = NStubObjectCreate(NStubTypeDefine("NImageInfo", "NExpandableObject"));
	HNObject h = NStubObjectCreate(TypeOfFormat(img->format));
	NStubObjectSetNativeEx(h, img, FreeImage, CopyImage);
	return h;
}

NResult NewImage(uint32_t format, uint32_t width, uint32_t height, size_t stride, HNObject *ph, Image **ppImage)
{
	if (!ph) return NStubErrorNull("phImage");
	NResult r = CheckFormat(format, width, height);
	if (r < 0) return r;
	size_t minStride = RowSize(FmtBitsPerPixel(format), width, 1);
	if (stride == 0) stride = RowSize(FmtBitsPerPixel(format), width, 4);
	else if (stride < minStride) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "stride", "stride is less than the row size");
	Image *img = new Image();
	img->format = format;
	img->width = width;
	img->height = height;
	img->stride = stride;
	img->pixels = NStubBufferCreate(nullptr, stride * height);
	if (!img->pixels) { delete img; return NStubError(N_E_OUT_OF_MEMORY, nullptr); }
	if (FmtIndexed(format))
	{
		/* A new indexed image gets a gray ramp, so every index shows something. */
		int n = 1 << FmtBitsPerIndex(format), entry = FmtExtra(format) ? 4 : 3;
		img->paletteLength = n;
		img->palette.resize((size_t)n * entry);
		for (int i = 0; i < n; i++)
			for (int c = 0; c < entry; c++) img->palette[(size_t)i * entry + c] = c == 3 ? 255 : (uint8_t)(n > 1 ? i * 255 / (n - 1) : 0);
	}
	*ph = Attach(img);
	if (ppImage) *ppImage = img;
	return N_OK;
}

uint8_t *ImageData(Image *img)
{
	size_t size = 0;
	uint8_t *p = (uint8_t *)NStubBufferPtr(img->pixels, &size);
	return p ? p + img->offset : nullptr;
}

PixelArea AreaOf(Image *img)
{
	PixelArea a = { img->format, img->width, img->height, img->stride, ImageData(img),
		img->palette.empty() ? nullptr : img->palette.data(), img->paletteLength };
	return a;
}

/* ---- one pixel <-> normalised RGBA ---- */

static uint32_t ReadBits(const uint8_t *row, uint32_t x, int bits)
{
	size_t bit = (size_t)x * bits;
	return (row[bit / 8] >> (8 - bits - (int)(bit % 8))) & ((1u << bits) - 1);
}

static void WriteBits(uint8_t *row, uint32_t x, int bits, uint32_t value)
{
	size_t bit = (size_t)x * bits;
	int shift = 8 - bits - (int)(bit % 8);
	uint8_t mask = (uint8_t)(((1u << bits) - 1) << shift);
	row[bit / 8] = (uint8_t)((row[bit / 8] & ~mask) | ((value << shift) & mask));
}

static double ReadChannel(const uint8_t *p, int bits, int cf)
{
	switch (bits)
	{
	case 8: return cf == CF_SIGNED ? (*(const int8_t *)p + 128) / 255.0 : *p / 255.0;
	case 16: { uint16_t v; memcpy(&v, p, 2); return cf == CF_SIGNED ? ((int16_t)v + 32768.0) / 65535.0 : v / 65535.0; }
	case 32:
	{
		uint32_t v; memcpy(&v, p, 4);
		if (cf == CF_FLOAT) { float f; memcpy(&f, p, 4); return f; }
		return cf == CF_SIGNED ? ((int32_t)v + 2147483648.0) / 4294967295.0 : v / 4294967295.0;
	}
	default:
	{
		uint64_t v; memcpy(&v, p, 8);
		if (cf == CF_FLOAT) { double d; memcpy(&d, p, 8); return d; }
		return cf == CF_SIGNED ? ((double)(int64_t)v + 9223372036854775808.0) / 18446744073709551615.0 : v / 18446744073709551615.0;
	}
	}
}

static void WriteChannel(uint8_t *p, int bits, int cf, double v)
{
	if (cf == CF_FLOAT)
	{
		if (bits == 32) { float f = (float)v; memcpy(p, &f, 4); }
		else memcpy(p, &v, 8);
		return;
	}
	if (v < 0) v = 0;
	if (v > 1) v = 1;
	switch (bits)
	{
	case 8: { long u = lround(v * 255); *p = (uint8_t)(cf == CF_SIGNED ? u - 128 : u); break; }
	case 16: { long u = lround(v * 65535); uint16_t s = (uint16_t)(cf == CF_SIGNED ? u - 32768 : u); memcpy(p, &s, 2); break; }
	case 32: { uint32_t s = (uint32_t)llround(v * 4294967295.0); if (cf == CF_SIGNED) s ^= 0x80000000u; memcpy(p, &s, 4); break; }
	default: { uint64_t s = (uint64_t)(v * 18446744073709551615.0); if (cf == CF_SIGNED) s ^= 0x8000000000000000ull; memcpy(p, &s, 8); break; }
	}
}

static void ReadPixelEx(const PixelArea &a, const uint8_t *row, uint32_t x, double rgba[4], bool swap, bool alphaFirst)
{
	uint32_t f = a.format;
	int extra = FmtExtra(f);
	rgba[3] = 1;
	if (FmtIndexed(f))
	{
		uint32_t index = ReadBits(row, x, FmtBitsPerIndex(f));
		int entry = extra ? 4 : 3;
		if (a.palette && (int)index < a.paletteLength)
		{
			const uint8_t *e = a.palette + (size_t)index * entry;
			rgba[0] = e[0] / 255.0; rgba[1] = e[1] / 255.0; rgba[2] = e[2] / 255.0;
			if (extra) rgba[3] = e[3] / 255.0;
		}
		else rgba[0] = rgba[1] = rgba[2] = 0;
	}
	else
	{
		int bits = FmtBitsPerChannel(f), cf = FmtChannelFormat(f), channels = FmtChannels(f);
		if (bits < 8)
		{
			rgba[0] = rgba[1] = rgba[2] = ReadBits(row, x, bits) / (double)((1u << bits) - 1);
		}
		else
		{
			int bytes = bits / 8;
			const uint8_t *p = row + (size_t)x * channels * bytes;
			int colors = channels - (extra ? 1 : 0);
			const uint8_t *c0 = extra && alphaFirst ? p + bytes : p;
			double v[3];
			for (int c = 0; c < colors; c++) v[c] = ReadChannel(c0 + (size_t)c * bytes, bits, cf);
			if (extra) rgba[3] = ReadChannel(alphaFirst ? p : p + (size_t)colors * bytes, bits, cf);
			if (colors == 1) rgba[0] = rgba[1] = rgba[2] = v[0];
			else { rgba[0] = v[swap ? 2 : 0]; rgba[1] = v[1]; rgba[2] = v[swap ? 0 : 2]; }
		}
	}
	if (extra == EC_PALPHA && rgba[3] > 0)
		for (int c = 0; c < 3; c++) rgba[c] /= rgba[3];
}

static int NearestEntry(const PixelArea &a, const double rgba[4])
{
	int entry = FmtExtra(a.format) ? 4 : 3, best = 0;
	double bestDistance = 1e300;
	for (int i = 0; i < a.paletteLength && a.palette; i++)
	{
		const uint8_t *e = a.palette + (size_t)i * entry;
		double d = 0;
		for (int c = 0; c < entry; c++) { double t = e[c] / 255.0 - rgba[c]; d += t * t; }
		if (d < bestDistance) { bestDistance = d; best = i; }
	}
	return best;
}

static void WritePixelEx(const PixelArea &a, uint8_t *row, uint32_t x, const double in[4], bool swap, bool alphaFirst)
{
	uint32_t f = a.format;
	int extra = FmtExtra(f);
	double rgba[4] = { in[0], in[1], in[2], in[3] };
	if (FmtIndexed(f))
	{
		WriteBits(row, x, FmtBitsPerIndex(f), (uint32_t)NearestEntry(a, rgba));
		return;
	}
	if (extra == EC_PALPHA)
		for (int c = 0; c < 3; c++) rgba[c] *= rgba[3];
	int bits = FmtBitsPerChannel(f), cf = FmtChannelFormat(f), channels = FmtChannels(f);
	double gray = (rgba[0] == rgba[1] && rgba[1] == rgba[2]) ? rgba[0] : 0.299 * rgba[0] + 0.587 * rgba[1] + 0.114 * rgba[2];
	if (bits < 8)
	{
		uint32_t max = (1u << bits) - 1;
		double g = gray < 0 ? 0 : gray > 1 ? 1 : gray;
		WriteBits(row, x, bits, (uint32_t)lround(g * max));
		return;
	}
	int bytes = bits / 8;
	uint8_t *p = row + (size_t)x * channels * bytes;
	int colors = channels - (extra ? 1 : 0);
	uint8_t *c0 = extra && alphaFirst ? p + bytes : p;
	if (colors == 1) WriteChannel(c0, bits, cf, gray);
	else
	{
		WriteChannel(c0, bits, cf, rgba[swap ? 2 : 0]);
		WriteChannel(c0 + bytes, bits, cf, rgba[1]);
		WriteChannel(c0 + 2 * (size_t)bytes, bits, cf, rgba[swap ? 0 : 2]);
	}
	if (extra) WriteChannel(alphaFirst ? p : p + (size_t)colors * bytes, bits, cf, rgba[3]);
}

void ReadPixel(const PixelArea &a, const uint8_t *row, uint32_t x, double rgba[4]) { ReadPixelEx(a, row, x, rgba, false, false); }
void WritePixel(const PixelArea &a, uint8_t *row, uint32_t x, const double rgba[4]) { WritePixelEx(a, row, x, rgba, false, false); }

static void CopyPixelBits(const uint8_t *srcRow, uint32_t sx, uint8_t *dstRow, uint32_t dx, int bpp)
{
	if (bpp % 8 == 0) memcpy(dstRow + (size_t)dx * (bpp / 8), srcRow + (size_t)sx * (bpp / 8), bpp / 8);
	else WriteBits(dstRow, dx, bpp, ReadBits(srcRow, sx, bpp));
}

NResult CopyArea(const PixelArea &src, uint32_t srcLeft, uint32_t srcTop, const PixelArea &dst, uint32_t dstLeft, uint32_t dstTop,
	uint32_t width, uint32_t height, uint32_t flags)
{
	if (!PixelFormatValid(src.format)) return NStubErrorParam(N_E_ARGUMENT, "srcPixelFormat", "Invalid pixel format 0x%08X", src.format);
	if (!PixelFormatValid(dst.format)) return NStubErrorParam(N_E_ARGUMENT, "dstPixelFormat", "Invalid pixel format 0x%08X", dst.format);
	if (FmtSeparated(src.format) || FmtSeparated(dst.format)) return NStubError(N_E_NOT_SUPPORTED, "Separated pixel formats are not supported");
	if ((uint64_t)srcLeft + width > src.width || (uint64_t)srcTop + height > src.height)
		return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "The source area lies outside the source");
	if ((uint64_t)dstLeft + width > dst.width || (uint64_t)dstTop + height > dst.height)
		return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "The destination area lies outside the destination");
	if (!src.data || !dst.data) return NStubError(N_E_ARGUMENT_NULL, "Pixels are null");
	if (src.stride < RowSize(FmtBitsPerPixel(src.format), src.width, 1) || dst.stride < RowSize(FmtBitsPerPixel(dst.format), dst.width, 1))
		return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "stride is less than the row size");
	if (FmtIndexed(dst.format) && !FmtIndexed(src.format) && !dst.palette)
		return NStubErrorParam(N_E_ARGUMENT_NULL, "dstPalette", "A palette is needed to convert to an indexed format");
	bool sameLayout = src.format == dst.format && (flags & 0x7700) == 0;
	bool sameIndices = FmtIndexed(src.format) && FmtIndexed(dst.format) && FmtBitsPerIndex(src.format) == FmtBitsPerIndex(dst.format)
		&& (!dst.palette || (dst.paletteLength == src.paletteLength && src.palette
			&& memcmp(src.palette, dst.palette, (size_t)src.paletteLength * (FmtExtra(src.format) ? 4 : 3)) == 0));
	int bpp = FmtBitsPerPixel(src.format);
	for (uint32_t y = 0; y < height; y++)
	{
		uint32_t sy = srcTop + y, dy = dstTop + y;
		if (flags & FLAG_SRC_BOTTOM_TO_TOP) sy = src.height - 1 - sy;
		if (flags & FLAG_DST_BOTTOM_TO_TOP) dy = dst.height - 1 - dy;
		const uint8_t *srcRow = src.data + (size_t)sy * src.stride;
		uint8_t *dstRow = dst.data + (size_t)dy * dst.stride;
		if ((sameLayout || sameIndices) && bpp % 8 == 0 && src.format == dst.format)
		{
			memmove(dstRow + (size_t)dstLeft * bpp / 8, srcRow + (size_t)srcLeft * bpp / 8, (size_t)width * bpp / 8);
			continue;
		}
		for (uint32_t x = 0; x < width; x++)
		{
			if (sameLayout || sameIndices)
			{
				CopyPixelBits(srcRow, srcLeft + x, dstRow, dstLeft + x, bpp);
				continue;
			}
			double rgba[4];
			ReadPixelEx(src, srcRow, srcLeft + x, rgba, (flags & FLAG_SRC_SWAP) != 0, (flags & FLAG_SRC_ALPHA_FIRST) != 0);
			WritePixelEx(dst, dstRow, dstLeft + x, rgba, (flags & FLAG_DST_SWAP) != 0, (flags & FLAG_DST_ALPHA_FIRST) != 0);
		}
	}
	return N_OK;
}

} // namespace nmedia

/* ---- helpers of the exports ---- */

static NResult BufferArea(uint32_t format, uint32_t width, uint32_t height, size_t stride, HNObject hPixels, const char *param, PixelArea *pArea)
{
	if (!hPixels) return NStubErrorNull(param);
	size_t size = 0;
	uint8_t *p = (uint8_t *)NStubBufferPtr(hPixels, &size);
	if (!p && size) return NStubErrorParam(N_E_ARGUMENT, param, "Not a buffer");
	if (stride == 0) stride = RowSize(FmtBitsPerPixel(format), width, 1);
	if (height && (size_t)(height - 1) * stride + RowSize(FmtBitsPerPixel(format), width, 1) > size)
		return NStubErrorParam(N_E_ARGUMENT, param, "The buffer is too small for the image");
	PixelArea a = { format, width, height, stride, p, nullptr, 0 };
	*pArea = a;
	return N_OK;
}

static NResult PlanesArea(uint32_t format, uint32_t width, uint32_t height, size_t stride, HNObject *arhPlanes, int32_t planeCount, const char *param, PixelArea *pArea)
{
	if (!arhPlanes || planeCount != 1) return NStubErrorParam(N_E_NOT_SUPPORTED, param, "Exactly one plane is supported");
	return BufferArea(format, width, height, stride, arhPlanes[0], param, pArea);
}

/* Palette passed as an NBuffer of RGB(A) 8U entries for an indexed format. */
static void WithPalette(PixelArea &a, HNObject hPalette, int32_t length)
{
	if (!hPalette || length <= 0) return;
	size_t size = 0;
	a.palette = (const uint8_t *)NStubBufferPtr(hPalette, &size);
	int entry = FmtExtra(a.format) ? 4 : 3;
	a.paletteLength = (int)std::min((size_t)length, size / entry);
}

static NResult OutImage(NResult r, HNObject h, HNObject *ph)
{
	if (r < 0) { NObjectUnref(h); return r; }
	*ph = h;
	return N_OK;
}

static void CopyImageFacts(Image *src, Image *dst)
{
	dst->horzResolution = src->horzResolution;
	dst->vertResolution = src->vertResolution;
	dst->aspectRatio = src->aspectRatio;
	if (FmtIndexed(dst->format) && FmtIndexed(src->format) && FmtExtra(dst->format) == FmtExtra(src->format))
	{
		dst->palette = src->palette;
		dst->paletteLength = src->paletteLength;
	}
}

/* ---- creation ---- */

NM_API NResult NImageCreateEx(uint32_t format, uint32_t width, uint32_t height, size_t stride, uint32_t flags, HNObject *phImage)
{
	(void)flags;
	return NewImage(format, width, height, stride, phImage, nullptr);
}

static NResult Wrap(uint32_t format, uint32_t srcWidth, uint32_t srcHeight, size_t stride, HNObject hPixels,
	uint32_t left, uint32_t top, uint32_t width, uint32_t height, HNObject *phImage)
{
	if (!phImage) return NStubErrorNull("phImage");
	NResult r = CheckFormat(format, width, height);
	if (r < 0) return r;
	PixelArea a;
	if ((r = BufferArea(format, srcWidth, srcHeight, stride, hPixels, "hPixels", &a)) < 0) return r;
	if ((uint64_t)left + width > srcWidth || (uint64_t)top + height > srcHeight) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "The area lies outside the pixels");
	if (((size_t)left * FmtBitsPerPixel(format)) % 8) return NStubErrorParam(N_E_ARGUMENT, "left", "The area does not start on a byte");
	Image *img = new Image();
	img->format = format;
	img->width = width;
	img->height = height;
	img->stride = a.stride;
	img->offset = (size_t)top * a.stride + (size_t)left * FmtBitsPerPixel(format) / 8;
	NObjectRef(hPixels);
	img->pixels = hPixels;
	*phImage = Attach(img);
	return N_OK;
}

NM_API NResult NImageCreateWrapperExN(uint32_t format, uint32_t width, uint32_t height, size_t stride, HNObject hPixels, uint32_t flags, HNObject *phImage)
{
	(void)flags;
	return Wrap(format, width, height, stride, hPixels, 0, 0, width, height, phImage);
}

NM_API NResult NImageCreateWrapperForPartExN(uint32_t format, uint32_t srcWidth, uint32_t srcHeight, size_t stride, HNObject hPixels,
	uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags, HNObject *phImage)
{
	(void)flags;
	return Wrap(format, srcWidth, srcHeight, stride, hPixels, left, top, width, height, phImage);
}

NM_API NResult NImageCreateWrapperForPlanesPartN(uint32_t format, uint32_t srcWidth, uint32_t srcHeight, size_t stride, HNObject *arhPlanes, int32_t planeCount,
	uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags, HNObject *phImage)
{
	(void)flags;
	if (!arhPlanes || planeCount != 1) return NStubErrorParam(N_E_NOT_SUPPORTED, "arhPlanes", "Exactly one plane is supported");
	return Wrap(format, srcWidth, srcHeight, stride, arhPlanes[0], left, top, width, height, phImage);
}

NM_API NResult NImageCreateWrapperForImagePartEx2(HNObject hSrcImage, uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags, HNObject *phImage)
{
	(void)flags;
	Image *src;
	NResult r = CheckImage(hSrcImage, "hSrcImage", &src);
	if (r < 0) return r;
	size_t size = 0;
	NStubBufferPtr(src->pixels, &size);
	if ((uint64_t)left + width > src->width || (uint64_t)top + height > src->height) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "The area lies outside the image");
	if ((r = Wrap(src->format, src->width, src->height, src->stride, src->pixels, left, top, width, height, phImage)) < 0) return r;
	Image *img = GetImage(*phImage);
	img->offset += src->offset;
	CopyImageFacts(src, img);
	return N_OK;
}

static NResult FromArea(uint32_t format, size_t stride, const PixelArea &src, uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags, HNObject *phImage)
{
	HNObject h;
	Image *img;
	NResult r = NewImage(format, width, height, stride, &h, &img);
	if (r < 0) return r;
	if (FmtIndexed(format) && FmtIndexed(src.format) && src.palette)
	{
		img->paletteLength = src.paletteLength;
		img->palette.assign(src.palette, src.palette + (size_t)src.paletteLength * (FmtExtra(src.format) ? 4 : 3));
	}
	return OutImage(CopyArea(src, left, top, AreaOf(img), 0, 0, width, height, flags), h, phImage);
}

NM_API NResult NImageCreateFromDataExN(uint32_t format, uint32_t width, uint32_t height, size_t stride, size_t srcStride, HNObject hSrcPixels, uint32_t flags, HNObject *phImage)
{
	PixelArea src;
	NResult r = BufferArea(format, width, height, srcStride, hSrcPixels, "hSrcPixels", &src);
	return r < 0 ? r : FromArea(format, stride, src, 0, 0, width, height, flags, phImage);
}

NM_API NResult NImageCreateFromDataPartExN(uint32_t format, size_t stride, uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject hSrcPixels,
	uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags, HNObject *phImage)
{
	PixelArea src;
	NResult r = BufferArea(format, srcWidth, srcHeight, srcStride, hSrcPixels, "hSrcPixels", &src);
	return r < 0 ? r : FromArea(format, stride, src, left, top, width, height, flags, phImage);
}

NM_API NResult NImageCreateFromDataPlanesPartN(uint32_t format, size_t stride, uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject *arhSrcPlanes, int32_t srcPlaneCount,
	uint32_t srcLeft, uint32_t srcTop, uint32_t width, uint32_t height, uint32_t flags, HNObject *phImage)
{
	PixelArea src;
	NResult r = PlanesArea(format, srcWidth, srcHeight, srcStride, arhSrcPlanes, srcPlaneCount, "arhSrcPlanes", &src);
	return r < 0 ? r : FromArea(format, stride, src, srcLeft, srcTop, width, height, flags, phImage);
}

NM_API NResult NImageCreateFromImagePartEx2(uint32_t format, size_t stride, HNObject hSrcImage, uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags, HNObject *phImage)
{
	Image *src;
	NResult r = CheckImage(hSrcImage, "hSrcImage", &src);
	if (r < 0) return r;
	if ((r = FromArea(format, stride, AreaOf(src), left, top, width, height, flags, phImage)) < 0) return r;
	CopyImageFacts(src, GetImage(*phImage));
	return N_OK;
}

NM_API NResult NImageCreateFromImageEx2(uint32_t format, size_t stride, HNObject hSrcImage, uint32_t flags, HNObject *phImage)
{
	Image *src;
	NResult r = CheckImage(hSrcImage, "hSrcImage", &src);
	if (r < 0) return r;
	return NImageCreateFromImagePartEx2(format, stride, hSrcImage, 0, 0, src->width, src->height, flags, phImage);
}

/* ---- copies between images and caller data ---- */

NM_API NResult NImageCopyDataPlanesExN(uint32_t srcFormat, HNObject hSrcMin, HNObject hSrcMax, HNObject hSrcPalette, int32_t srcPaletteLength,
	uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject *arhSrcPlanes, int32_t srcPlaneCount, uint32_t srcLeft, uint32_t srcTop,
	uint32_t dstFormat, HNObject hDstMin, HNObject hDstMax, HNObject hDstPalette, int32_t dstPaletteLength,
	uint32_t dstWidth, uint32_t dstHeight, size_t dstStride, HNObject *arhDstPlanes, int32_t dstPlaneCount, uint32_t dstLeft, uint32_t dstTop,
	uint32_t width, uint32_t height, uint32_t flags)
{
	(void)hSrcMin; (void)hSrcMax; (void)hDstMin; (void)hDstMax;
	PixelArea src, dst;
	NResult r = PlanesArea(srcFormat, srcWidth, srcHeight, srcStride, arhSrcPlanes, srcPlaneCount, "arhSrcPlanes", &src);
	if (r < 0 || (r = PlanesArea(dstFormat, dstWidth, dstHeight, dstStride, arhDstPlanes, dstPlaneCount, "arhDstPlanes", &dst)) < 0) return r;
	WithPalette(src, hSrcPalette, srcPaletteLength);
	WithPalette(dst, hDstPalette, dstPaletteLength);
	return CopyArea(src, srcLeft, srcTop, dst, dstLeft, dstTop, width, height, flags);
}

NM_API NResult NImageCopyDataPlanesN(uint32_t srcFormat, uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject *arhSrcPlanes, int32_t srcPlaneCount,
	uint32_t srcLeft, uint32_t srcTop, uint32_t dstFormat, uint32_t dstWidth, uint32_t dstHeight, size_t dstStride, HNObject *arhDstPlanes, int32_t dstPlaneCount,
	uint32_t dstLeft, uint32_t dstTop, uint32_t width, uint32_t height, uint32_t flags)
{
	return NImageCopyDataPlanesExN(srcFormat, nullptr, nullptr, nullptr, 0, srcWidth, srcHeight, srcStride, arhSrcPlanes, srcPlaneCount, srcLeft, srcTop,
		dstFormat, nullptr, nullptr, nullptr, 0, dstWidth, dstHeight, dstStride, arhDstPlanes, dstPlaneCount, dstLeft, dstTop, width, height, flags);
}

NM_API NResult NImageCopyDataN(uint32_t srcFormat, uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject hSrcPixels, uint32_t srcLeft, uint32_t srcTop,
	uint32_t dstFormat, uint32_t dstWidth, uint32_t dstHeight, size_t dstStride, HNObject hDstPixels, uint32_t dstLeft, uint32_t dstTop,
	uint32_t width, uint32_t height, uint32_t flags)
{
	PixelArea src, dst;
	NResult r = BufferArea(srcFormat, srcWidth, srcHeight, srcStride, hSrcPixels, "hSrcPixels", &src);
	if (r < 0 || (r = BufferArea(dstFormat, dstWidth, dstHeight, dstStride, hDstPixels, "hDstPixels", &dst)) < 0) return r;
	return CopyArea(src, srcLeft, srcTop, dst, dstLeft, dstTop, width, height, flags);
}

NM_API NResult NImageCopy(HNObject hSrcImage, uint32_t left, uint32_t top, uint32_t width, uint32_t height, HNObject hDstImage, uint32_t dstLeft, uint32_t dstTop)
{
	Image *src, *dst;
	NResult r = CheckImage(hSrcImage, "hSrcImage", &src);
	if (r < 0 || (r = CheckImage(hDstImage, "hDstImage", &dst)) < 0) return r;
	return CopyArea(AreaOf(src), left, top, AreaOf(dst), dstLeft, dstTop, width, height, 0);
}

NM_API NResult NImageCopyTo(HNObject hImage, HNObject hDstImage, uint32_t dstLeft, uint32_t dstTop)
{
	Image *src;
	NResult r = CheckImage(hImage, "hImage", &src);
	return r < 0 ? r : NImageCopy(hImage, 0, 0, src->width, src->height, hDstImage, dstLeft, dstTop);
}

static NResult CopyFrom(HNObject hImage, PixelArea &src, uint32_t srcLeft, uint32_t srcTop, uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	return r < 0 ? r : CopyArea(src, srcLeft, srcTop, AreaOf(img), left, top, width, height, flags);
}

NM_API NResult NImageCopyFromDataN(HNObject hImage, uint32_t srcFormat, uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject hSrcPixels,
	uint32_t left, uint32_t top, uint32_t flags)
{
	PixelArea src;
	NResult r = BufferArea(srcFormat, srcWidth, srcHeight, srcStride, hSrcPixels, "hSrcPixels", &src);
	return r < 0 ? r : CopyFrom(hImage, src, 0, 0, left, top, srcWidth, srcHeight, flags);
}

NM_API NResult NImageCopyFromDataPartN(HNObject hImage, uint32_t srcFormat, uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject hSrcPixels,
	uint32_t srcLeft, uint32_t srcTop, uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags)
{
	PixelArea src;
	NResult r = BufferArea(srcFormat, srcWidth, srcHeight, srcStride, hSrcPixels, "hSrcPixels", &src);
	return r < 0 ? r : CopyFrom(hImage, src, srcLeft, srcTop, left, top, width, height, flags);
}

NM_API NResult NImageCopyFromDataPlanesPartExN(HNObject hImage, uint32_t srcFormat, HNObject hSrcMin, HNObject hSrcMax, HNObject hSrcPalette, int32_t srcPaletteLength,
	uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject *arhSrcPlanes, int32_t srcPlaneCount, uint32_t srcLeft, uint32_t srcTop,
	uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags)
{
	(void)hSrcMin; (void)hSrcMax;
	PixelArea src;
	NResult r = PlanesArea(srcFormat, srcWidth, srcHeight, srcStride, arhSrcPlanes, srcPlaneCount, "arhSrcPlanes", &src);
	if (r < 0) return r;
	WithPalette(src, hSrcPalette, srcPaletteLength);
	return CopyFrom(hImage, src, srcLeft, srcTop, left, top, width, height, flags);
}

NM_API NResult NImageCopyFromDataPlanesPartN(HNObject hImage, uint32_t srcFormat, uint32_t srcWidth, uint32_t srcHeight, size_t srcStride, HNObject *arhSrcPlanes,
	int32_t srcPlaneCount, uint32_t srcLeft, uint32_t srcTop, uint32_t left, uint32_t top, uint32_t width, uint32_t height, uint32_t flags)
{
	return NImageCopyFromDataPlanesPartExN(hImage, srcFormat, nullptr, nullptr, nullptr, 0, srcWidth, srcHeight, srcStride, arhSrcPlanes, srcPlaneCount,
		srcLeft, srcTop, left, top, width, height, flags);
}

/* One plane of YCbCr data: the chroma planes are at full size when their buffer holds that, else at half size (4:2:0);
   a pixel stride of 2 reads interleaved chroma, as cameras give it. */
struct YCbCrPlane { const uint8_t *data; int rowStride, pixelStride, shift; };

static NResult PlaneOf(HNObject hPlane, int rowStride, int pixelStride, uint32_t width, uint32_t height, int maxShift, const char *param, YCbCrPlane *pPlane)
{
	if (!hPlane) return NStubErrorNull(param);
	if (rowStride <= 0 || pixelStride <= 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, param, "The strides of a plane must be positive");
	size_t size = 0;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hPlane, &size);
	for (int shift = 0; shift <= maxShift; shift++)
	{
		uint32_t w = (width + (1u << shift) - 1) >> shift, h = (height + (1u << shift) - 1) >> shift;
		if ((size_t)(h - 1) * rowStride + (size_t)(w - 1) * pixelStride < size)
		{
			*pPlane = { p, rowStride, pixelStride, shift };
			return N_OK;
		}
	}
	return NStubErrorParam(N_E_ARGUMENT, param, "The plane is too small for the image");
}

/* BT.601 full range (JFIF) YCbCr to the image's pixel format. */
NM_API NResult NImageCopyFromYCbCrDataN(HNObject hImage, HNObject hPlaneY, int32_t rowStrideY, int32_t pixelStrideY, HNObject hPlaneCb, int32_t rowStrideCb,
	int32_t pixelStrideCb, HNObject hPlaneCr, int32_t rowStrideCr, int32_t pixelStrideCr)
{
	Image *img;
	YCbCrPlane py, pb, pr;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0 || (r = PlaneOf(hPlaneY, rowStrideY, pixelStrideY, img->width, img->height, 0, "hPlaneY", &py)) < 0
		|| (r = PlaneOf(hPlaneCb, rowStrideCb, pixelStrideCb, img->width, img->height, 1, "hPlaneCb", &pb)) < 0
		|| (r = PlaneOf(hPlaneCr, rowStrideCr, pixelStrideCr, img->width, img->height, 1, "hPlaneCr", &pr)) < 0) return r;
	PixelArea a = AreaOf(img);
	for (uint32_t y = 0; y < img->height; y++)
		for (uint32_t x = 0; x < img->width; x++)
		{
			double l = py.data[(size_t)y * py.rowStride + (size_t)x * py.pixelStride];
			double cb = pb.data[(size_t)(y >> pb.shift) * pb.rowStride + (size_t)(x >> pb.shift) * pb.pixelStride] - 128.0;
			double cr = pr.data[(size_t)(y >> pr.shift) * pr.rowStride + (size_t)(x >> pr.shift) * pr.pixelStride] - 128.0;
			double rgba[4] = { (l + 1.402 * cr) / 255, (l - 0.344136 * cb - 0.714136 * cr) / 255, (l + 1.772 * cb) / 255, 1 };
			for (int c = 0; c < 3; c++) rgba[c] = std::min(1.0, std::max(0.0, rgba[c]));
			WritePixel(a, a.data + (size_t)y * a.stride, x, rgba);
		}
	return N_OK;
}

static NResult CopyTo(HNObject hImage, uint32_t left, uint32_t top, PixelArea &dst, uint32_t dstLeft, uint32_t dstTop, uint32_t width, uint32_t height, uint32_t flags)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	return r < 0 ? r : CopyArea(AreaOf(img), left, top, dst, dstLeft, dstTop, width, height, flags);
}

NM_API NResult NImageCopyToDataN(HNObject hImage, uint32_t dstFormat, uint32_t dstWidth, uint32_t dstHeight, size_t dstStride, HNObject hDstPixels,
	uint32_t dstLeft, uint32_t dstTop, uint32_t flags)
{
	Image *img;
	PixelArea dst;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0 || (r = BufferArea(dstFormat, dstWidth, dstHeight, dstStride, hDstPixels, "hDstPixels", &dst)) < 0) return r;
	return CopyTo(hImage, 0, 0, dst, dstLeft, dstTop, img->width, img->height, flags);
}

NM_API NResult NImageCopyToDataPartN(HNObject hImage, uint32_t left, uint32_t top, uint32_t dstFormat, uint32_t dstWidth, uint32_t dstHeight, size_t dstStride,
	HNObject hDstPixels, uint32_t dstLeft, uint32_t dstTop, uint32_t width, uint32_t height, uint32_t flags)
{
	PixelArea dst;
	NResult r = BufferArea(dstFormat, dstWidth, dstHeight, dstStride, hDstPixels, "hDstPixels", &dst);
	return r < 0 ? r : CopyTo(hImage, left, top, dst, dstLeft, dstTop, width, height, flags);
}

NM_API NResult NImageCopyToDataPlanesPartExN(HNObject hImage, uint32_t left, uint32_t top, uint32_t dstFormat, HNObject hDstMin, HNObject hDstMax,
	HNObject hDstPalette, int32_t dstPaletteLength, uint32_t dstWidth, uint32_t dstHeight, size_t dstStride, HNObject *arhDstPlanes, int32_t dstPlaneCount,
	uint32_t dstLeft, uint32_t dstTop, uint32_t width, uint32_t height, uint32_t flags)
{
	(void)hDstMin; (void)hDstMax;
	PixelArea dst;
	NResult r = PlanesArea(dstFormat, dstWidth, dstHeight, dstStride, arhDstPlanes, dstPlaneCount, "arhDstPlanes", &dst);
	if (r < 0) return r;
	WithPalette(dst, hDstPalette, dstPaletteLength);
	return CopyTo(hImage, left, top, dst, dstLeft, dstTop, width, height, flags);
}

NM_API NResult NImageCopyToDataPlanesPartN(HNObject hImage, uint32_t left, uint32_t top, uint32_t dstFormat, uint32_t dstWidth, uint32_t dstHeight, size_t dstStride,
	HNObject *arhDstPlanes, int32_t dstPlaneCount, uint32_t dstLeft, uint32_t dstTop, uint32_t width, uint32_t height, uint32_t flags)
{
	return NImageCopyToDataPlanesPartExN(hImage, left, top, dstFormat, nullptr, nullptr, nullptr, 0, dstWidth, dstHeight, dstStride, arhDstPlanes, dstPlaneCount,
		dstLeft, dstTop, width, height, flags);
}

/* The palette of an indexed image in the entry format of dstPixelFormat (its non-indexed form). */
NM_API NResult NImageExportPalette(HNObject hImage, uint32_t dstFormat, HNObject hDstMin, HNObject hDstMax, uint32_t flags, int32_t *pPaletteLength, HNObject *phPalette)
{
	(void)hDstMin; (void)hDstMax; (void)flags;
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!pPaletteLength || !phPalette) return NStubErrorNull("phPalette");
	*pPaletteLength = 0;
	*phPalette = nullptr;
	if (!FmtIndexed(img->format) || !FmtIndexed(dstFormat)) return N_OK;
	uint32_t entryFormat = dstFormat & ~0x0F000000u;
	int count = std::min(img->paletteLength, 1 << FmtBitsPerIndex(dstFormat));
	size_t entrySize = (FmtBitsPerSample(entryFormat) + 7) / 8;
	HNObject hPalette = NStubBufferCreate(nullptr, count * entrySize);
	uint8_t *out = (uint8_t *)NStubBufferPtr(hPalette, nullptr);
	PixelArea src = { img->format & ~0x0F000000u, (uint32_t)count, 1, (size_t)count * (FmtExtra(img->format) ? 4 : 3), img->palette.data(), nullptr, 0 };
	PixelArea dst = { entryFormat, (uint32_t)count, 1, count * entrySize, out, nullptr, 0 };
	if (count > 0 && (r = CopyArea(src, 0, 0, dst, 0, 0, (uint32_t)count, 1, 0)) < 0) { NObjectUnref(hPalette); return r; }
	*pPaletteLength = count;
	*phPalette = hPalette;
	return N_OK;
}

/* ---- geometry ---- */

/* Source coordinates of destination pixel (x, y): undo the flips, then the clockwise rotation. */
static void RotateFlipSource(int type, uint32_t srcWidth, uint32_t srcHeight, uint32_t dstWidth, uint32_t dstHeight, uint32_t x, uint32_t y, uint32_t *sx, uint32_t *sy)
{
	if (type & 4) x = dstWidth - 1 - x;
	if (type & 8) y = dstHeight - 1 - y;
	switch (type & 3)
	{
	case 0: *sx = x; *sy = y; break;
	case 1: *sx = y; *sy = srcHeight - 1 - x; break;
	case 2: *sx = srcWidth - 1 - x; *sy = srcHeight - 1 - y; break;
	default: *sx = srcWidth - 1 - y; *sy = x; break;
	}
}

static NResult RotateFlipped(Image *src, int type, HNObject *phResult)
{
	bool swapSides = (type & 1) != 0;
	uint32_t w = swapSides ? src->height : src->width, h = swapSides ? src->width : src->height;
	HNObject hResult;
	Image *dst;
	NResult r = NewImage(src->format, w, h, 0, &hResult, &dst);
	if (r < 0) return r;
	CopyImageFacts(src, dst);
	if (swapSides) { dst->horzResolution = src->vertResolution; dst->vertResolution = src->horzResolution; }
	const uint8_t *s = ImageData(src);
	uint8_t *d = ImageData(dst);
	int bpp = FmtBitsPerPixel(src->format);
	for (uint32_t y = 0; y < h; y++)
		for (uint32_t x = 0; x < w; x++)
		{
			uint32_t sx, sy;
			RotateFlipSource(type, src->width, src->height, w, h, x, y, &sx, &sy);
			CopyPixelBits(s + (size_t)sy * src->stride, sx, d + (size_t)y * dst->stride, x, bpp);
		}
	*phResult = hResult;
	return N_OK;
}

NM_API NResult NImageRotateFlip(HNObject hImage, int32_t rotateFlipType, HNObject *phResultImage)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!phResultImage) return NStubErrorNull("phResultImage");
	if (rotateFlipType & ~0xF) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "rotateFlipType", "Invalid rotate/flip type %d", rotateFlipType);
	return RotateFlipped(img, rotateFlipType, phResultImage);
}

/* In place: the result's pixels replace the image's own (a wrapper writes back into its buffer). */
static NResult TransformInPlace(HNObject hImage, int type, bool transpose)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	HNObject hResult;
	Image *res;
	if (!transpose) r = RotateFlipped(img, type, &hResult);
	else r = RotateFlipped(img, 1 | 4, &hResult); /* rotate 90 then flip horizontally = transpose */
	if (r < 0) return r;
	res = GetImage(hResult);
	if (!transpose)
		r = CopyArea(AreaOf(res), 0, 0, AreaOf(img), 0, 0, img->width, img->height, 0);
	else
	{
		std::swap(img->pixels, res->pixels);
		std::swap(img->offset, res->offset);
		img->stride = res->stride;
		std::swap(img->width, img->height);
		std::swap(img->horzResolution, img->vertResolution);
	}
	NObjectUnref(hResult);
	return r;
}

NM_API NResult NImageFlipHorizontally(HNObject hImage) { return TransformInPlace(hImage, 4, false); }
NM_API NResult NImageFlipVertically(HNObject hImage) { return TransformInPlace(hImage, 8, false); }
NM_API NResult NImageFlipDiagonally(HNObject hImage) { return TransformInPlace(hImage, 0, true); }

NM_API NResult NImageCrop(HNObject hImage, uint32_t left, uint32_t top, uint32_t width, uint32_t height, HNObject *phResultImage)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	return NImageCreateFromImagePartEx2(img->format, 0, hImage, left, top, width, height, 0, phResultImage);
}

/* ---- properties ---- */

#define IMAGE_GETTER(name, type, expr) \
	NM_API NResult name(HNObject hImage, type *pValue) \
	{ \
		Image *img; \
		NResult r = CheckImage(hImage, "hImage", &img); \
		if (r < 0) return r; \
		if (!pValue) return NStubErrorNull("pValue"); \
		*pValue = (expr); \
		return N_OK; \
	}

IMAGE_GETTER(NImageGetPixelFormat, uint32_t, img->format)
IMAGE_GETTER(NImageGetWidth, uint32_t, img->width)
IMAGE_GETTER(NImageGetHeight, uint32_t, img->height)
IMAGE_GETTER(NImageGetStride, size_t, img->stride)
IMAGE_GETTER(NImageGetPlaneSize, size_t, img->stride * img->height)
IMAGE_GETTER(NImageGetImageSize, size_t, img->stride * img->height)
IMAGE_GETTER(NImageGetHorzResolution, float, img->horzResolution)
IMAGE_GETTER(NImageGetVertResolution, float, img->vertResolution)
IMAGE_GETTER(NImageGetResolutionIsAspectRatio, NBool, img->aspectRatio)
IMAGE_GETTER(NImageGetPlaneCount, int32_t, 1)
IMAGE_GETTER(NImageGetPaletteLength, int32_t, img->paletteLength)
IMAGE_GETTER(NImageGetPaletteSize, size_t, img->palette.size())

static NResult SetFloat(HNObject hImage, float value, float Image::*field)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (value < 0 || std::isnan(value)) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Resolution must not be negative");
	img->*field = value;
	return N_OK;
}

NM_API NResult NImageSetHorzResolution(HNObject hImage, float value) { return SetFloat(hImage, value, &Image::horzResolution); }
NM_API NResult NImageSetVertResolution(HNObject hImage, float value) { return SetFloat(hImage, value, &Image::vertResolution); }
NM_API NResult NImageSetResolutionIsAspectRatio(HNObject hImage, NBool value)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	img->aspectRatio = value != 0;
	return N_OK;
}

NM_API NResult NImageGetInfo(HNObject hImage, HNObject *phValue)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	if (img->info) NObjectRef(img->info);
	*phValue = img->info;
	return N_OK;
}

/* The pixels as one buffer: the image's own buffer, or a copy when the image is a part of it. */
NM_API NResult NImageGetPixelsN(HNObject hImage, HNObject *phValue)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	size_t size = 0;
	NStubBufferPtr(img->pixels, &size);
	if (img->offset == 0 && size == img->stride * img->height)
	{
		NObjectRef(img->pixels);
		*phValue = img->pixels;
	}
	else *phValue = NStubBufferCreate(ImageData(img), img->stride * img->height);
	return N_OK;
}

NM_API NResult NImageGetPlane(HNObject hImage, int32_t index, HNObject *phValue)
{
	if (index != 0) return NStubErrorIndex("index", index, 1);
	return NImageGetPixelsN(hImage, phValue);
}

NM_API NResult NImageGetPlanes(HNObject hImage, HNObject *arhValues, int32_t valuesLength)
{
	if (!arhValues || valuesLength < 1) return NStubErrorParam(N_E_ARGUMENT, "valuesLength", "The array is too short");
	return NImageGetPixelsN(hImage, &arhValues[0]);
}

/* Pixel values are arrays of channel values (indexed images: the palette entry). */
NM_API NResult NImageGetPixel(HNObject hImage, uint32_t x, uint32_t y, HNObject *phValue)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	if (x >= img->width || y >= img->height) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Pixel (%u, %u) lies outside the image", x, y);
	uint32_t f = img->format;
	const uint8_t *row = ImageData(img) + (size_t)y * img->stride;
	if (FmtIndexed(f))
	{
		int entry = FmtExtra(f) ? 4 : 3, index = (int)ReadBits(row, x, FmtBitsPerIndex(f));
		uint8_t value[4] = { 0, 0, 0, 0 };
		if (index < img->paletteLength) memcpy(value, img->palette.data() + (size_t)index * entry, entry);
		*phValue = NStubArrayCreate(ChannelType(f), value, entry, 1);
	}
	else if (FmtBitsPerChannel(f) < 8)
	{
		uint8_t value = (uint8_t)ReadBits(row, x, FmtBitsPerChannel(f));
		*phValue = NStubArrayCreate(ChannelType(f), &value, 1, 1);
	}
	else
	{
		size_t bytes = FmtBitsPerChannel(f) / 8;
		*phValue = NStubArrayCreate(ChannelType(f), row + (size_t)x * FmtChannels(f) * bytes, FmtChannels(f), bytes);
	}
	return *phValue ? N_OK : NStubError(N_E_OUT_OF_MEMORY, nullptr);
}

NM_API NResult NImageSetPixel(HNObject hImage, uint32_t x, uint32_t y, HNObject hValue)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!hValue) return NStubErrorNull("hValue");
	if (x >= img->width || y >= img->height) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Pixel (%u, %u) lies outside the image", x, y);
	uint32_t f = img->format;
	if (FmtIndexed(f)) return NStubError(N_E_INVALID_OPERATION, "Set the index of an indexed image");
	int32_t count = 0;
	if ((r = NArrayGetCount(hValue, &count)) < 0) return r;
	int channels = FmtBitsPerChannel(f) < 8 ? 1 : FmtChannels(f);
	if (count != channels) return NStubErrorParam(N_E_ARGUMENT, "hValue", "The value has %d channels, the image %d", count, channels);
	uint8_t *row = ImageData(img) + (size_t)y * img->stride;
	if (FmtBitsPerChannel(f) < 8)
	{
		uint8_t value;
		if ((r = NArrayCopyTo(hValue, &value, 1)) < 0) return r;
		WriteBits(row, x, FmtBitsPerChannel(f), value);
		return N_OK;
	}
	size_t bytes = FmtBitsPerChannel(f) / 8;
	return NArrayCopyTo(hValue, row + (size_t)x * channels * bytes, channels * bytes);
}

NM_API NResult NImageGetIndex(HNObject hImage, uint32_t x, uint32_t y, int32_t *pValue)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	if (!FmtIndexed(img->format)) return NStubError(N_E_INVALID_OPERATION, "The image is not indexed");
	if (x >= img->width || y >= img->height) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Pixel (%u, %u) lies outside the image", x, y);
	*pValue = (int32_t)ReadBits(ImageData(img) + (size_t)y * img->stride, x, FmtBitsPerIndex(img->format));
	return N_OK;
}

NM_API NResult NImageSetIndex(HNObject hImage, uint32_t x, uint32_t y, int32_t value)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!FmtIndexed(img->format)) return NStubError(N_E_INVALID_OPERATION, "The image is not indexed");
	if (x >= img->width || y >= img->height) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Pixel (%u, %u) lies outside the image", x, y);
	if (value < 0 || value >= 1 << FmtBitsPerIndex(img->format)) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Index %d is out of range", value);
	WriteBits(ImageData(img) + (size_t)y * img->stride, x, FmtBitsPerIndex(img->format), (uint32_t)value);
	return N_OK;
}

NM_API NResult NImageGetPalette(HNObject hImage, HNObject *phValue)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	*phValue = img->palette.empty() ? nullptr : NStubBufferCreate(img->palette.data(), img->palette.size());
	return N_OK;
}

NM_API NResult NImageSetPaletteN(HNObject hImage, HNObject hPalette, int32_t paletteLength)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!FmtIndexed(img->format)) return NStubError(N_E_INVALID_OPERATION, "The image is not indexed");
	size_t entry = FmtExtra(img->format) ? 4 : 3, size = 0;
	const uint8_t *p = hPalette ? (const uint8_t *)NStubBufferPtr(hPalette, &size) : nullptr;
	if (paletteLength < 0 || paletteLength > 1 << FmtBitsPerIndex(img->format) || size < paletteLength * entry)
		return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "paletteLength", "Invalid palette length %d", paletteLength);
	img->palette.assign(p, p + paletteLength * entry);
	img->paletteLength = paletteLength;
	return N_OK;
}

/* ---- NGrayscaleImage, NRgbImage, NMonochromeImage: one pixel of their one format ---- */

static NResult TypedPixel(HNObject hImage, uint32_t format, uint32_t x, uint32_t y, const void *pValue, uint8_t **pRow)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	if (img->format != format) return NStubError(N_E_INVALID_CAST, "The image is not of pixel format 0x%08X", format);
	if (x >= img->width || y >= img->height) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Pixel (%u, %u) lies outside the image", x, y);
	*pRow = ImageData(img) + (size_t)y * img->stride;
	return N_OK;
}

#define TYPED_PIXEL(Name, format, Type, get, set) \
	NM_API NResult Name##GetPixel(HNObject hImage, uint32_t x, uint32_t y, Type *pValue) \
	{ \
		uint8_t *row; \
		NResult r = TypedPixel(hImage, format, x, y, pValue, &row); \
		if (r >= 0) get; \
		return r; \
	} \
	NM_API NResult Name##SetPixel(HNObject hImage, uint32_t x, uint32_t y, Type value) \
	{ \
		uint8_t *row; \
		NResult r = TypedPixel(hImage, format, x, y, &value, &row); \
		if (r >= 0) set; \
		return r; \
	}

TYPED_PIXEL(NGrayscaleImage, 0x00301001u, uint8_t, *pValue = row[x], row[x] = value)
TYPED_PIXEL(NMonochromeImage, 0x00001001u, NBool, *pValue = (NBool)ReadBits(row, x, 1), WriteBits(row, x, 1, value ? 1 : 0))

NM_API NResult NRgbImageGetPixel(HNObject hImage, uint32_t x, uint32_t y, uint8_t *pValue)
{
	uint8_t *row;
	NResult r = TypedPixel(hImage, 0x00303003u, x, y, pValue, &row);
	if (r >= 0) memcpy(pValue, row + (size_t)x * 3, 3);
	return r;
}

NM_API NResult NRgbImageSetPixel(HNObject hImage, uint32_t x, uint32_t y, const uint8_t *pValue)
{
	uint8_t *row;
	NResult r = TypedPixel(hImage, 0x00303003u, x, y, pValue, &row);
	if (r >= 0) memcpy(row + (size_t)x * 3, pValue, 3);
	return r;
}

/* ---- NImages: grayscale values spread over colors ---- */

/* The lowest and highest grayscale value of the image (normalised). */
static void GrayRange(Image *img, double *pLow, double *pHigh)
{
	PixelArea a = AreaOf(img);
	*pLow = 1e300, *pHigh = -1e300;
	for (uint32_t y = 0; y < img->height; y++)
		for (uint32_t x = 0; x < img->width; x++)
		{
			double rgba[4];
			ReadPixel(a, a.data + (size_t)y * a.stride, x, rgba);
			*pLow = std::min(*pLow, rgba[0]);
			*pHigh = std::max(*pHigh, rgba[0]);
		}
}

/* A normalised value given as an array of one channel value of the image's format (null: *pValue stays). */
static NResult GrayBound(Image *img, HNObject hValue, double *pValue)
{
	if (!hValue) return N_OK;
	uint8_t bytes[8] = { 0 };
	int bits = FmtBitsPerChannel(img->format);
	NResult r = NArrayCopyTo(hValue, bytes, bits < 8 ? 1 : bits / 8);
	if (r < 0) return r;
	double rgba[4] = { bytes[0] / (double)((1u << std::min(bits, 8)) - 1) };
	PixelArea a = { img->format, 1, 1, sizeof(bytes), bytes, nullptr, 0 };
	if (bits >= 8) ReadPixel(a, bytes, 0, rgba);
	*pValue = rgba[0];
	return N_OK;
}

/* A new image of `format` where each grayscale value v of the source, at place t of [low, high] (clamped), has
   the color from + t (to - from). */
static NResult Recolor(HNObject hImage, uint32_t format, HNObject hLow, HNObject hHigh, const double from[3], const double to[3], HNObject *phDstImage)
{
	Image *src, *dst;
	double low, high;
	NResult r = CheckImage(hImage, "hImage", &src);
	if (r < 0) return r;
	if (!phDstImage) return NStubErrorNull("phDstImage");
	if (FmtType(src->format) != PT_GRAYSCALE) return NStubErrorParam(N_E_ARGUMENT, "hImage", "The image is not a grayscale image");
	GrayRange(src, &low, &high);
	if ((r = GrayBound(src, hLow, &low)) < 0 || (r = GrayBound(src, hHigh, &high)) < 0) return r;
	HNObject h;
	if ((r = NewImage(format, src->width, src->height, 0, &h, &dst)) < 0) return r;
	CopyImageFacts(src, dst);
	PixelArea s = AreaOf(src), d = AreaOf(dst);
	for (uint32_t y = 0; y < src->height; y++)
		for (uint32_t x = 0; x < src->width; x++)
		{
			double rgba[4];
			ReadPixel(s, s.data + (size_t)y * s.stride, x, rgba);
			double t = high > low ? std::min(1.0, std::max(0.0, (rgba[0] - low) / (high - low))) : 0;
			for (int c = 0; c < 3; c++) rgba[c] = from[c] + t * (to[c] - from[c]);
			rgba[3] = 1;
			WritePixel(d, d.data + (size_t)y * d.stride, x, rgba);
		}
	*phDstImage = h;
	return N_OK;
}

/* A new RGB image (computed once, not a live view) where the image's lowest value shows as minColor, its highest as
   maxColor, the values between on the line between. */
NM_API NResult NImagesGetGrayscaleColorWrapperEx(HNObject hImage, const uint8_t *pMinColor, const uint8_t *pMaxColor, HNObject *phDstImage)
{
	if (!pMinColor || !pMaxColor) return NStubErrorNull(pMinColor ? "maxColor" : "minColor");
	double from[3], to[3];
	for (int c = 0; c < 3; c++) { from[c] = pMinColor[c] / 255.0; to[c] = pMaxColor[c] / 255.0; }
	return Recolor(hImage, 0x00303003u, nullptr, nullptr, from, to, phDstImage);
}

/* [minValue, maxValue] spread over the whole range of the new pixel format. */
NM_API NResult NImagesRecolorImage(HNObject hImage, uint32_t format, HNObject hMinValue, HNObject hMaxValue, HNObject *phDstImage)
{
	const double black[3] = { 0, 0, 0 }, white[3] = { 1, 1, 1 };
	return Recolor(hImage, format, hMinValue, hMaxValue, black, white, phDstImage);
}

/* ---- NImage -> GDI bitmap handle ---- */

/* Under Mono, System.Drawing's bitmap handles (Image.FromHbitmap, Bitmap.GetHbitmap) are libgdiplus bitmaps. */
extern "C" {
struct GdiplusStartupInput { uint32_t version; void *debugEventCallback; NBool suppressBackgroundThread, suppressExternalCodecs; };
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, uint8_t *scan0, void **bitmap);
int GdipBitmapSetPixel(void *bitmap, int x, int y, uint32_t argb);
int GdipBitmapSetResolution(void *bitmap, float xdpi, float ydpi);
int GdipDisposeImage(void *image);
}

/* A new libgdiplus bitmap holding the image (24-bit RGB, 32-bit ARGB when it has alpha) and its resolution; the caller frees it. */
NM_API NResult NImageToHBitmap(HNObject hImage, void **phBitmap)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (!phBitmap) return NStubErrorNull("phBitmap");
	const int gdiFormat = FmtExtra(img->format) != EC_NONE ? 0x0026200A : 0x00021808, GdiplusNotInitialized = 18; /* Format32bppArgb, Format24bppRgb */
	void *bitmap = nullptr;
	int status = GdipCreateBitmapFromScan0((int)img->width, (int)img->height, 0, gdiFormat, nullptr, &bitmap);
	if (status == GdiplusNotInitialized)
	{
		uintptr_t token, output[2];
		GdiplusStartupInput input = { 1, nullptr, 0, 0 };
		if ((status = GdiplusStartup(&token, &input, output)) == 0)
			status = GdipCreateBitmapFromScan0((int)img->width, (int)img->height, 0, gdiFormat, nullptr, &bitmap);
	}
	PixelArea a = AreaOf(img);
	for (uint32_t y = 0; y < img->height && status == 0; y++)
		for (uint32_t x = 0; x < img->width && status == 0; x++)
		{
			double rgba[4];
			uint32_t argb = 0;
			ReadPixel(a, a.data + (size_t)y * a.stride, x, rgba);
			for (int c : { 3, 0, 1, 2 }) argb = argb << 8 | (uint32_t)lround(std::min(1.0, std::max(0.0, rgba[c])) * 255);
			status = GdipBitmapSetPixel(bitmap, (int)x, (int)y, argb);
		}
	if (status == 0 && img->horzResolution > 0 && img->vertResolution > 0) status = GdipBitmapSetResolution(bitmap, img->horzResolution, img->vertResolution);
	if (status != 0)
	{
		if (bitmap) GdipDisposeImage(bitmap);
		return NStubError(N_E_EXTERNAL, "libgdiplus could not create the bitmap (status %d)", status);
	}
	*phBitmap = bitmap;
	return N_OK;
}
