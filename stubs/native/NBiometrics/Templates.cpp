/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the record getters and the
 * size calculation of the multi-record templates (NFTemplate, NLTemplate, NETemplate, NSTemplate)
 * and the NFRecord/NLRecord members that work on a whole record (copy to a template size, sort,
 * truncate, crop, maximum size, NFIQ, minutia neighbours). Records are added by the generated
 * Add/Insert/Set exports to the template's "Record" list; GetRecordEx reads that same list (its
 * name carries an "Ex" that the other exports of the collection do not).
 * An NFRecord keeps beside its list "Minutia" the list "MinutiaNeighbors": entry i holds the 8
 * neighbour slots of minutia i (a minutia with no entry has empty slots, index -1). A minutia shows
 * as many slots as the record's RidgeCountsType names (4 or 8, else none). Sorting, truncating and
 * cropping keep each minutia's slots with it and renumber the indexes in them; so do the changes of
 * the minutiae collection, through StdFollowMinutiae (which serves the FMCRecord neighbours too).
 */
#include "Standards.h"
#include <algorithm>
#include <cmath>

extern "C"
{
	NResult NFRecordCreateEx(NBool isPalm, uint16_t width, uint16_t height, uint16_t horzResolution, uint16_t vertResolution, uint32_t flags, HNObject *phRecord);
	NResult NLRecordTypeOf(HNObject *);
	NResult NFTemplateCreateEx(NBool isPalm, uint32_t flags, HNObject *ph);
	NResult NLTemplateCreateEx(uint32_t flags, HNObject *ph);
	NResult NETemplateCreateEx(uint32_t flags, HNObject *ph);
	NResult NSTemplateCreateEx(uint32_t flags, HNObject *ph);
}

static NResult GetRecord(HNObject hTemplate, int32_t index, HNObject *phValue)
{
	NResult r = NStubCheckObject(hTemplate, NULL, "hTemplate");
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("value");
	return NStubListGet(hTemplate, "Record", index, NSK_OBJ, phValue, sizeof(HNObject));
}

BIO_API NResult NFTemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }
BIO_API NResult NLTemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }
BIO_API NResult NETemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }
BIO_API NResult NSTemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }

namespace
{
	// The saved size of `o` (the NCore format); o is released.
	NResult SavedSize(HNObject o, size_t *pSize)
	{
		void *data = NULL;
		NResult r = NStubObjectSave(o, &data, pSize);
		NFree(data);
		NObjectUnref(o);
		return r;
	}

	// The size of a template (new from `r`/`t`) holding records of the given sizes: the template saved
	// with as many empty placeholder records, less theirs, plus the given ones.
	NResult TemplateSize(NResult r, HNObject t, int32_t count, const size_t *sizes, size_t *pSize)
	{
		if (r < 0) return r;
		if (!pSize || (count > 0 && !sizes)) r = NStubErrorNull(pSize ? "arRecordSizes" : "size");
		else if (count < 0) r = NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "recordCount", "recordCount is negative (%d)", count);
		size_t placeholder = 0, total = 0;
		if (r >= 0) r = SavedSize(NStubObjectCreateByName("NObject"), &placeholder);
		for (int32_t i = 0; r >= 0 && i < count; i++)
		{
			HNObject p = NStubObjectCreateByName("NObject");
			r = NStubListInsert(t, "Record", -1, NSK_OBJ, &p, 0);
			NObjectUnref(p);
			total += sizes[i] - placeholder;
		}
		if (r < 0)
		{
			NObjectUnref(t);
			return r;
		}
		r = SavedSize(t, pSize);
		*pSize += total;
		return r;
	}
}

BIO_API NResult NFTemplateCalculateSize(NBool isPalm, int32_t count, const size_t *sizes, size_t *pSize)
{
	HNObject t = NULL;
	NResult r = NFTemplateCreateEx(isPalm, 0, &t);
	return TemplateSize(r, t, count, sizes, pSize);
}

#define CALCULATE_SIZE(T) \
	BIO_API NResult T##CalculateSize(int32_t count, const size_t *sizes, size_t *pSize) \
	{ \
		HNObject t = NULL; \
		NResult r = T##CreateEx(0, &t); \
		return TemplateSize(r, t, count, sizes, pSize); \
	}

CALCULATE_SIZE(NLTemplate)
CALCULATE_SIZE(NETemplate)
CALCULATE_SIZE(NSTemplate)

/* ---- NFRecord ---- */

namespace
{
	typedef StdNeighbor Neighbor;
	struct Slots { Neighbor n[8]; };
	struct DoubleCore { uint16_t x, y; };                            // NFDoubleCore
	static_assert(sizeof(Neighbor) == 8 && sizeof(Slots) == 64, "NFMinutiaNeighbor");

	enum { ConvexHull = 0, CenterOfMass = 1, QualityAndCenterOfMass = 2 }; // NFMinutiaTruncationAlgorithm

	NResult CheckRecord(HNObject h, StdTypeOfProc typeOf, const char *param)
	{
		HNObject type = NULL;
		typeOf(&type);
		return NStubCheckObject(h, type, param);
	}

	// The neighbour slots a minutia shows under the record's RidgeCountsType (its "WithIndexes" bit aside).
	int32_t SlotCount(HNObject h)
	{
		int32_t type = NStubGetI32(h, "RidgeCountsType") & ~4;
		return type == 1 ? 4 : type == 2 ? 8 : 0;
	}

	Slots EmptySlots()
	{
		Slots s;
		for (Neighbor &n : s.n) n = Neighbor{ -1, 0, { 0, 0, 0 } };
		return s;
	}

	Slots SlotsOf(HNObject h, int32_t minutia)
	{
		Slots s = EmptySlots();
		if (minutia < NStubListCount(h, "MinutiaNeighbors")) NStubListGet(h, "MinutiaNeighbors", minutia, NSK_BLOB, &s, sizeof(s));
		return s;
	}

	// Checks the record, the minutia index and (given one) the neighbour slot.
	NResult CheckNeighbor(HNObject h, int32_t minutia, const int32_t *slot = NULL)
	{
		NResult r = CheckRecord(h, NFRecordTypeOf, "hRecord");
		if (r < 0) return r;
		int32_t count = NStubListCount(h, "Minutia"), slots = SlotCount(h);
		if (minutia < 0 || minutia >= count) return NStubErrorIndex("minutiaIndex", minutia, count);
		if (slot && (*slot < 0 || *slot >= slots)) return NStubErrorIndex("index", *slot, slots);
		return N_OK;
	}

	void Centre(const std::vector<StdNFMinutia> &ms, double &cx, double &cy)
	{
		cx = cy = 0;
		for (const StdNFMinutia &m : ms) cx += m.x, cy += m.y;
		if (!ms.empty()) cx /= ms.size(), cy /= ms.size();
	}

	// Keeps the minutiae at the old indexes `keep`, in that order, moved by (-dx, -dy), each with its
	// neighbour slots renumbered (a neighbour that is gone leaves an empty slot).
	void KeepMinutiae(HNObject h, const std::vector<int32_t> &keep, int32_t dx = 0, int32_t dy = 0)
	{
		std::vector<StdNFMinutia> ms = StdStructs<StdNFMinutia>(h, "Minutia");
		std::vector<int32_t> newIndex(ms.size(), -1);
		std::vector<Slots> slots;
		for (size_t i = 0; i < keep.size(); i++) newIndex[keep[i]] = (int32_t)i, slots.push_back(SlotsOf(h, keep[i]));
		bool hasSlots = NStubListCount(h, "MinutiaNeighbors") > 0;
		NStubListClear(h, "Minutia");
		NStubListClear(h, "MinutiaNeighbors");
		for (size_t i = 0; i < keep.size(); i++)
		{
			StdNFMinutia m = ms[keep[i]];
			m.x = (uint16_t)(m.x - dx), m.y = (uint16_t)(m.y - dy);
			StdAddStruct(h, "Minutia", m);
			for (Neighbor &n : slots[i].n)
				if (n.index >= 0) n = newIndex[n.index] >= 0 ? Neighbor{ newIndex[n.index], n.ridgeCount, { 0, 0, 0 } } : EmptySlots().n[0];
			if (hasSlots) StdAddStruct(h, "MinutiaNeighbors", slots[i]);
		}
	}

	// Indexes (into ms) of the convex hull of the points `of` (monotone chain).
	std::vector<int32_t> Hull(const std::vector<StdNFMinutia> &ms, std::vector<int32_t> of)
	{
		if (of.size() < 3) return of;
		std::sort(of.begin(), of.end(), [&](int32_t a, int32_t b) { return ms[a].x != ms[b].x ? ms[a].x < ms[b].x : ms[a].y < ms[b].y; });
		auto cross = [&](int32_t o, int32_t a, int32_t b) { return (long)(ms[a].x - ms[o].x) * (ms[b].y - ms[o].y) - (long)(ms[a].y - ms[o].y) * (ms[b].x - ms[o].x); };
		std::vector<int32_t> hull(2 * of.size());
		size_t k = 0;
		for (size_t i = 0; i < of.size(); i++)
		{
			while (k >= 2 && cross(hull[k - 2], hull[k - 1], of[i]) <= 0) k--;
			hull[k++] = of[i];
		}
		for (size_t i = of.size() - 1, t = k + 1; i > 0; i--)
		{
			while (k >= t && cross(hull[k - 2], hull[k - 1], of[i - 1]) <= 0) k--;
			hull[k++] = of[i - 1];
		}
		hull.resize(k - 1);
		return hull;
	}

	// Keeps at most maxCount of the minutiae of quality at least `threshold`: ConvexHull peels the outermost
	// ones (the hull, farthest from the centre of mass first), CenterOfMass keeps the nearest to the centre,
	// QualityAndCenterOfMass the best, the nearer first among equals. The kept ones stay in record order.
	NResult Truncate(HNObject h, int32_t algorithm, int32_t maxCount, int32_t threshold)
	{
		NResult r = CheckRecord(h, NFRecordTypeOf, "hRecord");
		if (r < 0) return r;
		if (maxCount < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "maxCount", "maxCount is negative (%d)", maxCount);
		if (algorithm < ConvexHull || algorithm > QualityAndCenterOfMass) return NStubErrorParam(N_E_ARGUMENT, "minutiaeTruncation", "%d is not a minutia truncation algorithm", algorithm);
		std::vector<StdNFMinutia> ms = StdStructs<StdNFMinutia>(h, "Minutia");
		double cx, cy;
		Centre(ms, cx, cy);
		auto distance = [&](int32_t i) { return std::hypot(ms[i].x - cx, ms[i].y - cy); };
		auto farther = [&](int32_t a, int32_t b) { return distance(a) > distance(b); };
		std::vector<int32_t> keep;
		for (int32_t i = 0; i < (int32_t)ms.size(); i++)
			if (ms[i].quality >= threshold) keep.push_back(i);
		while (algorithm == ConvexHull && keep.size() > (size_t)maxCount)
		{
			std::vector<int32_t> hull = Hull(ms, keep);
			std::sort(hull.begin(), hull.end(), farther);
			hull.resize(std::min(hull.size(), keep.size() - maxCount));
			for (int32_t i : hull) keep.erase(std::find(keep.begin(), keep.end(), i));
		}
		if (algorithm != ConvexHull && keep.size() > (size_t)maxCount)
		{
			std::stable_sort(keep.begin(), keep.end(), [&](int32_t a, int32_t b)
				{ return algorithm == QualityAndCenterOfMass && ms[a].quality != ms[b].quality ? ms[a].quality > ms[b].quality : distance(a) < distance(b); });
			keep.resize(maxCount);
			std::sort(keep.begin(), keep.end());
		}
		KeepMinutiae(h, keep);
		return N_OK;
	}

	// The largest number of minutiae a record of the template size keeps (Compact half of Small).
	int32_t MinutiaCap(int32_t templateSize)
	{
		return templateSize == 0 ? 32 : templateSize == 64 || templateSize == 128 || templateSize == 256 ? templateSize : -1;
	}

	// NFIQ by version (NVersion: major in the high byte): 1.0 gives 0 (unknown) .. 5, 2.0 and 2.1 give 0 .. 100.
	const uint16_t NfiqVersions[] = { 0x0100, 0x0200, 0x0201 };

	NResult NfiqKey(HNObject h, uint16_t version, std::string &key)
	{
		NResult r = CheckRecord(h, NFRecordTypeOf, "hRecord");
		if (r < 0) return r;
		if (std::find(std::begin(NfiqVersions), std::end(NfiqVersions), version) == std::end(NfiqVersions))
			return NStubErrorParam(N_E_ARGUMENT, "version", "NFIQ version %d.%d is not known", version >> 8, version & 0xFF);
		key = "Nfiq" + std::to_string(version >> 8) + "." + std::to_string(version & 0xFF);
		return N_OK;
	}

	template <typename T> void CropItems(HNObject h, const char *name, int32_t x, int32_t y, int32_t width, int32_t height)
	{
		std::vector<T> items = StdStructs<T>(h, name);
		NStubListClear(h, name);
		for (T item : items)
			if (item.x >= x && item.x < x + width && item.y >= y && item.y < y + height)
			{
				item.x = (uint16_t)(item.x - x), item.y = (uint16_t)(item.y - y);
				StdAddStruct(h, name, item);
			}
	}

	// A clone of the record (of the type typeOf gives) for a template size, with the given flags.
	NResult CopyRecord(HNObject hSrcRecord, StdTypeOfProc typeOf, int32_t dstTemplateSize, uint32_t flags, HNObject *phDstRecord)
	{
		NResult r = CheckRecord(hSrcRecord, typeOf, "hSrcRecord");
		if (r < 0) return r;
		if (!phDstRecord) return NStubErrorNull("hDstRecord");
		if (MinutiaCap(dstTemplateSize) < 0) return NStubErrorParam(N_E_ARGUMENT, "dstTemplateSize", "%d is not a template size", dstTemplateSize);
		if ((r = NStubObjectClone(hSrcRecord, phDstRecord)) < 0) return r;
		NStubSet(*phDstRecord, "Flags", NSK_U32, &flags, sizeof(flags));
		return N_OK;
	}
}

BIO_API NResult NFRecordCreateFromNFRecord(HNObject hSrcRecord, int32_t dstTemplateSize, uint32_t flags, HNObject *phDstRecord)
{
	NResult r = CopyRecord(hSrcRecord, NFRecordTypeOf, dstTemplateSize, flags, phDstRecord);
	if (r >= 0 && (r = Truncate(*phDstRecord, QualityAndCenterOfMass, MinutiaCap(dstTemplateSize), 0)) < 0)
	{
		NObjectUnref(*phDstRecord);
		*phDstRecord = NULL;
	}
	return r;
}

// A face record holds one fixed set of cell features here, so every template size keeps all of it.
BIO_API NResult NLRecordCreateFromNLRecord(HNObject hSrcRecord, int32_t dstTemplateSize, uint32_t flags, HNObject *phDstRecord)
{
	return CopyRecord(hSrcRecord, NLRecordTypeOf, dstTemplateSize, flags, phDstRecord);
}

BIO_API NResult NFRecordTruncateMinutiae(HNObject hRecord, int32_t maxCount) { return Truncate(hRecord, ConvexHull, maxCount, 0); }
BIO_API NResult NFRecordTruncateMinutiaeEx(HNObject hRecord, int32_t algorithm, int32_t maxCount) { return Truncate(hRecord, algorithm, maxCount, 0); }
BIO_API NResult NFRecordTruncateMinutiaeByQuality(HNObject hRecord, uint8_t threshold, int32_t maxCount) { return Truncate(hRecord, QualityAndCenterOfMass, maxCount, threshold); }

// NFMinutiaOrder: a key (CartesianXY, CartesianYX, Angle, Polar about the centre of mass, Quality, or
// Matching: the best quality first, then the nearest to the centre) and Ascending (default) or Descending.
BIO_API NResult NFRecordSortMinutiae(HNObject hRecord, int32_t order)
{
	NResult r = CheckRecord(hRecord, NFRecordTypeOf, "hRecord");
	if (r < 0) return r;
	uint32_t key = (uint32_t)order & ~3u;
	bool descending = (order & 2) != 0;
	if ((order & 3) == 3 || (key != 0 && key != 4 && key != 8 && key != 12 && key != 16 && key != 0x01000000u && key != 0x80000000u))
		return NStubErrorParam(N_E_ARGUMENT, "order", "0x%X is not a minutia order", (unsigned)order);
	if (key == 0) return N_OK;
	std::vector<StdNFMinutia> ms = StdStructs<StdNFMinutia>(hRecord, "Minutia");
	double cx, cy;
	Centre(ms, cx, cy);
	typedef std::pair<double, double> Key;
	std::vector<Key> keys;
	for (const StdNFMinutia &m : ms)
	{
		double d = std::hypot(m.x - cx, m.y - cy), a = std::atan2(m.y - cy, m.x - cx);
		keys.push_back(key == 4 ? Key(m.x, m.y) : key == 8 ? Key(m.y, m.x) : key == 12 ? Key(m.rawAngle, 0) : key == 16 ? Key(d, a)
			: key == 0x01000000u ? Key(m.quality, 0) : Key(-(double)m.quality, d));
	}
	std::vector<int32_t> keep(ms.size());
	for (size_t i = 0; i < keep.size(); i++) keep[i] = (int32_t)i;
	std::stable_sort(keep.begin(), keep.end(), [&](int32_t a, int32_t b) { return descending ? keys[b] < keys[a] : keys[a] < keys[b]; });
	KeepMinutiae(hRecord, keep);
	return N_OK;
}

BIO_API NResult NFRecordCropArea(HNObject hRecord, int32_t x, int32_t y, int32_t width, int32_t height)
{
	NResult r = CheckRecord(hRecord, NFRecordTypeOf, "hRecord");
	if (r < 0) return r;
	int32_t recordWidth = NStubGetI32(hRecord, "Width"), recordHeight = NStubGetI32(hRecord, "Height");
	if (x < 0 || y < 0 || width <= 0 || height <= 0 || (int64_t)x + width > recordWidth || (int64_t)y + height > recordHeight)
		return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "width", "The area (%d, %d, %d x %d) is not inside the record (%d x %d)", x, y, width, height, recordWidth, recordHeight);
	std::vector<StdNFMinutia> ms = StdStructs<StdNFMinutia>(hRecord, "Minutia");
	std::vector<int32_t> keep;
	for (int32_t i = 0; i < (int32_t)ms.size(); i++)
		if (ms[i].x >= x && ms[i].x < x + width && ms[i].y >= y && ms[i].y < y + height) keep.push_back(i);
	KeepMinutiae(hRecord, keep, x, y);
	CropItems<StdNFCore>(hRecord, "Core", x, y, width, height);
	CropItems<StdNFDelta>(hRecord, "Delta", x, y, width, height);
	CropItems<DoubleCore>(hRecord, "DoubleCore", x, y, width, height);
	uint16_t w = (uint16_t)width, h = (uint16_t)height;
	NStubSet(hRecord, "Width", NSK_U16, &w, sizeof(w));
	return NStubSet(hRecord, "Height", NSK_U16, &h, sizeof(h));
}

// The saved size of the fullest record of those counts: every member of the record set, each minutia
// with its neighbour slots when the ridge counts type has some. The saved format is the same for every
// version and minutia format, and these records hold no blocked orientations (boWidth x boHeight).
BIO_API NResult NFRecordGetMaxSize(int32_t version, NBool isPalm, int32_t minutiaFormat, int32_t minutiaCount, int32_t ridgeCountsType, int32_t coreCount,
	int32_t deltaCount, int32_t doubleCoreCount, int32_t boWidth, int32_t boHeight, size_t *pSize)
{
	if (!pSize) return NStubErrorNull("size");
	const int32_t counts[] = { version, minutiaCount, coreCount, deltaCount, doubleCoreCount, boWidth, boHeight };
	const char *names[] = { "version", "minutiaCount", "coreCount", "deltaCount", "doubleCoreCount", "boWidth", "boHeight" };
	for (int i = 0; i < 7; i++)
		if (counts[i] < 0 || (i == 0 && version > 3)) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, names[i], "%s is out of range (%d)", names[i], counts[i]);
	HNObject o = NULL;
	NResult r = NFRecordCreateEx(isPalm, 0xFFFF, 0xFFFF, 0xFFFF, 0xFFFF, 0, &o);
	if (r < 0) return r;
	int32_t i32 = 0;
	uint8_t u8 = 0;
	uint16_t u16 = 0;
	for (const char *name : { "Position", "ImpressionType", "PatternClass" }) NStubSet(o, name, NSK_I32, &i32, sizeof(i32));
	NStubSet(o, "RequiresUpdate", NSK_BOOL, &i32, sizeof(i32));
	NStubSet(o, "RidgeCountsType", NSK_I32, &ridgeCountsType, sizeof(int32_t));
	NStubSet(o, "MinutiaFormat", NSK_I32, &minutiaFormat, sizeof(int32_t));
	NStubSet(o, "Quality", NSK_U8, &u8, 1);
	NStubSet(o, "G", NSK_U8, &u8, 1);
	NStubSet(o, "CbeffProductType", NSK_U16, &u16, 2);
	std::string key;
	for (uint16_t v : NfiqVersions)
		if (NfiqKey(o, v, key) >= 0) NStubSet(o, key.c_str(), NSK_U8, &u8, 1);
	for (int32_t i = 0; i < minutiaCount; i++)
	{
		StdAddStruct(o, "Minutia", StdNFMinutia());
		if (SlotCount(o)) StdAddStruct(o, "MinutiaNeighbors", Slots());
	}
	for (int32_t i = 0; i < coreCount; i++) StdAddStruct(o, "Core", StdNFCore());
	for (int32_t i = 0; i < deltaCount; i++) StdAddStruct(o, "Delta", StdNFDelta());
	for (int32_t i = 0; i < doubleCoreCount; i++) StdAddStruct(o, "DoubleCore", DoubleCore());
	return SavedSize(o, pSize);
}

BIO_API NResult NFRecordGetNfiq(HNObject hRecord, uint16_t version, uint8_t *pValue)
{
	std::string key;
	NResult r = NfiqKey(hRecord, version, key);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	return NStubGet(hRecord, key.c_str(), NSK_U8, pValue, 1);
}

BIO_API NResult NFRecordSetNfiq(HNObject hRecord, uint16_t version, uint8_t value)
{
	std::string key;
	NResult r = NfiqKey(hRecord, version, key);
	if (r < 0) return r;
	int max = version == 0x0100 ? 5 : 100;
	if (value > max) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "NFIQ %d.%d values are 0 .. %d, not %d", version >> 8, version & 0xFF, max, value);
	return NStubSet(hRecord, key.c_str(), NSK_U8, &value, 1);
}

BIO_API NResult NFRecordGetMinutiaNeighborCount(HNObject hRecord, int32_t minutiaIndex, int32_t *pValue)
{
	NResult r = CheckNeighbor(hRecord, minutiaIndex);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = SlotCount(hRecord);
	return N_OK;
}

BIO_API NResult NFRecordGetMinutiaNeighbor(HNObject hRecord, int32_t minutiaIndex, int32_t index, Neighbor *pValue)
{
	NResult r = CheckNeighbor(hRecord, minutiaIndex, &index);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = SlotsOf(hRecord, minutiaIndex).n[index];
	return N_OK;
}

BIO_API NResult NFRecordGetMinutiaNeighbors(HNObject hRecord, int32_t minutiaIndex, Neighbor **parValues, int32_t *pCount)
{
	NResult r = CheckNeighbor(hRecord, minutiaIndex);
	if (r < 0) return r;
	if (!parValues || !pCount) return NStubErrorNull("arMinutiaNeighbors");
	int32_t n = SlotCount(hRecord);
	Slots s = SlotsOf(hRecord, minutiaIndex);
	*parValues = (Neighbor *)NAlloc(sizeof(Neighbor) * n + 1);
	if (!*parValues) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	std::copy(s.n, s.n + n, *parValues);
	*pCount = n;
	return N_OK;
}

// A neighbour is another minutia of the record, or -1 for an empty slot.
BIO_API NResult NFRecordSetMinutiaNeighbor(HNObject hRecord, int32_t minutiaIndex, int32_t index, const Neighbor *pValue)
{
	NResult r = CheckNeighbor(hRecord, minutiaIndex, &index);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	int32_t count = NStubListCount(hRecord, "Minutia");
	if (pValue->index < -1 || pValue->index >= count || pValue->index == minutiaIndex)
		return NStubErrorParam(N_E_ARGUMENT, "value", "Neighbour index %d is not another minutia of the record", pValue->index);
	Slots s = SlotsOf(hRecord, minutiaIndex);
	s.n[index] = Neighbor{ pValue->index, pValue->ridgeCount, { 0, 0, 0 } };
	while (NStubListCount(hRecord, "MinutiaNeighbors") <= minutiaIndex) StdAddStruct(hRecord, "MinutiaNeighbors", EmptySlots());
	return NStubListSet(hRecord, "MinutiaNeighbors", minutiaIndex, NSK_BLOB, &s, sizeof(s));
}

/* ---- neighbour lists that follow the minutiae (Standards.h) ---- */

extern "C"
{
	NResult NCallbackCreateRaw(void *pProc, void *pParam, HNCallback *phCallback);
	NResult NObjectGetOwnerEx(HNObject h, HNObject *phOwner);
}

namespace
{
	struct FollowedList { HNObject type; const char *list; int32_t slots; uint8_t emptyRidgeCount; };

	// A change handler of the minutiae collection of every record of the type (NCore calls it before the record's
	// own): h is the record, or the NCore collection part over its list. Add, Remove and Reset (Clear) move the
	// list's items; a replaced minutia keeps its slots.
	NResult MinutiaeChanged(HNObject h, int32_t action, int32_t newIndex, const void *, int32_t newCount, int32_t oldIndex, const void *, int32_t oldCount, void *pParam)
	{
		const FollowedList &f = *(const FollowedList *)pParam;
		HNObject owner = NULL;
		if (NStubObjectType(h) != f.type && NObjectGetOwnerEx(h, &owner) >= 0) NObjectUnref(h = owner); // the part keeps it alive
		if (action == 4) return NStubListClear(h, f.list);
		if (action > 1) return N_OK;
		bool added = action == 0;
		int32_t at = added ? newIndex : oldIndex, count = added ? newCount : oldCount, n = NStubListCount(h, f.list);
		std::vector<StdNeighbor> item(f.slots), empty(f.slots, StdNeighbor{ -1, f.emptyRidgeCount, { 0, 0, 0 } });
		size_t size = f.slots * sizeof(StdNeighbor);
		for (int32_t i = 0; i < n; i++)
		{
			NStubListGet(h, f.list, i, NSK_BLOB, item.data(), size);
			for (StdNeighbor &x : item)
				if (!added && x.index >= at && x.index < at + count) x = empty[0];
				else if (x.index >= at) x.index += added ? count : -count;
			NStubListSet(h, f.list, i, NSK_BLOB, item.data(), size);
		}
		if (at >= n) return N_OK;
		if (!added) return NStubListRemoveRange(h, f.list, at, std::min(count, n - at));
		for (int32_t i = 0; i < count; i++) NStubListInsert(h, f.list, at, NSK_BLOB, empty.data(), size);
		return N_OK;
	}

	__attribute__((constructor)) void FollowNFRecordMinutiae() { StdFollowMinutiae(NFRecordTypeOf, "MinutiaNeighbors", 8, 0); }
}

// The handler serves the records of the type, whichever way they were made (created, loaded, cloned, converted).
void StdFollowMinutiae(StdTypeOfProc typeOf, const char *list, int32_t slots, uint8_t emptyRidgeCount)
{
	HNObject type = NULL;
	HNCallback cb = NULL;
	typeOf(&type);
	if (NCallbackCreateRaw((void *)MinutiaeChanged, new FollowedList{ type, list, slots, emptyRidgeCount }, &cb) >= 0) NStubEventAdd(type, "CollectionChanged:Minutia", cb);
	NCallbackFree(cb);
}
