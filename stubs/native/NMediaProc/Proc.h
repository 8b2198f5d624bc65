/*
 * Stand-in for the product's NMediaProc library (libNMediaProc.so), written from the managed callers in
 * Neurotec.Media.Processing/src: the internal declarations its parts share. Images and sound buffers are the NMedia
 * stand-in's objects: an NImage's pixels, format, size and stride are read through NMedia's Media.h,
 * new images and every sound buffer go through NMedia's exports, found in the libNMedia.so beside this
 * library (dlopen; the stand-ins are linked side by side, not against each other).
 */
#ifndef NMEDIAPROC_STUB_H
#define NMEDIAPROC_STUB_H

#include "../NMedia/Media.h"

#define NMP_API extern "C" NSTUB_EXPORT

namespace nmproc {

/* An export of libNMedia.so (NULL with the last error set when it cannot be had). */
void *MediaFn(const char *name);

/* An NImage opened for processing: 8, 16, 32 or 64-bit channels, grey or RGB, alpha last when present.
   Channel values are read and written normalised (integers to [0, 1], floats as they are), as NMedia does. */
struct View {
	HNObject handle;
	nmedia::Image *img;
	uint32_t width, height;
	int channels, colors, bits, cf;
	uint8_t *data;
	double Get(uint32_t x, uint32_t y, int c) const;
	void Put(uint32_t x, uint32_t y, int c, double v) const;
	double Sample(double x, double y, int c, bool bilinear) const; /* clamped to the edges */
};

/* pixelType: nmedia::PT_GRAYSCALE or PT_RGB (the library's kind of image). */
NResult Open(HNObject h, const char *param, int pixelType, View *v);
/* A new image of format and size (stride 0 = default) opened as a View; *ph is owned. */
NResult Create(uint32_t format, uint32_t width, uint32_t height, size_t stride, const View *resolutionOf, HNObject *ph, View *v);
/* The same format and size as a (a second image of an operation, or a Dst image). */
NResult CheckSame(const View &a, const View &b, const char *param);

} // namespace nmproc

#endif
