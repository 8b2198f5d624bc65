/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the biometric engine
 * (NBiometricEngine*: create template, enroll, identify, verify, verify offline, get, update,
 * delete, clear, count, list, detect faces, tasks and their async forms), the subject's template
 * (as a buffer, from standards records and files of one template format, and back), NSubject.Clear,
 * the modality of samples and attributes and the attribute values by id of the attributes it fills,
 * written from the managed callers in Neurotec.Biometrics/src and Neurotec.Biometrics.Client/src.
 * Not the product's algorithms: a plain, deterministic engine. An image is read on a 16 x 16 grid of
 * cells; each cell gives its mean, its gradient orientation and whether it is textured. A template
 * (NTemplate) holds one record per sample (NFRecord for fingers and palms, with a minutia at each
 * dark textured cell; NLRecord, NERecord, NSRecord for faces, irises, voices), each with those cell
 * features; two records score the share (0-100) of cells that agree, so the same image scores 100
 * and another image low. A face is the bounding box of the pixels that differ from the image border;
 * an iris's outer boundary is the ellipse in that box, its inner one the ellipse round the pixels in
 * it darker than halfway between its darkest pixel and its mean; a voice's sound level is the root
 * mean square of its samples.
 * The engine works on any object whose type derives from NBiometricEngine (the client of
 * libNBiometricClient.so too): its gallery is kept in its store, list "Gallery.Id" (ids) beside list
 * "Gallery.Template" (template objects) in the same order, and each gallery change fires its event
 * "GalleryChanged" as proc(hEngine, param). Settings are the engine's named properties, each
 * declared on its type with a zero, false or null default (a new engine stores its matching
 * threshold and maximal result count).
 */
#include "Standards.h"
#include "../NMedia/Media.h"
#include <algorithm>
#include <cmath>
#include <cstring>
#include <dlfcn.h>
#include <mutex>
#include <string>
#include <vector>

extern "C" NResult NValueCreateFromInt32(int32_t value, uint32_t attributes, HNObject *ph);
extern "C" NResult NValueCreateFromObject(HNObject hType, HNObject hValue, uint32_t attributes, HNObject *ph);
extern "C" NResult NBiometricStatusTypeOf(HNObject *phValue);
extern "C" NResult NObjectReset(HNObject h);
extern "C"
{
	// Standards*.cpp and the generated exports
	NResult ANTemplateToNTemplate(HNObject h, uint32_t flags, HNObject *ph);
	NResult FMCRecordToNFRecord(HNObject h, uint32_t flags, HNObject *ph);
	NResult NSubjectToANTemplateN(HNObject hSubject, uint16_t version, HNString tot, HNString dai, HNString ori, HNString tcn, HNObject *ph);
	NResult NSubjectToFMRecordEx(HNObject hSubject, int32_t standard, uint16_t version, uint32_t flags, HNObject *ph);
	NResult NSubjectToFMCRecord(HNObject hSubject, int32_t standard, uint16_t version, int32_t format, HNObject *ph);
	NResult NSubjectToFIRecord(HNObject hSubject, int32_t standard, uint16_t version, HNObject *ph);
	NResult NSubjectToFCRecord(HNObject hSubject, int32_t standard, uint16_t version, HNObject *ph);
	NResult NSubjectToIIRecord(HNObject hSubject, int32_t standard, uint16_t version, HNObject *ph);
	NResult NSubjectClearFingers(HNObject), NSubjectClearFaces(HNObject), NSubjectClearIrises(HNObject), NSubjectClearPalms(HNObject),
		NSubjectClearVoices(HNObject), NSubjectClearSignatures(HNObject), NSubjectClearRelatedSubjects(HNObject), NSubjectClearMissingFingers(HNObject),
		NSubjectClearMissingEyes(HNObject);
}

namespace nbe
{
	// NBiometricStatus and NBiometricOperations values (Neurotec.Biometrics/src).
	enum
	{
		BsNone = 0, BsOk = 1, BsSourceMissing = 9, BsObjectMissing = 21, BsObjectNotFound = 22, BsBadObject = 40, BsTooFewFeatures = 49,
		BsIdNotFound = 601, BsDuplicateId = 602, BsMatchNotFound = 610, BsDuplicateFound = 611, BsInvalidOperations = 900, BsInvalidId = 901,
		BsOperationNotSupported = 990
	};
	enum
	{
		OpDetect = 0x2, OpDetectSegments = 0x4, OpSegment = 0x8, OpAssessQuality = 0x10, OpCreateTemplate = 0x20, OpEnroll = 0x40,
		OpEnrollWithDuplicateCheck = 0x80, OpUpdate = 0x100, OpVerifyOffline = 0x200, OpVerify = 0x400, OpIdentify = 0x800, OpGet = 0x1000,
		OpDelete = 0x2000, OpList = 0x4000, OpClear = 0x8000, OpGetCount = 0x10000, OpListIds = 0x20000, OpListGalleries = 0x40000
	};

	const int Grid = 16, CellBytes = 3, FeatureSize = Grid * Grid * CellBytes;

	std::recursive_mutex lock;

	// The stand-in library `file` beside this one, or NULL.
	void *Library(const char *file)
	{
		Dl_info info;
		std::string dir = ".";
		if (dladdr((void *)&Library, &info) && info.dli_fname && strrchr(info.dli_fname, '/')) dir.assign(info.dli_fname, strrchr(info.dli_fname, '/'));
		return dlopen((dir + "/" + file).c_str(), RTLD_NOW | RTLD_GLOBAL);
	}

	void *Media(const char *name)
	{
		static void *lib = Library("libNMedia.so");
		return lib ? dlsym(lib, name) : nullptr;
	}

	// An 8-bit grayscale copy of an image (own reference in h).
	struct Gray
	{
		HNObject h = nullptr;
		const uint8_t *p = nullptr;
		uint32_t width = 0, height = 0;
		size_t stride = 0;
		float resolution = 0;
		~Gray() { NObjectUnref(h); }
		uint8_t At(uint32_t x, uint32_t y) const { return p[y * stride + x]; }
	};

	NResult ToGray(HNObject hImage, Gray &g)
	{
		auto convert = (NResult (*)(uint32_t, size_t, HNObject, uint32_t, HNObject *))Media("NImageCreateFromImageEx2");
		if (!convert) return NStubError(N_E_DLL_NOT_FOUND, "The media stand-in (libNMedia.so) is not beside libNBiometrics.so");
		NResult r = convert(0x00301001u /* Grayscale8U */, 0, hImage, 0, &g.h);
		if (r < 0) return r;
		nmedia::Image *img = (nmedia::Image *)NStubObjectGetNative(g.h);
		if (!img || !img->pixels) return NStubErrorParam(N_E_ARGUMENT, "hImage", "The image has no pixels");
		g.p = (const uint8_t *)NStubBufferPtr(img->pixels, nullptr) + img->offset;
		g.width = img->width;
		g.height = img->height;
		g.stride = img->stride;
		g.resolution = img->horzResolution;
		return N_OK;
	}

	// A new 8-bit grayscale image of the pixels (width x height, no padding).
	NResult NewGray(const std::vector<uint8_t> &pixels, uint32_t width, uint32_t height, HNObject *phImage)
	{
		auto create = (NResult (*)(uint32_t, uint32_t, uint32_t, size_t, size_t, HNObject, uint32_t, HNObject *))Media("NImageCreateFromDataExN");
		if (!create) return NStubError(N_E_DLL_NOT_FOUND, "The media stand-in (libNMedia.so) is not beside libNBiometrics.so");
		HNObject buffer = NStubBufferCreate(pixels.data(), pixels.size());
		NResult r = create(0x00301001u, width, height, 0, width, buffer, 0, phImage);
		NObjectUnref(buffer);
		return r;
	}

	struct Rect { int32_t x, y, width, height; };

	// Cell features of the area: per cell its mean, its gradient orientation (0-255 over 180 degrees) and its
	// texture (0 flat, else 1-255 by coherence); *pQuality gets the share of textured cells weighted by coherence.
	std::vector<uint8_t> Features(const Gray &g, Rect a, int32_t *pQuality, int32_t *pTextured)
	{
		std::vector<uint8_t> f(FeatureSize);
		double quality = 0;
		int textured = 0;
		for (int cy = 0; cy < Grid; cy++)
			for (int cx = 0; cx < Grid; cx++)
			{
				uint32_t x0 = a.x + cx * a.width / Grid, x1 = a.x + (cx + 1) * a.width / Grid;
				uint32_t y0 = a.y + cy * a.height / Grid, y1 = a.y + (cy + 1) * a.height / Grid;
				double sum = 0, gxx = 0, gyy = 0, gxy = 0, n = 0;
				for (uint32_t y = y0; y < y1; y++)
					for (uint32_t x = x0; x < x1; x++)
					{
						sum += g.At(x, y);
						n++;
						if (x + 1 >= g.width || y + 1 >= g.height) continue;
						double dx = (double)g.At(x + 1, y) - g.At(x, y), dy = (double)g.At(x, y + 1) - g.At(x, y);
						gxx += dx * dx;
						gyy += dy * dy;
						gxy += dx * dy;
					}
				uint8_t *c = &f[(cy * Grid + cx) * CellBytes];
				c[0] = (uint8_t)(n ? sum / n : 0);
				double energy = n ? (gxx + gyy) / n : 0, coherence = gxx + gyy > 0 ? std::sqrt((gxx - gyy) * (gxx - gyy) + 4 * gxy * gxy) / (gxx + gyy) : 0;
				double angle = 0.5 * std::atan2(2 * gxy, gxx - gyy); // -pi/2 .. pi/2
				c[1] = (uint8_t)((int)std::lround((angle + M_PI / 2) * 256 / M_PI) & 0xFF);
				c[2] = energy > 25 && coherence > 0.2 ? (uint8_t)(1 + coherence * 254) : 0;
				if (c[2])
				{
					textured++;
					quality += coherence;
				}
			}
		*pQuality = (int32_t)std::min(100.0, quality * 100 / (Grid * Grid));
		*pTextured = textured;
		return f;
	}

	// Share (0-100) of cells on which two feature sets agree: both flat with close means, or both textured with close orientations.
	int32_t Compare(const void *a, size_t aSize, const void *b, size_t bSize)
	{
		if (aSize != FeatureSize || bSize != FeatureSize) return 0;
		const uint8_t *p = (const uint8_t *)a, *q = (const uint8_t *)b;
		int agree = 0;
		for (int i = 0; i < Grid * Grid; i++, p += CellBytes, q += CellBytes)
		{
			int angle = std::abs((int)p[1] - q[1]);
			angle = std::min(angle, 256 - angle);
			if (!p[2] && !q[2] ? std::abs((int)p[0] - q[0]) < 40 : p[2] && q[2] && angle < 10) agree++;
		}
		return agree * 100 / (Grid * Grid);
	}

	// The face: the bounding box of the pixels that differ by more than 40 from the mean of the image border.
	bool FindFace(const Gray &g, Rect *pRect)
	{
		double border = 0, n = 0;
		for (uint32_t x = 0; x < g.width; x++) border += g.At(x, 0) + g.At(x, g.height - 1), n += 2;
		for (uint32_t y = 0; y < g.height; y++) border += g.At(0, y) + g.At(g.width - 1, y), n += 2;
		border = n ? border / n : 0;
		int32_t left = (int32_t)g.width, top = (int32_t)g.height, right = -1, bottom = -1, count = 0;
		for (uint32_t y = 0; y < g.height; y++)
			for (uint32_t x = 0; x < g.width; x++)
				if (std::fabs(g.At(x, y) - border) > 40)
				{
					left = std::min(left, (int32_t)x), right = std::max(right, (int32_t)x);
					top = std::min(top, (int32_t)y), bottom = std::max(bottom, (int32_t)y);
					count++;
				}
		if (count * 50 < (int32_t)(g.width * g.height) || right - left < Grid || bottom - top < Grid) return false;
		*pRect = Rect{ left, top, right - left + 1, bottom - top + 1 };
		return true;
	}

	HNObject Type(const char *name, const char *base) { return NStubTypeDefine(name, base); }
	// The settings that NBiometricEngine reads by name (Neurotec.Biometrics/src/NBiometricEngine.cs), declared on
	// its type by value type, so that a fresh engine reads each as zero, false or null until it is set; enums read
	// as their zero member.
	void DeclareSettings(HNObject type)
	{
		static const char *const settings[][2] = {
			{ "NBoolean", "Faces.CheckIcaoCompliance Faces.CreateThumbnailImage Faces.DetectAllFeaturePoints Faces.DetectLiveness "
				"Faces.DetectProperties Faces.DetermineAge Faces.DetermineGender Faces.IcaoRemoveBackground Faces.IcaoRemoveRedEye "
				"Fingers.CalculateNfiq Fingers.CalculateNfiq2 Fingers.CalculateNfiq21 Fingers.DetectLiveness Fingers.DeterminePatternClass "
				"Fingers.FastExtraction Fingers.ReturnBinarizedImage Irises.DetectCosmeticLenses Irises.DetectLiveness Irises.DetectPosition "
				"Irises.FastExtraction Matching.FirstResultOnly Matching.WithDetails Palms.ReturnBinarizedImage Voices.ExtractTextDependentFeatures "
				"Voices.ExtractTextIndependentFeatures Voices.MatchTextDependentFeatures Voices.MatchTextIndependentFeatures" },
			{ "NUInt8", "Faces.AdditionalFacesConfidenceThreshold Faces.ConfidenceThreshold Faces.LivenessConfidenceThreshold Faces.LivenessThreshold "
				"Faces.PassiveLivenessSensitivityThreshold Faces.QualityThreshold Faces.TokenQualityThreshold Fingers.LivenessConfidenceThreshold "
				"Fingers.QualityThreshold Irises.ConfidenceThreshold Irises.LivenessConfidenceThreshold Irises.QualityThreshold Palms.QualityThreshold" },
			{ "NInt32", "Faces.LivenessBlinkTimeout Faces.MinimalInterOcularDistance Faces.ThumbnailImageWidth Faces.TokenImageWidth "
				"Fingers.MinimalMinutiaCount Matching.MaximalResultCount Matching.Threshold MaximalThreadCount Voices.MaximalPauseDurationRaw "
				"Faces.MatchingSpeed Fingers.MatchingSpeed Irises.MatchingSpeed Palms.MatchingSpeed Faces.ExtractionScenario Fingers.ExtractionScenario "
				"Irises.ExtractionScenario Palms.ExtractionScenario Faces.TemplateSize Fingers.TemplateSize Irises.TemplateSize Palms.TemplateSize "
				"Voices.TemplateSize Faces.LivenessMode Matching.Scenario BiometricTemplateFormat" },
			{ "NSingle", "Faces.MaximalRoll Faces.MaximalYaw Fingers.MaximalRotation Irises.MaximalRotation Palms.MaximalRotation" },
			{ "NInt64", "Voices.MaximalLoadedFileSize" },
			{ "NTimeSpan", "Timeout" },
			{ "NString", "SelectedGalleryId" },
			{ "NBiographicDataSchema", "BiographicDataSchema" } };
		for (auto &group : settings)
		{
			HNObject valueType = NStubTypeFind(group[0]);
			if (!valueType) valueType = Type(group[0], "NObject");
			for (const char *p = group[1]; *p;)
			{
				const char *end = strchr(p, ' ');
				std::string name = end ? std::string(p, end) : std::string(p);
				NStubTypeAddProperty(type, name.c_str(), valueType, 0);
				p = end ? end + 1 : p + name.size();
			}
		}
	}

	HNObject EngineType()
	{
		static HNObject type = [] {
			HNObject t = Type("NBiometricEngine", "NObject");
			DeclareSettings(t);
			return t;
		}();
		return type;
	}

	// The engine's settings are declared when the library loads: a client (an engine of libNBiometricClient.so) may
	// read them before any engine call.
	__attribute__((constructor)) void DeclareEngineType() { EngineType(); }

	// A setting of the engine, or its default when the engine has none stored.
	int32_t Setting(HNObject hEngine, const char *name, int32_t defaultValue)
	{
		return NStubHas(hEngine, name) ? NStubGetI32(hEngine, name) : defaultValue;
	}

	void SetI32(HNObject h, const char *name, int32_t v) { NStubSet(h, name, NSK_I32, &v, sizeof(v)); }
	void SetU8(HNObject h, const char *name, int32_t v)
	{
		uint8_t b = (uint8_t)std::max(0, std::min(255, v));
		NStubSet(h, name, NSK_U8, &b, 1);
	}
	void SetObj(HNObject h, const char *name, HNObject v) { NStubSet(h, name, NSK_OBJ, &v, 0); }

	// The sample lists of a subject with the template part each goes to.
	struct Modality { const char *list, *part, *partType, *recordType, *attributesType, *quality; };
	const Modality Modalities[] = {
		{ "Finger", "Fingers", "NFTemplate", "NFRecord", nullptr, "Fingers.QualityThreshold" },
		{ "Face", "Faces", "NLTemplate", "NLRecord", "NLAttributes", "Faces.QualityThreshold" },
		{ "Iris", "Irises", "NETemplate", "NERecord", "NEAttributes", "Irises.QualityThreshold" },
		{ "Palm", "Palms", "NFTemplate", "NFRecord", nullptr, "Palms.QualityThreshold" },
		{ "Voice", "Voices", "NSTemplate", "NSRecord", nullptr, nullptr },
		{ "Signature", nullptr, nullptr, nullptr, nullptr, nullptr } };

	// Features of a voice: per cell the mean deviation of a stretch of its samples (flat cells).
	NResult VoiceFeatures(HNObject hSound, std::vector<uint8_t> &f)
	{
		auto samples = (NResult (*)(HNObject, HNObject *))Media("NSoundBufferGetSamplesN");
		HNObject buffer = nullptr;
		NResult r = samples ? samples(hSound, &buffer) : NStubError(N_E_DLL_NOT_FOUND, "The media stand-in (libNMedia.so) is not beside libNBiometrics.so");
		if (r < 0) return r;
		size_t size = 0;
		const uint8_t *p = (const uint8_t *)NStubBufferPtr(buffer, &size);
		f.assign(FeatureSize, 0);
		for (int i = 0; i < Grid * Grid && size >= (size_t)Grid * Grid; i++)
		{
			size_t from = i * size / (Grid * Grid), to = (i + 1) * size / (Grid * Grid);
			double deviation = 0;
			for (size_t k = from; k < to; k++) deviation += std::abs((int)p[k] - 128);
			f[i * CellBytes] = (uint8_t)(deviation / (to - from));
		}
		NObjectUnref(buffer);
		return N_OK;
	}

	// The sound level of a voice as the NMediaProc stand-in computes it (NSoundProc.GetSoundLevel): the root mean square of
	// its samples as values in [-1, 1].
	NResult SoundLevel(HNObject hSound, double *pLevel)
	{
		static void *lib = Library("libNMediaProc.so");
		auto level = lib ? (NResult (*)(HNObject, double *))dlsym(lib, "NspGetSoundLevel") : nullptr;
		return level ? level(hSound, pLevel) : NStubError(N_E_DLL_NOT_FOUND, "The media processing stand-in (libNMediaProc.so) is not beside libNBiometrics.so");
	}

	// An ellipse of 32 points in the rectangle, from its top clockwise.
	void AddEllipse(HNObject hAttributes, const char *list, Rect a)
	{
		for (int i = 0; i < 32; i++)
		{
			double t = i * 2 * M_PI / 32;
			double rx = (a.width - 1) / 2.0, ry = (a.height - 1) / 2.0;
			int32_t point[2] = { (int32_t)std::lround(a.x + rx + rx * std::sin(t)), (int32_t)std::lround(a.y + ry - ry * std::cos(t)) };
			NStubListInsert(hAttributes, list, -1, NSK_BLOB, point, sizeof(point));
		}
	}

	// The boundaries of an iris: the outer one round the area that differs from the image border (as a face is found), the
	// inner one (the pupil) round the pixels in it darker than halfway between its darkest pixel and its mean.
	void IrisBoundaries(const Gray &g, HNObject hAttributes)
	{
		Rect outer, inner{ 0, 0, 0, 0 };
		NBool found = FindFace(g, &outer);
		if (found)
		{
			double mean = 0;
			int darkest = 255;
			for (int32_t y = outer.y; y < outer.y + outer.height; y++)
				for (int32_t x = outer.x; x < outer.x + outer.width; x++)
				{
					mean += g.At(x, y);
					darkest = std::min(darkest, (int)g.At(x, y));
				}
			mean /= (double)outer.width * outer.height;
			int32_t left = outer.x + outer.width, top = outer.y + outer.height, right = -1, bottom = -1;
			for (int32_t y = outer.y; y < outer.y + outer.height; y++)
				for (int32_t x = outer.x; x < outer.x + outer.width; x++)
					if (g.At(x, y) < (darkest + mean) / 2)
					{
						left = std::min(left, x), right = std::max(right, x);
						top = std::min(top, y), bottom = std::max(bottom, y);
					}
			if (right >= left) inner = Rect{ left, top, right - left + 1, bottom - top + 1 };
			NStubSet(hAttributes, "BoundingRect", NSK_BLOB, &outer, sizeof(outer));
			AddEllipse(hAttributes, "OuterBoundaryPoint", outer);
			if (inner.width) AddEllipse(hAttributes, "InnerBoundaryPoint", inner);
		}
		NBool innerFound = found && inner.width > 0;
		NStubSet(hAttributes, "OuterBoundaryAvailable", NSK_BOOL, &found, sizeof(found));
		NStubSet(hAttributes, "InnerBoundaryAvailable", NSK_BOOL, &innerFound, sizeof(innerFound));
	}

	// The attributes of a sample, each sample's only object.
	void SetAttributes(HNObject hBiometric, HNObject hAttributes)
	{
		NStubListClear(hBiometric, "Object");
		NStubListInsert(hBiometric, "Object", -1, NSK_OBJ, &hAttributes, 0);
	}

	// One record of a sample: its features and status; NULL record when the status is not Ok.
	NResult MakeRecord(HNObject hEngine, const Modality &m, HNObject hBiometric, int32_t *pStatus, HNObject *phRecord)
	{
		*phRecord = nullptr;
		if (!m.part)
		{
			*pStatus = BsOperationNotSupported;
			return N_OK;
		}
		bool voice = strcmp(m.list, "Voice") == 0;
		HNObject source = NStubGetObj(hBiometric, voice ? "SoundBuffer" : "Image");
		if (!source)
		{
			*pStatus = BsSourceMissing;
			return N_OK;
		}
		std::vector<uint8_t> f;
		int32_t quality = 100, textured = Grid * Grid;
		Gray g;
		Rect area{ 0, 0, 0, 0 };
		NResult r = voice ? VoiceFeatures(source, f) : ToGray(source, g);
		if (r < 0) return r;
		if (voice)
		{
			// NSAttributes: the sound level, and voice detected from a level of 0.02 (-34 dB) up
			double level = 0;
			if ((r = SoundLevel(source, &level)) < 0) return r;
			HNObject attributes = NStubObjectCreate(Type("NSAttributes", "NBiometricAttributes"));
			NBool detected = level >= 0.02;
			NStubSet(attributes, "SoundLevel", NSK_F64, &level, sizeof(level));
			NStubSet(attributes, "VoiceDetected", NSK_BOOL, &detected, sizeof(detected));
			SetI32(attributes, "Status", BsOk);
			SetAttributes(hBiometric, attributes);
			NObjectUnref(attributes);
		}
		else
		{
			area = Rect{ 0, 0, (int32_t)g.width, (int32_t)g.height };
			bool face = strcmp(m.list, "Face") == 0;
			if (g.width < Grid || g.height < Grid || (face && !FindFace(g, &area)))
			{
				*pStatus = face ? BsObjectNotFound : BsTooFewFeatures;
				return N_OK;
			}
			f = Features(g, area, &quality, &textured);
			if (m.attributesType)
			{
				HNObject attributes = NStubObjectCreate(Type(m.attributesType, "NBiometricAttributes"));
				SetU8(attributes, "Quality", quality);
				SetU8(attributes, "DetectionConfidence", 100);
				SetI32(attributes, "Status", BsOk);
				if (face)
				{
					NStubSet(attributes, "BoundingRect", NSK_BLOB, &area, sizeof(area));
					struct { uint16_t code, x, y; uint8_t confidence, pad; } left{ 0, (uint16_t)(area.x + area.width * 3 / 10), (uint16_t)(area.y + area.height * 4 / 10), 100, 0 },
						right{ 0, (uint16_t)(area.x + area.width * 7 / 10), left.y, 100, 0 }, nose{ 0, (uint16_t)(area.x + area.width / 2), (uint16_t)(area.y + area.height * 6 / 10), 100, 0 },
						mouth{ 0, nose.x, (uint16_t)(area.y + area.height * 8 / 10), 100, 0 };
					NStubSet(attributes, "LeftEyeCenter", NSK_BLOB, &left, sizeof(left));
					NStubSet(attributes, "RightEyeCenter", NSK_BLOB, &right, sizeof(right));
					NStubSet(attributes, "NoseTip", NSK_BLOB, &nose, sizeof(nose));
					NStubSet(attributes, "MouthCenter", NSK_BLOB, &mouth, sizeof(mouth));
				}
				else IrisBoundaries(g, attributes);
				SetAttributes(hBiometric, attributes);
				NObjectUnref(attributes);
			}
			if (textured * 10 < Grid * Grid)
			{
				*pStatus = BsTooFewFeatures;
				return N_OK;
			}
		}
		if (m.quality && quality < Setting(hEngine, m.quality, 0))
		{
			*pStatus = BsBadObject;
			return N_OK;
		}
		HNObject rec = NStubObjectCreate(Type(m.recordType, "NObject"));
		NStubSet(rec, "Features", NSK_BLOB, f.data(), f.size());
		SetU8(rec, "Quality", quality);
		if (strcmp(m.recordType, "NFRecord") == 0)
		{
			uint16_t w = (uint16_t)g.width, h = (uint16_t)g.height, res = (uint16_t)(g.resolution > 0 ? g.resolution : 500);
			NBool palm = strcmp(m.list, "Palm") == 0;
			NStubSet(rec, "Palm", NSK_BOOL, &palm, sizeof(palm));
			NStubSet(rec, "Width", NSK_U16, &w, 2);
			NStubSet(rec, "Height", NSK_U16, &h, 2);
			NStubSet(rec, "HorzResolution", NSK_U16, &res, 2);
			NStubSet(rec, "VertResolution", NSK_U16, &res, 2);
			SetI32(rec, "Position", NStubGetI32(hBiometric, "Position"));
			SetI32(rec, "ImpressionType", NStubGetI32(hBiometric, "ImpressionType"));
			double mean = 0;
			for (int i = 0; i < Grid * Grid; i++) mean += f[i * CellBytes];
			mean /= Grid * Grid;
			// NFMinutia (X, Y, Type, RawAngle, Quality, Curvature, G): one at the centre of each textured cell darker than the mean
			for (int i = 0; i < Grid * Grid; i++)
				if (f[i * CellBytes + 2] && f[i * CellBytes] < mean)
				{
					struct { uint16_t x, y; int32_t type; uint8_t rawAngle, quality, curvature, g; } mi;
					mi.x = (uint16_t)(((i % Grid) * 2 + 1) * g.width / (2 * Grid));
					mi.y = (uint16_t)(((i / Grid) * 2 + 1) * g.height / (2 * Grid));
					mi.type = i % 2 ? 1 : 2;
					mi.rawAngle = f[i * CellBytes + 1];
					mi.quality = (uint8_t)quality;
					mi.curvature = mi.g = 0;
					NStubListInsert(rec, "Minutia", -1, NSK_BLOB, &mi, sizeof(mi));
				}
		}
		*pStatus = BsOk;
		*phRecord = rec;
		return N_OK;
	}

	// The template of a subject from its samples; the subject's and each sample's status are set.
	NResult CreateTemplate(HNObject hEngine, HNObject hSubject, int32_t *pStatus)
	{
		NResult r = N_OK;
		int32_t samples = 0;
		*pStatus = BsOk;
		HNObject t = NStubObjectCreate(Type("NTemplate", "NObject"));
		for (const Modality &m : Modalities)
			for (int32_t i = 0, n = NStubListCount(hSubject, m.list); i < n && r >= 0; i++)
			{
				HNObject b = nullptr, rec = nullptr;
				int32_t status = BsNone;
				samples++;
				if ((r = NStubListGet(hSubject, m.list, i, NSK_OBJ, &b, 0)) < 0 || (r = MakeRecord(hEngine, m, b, &status, &rec)) < 0)
				{
					NObjectUnref(b);
					break;
				}
				SetI32(b, "Status", status);
				if (status != BsOk && *pStatus == BsOk) *pStatus = status;
				if (rec)
				{
					HNObject part = NStubGetObj(t, m.part);
					if (!part)
					{
						part = NStubObjectCreate(Type(m.partType, "NObject"));
						if (strcmp(m.list, "Palm") == 0)
						{
							NBool palm = 1;
							NStubSet(part, "Palm", NSK_BOOL, &palm, sizeof(palm));
						}
						SetObj(t, m.part, part);
						NObjectUnref(part);
					}
					NStubListInsert(part, "Record", -1, NSK_OBJ, &rec, 0);
				}
				NObjectUnref(rec);
				NObjectUnref(b);
			}
		if (r >= 0 && !samples) *pStatus = NStubGetObj(hSubject, "Template") ? BsOk : BsObjectMissing;
		else if (r >= 0 && *pStatus == BsOk) SetObj(hSubject, "Template", t);
		NObjectUnref(t);
		if (r >= 0) SetI32(hSubject, "Status", *pStatus);
		return r;
	}

	// The subject's template, made from its samples when it has none.
	NResult EnsureTemplate(HNObject hEngine, HNObject hSubject, int32_t *pStatus)
	{
		*pStatus = BsOk;
		return NStubGetObj(hSubject, "Template") ? N_OK : CreateTemplate(hEngine, hSubject, pStatus);
	}

	void CollectRecords(HNObject t, const char *part, std::vector<HNObject> &out)
	{
		HNObject p = t ? NStubGetObj(t, part) : nullptr;
		for (int32_t i = 0, n = p ? NStubListCount(p, "Record") : 0; i < n; i++)
		{
			HNObject rec = nullptr;
			NStubListGet(p, "Record", i, NSK_OBJ, &rec, 0);
			if (rec) out.push_back(rec);
			NObjectUnref(rec);
		}
	}

	// The score of two templates: the mean over the probe's records of the best score of a gallery record of its kind.
	int32_t Score(HNObject probe, HNObject gallery)
	{
		int32_t total = 0, count = 0;
		for (const Modality &m : Modalities)
		{
			if (!m.part) continue;
			std::vector<HNObject> a, b;
			CollectRecords(probe, m.part, a);
			CollectRecords(gallery, m.part, b);
			for (HNObject x : a)
			{
				size_t xs = 0, ys = 0;
				const void *xf = NStubGetBlob(x, "Features", &xs);
				int32_t best = 0;
				for (HNObject y : b)
				{
					const void *yf = NStubGetBlob(y, "Features", &ys);
					if (xf && yf) best = std::max(best, Compare(xf, xs, yf, ys));
				}
				total += best;
				count++;
			}
		}
		return count ? total / count : 0;
	}

	int32_t IndexOf(HNObject hEngine, const char *id)
	{
		for (int32_t i = 0, n = id ? NStubListCount(hEngine, "Gallery.Id") : 0; i < n; i++)
		{
			const char *s = nullptr;
			NStubListGet(hEngine, "Gallery.Id", i, NSK_STR, &s, 0);
			if (s && strcmp(s, id) == 0) return i;
		}
		return -1;
	}

	HNObject GalleryTemplate(HNObject hEngine, int32_t index)
	{
		HNObject t = nullptr;
		NStubListGet(hEngine, "Gallery.Template", index, NSK_OBJ, &t, 0);
		NObjectUnref(t); // the store keeps it
		return t;
	}

	NResult GalleryChanged(HNObject hEngine)
	{
		int32_t n = NStubEventGetAll(hEngine, "GalleryChanged", nullptr, 0);
		if (n <= 0) return N_OK;
		std::vector<HNCallback> cbs(n);
		n = NStubEventGetAll(hEngine, "GalleryChanged", cbs.data(), n);
		NResult r = N_OK;
		for (int32_t i = 0; i < n; i++)
		{
			if (r >= 0) r = ((NResult (*)(HNObject, void *))NStubCallbackProc(cbs[i]))(hEngine, NStubCallbackParam(cbs[i]));
			NCallbackFree(cbs[i]);
		}
		return r;
	}

	NResult AddResult(HNObject hSubject, const char *id, int32_t score)
	{
		HNObject result = NStubObjectCreate(Type("NMatchingResult", "NObject"));
		NStubSet(result, "Id", NSK_STR, id, 0);
		SetI32(result, "Score", score);
		NResult r = NStubListInsert(hSubject, "MatchingResult", -1, NSK_OBJ, &result, 0);
		NObjectUnref(result);
		return r;
	}

	// The gallery subjects that match the probe (score at least Matching.Threshold), best first, as matching results of the subject.
	NResult Match(HNObject hEngine, HNObject hSubject, int32_t *pStatus)
	{
		NResult r = EnsureTemplate(hEngine, hSubject, pStatus);
		if (r < 0 || *pStatus != BsOk) return r;
		HNObject probe = NStubGetObj(hSubject, "Template");
		int32_t threshold = Setting(hEngine, "Matching.Threshold", 48), max = Setting(hEngine, "Matching.MaximalResultCount", 100);
		if (NStubGetI32(hEngine, "Matching.FirstResultOnly")) max = 1;
		std::vector<std::pair<int32_t, int32_t>> found; // score, gallery index
		for (int32_t i = 0, n = NStubListCount(hEngine, "Gallery.Id"); i < n; i++)
		{
			int32_t score = Score(probe, GalleryTemplate(hEngine, i));
			if (score >= threshold) found.push_back({ score, i });
		}
		std::stable_sort(found.begin(), found.end(), [](const std::pair<int32_t, int32_t> &a, const std::pair<int32_t, int32_t> &b) { return a.first > b.first; });
		NStubListClear(hSubject, "MatchingResult");
		for (size_t k = 0; k < found.size() && (max <= 0 || (int32_t)k < max) && r >= 0; k++)
		{
			const char *id = nullptr;
			NStubListGet(hEngine, "Gallery.Id", found[k].second, NSK_STR, &id, 0);
			r = AddResult(hSubject, id, found[k].first);
		}
		*pStatus = found.empty() ? BsMatchNotFound : BsOk;
		return r;
	}

	NResult Enroll(HNObject hEngine, HNObject hSubject, bool checkForDuplicates, int32_t *pStatus)
	{
		NResult r = EnsureTemplate(hEngine, hSubject, pStatus);
		if (r < 0 || *pStatus != BsOk) return r;
		const char *id = NStubGetStr(hSubject, "Id");
		if (!id || !*id) *pStatus = BsInvalidId;
		else if (IndexOf(hEngine, id) >= 0) *pStatus = BsDuplicateId;
		else if (checkForDuplicates && (r = Match(hEngine, hSubject, pStatus)) >= 0 && *pStatus == BsOk) *pStatus = BsDuplicateFound;
		else if (r >= 0)
		{
			HNObject t = nullptr;
			if ((r = NStubObjectClone(NStubGetObj(hSubject, "Template"), &t)) < 0) return r;
			NStubListInsert(hEngine, "Gallery.Id", -1, NSK_STR, id, 0);
			NStubListInsert(hEngine, "Gallery.Template", -1, NSK_OBJ, &t, 0);
			NObjectUnref(t);
			*pStatus = BsOk;
			r = GalleryChanged(hEngine);
		}
		if (r >= 0) SetI32(hSubject, "Status", *pStatus);
		return r;
	}

	NResult Verify(HNObject hEngine, HNObject hSubject, int32_t *pStatus)
	{
		int32_t index = IndexOf(hEngine, NStubGetStr(hSubject, "Id"));
		NResult r = N_OK;
		if (index < 0) *pStatus = BsIdNotFound;
		else if ((r = EnsureTemplate(hEngine, hSubject, pStatus)) >= 0 && *pStatus == BsOk)
		{
			int32_t score = Score(NStubGetObj(hSubject, "Template"), GalleryTemplate(hEngine, index));
			NStubListClear(hSubject, "MatchingResult");
			r = AddResult(hSubject, NStubGetStr(hSubject, "Id"), score);
			*pStatus = score >= Setting(hEngine, "Matching.Threshold", 48) ? BsOk : BsMatchNotFound;
		}
		if (r >= 0) SetI32(hSubject, "Status", *pStatus);
		return r;
	}

	NResult VerifyOffline(HNObject hEngine, HNObject hSubject, HNObject hOther, int32_t *pStatus)
	{
		NResult r = EnsureTemplate(hEngine, hSubject, pStatus);
		if (r >= 0 && *pStatus == BsOk) r = EnsureTemplate(hEngine, hOther, pStatus);
		if (r >= 0 && *pStatus == BsOk)
		{
			int32_t score = Score(NStubGetObj(hSubject, "Template"), NStubGetObj(hOther, "Template"));
			NStubListClear(hSubject, "MatchingResult");
			r = AddResult(hSubject, NStubGetStr(hOther, "Id"), score);
			*pStatus = score >= Setting(hEngine, "Matching.Threshold", 48) ? BsOk : BsMatchNotFound;
		}
		if (r >= 0) SetI32(hSubject, "Status", *pStatus);
		return r;
	}

	NResult Get(HNObject hEngine, HNObject hSubject, int32_t *pStatus)
	{
		int32_t index = IndexOf(hEngine, NStubGetStr(hSubject, "Id"));
		*pStatus = index < 0 ? BsIdNotFound : BsOk;
		if (index < 0) return N_OK;
		HNObject t = nullptr;
		NResult r = NStubObjectClone(GalleryTemplate(hEngine, index), &t);
		if (r >= 0) SetObj(hSubject, "Template", t);
		NObjectUnref(t);
		return r;
	}

	NResult Update(HNObject hEngine, HNObject hSubject, int32_t *pStatus)
	{
		int32_t index = IndexOf(hEngine, NStubGetStr(hSubject, "Id"));
		NResult r = N_OK;
		if (index < 0) *pStatus = BsIdNotFound;
		else if ((r = EnsureTemplate(hEngine, hSubject, pStatus)) >= 0 && *pStatus == BsOk)
		{
			HNObject t = nullptr;
			if ((r = NStubObjectClone(NStubGetObj(hSubject, "Template"), &t)) < 0) return r;
			NStubListSet(hEngine, "Gallery.Template", index, NSK_OBJ, &t, 0);
			NObjectUnref(t);
			r = GalleryChanged(hEngine);
		}
		return r;
	}

	NResult Delete(HNObject hEngine, const char *id, int32_t *pStatus)
	{
		int32_t index = IndexOf(hEngine, id);
		*pStatus = index < 0 ? BsIdNotFound : BsOk;
		if (index < 0) return N_OK;
		NStubListRemoveAt(hEngine, "Gallery.Id", index);
		NStubListRemoveAt(hEngine, "Gallery.Template", index);
		return GalleryChanged(hEngine);
	}

	NResult Clear(HNObject hEngine, int32_t *pStatus)
	{
		NStubListClear(hEngine, "Gallery.Id");
		NStubListClear(hEngine, "Gallery.Template");
		*pStatus = BsOk;
		return GalleryChanged(hEngine);
	}

	// The gallery as subjects with their ids and templates.
	NResult List(HNObject hEngine, std::vector<HNObject> &subjects)
	{
		for (int32_t i = 0, n = NStubListCount(hEngine, "Gallery.Id"); i < n; i++)
		{
			const char *id = nullptr;
			HNObject t = nullptr, s = NStubObjectCreate(Type("NSubject", "NExpandableObject"));
			NStubListGet(hEngine, "Gallery.Id", i, NSK_STR, &id, 0);
			NStubSet(s, "Id", NSK_STR, id, 0);
			if (NStubObjectClone(GalleryTemplate(hEngine, i), &t) >= 0) SetObj(s, "Template", t);
			NObjectUnref(t);
			subjects.push_back(s);
		}
		return N_OK;
	}

	NResult DetectFaces(HNObject hImage, HNObject *phFace)
	{
		Gray g;
		NResult r = ToGray(hImage, g);
		if (r < 0) return r;
		HNObject face = NStubObjectCreate(Type("NFace", "NBiometric"));
		SetObj(face, "Image", hImage);
		SetI32(face, "BiometricType", 0x2 /* Face */);
		int32_t status;
		HNObject rec = nullptr;
		static const Modality faces = Modalities[1];
		if ((r = MakeRecord(nullptr, faces, face, &status, &rec)) < 0)
		{
			NObjectUnref(face);
			return r;
		}
		NObjectUnref(rec);
		SetI32(face, "Status", status);
		*phFace = face;
		return N_OK;
	}

	NResult CheckEngine(HNObject hEngine) { return NStubCheckObject(hEngine, EngineType(), "hBiometricEngine"); }
	NResult CheckSubject(HNObject hSubject, const char *param) { return NStubCheckObject(hSubject, Type("NSubject", "NExpandableObject"), param); }

	// The status of one operation; r is the call's result.
	typedef NResult (*SubjectOp)(HNObject, HNObject, int32_t *);

	NResult RunSubjectOp(SubjectOp op, HNObject hEngine, HNObject hSubject, int32_t *pStatus)
	{
		NResult r = CheckEngine(hEngine);
		if (r < 0 || (r = CheckSubject(hSubject, "hSubject")) < 0) return r;
		if (!pStatus) return NStubErrorNull("result");
		std::lock_guard<std::recursive_mutex> g(lock);
		return op(hEngine, hSubject, pStatus);
	}

	NResult DoCreate(HNObject e, HNObject s, int32_t *p) { return CreateTemplate(e, s, p); }
	NResult DoEnroll(HNObject e, HNObject s, int32_t *p) { return Enroll(e, s, false, p); }
	NResult DoEnrollChecked(HNObject e, HNObject s, int32_t *p) { return Enroll(e, s, true, p); }
	NResult DoIdentify(HNObject e, HNObject s, int32_t *p)
	{
		NResult r = Match(e, s, p);
		if (r >= 0) SetI32(s, "Status", *p);
		return r;
	}

	// Performs a task: its operations in a fixed order, each on the task's subject (and other subject); the task's
	// status is the first that is not Ok.
	NResult PerformTask(HNObject hEngine, HNObject hTask)
	{
		int32_t ops = NStubGetI32(hTask, "Operations"), status = BsOk;
		HNObject subject = NStubGetObj(hTask, "Subject"), other = NStubGetObj(hTask, "OtherSubject");
		NResult r = N_OK;
		std::lock_guard<std::recursive_mutex> g(lock);
		auto step = [&](int32_t op, bool needsSubject) { return (ops & op) && r >= 0 && status == BsOk && (!needsSubject || subject); };
		if (!ops || (ops & ~0x7FFFE) || (!subject && (ops & ~(OpClear | OpGetCount | OpListIds | OpListGalleries | OpList | OpDelete)))) status = BsInvalidOperations;
		if (step(OpDetect | OpDetectSegments | OpSegment | OpAssessQuality | OpCreateTemplate, true)) r = CreateTemplate(hEngine, subject, &status);
		if (step(OpEnroll | OpEnrollWithDuplicateCheck, true)) r = Enroll(hEngine, subject, (ops & OpEnrollWithDuplicateCheck) != 0, &status);
		if (step(OpUpdate, true)) r = Update(hEngine, subject, &status);
		if (step(OpVerifyOffline, true)) r = other ? VerifyOffline(hEngine, subject, other, &status) : (status = BsInvalidOperations, N_OK);
		if (step(OpVerify, true)) r = Verify(hEngine, subject, &status);
		if (step(OpIdentify, true)) r = DoIdentify(hEngine, subject, &status);
		if (step(OpGet, true)) r = Get(hEngine, subject, &status);
		if (step(OpDelete, false)) r = Delete(hEngine, subject ? NStubGetStr(subject, "Id") : nullptr, &status);
		if (step(OpClear, false)) r = Clear(hEngine, &status);
		if (step(OpGetCount, false)) SetI32(hTask, "Count", NStubListCount(hEngine, "Gallery.Id"));
		if (step(OpList, false))
		{
			std::vector<HNObject> subjects;
			NStubListClear(hTask, "Subjects");
			List(hEngine, subjects);
			for (HNObject x : subjects)
			{
				NStubListInsert(hTask, "Subjects", -1, NSK_OBJ, &x, 0);
				NObjectUnref(x);
			}
		}
		if (r >= 0) SetI32(hTask, "Status", status);
		return r;
	}

	// Async forms: the same call on a thread, its result an NValue (status, count or object).
	struct Work
	{
		HNObject engine, subject, other, task;
		std::string id;
		int kind;
	};
	enum { WCreate, WEnroll, WEnrollChecked, WIdentify, WVerify, WVerifyOffline, WGet, WUpdate, WDelete, WClear, WCount, WTask, WInitialize, WDetect, WList, WListIds, WListGalleries };

	NResult RunWork(void *ctx, HNObject hOperation, HNObject *phResult)
	{
		(void)hOperation;
		Work *w = (Work *)ctx;
		int32_t status = BsNone;
		NResult r = N_OK;
		{
			std::lock_guard<std::recursive_mutex> g(lock);
			switch (w->kind)
			{
			case WCreate: r = CreateTemplate(w->engine, w->subject, &status); break;
			case WEnroll: r = Enroll(w->engine, w->subject, false, &status); break;
			case WEnrollChecked: r = Enroll(w->engine, w->subject, true, &status); break;
			case WIdentify: r = DoIdentify(w->engine, w->subject, &status); break;
			case WVerify: r = Verify(w->engine, w->subject, &status); break;
			case WVerifyOffline: r = VerifyOffline(w->engine, w->subject, w->other, &status); break;
			case WGet: r = Get(w->engine, w->subject, &status); break;
			case WUpdate: r = Update(w->engine, w->subject, &status); break;
			case WDelete: r = Delete(w->engine, w->id.c_str(), &status); break;
			case WClear: r = Clear(w->engine, &status); break;
			case WCount: status = NStubListCount(w->engine, "Gallery.Id"); break;
			case WTask: r = PerformTask(w->engine, w->task); break;
			case WInitialize: break;
			case WList:
			{
				std::vector<HNObject> subjects;
				List(w->engine, subjects);
				*phResult = NStubArrayCreate(Type("NSubject", "NExpandableObject"), subjects.data(), (int32_t)subjects.size(), sizeof(HNObject));
				for (HNObject x : subjects) NObjectUnref(x);
				break;
			}
			case WListIds:
			case WListGalleries:
			{
				std::vector<HNString> strings;
				const char *selected = NStubGetStr(w->engine, "SelectedGalleryId");
				for (int32_t i = 0, n = w->kind == WListIds ? NStubListCount(w->engine, "Gallery.Id") : 0; i < n; i++)
				{
					const char *id = nullptr;
					NStubListGet(w->engine, "Gallery.Id", i, NSK_STR, &id, 0);
					strings.push_back(NStubStringFromUtf8(id ? id : "", -1));
				}
				if (w->kind == WListGalleries && selected && *selected) strings.push_back(NStubStringFromUtf8(selected, -1));
				*phResult = NStubArrayCreate(NStubTypeFind("NString"), strings.data(), (int32_t)strings.size(), sizeof(HNString));
				for (HNString x : strings) NStringFree(x);
				break;
			}
			case WDetect:
			{
				HNObject face = nullptr;
				if ((r = DetectFaces(w->subject, &face)) >= 0) r = NValueCreateFromObject(NStubObjectType(face), face, 0, phResult);
				NObjectUnref(face);
				break;
			}
			}
		}
		if (r >= 0 && w->kind == WTask) r = NValueCreateFromObject(NStubObjectType(w->task), w->task, 0, phResult);
		else if (r >= 0 && w->kind == WCount) r = NValueCreateFromInt32(status, 0, phResult);
		else if (r >= 0 && w->kind < WTask)
		{
			HNObject type = nullptr; // a value of the NBiometricStatus enum
			if ((r = NBiometricStatusTypeOf(&type)) >= 0) *phResult = NStubValueCreate(type, &status, sizeof(status));
		}
		NObjectUnref(w->engine);
		NObjectUnref(w->subject);
		NObjectUnref(w->other);
		NObjectUnref(w->task);
		delete w;
		return r;
	}

	NResult StartWork(int kind, HNObject hEngine, HNObject hSubject, HNObject hOther, HNObject hTask, const char *id, HNObject *phOperation)
	{
		NResult r = CheckEngine(hEngine);
		if (r < 0) return r;
		if (!phOperation) return NStubErrorNull("hAsyncOperation");
		for (HNObject h : { hEngine, hSubject, hOther, hTask })
			if (h) NObjectRef(h);
		*phOperation = NStubAsyncOperationStart(RunWork, new Work{ hEngine, hSubject, hOther, hTask, id ? id : "", kind });
		return N_OK;
	}

	NResult StartSubjectWork(int kind, HNObject hEngine, HNObject hSubject, HNObject *phOperation)
	{
		NResult r = CheckSubject(hSubject, "hSubject");
		return r < 0 ? r : StartWork(kind, hEngine, hSubject, nullptr, nullptr, nullptr, phOperation);
	}

	NResult OutStrings(const std::vector<std::string> &values, void **parValues, int32_t *pCount)
	{
		if (!parValues || !pCount) return NStubErrorNull("arhValues");
		HNString *a = (HNString *)NCAlloc(sizeof(HNString) * (values.size() ? values.size() : 1));
		for (size_t i = 0; i < values.size(); i++) a[i] = NStubStringFromUtf8(values[i].c_str(), -1);
		*parValues = a;
		*pCount = (int32_t)values.size();
		return N_OK;
	}
}

using namespace nbe;

BIO_API NResult NBiometricEngineCreate(HNObject *phBiometricEngine)
{
	if (!phBiometricEngine) return NStubErrorNull("hValue");
	HNObject h = NStubObjectCreate(EngineType());
	int32_t threshold = 48, max = 100;
	NStubSet(h, "Matching.Threshold", NSK_I32, &threshold, 4);
	NStubSet(h, "Matching.MaximalResultCount", NSK_I32, &max, 4);
	*phBiometricEngine = h;
	return N_OK;
}

BIO_API NResult NBiometricEngineInitialize(HNObject hBiometricEngine) { return CheckEngine(hBiometricEngine); }
BIO_API NResult NBiometricEngineInitializeAsync(HNObject hBiometricEngine, HNObject *phOperation) { return StartWork(WInitialize, hBiometricEngine, nullptr, nullptr, nullptr, nullptr, phOperation); }
BIO_API NResult NBiometricEngineWaitForAllTasks(HNObject hBiometricEngine)
{
	NResult r = CheckEngine(hBiometricEngine);
	std::lock_guard<std::recursive_mutex> g(lock);
	return r;
}

BIO_API NResult NBiometricEngineCreateTemplate(HNObject hEngine, HNObject hSubject, int32_t *pResult) { return RunSubjectOp(DoCreate, hEngine, hSubject, pResult); }
BIO_API NResult NBiometricEngineEnroll(HNObject hEngine, HNObject hSubject, NBool checkForDuplicates, int32_t *pResult)
{
	return RunSubjectOp(checkForDuplicates ? DoEnrollChecked : DoEnroll, hEngine, hSubject, pResult);
}
BIO_API NResult NBiometricEngineIdentify(HNObject hEngine, HNObject hSubject, int32_t *pResult) { return RunSubjectOp(DoIdentify, hEngine, hSubject, pResult); }
BIO_API NResult NBiometricEngineVerify(HNObject hEngine, HNObject hSubject, int32_t *pResult) { return RunSubjectOp(Verify, hEngine, hSubject, pResult); }
BIO_API NResult NBiometricEngineGet(HNObject hEngine, HNObject hSubject, int32_t *pResult) { return RunSubjectOp(Get, hEngine, hSubject, pResult); }
BIO_API NResult NBiometricEngineUpdate(HNObject hEngine, HNObject hSubject, int32_t *pResult) { return RunSubjectOp(Update, hEngine, hSubject, pResult); }

BIO_API NResult NBiometricEngineVerifyOffline(HNObject hEngine, HNObject hSubject, HNObject hOtherSubject, int32_t *pResult)
{
	NResult r = CheckSubject(hOtherSubject, "hOtherSubject");
	if (r < 0) return r;
	std::lock_guard<std::recursive_mutex> g(lock);
	if ((r = CheckEngine(hEngine)) < 0 || (r = CheckSubject(hSubject, "hSubject")) < 0) return r;
	if (!pResult) return NStubErrorNull("result");
	return VerifyOffline(hEngine, hSubject, hOtherSubject, pResult);
}

BIO_API NResult NBiometricEngineDelete(HNObject hEngine, HNString hId, int32_t *pResult)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0) return r;
	if (!hId) return NStubErrorNull("hId");
	if (!pResult) return NStubErrorNull("result");
	std::lock_guard<std::recursive_mutex> g(lock);
	return Delete(hEngine, NStubStringUtf8(hId, nullptr), pResult);
}

BIO_API NResult NBiometricEngineClear(HNObject hEngine, int32_t *pResult)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0) return r;
	if (!pResult) return NStubErrorNull("result");
	std::lock_guard<std::recursive_mutex> g(lock);
	return Clear(hEngine, pResult);
}

BIO_API NResult NBiometricEngineGetCount(HNObject hEngine, int32_t *pResult)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0) return r;
	if (!pResult) return NStubErrorNull("result");
	std::lock_guard<std::recursive_mutex> g(lock);
	*pResult = NStubListCount(hEngine, "Gallery.Id");
	return N_OK;
}

BIO_API NResult NBiometricEngineListIds(HNObject hEngine, void **parValues, int32_t *pCount)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0) return r;
	std::lock_guard<std::recursive_mutex> g(lock);
	std::vector<std::string> ids;
	for (int32_t i = 0, n = NStubListCount(hEngine, "Gallery.Id"); i < n; i++)
	{
		const char *id = nullptr;
		NStubListGet(hEngine, "Gallery.Id", i, NSK_STR, &id, 0);
		ids.push_back(id ? id : "");
	}
	return OutStrings(ids, parValues, pCount);
}

// One gallery: the selected one when it has a name.
BIO_API NResult NBiometricEngineListGalleries(HNObject hEngine, void **parValues, int32_t *pCount)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0) return r;
	const char *selected = NStubGetStr(hEngine, "SelectedGalleryId");
	std::vector<std::string> galleries;
	if (selected && *selected) galleries.push_back(selected);
	return OutStrings(galleries, parValues, pCount);
}

BIO_API NResult NBiometricEngineList(HNObject hEngine, void **parValues, int32_t *pCount)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0) return r;
	if (!parValues || !pCount) return NStubErrorNull("arhValues");
	std::lock_guard<std::recursive_mutex> g(lock);
	std::vector<HNObject> subjects;
	List(hEngine, subjects);
	HNObject *a = (HNObject *)NCAlloc(sizeof(HNObject) * (subjects.size() ? subjects.size() : 1));
	std::copy(subjects.begin(), subjects.end(), a);
	*parValues = a;
	*pCount = (int32_t)subjects.size();
	return N_OK;
}

BIO_API NResult NBiometricEngineDetectFaces(HNObject hEngine, HNObject hImage, HNObject *phFace)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0 || (r = NStubCheckObject(hImage, nullptr, "hImage")) < 0) return r;
	if (!phFace) return NStubErrorNull("hResult");
	return DetectFaces(hImage, phFace);
}

BIO_API NResult NBiometricEngineCreateTask(HNObject hEngine, int32_t operations, HNObject hSubject, HNObject hOtherSubject, HNObject *phTask)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0) return r;
	if (!phTask) return NStubErrorNull("phBiometricTask");
	HNObject t = NStubObjectCreate(Type("NBiometricTask", "NExpandableObject"));
	SetI32(t, "Operations", operations);
	if (hSubject) SetObj(t, "Subject", hSubject);
	if (hOtherSubject) SetObj(t, "OtherSubject", hOtherSubject);
	*phTask = t;
	return N_OK;
}

BIO_API NResult NBiometricEnginePerformTask(HNObject hEngine, HNObject hTask)
{
	NResult r = CheckEngine(hEngine);
	if (r < 0 || (r = NStubCheckObject(hTask, Type("NBiometricTask", "NExpandableObject"), "hBiometricTask")) < 0) return r;
	return PerformTask(hEngine, hTask);
}

BIO_API NResult NBiometricEnginePerformTaskAsync(HNObject hEngine, HNObject hTask, HNObject *phOperation)
{
	NResult r = NStubCheckObject(hTask, Type("NBiometricTask", "NExpandableObject"), "hBiometricTask");
	return r < 0 ? r : StartWork(WTask, hEngine, nullptr, nullptr, hTask, nullptr, phOperation);
}

BIO_API NResult NBiometricEngineCreateTemplateAsync(HNObject hEngine, HNObject hSubject, HNObject *phOperation) { return StartSubjectWork(WCreate, hEngine, hSubject, phOperation); }
BIO_API NResult NBiometricEngineEnrollAsync(HNObject hEngine, HNObject hSubject, NBool checkForDuplicates, HNObject *phOperation)
{
	return StartSubjectWork(checkForDuplicates ? WEnrollChecked : WEnroll, hEngine, hSubject, phOperation);
}
BIO_API NResult NBiometricEngineIdentifyAsync(HNObject hEngine, HNObject hSubject, HNObject *phOperation) { return StartSubjectWork(WIdentify, hEngine, hSubject, phOperation); }
BIO_API NResult NBiometricEngineVerifyAsync(HNObject hEngine, HNObject hSubject, HNObject *phOperation) { return StartSubjectWork(WVerify, hEngine, hSubject, phOperation); }
BIO_API NResult NBiometricEngineGetAsync(HNObject hEngine, HNObject hSubject, HNObject *phOperation) { return StartSubjectWork(WGet, hEngine, hSubject, phOperation); }
BIO_API NResult NBiometricEngineUpdateAsync(HNObject hEngine, HNObject hSubject, HNObject *phOperation) { return StartSubjectWork(WUpdate, hEngine, hSubject, phOperation); }
BIO_API NResult NBiometricEngineVerifyOfflineAsync(HNObject hEngine, HNObject hSubject, HNObject hOtherSubject, HNObject *phOperation)
{
	NResult r = CheckSubject(hSubject, "hSubject");
	if (r < 0 || (r = CheckSubject(hOtherSubject, "hOtherSubject")) < 0) return r;
	return StartWork(WVerifyOffline, hEngine, hSubject, hOtherSubject, nullptr, nullptr, phOperation);
}
BIO_API NResult NBiometricEngineDeleteAsync(HNObject hEngine, HNString hId, HNObject *phOperation)
{
	if (!hId) return NStubErrorNull("hId");
	return StartWork(WDelete, hEngine, nullptr, nullptr, nullptr, NStubStringUtf8(hId, nullptr), phOperation);
}
BIO_API NResult NBiometricEngineClearAsync(HNObject hEngine, HNObject *phOperation) { return StartWork(WClear, hEngine, nullptr, nullptr, nullptr, nullptr, phOperation); }
BIO_API NResult NBiometricEngineGetCountAsync(HNObject hEngine, HNObject *phOperation) { return StartWork(WCount, hEngine, nullptr, nullptr, nullptr, nullptr, phOperation); }
BIO_API NResult NBiometricEngineListAsync(HNObject hEngine, HNObject *phOperation) { return StartWork(WList, hEngine, nullptr, nullptr, nullptr, nullptr, phOperation); }
BIO_API NResult NBiometricEngineListIdsAsync(HNObject hEngine, HNObject *phOperation) { return StartWork(WListIds, hEngine, nullptr, nullptr, nullptr, nullptr, phOperation); }
BIO_API NResult NBiometricEngineListGalleriesAsync(HNObject hEngine, HNObject *phOperation) { return StartWork(WListGalleries, hEngine, nullptr, nullptr, nullptr, nullptr, phOperation); }
BIO_API NResult NBiometricEngineDetectFacesAsync(HNObject hEngine, HNObject hImage, HNObject *phOperation)
{
	NResult r = NStubCheckObject(hImage, nullptr, "hImage");
	return r < 0 ? r : StartWork(WDetect, hEngine, hImage, nullptr, nullptr, nullptr, phOperation);
}

/* The subject's template as a buffer in the NCore save format, and back. */
BIO_API NResult NSubjectGetTemplateBuffer(HNObject hSubject, HNObject *phValue)
{
	NResult r = CheckSubject(hSubject, "hSubject");
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("hValue");
	HNObject t = NStubGetObj(hSubject, "Template");
	void *data = nullptr;
	size_t size = 0;
	*phValue = nullptr;
	if (!t || (r = NStubObjectSave(t, &data, &size)) < 0) return r;
	*phValue = NStubBufferCreate(data, size);
	NFree(data);
	return N_OK;
}

BIO_API NResult NSubjectSetTemplateBuffer(HNObject hSubject, HNObject hValue)
{
	NResult r = CheckSubject(hSubject, "hSubject");
	if (r < 0) return r;
	if (!hValue) return NStubRemove(hSubject, "Template");
	size_t size = 0;
	const void *data = NStubBufferPtr(hValue, &size);
	HNObject t = nullptr;
	if ((r = NStubObjectCreateFromMemory(Type("NTemplate", "NObject"), data ? data : "", size, 0, nullptr, &t)) < 0) return r;
	SetObj(hSubject, "Template", t);
	NObjectUnref(t);
	return N_OK;
}

/* The subject from files, streams and buffers of one template format, and its template in such a format. A format is a
   CBEFF BDB format owner and type: Neurotechnologija's NTemplate (its NCore save format) or a standards record, saved in
   the NCore format as the standards files save it. A record becomes the subject's template as the standards conversions
   make finger records of minutiae (ANTemplate Type-9, FMRecord, FMCRecord) and as CreateTemplate makes records of the
   images of FIRecord, FCRecord and IIRecord; a CBEFF record through the record its BDB holds (a group's first). */
namespace nbe
{
	struct Format { uint16_t owner, type; StdTypeOfProc record; int standard; };
	const Format Formats[] = {
		{ 0x0031, 0x0000, NTemplateTypeOf, 0 }, { 0x001B, 0x8013, ANTemplateTypeOf, 0 },
		{ 0x0101, 0x0002, FMRecordTypeOf, StdBdifIso }, { 0x001B, 0x0202, FMRecordTypeOf, StdBdifAnsi },
		{ 0x0101, 0x0004, FMCRecordTypeOf, StdBdifIso }, { 0x0101, 0x0006, FMCRecordTypeOf, StdBdifIso },
		{ 0x0101, 0x0007, FIRecordTypeOf, StdBdifIso }, { 0x001B, 0x0401, FIRecordTypeOf, StdBdifAnsi },
		{ 0x0101, 0x0008, FCRecordTypeOf, StdBdifIso }, { 0x001B, 0x0501, FCRecordTypeOf, StdBdifAnsi },
		{ 0x0101, 0x0009, IIRecordTypeOf, StdBdifIso }, { 0x001B, 0x0601, IIRecordTypeOf, StdBdifAnsi } };

	NResult FindFormat(uint16_t owner, uint16_t type, const Format **ppFormat)
	{
		for (const Format &f : Formats)
			if (f.owner == owner && f.type == type)
			{
				*ppFormat = &f;
				return N_OK;
			}
		return NStubErrorParam(N_E_ARGUMENT, "formatType", "Template format %04X:%04X is not supported", owner, type);
	}

	bool IsA(HNObject h, StdTypeOfProc typeOf)
	{
		HNObject type = nullptr;
		return typeOf(&type) >= 0 && NStubTypeIs(NStubObjectType(h), type);
	}

	NResult RecordTemplate(HNObject hRecord, int depth, HNObject *phTemplate);

	// The template of the record a CBEFF record's BDB holds.
	NResult CbeffTemplate(HNObject hRecord, int depth, HNObject *phTemplate)
	{
		std::vector<HNObject> children = StdItems(hRecord, "Record");
		NResult r;
		if (!children.empty()) r = depth < 8 ? RecordTemplate(children[0], depth + 1, phTemplate) : NStubError(N_E_FORMAT, "The CBEFF records are nested too deep");
		else
		{
			uint32_t format = (uint32_t)NStubGetI64(hRecord, "BdbFormat");
			HNObject bdb = NStubGetObj(hRecord, "BdbBuffer"), rec = nullptr;
			const Format *f = nullptr;
			size_t size = 0;
			const void *data = bdb ? NStubBufferPtr(bdb, &size) : nullptr;
			if ((r = FindFormat(format >> 16, format & 0xFFFF, &f)) >= 0 && (r = StdLoad(f->record, data ? data : "", size, nullptr, &rec)) >= 0)
				r = RecordTemplate(rec, depth + 1, phTemplate);
			NObjectUnref(rec);
		}
		StdRelease(children);
		return r;
	}

	NResult RecordTemplate(HNObject hRecord, int depth, HNObject *phTemplate)
	{
		*phTemplate = nullptr;
		if (IsA(hRecord, NTemplateTypeOf)) return NStubObjectClone(hRecord, phTemplate);
		if (IsA(hRecord, ANTemplateTypeOf)) return ANTemplateToNTemplate(hRecord, 0, phTemplate);
		if (IsA(hRecord, CbeffRecordTypeOf)) return CbeffTemplate(hRecord, depth, phTemplate);
		std::vector<HNObject> fingers;
		if (IsA(hRecord, FMRecordTypeOf))
		{
			std::vector<HNObject> views = StdItems(hRecord, "FingerView");
			for (HNObject view : views) fingers.push_back(StdFmrViewToNF(hRecord, view));
			StdRelease(views);
		}
		else if (IsA(hRecord, FMCRecordTypeOf))
		{
			HNObject nf = nullptr;
			NResult r = FMCRecordToNFRecord(hRecord, 0, &nf);
			if (r < 0) return r;
			fingers.push_back(nf);
		}
		if (!fingers.empty())
		{
			*phTemplate = StdNewNTemplate(fingers);
			StdRelease(fingers);
			return *phTemplate ? N_OK : NStubError(N_E_OUT_OF_MEMORY, nullptr);
		}
		// the record's images (list, sample list) as the samples of a subject of its own
		static const struct { StdTypeOfProc record; const char *items, *samples; } images[] = {
			{ FIRecordTypeOf, "FingerView", "Finger" }, { FCRecordTypeOf, "FaceImage", "Face" }, { IIRecordTypeOf, "IrisImage", "Iris" } };
		const char *list = nullptr, *samples = nullptr;
		for (auto &kind : images)
			if (IsA(hRecord, kind.record)) list = kind.items, samples = kind.samples;
		if (!samples) return NStubError(N_E_ARGUMENT, "A %s does not convert to a template", NStubTypeName(NStubObjectType(hRecord)));
		HNObject subject = NStubObjectCreate(Type("NSubject", "NExpandableObject"));
		std::vector<HNObject> items = StdItems(hRecord, list);
		NResult r = N_OK;
		for (size_t i = 0; i < items.size() && r >= 0; i++)
		{
			HNObject image = nullptr, sample = NStubObjectCreate(Type((std::string("N") + samples).c_str(), "NBiometric"));
			if ((r = StdDecodeImage(NStubGetObj(items[i], "ImageData"), &image)) >= 0)
			{
				SetObj(sample, "Image", image);
				r = NStubListInsert(subject, samples, -1, NSK_OBJ, &sample, 0);
			}
			NObjectUnref(image);
			NObjectUnref(sample);
		}
		int32_t status = BsNone;
		if (r >= 0 && (r = CreateTemplate(nullptr, subject, &status)) >= 0)
		{
			HNObject t = NStubGetObj(subject, "Template");
			if (status != BsOk || !t) r = NStubError(N_E_INVALID_OPERATION, "The record's images make no template (status %d)", status);
			else
			{
				NObjectRef(t);
				*phTemplate = t;
			}
		}
		StdRelease(items);
		NObjectUnref(subject);
		return r;
	}

	NResult SetTemplateFrom(HNObject hSubject, HNObject hRecord, StdTypeOfProc typeOf)
	{
		HNObject type = nullptr, t = nullptr;
		typeOf(&type);
		NResult r = CheckSubject(hSubject, "hSubject");
		if (r < 0 || (r = NStubCheckObject(hRecord, type, "hValue")) < 0) return r;
		std::lock_guard<std::recursive_mutex> g(lock);
		if ((r = RecordTemplate(hRecord, 0, &t)) >= 0) SetObj(hSubject, "Template", t);
		NObjectUnref(t);
		return r;
	}

	// A new subject whose template is the record of the format in the bytes.
	NResult SubjectFromBytes(const std::string &data, uint16_t owner, uint16_t type, size_t *pRead, HNObject *phSubject)
	{
		if (!phSubject) return NStubErrorNull("hSubject");
		const Format *f = nullptr;
		HNObject rec = nullptr, t = nullptr;
		NResult r = FindFormat(owner, type, &f);
		if (r >= 0 && (r = StdLoad(f->record, data.data(), data.size(), pRead, &rec)) >= 0 && (r = RecordTemplate(rec, 0, &t)) >= 0)
		{
			*phSubject = NStubObjectCreate(Type("NSubject", "NExpandableObject"));
			SetObj(*phSubject, "Template", t);
		}
		NObjectUnref(rec);
		NObjectUnref(t);
		return r;
	}

	// The modality of a sample or of its attributes: the one stored, else that of its type.
	NResult ModalityOf(HNObject h, const char *param, int32_t *pValue)
	{
		static const std::pair<const char *, int32_t> types[] = { { "NFinger", 0x8 }, { "NFace", 0x2 }, { "NIris", 0x10 }, { "NPalm", 0x20000 },
			{ "NVoice", 0x4 }, { "NSignature", 0x80 }, { "NFAttributes", 0x8 }, { "NLAttributes", 0x2 }, { "NEAttributes", 0x10 },
			{ "NSAttributes", 0x4 }, { "NAAttributes", 0x80 } };
		NResult r = NStubCheckObject(h, nullptr, param);
		if (r < 0) return r;
		if (!pValue) return NStubErrorNull("value");
		*pValue = NStubGetI32(h, "BiometricType");
		for (HNObject t = NStubObjectType(h); t && !*pValue; t = NStubTypeBase(t))
			for (auto &type : types)
				if (strcmp(NStubTypeName(t), type.first) == 0) *pValue = type.second;
		return N_OK;
	}
}

BIO_API NResult NBiometricGetBiometricType(HNObject hBiometric, int32_t *pValue) { return ModalityOf(hBiometric, "hBiometric", pValue); }
BIO_API NResult NBiometricAttributesGetBiometricType(HNObject hAttributes, int32_t *pValue) { return ModalityOf(hAttributes, "hAttributes", pValue); }

BIO_API NResult NSubjectSetTemplateAN(HNObject hSubject, HNObject hValue) { return SetTemplateFrom(hSubject, hValue, ANTemplateTypeOf); }
BIO_API NResult NSubjectSetTemplateFM(HNObject hSubject, HNObject hValue) { return SetTemplateFrom(hSubject, hValue, FMRecordTypeOf); }
BIO_API NResult NSubjectSetTemplateFMC(HNObject hSubject, HNObject hValue) { return SetTemplateFrom(hSubject, hValue, FMCRecordTypeOf); }
BIO_API NResult NSubjectSetTemplateFI(HNObject hSubject, HNObject hValue) { return SetTemplateFrom(hSubject, hValue, FIRecordTypeOf); }
BIO_API NResult NSubjectSetTemplateFC(HNObject hSubject, HNObject hValue) { return SetTemplateFrom(hSubject, hValue, FCRecordTypeOf); }
BIO_API NResult NSubjectSetTemplateII(HNObject hSubject, HNObject hValue) { return SetTemplateFrom(hSubject, hValue, IIRecordTypeOf); }
BIO_API NResult NSubjectSetTemplateCbeff(HNObject hSubject, HNObject hValue) { return SetTemplateFrom(hSubject, hValue, CbeffRecordTypeOf); }

BIO_API NResult NSubjectSetTemplateBufferWithFormat(HNObject hSubject, HNObject hValue, uint16_t formatOwner, uint16_t formatType)
{
	NResult r = CheckSubject(hSubject, "hSubject");
	if (r < 0) return r;
	if (!hValue) return NStubErrorNull("hValue");
	size_t size = 0;
	const void *data = NStubBufferPtr(hValue, &size);
	HNObject s = nullptr;
	std::lock_guard<std::recursive_mutex> g(lock);
	if ((r = SubjectFromBytes(std::string(data ? (const char *)data : "", size), formatOwner, formatType, nullptr, &s)) >= 0)
		SetObj(hSubject, "Template", NStubGetObj(s, "Template"));
	NObjectUnref(s);
	return r;
}

// The subject's template as the record of the format (made by the subject's To* conversions), saved.
BIO_API NResult NSubjectGetTemplateBufferWithFormatEx(HNObject hSubject, uint16_t formatOwner, uint16_t formatType, uint16_t version, HNObject *phValue)
{
	NResult r = CheckSubject(hSubject, "hSubject");
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("hValue");
	const Format *f = nullptr;
	if ((r = FindFormat(formatOwner, formatType, &f)) < 0) return r;
	if (f->record == NTemplateTypeOf) return NSubjectGetTemplateBuffer(hSubject, phValue);
	HNObject rec = nullptr;
	if (f->record == ANTemplateTypeOf) r = NSubjectToANTemplateN(hSubject, version, nullptr, nullptr, nullptr, nullptr, &rec);
	else if (f->record == FMRecordTypeOf) r = NSubjectToFMRecordEx(hSubject, f->standard, version, 0, &rec);
	else if (f->record == FMCRecordTypeOf) r = NSubjectToFMCRecord(hSubject, f->standard, version, formatType == 0x0004 ? 1 /* NormalSize */ : 0, &rec);
	else if (f->record == FIRecordTypeOf) r = NSubjectToFIRecord(hSubject, f->standard, version, &rec);
	else if (f->record == FCRecordTypeOf) r = NSubjectToFCRecord(hSubject, f->standard, version, &rec);
	else r = NSubjectToIIRecord(hSubject, f->standard, version, &rec);
	if (r >= 0) r = StdSaveToBuffer(rec, phValue);
	NObjectUnref(rec);
	return r;
}

BIO_API NResult NSubjectCreateFromFileN(HNString hFileName, uint32_t flags, HNObject *phSubject)
{
	if (!hFileName) return NStubErrorNull("hFileName");
	if (!phSubject) return NStubErrorNull("hSubject");
	std::string data;
	NResult r = StdReadFile(NStubStringUtf8(hFileName, nullptr), data);
	return r < 0 ? r : NStubObjectCreateFromMemory(Type("NSubject", "NExpandableObject"), data.data(), data.size(), flags, nullptr, phSubject);
}

BIO_API NResult NSubjectCreateFromFileWithFormatN(HNString hFileName, uint16_t formatOwner, uint16_t formatType, uint32_t, HNObject *phSubject)
{
	if (!hFileName) return NStubErrorNull("hFileName");
	std::string data;
	NResult r = StdReadFile(NStubStringUtf8(hFileName, nullptr), data);
	return r < 0 ? r : SubjectFromBytes(data, formatOwner, formatType, nullptr, phSubject);
}

BIO_API NResult NSubjectCreateFromStreamWithFormat(HNObject hStream, uint16_t formatOwner, uint16_t formatType, uint32_t, HNObject *phSubject)
{
	std::string data;
	NResult r = StdReadStream(hStream, data);
	return r < 0 ? r : SubjectFromBytes(data, formatOwner, formatType, nullptr, phSubject);
}

BIO_API NResult NSubjectCreateFromMemoryWithFormatN(HNObject hBuffer, uint16_t formatOwner, uint16_t formatType, uint32_t, size_t *pSize, HNObject *phSubject)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size = 0;
	const void *data = NStubBufferPtr(hBuffer, &size);
	return SubjectFromBytes(std::string(data ? (const char *)data : "", size), formatOwner, formatType, pSize, phSubject);
}

BIO_API NResult NSubjectCreateFromMemoryWithFormat(const void *buffer, size_t bufferSize, uint16_t formatOwner, uint16_t formatType, uint32_t, size_t *pSize, HNObject *phSubject)
{
	if (!buffer) return NStubErrorNull("buffer");
	return SubjectFromBytes(std::string((const char *)buffer, bufferSize), formatOwner, formatType, pSize, phSubject);
}

// Clears every sample list (each firing its change event) and then every other field.
BIO_API NResult NSubjectClear(HNObject hSubject)
{
	NResult r = CheckSubject(hSubject, "hSubject");
	for (auto clear : { NSubjectClearFingers, NSubjectClearFaces, NSubjectClearIrises, NSubjectClearPalms, NSubjectClearVoices, NSubjectClearSignatures,
		NSubjectClearRelatedSubjects, NSubjectClearMissingFingers, NSubjectClearMissingEyes })
		if (r >= 0) r = clear(hSubject);
	return r < 0 ? r : NObjectReset(hSubject);
}

/* Attribute values by id of the attributes the engine fills (lists "AttributeId", "AttributeValue" and
   "AttributeThreshold" with their count "AttributeCount"); an id without a value reads 255, not available. */
static int32_t AttributeIndex(HNObject hAttributes, int32_t id) { return NStubListIndexOf(hAttributes, "AttributeId", NSK_I32, &id, sizeof(id)); }

BIO_API NResult NBiometricAttributesGetAttributeIndexOf(HNObject hAttributes, int32_t id, int32_t *pValue)
{
	NResult r = NStubCheckObject(hAttributes, Type("NBiometricAttributes", "NObject"), "hAttributes");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = AttributeIndex(hAttributes, id);
	return N_OK;
}

BIO_API NResult NBiometricAttributesGetAttributeValueById(HNObject hAttributes, int32_t id, uint8_t *pValue)
{
	NResult r = NStubCheckObject(hAttributes, Type("NBiometricAttributes", "NObject"), "hAttributes");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	int32_t index = AttributeIndex(hAttributes, id);
	*pValue = 255;
	return index < 0 ? N_OK : NStubListGet(hAttributes, "AttributeValue", index, NSK_U8, pValue, 1);
}

BIO_API NResult NBiometricAttributesSetAttributeValueById(HNObject hAttributes, int32_t id, uint8_t value)
{
	NResult r = NStubCheckObject(hAttributes, Type("NBiometricAttributes", "NObject"), "hAttributes");
	if (r < 0) return r;
	int32_t index = AttributeIndex(hAttributes, id);
	if (index >= 0) return NStubListSet(hAttributes, "AttributeValue", index, NSK_U8, &value, 1);
	uint8_t threshold = 0;
	NStubListInsert(hAttributes, "AttributeId", -1, NSK_I32, &id, sizeof(id));
	NStubListInsert(hAttributes, "AttributeValue", -1, NSK_U8, &value, 1);
	NStubListInsert(hAttributes, "AttributeThreshold", -1, NSK_U8, &threshold, 1);
	SetI32(hAttributes, "AttributeCount", NStubListCount(hAttributes, "AttributeId"));
	return N_OK;
}

/* Shared with Tools.cpp: cell features of an image and their comparison (the tattoo engine's templates). */
namespace nbe
{
	NResult ImageFeatures(HNObject hImage, std::vector<uint8_t> &features, int32_t *pQuality, int32_t *pTextured)
	{
		Gray g;
		NResult r = ToGray(hImage, g);
		if (r < 0) return r;
		if (g.width < Grid || g.height < Grid) return NStubErrorParam(N_E_ARGUMENT, "hImage", "The image is smaller than %d x %d", Grid, Grid);
		features = Features(g, Rect{ 0, 0, (int32_t)g.width, (int32_t)g.height }, pQuality, pTextured);
		return N_OK;
	}

	int32_t CompareFeatures(const void *a, size_t aSize, const void *b, size_t bSize) { return Compare(a, aSize, b, bSize); }

	// The 8-bit grayscale pixels of an image, rows without padding.
	NResult GrayPixels(HNObject hImage, std::vector<uint8_t> &pixels, uint32_t *pWidth, uint32_t *pHeight)
	{
		Gray g;
		NResult r = ToGray(hImage, g);
		if (r < 0) return r;
		pixels.resize((size_t)g.width * g.height);
		for (uint32_t y = 0; y < g.height; y++) memcpy(&pixels[(size_t)y * g.width], g.p + y * g.stride, g.width);
		*pWidth = g.width;
		*pHeight = g.height;
		return N_OK;
	}
}
