/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the static checks and peeks of
 * saved records and templates (NFRecord, NLRecord, NFTemplate, NLTemplate, NETemplate,
 * NSTemplate: Check, GetSizeMem, Get<Property>Mem, GetRecordCountMem, IsPalmMem, each with its
 * buffer-handle "N" form). The buffer is read as the object saved there (the NCore stand-in's
 * save format) and the value is the one the object holds.
 */
#include "NCoreStub.h"

#define BIO_API extern "C" NSTUB_EXPORT

namespace
{
	// Loads the object saved in the bytes, which must be a `typeName`; *pSize gets the bytes read.
	NResult Load(const char *typeName, const void *data, size_t size, HNObject *po, size_t *pSize)
	{
		if (!data) return NStubErrorNull("buffer");
		HNObject type = NStubTypeFind(typeName);
		return NStubObjectCreateFromMemory(type ? type : NStubTypeDefine(typeName, NULL), data, size, 0, pSize, po);
	}

	NResult LoadN(const char *typeName, HNObject hBuffer, HNObject *po, size_t *pSize)
	{
		if (!hBuffer) return NStubErrorNull("hBuffer");
		size_t size;
		const void *data = NStubBufferPtr(hBuffer, &size);
		return Load(typeName, data ? data : "", size, po, pSize);
	}

	enum Peek { PeekCheck, PeekSize, PeekCount, PeekProperty };

	NResult Done(HNObject o, Peek what, const char *name, int kind, void *out, size_t outSize, size_t read)
	{
		NResult r = N_OK;
		if (what != PeekCheck && !out) r = NStubErrorNull("value");
		else if (what == PeekSize) *(size_t *)out = read;
		else if (what == PeekCount) *(int32_t *)out = NStubListCount(o, "Record");
		else if (what == PeekProperty) r = NStubGet(o, name, kind, out, outSize);
		NObjectUnref(o);
		return r;
	}

	NResult PeekMem(const char *typeName, const void *data, size_t size, Peek what, const char *name, int kind, void *out, size_t outSize)
	{
		HNObject o = NULL;
		size_t read = 0;
		NResult r = Load(typeName, data, size, &o, &read);
		return r < 0 ? r : Done(o, what, name, kind, out, outSize, read);
	}

	NResult PeekMemN(const char *typeName, HNObject hBuffer, Peek what, const char *name, int kind, void *out, size_t outSize)
	{
		HNObject o = NULL;
		size_t read = 0;
		NResult r = LoadN(typeName, hBuffer, &o, &read);
		return r < 0 ? r : Done(o, what, name, kind, out, outSize, read);
	}
}

#define CHECK_AND_SIZE(T) \
	BIO_API NResult T##CheckN(HNObject hBuffer) { return PeekMemN(#T, hBuffer, PeekCheck, NULL, 0, NULL, 0); } \
	BIO_API NResult T##Check(const void *buffer, size_t size) { return PeekMem(#T, buffer, size, PeekCheck, NULL, 0, NULL, 0); } \
	BIO_API NResult T##GetSizeMemN(HNObject hBuffer, size_t *pValue) { return PeekMemN(#T, hBuffer, PeekSize, NULL, 0, pValue, 0); } \
	BIO_API NResult T##GetSizeMem(const void *buffer, size_t size, size_t *pValue) { return PeekMem(#T, buffer, size, PeekSize, NULL, 0, pValue, 0); }

#define RECORD_COUNT(T) \
	BIO_API NResult T##GetRecordCountMemN(HNObject hBuffer, int32_t *pValue) { return PeekMemN(#T, hBuffer, PeekCount, NULL, 0, pValue, 0); } \
	BIO_API NResult T##GetRecordCountMem(const void *buffer, size_t size, int32_t *pValue) { return PeekMem(#T, buffer, size, PeekCount, NULL, 0, pValue, 0); }

#define PROPERTY(T, Name, Key, CType, Kind) \
	BIO_API NResult T##Get##Name##MemN(HNObject hBuffer, CType *pValue) { return PeekMemN(#T, hBuffer, PeekProperty, Key, Kind, pValue, sizeof(CType)); } \
	BIO_API NResult T##Get##Name##Mem(const void *buffer, size_t size, CType *pValue) { return PeekMem(#T, buffer, size, PeekProperty, Key, Kind, pValue, sizeof(CType)); }

CHECK_AND_SIZE(NFRecord)
PROPERTY(NFRecord, Width, "Width", uint16_t, NSK_U16)
PROPERTY(NFRecord, Height, "Height", uint16_t, NSK_U16)
PROPERTY(NFRecord, HorzResolution, "HorzResolution", uint16_t, NSK_U16)
PROPERTY(NFRecord, VertResolution, "VertResolution", uint16_t, NSK_U16)
PROPERTY(NFRecord, Position, "Position", int32_t, NSK_I32)
PROPERTY(NFRecord, ImpressionType, "ImpressionType", int32_t, NSK_I32)
PROPERTY(NFRecord, PatternClass, "PatternClass", int32_t, NSK_I32)
PROPERTY(NFRecord, Quality, "Quality", uint8_t, NSK_U8)
PROPERTY(NFRecord, G, "G", uint8_t, NSK_U8)
PROPERTY(NFRecord, CbeffProductType, "CbeffProductType", uint16_t, NSK_U16)

CHECK_AND_SIZE(NLRecord)
PROPERTY(NLRecord, Quality, "Quality", uint8_t, NSK_U8)

CHECK_AND_SIZE(NFTemplate)
RECORD_COUNT(NFTemplate)
BIO_API NResult NFTemplateIsPalmMemN(HNObject hBuffer, NBool *pValue) { return PeekMemN("NFTemplate", hBuffer, PeekProperty, "Palm", NSK_BOOL, pValue, sizeof(NBool)); }
BIO_API NResult NFTemplateIsPalmMem(const void *buffer, size_t size, NBool *pValue) { return PeekMem("NFTemplate", buffer, size, PeekProperty, "Palm", NSK_BOOL, pValue, sizeof(NBool)); }

CHECK_AND_SIZE(NLTemplate)
RECORD_COUNT(NLTemplate)
CHECK_AND_SIZE(NETemplate)
RECORD_COUNT(NETemplate)
CHECK_AND_SIZE(NSTemplate)
RECORD_COUNT(NSTemplate)
