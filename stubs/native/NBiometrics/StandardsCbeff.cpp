/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): CBEFF records (CbeffRecord)
 * built from each record kind, and their BER-TLV form, written from the managed callers in
 * Neurotec.Biometrics/src/Standards. A record's BDB is the saved source record (NCore save
 * format) and its BDB format the owner/type pair of that kind (CbeffBdbFormatIdentifiers). The
 * BER-TLV export is the biometric information template of the TLV patron format: 7F60 { A1 header
 * { 80 header version, 81 biometric type, 82 subtype, 87 format owner, 88 format type }, 5F2E BDB },
 * or a group 7F61 { 02 count, 7F60... } for a record with nested records. It comes back as a BerTlv
 * object (the NMedia type) holding Tag, Length, Value and the whole encoding as Data; a CbeffRecord
 * read from memory decodes that form again.
 */
#include "Standards.h"
#include <cstring>

namespace
{
	const uint32_t IsoOwner = 0x0101, IncitsOwner = 0x001B;
	const int32_t BioFinger = 8, BioFace = 2, BioIris = 16, BioNoInformation = 0;

	typedef std::string Bytes;

	void PutTag(Bytes &o, uint32_t tag)
	{
		for (int shift = 24; shift >= 0; shift -= 8)
			if ((tag >> shift) || shift == 0) o += (char)((tag >> shift) & 0xFF);
	}

	void PutLength(Bytes &o, size_t n)
	{
		if (n < 0x80)
		{
			o += (char)n;
			return;
		}
		int bytes = n > 0xFFFFFF ? 4 : n > 0xFFFF ? 3 : n > 0xFF ? 2 : 1;
		o += (char)(0x80 | bytes);
		for (int i = bytes - 1; i >= 0; i--) o += (char)((n >> (8 * i)) & 0xFF);
	}

	Bytes Tlv(uint32_t tag, const Bytes &value)
	{
		Bytes o;
		PutTag(o, tag);
		PutLength(o, value.size());
		return o + value;
	}

	Bytes Number(uint32_t v, int minBytes)
	{
		Bytes o;
		for (int i = 3; i >= 0; i--)
			if ((v >> (8 * i)) || i < minBytes) o += (char)((v >> (8 * i)) & 0xFF);
		return o;
	}

	Bytes BufferBytes(HNObject hBuffer)
	{
		size_t size = 0;
		const void *p = hBuffer ? NStubBufferPtr(hBuffer, &size) : NULL;
		return p ? Bytes((const char *)p, size) : Bytes();
	}

	// The biometric information template of a record (a group when it holds nested records).
	Bytes Encode(HNObject h, int depth)
	{
		std::vector<HNObject> children = depth < 8 ? StdItems(h, "Record") : std::vector<HNObject>();
		Bytes out;
		if (!children.empty())
		{
			Bytes group = Tlv(0x02, Number((uint32_t)children.size(), 1));
			for (HNObject c : children) group += Encode(c, depth + 1);
			out = Tlv(0x7F61, group);
		}
		else
		{
			uint32_t format = (uint32_t)NStubGetI64(h, "BdbFormat");
			uint8_t headerVersion = (uint8_t)NStubGetI32(h, "PatronHeaderVersion");
			Bytes header = Tlv(0x80, Number(headerVersion ? headerVersion : 0x0101, 2));
			header += Tlv(0x81, Number((uint32_t)NStubGetI32(h, "BiometricType"), 1));
			if (NStubGetI32(h, "BiometricSubType")) header += Tlv(0x82, Number((uint32_t)NStubGetI32(h, "BiometricSubType"), 1));
			header += Tlv(0x87, Number(format >> 16, 2));
			header += Tlv(0x88, Number(format & 0xFFFF, 2));
			out = Tlv(0x7F60, Tlv(0xA1, header) + Tlv(0x5F2E, BufferBytes(NStubGetObj(h, "BdbBuffer"))));
		}
		StdRelease(children);
		return out;
	}

	// One BER-TLV object of data: its tag, value and size; false when truncated.
	bool ReadTlv(const uint8_t *&p, const uint8_t *end, uint32_t &tag, const uint8_t *&value, size_t &length)
	{
		if (p >= end) return false;
		tag = *p++;
		if ((tag & 0x1F) == 0x1F)
			do
			{
				if (p >= end) return false;
				tag = (tag << 8) | *p;
			} while (*p++ & 0x80);
		if (p >= end) return false;
		length = *p++;
		if (length & 0x80)
		{
			int n = length & 0x7F;
			if (n > 4 || end - p < n) return false;
			length = 0;
			while (n--) length = (length << 8) | *p++;
		}
		if ((size_t)(end - p) < length) return false;
		value = p;
		p += length;
		return true;
	}

	uint32_t ToNumber(const uint8_t *p, size_t n)
	{
		uint32_t v = 0;
		for (size_t i = 0; i < n; i++) v = (v << 8) | p[i];
		return v;
	}

	NResult Decode(const uint8_t *&p, const uint8_t *end, uint32_t patronFormat, HNObject *ph);

	NResult DecodeBit(const uint8_t *value, size_t length, HNObject o)
	{
		const uint8_t *p = value, *end = value + length, *v;
		uint32_t tag, format = 0;
		size_t n;
		while (p < end)
		{
			if (!ReadTlv(p, end, tag, v, n)) return NStubError(N_E_FORMAT, "The CBEFF biometric information template is truncated");
			if (tag == 0xA1)
			{
				const uint8_t *q = v, *hend = v + n, *hv;
				uint32_t htag;
				size_t hn;
				while (q < hend)
				{
					if (!ReadTlv(q, hend, htag, hv, hn)) return NStubError(N_E_FORMAT, "The CBEFF header is truncated");
					int32_t x = (int32_t)ToNumber(hv, hn);
					if (htag == 0x81) NStubSet(o, "BiometricType", NSK_I32, &x, 4);
					else if (htag == 0x82) NStubSet(o, "BiometricSubType", NSK_I32, &x, 4);
					else if (htag == 0x87) format |= (uint32_t)x << 16;
					else if (htag == 0x88) format |= (uint32_t)x & 0xFFFF;
				}
			}
			else if (tag == 0x5F2E)
			{
				HNObject b = NStubBufferCreate(v, n);
				NStubSet(o, "BdbBuffer", NSK_OBJ, &b, sizeof(b));
				NObjectUnref(b);
			}
		}
		return NStubSet(o, "BdbFormat", NSK_U32, &format, 4);
	}

	NResult Decode(const uint8_t *&p, const uint8_t *end, uint32_t patronFormat, HNObject *ph)
	{
		uint32_t tag;
		const uint8_t *v;
		size_t n;
		if (!ReadTlv(p, end, tag, v, n)) return NStubError(N_E_FORMAT, "The CBEFF BER-TLV data is truncated");
		if (tag != 0x7F60 && tag != 0x7F61) return NStubError(N_E_FORMAT, "The data is not a CBEFF biometric information template (tag %X)", tag);
		HNObject o = StdNew(CbeffRecordTypeOf);
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NStubSet(o, "PatronFormat", NSK_U32, &patronFormat, 4);
		NResult r = N_OK;
		if (tag == 0x7F60) r = DecodeBit(v, n, o);
		else
		{
			const uint8_t *q = v, *gend = v + n, *cv;
			uint32_t ctag;
			size_t cn;
			if (!ReadTlv(q, gend, ctag, cv, cn) || ctag != 0x02) r = NStubError(N_E_FORMAT, "The CBEFF group has no count");
			while (r >= 0 && q < gend)
			{
				HNObject child = NULL;
				r = Decode(q, gend, patronFormat, &child);
				if (r >= 0) StdAppend(o, "Record", child);
				NObjectUnref(child);
			}
		}
		if (r < 0)
		{
			NObjectUnref(o);
			return r;
		}
		*ph = o;
		return N_OK;
	}

	// A CBEFF record whose BDB is the saved source record.
	NResult FromRecord(HNObject hSource, const char *param, uint32_t bdbFormat, int32_t biometricType, uint32_t patronFormat, HNObject *ph)
	{
		NResult r = NStubCheckObject(hSource, NULL, param);
		if (r < 0) return r;
		if (!ph) return NStubErrorNull("hRecord");
		HNObject o = StdNew(CbeffRecordTypeOf), bdb = NULL;
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		r = StdSaveToBuffer(hSource, &bdb);
		if (r < 0)
		{
			NObjectUnref(o);
			return r;
		}
		NStubSet(o, "PatronFormat", NSK_U32, &patronFormat, 4);
		NStubSet(o, "BdbFormat", NSK_U32, &bdbFormat, 4);
		NStubSet(o, "BdbBuffer", NSK_OBJ, &bdb, sizeof(bdb));
		NStubSet(o, "BiometricType", NSK_I32, &biometricType, 4);
		NObjectUnref(bdb);
		*ph = o;
		return N_OK;
	}

	uint32_t Format(HNObject h, uint32_t iso, uint32_t incits)
	{
		return NStubGetI32(h, "Standard") == StdBdifAnsi ? (IncitsOwner << 16) | incits : (IsoOwner << 16) | iso;
	}
}

BIO_API NResult CbeffRecordCreateFromFMRecordEx(HNObject h, uint32_t patronFormat, uint32_t, HNObject *ph)
{
	return FromRecord(h, "hFMRecord", Format(h, 0x0002, 0x0202), BioFinger, patronFormat, ph);
}
BIO_API NResult CbeffRecordCreateFromFIRecordEx(HNObject h, uint32_t patronFormat, uint32_t, HNObject *ph)
{
	return FromRecord(h, "hFIRecord", Format(h, 0x0007, 0x0401), BioFinger, patronFormat, ph);
}
BIO_API NResult CbeffRecordCreateFromFCRecordEx(HNObject h, uint32_t patronFormat, uint32_t, HNObject *ph)
{
	return FromRecord(h, "hFCRecord", Format(h, 0x0008, 0x0501), BioFace, patronFormat, ph);
}
BIO_API NResult CbeffRecordCreateFromIIRecordEx(HNObject h, uint32_t patronFormat, uint32_t, HNObject *ph)
{
	return FromRecord(h, "hIIRecord", Format(h, 0x0009, 0x0601), BioIris, patronFormat, ph);
}
BIO_API NResult CbeffRecordCreateFromFMCRecord(HNObject h, uint32_t patronFormat, uint32_t, HNObject *ph)
{
	// card formats: normal size 0x0004, compact size 0x0006 (FmcrMinutiaFormat NormalSize 1, CompactSize 0)
	return FromRecord(h, "hFMCRecord", (IsoOwner << 16) | (NStubGetI32(h, "MinutiaFormat") == 1 ? 0x0004 : 0x0006), BioFinger, patronFormat, ph);
}
BIO_API NResult CbeffRecordCreateFromANTemplateEx(HNObject h, uint32_t patronFormat, uint32_t, HNObject *ph)
{
	return FromRecord(h, "hANTemplate", (IncitsOwner << 16) | 0x8013, BioNoInformation, patronFormat, ph);
}
BIO_API NResult CbeffRecordCreateFromANRecord(HNObject h, uint32_t patronFormat, HNObject *ph)
{
	return FromRecord(h, "hANRecord", (IncitsOwner << 16) | 0x8013, BioNoInformation, patronFormat, ph);
}

BIO_API NResult CbeffRecordCreateFromDataNEx(uint32_t bdbFormat, HNObject hBuffer, uint32_t patronFormat, uint32_t, HNObject *ph)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	if (!ph) return NStubErrorNull("hRecord");
	HNObject o = StdNew(CbeffRecordTypeOf);
	if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	NStubSet(o, "PatronFormat", NSK_U32, &patronFormat, 4);
	NStubSet(o, "BdbFormat", NSK_U32, &bdbFormat, 4);
	NStubSet(o, "BdbBuffer", NSK_OBJ, &hBuffer, sizeof(hBuffer));
	*ph = o;
	return N_OK;
}

// The BER-TLV form (7F60/7F61) or the NCore save format of a record.
BIO_API NResult CbeffRecordCreateFromMemoryNEx(HNObject hBuffer, uint32_t patronFormat, uint32_t, size_t *pSize, HNObject *ph)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	if (!ph) return NStubErrorNull("hRecord");
	size_t size;
	const uint8_t *data = (const uint8_t *)NStubBufferPtr(hBuffer, &size), *p = data;
	if (size >= 2 && data[0] == 0x7F && (data[1] == 0x60 || data[1] == 0x61))
	{
		NResult r = Decode(p, data + size, patronFormat, ph);
		if (r >= 0 && pSize) *pSize = (size_t)(p - data);
		return r;
	}
	return StdLoad(CbeffRecordTypeOf, data ? (const void *)data : "", size, pSize, ph);
}

BIO_API NResult CbeffRecordCreateFromStreamEx(HNObject hStream, uint32_t patronFormat, uint32_t flags, HNObject *ph)
{
	std::string data;
	NResult r = StdReadStream(hStream, data);
	if (r < 0) return r;
	HNObject b = NStubBufferCreate(data.data(), data.size());
	r = CbeffRecordCreateFromMemoryNEx(b, patronFormat, flags, NULL, ph);
	NObjectUnref(b);
	return r;
}

// A BerTlv object of the encoding (tag, length, value; the whole as Data).
static NResult StdNewBerTlv(const std::string &encoded, HNObject *ph)
{
	HNObject type = NStubTypeFind("BerTlv");
	HNObject o = NStubObjectCreate(type ? type : NStubTypeDefine("BerTlv", NULL));
	if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	const uint8_t *p = (const uint8_t *)encoded.data(), *v;
	uint32_t tag = 0;
	size_t length = 0;
	ReadTlv(p, p + encoded.size(), tag, v, length);
	int32_t t = (int32_t)tag, l = (int32_t)length;
	NBool constructed = (encoded[0] & 0x20) != 0;
	NStubSet(o, "Tag", NSK_I32, &t, 4);
	NStubSet(o, "Length", NSK_I32, &l, 4);
	NStubSet(o, "IsConstructed", NSK_BOOL, &constructed, sizeof(constructed));
	HNObject value = NStubBufferCreate(v, length), data = NStubBufferCreate(encoded.data(), encoded.size());
	NStubSet(o, "Value", NSK_OBJ, &value, sizeof(value));
	NStubSet(o, "Data", NSK_OBJ, &data, sizeof(data));
	NObjectUnref(value);
	NObjectUnref(data);
	*ph = o;
	return N_OK;
}

BIO_API NResult CbeffRecordToBerTlv(HNObject h, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("phValue");
	return StdNewBerTlv(Encode(h, 0), ph);
}

// An FMCRecord on a card: its biometric data template 7F2E { 81 minutiae (x, y: 2 bytes; type, angle, quality: 1 byte each) }.
BIO_API NResult FMCRecordToBerTlv(HNObject h, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hBerTlv");
	Bytes minutiae;
	for (const StdFmrMinutia &m : StdStructs<StdFmrMinutia>(h, "Minutia"))
	{
		minutiae += Number(m.x, 2) + Number(m.y, 2);
		minutiae += (char)m.type;
		minutiae += (char)m.angle;
		minutiae += (char)m.quality;
	}
	return StdNewBerTlv(Tlv(0x7F2E, Tlv(0x81, minutiae)), ph);
}
