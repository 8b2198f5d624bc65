/*
 * Stand-in for the product's NMedia library: image file formats. The format objects (NImageFormat)
 * are immortal singletons; BMP is read and written here by hand, PNG through libpng and JPEG
 * through libjpeg (Debian's libpng-dev, libjpeg-dev), TIFF, WebP and JPEG 2000 in
 * LibraryCodecs.cpp, IHead (the NIST header and raw pixels) by hand. WSQ and lossless JPEG (no
 * Debian library does them) are plain private containers of the raw pixels that round-trip.
 */
#include "Media.h"
#include <algorithm>
#include <csetjmp>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <strings.h>
#include <png.h>
#include <jpeglib.h>

using namespace nmedia;

namespace {

/* F_COUNT formats are listed; lossless JPEG is only written by its obsolete codec and read back. */
enum FormatId { F_TIFF, F_JPEG, F_WEBP, F_PNG, F_WSQ, F_JPEG2K, F_BMP, F_IHEAD, F_COUNT, F_LJPEG = F_COUNT, F_ALL };

struct FormatDesc {
	FormatId id;
	const char *name, *extensions, *mediaTypes, *infoType;
	bool supported;
};

const FormatDesc Descs[F_ALL] = {
	{ F_TIFF, "TIFF", "tif;tiff", "image/tiff", "TiffInfo", true },
	{ F_JPEG, "JPEG", "jpg;jpeg;jpe;jif;jfif", "image/jpeg", "NImageInfo", true },
	{ F_WEBP, "WebP", "webp", "image/webp", "WebPInfo", true },
	{ F_PNG, "PNG", "png", "image/png", "PngInfo", true },
	{ F_WSQ, "WSQ", "wsq", "image/x-wsq", "NImageInfo", true },
	{ F_JPEG2K, "JPEG 2000", "jp2;j2k;jpc;j2c", "image/jp2", "NImageInfo", true },
	{ F_BMP, "BMP", "bmp;dib", "image/bmp", "NImageInfo", true },
	{ F_IHEAD, "IHead", "ihead", "image/x-ihead", "NImageInfo", true },
	{ F_LJPEG, "Lossless JPEG", "ljpg", "image/x-ljpeg", "NImageInfo", true },
};

HNObject FormatObjects[F_ALL];

HNObject FormatObject(FormatId id)
{
	if (!FormatObjects[id])
	{
		/* Never released: the format objects live as long as the library. */
		FormatObjects[id] = NStubObjectCreate(NStubTypeDefine("NImageFormat", "NObject"));
		NStubObjectSetNative(FormatObjects[id], (void *)&Descs[id], nullptr);
	}
	return FormatObjects[id];
}

const FormatDesc *Desc(HNObject hFormat)
{
	for (int i = 0; i < F_ALL; i++)
		if (FormatObjects[i] && FormatObjects[i] == hFormat) return &Descs[i];
	return nullptr;
}

NResult OutFormat(FormatId id, HNObject *ph)
{
	if (!ph) return NStubErrorNull("phValue");
	*ph = FormatObject(id);
	NObjectRef(*ph);
	return N_OK;
}

const FormatDesc *ByExtension(const char *fileName)
{
	const char *dot = fileName ? strrchr(fileName, '.') : nullptr;
	if (!dot) return nullptr;
	std::string ext = dot + 1;
	for (const FormatDesc &d : Descs)
	{
		std::string list = std::string(d.extensions) + ";";
		for (size_t start = 0, end; (end = list.find(';', start)) != std::string::npos; start = end + 1)
			if (strcasecmp(list.substr(start, end - start).c_str(), ext.c_str()) == 0) return &d;
	}
	return nullptr;
}

const FormatDesc *BySignature(const uint8_t *p, size_t n)
{
	if (n >= 8 && memcmp(p, "\x89PNG\r\n\x1a\n", 8) == 0) return &Descs[F_PNG];
	if (n >= 3 && p[0] == 0xFF && p[1] == 0xD8 && p[2] == 0xFF) return &Descs[F_JPEG];
	if (n >= 2 && p[0] == 'B' && p[1] == 'M') return &Descs[F_BMP];
	if (n >= 4 && (memcmp(p, "II*\0", 4) == 0 || memcmp(p, "MM\0*", 4) == 0)) return &Descs[F_TIFF];
	if (n >= 12 && memcmp(p, "RIFF", 4) == 0 && memcmp(p + 8, "WEBP", 4) == 0) return &Descs[F_WEBP];
	if (n >= 8 && memcmp(p, "NMWSQ001", 8) == 0) return &Descs[F_WSQ];
	if (n >= 8 && memcmp(p, "NMLJPG01", 8) == 0) return &Descs[F_LJPEG];
	if (n >= 296 && atoi(std::string((const char *)p, 8).c_str()) == 288) return &Descs[F_IHEAD];
	if ((n >= 12 && memcmp(p, "\0\0\0\x0CjP  ", 8) == 0) || (n >= 4 && memcmp(p, "\xFF\x4F\xFF\x51", 4) == 0)) return &Descs[F_JPEG2K];
	return nullptr;
}

/* A new info of the format, holding the encoder defaults its properties report. */
HNObject NewInfo(const FormatDesc *d)
{
	HNObject base = NStubTypeDefine("NImageInfo", "NExpandableObject");
	HNObject type = strcmp(d->infoType, "NImageInfo") ? NStubTypeDefine(d->infoType, "NImageInfo") : base;
	HNObject h = NStubObjectCreate(type);
	int32_t level = 6, method = 4;
	float quality = 75;
	if (d->id == F_PNG) NStubSet(h, "CompressionLevel", NSK_I32, &level, sizeof(level));
	if (d->id == F_WEBP)
	{
		NStubSet(h, "Quality", NSK_F32, &quality, sizeof(quality));
		NStubSet(h, "Method", NSK_I32, &method, sizeof(method));
	}
	return h;
}

void SetResolution(Image *img, double horz, double vert)
{
	img->horzResolution = (float)horz;
	img->vertResolution = (float)vert;
}

/* A copy of the image in `format` (the image itself, +1, when it already is). */
NResult Converted(HNObject hImage, uint32_t format, HNObject *ph, Image **ppImage)
{
	Image *img = GetImage(hImage);
	if (img->format == format)
	{
		NObjectRef(hImage);
		*ph = hImage;
		*ppImage = img;
		return N_OK;
	}
	HNObject h;
	Image *out;
	NResult r = NewImage(format, img->width, img->height, 0, &h, &out);
	if (r < 0) return r;
	if ((r = CopyArea(AreaOf(img), 0, 0, AreaOf(out), 0, 0, img->width, img->height, 0)) < 0) { NObjectUnref(h); return r; }
	out->horzResolution = img->horzResolution;
	out->vertResolution = img->vertResolution;
	*ph = h;
	*ppImage = out;
	return N_OK;
}

/* ---- BMP (by hand) ---- */

uint32_t Le32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
uint16_t Le16(const uint8_t *p) { return (uint16_t)(p[0] | p[1] << 8); }
void Put32(std::vector<uint8_t> &v, uint32_t x) { for (int i = 0; i < 4; i++) v.push_back((uint8_t)(x >> (8 * i))); }
void Put16(std::vector<uint8_t> &v, uint16_t x) { v.push_back((uint8_t)x); v.push_back((uint8_t)(x >> 8)); }

NResult BmpRead(const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	if (n < 54 || p[0] != 'B' || p[1] != 'M') return NStubError(N_E_FILE_FORMAT, "Not a BMP file");
	uint32_t dataOffset = Le32(p + 10), headerSize = Le32(p + 14);
	int32_t width = (int32_t)Le32(p + 18), height = (int32_t)Le32(p + 22);
	uint16_t bpp = Le16(p + 28);
	uint32_t compression = Le32(p + 30), colors = Le32(p + 46);
	bool topDown = height < 0;
	if (topDown) height = -height;
	if (width <= 0 || height <= 0 || headerSize < 40) return NStubError(N_E_FILE_FORMAT, "Invalid BMP header");
	if (!(compression == 0 || (compression == 3 && bpp == 32)) || (bpp != 1 && bpp != 4 && bpp != 8 && bpp != 24 && bpp != 32))
		return NStubError(N_E_NOT_SUPPORTED, "BMP with %u bits per pixel and compression %u is not supported", bpp, compression);
	size_t srcStride = ((size_t)width * bpp + 31) / 32 * 4;
	if (dataOffset > n || srcStride * height > n - dataOffset) return NStubError(N_E_END_OF_STREAM, "The BMP data is truncated");
	uint32_t format, srcFormat;
	std::vector<uint8_t> palette;
	if (bpp <= 8)
	{
		if (colors == 0 || colors > (1u << bpp)) colors = 1u << bpp;
		const uint8_t *q = p + 14 + headerSize;
		if (q + colors * 4 > p + dataOffset) return NStubError(N_E_FILE_FORMAT, "Invalid BMP palette");
		bool gray = true;
		for (uint32_t i = 0; i < colors; i++)
		{
			palette.push_back(q[i * 4 + 2]); palette.push_back(q[i * 4 + 1]); palette.push_back(q[i * 4]);
			int level = colors > 1 ? (int)(i * 255 / (colors - 1)) : 0;
			gray &= q[i * 4] == level && q[i * 4 + 1] == level && q[i * 4 + 2] == level;
		}
		srcFormat = bpp == 1 ? 0x01303003u : bpp == 4 ? 0x03303003u : 0x04303003u;
		/* A gray ramp palette is a grayscale image. */
		format = gray && colors == (1u << bpp) && bpp != 4 ? (bpp == 1 ? 0x00001001u : 0x00301001u) : srcFormat;
	}
	else
	{
		srcFormat = bpp == 24 ? 0x00303003u : 0x00304103u;
		format = 0x00303003u;
	}
	HNObject h;
	Image *img;
	NResult r = NewImage(format, (uint32_t)width, (uint32_t)height, 0, &h, &img);
	if (r < 0) return r;
	if (FmtIndexed(format)) { img->palette = palette; img->paletteLength = (int)colors; }
	PixelArea src = { srcFormat, (uint32_t)width, (uint32_t)height, srcStride, const_cast<uint8_t *>(p + dataOffset), palette.data(), (int)colors };
	r = CopyArea(src, 0, 0, AreaOf(img), 0, 0, (uint32_t)width, (uint32_t)height, (topDown ? 0 : 0x4000) | (bpp >= 24 ? 0x1000 : 0));
	if (r < 0) { NObjectUnref(h); return r; }
	SetResolution(img, (int32_t)Le32(p + 38) * 0.0254, (int32_t)Le32(p + 42) * 0.0254);
	if (pRead) *pRead = dataOffset + srcStride * height;
	*ph = h;
	return N_OK;
}

NResult BmpWrite(HNObject hImage, std::vector<uint8_t> &out)
{
	Image *img = GetImage(hImage);
	uint32_t f = img->format, format;
	int bpp;
	if (FmtIndexed(f)) { bpp = FmtBitsPerIndex(f) == 2 ? 4 : FmtBitsPerIndex(f); format = bpp == 1 ? 0x01303003u : bpp == 4 ? 0x03303003u : 0x04303003u; }
	else if (FmtType(f) == PT_GRAYSCALE && !FmtExtra(f)) { bpp = FmtBitsPerChannel(f) == 1 ? 1 : 8; format = bpp == 1 ? 0x00001001u : 0x00301001u; }
	else if (FmtExtra(f)) { bpp = 32; format = 0x00304103u; }
	else { bpp = 24; format = 0x00303003u; }
	std::vector<uint8_t> palette;
	int colors = 0;
	if (bpp <= 8)
	{
		if (FmtIndexed(f))
		{
			int entry = FmtExtra(f) ? 4 : 3;
			colors = std::min(img->paletteLength, 1 << bpp);
			for (int i = 0; i < colors; i++) palette.insert(palette.end(), img->palette.begin() + i * entry, img->palette.begin() + i * entry + 3);
		}
		else
		{
			colors = 1 << bpp;
			for (int i = 0; i < colors; i++) { uint8_t level = (uint8_t)(i * 255 / (colors - 1)); palette.insert(palette.end(), { level, level, level }); }
		}
	}
	uint32_t w = img->width, h = img->height;
	size_t stride = ((size_t)w * bpp + 31) / 32 * 4;
	uint32_t dataOffset = 54 + colors * 4;
	out.clear();
	out.push_back('B'); out.push_back('M');
	Put32(out, (uint32_t)(dataOffset + stride * h)); Put32(out, 0); Put32(out, dataOffset);
	Put32(out, 40); Put32(out, w); Put32(out, h); Put16(out, 1); Put16(out, (uint16_t)bpp);
	Put32(out, 0); Put32(out, (uint32_t)(stride * h));
	Put32(out, (uint32_t)(img->horzResolution / 0.0254 + 0.5)); Put32(out, (uint32_t)(img->vertResolution / 0.0254 + 0.5));
	Put32(out, (uint32_t)colors); Put32(out, 0);
	for (int i = 0; i < colors; i++) { out.push_back(palette[i * 3 + 2]); out.push_back(palette[i * 3 + 1]); out.push_back(palette[i * 3]); out.push_back(0); }
	size_t start = out.size();
	out.resize(start + stride * h);
	PixelArea dst = { format, w, h, stride, out.data() + start, palette.data(), colors };
	PixelArea src = AreaOf(img);
	if (FmtIndexed(f) && FmtExtra(f) && !palette.empty())
	{
		/* Same indices, palette without its alpha. */
		src.format = f & ~0xF00u & ~0xF000u;
		src.format |= 3u << 12;
		src.palette = palette.data();
	}
	return CopyArea(src, 0, 0, dst, 0, 0, w, h, 0x400 | (bpp >= 24 ? 0x100 : 0));
}

/* ---- PNG (libpng) ---- */

struct MemReader { const uint8_t *p; size_t n, pos; };

void PngReadMem(png_structp png, png_bytep out, png_size_t count)
{
	MemReader *m = (MemReader *)png_get_io_ptr(png);
	if (count > m->n - m->pos) png_error(png, "The PNG data is truncated");
	memcpy(out, m->p + m->pos, count);
	m->pos += count;
}

void PngWriteMem(png_structp png, png_bytep data, png_size_t count)
{
	std::vector<uint8_t> *out = (std::vector<uint8_t> *)png_get_io_ptr(png);
	out->insert(out->end(), data, data + count);
}

void PngFlush(png_structp) {}

char PngMessage[256];
void PngError(png_structp png, png_const_charp message)
{
	snprintf(PngMessage, sizeof(PngMessage), "%s", message);
	png_longjmp(png, 1);
}
void PngWarning(png_structp, png_const_charp) {}

/* Reads into an image created once the header is known; only POD locals live across setjmp. */
NResult PngRead(const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	MemReader m = { p, n, 0 };
	png_structp png = png_create_read_struct(PNG_LIBPNG_VER_STRING, nullptr, PngError, PngWarning);
	png_infop info = png ? png_create_info_struct(png) : nullptr;
	if (!info) { png_destroy_read_struct(&png, nullptr, nullptr); return NStubError(N_E_OUT_OF_MEMORY, nullptr); }
	/* volatile: assigned after setjmp and read after a longjmp */
	HNObject volatile h = nullptr;
	png_bytep *volatile rows = nullptr;
	if (setjmp(png_jmpbuf(png)))
	{
		png_destroy_read_struct(&png, &info, nullptr);
		NObjectUnref(h);
		delete[] rows;
		return NStubError(N_E_FILE_FORMAT, "Invalid PNG data: %s", PngMessage);
	}
	png_set_read_fn(png, &m, PngReadMem);
	png_read_info(png, info);
	png_uint_32 width = png_get_image_width(png, info), height = png_get_image_height(png, info);
	int depth = png_get_bit_depth(png, info), colorType = png_get_color_type(png, info);
	bool trns = png_get_valid(png, info, PNG_INFO_tRNS) != 0;
	uint32_t format;
	if (colorType == PNG_COLOR_TYPE_PALETTE && trns) { png_set_palette_to_rgb(png); png_set_tRNS_to_alpha(png); format = 0x00304103u; depth = 8; }
	else if (colorType == PNG_COLOR_TYPE_PALETTE) format = (uint32_t)(depth == 1 ? 1 : depth == 2 ? 2 : depth == 4 ? 3 : 4) << 24 | 0x00303003u;
	else
	{
		if (trns) png_set_strip_alpha(png);
		int log = depth == 1 ? 0 : depth == 2 ? 1 : depth == 4 ? 2 : depth == 8 ? 3 : 4;
		if (depth == 16) png_set_swap(png);
		switch (colorType)
		{
		case PNG_COLOR_TYPE_GRAY: format = 0x00001001u | (uint32_t)log << 20; break;
		case PNG_COLOR_TYPE_GRAY_ALPHA: format = 0x00002101u | (uint32_t)log << 20; break;
		case PNG_COLOR_TYPE_RGB: format = 0x00003003u | (uint32_t)log << 20; break;
		default: format = 0x00004103u | (uint32_t)log << 20; break;
		}
	}
	png_set_interlace_handling(png);
	png_read_update_info(png, info);
	Image *img;
	HNObject created;
	if (NewImage(format, width, height, 0, &created, &img) < 0) png_error(png, "Unsupported PNG layout");
	h = created;
	if (FmtIndexed(format))
	{
		png_colorp plte;
		int count = 0;
		png_get_PLTE(png, info, &plte, &count);
		for (int i = 0; i < count; i++) { img->palette[i * 3] = plte[i].red; img->palette[i * 3 + 1] = plte[i].green; img->palette[i * 3 + 2] = plte[i].blue; }
		img->paletteLength = count;
	}
	rows = new png_bytep[height];
	for (png_uint_32 y = 0; y < height; y++) rows[y] = ImageData(img) + (size_t)y * img->stride;
	png_read_image(png, rows);
	png_read_end(png, nullptr);
	png_uint_32 resX, resY;
	int unit;
	if (png_get_pHYs(png, info, &resX, &resY, &unit))
	{
		if (unit == PNG_RESOLUTION_METER) SetResolution(img, resX * 0.0254, resY * 0.0254);
		else { SetResolution(img, resX, resY); img->aspectRatio = 1; }
	}
	delete[] rows;
	png_destroy_read_struct(&png, &info, nullptr);
	if (pRead) *pRead = m.pos;
	*ph = h;
	return N_OK;
}

NResult PngWrite(HNObject hImage, int level, std::vector<uint8_t> &out)
{
	Image *src = GetImage(hImage);
	uint32_t f = src->format, format = f;
	int colorType, depth;
	if (FmtIndexed(f) && !FmtExtra(f)) { colorType = PNG_COLOR_TYPE_PALETTE; depth = FmtBitsPerIndex(f); }
	else
	{
		bool wide = FmtBitsPerChannel(f) >= 16 && FmtChannelFormat(f) == CF_UNSIGNED;
		bool gray = FmtType(f) == PT_GRAYSCALE;
		bool alpha = FmtExtra(f) != EC_NONE;
		depth = wide ? 16 : gray && !alpha && FmtBitsPerChannel(f) < 8 ? FmtBitsPerChannel(f) : 8;
		colorType = gray ? (alpha ? PNG_COLOR_TYPE_GRAY_ALPHA : PNG_COLOR_TYPE_GRAY) : (alpha ? PNG_COLOR_TYPE_RGB_ALPHA : PNG_COLOR_TYPE_RGB);
		int log = depth == 1 ? 0 : depth == 2 ? 1 : depth == 4 ? 2 : depth == 8 ? 3 : 4;
		format = (gray ? (alpha ? 0x00002101u : 0x00001001u) : (alpha ? 0x00004103u : 0x00003003u)) | (uint32_t)log << 20;
	}
	HNObject h;
	Image *img;
	NResult r = Converted(hImage, format, &h, &img);
	if (r < 0) return r;
	out.clear();
	png_structp png = png_create_write_struct(PNG_LIBPNG_VER_STRING, nullptr, PngError, PngWarning);
	png_infop info = png ? png_create_info_struct(png) : nullptr;
	png_bytep *volatile rows = nullptr;
	if (!info) { png_destroy_write_struct(&png, nullptr); NObjectUnref(h); return NStubError(N_E_OUT_OF_MEMORY, nullptr); }
	if (setjmp(png_jmpbuf(png)))
	{
		png_destroy_write_struct(&png, &info);
		NObjectUnref(h);
		delete[] rows;
		return NStubError(N_E_FAILED, "PNG encoding failed: %s", PngMessage);
	}
	png_set_write_fn(png, &out, PngWriteMem, PngFlush);
	png_set_compression_level(png, level < 0 ? 6 : level > 9 ? 9 : level);
	png_set_IHDR(png, info, img->width, img->height, depth, colorType, PNG_INTERLACE_NONE, PNG_COMPRESSION_TYPE_DEFAULT, PNG_FILTER_TYPE_DEFAULT);
	if (colorType == PNG_COLOR_TYPE_PALETTE)
	{
		png_color plte[256];
		int count = std::min(img->paletteLength, 256);
		for (int i = 0; i < count; i++) { plte[i].red = img->palette[i * 3]; plte[i].green = img->palette[i * 3 + 1]; plte[i].blue = img->palette[i * 3 + 2]; }
		png_set_PLTE(png, info, plte, count);
	}
	if (img->horzResolution > 0 && img->vertResolution > 0)
	{
		if (img->aspectRatio) png_set_pHYs(png, info, (png_uint_32)img->horzResolution, (png_uint_32)img->vertResolution, PNG_RESOLUTION_UNKNOWN);
		else png_set_pHYs(png, info, (png_uint_32)(img->horzResolution / 0.0254 + 0.5), (png_uint_32)(img->vertResolution / 0.0254 + 0.5), PNG_RESOLUTION_METER);
	}
	png_write_info(png, info);
	if (depth == 16) png_set_swap(png);
	rows = new png_bytep[img->height];
	for (uint32_t y = 0; y < img->height; y++) rows[y] = ImageData(img) + (size_t)y * img->stride;
	png_write_image(png, rows);
	png_write_end(png, nullptr);
	png_destroy_write_struct(&png, &info);
	delete[] rows;
	NObjectUnref(h);
	return N_OK;
}

/* ---- JPEG (libjpeg) ---- */

struct JpegError {
	jpeg_error_mgr mgr;
	jmp_buf jump;
	char message[JMSG_LENGTH_MAX];
};

void JpegErrorExit(j_common_ptr cinfo)
{
	JpegError *e = (JpegError *)cinfo->err;
	(*cinfo->err->format_message)(cinfo, e->message);
	longjmp(e->jump, 1);
}

void JpegNoOutput(j_common_ptr) {}

NResult JpegRead(const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	jpeg_decompress_struct cinfo;
	JpegError err;
	HNObject volatile h = nullptr;
	cinfo.err = jpeg_std_error(&err.mgr);
	err.mgr.error_exit = JpegErrorExit;
	err.mgr.output_message = JpegNoOutput;
	if (setjmp(err.jump))
	{
		jpeg_destroy_decompress(&cinfo);
		NObjectUnref(h);
		return NStubError(N_E_FILE_FORMAT, "Invalid JPEG data: %s", err.message);
	}
	jpeg_create_decompress(&cinfo);
	jpeg_mem_src(&cinfo, p, (unsigned long)n);
	jpeg_read_header(&cinfo, TRUE);
	bool gray = cinfo.jpeg_color_space == JCS_GRAYSCALE;
	if (cinfo.jpeg_color_space == JCS_CMYK || cinfo.jpeg_color_space == JCS_YCCK)
	{
		jpeg_destroy_decompress(&cinfo);
		return NStubError(N_E_NOT_SUPPORTED, "CMYK JPEG images are not supported");
	}
	cinfo.out_color_space = gray ? JCS_GRAYSCALE : JCS_RGB;
	jpeg_start_decompress(&cinfo);
	Image *img;
	HNObject created;
	if (NewImage(gray ? 0x00301001u : 0x00303003u, cinfo.output_width, cinfo.output_height, 0, &created, &img) < 0)
	{
		jpeg_destroy_decompress(&cinfo);
		return NStubError(N_E_FILE_FORMAT, "Invalid JPEG size");
	}
	h = created;
	while (cinfo.output_scanline < cinfo.output_height)
	{
		JSAMPROW row = ImageData(img) + (size_t)cinfo.output_scanline * img->stride;
		jpeg_read_scanlines(&cinfo, &row, 1);
	}
	if (cinfo.density_unit == 1) SetResolution(img, cinfo.X_density, cinfo.Y_density);
	else if (cinfo.density_unit == 2) SetResolution(img, cinfo.X_density * 2.54, cinfo.Y_density * 2.54);
	else if (cinfo.X_density && cinfo.Y_density) { SetResolution(img, cinfo.X_density, cinfo.Y_density); img->aspectRatio = 1; }
	jpeg_finish_decompress(&cinfo);
	if (pRead) *pRead = n - cinfo.src->bytes_in_buffer;
	jpeg_destroy_decompress(&cinfo);
	*ph = h;
	return N_OK;
}

NResult JpegWrite(HNObject hImage, int quality, std::vector<uint8_t> &out)
{
	Image *src = GetImage(hImage);
	bool gray = FmtType(src->format) == PT_GRAYSCALE && !FmtIndexed(src->format);
	HNObject h;
	Image *img;
	NResult r = Converted(hImage, gray ? 0x00301001u : 0x00303003u, &h, &img);
	if (r < 0) return r;
	jpeg_compress_struct cinfo;
	JpegError err;
	unsigned char *mem = nullptr;
	unsigned long size = 0;
	cinfo.err = jpeg_std_error(&err.mgr);
	err.mgr.error_exit = JpegErrorExit;
	err.mgr.output_message = JpegNoOutput;
	if (setjmp(err.jump))
	{
		jpeg_destroy_compress(&cinfo);
		free(mem);
		NObjectUnref(h);
		return NStubError(N_E_FAILED, "JPEG encoding failed: %s", err.message);
	}
	jpeg_create_compress(&cinfo);
	jpeg_mem_dest(&cinfo, &mem, &size);
	cinfo.image_width = img->width;
	cinfo.image_height = img->height;
	cinfo.input_components = gray ? 1 : 3;
	cinfo.in_color_space = gray ? JCS_GRAYSCALE : JCS_RGB;
	jpeg_set_defaults(&cinfo);
	jpeg_set_quality(&cinfo, quality < 0 ? 75 : quality > 100 ? 100 : quality, TRUE);
	if (img->horzResolution > 0 && img->vertResolution > 0)
	{
		cinfo.density_unit = img->aspectRatio ? 0 : 1;
		cinfo.X_density = (UINT16)(img->horzResolution + 0.5f);
		cinfo.Y_density = (UINT16)(img->vertResolution + 0.5f);
	}
	jpeg_start_compress(&cinfo, TRUE);
	while (cinfo.next_scanline < cinfo.image_height)
	{
		JSAMPROW row = ImageData(img) + (size_t)cinfo.next_scanline * img->stride;
		jpeg_write_scanlines(&cinfo, &row, 1);
	}
	jpeg_finish_compress(&cinfo);
	out.assign(mem, mem + size);
	jpeg_destroy_compress(&cinfo);
	free(mem);
	NObjectUnref(h);
	return N_OK;
}

/* ---- IHead (NIST): an 8-character header size (288), the 288-byte ASCII header, raw pixels ---- */

const size_t IHeadHeader = 296;

/* The header fields as offsets and widths (after the 8-character size). */
enum { IH_ID = 8, IH_CREATED = 88, IH_WIDTH = 114, IH_HEIGHT = 122, IH_DEPTH = 130, IH_DENSITY = 138, IH_COMPRESS = 146,
	IH_COMPLEN = 154, IH_ALIGN = 162, IH_UNITSIZE = 170, IH_SIGBIT = 178, IH_BYTEORDER = 179, IH_PIXOFFSET = 180,
	IH_WHITEPIX = 188, IH_ISSIGNED = 196, IH_RMCM = 197, IH_TBBT = 198, IH_LRRL = 199, IH_PARENT = 200 };

int IHeadInt(const uint8_t *p, size_t offset) { return atoi(std::string((const char *)p + offset, 8).c_str()); }
void IHeadPut(std::vector<uint8_t> &h, size_t offset, const std::string &value) { memcpy(&h[offset], value.data(), std::min<size_t>(value.size(), 8)); }

NResult IHeadRead(const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	if (n < IHeadHeader || IHeadInt(p, 0) != 288) return NStubError(N_E_FILE_FORMAT, "Not an IHead file");
	int width = IHeadInt(p, IH_WIDTH), height = IHeadInt(p, IH_HEIGHT), depth = IHeadInt(p, IH_DEPTH), align = IHeadInt(p, IH_ALIGN);
	if (width <= 0 || height <= 0 || (depth != 1 && depth != 8)) return NStubError(N_E_NOT_SUPPORTED, "IHead images of depth %d are not supported", depth);
	if (IHeadInt(p, IH_COMPRESS) != 0) return NStubError(N_E_NOT_SUPPORTED, "Compressed IHead images are not supported");
	if (align < 8) align = 8;
	size_t stride = ((size_t)width * depth + align - 1) / align * align / 8;
	if ((n - IHeadHeader) / stride < (size_t)height) return NStubError(N_E_END_OF_STREAM, "The IHead data is truncated");
	HNObject h;
	Image *img;
	NResult r = NewImage(depth == 1 ? 0x00001001u : 0x00301001u, (uint32_t)width, (uint32_t)height, 0, &h, &img);
	if (r < 0) return r;
	/* A white pixel of value 0 (the usual binary ink convention) is inverted into this library's 1 = white. */
	bool invert = IHeadInt(p, IH_WHITEPIX) == 0;
	for (int y = 0; y < height; y++)
	{
		uint8_t *row = ImageData(img) + (size_t)y * img->stride;
		memcpy(row, p + IHeadHeader + (size_t)y * stride, std::min(stride, img->stride));
		if (invert) for (size_t i = 0; i < img->stride; i++) row[i] = (uint8_t)~row[i];
	}
	SetResolution(img, IHeadInt(p, IH_DENSITY), IHeadInt(p, IH_DENSITY));
	if (pRead) *pRead = IHeadHeader + stride * height;
	*ph = h;
	return N_OK;
}

NResult IHeadWrite(HNObject hImage, std::vector<uint8_t> &out)
{
	Image *src = GetImage(hImage);
	HNObject h;
	Image *img;
	NResult r = Converted(hImage, src->format == 0x00001001u ? 0x00001001u : 0x00301001u, &h, &img);
	if (r < 0) return r;
	int depth = FmtBitsPerPixel(img->format);
	size_t stride = RowSize(depth, img->width, 1);
	out.assign(IHeadHeader, 0);
	IHeadPut(out, 0, "288");
	IHeadPut(out, IH_WIDTH, std::to_string(img->width));
	IHeadPut(out, IH_HEIGHT, std::to_string(img->height));
	IHeadPut(out, IH_DEPTH, std::to_string(depth));
	IHeadPut(out, IH_DENSITY, std::to_string((int)(img->horzResolution + 0.5f)));
	IHeadPut(out, IH_COMPRESS, "0");
	IHeadPut(out, IH_COMPLEN, "0");
	IHeadPut(out, IH_ALIGN, "8");
	IHeadPut(out, IH_UNITSIZE, "8");
	out[IH_SIGBIT] = '0';
	out[IH_BYTEORDER] = '0';
	IHeadPut(out, IH_PIXOFFSET, "0");
	IHeadPut(out, IH_WHITEPIX, depth == 1 ? "1" : "255");
	out[IH_ISSIGNED] = '0';
	out[IH_RMCM] = '0';
	out[IH_TBBT] = '0';
	out[IH_LRRL] = '0';
	for (uint32_t y = 0; y < img->height; y++)
	{
		const uint8_t *row = ImageData(img) + (size_t)y * img->stride;
		out.insert(out.end(), row, row + stride);
	}
	NObjectUnref(h);
	return N_OK;
}

/* ---- private containers (WSQ, lossless JPEG): magic, width, height, pixel format, resolutions, packed rows ---- */

const size_t RawHeader = 8 + 4 * 5;

NResult RawRead(const char *magic, const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	if (n < RawHeader || memcmp(p, magic, 8) != 0) return NStubError(N_E_FILE_FORMAT, "Not a %.8s file", magic);
	uint32_t width, height, format;
	float horz, vert;
	memcpy(&width, p + 8, 4); memcpy(&height, p + 12, 4); memcpy(&format, p + 16, 4); memcpy(&horz, p + 20, 4); memcpy(&vert, p + 24, 4);
	HNObject h;
	Image *img;
	NResult r = NewImage(format, width, height, 0, &h, &img);
	if (r < 0) return r;
	size_t stride = RowSize(FmtBitsPerPixel(format), width, 1);
	if ((n - RawHeader) / stride < height) { NObjectUnref(h); return NStubError(N_E_END_OF_STREAM, "The image data is truncated"); }
	for (uint32_t y = 0; y < height; y++) memcpy(ImageData(img) + (size_t)y * img->stride, p + RawHeader + (size_t)y * stride, stride);
	SetResolution(img, horz, vert);
	if (pRead) *pRead = RawHeader + stride * height;
	*ph = h;
	return N_OK;
}

/* WSQ holds 8-bit grayscale; lossless JPEG keeps grayscale and RGB of 8 or 16 bits. */
NResult RawWrite(const char *magic, HNObject hImage, std::vector<uint8_t> &out)
{
	Image *src = GetImage(hImage);
	uint32_t f = src->format, format = 0x00301001u;
	if (!strcmp(magic, "NMLJPG01") && !FmtIndexed(f) && !FmtExtra(f) && FmtChannelFormat(f) == CF_UNSIGNED && (FmtBitsPerChannel(f) == 8 || FmtBitsPerChannel(f) == 16)) format = f;
	else if (!strcmp(magic, "NMLJPG01") && FmtType(f) == PT_RGB) format = 0x00303003u;
	HNObject h;
	Image *img;
	NResult r = Converted(hImage, format, &h, &img);
	if (r < 0) return r;
	size_t stride = RowSize(FmtBitsPerPixel(format), img->width, 1);
	out.assign(magic, magic + 8);
	out.resize(RawHeader);
	memcpy(&out[8], &img->width, 4); memcpy(&out[12], &img->height, 4); memcpy(&out[16], &format, 4);
	memcpy(&out[20], &img->horzResolution, 4); memcpy(&out[24], &img->vertResolution, 4);
	for (uint32_t y = 0; y < img->height; y++)
	{
		const uint8_t *row = ImageData(img) + (size_t)y * img->stride;
		out.insert(out.end(), row, row + stride);
	}
	NObjectUnref(h);
	return N_OK;
}

int InfoInt(HNObject hInfo, const char *name, int defaultValue)
{
	return hInfo && NStubHas(hInfo, name) ? NStubGetI32(hInfo, name) : defaultValue;
}

NResult Load(const FormatDesc *d, const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	switch (d->id)
	{
	case F_BMP: return BmpRead(p, n, pRead, ph);
	case F_PNG: return PngRead(p, n, pRead, ph);
	case F_JPEG: return JpegRead(p, n, pRead, ph);
	case F_TIFF: if (pRead) *pRead = n; return TiffDecode(p, n, ph);
	case F_WEBP: if (pRead) *pRead = n; return WebPDecode(p, n, ph);
	case F_JPEG2K: if (pRead) *pRead = n; return Jpeg2KDecode(p, n, ph);
	case F_IHEAD: return IHeadRead(p, n, pRead, ph);
	case F_WSQ: return RawRead("NMWSQ001", p, n, pRead, ph);
	case F_LJPEG: return RawRead("NMLJPG01", p, n, pRead, ph);
	default: return NStubError(N_E_NOT_SUPPORTED, "Reading %s images is not supported", d->name);
	}
}

const FormatDesc *FormatForSave(HNObject hFormat, HNObject hInfo, const char *fileName)
{
	if (hFormat) return Desc(hFormat);
	if (hInfo)
	{
		const char *type = NStubTypeName(NStubObjectType(hInfo));
		for (const FormatDesc &d : Descs)
			if (strcmp(d.infoType, "NImageInfo") && strcmp(d.infoType, type) == 0) return &d;
	}
	return fileName ? ByExtension(fileName) : nullptr;
}

} // namespace

namespace nmedia {

NResult LoadImage(const uint8_t *data, size_t size, HNObject hFormat, size_t *pSizeRead, HNObject *phInfo, HNObject *phImage)
{
	if (!phImage) return NStubErrorNull("phImage");
	const FormatDesc *d = hFormat ? Desc(hFormat) : BySignature(data, size);
	if (hFormat && !d) return NStubErrorParam(N_E_ARGUMENT, "hImageFormat", "Not an image format");
	if (!d) return NStubError(N_E_FILE_FORMAT, "The data is not in a known image format");
	HNObject h;
	NResult r = Load(d, data, size, pSizeRead, &h);
	if (r < 0) return r;
	Image *img = GetImage(h);
	NObjectUnref(img->info);
	img->info = NewInfo(d);
	if (phInfo) { NObjectRef(img->info); *phInfo = img->info; }
	*phImage = h;
	return N_OK;
}

NResult SaveImage(HNObject hImage, HNObject hFormat, HNObject hInfo, std::vector<uint8_t> &out)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	const FormatDesc *d = FormatForSave(hFormat, hInfo, nullptr);
	if (!d) return NStubErrorParam(N_E_ARGUMENT, "hImageFormat", "No image format given");
	switch (d->id)
	{
	case F_BMP: return BmpWrite(hImage, out);
	case F_PNG: return PngWrite(hImage, InfoInt(hInfo, "CompressionLevel", 6), out);
	case F_JPEG: return JpegWrite(hImage, InfoInt(hInfo, "Quality", 75), out);
	case F_TIFF: return TiffEncode(hImage, out);
	case F_WEBP: return WebPEncode(hImage, InfoInt(hInfo, "Lossless", 0) != 0, hInfo && NStubHas(hInfo, "Quality") ? (float)NStubGetF64(hInfo, "Quality") : 75.0f, out);
	case F_JPEG2K: return Jpeg2KEncode(hImage, 10.0f, 0, out);
	case F_IHEAD: return IHeadWrite(hImage, out);
	case F_WSQ: return RawWrite("NMWSQ001", hImage, out);
	case F_LJPEG: return RawWrite("NMLJPG01", hImage, out);
	default: return NStubError(N_E_NOT_SUPPORTED, "Writing %s images is not supported", d->name);
	}
}

NResult ReadFile(const char *fileName, std::vector<uint8_t> &data)
{
	if (!fileName) return NStubErrorNull("hFileName");
	FILE *f = fopen(fileName, "rb");
	if (!f) return NStubError(N_E_FILE_NOT_FOUND, "Could not find file '%s'", fileName);
	data.clear();
	uint8_t buf[65536];
	size_t n;
	while ((n = fread(buf, 1, sizeof(buf), f)) > 0) data.insert(data.end(), buf, buf + n);
	bool failed = ferror(f) != 0;
	fclose(f);
	return failed ? NStubError(N_E_IO, "Could not read file '%s'", fileName) : N_OK;
}

NResult WriteFile(const char *fileName, const std::vector<uint8_t> &data)
{
	if (!fileName) return NStubErrorNull("hFileName");
	FILE *f = fopen(fileName, "wb");
	if (!f) return NStubError(N_E_IO, "Could not create file '%s'", fileName);
	bool ok = fwrite(data.data(), 1, data.size(), f) == data.size();
	ok = fclose(f) == 0 && ok;
	return ok ? N_OK : NStubError(N_E_IO, "Could not write file '%s'", fileName);
}

NResult ReadStream(HNObject hStream, std::vector<uint8_t> &data)
{
	if (!hStream) return NStubErrorNull("hStream");
	data.clear();
	uint8_t buf[65536];
	for (;;)
	{
		size_t n = 0;
		NResult r = NStubStreamRead(hStream, buf, sizeof(buf), &n);
		if (r < 0) return r;
		if (n == 0) return N_OK;
		data.insert(data.end(), buf, buf + n);
	}
}

} // namespace nmedia

/* ---- NImageFormat ---- */

NM_API NResult NImageFormatGetFormatCount(int32_t *pValue)
{
	if (!pValue) return NStubErrorNull("pValue");
	*pValue = F_COUNT;
	return N_OK;
}

NM_API NResult NImageFormatGetFormatEx(int32_t index, HNObject *phValue)
{
	if (index < 0 || index >= F_COUNT) return NStubErrorIndex("index", index, F_COUNT);
	return OutFormat((FormatId)index, phValue);
}

NM_API NResult NImageFormatGetTiffEx(HNObject *ph) { return OutFormat(F_TIFF, ph); }
NM_API NResult NImageFormatGetJpegEx(HNObject *ph) { return OutFormat(F_JPEG, ph); }
NM_API NResult NImageFormatGetWebPEx(HNObject *ph) { return OutFormat(F_WEBP, ph); }
NM_API NResult NImageFormatGetPngEx(HNObject *ph) { return OutFormat(F_PNG, ph); }
NM_API NResult NImageFormatGetWsqEx(HNObject *ph) { return OutFormat(F_WSQ, ph); }
NM_API NResult NImageFormatGetJpeg2KEx(HNObject *ph) { return OutFormat(F_JPEG2K, ph); }
NM_API NResult NImageFormatGetBmpEx(HNObject *ph) { return OutFormat(F_BMP, ph); }
NM_API NResult NImageFormatGetIHeadEx(HNObject *ph) { return OutFormat(F_IHEAD, ph); }

/* fileAccess: 1 read, 2 write, 3 both (System.IO.FileAccess). */
NM_API NResult NImageFormatSelectExN(HNString hFileName, int32_t fileAccess, HNObject *phImageFormat)
{
	if (!phImageFormat) return NStubErrorNull("phImageFormat");
	const FormatDesc *d = ByExtension(Utf8(hFileName));
	*phImageFormat = nullptr;
	if (d && (d->supported || fileAccess == 0)) return OutFormat(d->id, phImageFormat);
	return N_OK;
}

NM_API NResult NImageFormatSelectByInternetMediaTypeN(HNString hMediaType, int32_t fileAccess, HNObject *phImageFormat)
{
	if (!phImageFormat) return NStubErrorNull("phImageFormat");
	const char *type = Utf8(hMediaType);
	*phImageFormat = nullptr;
	for (const FormatDesc &d : Descs)
		if (type && strcasecmp(d.mediaTypes, type) == 0 && (d.supported || fileAccess == 0)) return OutFormat(d.id, phImageFormat);
	return N_OK;
}

static NResult FormatDescOf(HNObject hFormat, const FormatDesc **pd)
{
	NResult r = NStubCheckObject(hFormat, NStubTypeDefine("NImageFormat", "NObject"), "hImageFormat");
	if (r < 0) return r;
	if (!(*pd = Desc(hFormat))) return NStubErrorParam(N_E_ARGUMENT, "hImageFormat", "Unknown image format");
	return N_OK;
}

#define FORMAT_STRING(name, expr) \
	NM_API NResult name(HNObject hFormat, HNString *phValue) \
	{ \
		const FormatDesc *d; \
		NResult r = FormatDescOf(hFormat, &d); \
		return r < 0 ? r : OutString(expr, phValue); \
	}

static std::string FirstOf(const char *list) { std::string s = list; return s.substr(0, s.find(';')); }
static std::string Filter(const FormatDesc *d)
{
	std::string s = d->extensions, out;
	for (size_t start = 0, end; start <= s.size(); start = end + 1)
	{
		end = s.find(';', start);
		if (end == std::string::npos) end = s.size();
		out += (out.empty() ? "*." : ";*.") + s.substr(start, end - start);
	}
	return out;
}

FORMAT_STRING(NImageFormatGetNameN, d->name)
FORMAT_STRING(NImageFormatGetDefaultFileExtensionN, FirstOf(d->extensions))
FORMAT_STRING(NImageFormatGetDefaultInternetMediaTypeN, FirstOf(d->mediaTypes))
FORMAT_STRING(NImageFormatGetInternetMediaTypeN, d->mediaTypes)
FORMAT_STRING(NImageFormatGetFileFilterN, Filter(d))

#define FORMAT_BOOL(name, expr) \
	NM_API NResult name(HNObject hFormat, NBool *pValue) \
	{ \
		const FormatDesc *d; \
		NResult r = FormatDescOf(hFormat, &d); \
		if (r < 0) return r; \
		if (!pValue) return NStubErrorNull("pValue"); \
		*pValue = (expr); \
		return N_OK; \
	}

FORMAT_BOOL(NImageFormatCanRead, d->supported)
FORMAT_BOOL(NImageFormatCanWrite, d->supported)
FORMAT_BOOL(NImageFormatCanWriteMultiple, 0)

NM_API NResult NImageFormatCreateInfo(HNObject hFormat, HNObject hImage, uint32_t flags, HNObject *phInfo)
{
	(void)hImage; (void)flags;
	const FormatDesc *d;
	NResult r = FormatDescOf(hFormat, &d);
	if (r < 0) return r;
	if (!phInfo) return NStubErrorNull("phInfo");
	*phInfo = NewInfo(d);
	return N_OK;
}

/* ---- NImageInfo ---- */

NM_API NResult NImageInfoGetTransform(HNObject hInfo, int32_t *pValue)
{
	NResult r = NStubCheckObject(hInfo, nullptr, "hInfo");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	*pValue = NStubGetI32(hInfo, "Transform");
	return N_OK;
}

NM_API NResult NImageInfoSetTransform(HNObject hInfo, int32_t value)
{
	NResult r = NStubCheckObject(hInfo, nullptr, "hInfo");
	if (r < 0) return r;
	if (value & ~0xF) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Invalid rotate/flip type %d", value);
	return NStubSet(hInfo, "Transform", NSK_I32, &value, sizeof(value));
}

/* ---- NImage files, memory and streams ---- */

NM_API NResult NImageCreateFromFileExN(HNString hFileName, HNObject hFormat, uint32_t flags, HNObject *phInfo, HNObject *phImage)
{
	(void)flags;
	std::vector<uint8_t> data;
	NResult r = ReadFile(Utf8(hFileName), data);
	if (r < 0) return r;
	if (!hFormat && !BySignature(data.data(), data.size()))
	{
		const FormatDesc *d = ByExtension(Utf8(hFileName));
		if (d) hFormat = FormatObject(d->id);
	}
	return LoadImage(data.data(), data.size(), hFormat, nullptr, phInfo, phImage);
}

NM_API NResult NImageCreateFromMemoryN(HNObject hBuffer, HNObject hFormat, uint32_t flags, size_t *pSize, HNObject *phInfo, HNObject *phImage)
{
	(void)flags;
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size = 0;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	return LoadImage(p, size, hFormat, pSize, phInfo, phImage);
}

NM_API NResult NImageCreateFromMemory(const uint8_t *buffer, size_t bufferSize, HNObject hFormat, uint32_t flags, size_t *pSize, HNObject *phInfo, HNObject *phImage)
{
	(void)flags;
	if (!buffer && bufferSize) return NStubErrorNull("buffer");
	return LoadImage(buffer, bufferSize, hFormat, pSize, phInfo, phImage);
}

NM_API NResult NImageCreateFromStream(HNObject hStream, HNObject hFormat, uint32_t flags, HNObject *phInfo, HNObject *phImage)
{
	(void)flags;
	std::vector<uint8_t> data;
	NResult r = ReadStream(hStream, data);
	return r < 0 ? r : LoadImage(data.data(), data.size(), hFormat, nullptr, phInfo, phImage);
}

NM_API NResult NImageSaveToFileExN(HNObject hImage, HNString hFileName, HNObject hFormat, HNObject hInfo, uint32_t flags)
{
	(void)flags;
	const char *fileName = Utf8(hFileName);
	if (!fileName) return NStubErrorNull("hFileName");
	const FormatDesc *d = FormatForSave(hFormat, hInfo, fileName);
	if (!d) return NStubErrorParam(N_E_ARGUMENT, "hFileName", "No image format is known for '%s'", fileName);
	std::vector<uint8_t> data;
	NResult r = SaveImage(hImage, FormatObject(d->id), hInfo, data);
	return r < 0 ? r : WriteFile(fileName, data);
}

NM_API NResult NImageSaveToMemoryN(HNObject hImage, HNObject hFormat, HNObject hInfo, uint32_t flags, HNObject *phBuffer)
{
	(void)flags;
	if (!phBuffer) return NStubErrorNull("phBuffer");
	std::vector<uint8_t> data;
	NResult r = SaveImage(hImage, FormatForSave(hFormat, hInfo, nullptr) ? FormatObject(FormatForSave(hFormat, hInfo, nullptr)->id) : nullptr, hInfo, data);
	if (r < 0) return r;
	*phBuffer = NStubBufferCreate(data.data(), data.size());
	return N_OK;
}

NM_API NResult NImageSaveToStream(HNObject hImage, HNObject hStream, HNObject hFormat, HNObject hInfo, uint32_t flags)
{
	(void)flags;
	if (!hStream) return NStubErrorNull("hStream");
	std::vector<uint8_t> data;
	NResult r = SaveImage(hImage, FormatForSave(hFormat, hInfo, nullptr) ? FormatObject(FormatForSave(hFormat, hInfo, nullptr)->id) : nullptr, hInfo, data);
	return r < 0 ? r : NStubStreamWrite(hStream, data.data(), data.size());
}

/* ---- the obsolete static codecs ---- */

#define LEGACY_CODEC(Prefix, id, SAVE_ARGS, SAVE_PASS) \
	NM_API NResult Prefix##LoadImageFromFileN(HNString hFileName, HNObject *phImage) { return NImageCreateFromFileExN(hFileName, FormatObject(id), 0, nullptr, phImage); } \
	NM_API NResult Prefix##LoadImageFromMemoryN(HNObject hBuffer, HNObject *phImage) { return NImageCreateFromMemoryN(hBuffer, FormatObject(id), 0, nullptr, nullptr, phImage); } \
	NM_API NResult Prefix##LoadImageFromStream(HNObject hStream, HNObject *phImage) { return NImageCreateFromStream(hStream, FormatObject(id), 0, nullptr, phImage); } \
	static NResult Prefix##Encode(HNObject hImage SAVE_ARGS, std::vector<uint8_t> &data) \
	{ \
		Image *img; \
		NResult r = CheckImage(hImage, "hImage", &img); \
		return r < 0 ? r : SAVE_PASS; \
	} \
	NM_API NResult Prefix##SaveImageToFileN(HNObject hImage SAVE_ARGS, HNString hFileName) \
	{ \
		std::vector<uint8_t> data; \
		NResult r = Prefix##Encode(hImage LEGACY_NAMES_##Prefix, data); \
		return r < 0 ? r : WriteFile(Utf8(hFileName), data); \
	} \
	NM_API NResult Prefix##SaveImageToMemoryN(HNObject hImage SAVE_ARGS, HNObject *phBuffer) \
	{ \
		if (!phBuffer) return NStubErrorNull("phBuffer"); \
		std::vector<uint8_t> data; \
		NResult r = Prefix##Encode(hImage LEGACY_NAMES_##Prefix, data); \
		if (r < 0) return r; \
		*phBuffer = NStubBufferCreate(data.data(), data.size()); \
		return N_OK; \
	} \
	NM_API NResult Prefix##SaveImageToStream(HNObject hImage SAVE_ARGS, HNObject hStream) \
	{ \
		std::vector<uint8_t> data; \
		NResult r = Prefix##Encode(hImage LEGACY_NAMES_##Prefix, data); \
		return r < 0 ? r : NStubStreamWrite(hStream, data.data(), data.size()); \
	}

#define MACRO_COMMA ,
#define LEGACY_NAMES_Bmp
#define LEGACY_NAMES_Png , compressionLevel
#define LEGACY_NAMES_Jpeg , quality
#define LEGACY_NAMES_Jpeg2K , ratio
#define LEGACY_NAMES_IHead
#define LEGACY_NAMES_Wsq , bitRate
#define LEGACY_NAMES_LosslessJpeg
LEGACY_CODEC(Bmp, F_BMP, , BmpWrite(hImage, data))
LEGACY_CODEC(Png, F_PNG, MACRO_COMMA int32_t compressionLevel, PngWrite(hImage, compressionLevel, data))
LEGACY_CODEC(Jpeg, F_JPEG, MACRO_COMMA int32_t quality, JpegWrite(hImage, quality, data))
LEGACY_CODEC(Jpeg2K, F_JPEG2K, MACRO_COMMA float ratio, Jpeg2KEncode(hImage, ratio, 0, data))
LEGACY_CODEC(IHead, F_IHEAD, , IHeadWrite(hImage, data))
LEGACY_CODEC(Wsq, F_WSQ, MACRO_COMMA float bitRate, ((void)bitRate, RawWrite("NMWSQ001", hImage, data)))
LEGACY_CODEC(LosslessJpeg, F_LJPEG, , RawWrite("NMLJPG01", hImage, data))

NM_API NResult TiffLoadImageFromFileN(HNString hFileName, HNObject *phImage) { return NImageCreateFromFileExN(hFileName, FormatObject(F_TIFF), 0, nullptr, phImage); }
NM_API NResult TiffLoadImageFromMemoryN(HNObject hBuffer, HNObject *phImage) { return NImageCreateFromMemoryN(hBuffer, FormatObject(F_TIFF), 0, nullptr, nullptr, phImage); }
NM_API NResult TiffLoadImageFromStream(HNObject hStream, HNObject *phImage) { return NImageCreateFromStream(hStream, FormatObject(F_TIFF), 0, nullptr, phImage); }

/* The profile variants of the obsolete JPEG 2000 codec (lossless within the profile). */
static NResult Jpeg2KProfiled(HNObject hImage, int32_t profile, std::vector<uint8_t> &data)
{
	Image *img;
	NResult r = CheckImage(hImage, "hImage", &img);
	if (r < 0) return r;
	if (profile < 0 || profile > 2) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "profile", "Invalid JPEG 2000 profile %d", profile);
	return Jpeg2KEncode(hImage, 0, profile, data);
}

NM_API NResult Jpeg2KSaveImageToFileWithProfileN(HNObject hImage, int32_t profile, HNString hFileName)
{
	std::vector<uint8_t> data;
	NResult r = Jpeg2KProfiled(hImage, profile, data);
	return r < 0 ? r : WriteFile(Utf8(hFileName), data);
}

NM_API NResult Jpeg2KSaveImageToMemoryWithProfileN(HNObject hImage, int32_t profile, HNObject *phBuffer)
{
	if (!phBuffer) return NStubErrorNull("phBuffer");
	std::vector<uint8_t> data;
	NResult r = Jpeg2KProfiled(hImage, profile, data);
	if (r < 0) return r;
	*phBuffer = NStubBufferCreate(data.data(), data.size());
	return N_OK;
}

NM_API NResult Jpeg2KSaveImageToStreamWithProfile(HNObject hImage, int32_t profile, HNObject hStream)
{
	std::vector<uint8_t> data;
	NResult r = Jpeg2KProfiled(hImage, profile, data);
	return r < 0 ? r : NStubStreamWrite(hStream, data.data(), data.size());
}

/* ---- NImageReader and NImageWriter: one image a file, memory block or stream ---- */

namespace {

struct ReaderState { const FormatDesc *desc; std::vector<uint8_t> data; size_t readSize = 0; bool read = false; };
struct WriterState { const FormatDesc *desc; std::string fileName; HNObject stream = nullptr; std::vector<uint8_t> data; bool written = false; };

void FreeReaderState(void *p) { delete (ReaderState *)p; }
void FreeWriterState(void *p) { WriterState *w = (WriterState *)p; NObjectUnref(w->stream); delete w; }

NResult NewReader(const FormatDesc *d, std::vector<uint8_t> &data, HNObject *phReader, const char *typeName = "NImageReader")
{
	if (!phReader) return NStubErrorNull("phReader");
	if (!d) return NStubError(N_E_FILE_FORMAT, "The data is not in a known image format");
	if (!d->supported) return NStubError(N_E_NOT_SUPPORTED, "Reading %s images is not supported", d->name);
	ReaderState *state = new ReaderState();
	state->desc = d;
	state->data.swap(data);
	*phReader = NStubObjectCreate(NStubTypeDefine(typeName, "NObject"));
	NStubObjectSetNative(*phReader, state, FreeReaderState);
	return N_OK;
}

NResult NewWriter(HNObject hFormat, const char *fileName, HNObject hStream, HNObject *phWriter)
{
	const FormatDesc *d;
	NResult r = FormatDescOf(hFormat, &d);
	if (r < 0) return r;
	if (!phWriter) return NStubErrorNull("phWriter");
	if (!d->supported) return NStubError(N_E_NOT_SUPPORTED, "Writing %s images is not supported", d->name);
	WriterState *state = new WriterState();
	state->desc = d;
	if (fileName) state->fileName = fileName;
	if (hStream) { NObjectRef(hStream); state->stream = hStream; }
	*phWriter = NStubObjectCreate(NStubTypeDefine("NImageWriter", "NObject"));
	NStubObjectSetNative(*phWriter, state, FreeWriterState);
	return N_OK;
}

template <class T> NResult StateOf(HNObject h, const char *typeName, T **pp)
{
	NResult r = NStubCheckObject(h, NStubTypeDefine(typeName, "NObject"), "handle");
	if (r < 0) return r;
	*pp = (T *)NStubObjectGetNative(h);
	return *pp ? N_OK : NStubErrorParam(N_E_ARGUMENT, "handle", "Not an open %s", typeName);
}

} // namespace

/* A reader of the file in format d (NULL: the format its content, else its name, tells). */
static NResult FileReader(const FormatDesc *d, HNString hFileName, HNObject *phReader, const char *typeName = "NImageReader")
{
	std::vector<uint8_t> data;
	NResult r = ReadFile(Utf8(hFileName), data);
	if (r < 0) return r;
	if (!d && !(d = BySignature(data.data(), data.size()))) d = ByExtension(Utf8(hFileName));
	return NewReader(d, data, phReader, typeName);
}

NM_API NResult NImageFormatOpenReaderFromFileN(HNObject hFormat, HNString hFileName, uint32_t flags, HNObject *phReader)
{
	(void)flags;
	const FormatDesc *d;
	NResult r = FormatDescOf(hFormat, &d);
	return r < 0 ? r : FileReader(d, hFileName, phReader);
}

NM_API NResult NImageFormatOpenReaderFromMemoryN(HNObject hFormat, HNObject hBuffer, uint32_t flags, HNObject *phReader)
{
	(void)flags;
	const FormatDesc *d;
	NResult r = FormatDescOf(hFormat, &d);
	if (r < 0) return r;
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size = 0;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	std::vector<uint8_t> data(p, p + size);
	return NewReader(d, data, phReader);
}

NM_API NResult NImageFormatOpenReaderFromStream(HNObject hFormat, HNObject hStream, uint32_t flags, HNObject *phReader)
{
	(void)flags;
	const FormatDesc *d;
	std::vector<uint8_t> data;
	NResult r = FormatDescOf(hFormat, &d);
	if (r < 0 || (r = ReadStream(hStream, data)) < 0) return r;
	return NewReader(d, data, phReader);
}

NM_API NResult NImageFormatSelectReaderFromFileN(HNString hFileName, uint32_t flags, HNObject *phReader)
{
	(void)flags;
	return FileReader(nullptr, hFileName, phReader);
}

NM_API NResult NImageFormatSelectReaderFromMemoryN(HNObject hBuffer, uint32_t flags, HNObject *phReader)
{
	(void)flags;
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size = 0;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	std::vector<uint8_t> data(p, p + size);
	return NewReader(BySignature(p, size), data, phReader);
}

NM_API NResult NImageFormatSelectReaderFromStream(HNObject hStream, uint32_t flags, HNObject *phReader)
{
	(void)flags;
	std::vector<uint8_t> data;
	NResult r = ReadStream(hStream, data);
	return r < 0 ? r : NewReader(BySignature(data.data(), data.size()), data, phReader);
}

NM_API NResult NImageFormatOpenWriterToFileN(HNObject hFormat, HNString hFileName, uint32_t flags, HNObject *phWriter)
{
	(void)flags;
	if (!Utf8(hFileName)) return NStubErrorNull("hFileName");
	return NewWriter(hFormat, Utf8(hFileName), nullptr, phWriter);
}

NM_API NResult NImageFormatOpenWriterToMemory(HNObject hFormat, uint32_t flags, HNObject *phWriter)
{
	(void)flags;
	return NewWriter(hFormat, nullptr, nullptr, phWriter);
}

NM_API NResult NImageFormatOpenWriterToStream(HNObject hFormat, HNObject hStream, uint32_t flags, HNObject *phWriter)
{
	(void)flags;
	if (!hStream) return NStubErrorNull("hStream");
	return NewWriter(hFormat, nullptr, hStream, phWriter);
}

/* The one image of the data; once it is read, the image is null (nothing more to read). */
static NResult ReadNext(HNObject hReader, const char *typeName, HNObject *phInfo, HNObject *phImage)
{
	ReaderState *state;
	NResult r = StateOf(hReader, typeName, &state);
	if (r < 0) return r;
	if (!phImage) return NStubErrorNull("phImage");
	*phImage = nullptr;
	if (phInfo) *phInfo = nullptr;
	if (state->read) return N_OK;
	if ((r = LoadImage(state->data.data(), state->data.size(), FormatObject(state->desc->id), &state->readSize, phInfo, phImage)) < 0) return r;
	state->read = true;
	return N_OK;
}

NM_API NResult NImageReaderRead(HNObject hReader, uint32_t flags, HNObject *phInfo, HNObject *phImage)
{
	(void)flags;
	return ReadNext(hReader, "NImageReader", phInfo, phImage);
}

NM_API NResult NImageReaderReadInfo(HNObject hReader, uint32_t flags, HNObject *phInfo)
{
	(void)flags;
	ReaderState *state;
	NResult r = StateOf(hReader, "NImageReader", &state);
	if (r < 0) return r;
	if (!phInfo) return NStubErrorNull("phInfo");
	*phInfo = NewInfo(state->desc);
	return N_OK;
}

NM_API NResult NImageReaderGetReadSize(HNObject hReader, size_t *pSize)
{
	ReaderState *state;
	NResult r = StateOf(hReader, "NImageReader", &state);
	if (r < 0) return r;
	if (!pSize) return NStubErrorNull("size");
	*pSize = state->readSize;
	return N_OK;
}

static NResult ReaderFormat(HNObject hReader, const char *typeName, HNObject *phValue)
{
	ReaderState *state;
	NResult r = StateOf(hReader, typeName, &state);
	return r < 0 ? r : OutFormat(state->desc->id, phValue);
}

NM_API NResult NImageReaderGetFormatEx(HNObject hReader, HNObject *phValue) { return ReaderFormat(hReader, "NImageReader", phValue); }

/* ---- NImageFile: the older reader of one image file (format given, or chosen by content, then by name) ---- */

NM_API NResult NImageFileCreateN(HNString hFileName, HNObject hFormat, HNObject *phImageFile)
{
	const FormatDesc *d = nullptr;
	NResult r = hFormat ? FormatDescOf(hFormat, &d) : N_OK;
	return r < 0 ? r : FileReader(d, hFileName, phImageFile, "NImageFile");
}

NM_API NResult NImageFileReadImage(HNObject hImageFile, HNObject *phImage) { return ReadNext(hImageFile, "NImageFile", nullptr, phImage); }
NM_API NResult NImageFileGetFormatEx(HNObject hImageFile, HNObject *phValue) { return ReaderFormat(hImageFile, "NImageFile", phValue); }

/* None of the formats holds more than one image, so a second write fails. */
NM_API NResult NImageWriterWrite(HNObject hWriter, HNObject hImage, HNObject hInfo, uint32_t flags)
{
	(void)flags;
	WriterState *state;
	NResult r = StateOf(hWriter, "NImageWriter", &state);
	if (r < 0) return r;
	if (state->written) return NStubError(N_E_NOT_SUPPORTED, "%s files hold one image only", state->desc->name);
	if ((r = SaveImage(hImage, FormatObject(state->desc->id), hInfo, state->data)) < 0) return r;
	if (!state->fileName.empty()) r = WriteFile(state->fileName.c_str(), state->data);
	else if (state->stream) r = NStubStreamWrite(state->stream, state->data.data(), state->data.size());
	if (r >= 0) state->written = true;
	return r;
}

NM_API NResult NImageWriterGetBuffer(HNObject hWriter, HNObject *phValue)
{
	WriterState *state;
	NResult r = StateOf(hWriter, "NImageWriter", &state);
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("phValue");
	if (!state->fileName.empty() || state->stream) return NStubError(N_E_INVALID_OPERATION, "The writer does not write to memory");
	*phValue = NStubBufferCreate(state->data.data(), state->data.size());
	return N_OK;
}

NM_API NResult NImageWriterGetFormatEx(HNObject hWriter, HNObject *phValue)
{
	WriterState *state;
	NResult r = StateOf(hWriter, "NImageWriter", &state);
	return r < 0 ? r : OutFormat(state->desc->id, phValue);
}
