/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the ISO/ANSI finger minutiae
 * records (FMRecord with its FmrFingerView items, FMCRecord for cards) and their conversions
 * from and to NFRecord and NSubject, written from the managed callers in
 * Neurotec.Biometrics/src/Standards. Minutia angles are in the record's units: 256 a turn
 * (ISO, the raw NFRecord angle) or 2 degrees (ANSI). Records are NCore objects: the generated
 * exports give their properties and item lists, save and load go through the NCore save format.
 */
#include "Standards.h"
#include <algorithm>
#include <cmath>
#include <cstring>

namespace
{
	uint8_t ToFmrAngle(uint8_t raw, int standard) { return standard == StdBdifAnsi ? (uint8_t)(lround(raw * 180.0 / 256.0) % 180) : raw; }
	uint8_t FromFmrAngle(uint8_t angle, int standard) { return standard == StdBdifAnsi ? (uint8_t)(lround(angle * 256.0 / 180.0) & 0xFF) : angle; }
	int32_t ToFmrDir(int32_t raw, int standard) { return raw < 0 ? raw : ToFmrAngle((uint8_t)raw, standard); }
	int32_t FromFmrDir(int32_t angle, int standard) { return angle < 0 ? angle : FromFmrAngle((uint8_t)angle, standard); }

	void CopyI32(HNObject from, HNObject to, const char *name, int kind, size_t size)
	{
		int32_t v = NStubGetI32(from, name);
		NStubSet(to, name, kind, &v, size);
	}

	// The four and eight neighbours of each minutia of an FMCRecord: one item of 4 or 8 a minutia in the list
	// MinutiaFourNeighbors or MinutiaEightNeighbors; a neighbour never set is Empty (index -1, ridge count 255).
	// Both lists follow the changes of the minutiae collection.
	typedef StdNeighbor Neighbor;

	const char *NeighborList(int count) { return count == 4 ? "MinutiaFourNeighbors" : "MinutiaEightNeighbors"; }

	__attribute__((constructor)) void FollowFMCRecordMinutiae()
	{
		for (int count : { 4, 8 }) StdFollowMinutiae(FMCRecordTypeOf, NeighborList(count), count, 255);
	}

	std::vector<Neighbor> Neighbors(HNObject h, int32_t minutiaIndex, int count)
	{
		std::vector<Neighbor> out(count, Neighbor{ -1, 255 });
		if (minutiaIndex < NStubListCount(h, NeighborList(count))) NStubListGet(h, NeighborList(count), minutiaIndex, NSK_BLOB, out.data(), count * sizeof(Neighbor));
		return out;
	}

	// The first finger record of the subject's template.
	NResult SubjectFingers(HNObject hSubject, std::vector<HNObject> &fingers)
	{
		NResult r = NStubCheckObject(hSubject, NULL, "hSubject");
		if (r < 0) return r;
		fingers = StdTemplateFingers(NStubGetObj(hSubject, "Template"));
		return fingers.empty() ? NStubError(N_E_INVALID_OPERATION, "The subject's template holds no finger record") : N_OK;
	}

	// Sorts the minutiae of an FMCRecord: by X then Y (CartesianXY), Y then X (CartesianYX), angle, or distance
	// from their centre (Polar), ascending unless Descending.
	NResult Sort(HNObject h, int32_t order)
	{
		int32_t key = order & ~(1 | 2 | 32);
		if (key == 0) return N_OK;
		if (key != 4 && key != 8 && key != 12 && key != 16) return NStubErrorParam(N_E_ARGUMENT, "order", "Minutia order %d is not valid", order);
		std::vector<StdFmrMinutia> ms = StdStructs<StdFmrMinutia>(h, "Minutia");
		double cx = 0, cy = 0;
		for (const StdFmrMinutia &m : ms)
		{
			cx += m.x / (double)ms.size();
			cy += m.y / (double)ms.size();
		}
		auto value = [&](const StdFmrMinutia &m, int part) -> double {
			switch (key)
			{
			case 4: return part == 0 ? m.x : m.y;
			case 8: return part == 0 ? m.y : m.x;
			case 12: return part == 0 ? m.angle : m.x;
			default: return part == 0 ? std::hypot(m.x - cx, m.y - cy) : m.angle;
			}
		};
		bool descending = (order & 2) != 0;
		std::vector<int32_t> from(ms.size()), to(ms.size());
		for (size_t i = 0; i < from.size(); i++) from[i] = (int32_t)i;
		std::stable_sort(from.begin(), from.end(), [&](int32_t a, int32_t b) {
			for (int part = 0; part < 2; part++)
			{
				double va = value(ms[a], part), vb = value(ms[b], part);
				if (va != vb) return descending ? va > vb : va < vb;
			}
			return false;
		});
		for (size_t i = 0; i < from.size(); i++) to[from[i]] = (int32_t)i;
		NStubListClear(h, "Minutia");
		for (int32_t i : from) StdAddStruct(h, "Minutia", ms[i]);
		// The neighbours follow their minutiae and name them by their new places.
		for (int count : { 4, 8 })
		{
			std::vector<std::vector<Neighbor>> all;
			for (int32_t i : from) all.push_back(Neighbors(h, i, count));
			NStubListClear(h, NeighborList(count));
			for (std::vector<Neighbor> &n : all)
			{
				for (Neighbor &x : n) x.index = x.index < 0 ? x.index : to[x.index];
				NStubListInsert(h, NeighborList(count), -1, NSK_BLOB, n.data(), count * sizeof(Neighbor));
			}
		}
		return N_OK;
	}

	NResult NewFMC(HNObject nf, int32_t standard, uint16_t version, int32_t format, int32_t order, HNObject *ph)
	{
		if (!ph) return NStubErrorNull("hRecord");
		HNObject o = StdNew(FMCRecordTypeOf);
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NStubSet(o, "Standard", NSK_I32, &standard, sizeof(standard));
		StdSetVersion(o, version);
		NStubSet(o, "MinutiaFormat", NSK_I32, &format, sizeof(format));
		CopyI32(nf, o, "ImpressionType", NSK_I32, 4);
		StdNFToFmr(nf, o, standard);
		NResult r = Sort(o, order);
		if (r < 0)
		{
			NObjectUnref(o);
			return r;
		}
		*ph = o;
		return N_OK;
	}
}

// ---- shared conversions (Standards.h) ----

HNObject StdNewNFRecord(uint16_t width, uint16_t height, uint16_t horzResolution, uint16_t vertResolution)
{
	HNObject nf = StdNew(NFRecordTypeOf);
	if (!nf) return NULL;
	NStubSet(nf, "Width", NSK_U16, &width, 2);
	NStubSet(nf, "Height", NSK_U16, &height, 2);
	NStubSet(nf, "HorzResolution", NSK_U16, &horzResolution, 2);
	NStubSet(nf, "VertResolution", NSK_U16, &vertResolution, 2);
	return nf;
}

// The minutiae, cores and deltas of an NFRecord into the lists of a finger view or an FMCRecord.
void StdNFToFmr(HNObject nf, HNObject target, int standard)
{
	for (const StdNFMinutia &m : StdStructs<StdNFMinutia>(nf, "Minutia"))
		StdAddStruct(target, "Minutia", StdFmrMinutia{ m.x, m.y, m.type, ToFmrAngle(m.rawAngle, standard), m.quality });
	for (const StdNFCore &c : StdStructs<StdNFCore>(nf, "Core")) StdAddStruct(target, "Core", StdFmrCore{ c.x, c.y, ToFmrDir(c.rawAngle, standard) });
	for (const StdNFDelta &d : StdStructs<StdNFDelta>(nf, "Delta"))
		StdAddStruct(target, "Delta", StdFmrDelta{ d.x, d.y, ToFmrDir(d.rawAngle1, standard), ToFmrDir(d.rawAngle2, standard), ToFmrDir(d.rawAngle3, standard) });
	CopyI32(nf, target, "Position", NSK_I32, 4);
	CopyI32(nf, target, "ImpressionType", NSK_I32, 4);
	CopyI32(nf, target, "Quality", NSK_U8, 1);
}

void StdFmrToNF(HNObject source, int standard, HNObject nf)
{
	for (const StdFmrMinutia &m : StdStructs<StdFmrMinutia>(source, "Minutia"))
		StdAddStruct(nf, "Minutia", StdNFMinutia{ m.x, m.y, m.type, FromFmrAngle(m.angle, standard), m.quality, 255, 255 });
	for (const StdFmrCore &c : StdStructs<StdFmrCore>(source, "Core")) StdAddStruct(nf, "Core", StdNFCore{ c.x, c.y, FromFmrDir(c.angle, standard) });
	for (const StdFmrDelta &d : StdStructs<StdFmrDelta>(source, "Delta"))
		StdAddStruct(nf, "Delta", StdNFDelta{ d.x, d.y, FromFmrDir(d.angle1, standard), FromFmrDir(d.angle2, standard), FromFmrDir(d.angle3, standard) });
	if (NStubHas(source, "Position")) CopyI32(source, nf, "Position", NSK_I32, 4);
	if (NStubHas(source, "ImpressionType")) CopyI32(source, nf, "ImpressionType", NSK_I32, 4);
	if (NStubHas(source, "Quality")) CopyI32(source, nf, "Quality", NSK_U8, 1);
}

// An FMRecord with one finger view a finger record; its size is that of the largest record.
HNObject StdNewFMRecord(int standard, uint16_t version, const std::vector<HNObject> &nfRecords)
{
	HNObject fm = StdNew(FMRecordTypeOf);
	if (!fm) return NULL;
	int32_t std = standard;
	NStubSet(fm, "Standard", NSK_I32, &std, sizeof(std));
	StdSetVersion(fm, version);
	uint16_t sx = 0, sy = 0;
	for (HNObject nf : nfRecords)
	{
		sx = std::max(sx, (uint16_t)NStubGetI32(nf, "Width"));
		sy = std::max(sy, (uint16_t)NStubGetI32(nf, "Height"));
		HNObject view = StdNew(FmrFingerViewTypeOf);
		if (!view) continue;
		StdNFToFmr(nf, view, standard);
		StdAppend(fm, "FingerView", view);
		NObjectUnref(view);
	}
	NStubSet(fm, "SizeX", NSK_U16, &sx, 2);
	NStubSet(fm, "SizeY", NSK_U16, &sy, 2);
	return fm;
}

HNObject StdFmrViewToNF(HNObject hFM, HNObject hView)
{
	HNObject nf = StdNewNFRecord(NStubGetI32(hFM, "SizeX"), NStubGetI32(hFM, "SizeY"), 500, 500);
	if (nf) StdFmrToNF(hView, NStubGetI32(hFM, "Standard"), nf);
	return nf;
}

// ---- FMRecord ----

BIO_API NResult FMRecordCreateFromMemoryN(HNObject hBuffer, uint32_t, int32_t, size_t *pSize, HNObject *ph)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size;
	const void *data = NStubBufferPtr(hBuffer, &size);
	return StdLoad(FMRecordTypeOf, data ? data : "", size, pSize, ph);
}

BIO_API NResult NSubjectToFMRecordEx(HNObject hSubject, int32_t standard, uint16_t version, uint32_t, HNObject *ph)
{
	if (!ph) return NStubErrorNull("hValue");
	std::vector<HNObject> fingers;
	NResult r = SubjectFingers(hSubject, fingers);
	if (r >= 0)
	{
		*ph = StdNewFMRecord(standard, version, fingers);
		if (!*ph) r = NStubError(N_E_OUT_OF_MEMORY, NULL);
	}
	StdRelease(fingers);
	return r;
}

// ---- FMCRecord ----

BIO_API NResult FMCRecordCreateFromNFRecord(HNObject hNF, int32_t standard, uint16_t version, int32_t format, int32_t order, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(hNF, NULL, "hNFRecord");
	return r < 0 ? r : NewFMC(hNF, standard, version, format, order, ph);
}

BIO_API NResult NSubjectToFMCRecord(HNObject hSubject, int32_t standard, uint16_t version, int32_t format, HNObject *ph)
{
	std::vector<HNObject> fingers;
	NResult r = SubjectFingers(hSubject, fingers);
	if (r >= 0) r = NewFMC(fingers[0], standard, version, format, 0, ph);
	StdRelease(fingers);
	return r;
}

BIO_API NResult FMCRecordToNFRecord(HNObject h, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hNFRecord");
	HNObject nf = StdNewNFRecord(0, 0, 500, 500);
	if (!nf) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	StdFmrToNF(h, NStubGetI32(h, "Standard"), nf);
	*ph = nf;
	return N_OK;
}

BIO_API NResult FMCRecordCreateFromFMCRecord(HNObject hSrc, int32_t standard, uint16_t version, int32_t format, uint32_t, HNObject *ph)
{
	NResult r = NStubCheckObject(hSrc, NULL, "hSrcRecord");
	if (r < 0) return r;
	HNObject nf = NULL;
	r = FMCRecordToNFRecord(hSrc, 0, &nf);
	if (r < 0) return r;
	r = NewFMC(nf, standard, version, format, 0, ph);
	NObjectUnref(nf);
	return r;
}

BIO_API NResult FMCRecordCreateFromMemory(const void *buffer, size_t bufferSize, int32_t, uint16_t, int32_t, uint32_t, size_t *pSize, HNObject *ph)
{
	return StdLoad(FMCRecordTypeOf, buffer, bufferSize, pSize, ph);
}

BIO_API NResult FMCRecordCreateFromMemoryN(HNObject hBuffer, int32_t, uint16_t, int32_t, uint32_t, size_t *pSize, HNObject *ph)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size;
	const void *data = NStubBufferPtr(hBuffer, &size);
	return StdLoad(FMCRecordTypeOf, data ? data : "", size, pSize, ph);
}

BIO_API NResult FMCRecordSortMinutiae(HNObject h, int32_t order)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	return r < 0 ? r : Sort(h, order);
}

// Unique: no two minutiae at the same place.
BIO_API NResult FMCRecordValidateMinutiaeUniqueness(HNObject h, NBool *pValue)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	std::vector<StdFmrMinutia> ms = StdStructs<StdFmrMinutia>(h, "Minutia");
	*pValue = 1;
	for (size_t i = 0; i < ms.size(); i++)
		for (size_t j = i + 1; j < ms.size(); j++)
			if (ms[i].x == ms[j].x && ms[i].y == ms[j].y) *pValue = 0;
	return N_OK;
}

namespace
{
	NResult CheckNeighbor(HNObject h, int32_t minutiaIndex, int32_t index, int count)
	{
		NResult r = NStubCheckObject(h, NULL, "hRecord");
		if (r < 0) return r;
		int32_t minutiae = NStubListCount(h, "Minutia");
		if (minutiaIndex < 0 || minutiaIndex >= minutiae) return NStubErrorIndex("minutiaIndex", minutiaIndex, minutiae);
		return index < 0 || index >= count ? NStubErrorIndex("index", index, count) : N_OK;
	}

	NResult GetNeighbor(HNObject h, int32_t minutiaIndex, int32_t index, Neighbor *pValue, int count)
	{
		NResult r = CheckNeighbor(h, minutiaIndex, index, count);
		if (r < 0) return r;
		if (!pValue) return NStubErrorNull("value");
		*pValue = Neighbors(h, minutiaIndex, count)[index];
		return N_OK;
	}

	NResult GetNeighbors(HNObject h, int32_t minutiaIndex, Neighbor **parValues, int32_t *pCount, int count)
	{
		NResult r = CheckNeighbor(h, minutiaIndex, 0, count);
		if (r < 0) return r;
		if (!parValues || !pCount) return NStubErrorNull(parValues ? "valueCount" : "arMinutiaNeighbors");
		if (!(*parValues = (Neighbor *)NAlloc(count * sizeof(Neighbor)))) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		memcpy(*parValues, Neighbors(h, minutiaIndex, count).data(), count * sizeof(Neighbor));
		*pCount = count;
		return N_OK;
	}

	// A neighbour is another minutia of the record, or Empty (index -1).
	NResult SetNeighbor(HNObject h, int32_t minutiaIndex, int32_t index, const Neighbor *pValue, int count)
	{
		NResult r = CheckNeighbor(h, minutiaIndex, index, count);
		if (r < 0) return r;
		if (!pValue) return NStubErrorNull("value");
		if (pValue->index < -1 || pValue->index >= NStubListCount(h, "Minutia") || pValue->index == minutiaIndex)
			return NStubErrorParam(N_E_ARGUMENT, "value", "Neighbour %d is not another minutia of the record", pValue->index);
		std::vector<Neighbor> all = Neighbors(h, minutiaIndex, count), empty(count, Neighbor{ -1, 255 });
		all[index] = *pValue;
		while (NStubListCount(h, NeighborList(count)) <= minutiaIndex) NStubListInsert(h, NeighborList(count), -1, NSK_BLOB, empty.data(), count * sizeof(Neighbor));
		r = NStubListSet(h, NeighborList(count), minutiaIndex, NSK_BLOB, all.data(), count * sizeof(Neighbor));
		return r < 0 ? r : N_OK;
	}
}

BIO_API NResult FMCRecordGetMinutiaFourNeighbor(HNObject h, int32_t m, int32_t i, Neighbor *p) { return GetNeighbor(h, m, i, p, 4); }
BIO_API NResult FMCRecordGetMinutiaFourNeighbors(HNObject h, int32_t m, Neighbor **par, int32_t *pCount) { return GetNeighbors(h, m, par, pCount, 4); }
BIO_API NResult FMCRecordSetMinutiaFourNeighbor(HNObject h, int32_t m, int32_t i, const Neighbor *p) { return SetNeighbor(h, m, i, p, 4); }
BIO_API NResult FMCRecordGetMinutiaEightNeighbor(HNObject h, int32_t m, int32_t i, Neighbor *p) { return GetNeighbor(h, m, i, p, 8); }
BIO_API NResult FMCRecordGetMinutiaEightNeighbors(HNObject h, int32_t m, Neighbor **par, int32_t *pCount) { return GetNeighbors(h, m, par, pCount, 8); }
BIO_API NResult FMCRecordSetMinutiaEightNeighbor(HNObject h, int32_t m, int32_t i, const Neighbor *p) { return SetNeighbor(h, m, i, p, 8); }

// ---- FMCard: minutiae of an NFRecord in the card formats ----
// Normal size, 5 bytes a minutia: type (2 bits) and x (14 bits), y (16 bits), angle (256 a turn).
// Compact size, 3 bytes a minutia: x and y in 0.1 mm, type (2 bits) and angle (6 bits, 64 a turn).

namespace
{
	// Minutiae with angles 256 a turn (ISO) in a card format, compact size at the resolutions given.
	std::string EncodeCard(const std::vector<StdFmrMinutia> &ms, bool normal, int hr, int vr)
	{
		std::string out;
		for (const StdFmrMinutia &m : ms)
		{
			if (normal)
			{
				out += (char)((m.type & 3) << 6 | ((m.x >> 8) & 0x3F));
				out += (char)(m.x & 0xFF);
				out += (char)(m.y >> 8);
				out += (char)(m.y & 0xFF);
				out += (char)m.angle;
			}
			else
			{
				out += (char)std::min(255L, lround(m.x * 254.0 / (hr ? hr : 500)));
				out += (char)std::min(255L, lround(m.y * 254.0 / (vr ? vr : 500)));
				out += (char)((m.type & 3) << 6 | (m.angle >> 2));
			}
		}
		return out;
	}

	// And back (compact size at 500 ppi).
	NResult DecodeCard(const uint8_t *p, size_t size, bool normal, std::vector<StdFmrMinutia> &out)
	{
		if (!p && size) return NStubErrorNull("buffer");
		size_t each = normal ? 5 : 3;
		if (size % each) return NStubError(N_E_FORMAT, "%zu bytes are not whole %s size minutiae", size, normal ? "normal" : "compact");
		for (size_t i = 0; i < size; i += each)
		{
			const uint8_t *m = p + i;
			if (normal) out.push_back(StdFmrMinutia{ (uint16_t)((m[0] & 0x3F) << 8 | m[1]), (uint16_t)(m[2] << 8 | m[3]), m[0] >> 6, m[4], 0 });
			else out.push_back(StdFmrMinutia{ (uint16_t)lround(m[0] * 500 / 254.0), (uint16_t)lround(m[1] * 500 / 254.0), m[2] >> 6, (uint8_t)((m[2] & 0x3F) << 2), 0 });
		}
		return N_OK;
	}

	NResult CardBytes(HNObject hNF, int32_t order, bool normal, std::string &out)
	{
		NResult r = NStubCheckObject(hNF, NULL, "hNFRecord");
		if (r < 0) return r;
		HNObject fmc = NULL;
		r = NewFMC(hNF, StdBdifIso, 0x0200, normal ? 1 : 0, order, &fmc);
		if (r < 0) return r;
		out = EncodeCard(StdStructs<StdFmrMinutia>(fmc, "Minutia"), normal, NStubGetI32(hNF, "HorzResolution"), NStubGetI32(hNF, "VertResolution"));
		NObjectUnref(fmc);
		return N_OK;
	}

	NResult WriteCard(HNObject hNF, int32_t order, bool normal, HNObject hBuffer, size_t *pSize)
	{
		if (!pSize) return NStubErrorNull("size");
		std::string bytes;
		NResult r = CardBytes(hNF, order, normal, bytes);
		if (r < 0) return r;
		*pSize = bytes.size();
		if (!hBuffer) return N_OK;
		size_t capacity;
		void *p = NStubBufferPtr(hBuffer, &capacity);
		if (capacity < bytes.size()) return NStubErrorParam(N_E_ARGUMENT, "buffer", "The buffer holds %zu bytes, %zu are needed", capacity, bytes.size());
		memcpy(p, bytes.data(), bytes.size());
		return N_OK;
	}

	NResult WriteCardToMemory(HNObject hNF, int32_t order, bool normal, HNObject *phBuffer)
	{
		if (!phBuffer) return NStubErrorNull("hBuffer");
		std::string bytes;
		NResult r = CardBytes(hNF, order, normal, bytes);
		if (r < 0) return r;
		*phBuffer = NStubBufferCreate(bytes.data(), bytes.size());
		return N_OK;
	}

	NResult ReadCard(const uint8_t *p, size_t size, bool normal, size_t *pSize, HNObject *ph)
	{
		if (!ph) return NStubErrorNull("hNFRecord");
		std::vector<StdFmrMinutia> ms;
		NResult r = DecodeCard(p, size, normal, ms);
		if (r < 0) return r;
		HNObject nf = StdNewNFRecord(0, 0, 500, 500);
		if (!nf) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		for (const StdFmrMinutia &m : ms) StdAddStruct(nf, "Minutia", StdNFMinutia{ m.x, m.y, m.type, m.angle, 0, 255, 255 });
		if (pSize) *pSize = size;
		*ph = nf;
		return N_OK;
	}

	NResult ReadCardN(HNObject hBuffer, bool normal, size_t *pSize, HNObject *ph)
	{
		if (!hBuffer) return NStubErrorNull("hBuffer");
		size_t size;
		const uint8_t *p = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
		return ReadCard(p, size, normal, pSize, ph);
	}
}

BIO_API NResult FMCardWriteNormalSizeMinutiaeN(HNObject hNF, int32_t order, HNObject hBuffer, uint32_t, size_t *pSize) { return WriteCard(hNF, order, true, hBuffer, pSize); }
BIO_API NResult FMCardWriteCompactSizeMinutiaeN(HNObject hNF, int32_t order, HNObject hBuffer, uint32_t, size_t *pSize) { return WriteCard(hNF, order, false, hBuffer, pSize); }
BIO_API NResult FMCardWriteNormalSizeMinutiaeToMemoryN(HNObject hNF, int32_t order, uint32_t, HNObject *ph) { return WriteCardToMemory(hNF, order, true, ph); }
BIO_API NResult FMCardWriteCompactSizeMinutiaeToMemoryN(HNObject hNF, int32_t order, uint32_t, HNObject *ph) { return WriteCardToMemory(hNF, order, false, ph); }
BIO_API NResult FMCardReadNormalSizeMinutiaeN(HNObject hBuffer, int32_t, uint32_t, size_t *pSize, HNObject *ph) { return ReadCardN(hBuffer, true, pSize, ph); }
BIO_API NResult FMCardReadCompactSizeMinutiaeN(HNObject hBuffer, int32_t, uint32_t, size_t *pSize, HNObject *ph) { return ReadCardN(hBuffer, false, pSize, ph); }
BIO_API NResult FMCardReadNormalSizeMinutiaeEx(const uint8_t *buffer, size_t size, int32_t, uint32_t, size_t *pSize, HNObject *ph) { return ReadCard(buffer, size, true, pSize, ph); }
BIO_API NResult FMCardReadCompactSizeMinutiaeEx(const uint8_t *buffer, size_t size, int32_t, uint32_t, size_t *pSize, HNObject *ph) { return ReadCard(buffer, size, false, pSize, ph); }

// ---- FMCRecord minutiae buffer: the record's minutiae in its card format (MinutiaFormat) ----

BIO_API NResult FMCRecordGetMinutiaeBuffer(HNObject h, HNObject *ph)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!ph) return NStubErrorNull("hBuffer");
	std::vector<StdFmrMinutia> ms = StdStructs<StdFmrMinutia>(h, "Minutia");
	for (StdFmrMinutia &m : ms) m.angle = FromFmrAngle(m.angle, NStubGetI32(h, "Standard"));
	std::string bytes = EncodeCard(ms, NStubGetI32(h, "MinutiaFormat") == 1, 500, 500);
	*ph = NStubBufferCreate(bytes.data(), bytes.size());
	return N_OK;
}

// The minutiae of the bytes replace the record's (and their neighbours).
BIO_API NResult FMCRecordSetMinutiaeBuffer(HNObject h, HNObject hBuffer)
{
	NResult r = NStubCheckObject(h, NULL, "hRecord");
	if (r < 0) return r;
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	std::vector<StdFmrMinutia> ms;
	r = DecodeCard(p, size, NStubGetI32(h, "MinutiaFormat") == 1, ms);
	if (r < 0) return r;
	NStubListClear(h, "Minutia");
	NStubListClear(h, NeighborList(4));
	NStubListClear(h, NeighborList(8));
	for (StdFmrMinutia &m : ms)
	{
		m.angle = ToFmrAngle(m.angle, NStubGetI32(h, "Standard"));
		StdAddStruct(h, "Minutia", m);
	}
	return N_OK;
}
