/*
 * Stand-in for the product's NMedia library: the legacy NVideoWriter and NVideoReader over a plain
 * private video file (no codec is rebuilt): the magic "NMVIDEO1", the frame width and height
 * (uint32), the frame rate (double), then every frame as Rgb8U rows without padding.
 */
#include "Media.h"
#include <cstdio>
#include <cstring>

using namespace nmedia;

namespace {

const char Magic[8] = { 'N', 'M', 'V', 'I', 'D', 'E', 'O', '1' };
const size_t HeaderSize = 8 + 4 + 4 + 8;
const uint32_t Rgb8U = 0x00303003u;

struct Video {
	std::string fileName;
	uint32_t width = 0, height = 0;
	double frameRate = 0;
	int32_t frameCount = 0;
	size_t FrameSize() const { return (size_t)width * height * 3; }
};

void FreeVideo(void *p) { delete (Video *)p; }

NResult CheckVideo(HNObject h, const char *typeName, Video **pp)
{
	NResult r = NStubCheckObject(h, NStubTypeDefine(typeName, "NObject"), "handle");
	if (r < 0) return r;
	*pp = (Video *)NStubObjectGetNative(h);
	return *pp ? N_OK : NStubError(N_E_INVALID_OPERATION, "The video is not open");
}

HNObject NewVideo(const char *typeName, Video *v)
{
	HNObject h = NStubObjectCreate(NStubTypeDefine(typeName, "NObject"));
	NStubObjectSetNative(h, v, FreeVideo);
	return h;
}

} // namespace

/* No codec dialog exists here, so the user can choose nothing: the constructor gets options that
   keep the writer's own format, and TryCreate no options (null), as for a dialog left without a choice. */
NM_API NResult NVideoWriterOptionsCreateWithGui(void *parent, HNObject *phOptions)
{
	(void)parent;
	if (!phOptions) return NStubErrorNull("handle");
	*phOptions = NStubObjectCreate(NStubTypeDefine("NVideoWriterOptions", "NObject"));
	return N_OK;
}

NM_API NResult NVideoWriterOptionsTryCreateWithGui(void *parent, HNObject *phOptions)
{
	(void)parent;
	if (!phOptions) return NStubErrorNull("handle");
	*phOptions = nullptr;
	return N_OK;
}

NM_API NResult NVideoWriterCreateFileN(HNString hFileName, int32_t width, int32_t height, double frameRate, HNObject hOptions, HNObject *phWriter)
{
	(void)hOptions;
	const char *fileName = Utf8(hFileName);
	if (!fileName) return NStubErrorNull("hFileName");
	if (!phWriter) return NStubErrorNull("phWriter");
	if (width <= 0 || height <= 0) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "Frame width and height must be positive");
	if (!(frameRate > 0)) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "frameRate", "frameRate must be positive");
	std::vector<uint8_t> header(Magic, Magic + 8);
	header.resize(HeaderSize);
	memcpy(&header[8], &width, 4);
	memcpy(&header[12], &height, 4);
	memcpy(&header[16], &frameRate, 8);
	NResult r = WriteFile(fileName, header);
	if (r < 0) return r;
	Video *v = new Video();
	v->fileName = fileName;
	v->width = (uint32_t)width;
	v->height = (uint32_t)height;
	v->frameRate = frameRate;
	*phWriter = NewVideo("NVideoWriter", v);
	return N_OK;
}

/* Each frame is converted to Rgb8U and appended to the file. */
NM_API NResult NVideoWriterWriteFrame(HNObject hWriter, HNObject hFrame)
{
	Video *v;
	Image *img;
	NResult r = CheckVideo(hWriter, "NVideoWriter", &v);
	if (r < 0 || (r = CheckImage(hFrame, "hFrame", &img)) < 0) return r;
	if (img->width != v->width || img->height != v->height)
		return NStubErrorParam(N_E_ARGUMENT, "hFrame", "The frame is %ux%u, the video %ux%u", img->width, img->height, v->width, v->height);
	std::vector<uint8_t> frame(v->FrameSize());
	PixelArea dst = { Rgb8U, v->width, v->height, (size_t)v->width * 3, frame.data(), nullptr, 0 };
	if ((r = CopyArea(AreaOf(img), 0, 0, dst, 0, 0, v->width, v->height, 0)) < 0) return r;
	FILE *f = fopen(v->fileName.c_str(), "ab");
	if (!f) return NStubError(N_E_IO, "Could not open '%s'", v->fileName.c_str());
	bool ok = fwrite(frame.data(), 1, frame.size(), f) == frame.size();
	ok = fclose(f) == 0 && ok;
	if (!ok) return NStubError(N_E_IO, "Could not write '%s'", v->fileName.c_str());
	v->frameCount++;
	return N_OK;
}

NM_API NResult NVideoReaderCreateFromFileN(HNString hFileName, HNObject *phReader)
{
	const char *fileName = Utf8(hFileName);
	if (!phReader) return NStubErrorNull("phReader");
	std::vector<uint8_t> data;
	NResult r = ReadFile(fileName, data);
	if (r < 0) return r;
	Video *v = new Video();
	if (data.size() < HeaderSize || memcmp(data.data(), Magic, 8) != 0)
	{
		delete v;
		return NStubError(N_E_FILE_FORMAT, "'%s' is not a video file of this library", fileName);
	}
	v->fileName = fileName;
	memcpy(&v->width, &data[8], 4);
	memcpy(&v->height, &data[12], 4);
	memcpy(&v->frameRate, &data[16], 8);
	v->frameCount = v->FrameSize() ? (int32_t)((data.size() - HeaderSize) / v->FrameSize()) : 0;
	*phReader = NewVideo("NVideoReader", v);
	return N_OK;
}

#define READER_GETTER(name, type, expr) \
	NM_API NResult name(HNObject hReader, type *pValue) \
	{ \
		Video *v; \
		NResult r = CheckVideo(hReader, "NVideoReader", &v); \
		if (r < 0) return r; \
		if (!pValue) return NStubErrorNull("pValue"); \
		*pValue = (expr); \
		return N_OK; \
	}

READER_GETTER(NVideoReaderGetFrameCount, int32_t, v->frameCount)
READER_GETTER(NVideoReaderGetFrameWidth, uint32_t, v->width)
READER_GETTER(NVideoReaderGetFrameHeight, uint32_t, v->height)
READER_GETTER(NVideoReaderGetFrameRate, double, v->frameRate)

NM_API NResult NVideoReaderGetFrame(HNObject hReader, int32_t frameIndex, HNObject *phFrame)
{
	Video *v;
	NResult r = CheckVideo(hReader, "NVideoReader", &v);
	if (r < 0) return r;
	if (!phFrame) return NStubErrorNull("phFrame");
	if (frameIndex < 0 || frameIndex >= v->frameCount) return NStubErrorIndex("frameIndex", frameIndex, v->frameCount);
	FILE *f = fopen(v->fileName.c_str(), "rb");
	if (!f) return NStubError(N_E_FILE_NOT_FOUND, "Could not find file '%s'", v->fileName.c_str());
	HNObject h;
	Image *img;
	if ((r = NewImage(Rgb8U, v->width, v->height, (size_t)v->width * 3, &h, &img)) < 0) { fclose(f); return r; }
	bool ok = fseek(f, (long)(HeaderSize + v->FrameSize() * (size_t)frameIndex), SEEK_SET) == 0
		&& fread(ImageData(img), 1, v->FrameSize(), f) == v->FrameSize();
	fclose(f);
	if (!ok) { NObjectUnref(h); return NStubError(N_E_END_OF_STREAM, "The video file '%s' is truncated", v->fileName.c_str()); }
	*phFrame = h;
	return N_OK;
}
