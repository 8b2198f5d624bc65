/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the images of the standards
 * records, written from the managed callers in Neurotec.Biometrics/src/Standards: ANSI/NIST
 * image records made from an NImage or from encoded image data (AddType*RecordFrom*) and read back
 * (ToNImage), the face images of FCRecord (FcrFaceImage SetImage/ToNImage) and the iris images of
 * IIRecord, and those records made from a subject's face, finger and iris images (NSubjectTo*Record)
 * or from another IIRecord; the pose, expression, colour space and source type of a face image and
 * the finger segments of a finger view's segmentation.
 * A record keeps its image encoded (Data, ImageData) by the NMedia stand-in, whose exports are
 * looked up in libNMedia.so beside this library: WSQ, JPEG and JPEG 2000 as the compression asks,
 * PNG (lossless) for no compression and the rest.
 */
#include "Standards.h"
#include <cmath>
#include <dlfcn.h>

extern "C" NResult FirFingerViewSegmentTypeOf(HNObject *);

namespace
{
	void *MediaSymbol(const char *name)
	{
		static void *lib = [] {
			Dl_info info;
			std::string path = "libNMedia.so";
			if (dladdr((void *)&MediaSymbol, &info) && info.dli_fname)
			{
				std::string self = info.dli_fname;
				size_t slash = self.rfind('/');
				if (slash != std::string::npos) path = self.substr(0, slash + 1) + path;
			}
			return dlopen(path.c_str(), RTLD_NOW);
		}();
		return lib ? dlsym(lib, name) : NULL;
	}

	template <typename F> F Media(const char *name) { return (F)MediaSymbol(name); }

	NResult NoMedia(const char *name) { return NStubError(N_E_DLL_NOT_FOUND, "The NMedia library (%s) is not available", name); }

	void SizeOf(HNObject hImage, HNObject rec, const char *widthName, const char *heightName, int kind, size_t size)
	{
		typedef NResult (*Getter)(HNObject, uint32_t *);
		Getter w = Media<Getter>("NImageGetWidth"), h = Media<Getter>("NImageGetHeight");
		uint32_t width = 0, height = 0;
		if (w && h && w(hImage, &width) >= 0 && h(hImage, &height) >= 0)
		{
			NStubSet(rec, widthName, kind, &width, size);
			NStubSet(rec, heightName, kind, &height, size);
		}
		// ANSI/NIST records: the image resolution (pixels per metre) or the pixel scales in the record's scale units.
		int32_t number = NStubGetI32(rec, "RecordType");
		if (!number) return;
		typedef NResult (*Resolution)(HNObject, float *);
		Resolution hr = Media<Resolution>("NImageGetHorzResolution"), vr = Media<Resolution>("NImageGetVertResolution");
		float horz = 0, vert = 0;
		if (hr) hr(hImage, &horz);
		if (vr) vr(hImage, &vert);
		double ppiH = horz > 0 ? horz : 500, ppiV = vert > 0 ? vert : ppiH;
		if (number <= 8)
		{
			uint32_t perMetre = (uint32_t)lround(ppiH / 0.0254);
			NStubSet(rec, "ImageResolution", NSK_U32, &perMetre, 4);
			return;
		}
		double unit = NStubGetI32(rec, "ScaleUnits") == 2 ? 2.54 : 1; // pixels per centimetre or per inch
		int32_t scaleH = (int32_t)lround(ppiH / unit), scaleV = (int32_t)lround(ppiV / unit);
		NStubSet(rec, "HorzPixelScale", NSK_I32, &scaleH, 4);
		NStubSet(rec, "VertPixelScale", NSK_I32, &scaleV, 4);
	}

	void SetStr(HNObject h, const char *name, HNString value)
	{
		if (value) NStubSet(h, name, NSK_HSTR, &value, sizeof(value));
	}

	// The image data in the record's property `name` with the size of the image it holds.
	NResult SetImageData(HNObject rec, const char *name, HNObject hBuffer, const char *widthName, const char *heightName, int kind, size_t size)
	{
		HNObject image = NULL;
		NResult r = StdDecodeImage(hBuffer, &image);
		if (r < 0) return r;
		SizeOf(image, rec, widthName, heightName, kind, size);
		NObjectUnref(image);
		return NStubSet(rec, name, NSK_OBJ, &hBuffer, sizeof(hBuffer));
	}

	NResult SetImage(HNObject rec, const char *name, HNObject hImage, int32_t compression, const char *widthName, const char *heightName, int kind, size_t size)
	{
		if (!hImage) return NStubErrorNull("hImage");
		HNObject buffer = NULL;
		NResult r = StdEncodeImage(hImage, compression, &buffer);
		if (r < 0) return r;
		SizeOf(hImage, rec, widthName, heightName, kind, size);
		NStubSet(rec, "CompressionAlgorithm", NSK_I32, &compression, sizeof(compression));
		r = NStubSet(rec, name, NSK_OBJ, &buffer, sizeof(buffer));
		NObjectUnref(buffer);
		return r;
	}

	NResult ToImage(HNObject h, const char *param, const char *name, HNObject *ph)
	{
		NResult r = NStubCheckObject(h, NULL, param);
		if (r < 0) return r;
		if (!ph) return NStubErrorNull("hImage");
		HNObject data = NStubGetObj(h, name);
		if (!data) return NStubError(N_E_INVALID_OPERATION, "The record holds no image");
		return StdDecodeImage(data, ph);
	}

	// An ANSI/NIST image record of type `number` from an NImage (hImage) or from image data (hBuffer).
	NResult AddImageRecord(HNObject hTemplate, int number, HNObject hImage, int32_t compression, HNObject hBuffer, HNObject *ph, int32_t slc = 1)
	{
		if (!hImage && !hBuffer) return NStubErrorNull(hImage ? "hImageBuffer" : "hImage");
		HNObject rec = NULL;
		NResult r = StdANAddRecord(hTemplate, number, &rec);
		if (r < 0) return r;
		if (number >= 10) NStubSet(rec, "ScaleUnits", NSK_I32, &slc, 4);
		r = hImage ? SetImage(rec, "Data", hImage, compression, "HorzLineLength", "VertLineLength", NSK_I32, 4)
			: SetImageData(rec, "Data", hBuffer, "HorzLineLength", "VertLineLength", NSK_I32, 4);
		if (r < 0)
		{
			int32_t last = NStubListCount(hTemplate, "Record") - 1;
			NStubListRemoveAt(hTemplate, "Record", last);
			NObjectUnref(rec);
			return r;
		}
		*ph = rec;
		return N_OK;
	}

	// A new IirIrisImage of the record with its position, kind and image.
	NResult AddIris(HNObject hRecord, int32_t format, int32_t position, int32_t kind, HNObject hImage, HNObject hBuffer, HNObject *ph)
	{
		NResult r = NStubCheckObject(hRecord, NULL, "hRecord");
		if (r < 0) return r;
		if (!ph) return NStubErrorNull("hIrisImage");
		if (!hImage && !hBuffer) return NStubErrorNull("hImage");
		HNObject iris = StdNew(IirIrisImageTypeOf);
		if (!iris) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NStubSet(iris, "Position", NSK_I32, &position, 4);
		NStubSet(iris, "ImageKind", NSK_I32, &kind, 4);
		NStubSet(hRecord, "ImageFormat", NSK_I32, &format, 4);
		r = hImage ? SetImage(iris, "ImageData", hImage, 6, "Width", "Height", NSK_U16, 2) : SetImageData(iris, "ImageData", hBuffer, "Width", "Height", NSK_U16, 2);
		if (r >= 0) r = StdAppend(hRecord, "IrisImage", iris);
		if (r < 0)
		{
			NObjectUnref(iris);
			return r;
		}
		*ph = iris;
		return N_OK;
	}

	NResult NewIIRecord(int32_t standard, uint16_t version, int32_t format, int32_t position, int32_t kind, HNObject hImage, HNObject hBuffer, HNObject *ph)
	{
		if (!ph) return NStubErrorNull("hRecord");
		HNObject rec = StdNew(IIRecordTypeOf), iris = NULL;
		if (!rec) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NStubSet(rec, "Standard", NSK_I32, &standard, 4);
		StdSetVersion(rec, version);
		NResult r = AddIris(rec, format, position, kind, hImage, hBuffer, &iris);
		NObjectUnref(iris);
		if (r < 0)
		{
			NObjectUnref(rec);
			return r;
		}
		*ph = rec;
		return N_OK;
	}
}

void *StdMediaSymbol(const char *name) { return MediaSymbol(name); }

NResult StdEncodeImage(HNObject hImage, int32_t compression, HNObject *phBuffer)
{
	typedef NResult (*FormatGetter)(HNObject *);
	typedef NResult (*Saver)(HNObject, HNObject, HNObject, uint32_t, HNObject *);
	const char *getter = compression == 1 ? "NImageFormatGetWsqEx" : compression == 2 ? "NImageFormatGetJpegEx"
		: compression == 4 || compression == 5 ? "NImageFormatGetJpeg2KEx" : "NImageFormatGetPngEx";
	FormatGetter get = Media<FormatGetter>(getter);
	Saver save = Media<Saver>("NImageSaveToMemoryN");
	if (!get || !save) return NoMedia(getter);
	HNObject format = NULL;
	NResult r = get(&format);
	if (r < 0) return r;
	r = save(hImage, format, NULL, 0, phBuffer);
	NObjectUnref(format);
	return r;
}

NResult StdDecodeImage(HNObject hBuffer, HNObject *phImage)
{
	typedef NResult (*Loader)(HNObject, HNObject, uint32_t, size_t *, HNObject *, HNObject *);
	Loader load = Media<Loader>("NImageCreateFromMemoryN");
	if (!load) return NoMedia("NImageCreateFromMemoryN");
	if (!hBuffer) return NStubErrorNull("hImageBuffer");
	return load(hBuffer, NULL, 0, NULL, NULL, phImage);
}

// ---- ANSI/NIST image records ----

BIO_API NResult ANTemplateAddType3RecordFromNImage(HNObject h, NBool, int32_t ca, HNObject hImage, HNObject *ph) { return AddImageRecord(h, 3, hImage, ca, NULL, ph); }
BIO_API NResult ANTemplateAddType4RecordFromNImage(HNObject h, NBool, int32_t ca, HNObject hImage, HNObject *ph) { return AddImageRecord(h, 4, hImage, ca, NULL, ph); }
BIO_API NResult ANTemplateAddType5RecordFromNImage(HNObject h, NBool, int32_t, HNObject hImage, HNObject *ph) { return AddImageRecord(h, 5, hImage, 6, NULL, ph); }
BIO_API NResult ANTemplateAddType6RecordFromNImage(HNObject h, NBool, int32_t, HNObject hImage, HNObject *ph) { return AddImageRecord(h, 6, hImage, 6, NULL, ph); }
BIO_API NResult ANTemplateAddType3RecordFromImageDataN(HNObject h, NBool, HNObject hBuffer, HNObject *ph) { return AddImageRecord(h, 3, NULL, 0, hBuffer, ph); }
BIO_API NResult ANTemplateAddType4RecordFromImageDataN(HNObject h, NBool, HNObject hBuffer, HNObject *ph) { return AddImageRecord(h, 4, NULL, 0, hBuffer, ph); }

BIO_API NResult ANTemplateAddType8RecordFromNImage(HNObject h, int32_t st, int32_t srt, NBool, HNObject hImage, HNObject *ph)
{
	NResult r = AddImageRecord(h, 8, hImage, 6, NULL, ph);
	if (r >= 0)
	{
		NStubSet(*ph, "SignatureType", NSK_I32, &st, 4);
		NStubSet(*ph, "SignatureRepresentationType", NSK_I32, &srt, 4);
	}
	return r;
}

BIO_API NResult ANTemplateAddType10RecordFromNImageN(HNObject h, int32_t imt, HNString hSrc, int32_t slc, int32_t cga, HNObject hImage, uint32_t, HNObject *ph)
{
	NResult r = AddImageRecord(h, 10, hImage, cga, NULL, ph, slc);
	if (r >= 0)
	{
		NStubSet(*ph, "ImageType", NSK_I32, &imt, 4);
		SetStr(*ph, "SourceAgency", hSrc);
	}
	return r;
}

BIO_API NResult ANTemplateAddType10RecordFromImageDataN(HNObject h, int32_t imt, HNString hSrc, HNObject hBuffer, uint32_t, HNObject *ph)
{
	NResult r = AddImageRecord(h, 10, NULL, 0, hBuffer, ph);
	if (r >= 0)
	{
		NStubSet(*ph, "ImageType", NSK_I32, &imt, 4);
		SetStr(*ph, "SourceAgency", hSrc);
	}
	return r;
}

// Types 13-17 and 20: source agency, scale units and compression.
static NResult AddSourced(HNObject h, int number, HNString hSrc, int32_t slc, int32_t cga, HNObject hImage, HNObject hBuffer, HNObject *ph)
{
	NResult r = AddImageRecord(h, number, hImage, cga, hBuffer, ph, hImage ? slc : 1);
	if (r >= 0) SetStr(*ph, "SourceAgency", hSrc);
	return r;
}

BIO_API NResult ANTemplateAddType13RecordFromNImageN(HNObject h, int32_t imp, HNString hSrc, int32_t slc, int32_t cga, HNObject hImage, HNObject *ph)
{
	NResult r = AddSourced(h, 13, hSrc, slc, cga, hImage, NULL, ph);
	if (r >= 0) NStubSet(*ph, "ImpressionType", NSK_I32, &imp, 4);
	return r;
}
BIO_API NResult ANTemplateAddType13RecordFromImageDataN(HNObject h, int32_t imp, HNString hSrc, HNObject hBuffer, HNObject *ph)
{
	NResult r = AddSourced(h, 13, hSrc, 0, 0, NULL, hBuffer, ph);
	if (r >= 0) NStubSet(*ph, "ImpressionType", NSK_I32, &imp, 4);
	return r;
}

#define SOURCED(N) \
	BIO_API NResult ANTemplateAddType##N##RecordFromNImageN(HNObject h, HNString hSrc, int32_t slc, int32_t cga, HNObject hImage, HNObject *ph) { return AddSourced(h, N, hSrc, slc, cga, hImage, NULL, ph); } \
	BIO_API NResult ANTemplateAddType##N##RecordFromImageDataN(HNObject h, HNString hSrc, HNObject hBuffer, HNObject *ph) { return AddSourced(h, N, hSrc, 0, 0, NULL, hBuffer, ph); }
SOURCED(14) SOURCED(15) SOURCED(17) SOURCED(20)

BIO_API NResult ANTemplateAddType16RecordFromNImageN(HNObject h, HNString hUdi, HNString hSrc, int32_t slc, int32_t cga, HNObject hImage, HNObject *ph)
{
	NResult r = AddSourced(h, 16, hSrc, slc, cga, hImage, NULL, ph);
	if (r >= 0) SetStr(*ph, "UserDefinedImage", hUdi);
	return r;
}
BIO_API NResult ANTemplateAddType16RecordFromImageDataN(HNObject h, HNString hUdi, HNString hSrc, HNObject hBuffer, HNObject *ph)
{
	NResult r = AddSourced(h, 16, hSrc, 0, 0, NULL, hBuffer, ph);
	if (r >= 0) SetStr(*ph, "UserDefinedImage", hUdi);
	return r;
}

BIO_API NResult ANImageAsciiBinaryRecordToNImage(HNObject h, uint32_t, HNObject *ph) { return ToImage(h, "hRecord", "Data", ph); }
BIO_API NResult ANImageBinaryRecordToNImage(HNObject h, uint32_t, HNObject *ph) { return ToImage(h, "hRecord", "Data", ph); }

// ---- BDIF face, finger and iris images ----

BIO_API NResult FcrFaceImageSetImage(HNObject h, uint32_t, HNObject hImage)
{
	NResult r = NStubCheckObject(h, NULL, "hFaceImage");
	return r < 0 ? r : SetImage(h, "ImageData", hImage, 6, "WidthEx", "HeightEx", NSK_U16, 2);
}
BIO_API NResult FcrFaceImageToNImage(HNObject h, uint32_t, HNObject *ph) { return ToImage(h, "hFaceImage", "ImageData", ph); }
BIO_API NResult FirFingerViewToNImage(HNObject h, uint32_t, HNObject *ph) { return ToImage(h, "hFingerView", "ImageData", ph); }

BIO_API NResult IIRecordAddIrisImageFromNImage(HNObject h, int32_t format, int32_t position, HNObject hImage, HNObject *ph) { return AddIris(h, format, position, 0, hImage, NULL, ph); }
BIO_API NResult IIRecordAddIrisImageFromNImageEx(HNObject h, int32_t format, int32_t position, int32_t kind, HNObject hImage, HNObject *ph) { return AddIris(h, format, position, kind, hImage, NULL, ph); }
BIO_API NResult IIRecordAddIrisImageFromImageDataN(HNObject h, int32_t position, HNObject hBuffer, HNObject *ph) { return AddIris(h, 0, position, 0, NULL, hBuffer, ph); }
BIO_API NResult IIRecordAddIrisImageFromImageDataExN(HNObject h, int32_t position, int32_t kind, HNObject hBuffer, HNObject *ph) { return AddIris(h, 0, position, kind, NULL, hBuffer, ph); }

BIO_API NResult IIRecordCreateFromNImage(HNObject hImage, int32_t format, int32_t position, int32_t kind, uint32_t, int32_t standard, uint16_t version, HNObject *ph)
{
	return NewIIRecord(standard, version, format, position, kind, hImage, NULL, ph);
}
BIO_API NResult IIRecordCreateFromNImageEx(HNObject hImage, int32_t format, int32_t position, uint32_t, int32_t standard, uint16_t version, HNObject *ph)
{
	return NewIIRecord(standard, version, format, position, 0, hImage, NULL, ph);
}
BIO_API NResult IIRecordCreateFromImageDataN(int32_t standard, uint16_t version, int32_t position, HNObject hBuffer, HNObject *ph)
{
	return NewIIRecord(standard, version, 0, position, 0, NULL, hBuffer, ph);
}
BIO_API NResult IIRecordCreateFromImageDataExN(int32_t standard, uint16_t version, int32_t position, int32_t kind, HNObject hBuffer, HNObject *ph)
{
	return NewIIRecord(standard, version, 0, position, kind, NULL, hBuffer, ph);
}

// An IIRecord of another standard or version with the source's iris images (only the first with FlagProcessIrisFirstIrisImageOnly).
BIO_API NResult IIRecordCreateFromIIRecordEx(HNObject hSrc, uint32_t flags, int32_t standard, uint16_t version, HNObject *ph)
{
	NResult r = NStubCheckObject(hSrc, NULL, "hSrcRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hRecord");
	bool known = standard == StdBdifIso ? version == 0x0100 || version == 0x0200 || version == 0x0315 : standard == StdBdifAnsi && version == 0x0100;
	if (!known) return NStubErrorParam(N_E_ARGUMENT, "version", "IIRecord version %d.%d is not one of standard %d", version >> 8, version & 0xFF, standard);
	HNObject o = NULL;
	r = NStubObjectClone(hSrc, &o);
	if (r < 0) return r;
	NStubSet(o, "Standard", NSK_I32, &standard, 4);
	StdSetVersion(o, version);
	int32_t count = NStubListCount(o, "IrisImage");
	if ((flags & 0x1000) && count > 1) NStubListRemoveRange(o, "IrisImage", 1, count - 1);
	StdFixOwners(o);
	*ph = o;
	return N_OK;
}

// ---- FcrFaceImage: pose angles, expression, colour space and source type ----
// Pose angles are kept as the standard's bytes (0 unspecified): an angle is 1 + its 2-degree steps in [0, 360), read back
// as -178 to 180 degrees; an uncertainty is 1 + its degrees (0 to 180).

namespace
{
	const char *const poseNames[] = { "PoseAngleYaw", "PoseAnglePitch", "PoseAngleRoll" };
	const char *const uncertaintyNames[] = { "PoseAngleUncertaintyYaw", "PoseAngleUncertaintyPitch", "PoseAngleUncertaintyRoll" };

	NResult GetPose(HNObject h, const char *const *names, uint8_t *pYaw, uint8_t *pPitch, uint8_t *pRoll)
	{
		NResult r = NStubCheckObject(h, NULL, "hFaceImage");
		if (r < 0) return r;
		if (!pYaw || !pPitch || !pRoll) return NStubErrorNull(!pYaw ? "yaw" : !pPitch ? "pitch" : "roll");
		*pYaw = (uint8_t)NStubGetI32(h, names[0]);
		*pPitch = (uint8_t)NStubGetI32(h, names[1]);
		*pRoll = (uint8_t)NStubGetI32(h, names[2]);
		return N_OK;
	}

	NResult SetPose(HNObject h, const char *const *names, const uint8_t *values)
	{
		NResult r = NStubCheckObject(h, NULL, "hFaceImage");
		if (r < 0) return r;
		for (int i = 0; i < 3; i++)
			if (values[i] > 181) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, names[i], "%s %d is not 0 to 181", names[i], values[i]);
		for (int i = 0; i < 3; i++) NStubSet(h, names[i], NSK_U8, &values[i], 1);
		return N_OK;
	}

	NResult GetDegrees(HNObject h, const char *name, bool uncertainty, int16_t *pValue, NBool *pHasValue)
	{
		NResult r = NStubCheckObject(h, NULL, "hFaceImage");
		if (r < 0) return r;
		if (!pValue || !pHasValue) return NStubErrorNull(pValue ? "hasValue" : "value");
		int raw = NStubGetI32(h, name);
		*pHasValue = raw >= 1 && raw <= 181;
		*pValue = (int16_t)(!*pHasValue ? 0 : uncertainty ? raw - 1 : raw <= 91 ? (raw - 1) * 2 : (raw - 181) * 2);
		return N_OK;
	}

	// No value: both unspecified.
	NResult SetDegrees(HNObject h, int axis, const int16_t *pValue, const int16_t *pUncertainty)
	{
		NResult r = NStubCheckObject(h, NULL, "hFaceImage");
		if (r < 0) return r;
		if (pValue && (*pValue < -180 || *pValue > 180)) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Angle %d is not -180 to 180 degrees", *pValue);
		if (pUncertainty && (*pUncertainty < 0 || *pUncertainty > 180 || !pValue))
			return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "valueUncertainty", "An uncertainty is 0 to 180 degrees of a given angle");
		uint8_t angle = pValue ? (uint8_t)(lround(((*pValue % 360) + 360) % 360 / 2.0) % 180 + 1) : 0, uncertainty = pUncertainty ? (uint8_t)(*pUncertainty + 1) : 0;
		NStubSet(h, poseNames[axis], NSK_U8, &angle, 1);
		return NStubSet(h, uncertaintyNames[axis], NSK_U8, &uncertainty, 1);
	}

	// A value and the vendor's own value beside it, which only the Vendor value may carry.
	NResult SetWithVendor(HNObject h, const char *name, int32_t value, bool isVendor, int32_t vendorValue)
	{
		NResult r = NStubCheckObject(h, NULL, "hFaceImage");
		if (r < 0) return r;
		if (vendorValue && !isVendor) return NStubErrorParam(N_E_ARGUMENT, "vendorValue", "Vendor %s %d needs the %s Vendor", name, vendorValue, name);
		NStubSet(h, name, NSK_I32, &value, 4);
		return NStubSet(h, (std::string("Vendor") + name).c_str(), NSK_I32, &vendorValue, 4);
	}
}

BIO_API NResult FcrFaceImageGetPoseAngle(HNObject h, uint8_t *y, uint8_t *p, uint8_t *r) { return GetPose(h, poseNames, y, p, r); }
BIO_API NResult FcrFaceImageGetPoseAngleUncertainty(HNObject h, uint8_t *y, uint8_t *p, uint8_t *r) { return GetPose(h, uncertaintyNames, y, p, r); }
BIO_API NResult FcrFaceImageSetPoseAngle(HNObject h, uint8_t y, uint8_t p, uint8_t r) { uint8_t v[] = { y, p, r }; return SetPose(h, poseNames, v); }
BIO_API NResult FcrFaceImageSetPoseAngleUncertainty(HNObject h, uint8_t y, uint8_t p, uint8_t r) { uint8_t v[] = { y, p, r }; return SetPose(h, uncertaintyNames, v); }
BIO_API NResult FcrFaceImageGetPoseAngleYawDegrees(HNObject h, int16_t *v, NBool *has) { return GetDegrees(h, poseNames[0], false, v, has); }
BIO_API NResult FcrFaceImageGetPoseAnglePitchDegrees(HNObject h, int16_t *v, NBool *has) { return GetDegrees(h, poseNames[1], false, v, has); }
BIO_API NResult FcrFaceImageGetPoseAngleRollDegrees(HNObject h, int16_t *v, NBool *has) { return GetDegrees(h, poseNames[2], false, v, has); }
BIO_API NResult FcrFaceImageGetPoseAngleUncertaintyYawDegrees(HNObject h, int16_t *v, NBool *has) { return GetDegrees(h, uncertaintyNames[0], true, v, has); }
BIO_API NResult FcrFaceImageGetPoseAngleUncertaintyPitchDegrees(HNObject h, int16_t *v, NBool *has) { return GetDegrees(h, uncertaintyNames[1], true, v, has); }
BIO_API NResult FcrFaceImageGetPoseAngleUncertaintyRollDegrees(HNObject h, int16_t *v, NBool *has) { return GetDegrees(h, uncertaintyNames[2], true, v, has); }
BIO_API NResult FcrFaceImageSetPoseAngleYawDegrees(HNObject h, const int16_t *v, const int16_t *u) { return SetDegrees(h, 0, v, u); }
BIO_API NResult FcrFaceImageSetPoseAnglePitchDegrees(HNObject h, const int16_t *v, const int16_t *u) { return SetDegrees(h, 1, v, u); }
BIO_API NResult FcrFaceImageSetPoseAngleRollDegrees(HNObject h, const int16_t *v, const int16_t *u) { return SetDegrees(h, 2, v, u); }

BIO_API NResult FcrFaceImageSetExpressionEx(HNObject h, int32_t value, int32_t bitMask, uint16_t vendorValue)
{
	NResult r = SetWithVendor(h, "Expression", value, value == 0x8000 || (bitMask & 0x8000), vendorValue);
	return r < 0 ? r : NStubSet(h, "ExpressionBitMask", NSK_I32, &bitMask, 4);
}
BIO_API NResult FcrFaceImageSetImageColorSpace(HNObject h, int32_t value, uint8_t vendorValue) { return SetWithVendor(h, "ImageColorSpace", value, value == 128, vendorValue); }
BIO_API NResult FcrFaceImageSetSourceType(HNObject h, int32_t value, uint8_t vendorValue) { return SetWithVendor(h, "SourceType", value, value == 128, vendorValue); }

// ---- FirFingerViewSegmentation: a new finger segment appended or inserted ----

static NResult NewFingerSegment(HNObject h, bool append, int32_t index, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hSegmentation");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hValue");
	int32_t count = NStubListCount(h, "FingerSegment");
	if (!append && (index < 0 || index > count)) return NStubErrorIndex("index", index, count);
	HNObject o = StdNew(FirFingerViewSegmentTypeOf);
	if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	r = NStubListInsert(h, "FingerSegment", append ? -1 : index, NSK_OBJ, &o, sizeof(o));
	if (r < 0)
	{
		NObjectUnref(o);
		return r;
	}
	NStubObjectSetOwner(o, h);
	*ph = o;
	return N_OK;
}

BIO_API NResult FirFingerViewSegmentationAddFingerSegmentEx(HNObject h, HNObject *ph) { return NewFingerSegment(h, true, 0, ph); }
BIO_API NResult FirFingerViewSegmentationInsertFingerSegmentEx(HNObject h, int32_t index, HNObject *ph) { return NewFingerSegment(h, false, index, ph); }

// ---- BDIF image records of a subject: one face image, finger view or iris image a sample image ----

static NResult SubjectRecord(HNObject hSubject, const char *samples, StdTypeOfProc recordType, int32_t standard, uint16_t version, HNObject *ph)
{
	NResult r = NStubCheckObject(hSubject, NULL, "hSubject");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hValue");
	std::vector<HNObject> items = StdItems(hSubject, samples);
	HNObject rec = StdNew(recordType);
	if (!rec) r = NStubError(N_E_OUT_OF_MEMORY, NULL);
	else
	{
		NStubSet(rec, "Standard", NSK_I32, &standard, 4);
		StdSetVersion(rec, version);
	}
	int32_t images = 0;
	for (size_t i = 0; i < items.size() && r >= 0; i++)
	{
		HNObject image = NStubGetObj(items[i], "Image"), item = NULL;
		if (!image) continue;
		images++;
		if (recordType == IIRecordTypeOf) r = AddIris(rec, 0, 0, 0, image, NULL, &item);
		else if (!(item = StdNew(recordType == FCRecordTypeOf ? FcrFaceImageTypeOf : FirFingerViewTypeOf))) r = NStubError(N_E_OUT_OF_MEMORY, NULL);
		else
		{
			NStubSet(item, "Standard", NSK_I32, &standard, 4);
			StdSetVersion(item, version);
			r = recordType == FCRecordTypeOf ? SetImage(item, "ImageData", image, 6, "WidthEx", "HeightEx", NSK_U16, 2)
				: SetImage(item, "ImageData", image, 6, "HorzLineLength", "VertLineLength", NSK_U16, 2);
			if (r >= 0) r = StdAppend(rec, recordType == FCRecordTypeOf ? "FaceImage" : "FingerView", item);
		}
		NObjectUnref(item);
	}
	StdRelease(items);
	if (r >= 0 && !images) r = NStubError(N_E_INVALID_OPERATION, "The subject has no %s image", samples);
	if (r < 0) NObjectUnref(rec);
	else *ph = rec;
	return r;
}

BIO_API NResult NSubjectToFCRecord(HNObject h, int32_t standard, uint16_t version, HNObject *ph) { return SubjectRecord(h, "Face", FCRecordTypeOf, standard, version, ph); }
BIO_API NResult NSubjectToFIRecord(HNObject h, int32_t standard, uint16_t version, HNObject *ph) { return SubjectRecord(h, "Finger", FIRecordTypeOf, standard, version, ph); }
BIO_API NResult NSubjectToIIRecord(HNObject h, int32_t standard, uint16_t version, HNObject *ph) { return SubjectRecord(h, "Iris", IIRecordTypeOf, standard, version, ph); }

// The image data of records and face images under the names the image functions above use (the generic exports
// would keep them under "DataN" and "ImageDataN").
static NResult GetData(HNObject h, const char *param, const char *name, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, param);
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hValue");
	return NStubGet(h, name, NSK_OBJ, ph, sizeof(HNObject));
}

static NResult SetData(HNObject h, const char *param, const char *name, HNObject hValue)
{
	NResult r = NStubCheckObject(h, NULL, param);
	if (r < 0) return r;
	return hValue ? NStubSet(h, name, NSK_OBJ, &hValue, sizeof(hValue)) : NStubRemove(h, name);
}

BIO_API NResult ANRecordGetDataN(HNObject h, HNObject *ph) { return GetData(h, "hRecord", "Data", ph); }
BIO_API NResult ANRecordSetDataN(HNObject h, HNObject hValue) { return SetData(h, "hRecord", "Data", hValue); }
BIO_API NResult FcrFaceImageGetImageDataN(HNObject h, HNObject *ph) { return GetData(h, "hFaceImage", "ImageData", ph); }
BIO_API NResult FcrFaceImageSetImageDataN(HNObject h, HNObject hValue) { return SetData(h, "hFaceImage", "ImageData", hValue); }
