/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): ANSI/NIST-ITL transactions
 * (ANTemplate, ANRecord, ANField, ANSubField, the ANType*Record factories) written from the
 * managed callers in Neurotec.Biometrics/src/Standards. A template holds its records in the
 * list "Record", a Type-1 record first; a record holds its fields in "Field", a field its
 * subfields in "SubField". Which record types a transaction may hold follows the version of the
 * standard that introduced or retired them. Save and load use the NCore save format (not the
 * traditional .an2 layout). Also the shared helpers of Standards.h and the conversions between
 * Type-9 records and NFRecord/FMRecord/NTemplate, the named items of fields and subfields, the
 * standard character sets of Type-1 records, Type-14 alternate segments, Type-20/21 segment
 * vertices and file formats and the audio of Type-11 records.
 */
#include "Standards.h"
#include <cmath>
#include <cstdio>
#include <cstring>
#include <strings.h>

// ---- shared helpers (Standards.h) ----

HNObject StdNew(StdTypeOfProc typeOf)
{
	HNObject type = NULL;
	if (typeOf(&type) < 0 || !type) return NULL;
	return NStubObjectCreate(type);
}

std::vector<HNObject> StdItems(HNObject h, const char *name)
{
	std::vector<HNObject> out;
	int32_t n = h ? NStubListCount(h, name) : 0;
	for (int32_t i = 0; i < n; i++)
	{
		HNObject o = NULL;
		if (NStubListGet(h, name, i, NSK_OBJ, &o, sizeof(o)) >= 0 && o) out.push_back(o);
	}
	return out;
}

void StdRelease(std::vector<HNObject> &items)
{
	for (HNObject o : items) NObjectUnref(o);
	items.clear();
}

NResult StdAppend(HNObject owner, const char *name, HNObject item)
{
	NResult r = NStubListInsert(owner, name, -1, NSK_OBJ, &item, sizeof(item));
	if (r >= 0) NStubObjectSetOwner(item, owner);
	return r;
}

void StdSetVersion(HNObject h, uint16_t version) { NStubSet(h, "Version", NSK_BLOB, &version, sizeof(version)); }

uint16_t StdGetVersion(HNObject h)
{
	uint16_t v = 0;
	NStubGet(h, "Version", NSK_BLOB, &v, sizeof(v));
	return v;
}

NResult StdSaveToBuffer(HNObject h, HNObject *phBuffer)
{
	void *data;
	size_t size;
	NResult r = NStubObjectSave(h, &data, &size);
	if (r < 0) return r;
	*phBuffer = NStubBufferCreate(data, size);
	NFree(data);
	return *phBuffer ? N_OK : NStubError(N_E_OUT_OF_MEMORY, NULL);
}

void StdFixOwners(HNObject h)
{
	static const char *lists[] = { "Record", "Field", "SubField", "FingerView", "FaceImage", "IrisImage" };
	for (const char *name : lists)
	{
		std::vector<HNObject> items = StdItems(h, name);
		for (HNObject o : items)
		{
			NStubObjectSetOwner(o, h);
			StdFixOwners(o);
		}
		StdRelease(items);
	}
}

NResult StdLoad(StdTypeOfProc typeOf, const void *data, size_t size, size_t *pRead, HNObject *ph)
{
	if (!ph) return NStubErrorNull("phObject");
	if (!data) return NStubErrorNull("buffer");
	HNObject type = NULL;
	typeOf(&type);
	NResult r = NStubObjectCreateFromMemory(type, data, size, 0, pRead, ph);
	if (r >= 0) StdFixOwners(*ph);
	return r;
}

NResult StdReadFile(const char *fileName, std::string &data)
{
	FILE *f = fopen(fileName, "rb");
	if (!f) return NStubError(N_E_FILE_NOT_FOUND, "Could not find file '%s'", fileName);
	char chunk[65536];
	size_t got;
	while ((got = fread(chunk, 1, sizeof(chunk), f)) > 0) data.append(chunk, got);
	fclose(f);
	return N_OK;
}

NResult StdReadStream(HNObject hStream, std::string &data)
{
	if (!hStream) return NStubErrorNull("hStream");
	char chunk[4096];
	size_t got = 0;
	do
	{
		NResult r = NStubStreamRead(hStream, chunk, sizeof(chunk), &got);
		if (r < 0) return r;
		data.append(chunk, got);
	} while (got > 0);
	return N_OK;
}

HNObject StdNewNTemplate(const std::vector<HNObject> &nfRecords)
{
	HNObject t = StdNew(NTemplateTypeOf), fingers = NULL;
	for (size_t i = 0; t && i < nfRecords.size(); i++)
	{
		if (!fingers && !(fingers = StdNew(NFTemplateTypeOf))) break;
		StdAppend(fingers, "Record", nfRecords[i]);
	}
	if (fingers)
	{
		NStubSet(t, "Fingers", NSK_OBJ, &fingers, sizeof(fingers));
		NStubObjectSetOwner(fingers, t);
		NObjectUnref(fingers);
	}
	return t;
}

std::vector<HNObject> StdTemplateFingers(HNObject hNTemplate)
{
	std::vector<HNObject> out;
	HNObject fingers = hNTemplate ? NStubGetObj(hNTemplate, "Fingers") : NULL;
	return fingers ? StdItems(fingers, "Record") : out;
}

namespace
{
	const uint16_t V20 = 0x0200, V21 = 0x0201, V30 = 0x0300, V40 = 0x0400, V50 = 0x0500, V51 = 0x0501, V52 = 0x0502;
	const uint16_t Versions[] = { V20, V21, V30, V40, V50, V51, V52 };

	// The record types and the versions that hold them (first version, last version).
	struct Kind
	{
		int number;
		StdTypeOfProc typeOf;
		uint16_t first, last;
	};
	const Kind Kinds[] = {
		{ 1, ANType1RecordTypeOf, V20, V52 }, { 2, ANType2RecordTypeOf, V20, V52 }, { 3, ANType3RecordTypeOf, V20, V40 },
		{ 4, ANType4RecordTypeOf, V20, V52 }, { 5, ANType5RecordTypeOf, V20, V40 }, { 6, ANType6RecordTypeOf, V20, V40 },
		{ 7, ANType7RecordTypeOf, V20, V52 }, { 8, ANType8RecordTypeOf, V20, V52 }, { 9, ANType9RecordTypeOf, V20, V52 },
		{ 10, ANType10RecordTypeOf, V21, V52 }, { 11, ANType11RecordTypeOf, V51, V52 }, { 13, ANType13RecordTypeOf, V30, V52 },
		{ 14, ANType14RecordTypeOf, V30, V52 }, { 15, ANType15RecordTypeOf, V30, V52 }, { 16, ANType16RecordTypeOf, V30, V52 },
		{ 17, ANType17RecordTypeOf, V40, V52 }, { 20, ANType20RecordTypeOf, V50, V52 }, { 21, ANType21RecordTypeOf, V50, V52 },
		{ 99, ANType99RecordTypeOf, V40, V52 } };

	bool IsVersion(uint16_t v)
	{
		for (uint16_t k : Versions)
			if (k == v) return true;
		return false;
	}

	NResult CheckVersion(uint16_t version)
	{
		return IsVersion(version) ? N_OK : NStubErrorParam(N_E_ARGUMENT, "version", "ANSI/NIST-ITL version %d.%d is not supported", version >> 8, version & 0xFF);
	}

	const Kind *KindOf(int number)
	{
		for (const Kind &k : Kinds)
			if (k.number == number) return &k;
		return NULL;
	}

	std::string Str(HNString h)
	{
		const char *s = NStubStringUtf8(h, NULL);
		return s ? s : "";
	}

	// A new record of type `number` appended to the template (the Type-1 record only first).
	NResult AddRecord(HNObject hTemplate, int number, HNObject *phRecord)
	{
		NResult r = NStubCheckObject(hTemplate, NULL, "hTemplate");
		if (r < 0) return r;
		if (!phRecord) return NStubErrorNull("hRecord");
		const Kind *k = KindOf(number);
		uint16_t v = StdGetVersion(hTemplate);
		if (!k || v < k->first || v > k->last)
			return NStubError(N_E_INVALID_OPERATION, "A Type-%d record is not allowed in an ANSI/NIST-ITL %d.%d transaction", number, v >> 8, v & 0xFF);
		int32_t count = NStubListCount(hTemplate, "Record");
		if ((number == 1) != (count == 0))
			return NStubError(N_E_INVALID_OPERATION, number == 1 ? "The transaction already has its Type-1 record" : "The transaction has no Type-1 record");
		HNObject o = StdNew(k->typeOf);
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NStubSet(o, "RecordType", NSK_I32, &number, sizeof(number));
		int32_t idc = number == 1 ? 0 : count;
		NStubSet(o, "Idc", NSK_I32, &idc, sizeof(idc));
		NBool validated = 1; // built by the library, so valid
		NStubSet(o, "Validated", NSK_BOOL, &validated, sizeof(validated));
		StdSetVersion(o, v);
		r = StdAppend(hTemplate, "Record", o);
		if (r < 0)
		{
			NObjectUnref(o);
			return r;
		}
		*phRecord = o;
		return N_OK;
	}

	void SetStr(HNObject h, const char *name, HNString value)
	{
		if (value) NStubSet(h, name, NSK_HSTR, &value, sizeof(value));
	}

	NResult NewTemplate(uint16_t version, HNString tot, HNString dai, HNString ori, HNString tcn, uint32_t flags, HNObject *ph)
	{
		if (!ph) return NStubErrorNull("hTemplate");
		NResult r = CheckVersion(version);
		if (r < 0) return r;
		HNObject o = StdNew(ANTemplateTypeOf), type1 = NULL;
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		StdSetVersion(o, version);
		NStubSet(o, "Flags", NSK_U32, &flags, sizeof(flags));
		NBool validated = 1;
		NStubSet(o, "Validated", NSK_BOOL, &validated, sizeof(validated));
		r = AddRecord(o, 1, &type1);
		if (r < 0)
		{
			NObjectUnref(o);
			return r;
		}
		SetStr(type1, "TransactionType", tot);
		SetStr(type1, "DestinationAgency", dai);
		SetStr(type1, "OriginatingAgency", ori);
		SetStr(type1, "TransactionControl", tcn);
		NObjectUnref(type1);
		*ph = o;
		return N_OK;
	}

	// A Type-9 record in the standard format from an NFRecord: positions in 0.01 mm (2540 an inch) at the record's
	// resolution (pixels per inch), Y counted from the bottom row (as ANView draws it), theta in radians.
	NResult AddType9FromNF(HNObject hTemplate, NBool fmtStd, HNObject hNF, HNObject *phRecord)
	{
		NResult r = NStubCheckObject(hNF, NULL, "hNFRecord");
		if (r < 0) return r;
		HNObject rec = NULL;
		r = AddRecord(hTemplate, 9, &rec);
		if (r < 0) return r;
		NBool std = fmtStd ? 1 : 0;
		NStubSet(rec, "MinutiaeFormat", NSK_BOOL, &std, sizeof(std));
		static const char *copied[] = { "Position", "ImpressionType", "PatternClass", "Quality" };
		for (const char *name : copied)
		{
			int32_t v = NStubGetI32(hNF, name);
			NStubSet(rec, name, NSK_I32, &v, sizeof(v));
		}
		static const char *sizes[] = { "Width", "Height", "HorzResolution", "VertResolution" };
		for (const char *name : sizes)
		{
			uint16_t v = (uint16_t)NStubGetI32(hNF, name);
			NStubSet(rec, name, NSK_U16, &v, sizeof(v));
		}
		if (std)
		{
			double hr = NStubGetI32(hNF, "HorzResolution"), vr = NStubGetI32(hNF, "VertResolution");
			auto ux = [&](uint16_t x) { return (uint32_t)lround(x * 2540.0 / (hr > 0 ? hr : 500)); };
			double height = NStubGetI32(hNF, "Height") * 2540.0 / (vr > 0 ? vr : 500);
			auto uy = [&](uint16_t y) { return (uint32_t)lround(height - 1 - y * 2540.0 / (vr > 0 ? vr : 500)); };
			for (const StdNFMinutia &m : StdStructs<StdNFMinutia>(hNF, "Minutia"))
				StdAddStruct(rec, "Minutia", StdANFPMinutia{ ux(m.x), uy(m.y), m.rawAngle * 2 * M_PI / 256.0, m.type });
			for (const StdNFCore &c : StdStructs<StdNFCore>(hNF, "Core")) StdAddStruct(rec, "Core", StdANFPoint{ ux(c.x), uy(c.y) });
			for (const StdNFDelta &d : StdStructs<StdNFDelta>(hNF, "Delta")) StdAddStruct(rec, "Delta", StdANFPoint{ ux(d.x), uy(d.y) });
		}
		else
		{
			// Not the standard format: the minutiae travel as an ISO finger minutiae record.
			std::vector<HNObject> one(1, hNF);
			HNObject fm = StdNewFMRecord(StdBdifIso, 0x0200, one), buffer = NULL;
			if (fm && StdSaveToBuffer(fm, &buffer) >= 0)
			{
				NStubSet(rec, "FMRecordBuffer", NSK_OBJ, &buffer, sizeof(buffer));
				NObjectUnref(buffer);
			}
			NObjectUnref(fm);
		}
		*phRecord = rec;
		return N_OK;
	}

	// The NFRecord of a Type-9 record (its standard minutiae, or those of its FMRecordBuffer).
	HNObject Type9ToNF(HNObject rec)
	{
		uint16_t w = (uint16_t)NStubGetI32(rec, "Width"), h = (uint16_t)NStubGetI32(rec, "Height");
		uint16_t hr = (uint16_t)NStubGetI32(rec, "HorzResolution"), vr = (uint16_t)NStubGetI32(rec, "VertResolution");
		HNObject nf = StdNewNFRecord(w, h, hr ? hr : 500, vr ? vr : 500);
		if (!nf) return NULL;
		static const char *copied[] = { "Position", "ImpressionType", "PatternClass", "Quality" };
		for (const char *name : copied)
		{
			int32_t v = NStubGetI32(rec, name);
			NStubSet(nf, name, name[0] == 'Q' ? NSK_U8 : NSK_I32, &v, name[0] == 'Q' ? 1 : sizeof(v));
		}
		HNObject buffer = NStubGetObj(rec, "FMRecordBuffer");
		if (!NStubGetI32(rec, "MinutiaeFormat") && buffer)
		{
			size_t size;
			const void *data = NStubBufferPtr(buffer, &size);
			HNObject fm = NULL;
			if (StdLoad(FMRecordTypeOf, data, size, NULL, &fm) >= 0)
			{
				std::vector<HNObject> views = StdItems(fm, "FingerView");
				if (!views.empty()) StdFmrToNF(views[0], NStubGetI32(fm, "Standard"), nf);
				StdRelease(views);
				NObjectUnref(fm);
			}
			return nf;
		}
		auto px = [&](uint32_t x) { return (uint16_t)lround(x * (hr ? hr : 500) / 2540.0); };
		double height = h * 2540.0 / (vr ? vr : 500);
		auto py = [&](uint32_t y) { return (uint16_t)lround((height - 1 - y) * (vr ? vr : 500) / 2540.0); };
		for (const StdANFPMinutia &m : StdStructs<StdANFPMinutia>(rec, "Minutia"))
		{
			int raw = (int)lround(m.theta * 256.0 / (2 * M_PI)) & 0xFF;
			StdAddStruct(nf, "Minutia", StdNFMinutia{ px(m.x), py(m.y), m.type, (uint8_t)raw, 0, 255, 255 });
		}
		for (const StdANFPoint &c : StdStructs<StdANFPoint>(rec, "Core")) StdAddStruct(nf, "Core", StdNFCore{ px(c.x), py(c.y), -1 });
		for (const StdANFPoint &d : StdStructs<StdANFPoint>(rec, "Delta")) StdAddStruct(nf, "Delta", StdNFDelta{ px(d.x), py(d.y), -1, -1, -1 });
		return nf;
	}

	NResult GetListItem(HNObject h, const char *param, const char *name, int32_t index, HNObject *ph)
	{
		NResult r = NStubCheckObject(h, NULL, param);
		if (r < 0) return r;
		if (!ph) return NStubErrorNull("value");
		return NStubListGet(h, name, index, NSK_OBJ, ph, sizeof(HNObject));
	}

	// A new field or subfield (type of typeOf) with its number, name and value, inserted at index (-1 appends).
	NResult InsertPart(HNObject h, const char *param, const char *list, StdTypeOfProc typeOf, int32_t index, int32_t number, HNString name, HNString value, int32_t *pIndex, HNObject *ph)
	{
		NResult r = NStubCheckObject(h, NULL, param);
		if (r < 0) return r;
		if (!ph) return NStubErrorNull(list[0] == 'F' ? "hField" : "hSubField");
		int32_t count = NStubListCount(h, list);
		if (index < -1 || index > count) return NStubErrorIndex("index", index, count);
		HNObject o = StdNew(typeOf);
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		if (number >= 0)
		{
			NStubSet(o, "Number", NSK_I32, &number, sizeof(number));
			char header[32];
			snprintf(header, sizeof(header), "%d.%03d", NStubGetI32(h, "RecordType"), number);
			NStubSet(o, "Header", NSK_STR, header, 0);
		}
		SetStr(o, "Name", name);
		SetStr(o, "Value", value);
		r = NStubListInsert(h, list, index, NSK_OBJ, &o, sizeof(o));
		if (r < 0)
		{
			NObjectUnref(o);
			return r;
		}
		NStubObjectSetOwner(o, h);
		if (pIndex) *pIndex = r;
		*ph = o;
		return N_OK;
	}

	int32_t FieldIndex(HNObject hRecord, int32_t number)
	{
		std::vector<HNObject> fields = StdItems(hRecord, "Field");
		int32_t found = -1;
		for (size_t i = 0; i < fields.size() && found < 0; i++)
			if (NStubGetI32(fields[i], "Number") == number) found = (int32_t)i;
		StdRelease(fields);
		return found;
	}
}

NResult StdANAddRecord(HNObject hTemplate, int number, HNObject *phRecord) { return AddRecord(hTemplate, number, phRecord); }

// ---- versions ----

BIO_API NResult ANTemplateGetVersionsEx(uint16_t *arValue, int32_t valueLength)
{
	int32_t n = (int32_t)(sizeof(Versions) / sizeof(Versions[0]));
	if (!arValue) return n;
	if (valueLength < n) return NStubErrorParam(N_E_ARGUMENT, "valueLength", "valueLength is less than %d", n);
	memcpy(arValue, Versions, sizeof(Versions));
	return n;
}

BIO_API NResult ANTemplateIsVersionSupported(uint16_t version, NBool *pValue)
{
	if (!pValue) return NStubErrorNull("value");
	*pValue = IsVersion(version);
	return N_OK;
}

BIO_API NResult ANTemplateGetVersionNameN(uint16_t version, HNString *phValue)
{
	if (!phValue) return NStubErrorNull("hValue");
	static const char *names[] = { "ANSI/NIST-CSL 1-1993", "ANSI/NIST-ITL 1a-1997", "ANSI/NIST-ITL 1-2000", "ANSI/NIST-ITL 1-2007",
		"ANSI/NIST-ITL 1-2011", "ANSI/NIST-ITL 1-2011 Update:2013", "ANSI/NIST-ITL 1-2011 Update:2015" };
	for (size_t i = 0; i < sizeof(Versions) / sizeof(Versions[0]); i++)
		if (Versions[i] == version)
		{
			*phValue = NStubStringFromUtf8(names[i], -1);
			return N_OK;
		}
	return NStubErrorParam(N_E_ARGUMENT, "version", "ANSI/NIST-ITL version %d.%d is not supported", version >> 8, version & 0xFF);
}

// ---- templates: create, load, save ----

BIO_API NResult ANTemplateCreate(uint32_t flags, HNObject *ph) { return NewTemplate(V52, NULL, NULL, NULL, NULL, flags, ph); }
BIO_API NResult ANTemplateCreateEx2(uint16_t version, uint32_t flags, HNObject *ph) { return NewTemplate(version, NULL, NULL, NULL, NULL, flags, ph); }
BIO_API NResult ANTemplateCreateWithTransactionInformationN(uint16_t version, HNString tot, HNString dai, HNString ori, HNString tcn, uint32_t flags, HNObject *ph)
{
	return NewTemplate(version, tot, dai, ori, tcn, flags, ph);
}
BIO_API NResult ANTemplateCreateWithTransactionInformationExN(HNString tot, HNString dai, HNString ori, HNString tcn, uint32_t flags, HNObject *ph)
{
	return NewTemplate(V52, tot, dai, ori, tcn, flags, ph);
}

BIO_API NResult ANTemplateCreateFromMemoryEx2N(HNObject hBuffer, uint32_t, size_t *pSize, HNObject *ph)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size;
	const void *data = NStubBufferPtr(hBuffer, &size);
	return StdLoad(ANTemplateTypeOf, data ? data : "", size, pSize, ph);
}

BIO_API NResult ANTemplateCreateFromMemoryEx2(const void *buffer, size_t bufferSize, uint32_t, size_t *pSize, HNObject *ph)
{
	return StdLoad(ANTemplateTypeOf, buffer, bufferSize, pSize, ph);
}

BIO_API NResult ANTemplateCreateFromFileEx2N(HNString hFileName, uint32_t, HNObject *ph)
{
	if (!hFileName) return NStubErrorNull("hFileName");
	std::string data;
	NResult r = StdReadFile(Str(hFileName).c_str(), data);
	return r < 0 ? r : StdLoad(ANTemplateTypeOf, data.data(), data.size(), NULL, ph);
}

BIO_API NResult ANTemplateCreateFromStreamEx2(HNObject hStream, uint32_t, HNObject *ph)
{
	std::string data;
	NResult r = StdReadStream(hStream, data);
	return r < 0 ? r : StdLoad(ANTemplateTypeOf, data.data(), data.size(), NULL, ph);
}

BIO_API NResult ANTemplateSaveToMemoryN(HNObject h, int32_t, uint32_t, HNObject *phBuffer)
{
	NResult r = NStubCheckObject(h, NULL, "hTemplate");
	if (r < 0) return r;
	if (!phBuffer) return NStubErrorNull("hBuffer");
	return StdSaveToBuffer(h, phBuffer);
}

BIO_API NResult ANTemplateSaveToFileExN(HNObject h, HNString hFileName, int32_t, uint32_t)
{
	NResult r = NStubCheckObject(h, NULL, "hTemplate");
	if (r < 0) return r;
	if (!hFileName) return NStubErrorNull("hFileName");
	void *data;
	size_t size;
	r = NStubObjectSave(h, &data, &size);
	if (r < 0) return r;
	std::string name = Str(hFileName);
	FILE *f = fopen(name.c_str(), "wb");
	bool ok = f && fwrite(data, 1, size, f) == size;
	if (f) ok = fclose(f) == 0 && ok;
	NFree(data);
	return ok ? N_OK : NStubError(N_E_IO, "Could not write file '%s'", name.c_str());
}

// A copy of a template in another version; every record must be allowed there.
BIO_API NResult ANTemplateCreateFromANTemplate(HNObject hSrc, uint16_t version, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(hSrc, NULL, "hSrcTemplate");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hTemplate");
	if ((r = CheckVersion(version)) < 0) return r;
	HNObject o = NULL;
	r = NStubObjectClone(hSrc, &o);
	if (r < 0) return r;
	StdFixOwners(o);
	StdSetVersion(o, version);
	std::vector<HNObject> records = StdItems(o, "Record");
	for (HNObject rec : records)
	{
		const Kind *k = KindOf(NStubGetI32(rec, "RecordType"));
		if (r >= 0 && k && (version < k->first || version > k->last))
			r = NStubError(N_E_INVALID_OPERATION, "A Type-%d record is not allowed in an ANSI/NIST-ITL %d.%d transaction", k->number, version >> 8, version & 0xFF);
		StdSetVersion(rec, version);
	}
	StdRelease(records);
	if (r < 0)
	{
		NObjectUnref(o);
		return r;
	}
	*ph = o;
	return N_OK;
}

BIO_API NResult ANTemplateIsValidated(HNObject h, NBool *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hTemplate");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = NStubGetI32(h, "Validated") != 0;
	return N_OK;
}

// Valid: a Type-1 record first and only, every record of a type the version holds.
BIO_API NResult ANTemplateCheckValidity(HNObject h, NBool *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hTemplate");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	uint16_t v = StdGetVersion(h);
	std::vector<HNObject> records = StdItems(h, "Record");
	bool ok = !records.empty();
	for (size_t i = 0; i < records.size(); i++)
	{
		int number = NStubGetI32(records[i], "RecordType");
		const Kind *k = KindOf(number);
		ok = ok && k && v >= k->first && v <= k->last && ((number == 1) == (i == 0));
	}
	StdRelease(records);
	*pValue = ok;
	NBool validated = 1;
	NStubSet(h, "Validated", NSK_BOOL, &validated, sizeof(validated));
	return N_OK;
}

BIO_API NResult ANTemplateGetRecordEx(HNObject h, int32_t index, HNObject *ph) { return GetListItem(h, "hTemplate", "Record", index, ph); }

// ---- adding records ----

#define ADD_TYPE(N) \
	BIO_API NResult ANTemplateAddType##N##Record(HNObject h, HNObject *ph) { return AddRecord(h, N, ph); }
#define ADD_TYPE_FLAGS(N) \
	BIO_API NResult ANTemplateAddType##N##Record(HNObject h, uint32_t, HNObject *ph) { return AddRecord(h, N, ph); }
ADD_TYPE(2) ADD_TYPE(3) ADD_TYPE(4) ADD_TYPE(5) ADD_TYPE(6) ADD_TYPE(7) ADD_TYPE(8) ADD_TYPE_FLAGS(9) ADD_TYPE_FLAGS(10) ADD_TYPE_FLAGS(11)
ADD_TYPE(13) ADD_TYPE(14) ADD_TYPE(15) ADD_TYPE(16) ADD_TYPE(17) ADD_TYPE(20) ADD_TYPE(21) ADD_TYPE(99)

BIO_API NResult ANTemplateAddType9RecordFromNFRecordEx(HNObject h, NBool fmtStd, HNObject hNF, uint32_t, HNObject *ph) { return AddType9FromNF(h, fmtStd, hNF, ph); }
BIO_API NResult ANTemplateAddType9RecordFromNFRecord(HNObject h, HNObject hNF, uint32_t, HNObject *ph) { return AddType9FromNF(h, 1, hNF, ph); }

// A Type-9 record in the standard format from one finger view of an FMRecord (the view is also kept as FMRecordBuffer).
BIO_API NResult ANTemplateAddType9RecordFromFMRecord(HNObject h, HNObject hFM, uint8_t fingerViewIndex, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(hFM, NULL, "hFMRecord");
	if (r < 0) return r;
	int32_t count = NStubListCount(hFM, "FingerView");
	if (fingerViewIndex >= count) return NStubErrorIndex("fingerViewIndex", fingerViewIndex, count);
	HNObject view = NULL;
	NStubListGet(hFM, "FingerView", fingerViewIndex, NSK_OBJ, &view, sizeof(view));
	HNObject nf = StdFmrViewToNF(hFM, view);
	NObjectUnref(view);
	r = AddType9FromNF(h, 1, nf, ph);
	NObjectUnref(nf);
	HNObject buffer = NULL;
	if (r >= 0 && StdSaveToBuffer(hFM, &buffer) >= 0)
	{
		NStubSet(*ph, "FMRecordBuffer", NSK_OBJ, &buffer, sizeof(buffer));
		NObjectUnref(buffer);
	}
	return r;
}

// ---- conversions ----

BIO_API NResult ANTemplateToNTemplate(HNObject h, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hTemplate");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hNTemplate");
	std::vector<HNObject> records = StdItems(h, "Record"), nfs;
	for (HNObject rec : records)
	{
		HNObject nf = NStubGetI32(rec, "RecordType") == 9 ? Type9ToNF(rec) : NULL;
		if (nf) nfs.push_back(nf);
	}
	HNObject t = StdNewNTemplate(nfs);
	StdRelease(records);
	StdRelease(nfs);
	if (!t) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	*ph = t;
	return N_OK;
}

BIO_API NResult ANTemplateCreateFromNTemplateExN(uint16_t version, HNString tot, HNString dai, HNString ori, HNString tcn, NBool fmtStd, HNObject hNTemplate, uint32_t flags, HNObject *ph)
{
	NResult r = NStubCheckObject(hNTemplate, NULL, "hNTemplate");
	if (r < 0) return r;
	r = NewTemplate(version, tot, dai, ori, tcn, flags, ph);
	std::vector<HNObject> fingers = StdTemplateFingers(hNTemplate);
	for (size_t i = 0; r >= 0 && i < fingers.size(); i++)
	{
		HNObject rec = NULL;
		r = AddType9FromNF(*ph, fmtStd, fingers[i], &rec);
		NObjectUnref(rec);
	}
	StdRelease(fingers);
	if (r < 0 && *ph)
	{
		NObjectUnref(*ph);
		*ph = NULL;
	}
	return r;
}

BIO_API NResult ANTemplateCreateFromFMRecordN(uint16_t version, HNString tot, HNString dai, HNString ori, HNString tcn, HNObject hFM, uint32_t flags, HNObject *ph)
{
	NResult r = NStubCheckObject(hFM, NULL, "hFMRecord");
	if (r < 0) return r;
	r = NewTemplate(version, tot, dai, ori, tcn, flags, ph);
	int32_t views = NStubListCount(hFM, "FingerView");
	for (int32_t i = 0; r >= 0 && i < views; i++)
	{
		HNObject rec = NULL;
		r = ANTemplateAddType9RecordFromFMRecord(*ph, hFM, (uint8_t)i, 0, &rec);
		NObjectUnref(rec);
	}
	if (r < 0 && *ph)
	{
		NObjectUnref(*ph);
		*ph = NULL;
	}
	return r;
}

BIO_API NResult NSubjectToANTemplateN(HNObject hSubject, uint16_t version, HNString tot, HNString dai, HNString ori, HNString tcn, HNObject *ph)
{
	NResult r = NStubCheckObject(hSubject, NULL, "hSubject");
	if (r < 0) return r;
	HNObject t = NStubGetObj(hSubject, "Template");
	if (!t) return NStubError(N_E_INVALID_OPERATION, "The subject has no template");
	return ANTemplateCreateFromNTemplateExN(version, tot, dai, ori, tcn, 1, t, 0, ph);
}

// ---- records, fields, subfields ----

BIO_API NResult ANRecordGetRecordTypeEx(HNObject h, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("value");
	HNObject o = StdNew(ANRecordTypeTypeOf);
	if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	int32_t number = NStubGetI32(h, "RecordType");
	NStubSet(o, "Number", NSK_I32, &number, sizeof(number));
	*ph = o;
	return N_OK;
}

BIO_API NResult ANRecordGetLength(HNObject h, size_t *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	void *data;
	r = NStubObjectSave(h, &data, pValue);
	if (r >= 0) NFree(data);
	return r;
}

BIO_API NResult ANRecordBeginUpdate(HNObject h) { return NStubCheckObject(h, NULL, "hRecord"); }
BIO_API NResult ANRecordEndUpdate(HNObject h) { return NStubCheckObject(h, NULL, "hRecord"); }

BIO_API NResult ANRecordValidate(HNObject h)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	NBool v = 1;
	return NStubSet(h, "Validated", NSK_BOOL, &v, sizeof(v));
}

BIO_API NResult ANRecordCheckValidity(HNObject h, NBool *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	const Kind *k = KindOf(NStubGetI32(h, "RecordType"));
	uint16_t v = StdGetVersion(h);
	*pValue = k && v >= k->first && v <= k->last;
	return N_OK;
}

BIO_API NResult ANRecordGetFieldEx(HNObject h, int32_t index, HNObject *ph) { return GetListItem(h, "hRecord", "Field", index, ph); }

BIO_API NResult ANRecordAddFieldN(HNObject h, int32_t number, HNString value, int32_t *pIndex, HNObject *ph)
{
	return InsertPart(h, "hRecord", "Field", ANFieldTypeOf, -1, number, NULL, value, pIndex, ph);
}
BIO_API NResult ANRecordAddFieldExN(HNObject h, int32_t number, HNString name, HNString value, int32_t *pIndex, HNObject *ph)
{
	return InsertPart(h, "hRecord", "Field", ANFieldTypeOf, -1, number, name, value, pIndex, ph);
}
BIO_API NResult ANRecordInsertFieldN(HNObject h, int32_t index, int32_t number, HNString value, HNObject *ph)
{
	return InsertPart(h, "hRecord", "Field", ANFieldTypeOf, index, number, NULL, value, NULL, ph);
}
BIO_API NResult ANRecordInsertFieldExN(HNObject h, int32_t index, int32_t number, HNString name, HNString value, HNObject *ph)
{
	return InsertPart(h, "hRecord", "Field", ANFieldTypeOf, index, number, name, value, NULL, ph);
}

BIO_API NResult ANRecordGetFieldIndexByNumber(HNObject h, int32_t number, int32_t *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = FieldIndex(h, number);
	return N_OK;
}

BIO_API NResult ANRecordGetFieldByNumberEx(HNObject h, int32_t number, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hField");
	int32_t i = FieldIndex(h, number);
	*ph = NULL;
	return i < 0 ? N_OK : NStubListGet(h, "Field", i, NSK_OBJ, ph, sizeof(HNObject));
}

BIO_API NResult ANFieldGetSubFieldEx(HNObject h, int32_t index, HNObject *ph) { return GetListItem(h, "hField", "SubField", index, ph); }

BIO_API NResult ANFieldAddSubFieldN(HNObject h, HNString value, int32_t *pIndex, HNObject *ph)
{
	return InsertPart(h, "hField", "SubField", ANSubFieldTypeOf, -1, -1, NULL, value, pIndex, ph);
}
BIO_API NResult ANFieldAddSubFieldExN(HNObject h, HNString name, HNString value, int32_t *pIndex, HNObject *ph)
{
	return InsertPart(h, "hField", "SubField", ANSubFieldTypeOf, -1, -1, name, value, pIndex, ph);
}
BIO_API NResult ANFieldInsertSubFieldN(HNObject h, int32_t index, HNString value, HNObject *ph)
{
	return InsertPart(h, "hField", "SubField", ANSubFieldTypeOf, index, -1, NULL, value, NULL, ph);
}
BIO_API NResult ANFieldInsertSubFieldExN(HNObject h, int32_t index, HNString name, HNString value, HNObject *ph)
{
	return InsertPart(h, "hField", "SubField", ANSubFieldTypeOf, index, -1, name, value, NULL, ph);
}

// ---- Type-1 domain and agency names: two strings a pair (the ANDomain_/ANAgencyNames_ structs hold owned strings) ----

namespace
{
	struct StringPair
	{
		HNString first, second;
	};

	HNString Copy(HNString h) { return h ? NStubStringFromUtf8(NStubStringUtf8(h, NULL), -1) : NULL; }

	NResult CreatePair(HNString first, HNString second, StringPair *p)
	{
		if (!p) return NStubErrorNull("value");
		p->first = Copy(first);
		p->second = Copy(second);
		return N_OK;
	}

	NResult DisposePair(StringPair *p)
	{
		if (!p) return NStubErrorNull("value");
		NStringFree(p->first);
		NStringFree(p->second);
		p->first = p->second = NULL;
		return N_OK;
	}

	NResult SetPair(HNObject h, const char *first, const char *second, HNString a, HNString b, bool remove)
	{
		NResult r = NStubCheckObject(h, NULL, "hRecord");
		if (r < 0) return r;
		if (remove)
		{
			NStubRemove(h, first);
			return NStubRemove(h, second);
		}
		NStubSet(h, first, NSK_HSTR, &a, sizeof(a));
		return NStubSet(h, second, NSK_HSTR, &b, sizeof(b));
	}

	NResult GetPair(HNObject h, const char *first, const char *second, StringPair *p, NBool *pHasValue)
	{
		NResult r = NStubCheckObject(h, NULL, "hRecord");
		if (r < 0) return r;
		if (!p || !pHasValue) return NStubErrorNull("value");
		*pHasValue = NStubHas(h, first) || NStubHas(h, second);
		p->first = p->second = NULL;
		NStubGet(h, first, NSK_HSTR, &p->first, sizeof(HNString));
		return NStubGet(h, second, NSK_HSTR, &p->second, sizeof(HNString));
	}
}

BIO_API NResult ANDomainCreateN(HNString hName, HNString hVersion, StringPair *p) { return CreatePair(hName, hVersion, p); }
BIO_API NResult ANDomainDispose(StringPair *p) { return DisposePair(p); }
BIO_API NResult ANAgencyNamesCreateN(HNString hDestination, HNString hOriginating, StringPair *p) { return CreatePair(hDestination, hOriginating, p); }
BIO_API NResult ANAgencyNamesDispose(StringPair *p) { return DisposePair(p); }

BIO_API NResult ANType1RecordSetDomainN(HNObject h, HNString hName, HNString hVersion) { return SetPair(h, "DomainName", "DomainVersion", hName, hVersion, false); }
BIO_API NResult ANType1RecordSetDomainEx(HNObject h, const StringPair *p) { return SetPair(h, "DomainName", "DomainVersion", p ? p->first : NULL, p ? p->second : NULL, !p); }
BIO_API NResult ANType1RecordGetDomain(HNObject h, StringPair *p, NBool *pHasValue) { return GetPair(h, "DomainName", "DomainVersion", p, pHasValue); }
BIO_API NResult ANType1RecordSetAgencyNamesN(HNObject h, HNString hDestination, HNString hOriginating)
{
	return SetPair(h, "AgencyNamesDestinationAgency", "AgencyNamesOriginatingAgency", hDestination, hOriginating, false);
}
BIO_API NResult ANType1RecordSetAgencyNamesEx(HNObject h, const StringPair *p)
{
	return SetPair(h, "AgencyNamesDestinationAgency", "AgencyNamesOriginatingAgency", p ? p->first : NULL, p ? p->second : NULL, !p);
}
BIO_API NResult ANType1RecordGetAgencyNames(HNObject h, StringPair *p, NBool *pHasValue)
{
	return GetPair(h, "AgencyNamesDestinationAgency", "AgencyNamesOriginatingAgency", p, pHasValue);
}

// ---- items of fields and subfields: values in "Item", each with a name and an item type name at the same index of "ItemName" and "ItemTypeName" ----

namespace
{
	const char *const ItemLists[] = { "Item", "ItemName", "ItemTypeName" };

	NResult InsertItem(HNObject h, const char *param, int32_t index, HNString name, HNString typeName, HNString value, int32_t *pIndex)
	{
		NResult r = NStubCheckObject(h, NULL, param);
		if (r < 0) return r;
		int32_t count = NStubListCount(h, "Item");
		if (index < -1 || index > count) return NStubErrorIndex("index", index, count);
		HNString parts[] = { value, name, typeName };
		for (int i = 0; i < 3 && r >= 0; i++) r = NStubListInsert(h, ItemLists[i], index < 0 ? count : index, NSK_HSTR, &parts[i], sizeof(HNString));
		if (r >= 0 && pIndex) *pIndex = r;
		return r < 0 ? r : N_OK;
	}

	NResult RemoveItems(HNObject h, const char *param, int32_t index, int32_t count)
	{
		NResult r = NStubCheckObject(h, NULL, param);
		for (int i = 0; i < 3 && r >= 0; i++) r = NStubListRemoveRange(h, ItemLists[i], index, count);
		return r < 0 ? r : N_OK;
	}

	NResult CheckItem(HNObject h, const char *param, int32_t index)
	{
		NResult r = NStubCheckObject(h, NULL, param);
		if (r < 0) return r;
		int32_t count = NStubListCount(h, "Item");
		return index < 0 || index >= count ? NStubErrorIndex("index", index, count) : N_OK;
	}

	NResult GetItemName(HNObject h, const char *param, int32_t index, HNString *phName, HNString *phTypeName)
	{
		NResult r = CheckItem(h, param, index);
		if (r < 0) return r;
		if (!phName || !phTypeName) return NStubErrorNull("hName");
		NStubListGet(h, "ItemName", index, NSK_HSTR, phName, sizeof(HNString));
		return NStubListGet(h, "ItemTypeName", index, NSK_HSTR, phTypeName, sizeof(HNString));
	}

	NResult SetItemName(HNObject h, const char *param, int32_t index, HNString name, HNString typeName)
	{
		NResult r = CheckItem(h, param, index);
		if (r >= 0) r = NStubListSet(h, "ItemName", index, NSK_HSTR, &name, sizeof(name));
		return r < 0 ? r : NStubListSet(h, "ItemTypeName", index, NSK_HSTR, &typeName, sizeof(typeName));
	}

	// An item's data: a new NBuffer with the UTF-8 bytes of its value.
	NResult GetItemData(HNObject h, const char *param, int32_t index, HNObject *phValue)
	{
		NResult r = CheckItem(h, param, index);
		if (r < 0) return r;
		if (!phValue) return NStubErrorNull("hValue");
		HNString value = NULL;
		NStubListGet(h, "Item", index, NSK_HSTR, &value, sizeof(value));
		size_t size = 0;
		const char *text = NStubStringUtf8(value, &size);
		*phValue = NStubBufferCreate(text, text ? size : 0);
		NStringFree(value);
		return N_OK;
	}
}

#define ITEMS(Owner, param) \
	BIO_API NResult Owner##AddItemN(HNObject h, HNString hValue, int32_t *pIndex) { return InsertItem(h, param, -1, NULL, NULL, hValue, pIndex); } \
	BIO_API NResult Owner##AddItemExN(HNObject h, HNString hName, HNString hTypeName, HNString hValue, int32_t *pIndex) { return InsertItem(h, param, -1, hName, hTypeName, hValue, pIndex); } \
	BIO_API NResult Owner##InsertItemN(HNObject h, int32_t index, HNString hValue) { return InsertItem(h, param, index, NULL, NULL, hValue, NULL); } \
	BIO_API NResult Owner##InsertItemExN(HNObject h, int32_t index, HNString hName, HNString hTypeName, HNString hValue) { return InsertItem(h, param, index, hName, hTypeName, hValue, NULL); } \
	BIO_API NResult Owner##RemoveItemAt(HNObject h, int32_t index) { return RemoveItems(h, param, index, 1); } \
	BIO_API NResult Owner##RemoveItemRange(HNObject h, int32_t index, int32_t count) { return RemoveItems(h, param, index, count); } \
	BIO_API NResult Owner##GetItemNameN(HNObject h, int32_t index, HNString *phName, HNString *phTypeName) { return GetItemName(h, param, index, phName, phTypeName); } \
	BIO_API NResult Owner##SetItemNameN(HNObject h, int32_t index, HNString hName, HNString hTypeName) { return SetItemName(h, param, index, hName, hTypeName); } \
	BIO_API NResult Owner##GetItemDataN(HNObject h, int32_t index, HNObject *phValue) { return GetItemData(h, param, index, phValue); }
ITEMS(ANField, "hField")
ITEMS(ANSubField, "hSubField")

// ---- Type-1 character sets (field 1.015): the standard's table by version, 128 to 999 user-defined ----

namespace
{
	struct StandardCharset
	{
		int32_t index;
		const char *name, *description;
		uint16_t first, last;
	};
	const StandardCharset Charsets[] = {
		{ 0, "ASCII", "7-bit English", V30, V52 }, { 1, "Latin", "8-bit Latin", V30, V40 }, { 2, "UNICODE", "16-bit Unicode", V30, V40 },
		{ 2, "UTF-16", "16-bit Unicode (UTF-16)", V50, V52 }, { 3, "UTF-8", "8-bit Unicode (UTF-8)", V40, V52 }, { 4, "UTF-32", "32-bit Unicode (UTF-32)", V50, V52 } };

	const StandardCharset *FindCharset(uint16_t version, int32_t index, const char *name)
	{
		for (const StandardCharset &c : Charsets)
			if (version >= c.first && version <= c.last && (name ? strcasecmp(name, c.name) == 0 : c.index == index)) return &c;
		return NULL;
	}

	bool IsUserDefined(uint16_t version, int32_t index) { return version >= V30 && index >= 128 && index <= 999; }

	NResult CharsetText(uint16_t version, int32_t index, bool description, HNString *phValue)
	{
		NResult r = CheckVersion(version);
		if (r < 0) return r;
		if (!phValue) return NStubErrorNull("hValue");
		const StandardCharset *c = FindCharset(version, index, NULL);
		if (!c) return NStubErrorParam(N_E_ARGUMENT, "charsetIndex", "%d is not a standard character set of ANSI/NIST-ITL %d.%d", index, version >> 8, version & 0xFF);
		*phValue = NStubStringFromUtf8(description ? c->description : c->name, -1);
		return N_OK;
	}

	NResult CharsetIs(uint16_t version, int32_t index, int what, NBool *pValue)
	{
		NResult r = CheckVersion(version);
		if (r < 0) return r;
		if (!pValue) return NStubErrorNull("value");
		bool standard = FindCharset(version, index, NULL) != NULL, user = IsUserDefined(version, index);
		*pValue = what == 0 ? standard || user : what == 1 ? standard : user;
		return N_OK;
	}
}

BIO_API NResult ANType1RecordGetStandardCharsetIndexes(uint16_t version, int32_t *arValue, int32_t valueLength)
{
	NResult r = CheckVersion(version);
	if (r < 0) return r;
	int32_t n = 0;
	for (const StandardCharset &c : Charsets)
		if (version >= c.first && version <= c.last)
		{
			if (arValue && n >= valueLength) return NStubErrorParam(N_E_ARGUMENT, "valueLength", "valueLength is too small");
			if (arValue) arValue[n] = c.index;
			n++;
		}
	return n;
}

BIO_API NResult ANType1RecordIsCharsetKnown(uint16_t version, int32_t index, NBool *pValue) { return CharsetIs(version, index, 0, pValue); }
BIO_API NResult ANType1RecordIsCharsetStandard(uint16_t version, int32_t index, NBool *pValue) { return CharsetIs(version, index, 1, pValue); }
BIO_API NResult ANType1RecordIsCharsetUserDefined(uint16_t version, int32_t index, NBool *pValue) { return CharsetIs(version, index, 2, pValue); }
BIO_API NResult ANType1RecordGetStandardCharsetNameN(uint16_t version, int32_t index, HNString *phValue) { return CharsetText(version, index, false, phValue); }
BIO_API NResult ANType1RecordGetStandardCharsetDescriptionN(uint16_t version, int32_t index, HNString *phValue) { return CharsetText(version, index, true, phValue); }

// The index of a standard character set by its name (any case), -1 if the version has none of that name.
BIO_API NResult ANType1RecordGetStandardCharsetIndexByNameN(uint16_t version, HNString hName, int32_t *pValue)
{
	NResult r = CheckVersion(version);
	if (r < 0) return r;
	if (!hName) return NStubErrorNull("hName");
	if (!pValue) return NStubErrorNull("value");
	const StandardCharset *c = FindCharset(version, 0, NStubStringUtf8(hName, NULL));
	*pValue = c ? c->index : -1;
	return N_OK;
}

// The record's charsets are read through their generated collection export (ANCharset_: index, name, version).
struct StdCharset { int32_t index; HNString hName, hVersion; };
extern "C" NResult ANType1RecordGetCharset(HNObject, int32_t, StdCharset *);

BIO_API NResult ANType1RecordContainsCharset(HNObject h, int32_t index, NBool *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = 0;
	for (int32_t i = 0, n = NStubListCount(h, "Charset"); i < n && !*pValue; i++)
	{
		StdCharset c = {};
		if ((r = ANType1RecordGetCharset(h, i, &c)) < 0) return r;
		*pValue = c.index == index;
		NStringFree(c.hName);
		NStringFree(c.hVersion);
	}
	return N_OK;
}

// ---- Type-14 alternate finger segments (field 14.025): a subfield a segment, its items FGP, NOP and NOP pairs of HPO, VPO ----

struct StdPoint { int32_t x, y; }; // System.Drawing.Point

BIO_API NResult ANType14RecordGetAlternateSegmentCount(HNObject h, int32_t *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	int32_t i = FieldIndex(h, 25);
	HNObject field = NULL;
	if (i >= 0) NStubListGet(h, "Field", i, NSK_OBJ, &field, sizeof(field));
	*pValue = field ? NStubListCount(field, "SubField") : 0;
	NObjectUnref(field);
	return N_OK;
}

BIO_API NResult ANType14RecordGetAlternateSegmentVertices(HNObject h, int32_t index, StdPoint **parValues, int32_t *pCount)
{
	int32_t count = 0;
	NResult r = ANType14RecordGetAlternateSegmentCount(h, &count);
	if (r < 0) return r;
	if (!parValues || !pCount) return NStubErrorNull("arValues");
	if (index < 0 || index >= count) return NStubErrorIndex("index", index, count);
	HNObject field = NULL, sub = NULL;
	NStubListGet(h, "Field", FieldIndex(h, 25), NSK_OBJ, &field, sizeof(field));
	NStubListGet(field, "SubField", index, NSK_OBJ, &sub, sizeof(sub));
	NObjectUnref(field);
	std::vector<int32_t> items;
	for (int32_t i = 0, n = NStubListCount(sub, "Item"); i < n; i++)
	{
		HNString s = NULL;
		NStubListGet(sub, "Item", i, NSK_HSTR, &s, sizeof(s));
		const char *text = NStubStringUtf8(s, NULL);
		items.push_back(text ? atoi(text) : 0);
		NStringFree(s);
	}
	NObjectUnref(sub);
	int32_t points = items.size() >= 2 ? items[1] : -1;
	if (points < 0 || items.size() != 2 + 2 * (size_t)points)
		return NStubError(N_E_FORMAT, "Alternate segment %d of field 14.025 does not hold its number of points and their coordinates", index);
	StdPoint *ar = (StdPoint *)NCAlloc(sizeof(StdPoint) * (points ? points : 1));
	for (int32_t i = 0; i < points; i++) ar[i] = StdPoint{ items[2 + 2 * i], items[3 + 2 * i] };
	*parValues = ar;
	*pCount = points;
	return N_OK;
}

// ---- Type-20 and Type-21 segment vertices: the list "Vertex" of each segment's object (a segment set anew starts without vertices) ----

namespace
{
	// The object of segment `segment` (+1) or the error.
	NResult SegmentOf(HNObject h, int32_t segment, HNObject *pSegment)
	{
		NResult r = NStubCheckObject(h, NULL, "hRecord");
		if (r < 0) return r;
		int32_t count = NStubListCount(h, "Segment");
		if (segment < 0 || segment >= count) return NStubErrorIndex("segmentIndex", segment, count);
		*pSegment = NULL;
		return NStubListGet(h, "Segment", segment, NSK_OBJ, pSegment, sizeof(HNObject));
	}

	// op: 0 count, 1 get, 2 get all, 3 set, 4 insert (index -1 appends), 5 remove, 6 clear.
	NResult Vertices(HNObject h, int32_t segment, int op, int32_t index, StdPoint *p, int32_t *pOut, StdPoint **par)
	{
		HNObject s = NULL;
		NResult r = SegmentOf(h, segment, &s);
		if (r < 0) return r;
		if ((op == 0 && !pOut) || ((op == 1 || op == 3 || op == 4) && !p) || (op == 2 && (!par || !pOut))) r = NStubErrorNull("value");
		else if (op == 0) *pOut = NStubListCount(s, "Vertex");
		else if (op == 1) r = NStubListGet(s, "Vertex", index, NSK_BLOB, p, sizeof(*p));
		else if (op == 2) r = NStubListGetAll(s, "Vertex", NSK_BLOB, sizeof(StdPoint), (void **)par, pOut);
		else if (op == 3) r = NStubListSet(s, "Vertex", index, NSK_BLOB, p, sizeof(*p));
		else if (op == 4 && (r = NStubListInsert(s, "Vertex", index, NSK_BLOB, p, sizeof(*p))) >= 0 && pOut) *pOut = r;
		else if (op == 5) r = NStubListRemoveAt(s, "Vertex", index);
		else if (op == 6) r = NStubListClear(s, "Vertex");
		NObjectUnref(s);
		return r < 0 ? r : N_OK;
	}
}

#define SEGMENT_VERTICES(T) \
	BIO_API NResult T##GetSegmentVertexCount(HNObject h, int32_t s, int32_t *pValue) { return Vertices(h, s, 0, 0, NULL, pValue, NULL); } \
	BIO_API NResult T##GetSegmentVertex(HNObject h, int32_t s, int32_t i, StdPoint *p) { return Vertices(h, s, 1, i, p, NULL, NULL); } \
	BIO_API NResult T##GetSegmentVertices(HNObject h, int32_t s, StdPoint **par, int32_t *pCount) { return Vertices(h, s, 2, 0, NULL, pCount, par); } \
	BIO_API NResult T##SetSegmentVertex(HNObject h, int32_t s, int32_t i, StdPoint *p) { return Vertices(h, s, 3, i, p, NULL, NULL); } \
	BIO_API NResult T##AddSegmentVertex(HNObject h, int32_t s, StdPoint *p, int32_t *pIndex) { return Vertices(h, s, 4, -1, p, pIndex, NULL); } \
	BIO_API NResult T##InsertSegmentVertex(HNObject h, int32_t s, int32_t i, StdPoint *p) { return Vertices(h, s, 4, i, p, NULL, NULL); } \
	BIO_API NResult T##RemoveSegmentVertexAt(HNObject h, int32_t s, int32_t i) { return Vertices(h, s, 5, i, NULL, NULL, NULL); } \
	BIO_API NResult T##ClearSegmentVertices(HNObject h, int32_t s) { return Vertices(h, s, 6, 0, NULL, NULL, NULL); }
SEGMENT_VERTICES(ANType20Record)
SEGMENT_VERTICES(ANType21Record)

// ---- Type-20 source representation format and Type-21 associated context format (ANFileFormat_: file type, decoding instructions) ----

struct StdFileFormat { HNString hFileType, hDecodingInstructions; };
extern "C"
{
	NResult ANType20RecordGetSourceRepresentationFormat(HNObject, StdFileFormat *, NBool *);
	NResult ANType20RecordSetSourceRepresentationFormatEx(HNObject, const StdFileFormat *);
	NResult ANType21RecordGetAssociatedContextFormat(HNObject, StdFileFormat *, NBool *);
	NResult ANType21RecordSetAssociatedContextFormatEx(HNObject, const StdFileFormat *);
}

namespace
{
	typedef NResult (*FileFormatGetter)(HNObject, StdFileFormat *, NBool *);

	// One string of the record's file format (NULL when it has none).
	NResult FileFormatPart(HNObject h, FileFormatGetter get, bool decoding, HNString *phValue)
	{
		if (!phValue) return NStubErrorNull("hValue");
		StdFileFormat f = {};
		NBool has = 0;
		NResult r = get(h, &f, &has);
		if (r < 0) return r;
		*phValue = decoding ? f.hDecodingInstructions : f.hFileType;
		NStringFree(decoding ? f.hFileType : f.hDecodingInstructions);
		return N_OK;
	}
}

#define FILE_FORMAT(T, Name) \
	BIO_API NResult T##Set##Name##N(HNObject h, HNString hFileType, HNString hDecodingInstructions) \
	{ \
		StdFileFormat f = { hFileType, hDecodingInstructions }; \
		return T##Set##Name##Ex(h, &f); \
	} \
	BIO_API NResult T##Get##Name##FileTypeN(HNObject h, HNString *ph) { return FileFormatPart(h, T##Get##Name, false, ph); } \
	BIO_API NResult T##Get##Name##DecodingInstructionsN(HNObject h, HNString *ph) { return FileFormatPart(h, T##Get##Name, true, ph); }
FILE_FORMAT(ANType20Record, SourceRepresentationFormat)
FILE_FORMAT(ANType21Record, AssociatedContextFormat)

// ---- Type-11 audio: the sound kept as WAV data (Data) by the NMedia stand-in (libNMedia.so beside this library) ----

extern "C" NResult ANType11RecordSetAcquisitionSource(HNObject hRecord, const void *pAcquisitionSource);

BIO_API NResult ANTemplateAddType11RecordFromNSoundBufferN(HNObject h, HNString hSrc, const void *pAcquisitionSource, HNObject hSoundBuffer, uint32_t, HNObject *ph)
{
	if (!hSoundBuffer) return NStubErrorNull("hSoundBuffer");
	if (!ph) return NStubErrorNull("hRecord");
	auto save = (NResult (*)(HNObject, HNObject, uint32_t, HNObject *))StdMediaSymbol("NSoundBufferSaveToMemoryN");
	if (!save) return NStubError(N_E_DLL_NOT_FOUND, "The NMedia library is not available");
	HNObject data = NULL, rec = NULL;
	NResult r = save(hSoundBuffer, NULL, 0, &data);
	if (r >= 0) r = StdANAddRecord(h, 11, &rec);
	if (r >= 0)
	{
		SetStr(rec, "Src", hSrc);
		if (pAcquisitionSource) ANType11RecordSetAcquisitionSource(rec, pAcquisitionSource);
		NStubSet(rec, "Data", NSK_OBJ, &data, sizeof(data));
		*ph = rec;
	}
	NObjectUnref(data);
	return r;
}

BIO_API NResult ANType11RecordToNSoundBuffer(HNObject h, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hSoundBuffer");
	HNObject data = NStubGetObj(h, "Data");
	if (!data) return NStubError(N_E_INVALID_OPERATION, "The record holds no audio");
	auto load = (NResult (*)(HNObject, uint32_t, size_t *, HNObject *))StdMediaSymbol("NSoundBufferCreateFromMemoryN");
	return load ? load(data, 0, NULL, ph) : NStubError(N_E_DLL_NOT_FOUND, "The NMedia library is not available");
}
