/*
 * Stand-in for the product's NMedia library: the TIFF, WebP and JPEG 2000 codecs, through Debian's
 * libtiff, libwebp and libopenjp2 (libtiff-dev, libwebp-dev, libopenjp2-7-dev), reading from and
 * writing to memory. Images are read as 8-bit grayscale, RGB or RGBA.
 */
#include "Media.h"
#include <algorithm>
#include <cstring>
#include <tiffio.h>
#include <webp/decode.h>
#include <webp/encode.h>
#include <openjpeg-2.5/openjpeg.h>

using namespace nmedia;

namespace {

const uint32_t Grayscale1U = 0x00001001u, Grayscale8U = 0x00301001u, Rgb8U = 0x00303003u, RgbA8U = 0x00304103u;

/* The image in the nearest of the 8-bit layouts a codec takes (the image itself, +1, when it already is one). */
NResult As8Bit(HNObject hImage, bool allowGray, HNObject *ph, Image **pp)
{
	Image *src = GetImage(hImage);
	uint32_t f = src->format;
	uint32_t format = FmtExtra(f) ? RgbA8U : allowGray && FmtType(f) == PT_GRAYSCALE && !FmtIndexed(f) ? Grayscale8U : Rgb8U;
	if (format == f) { NObjectRef(hImage); *ph = hImage; *pp = src; return N_OK; }
	NResult r = NewImage(format, src->width, src->height, 0, ph, pp);
	if (r < 0) return r;
	(*pp)->horzResolution = src->horzResolution;
	(*pp)->vertResolution = src->vertResolution;
	if ((r = CopyArea(AreaOf(src), 0, 0, AreaOf(*pp), 0, 0, src->width, src->height, 0)) < 0) { NObjectUnref(*ph); *ph = nullptr; }
	return r;
}

/* ---- TIFF over memory ---- */

struct MemFile { std::vector<uint8_t> *out; const uint8_t *in; size_t size, pos; };

tmsize_t TiffRead(thandle_t h, void *buf, tmsize_t n)
{
	MemFile *m = (MemFile *)h;
	size_t count = std::min((size_t)n, m->pos < m->size ? m->size - m->pos : 0);
	memcpy(buf, (m->out ? m->out->data() : m->in) + m->pos, count);
	m->pos += count;
	return (tmsize_t)count;
}

tmsize_t TiffWrite(thandle_t h, void *buf, tmsize_t n)
{
	MemFile *m = (MemFile *)h;
	if (!m->out) return 0;
	if (m->pos + n > m->out->size()) m->out->resize(m->pos + n);
	memcpy(m->out->data() + m->pos, buf, (size_t)n);
	m->pos += n;
	m->size = m->out->size();
	return n;
}

toff_t TiffSeek(thandle_t h, toff_t off, int whence)
{
	MemFile *m = (MemFile *)h;
	size_t base = whence == SEEK_CUR ? m->pos : whence == SEEK_END ? m->size : 0;
	m->pos = base + (int64_t)off;
	if (m->out && m->pos > m->out->size()) { m->out->resize(m->pos); m->size = m->pos; }
	return m->pos;
}

int TiffClose(thandle_t) { return 0; }
toff_t TiffSize(thandle_t h) { return ((MemFile *)h)->size; }
int TiffMap(thandle_t, void **, toff_t *) { return 0; }
void TiffUnmap(thandle_t, void *, toff_t) {}
void TiffQuiet(const char *, const char *, va_list) {}

struct TiffSilence {
	TIFFErrorHandler error, warning;
	TiffSilence() : error(TIFFSetErrorHandler(TiffQuiet)), warning(TIFFSetWarningHandler(TiffQuiet)) {}
	~TiffSilence() { TIFFSetErrorHandler(error); TIFFSetWarningHandler(warning); }
};

/* ---- JPEG 2000 streams over memory ---- */

OPJ_SIZE_T J2kRead(void *buf, OPJ_SIZE_T n, void *data)
{
	MemFile *m = (MemFile *)data;
	size_t count = std::min(n, m->size - m->pos);
	if (count == 0) return (OPJ_SIZE_T)-1;
	memcpy(buf, m->in + m->pos, count);
	m->pos += count;
	return count;
}

OPJ_SIZE_T J2kWrite(void *buf, OPJ_SIZE_T n, void *data)
{
	MemFile *m = (MemFile *)data;
	if (m->pos + n > m->out->size()) m->out->resize(m->pos + n);
	memcpy(m->out->data() + m->pos, buf, n);
	m->pos += n;
	return n;
}

OPJ_OFF_T J2kSkip(OPJ_OFF_T n, void *data)
{
	MemFile *m = (MemFile *)data;
	m->pos += n;
	if (m->out && m->pos > m->out->size()) m->out->resize(m->pos);
	return n;
}

OPJ_BOOL J2kSeek(OPJ_OFF_T n, void *data)
{
	((MemFile *)data)->pos = (size_t)n;
	return OPJ_TRUE;
}

} // namespace

namespace nmedia {

NResult TiffDecode(const uint8_t *p, size_t n, HNObject *ph)
{
	TiffSilence silence;
	MemFile m = { nullptr, p, n, 0 };
	TIFF *tif = TIFFClientOpen("memory", "rm", &m, TiffRead, TiffWrite, TiffSeek, TiffClose, TiffSize, TiffMap, TiffUnmap);
	if (!tif) return NStubError(N_E_FILE_FORMAT, "Invalid TIFF data");
	uint32_t width = 0, height = 0;
	uint16_t spp = 1, bps = 1, photometric = PHOTOMETRIC_RGB, extra = 0, unit = RESUNIT_INCH, *extraTypes = nullptr;
	float xres = 0, yres = 0;
	TIFFGetField(tif, TIFFTAG_IMAGEWIDTH, &width);
	TIFFGetField(tif, TIFFTAG_IMAGELENGTH, &height);
	TIFFGetFieldDefaulted(tif, TIFFTAG_SAMPLESPERPIXEL, &spp);
	TIFFGetFieldDefaulted(tif, TIFFTAG_BITSPERSAMPLE, &bps);
	TIFFGetField(tif, TIFFTAG_PHOTOMETRIC, &photometric);
	TIFFGetFieldDefaulted(tif, TIFFTAG_EXTRASAMPLES, &extra, &extraTypes);
	bool gray = (photometric == PHOTOMETRIC_MINISBLACK || photometric == PHOTOMETRIC_MINISWHITE) && spp - extra == 1;
	uint32_t format = extra ? RgbA8U : gray ? (bps == 1 ? Grayscale1U : Grayscale8U) : Rgb8U;
	std::vector<uint32_t> raster((size_t)width * height);
	if (width == 0 || height == 0 || !TIFFReadRGBAImageOriented(tif, width, height, raster.data(), ORIENTATION_TOPLEFT, 0))
	{
		TIFFClose(tif);
		return NStubError(N_E_FILE_FORMAT, "The TIFF image could not be decoded");
	}
	if (TIFFGetField(tif, TIFFTAG_XRESOLUTION, &xres) && TIFFGetField(tif, TIFFTAG_YRESOLUTION, &yres)) TIFFGetFieldDefaulted(tif, TIFFTAG_RESOLUTIONUNIT, &unit);
	TIFFClose(tif);
	HNObject h;
	Image *img;
	NResult r = NewImage(format, width, height, 0, &h, &img);
	if (r < 0) return r;
	/* TIFFReadRGBAImage gives R, G, B, A bytes in memory order on a little-endian machine. */
	PixelArea src = { RgbA8U, width, height, (size_t)width * 4, (uint8_t *)raster.data(), nullptr, 0 };
	if ((r = CopyArea(src, 0, 0, AreaOf(img), 0, 0, width, height, 0)) < 0) { NObjectUnref(h); return r; }
	double scale = unit == RESUNIT_CENTIMETER ? 2.54 : 1;
	img->horzResolution = (float)(xres * scale);
	img->vertResolution = (float)(yres * scale);
	img->aspectRatio = unit == RESUNIT_NONE && xres > 0;
	*ph = h;
	return N_OK;
}

NResult TiffEncode(HNObject hImage, std::vector<uint8_t> &out)
{
	TiffSilence silence;
	Image *src = GetImage(hImage);
	HNObject h;
	Image *img;
	NResult r;
	if (src->format == Grayscale1U) { NObjectRef(hImage); h = hImage; img = src; }
	else if ((r = As8Bit(hImage, true, &h, &img)) < 0) return r;
	out.clear();
	MemFile m = { &out, nullptr, 0, 0 };
	TIFF *tif = TIFFClientOpen("memory", "w", &m, TiffRead, TiffWrite, TiffSeek, TiffClose, TiffSize, TiffMap, TiffUnmap);
	if (!tif) { NObjectUnref(h); return NStubError(N_E_FAILED, "TIFF encoding failed"); }
	int spp = FmtChannels(img->format);
	TIFFSetField(tif, TIFFTAG_IMAGEWIDTH, img->width);
	TIFFSetField(tif, TIFFTAG_IMAGELENGTH, img->height);
	TIFFSetField(tif, TIFFTAG_SAMPLESPERPIXEL, spp);
	TIFFSetField(tif, TIFFTAG_BITSPERSAMPLE, FmtBitsPerChannel(img->format));
	TIFFSetField(tif, TIFFTAG_PHOTOMETRIC, spp >= 3 ? PHOTOMETRIC_RGB : PHOTOMETRIC_MINISBLACK);
	TIFFSetField(tif, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
	TIFFSetField(tif, TIFFTAG_COMPRESSION, COMPRESSION_LZW);
	TIFFSetField(tif, TIFFTAG_ROWSPERSTRIP, img->height);
	if (spp == 4) { uint16_t types[1] = { EXTRASAMPLE_UNASSALPHA }; TIFFSetField(tif, TIFFTAG_EXTRASAMPLES, 1, types); }
	if (img->horzResolution > 0 && img->vertResolution > 0)
	{
		TIFFSetField(tif, TIFFTAG_XRESOLUTION, img->horzResolution);
		TIFFSetField(tif, TIFFTAG_YRESOLUTION, img->vertResolution);
		TIFFSetField(tif, TIFFTAG_RESOLUTIONUNIT, img->aspectRatio ? RESUNIT_NONE : RESUNIT_INCH);
	}
	bool ok = true;
	for (uint32_t y = 0; y < img->height && ok; y++) ok = TIFFWriteScanline(tif, ImageData(img) + (size_t)y * img->stride, y, 0) >= 0;
	TIFFClose(tif);
	NObjectUnref(h);
	return ok ? N_OK : NStubError(N_E_FAILED, "TIFF encoding failed");
}

NResult WebPDecode(const uint8_t *p, size_t n, HNObject *ph)
{
	WebPBitstreamFeatures features;
	if (WebPGetFeatures(p, n, &features) != VP8_STATUS_OK) return NStubError(N_E_FILE_FORMAT, "Invalid WebP data");
	HNObject h;
	Image *img;
	NResult r = NewImage(features.has_alpha ? RgbA8U : Rgb8U, (uint32_t)features.width, (uint32_t)features.height, 0, &h, &img);
	if (r < 0) return r;
	size_t size = img->stride * img->height;
	uint8_t *ok = features.has_alpha ? WebPDecodeRGBAInto(p, n, ImageData(img), size, (int)img->stride)
		: WebPDecodeRGBInto(p, n, ImageData(img), size, (int)img->stride);
	if (!ok) { NObjectUnref(h); return NStubError(N_E_FILE_FORMAT, "The WebP image could not be decoded"); }
	*ph = h;
	return N_OK;
}

NResult WebPEncode(HNObject hImage, bool lossless, float quality, std::vector<uint8_t> &out)
{
	HNObject h;
	Image *img;
	NResult r = As8Bit(hImage, false, &h, &img);
	if (r < 0) return r;
	uint8_t *data = nullptr;
	bool alpha = img->format == RgbA8U;
	int w = (int)img->width, ht = (int)img->height, stride = (int)img->stride;
	size_t size = lossless ? (alpha ? WebPEncodeLosslessRGBA(ImageData(img), w, ht, stride, &data) : WebPEncodeLosslessRGB(ImageData(img), w, ht, stride, &data))
		: (alpha ? WebPEncodeRGBA(ImageData(img), w, ht, stride, quality, &data) : WebPEncodeRGB(ImageData(img), w, ht, stride, quality, &data));
	NObjectUnref(h);
	if (!size) { WebPFree(data); return NStubError(N_E_FAILED, "WebP encoding failed"); }
	out.assign(data, data + size);
	WebPFree(data);
	return N_OK;
}

NResult Jpeg2KDecode(const uint8_t *p, size_t n, HNObject *ph)
{
	bool jp2 = n >= 12 && memcmp(p, "\0\0\0\x0CjP  ", 8) == 0;
	MemFile m = { nullptr, p, n, 0 };
	opj_stream_t *stream = opj_stream_create(OPJ_J2K_STREAM_CHUNK_SIZE, OPJ_TRUE);
	opj_stream_set_user_data(stream, &m, nullptr);
	opj_stream_set_user_data_length(stream, n);
	opj_stream_set_read_function(stream, J2kRead);
	opj_stream_set_skip_function(stream, J2kSkip);
	opj_stream_set_seek_function(stream, J2kSeek);
	opj_codec_t *codec = opj_create_decompress(jp2 ? OPJ_CODEC_JP2 : OPJ_CODEC_J2K);
	opj_dparameters_t parameters;
	opj_set_default_decoder_parameters(&parameters);
	opj_image_t *image = nullptr;
	bool ok = opj_setup_decoder(codec, &parameters) && opj_read_header(stream, codec, &image) && opj_decode(codec, stream, image) && opj_end_decompress(codec, stream);
	opj_stream_destroy(stream);
	opj_destroy_codec(codec);
	NResult r = N_OK;
	if (!ok || !image || image->numcomps < 1) r = NStubError(N_E_FILE_FORMAT, "Invalid JPEG 2000 data");
	HNObject h = nullptr;
	if (r >= 0)
	{
		int comps = image->numcomps >= 3 ? (image->numcomps >= 4 ? 4 : 3) : 1;
		uint32_t width = image->comps[0].w, height = image->comps[0].h;
		Image *img;
		if ((r = NewImage(comps == 4 ? RgbA8U : comps == 3 ? Rgb8U : Grayscale8U, width, height, 0, &h, &img)) >= 0)
			for (uint32_t y = 0; y < height; y++)
				for (uint32_t x = 0; x < width; x++)
					for (int c = 0; c < comps; c++)
					{
						const opj_image_comp_t &comp = image->comps[c];
						int v = x < comp.w && y < comp.h ? comp.data[(size_t)y * comp.w + x] : 0;
						if (comp.prec > 8) v >>= comp.prec - 8;
						else if (comp.prec < 8) v <<= 8 - comp.prec;
						if (comp.sgnd) v += 128;
						ImageData(img)[(size_t)y * img->stride + (size_t)x * comps + c] = (uint8_t)std::max(0, std::min(255, v));
					}
	}
	opj_image_destroy(image);
	if (r >= 0) *ph = h;
	return r;
}

/* Lossy at the given compression ratio (0: lossless); the profile restricts the codestream (Rsiz). */
NResult Jpeg2KEncode(HNObject hImage, float ratio, int profile, std::vector<uint8_t> &out)
{
	HNObject h;
	Image *img;
	NResult r = As8Bit(hImage, true, &h, &img);
	if (r < 0) return r;
	int comps = FmtChannels(img->format);
	opj_image_cmptparm_t parms[4];
	memset(parms, 0, sizeof(parms));
	for (int c = 0; c < comps; c++) { parms[c].dx = parms[c].dy = 1; parms[c].w = img->width; parms[c].h = img->height; parms[c].prec = 8; }
	opj_image_t *image = opj_image_create((OPJ_UINT32)comps, parms, comps >= 3 ? OPJ_CLRSPC_SRGB : OPJ_CLRSPC_GRAY);
	image->x1 = img->width;
	image->y1 = img->height;
	for (uint32_t y = 0; y < img->height; y++)
		for (uint32_t x = 0; x < img->width; x++)
			for (int c = 0; c < comps; c++) image->comps[c].data[(size_t)y * img->width + x] = ImageData(img)[(size_t)y * img->stride + (size_t)x * comps + c];
	if (comps == 4) image->comps[3].alpha = 1;
	NObjectUnref(h);
	opj_cparameters_t parameters;
	opj_set_default_encoder_parameters(&parameters);
	/* Each resolution level halves the image, so small images get fewer levels. */
	int levels = 1;
	while (levels < 6 && (std::min(image->x1, image->y1) >> levels) > 0) levels++;
	parameters.numresolution = levels;
	if (ratio > 1) { parameters.tcp_numlayers = 1; parameters.tcp_rates[0] = ratio; parameters.cp_disto_alloc = 1; parameters.irreversible = 1; }
	if (profile > 0) parameters.rsiz = (OPJ_UINT16)profile;
	out.clear();
	MemFile m = { &out, nullptr, 0, 0 };
	opj_codec_t *codec = opj_create_compress(OPJ_CODEC_JP2);
	opj_stream_t *stream = opj_stream_create(OPJ_J2K_STREAM_CHUNK_SIZE, OPJ_FALSE);
	opj_stream_set_user_data(stream, &m, nullptr);
	opj_stream_set_write_function(stream, J2kWrite);
	opj_stream_set_skip_function(stream, J2kSkip);
	opj_stream_set_seek_function(stream, J2kSeek);
	bool ok = opj_setup_encoder(codec, &parameters, image) && opj_start_compress(codec, image, stream) && opj_encode(codec, stream) && opj_end_compress(codec, stream);
	opj_stream_destroy(stream);
	opj_destroy_codec(codec);
	opj_image_destroy(image);
	return ok ? N_OK : NStubError(N_E_FAILED, "JPEG 2000 encoding failed");
}

} // namespace nmedia
