/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the image tools - the
 * fingerprint segmenter (NFSegmenter), unsegmenter (NFingerUnsegmenter), NFIQ (Nfiq), the finger
 * examiner (NFingerExaminer), the tattoo engine (NTattooEngine) and the image recoverer
 * (NImageRecoverer) - written from their managed callers in Neurotec.Biometrics/src. Not the
 * product's algorithms: each is computed from its input in a plain way. Fingers on a slap image are
 * the runs of columns holding dark pixels; the unsegmenter lays the finger images side by side; NFIQ
 * follows the engine's image quality (share of textured cells, Engine.cpp); the examiner binarizes at
 * the image mean and counts ridges as dark runs crossed along a line; tattoo templates are the
 * engine's cell features; the recoverer finds the images (by their signatures) that a damaged file
 * still holds between other bytes.
 */
#include "NCoreStub.h"
#include <algorithm>
#include <cmath>
#include <cstdio>
#include <cstring>
#include <string>
#include <vector>

#define BIO_API extern "C" NSTUB_EXPORT

namespace nbe
{
	// Engine.cpp
	void *Media(const char *name);
	NResult NewGray(const std::vector<uint8_t> &pixels, uint32_t width, uint32_t height, HNObject *phImage);
	NResult GrayPixels(HNObject hImage, std::vector<uint8_t> &pixels, uint32_t *pWidth, uint32_t *pHeight);
	NResult ImageFeatures(HNObject hImage, std::vector<uint8_t> &features, int32_t *pQuality, int32_t *pTextured);
	int32_t CompareFeatures(const void *a, size_t aSize, const void *b, size_t bSize);
}

namespace
{
	using namespace nbe;

	HNObject Type(const char *name) { return NStubTypeDefine(name, "NObject"); }

	struct Rect { int32_t x, y, width, height; };

	double Mean(const std::vector<uint8_t> &p)
	{
		double sum = 0;
		for (uint8_t v : p) sum += v;
		return p.empty() ? 0 : sum / p.size();
	}

	// Fingers of a slap image: runs of columns with a pixel darker than the mean by 40, each cut to its rows with such pixels.
	std::vector<Rect> LocateFingers(const std::vector<uint8_t> &p, uint32_t w, uint32_t h)
	{
		double dark = Mean(p) - 40;
		std::vector<Rect> found;
		int32_t start = -1;
		for (uint32_t x = 0; x <= w; x++)
		{
			bool any = false;
			for (uint32_t y = 0; x < w && y < h && !any; y++) any = p[y * w + x] < dark;
			if (any && start < 0) start = (int32_t)x;
			if (!any && start >= 0)
			{
				int32_t top = (int32_t)h, bottom = -1;
				for (uint32_t y = 0; y < h; y++)
					for (uint32_t c = (uint32_t)start; c < x; c++)
						if (p[y * w + c] < dark) top = std::min(top, (int32_t)y), bottom = std::max(bottom, (int32_t)y);
				if (x - start >= 4) found.push_back(Rect{ start, top, (int32_t)x - start, bottom - top + 1 });
				start = -1;
			}
		}
		return found;
	}

	NResult Crop(HNObject hImage, const Rect &r, HNObject *phImage)
	{
		auto part = (NResult (*)(uint32_t, size_t, HNObject, uint32_t, uint32_t, uint32_t, uint32_t, uint32_t, HNObject *))Media("NImageCreateFromImagePartEx2");
		if (!part) return NStubError(N_E_DLL_NOT_FOUND, "The media stand-in (libNMedia.so) is not beside libNBiometrics.so");
		return part(0x00301001u /* Grayscale8U */, 0, hImage, (uint32_t)r.x, (uint32_t)r.y, (uint32_t)r.width, (uint32_t)r.height, 0, phImage);
	}

	NResult CutSegment(HNObject hImage, HNObject hSegment, HNObject *phImage)
	{
		size_t size = 0;
		const void *rect = NStubGetBlob(hSegment, "BoundingRect", &size);
		if (!rect || size != sizeof(Rect)) return NStubErrorParam(N_E_ARGUMENT, "hSegment", "The segment has no bounding rectangle");
		return Crop(hImage, *(const Rect *)rect, phImage);
	}

	// The examiner's binarized pixels (0 ridge, 255 valley) and size.
	struct Binarized
	{
		std::vector<uint8_t> p;
		uint32_t w = 0, h = 0;
	};

	NResult GetBinarized(HNObject hExaminer, Binarized &b)
	{
		HNObject image = NStubGetObj(hExaminer, "BinarizedImage");
		if (!image) return NStubError(N_E_INVALID_OPERATION, "The examiner has no image: initialize it first");
		return GrayPixels(image, b.p, &b.w, &b.h);
	}

	// The points along the line where it enters a ridge (a dark run of the binarized image).
	std::vector<std::pair<int32_t, int32_t>> RidgeEntries(const Binarized &b, int32_t x1, int32_t y1, int32_t x2, int32_t y2)
	{
		std::vector<std::pair<int32_t, int32_t>> points;
		int32_t steps = std::max(std::abs(x2 - x1), std::abs(y2 - y1));
		bool inRidge = false;
		for (int32_t i = 0; i <= steps; i++)
		{
			int32_t x = x1 + (steps ? (x2 - x1) * i / steps : 0), y = y1 + (steps ? (y2 - y1) * i / steps : 0);
			bool ridge = x >= 0 && y >= 0 && (uint32_t)x < b.w && (uint32_t)y < b.h && b.p[y * b.w + x] == 0;
			if (ridge && !inRidge && i > 0) points.push_back({ x, y });
			inRidge = ridge;
		}
		return points;
	}

	NResult InitializeFromImage(HNObject hExaminer, HNObject hImage, bool binarized)
	{
		NResult r = NStubCheckObject(hExaminer, Type("NFingerExaminer"), "hSelf");
		if (r < 0 || (r = NStubCheckObject(hImage, nullptr, "hImage")) < 0) return r;
		std::vector<uint8_t> p;
		uint32_t w, h;
		if ((r = GrayPixels(hImage, p, &w, &h)) < 0) return r;
		double mean = Mean(p);
		for (uint8_t &v : p) v = v < mean ? 0 : 255;
		HNObject image = nullptr;
		if ((r = NewGray(p, w, h, &image)) < 0) return r;
		NStubSet(hExaminer, "OriginalImage", NSK_OBJ, binarized ? &image : &hImage, 0);
		NStubSet(hExaminer, "BinarizedImage", NSK_OBJ, &image, 0);
		NObjectUnref(image);
		return N_OK;
	}

	struct ExaminerWork { HNObject examiner, image; };

	NResult ExaminerInitialize(void *ctx, HNObject hOperation, HNObject *phResult)
	{
		(void)hOperation;
		(void)phResult;
		ExaminerWork *w = (ExaminerWork *)ctx;
		NResult r = InitializeFromImage(w->examiner, w->image, false);
		NObjectUnref(w->examiner);
		NObjectUnref(w->image);
		delete w;
		return r;
	}

	// The recoverer's file and where its scan stands.
	struct Recoverer
	{
		std::vector<uint8_t> data;
		size_t position = 0;
	};
}

/* ---- NFSegmenter ---- */

BIO_API NResult NFSegmenterLocateEx(HNObject hImage, int32_t position, const int32_t *missingFingers, int32_t missingFingerCount, void **parhSegments, int32_t *pCount)
{
	NResult r = NStubCheckObject(hImage, nullptr, "hImage");
	if (r < 0) return r;
	if (!parhSegments || !pCount) return NStubErrorNull("arHSegments");
	(void)missingFingers;
	(void)missingFingerCount;
	std::vector<uint8_t> p;
	uint32_t w, h;
	if ((r = GrayPixels(hImage, p, &w, &h)) < 0) return r;
	std::vector<Rect> fingers = LocateFingers(p, w, h);
	HNObject *a = (HNObject *)NCAlloc(sizeof(HNObject) * (fingers.size() ? fingers.size() : 1));
	for (size_t i = 0; i < fingers.size(); i++)
	{
		a[i] = NStubObjectCreate(Type("NFSegment"));
		NStubSet(a[i], "BoundingRect", NSK_BLOB, &fingers[i], sizeof(Rect));
		NStubSet(a[i], "Position", NSK_I32, &position, 4);
	}
	*parhSegments = a;
	*pCount = (int32_t)fingers.size();
	return N_OK;
}

BIO_API NResult NFSegmenterCutSingle(HNObject hImage, HNObject hSegment, HNObject *phImage)
{
	NResult r = NStubCheckObject(hImage, nullptr, "hImage");
	if (r < 0 || (r = NStubCheckObject(hSegment, Type("NFSegment"), "hSegment")) < 0) return r;
	if (!phImage) return NStubErrorNull("pHImage");
	return CutSegment(hImage, hSegment, phImage);
}

BIO_API NResult NFSegmenterCutMultiple(HNObject hImage, HNObject *arhSegments, int32_t segmentCount, void **parhImages)
{
	NResult r = NStubCheckObject(hImage, nullptr, "hImage");
	if (r < 0) return r;
	if (!parhImages || (!arhSegments && segmentCount)) return NStubErrorNull("arhSegments");
	HNObject *a = (HNObject *)NCAlloc(sizeof(HNObject) * (segmentCount > 0 ? segmentCount : 1));
	for (int32_t i = 0; i < segmentCount && r >= 0; i++) r = CutSegment(hImage, arhSegments[i], &a[i]);
	if (r < 0)
	{
		for (int32_t i = 0; i < segmentCount; i++) NObjectUnref(a[i]);
		NFree(a);
		return r;
	}
	*parhImages = a;
	return N_OK;
}

/* ---- NFingerUnsegmenter ---- */

BIO_API NResult NFingerUnsegmenterProcess(HNObject hSelf, int32_t position, HNObject hImage1, HNObject hImage2, HNObject hImage3, HNObject hImage4, HNObject *phImage)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerUnsegmenter"), "hSelf");
	if (r < 0) return r;
	if (!phImage) return NStubErrorNull("hImage");
	(void)position;
	std::vector<std::vector<uint8_t>> parts;
	std::vector<uint32_t> widths;
	uint32_t width = 0, height = 0;
	const uint32_t gap = 8;
	for (HNObject image : { hImage1, hImage2, hImage3, hImage4 })
	{
		if (!image) continue;
		parts.emplace_back();
		uint32_t w, h;
		if ((r = GrayPixels(image, parts.back(), &w, &h)) < 0) return r;
		widths.push_back(w);
		width += w + (width ? gap : 0);
		height = std::max(height, h);
	}
	if (parts.empty()) return NStubErrorNull("hImage1");
	std::vector<uint8_t> out((size_t)width * height, 255);
	for (size_t i = 0, left = 0; i < parts.size(); left += widths[i] + gap, i++)
		for (size_t k = 0; k < parts[i].size(); k++) out[(k / widths[i]) * width + left + k % widths[i]] = parts[i][k];
	return NewGray(out, width, height, phImage);
}

/* ---- Nfiq ---- */

BIO_API NResult NfiqCompute(HNObject hImage, int32_t *pQuality)
{
	NResult r = NStubCheckObject(hImage, nullptr, "hImage");
	if (r < 0) return r;
	if (!pQuality) return NStubErrorNull("quality");
	std::vector<uint8_t> f;
	int32_t quality = 0, textured = 0;
	if ((r = ImageFeatures(hImage, f, &quality, &textured)) < 0) return r;
	// NfiqQuality: Excellent 1 .. Poor 5
	*pQuality = quality >= 80 ? 1 : quality >= 60 ? 2 : quality >= 40 ? 3 : quality >= 20 ? 4 : 5;
	return N_OK;
}

/* ---- NFingerExaminer ---- */

BIO_API NResult NFingerExaminerCreate(HNObject *phSelf)
{
	if (!phSelf) return NStubErrorNull("hSelf");
	*phSelf = NStubObjectCreate(Type("NFingerExaminer"));
	return N_OK;
}

BIO_API NResult NFingerExaminerInitializeFromOriginalImageEx(HNObject hSelf, HNObject hImage) { return InitializeFromImage(hSelf, hImage, false); }
BIO_API NResult NFingerExaminerInitializeFromBinarizedImage(HNObject hSelf, HNObject hImage) { return InitializeFromImage(hSelf, hImage, true); }

BIO_API NResult NFingerExaminerInitializeFromOriginalImage(HNObject hSelf, HNObject hEngine, HNObject hImage)
{
	NResult r = NStubCheckObject(hEngine, NStubTypeDefine("NBiometricEngine", "NObject"), "hEngine");
	return r < 0 ? r : InitializeFromImage(hSelf, hImage, false);
}

BIO_API NResult NFingerExaminerInitializeFromOriginalImageAsync(HNObject hSelf, HNObject hEngine, HNObject hImage, HNObject *phOperation)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerExaminer"), "hSelf");
	if (r < 0 || (r = NStubCheckObject(hEngine, NStubTypeDefine("NBiometricEngine", "NObject"), "hEngine")) < 0
		|| (r = NStubCheckObject(hImage, nullptr, "hImage")) < 0) return r;
	if (!phOperation) return NStubErrorNull("phOperation");
	NObjectRef(hSelf);
	NObjectRef(hImage);
	*phOperation = NStubAsyncOperationStart(ExaminerInitialize, new ExaminerWork{ hSelf, hImage });
	return N_OK;
}

BIO_API NResult NFingerExaminerGetBinarizedImage(HNObject hSelf, HNObject *phImage)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerExaminer"), "hSelf");
	if (r < 0) return r;
	if (!phImage) return NStubErrorNull("hImage");
	return NStubGet(hSelf, "BinarizedImage", NSK_OBJ, phImage, 0);
}

BIO_API NResult NFingerExaminerCalculateRidgeCount(HNObject hSelf, int32_t x1, int32_t y1, int32_t x2, int32_t y2, int32_t *pValue)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerExaminer"), "hSelf");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	Binarized b;
	if ((r = GetBinarized(hSelf, b)) < 0) return r;
	*pValue = (int32_t)RidgeEntries(b, x1, y1, x2, y2).size();
	return N_OK;
}

BIO_API NResult NFingerExaminerFindRidgeIntersections(HNObject hSelf, int32_t x1, int32_t y1, int32_t x2, int32_t y2, void **parValues, int32_t *pCount)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerExaminer"), "hSelf");
	if (r < 0) return r;
	if (!parValues || !pCount) return NStubErrorNull("arValues");
	Binarized b;
	if ((r = GetBinarized(hSelf, b)) < 0) return r;
	auto points = RidgeEntries(b, x1, y1, x2, y2);
	int32_t *a = (int32_t *)NCAlloc(sizeof(int32_t) * 2 * (points.size() ? points.size() : 1)); // Neurotec.Drawing.Point: X, Y
	for (size_t i = 0; i < points.size(); i++) a[2 * i] = points[i].first, a[2 * i + 1] = points[i].second;
	*parValues = a;
	*pCount = (int32_t)points.size();
	return N_OK;
}

// The skeleton: the middle pixel of each dark run of each row of the binarized image.
BIO_API NResult NFingerExaminerGetSkeletonImage(HNObject hSelf, HNObject *phImage)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerExaminer"), "hSelf");
	if (r < 0) return r;
	if (!phImage) return NStubErrorNull("hImage");
	Binarized b;
	if ((r = GetBinarized(hSelf, b)) < 0) return r;
	std::vector<uint8_t> out(b.p.size(), 255);
	for (uint32_t y = 0; y < b.h; y++)
		for (uint32_t x = 0, start = 0; x <= b.w; x++)
		{
			bool ridge = x < b.w && b.p[y * b.w + x] == 0;
			if (ridge && (x == 0 || b.p[y * b.w + x - 1] != 0)) start = x;
			if (!ridge && x > 0 && b.p[y * b.w + x - 1] == 0) out[y * b.w + (start + x - 1) / 2] = 0;
		}
	return NewGray(out, b.w, b.h, phImage);
}

// The latent image stretched to the full range 0-255.
BIO_API NResult NFingerExaminerEnhanceLatentImage(HNObject hSelf, HNObject hLatentImage, HNObject *phImage)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerExaminer"), "hSelf");
	if (r < 0 || (r = NStubCheckObject(hLatentImage, nullptr, "hLatentImage")) < 0) return r;
	if (!phImage) return NStubErrorNull("hEnhancedImage");
	std::vector<uint8_t> p;
	uint32_t w, h;
	if ((r = GrayPixels(hLatentImage, p, &w, &h)) < 0) return r;
	uint8_t lo = p.empty() ? 0 : *std::min_element(p.begin(), p.end()), hi = p.empty() ? 0 : *std::max_element(p.begin(), p.end());
	for (uint8_t &v : p) v = hi > lo ? (uint8_t)((v - lo) * 255 / (hi - lo)) : v;
	return NewGray(p, w, h, phImage);
}

// A core (NFCore: X, Y, Angle) where the ridge count along the row and the column through it is highest.
BIO_API NResult NFingerExaminerFindSingularPoints(HNObject hSelf, HNObject hRecord)
{
	NResult r = NStubCheckObject(hSelf, Type("NFingerExaminer"), "hSelf");
	if (r < 0 || (r = NStubCheckObject(hRecord, Type("NFRecord"), "hRecord")) < 0) return r;
	Binarized b;
	if ((r = GetBinarized(hSelf, b)) < 0) return r;
	size_t best = 0;
	struct { uint16_t x, y; int32_t angle; } core{ (uint16_t)(b.w / 2), (uint16_t)(b.h / 2), 0 };
	for (uint32_t y = 0; y < b.h; y += 8)
		for (uint32_t x = 0; x < b.w; x += 8)
		{
			size_t n = RidgeEntries(b, 0, (int32_t)y, (int32_t)b.w - 1, (int32_t)y).size() + RidgeEntries(b, (int32_t)x, 0, (int32_t)x, (int32_t)b.h - 1).size();
			if (n > best) best = n, core.x = (uint16_t)x, core.y = (uint16_t)y;
		}
	NStubListClear(hRecord, "Core");
	return NStubListInsert(hRecord, "Core", -1, NSK_BLOB, &core, sizeof(core)) < 0 ? NStubError(N_E_FAILED, NULL) : N_OK;
}

/* ---- NTattooEngine ---- */

BIO_API NResult NTattoEngineCreate(HNObject *phValue)
{
	if (!phValue) return NStubErrorNull("hValue");
	*phValue = NStubObjectCreate(Type("NTattooEngine"));
	return N_OK;
}

BIO_API NResult NTattooEngineCreateTemplate(HNObject hEngine, HNObject hImage, HNObject *phTemplate)
{
	NResult r = NStubCheckObject(hEngine, Type("NTattooEngine"), "hNTattooEngine");
	if (r < 0 || (r = NStubCheckObject(hImage, nullptr, "hImage")) < 0) return r;
	if (!phTemplate) return NStubErrorNull("phTemplate");
	std::vector<uint8_t> f;
	int32_t quality, textured;
	if ((r = ImageFeatures(hImage, f, &quality, &textured)) < 0) return r;
	*phTemplate = NStubBufferCreate(f.data(), f.size());
	return N_OK;
}

BIO_API NResult NTattooEngineVerify(HNObject hEngine, HNObject hTemplate1, HNObject hTemplate2, int32_t *pScore)
{
	NResult r = NStubCheckObject(hEngine, Type("NTattooEngine"), "hNTattooEngine");
	if (r < 0) return r;
	if (!hTemplate1 || !hTemplate2) return NStubErrorNull(hTemplate1 ? "hTemplateBuffer2" : "hTemplateBuffer1");
	if (!pScore) return NStubErrorNull("score");
	size_t s1 = 0, s2 = 0;
	const void *a = NStubBufferPtr(hTemplate1, &s1), *b = NStubBufferPtr(hTemplate2, &s2);
	if (!a || !b || s1 != s2) return NStubError(N_E_FORMAT, "Not a tattoo template");
	*pScore = CompareFeatures(a, s1, b, s2);
	return N_OK;
}

/* ---- NImageRecoverer ---- */

BIO_API NResult NImageRecovererOpen(HNString hFileName, HNObject *phRecoverer)
{
	const char *fileName = NStubStringUtf8(hFileName, nullptr);
	if (!fileName) return NStubErrorNull("fileName");
	if (!phRecoverer) return NStubErrorNull("hRecoverer");
	FILE *f = fopen(fileName, "rb");
	if (!f) return NStubError(N_E_FILE_NOT_FOUND, "Could not open '%s'", fileName);
	Recoverer *rec = new Recoverer();
	uint8_t buf[65536];
	size_t n;
	while ((n = fread(buf, 1, sizeof(buf), f)) > 0) rec->data.insert(rec->data.end(), buf, buf + n);
	fclose(f);
	HNObject h = NStubObjectCreate(Type("NImageRecoverer"));
	NStubObjectSetNative(h, rec, [](void *p) { delete (Recoverer *)p; });
	*phRecoverer = h;
	return N_OK;
}

// The next image the file holds: the first offset after the last image where an image format reads one.
BIO_API NResult NImageRecovererReadNext(HNObject hRecoverer, NBool *pValue)
{
	NResult r = NStubCheckObject(hRecoverer, Type("NImageRecoverer"), "hRecoverer");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	auto load = (NResult (*)(const uint8_t *, size_t, HNObject, uint32_t, size_t *, HNObject *, HNObject *))Media("NImageCreateFromMemory");
	if (!load) return NStubError(N_E_DLL_NOT_FOUND, "The media stand-in (libNMedia.so) is not beside libNBiometrics.so");
	Recoverer *rec = (Recoverer *)NStubObjectGetNative(hRecoverer);
	*pValue = 0;
	NStubRemove(hRecoverer, "Data");
	NStubRemove(hRecoverer, "Image");
	for (; rec->position < rec->data.size(); rec->position++)
	{
		size_t read = 0;
		HNObject image = nullptr;
		if (load(rec->data.data() + rec->position, rec->data.size() - rec->position, nullptr, 0, &read, nullptr, &image) < 0 || !image) continue;
		if (!read) read = rec->data.size() - rec->position;
		HNObject data = NStubBufferCreate(rec->data.data() + rec->position, read);
		NStubSet(hRecoverer, "Data", NSK_OBJ, &data, 0);
		NStubSet(hRecoverer, "Image", NSK_OBJ, &image, 0);
		NObjectUnref(data);
		NObjectUnref(image);
		rec->position += read;
		*pValue = 1;
		break;
	}
	NStubErrorClear();
	return N_OK;
}
