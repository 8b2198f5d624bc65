// Stand-in for the product's NCore library, written from the managed callers in Neurotec/src:
// object parts over the named lists of an owner object - collections (NCollection*), dictionaries
// (NDictionary*) and array collections (NArrayCollection*) with their change callbacks - and the
// parts of a type (NObjectPartInfo*).
#include "Internal.h"

using namespace ncore;

N_API NResult NObjectRef(HNObject h);

#define OUT_ARG(p) \
	if (!p) return Err(N_E_ARGUMENT_NULL, #p " is null", #p)

// A part keeps its items in a list of its owner's store (or of its own store when it has no owner),
// so the generated list exports of the owner and the part see the same items.
namespace
{
struct PartObj : NStubObject_
{
	HNObject host = nullptr; // the owner whose store holds the items (ref'd)
	std::string list;        // the list name in the host's store
	bool readOnly = false;
	std::string ev;          // the owner's event that reports the changes of its object list too (declared with the part)
	PartObj(TypeObj *t) : NStubObject_(t) {}
	~PartObj() { Unref(host); }
	HNObject Host() { return host ? host : this; }
	std::string Event() { return "CollectionChanged:" + list; }
};
}

NStubObject_ *NewPartOfType(TypeObj *t)
{
	PartObj *p = new PartObj(t);
	p->list = "Items";
	return p;
}

static PartObj *AsPart(HNObject h) { return IsObject(h) ? As<PartObj>(h) : nullptr; }

#define PART_ARG(h) \
	PartObj *c = AsPart(h); \
	if (!c) return h ? Err(N_E_ARGUMENT, #h " is not a collection", #h) : Err(N_E_ARGUMENT_NULL, #h " is null", #h)

static NResult ReadOnly() { return Err(N_E_NOT_SUPPORTED, "Collection is read-only"); }

// a part of `owner` named `name` (the generated code and NObjectPartInfoGetObjectPart use this)
N_API NResult NStubObjectPartGet(HNObject owner, const char *typeName, const char *name, HNObject *ph)
{
	NResult r = Check(owner, "hObject");
	if (r < 0) return r;
	OUT_ARG(ph);
	PartObj *p = new PartObj(Type(typeName));
	p->host = owner;
	NObjectRef(owner);
	p->owner = owner;
	p->list = name;
	Guard g(Lock());
	for (TypeObj *t = AsType(owner->type); t; t = t->base)
		for (auto &m : t->members)
			if (m.kind == 5 && m.name == name && p->ev.empty()) p->ev = m.event;
	*ph = p;
	return N_OK;
}

typedef NResult (*ChangedProc)(HNObject h, int32_t action, int32_t newIndex, void *arNew, int32_t newCount, int32_t oldIndex, void *arOld,
	int32_t oldCount, void *pParam);

// NCollectionChangedAction: Add, Remove, Replace, Move, Reset
static NResult Fire(PartObj *c, int32_t action, int32_t newIndex, void *arNew, int32_t newCount, int32_t oldIndex, void *arOld, int32_t oldCount)
{
	HNCallback cbs[64];
	int32_t n = NStubEventGetAll(c->Host(), c->Event().c_str(), cbs, 64);
	NResult r = N_OK;
	for (int32_t i = 0; i < n; i++)
	{
		if (r >= 0 && cbs[i]->proc)
			r = ((ChangedProc)cbs[i]->proc)(c, action, newIndex, arNew, newCount, oldIndex, arOld, oldCount, cbs[i]->param);
		CbUnref(cbs[i]);
	}
	return r;
}

// A part over an owner's list keeps the owner's objects in it (as the owner's exports do) and hands them out boxed in
// NValues, as NCollection's callers read its items.
static HNObject Stored(PartObj *c, HNObject hValue)
{
	ValueObj *v = c->host && IsObject(hValue) ? As<ValueObj>(hValue) : nullptr;
	return v && !v->isArray && v->obj ? v->obj : hValue;
}

static HNObject Boxed(HNObject o) // +1
{
	if (!o) return nullptr;
	if (!As<ValueObj>(o)) return NStubValueCreate(NStubObjectType(o), &o, sizeof(o));
	NObjectRef(o);
	return o;
}

// One change of an owner's list, made through its exports or a part over it: the parts' subscribers get object items
// boxed, those of the owner's own event (ev) the owner's objects as they are.
N_API NResult NStubListChanged(HNObject h, const char *list, const char *ev, NBool objects, int32_t action, int32_t newIndex, const void *arNew,
	int32_t newCount, int32_t oldIndex, const void *arOld, int32_t oldCount)
{
	std::vector<HNObject> boxed[2];
	for (int k = 0; k < 2 && objects; k++)
		for (int32_t i = 0; i < (k ? oldCount : newCount); i++) boxed[k].push_back(Boxed(((const HNObject *)(k ? arOld : arNew))[i]));
	std::string events[2] = {std::string("CollectionChanged:") + list, ev ? ev : ""};
	NResult r = N_OK;
	for (const std::string &e : events)
	{
		const void *nw = &e == events && !boxed[0].empty() ? boxed[0].data() : arNew, *old = &e == events && !boxed[1].empty() ? boxed[1].data() : arOld;
		int32_t n = e.empty() ? 0 : NStubEventGetAll(h, e.c_str(), nullptr, 0);
		std::vector<HNCallback> cbs(n > 0 ? n : 0);
		n = n > 0 ? NStubEventGetAll(h, e.c_str(), cbs.data(), n) : 0;
		for (int32_t i = 0; i < n; i++)
		{
			if (r >= 0 && cbs[i]->proc)
				r = ((ChangedProc)cbs[i]->proc)(h, action, newIndex, (void *)nw, newCount, oldIndex, (void *)old, oldCount, cbs[i]->param);
			CbUnref(cbs[i]);
		}
	}
	for (auto &v : boxed)
		for (HNObject o : v) Unref(o);
	return r;
}

// the items of a part over an owner's list are the owner's objects
static NResult FireItems(PartObj *c, int32_t action, int32_t newIndex, std::vector<HNObject> nw, int32_t oldIndex, std::vector<HNObject> old)
{
	if (c->host)
		return NStubListChanged(c->host, c->list.c_str(), c->ev.c_str(), true, action, newIndex, nw.empty() ? nullptr : nw.data(), (int32_t)nw.size(), oldIndex,
			old.empty() ? nullptr : old.data(), (int32_t)old.size());
	return Fire(c, action, newIndex, nw.empty() ? nullptr : nw.data(), (int32_t)nw.size(), oldIndex, old.empty() ? nullptr : old.data(), (int32_t)old.size());
}

// items are stored as objects; a NULL item is allowed
static HNObject ItemAt(PartObj *c, int32_t i)
{
	HNObject o = nullptr;
	NStubListGet(c->Host(), c->list.c_str(), i, NSK_OBJ, &o, 0);
	Unref(o); // the list keeps it alive
	return o;
}

// ---- NCollection ----

N_API NResult NCollectionGetCount(HNObject h, int32_t *pValue)
{
	PART_ARG(h);
	OUT_ARG(pValue);
	*pValue = NStubListCount(c->Host(), c->list.c_str());
	return N_OK;
}

N_API NResult NCollectionIsReadOnly(HNObject h, NBool *pValue)
{
	PART_ARG(h);
	OUT_ARG(pValue);
	*pValue = c->readOnly;
	return N_OK;
}

N_API NResult NCollectionGetCapacity(HNObject h, int32_t *pValue) { return NCollectionGetCount(h, pValue); }

N_API NResult NCollectionSetCapacity(HNObject h, int32_t value)
{
	PART_ARG(h);
	if (value < NStubListCount(c->Host(), c->list.c_str())) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "Capacity is less than the count", "value");
	return N_OK;
}

N_API NResult NCollectionGetN(HNObject h, int32_t index, HNObject *ph)
{
	PART_ARG(h);
	OUT_ARG(ph);
	Guard g(Lock());
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	if (index < 0 || index >= n) return NStubErrorIndex("index", index, n);
	*ph = ValueFromProp(c->Host()->store->lists[c->list][index]); // an owner's item (object, number) comes boxed in an NValue
	return N_OK;
}

N_API NResult NCollectionSetN(HNObject h, int32_t index, HNObject hValue)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	if (index < 0 || index >= n) return NStubErrorIndex("index", index, n);
	HNObject old = ItemAt(c, index);
	NObjectRef(old);
	HNObject stored = Stored(c, hValue);
	NResult r = NStubListSet(c->Host(), c->list.c_str(), index, NSK_OBJ, &stored, 0);
	if (r >= 0) r = FireItems(c, 2, index, {stored}, index, {old});
	Unref(old);
	return r;
}

N_API NResult NCollectionInsertN(HNObject h, int32_t index, HNObject hValue)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	if (index < 0 || index > n) return NStubErrorIndex("index", index, n);
	HNObject stored = Stored(c, hValue);
	NResult r = NStubListInsert(c->Host(), c->list.c_str(), index, NSK_OBJ, &stored, 0);
	if (r < 0) return r;
	return FireItems(c, 0, index, {stored}, -1, {});
}

N_API NResult NCollectionAddN(HNObject h, HNObject hValue, int32_t *pIndex)
{
	PART_ARG(h);
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	NResult r = NCollectionInsertN(h, n, hValue);
	if (r < 0) return r;
	if (pIndex) *pIndex = n;
	return N_OK;
}

N_API NResult NCollectionInsertRangeN(HNObject h, int32_t index, HNObject *ar, int32_t count)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	if (!ar && count > 0) return Err(N_E_ARGUMENT_NULL, "arhValues is null", "arhValues");
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	if (index < 0 || index > n) return NStubErrorIndex("index", index, n);
	std::vector<HNObject> stored;
	for (int32_t i = 0; i < count; i++)
	{
		stored.push_back(Stored(c, ar[i]));
		NStubListInsert(c->Host(), c->list.c_str(), index + i, NSK_OBJ, &stored.back(), 0);
	}
	if (count <= 0) return N_OK;
	return FireItems(c, 0, index, stored, -1, {});
}

N_API NResult NCollectionAddRangeN(HNObject h, HNObject *ar, int32_t count, int32_t *pIndex)
{
	PART_ARG(h);
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	NResult r = NCollectionInsertRangeN(h, n, ar, count);
	if (r < 0) return r;
	if (pIndex) *pIndex = n;
	return N_OK;
}

// the items of an NArray value (or of a collection) as handles
static NResult ItemsOf(HNObject hValues, std::vector<HNObject> &v, std::vector<HNObject> &owned)
{
	ValueObj *a = IsObject(hValues) ? As<ValueObj>(hValues) : nullptr;
	if (!a || !a->isArray) return hValues ? Err(N_E_ARGUMENT, "hValues is not an array", "hValues") : Err(N_E_ARGUMENT_NULL, "hValues is null", "hValues");
	if (!a->objs.empty() || a->count == 0)
	{
		v = a->objs;
		return N_OK;
	}
	size_t es = a->valueType->size ? a->valueType->size : 1;
	for (int32_t i = 0; i < a->count; i++)
	{
		HNObject e;
		if (i < (int32_t)a->strs.size())
		{
			e = NewValue(Type("NString"), nullptr, 0, 0);
			As<ValueObj>(e)->str = a->strs[i] ? Str(a->strs[i]->utf8) : nullptr;
		}
		else e = NewValue(a->valueType, a->bytes.data() + es * i, es, 0);
		v.push_back(e);
		owned.push_back(e);
	}
	return N_OK;
}

N_API NResult NCollectionInsertItemRange(HNObject h, int32_t index, HNObject hValues)
{
	std::vector<HNObject> v, owned;
	NResult r = ItemsOf(hValues, v, owned);
	if (r >= 0) r = NCollectionInsertRangeN(h, index, v.data(), (int32_t)v.size());
	for (HNObject o : owned) Unref(o);
	return r;
}

N_API NResult NCollectionAddItemRange(HNObject h, HNObject hValues, int32_t *pIndex)
{
	PART_ARG(h);
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	NResult r = NCollectionInsertItemRange(h, n, hValues);
	if (r < 0) return r;
	if (pIndex) *pIndex = n;
	return N_OK;
}

N_API NResult NCollectionIndexOfN(HNObject h, HNObject hValue, int32_t *pResult)
{
	PART_ARG(h);
	OUT_ARG(pResult);
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	*pResult = -1;
	for (int32_t i = 0; i < n; i++)
		if (ObjectEquals(ItemAt(c, i), Stored(c, hValue)))
		{
			*pResult = i;
			break;
		}
	return N_OK;
}

N_API NResult NCollectionContainsN(HNObject h, HNObject hValue, NBool *pResult)
{
	OUT_ARG(pResult);
	int32_t i;
	NResult r = NCollectionIndexOfN(h, hValue, &i);
	*pResult = i >= 0;
	return r;
}

N_API NResult NCollectionRemoveRange(HNObject h, int32_t index, int32_t count)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	int32_t n = NStubListCount(c->Host(), c->list.c_str());
	if (index < 0 || index >= n) return NStubErrorIndex("index", index, n);
	if (count < 0 || index + count > n) return NStubErrorIndex("count", count, n - index);
	std::vector<HNObject> old;
	for (int32_t i = 0; i < count; i++)
	{
		old.push_back(ItemAt(c, index + i));
		NObjectRef(old.back());
	}
	NResult r = NStubListRemoveRange(c->Host(), c->list.c_str(), index, count);
	if (r >= 0 && count > 0) r = FireItems(c, 1, -1, {}, index, old);
	for (HNObject o : old) Unref(o);
	return r;
}

N_API NResult NCollectionRemoveAt(HNObject h, int32_t index) { return NCollectionRemoveRange(h, index, 1); }

N_API NResult NCollectionRemoveN(HNObject h, HNObject hValue, int32_t *pIndex)
{
	int32_t i;
	NResult r = NCollectionIndexOfN(h, hValue, &i);
	if (r < 0) return r;
	if (pIndex) *pIndex = i;
	return i < 0 ? N_OK : NCollectionRemoveAt(h, i);
}

N_API NResult NCollectionClear(HNObject h)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	NResult r = NStubListClear(c->Host(), c->list.c_str());
	if (r < 0) return r;
	return FireItems(c, 4, -1, {}, -1, {});
}

N_API NResult NCollectionToArrayN(HNObject h, void **par, int32_t *pCount)
{
	PART_ARG(h);
	NResult r = NStubListGetAll(c->Host(), c->list.c_str(), NSK_OBJ, sizeof(void *), par, pCount);
	for (int32_t i = 0; r >= 0 && c->host && i < *pCount; i++)
	{
		HNObject &o = ((HNObject *)*par)[i];
		HNObject b = Boxed(o);
		Unref(o);
		o = b;
	}
	return r;
}

static HNObject MakeArray(const std::vector<HNObject> &items)
{
	ValueObj *a = NewValue(Type("NObject"), nullptr, 0, 0);
	a->type = Type("NArray");
	a->isArray = true;
	a->count = (int32_t)items.size();
	for (HNObject o : items)
	{
		NObjectRef(o);
		a->objs.push_back(o);
	}
	return a;
}

static std::vector<HNObject> Items(PartObj *c, const std::string &list)
{
	std::vector<HNObject> v;
	int32_t n = NStubListCount(c->Host(), list.c_str());
	for (int32_t i = 0; i < n; i++)
	{
		HNObject o = nullptr;
		NStubListGet(c->Host(), list.c_str(), i, NSK_OBJ, &o, 0);
		Unref(o);
		v.push_back(o);
	}
	return v;
}

N_API NResult NCollectionToItemArray(HNObject h, HNObject *ph)
{
	PART_ARG(h);
	OUT_ARG(ph);
	*ph = MakeArray(Items(c, c->list));
	return N_OK;
}

N_API NResult NCollectionAddCollectionChanged(HNObject h, HNCallback cb)
{
	PART_ARG(h);
	return NStubEventAdd(c->Host(), c->Event().c_str(), cb);
}

N_API NResult NCollectionRemoveCollectionChanged(HNObject h, HNCallback cb)
{
	PART_ARG(h);
	return NStubEventRemove(c->Host(), c->Event().c_str(), cb);
}

// ---- NDictionary (keys in <list>.Keys, values in <list>.Values) ----

namespace { struct KeyValuePair_ { HNObject hKey, hValue; }; }

static std::string Keys(PartObj *c) { return c->list + ".Keys"; }
static std::string Vals(PartObj *c) { return c->list + ".Values"; }

static int32_t FindKey(PartObj *c, HNObject hKey)
{
	std::vector<HNObject> keys = Items(c, Keys(c));
	for (size_t i = 0; i < keys.size(); i++)
		if (ObjectEquals(keys[i], hKey)) return (int32_t)i;
	return -1;
}

static NResult FirePair(PartObj *c, int32_t action, int32_t index, HNObject k, HNObject v, HNObject oldV)
{
	KeyValuePair_ nw = {k, v}, old = {k, oldV};
	bool hasNew = action != 1, hasOld = action == 1 || action == 2;
	return Fire(c, action, hasNew ? index : -1, hasNew ? &nw : nullptr, hasNew, hasOld ? index : -1, hasOld ? &old : nullptr, hasOld);
}

N_API NResult NDictionaryGetCount(HNObject h, int32_t *pValue)
{
	PART_ARG(h);
	OUT_ARG(pValue);
	*pValue = NStubListCount(c->Host(), Keys(c).c_str());
	return N_OK;
}

N_API NResult NDictionaryIsReadOnly(HNObject h, NBool *pValue)
{
	PART_ARG(h);
	OUT_ARG(pValue);
	*pValue = c->readOnly;
	return N_OK;
}

N_API NResult NDictionaryAddN(HNObject h, HNObject hKey, HNObject hValue)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	if (!hKey) return Err(N_E_ARGUMENT_NULL, "key is null", "key");
	if (FindKey(c, hKey) >= 0) return Err(N_E_ARGUMENT, "An item with the same key has already been added", "key");
	int32_t i = NStubListInsert(c->Host(), Keys(c).c_str(), -1, NSK_OBJ, &hKey, 0);
	NStubListInsert(c->Host(), Vals(c).c_str(), -1, NSK_OBJ, &hValue, 0);
	return FirePair(c, 0, i, hKey, hValue, nullptr);
}

N_API NResult NDictionaryAddPairN(HNObject h, const KeyValuePair_ *item)
{
	OUT_ARG(item);
	return NDictionaryAddN(h, item->hKey, item->hValue);
}

N_API NResult NDictionaryAddItemPair(HNObject h, HNObject hItem)
{
	ValueObj *v = IsObject(hItem) ? As<ValueObj>(hItem) : nullptr;
	if (!v || v->bytes.size() < sizeof(KeyValuePair_)) return Err(N_E_ARGUMENT, "hItem is not a key/value pair", "hItem");
	return NDictionaryAddPairN(h, (const KeyValuePair_ *)v->bytes.data());
}

N_API NResult NDictionarySetN(HNObject h, HNObject hKey, HNObject hValue)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	if (!hKey) return Err(N_E_ARGUMENT_NULL, "key is null", "key");
	int32_t i = FindKey(c, hKey);
	if (i < 0) return NDictionaryAddN(h, hKey, hValue);
	HNObject old = Items(c, Vals(c))[i];
	NObjectRef(old);
	NStubListSet(c->Host(), Vals(c).c_str(), i, NSK_OBJ, &hValue, 0);
	NResult r = FirePair(c, 2, i, hKey, hValue, old);
	Unref(old);
	return r;
}

N_API NResult NDictionaryTryGetN(HNObject h, HNObject hKey, HNObject *ph, NBool *pResult)
{
	PART_ARG(h);
	OUT_ARG(ph);
	int32_t i = FindKey(c, hKey);
	if (pResult) *pResult = i >= 0;
	*ph = nullptr;
	if (i >= 0) return NStubListGet(c->Host(), Vals(c).c_str(), i, NSK_OBJ, ph, 0);
	return N_OK;
}

N_API NResult NDictionaryGetN(HNObject h, HNObject hKey, HNObject *ph)
{
	NBool found;
	NResult r = NDictionaryTryGetN(h, hKey, ph, &found);
	if (r < 0) return r;
	if (!found) return Err(N_E_KEY_NOT_FOUND, "The given key was not present in the dictionary");
	return N_OK;
}

N_API NResult NDictionaryContainsN(HNObject h, HNObject hKey, NBool *pResult)
{
	PART_ARG(h);
	OUT_ARG(pResult);
	*pResult = FindKey(c, hKey) >= 0;
	return N_OK;
}

N_API NResult NDictionaryRemoveAt(HNObject h, int32_t index)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	int32_t n = NStubListCount(c->Host(), Keys(c).c_str());
	if (index < 0 || index >= n) return NStubErrorIndex("index", index, n);
	HNObject k = Items(c, Keys(c))[index], v = Items(c, Vals(c))[index];
	NObjectRef(k);
	NObjectRef(v);
	NStubListRemoveAt(c->Host(), Keys(c).c_str(), index);
	NStubListRemoveAt(c->Host(), Vals(c).c_str(), index);
	NResult r = FirePair(c, 1, index, k, nullptr, v);
	Unref(k);
	Unref(v);
	return r;
}

N_API NResult NDictionaryRemoveN(HNObject h, HNObject hKey, NBool *pResult)
{
	PART_ARG(h);
	int32_t i = FindKey(c, hKey);
	if (pResult) *pResult = i >= 0;
	return i < 0 ? N_OK : NDictionaryRemoveAt(h, i);
}

N_API NResult NDictionaryClear(HNObject h)
{
	PART_ARG(h);
	if (c->readOnly) return ReadOnly();
	NStubListClear(c->Host(), Keys(c).c_str());
	NStubListClear(c->Host(), Vals(c).c_str());
	return Fire(c, 4, -1, nullptr, 0, -1, nullptr, 0);
}

N_API NResult NDictionaryGetKeyN(HNObject h, int32_t index, HNObject *ph)
{
	PART_ARG(h);
	OUT_ARG(ph);
	return NStubListGet(c->Host(), Keys(c).c_str(), index, NSK_OBJ, ph, 0);
}

N_API NResult NDictionaryGetValueN(HNObject h, int32_t index, HNObject *ph)
{
	PART_ARG(h);
	OUT_ARG(ph);
	return NStubListGet(c->Host(), Vals(c).c_str(), index, NSK_OBJ, ph, 0);
}

N_API NResult NDictionaryGetAtN(HNObject h, int32_t index, KeyValuePair_ *item)
{
	OUT_ARG(item);
	item->hKey = item->hValue = nullptr;
	NResult r = NDictionaryGetKeyN(h, index, &item->hKey);
	if (r < 0) return r;
	return NDictionaryGetValueN(h, index, &item->hValue);
}

extern "C" NResult NValueCreate(HNObject, const void *, size_t, const NBool *, uint32_t, HNObject *);

static HNObject PairValue(HNObject k, HNObject v)
{
	KeyValuePair_ p = {k, v};
	HNObject out = nullptr;
	NValueCreate(Type("NKeyValuePair"), &p, sizeof(p), nullptr, 0, &out);
	return out;
}

N_API NResult NDictionaryGetItemAt(HNObject h, int32_t index, HNObject *ph)
{
	OUT_ARG(ph);
	KeyValuePair_ p;
	NResult r = NDictionaryGetAtN(h, index, &p);
	if (r < 0) return r;
	*ph = PairValue(p.hKey, p.hValue);
	Unref(p.hKey);
	Unref(p.hValue);
	return N_OK;
}

N_API NResult NDictionaryGetKeysN(HNObject h, void **par, int32_t *pCount)
{
	PART_ARG(h);
	return NStubListGetAll(c->Host(), Keys(c).c_str(), NSK_OBJ, sizeof(void *), par, pCount);
}

N_API NResult NDictionaryGetValuesN(HNObject h, void **par, int32_t *pCount)
{
	PART_ARG(h);
	return NStubListGetAll(c->Host(), Vals(c).c_str(), NSK_OBJ, sizeof(void *), par, pCount);
}

N_API NResult NDictionaryToArrayN(HNObject h, void **par, int32_t *pCount)
{
	PART_ARG(h);
	OUT_ARG(par);
	OUT_ARG(pCount);
	std::vector<HNObject> k = Items(c, Keys(c)), v = Items(c, Vals(c));
	KeyValuePair_ *ar = (KeyValuePair_ *)NCAlloc(sizeof(KeyValuePair_) * k.size());
	for (size_t i = 0; i < k.size(); i++)
	{
		ar[i].hKey = k[i];
		ar[i].hValue = v[i];
		NObjectRef(k[i]);
		NObjectRef(v[i]);
	}
	*par = ar;
	*pCount = (int32_t)k.size();
	return N_OK;
}

N_API NResult NDictionaryToKeyArray(HNObject h, HNObject *ph)
{
	PART_ARG(h);
	OUT_ARG(ph);
	*ph = MakeArray(Items(c, Keys(c)));
	return N_OK;
}

N_API NResult NDictionaryToValueArray(HNObject h, HNObject *ph)
{
	PART_ARG(h);
	OUT_ARG(ph);
	*ph = MakeArray(Items(c, Vals(c)));
	return N_OK;
}

N_API NResult NDictionaryToItemArray(HNObject h, HNObject *ph)
{
	PART_ARG(h);
	OUT_ARG(ph);
	std::vector<HNObject> k = Items(c, Keys(c)), v = Items(c, Vals(c)), items;
	for (size_t i = 0; i < k.size(); i++) items.push_back(PairValue(k[i], v[i]));
	*ph = MakeArray(items);
	for (HNObject o : items) Unref(o);
	return N_OK;
}

N_API NResult NDictionaryAddCollectionChanged(HNObject h, HNCallback cb) { return NCollectionAddCollectionChanged(h, cb); }
N_API NResult NDictionaryRemoveCollectionChanged(HNObject h, HNCallback cb) { return NCollectionRemoveCollectionChanged(h, cb); }

// ---- NArrayCollection (array i in <list>[i]; the number of arrays in the property <list>.Count) ----

static std::string Sub(PartObj *c, int32_t baseIndex) { return c->list + "[" + std::to_string(baseIndex) + "]"; }

N_API NResult NArrayCollectionGetBaseCount(HNObject h, int32_t *pValue)
{
	PART_ARG(h);
	OUT_ARG(pValue);
	*pValue = NStubGetI32(c->Host(), (c->list + ".Count").c_str());
	return N_OK;
}

// lets the owner (generated code) say how many arrays it has
N_API NResult NStubArrayCollectionSetBaseCount(HNObject owner, const char *name, int32_t count)
{
	return NStubSet(owner, (std::string(name) + ".Count").c_str(), NSK_I32, &count, 4);
}

#define BASE_ARG(h, baseIndex) \
	PART_ARG(h); \
	{ \
		int32_t bc = NStubGetI32(c->Host(), (c->list + ".Count").c_str()); \
		if (baseIndex < 0 || baseIndex >= bc) return NStubErrorIndex("baseIndex", baseIndex, bc); \
	}

N_API NResult NArrayCollectionGetCount(HNObject h, int32_t baseIndex, int32_t *pValue)
{
	BASE_ARG(h, baseIndex);
	OUT_ARG(pValue);
	*pValue = NStubListCount(c->Host(), Sub(c, baseIndex).c_str());
	return N_OK;
}

N_API NResult NArrayCollectionIsReadOnly(HNObject h, NBool *pValue) { return NCollectionIsReadOnly(h, pValue); }

N_API NResult NArrayCollectionGetN(HNObject h, int32_t baseIndex, int32_t index, HNObject *ph)
{
	BASE_ARG(h, baseIndex);
	OUT_ARG(ph);
	return NStubListGet(c->Host(), Sub(c, baseIndex).c_str(), index, NSK_OBJ, ph, 0);
}

N_API NResult NArrayCollectionSetN(HNObject h, int32_t baseIndex, int32_t index, HNObject hValue)
{
	BASE_ARG(h, baseIndex);
	if (c->readOnly) return ReadOnly();
	return NStubListSet(c->Host(), Sub(c, baseIndex).c_str(), index, NSK_OBJ, &hValue, 0);
}

N_API NResult NArrayCollectionInsertN(HNObject h, int32_t baseIndex, int32_t index, HNObject hValue)
{
	BASE_ARG(h, baseIndex);
	if (c->readOnly) return ReadOnly();
	NResult r = NStubListInsert(c->Host(), Sub(c, baseIndex).c_str(), index, NSK_OBJ, &hValue, 0);
	return r < 0 ? r : N_OK;
}

N_API NResult NArrayCollectionAddN(HNObject h, int32_t baseIndex, HNObject hValue, int32_t *pIndex)
{
	BASE_ARG(h, baseIndex);
	if (c->readOnly) return ReadOnly();
	NResult r = NStubListInsert(c->Host(), Sub(c, baseIndex).c_str(), -1, NSK_OBJ, &hValue, 0);
	if (r < 0) return r;
	if (pIndex) *pIndex = r;
	return N_OK;
}

N_API NResult NArrayCollectionInsertRangeN(HNObject h, int32_t baseIndex, int32_t index, HNObject *ar, int32_t count)
{
	BASE_ARG(h, baseIndex);
	if (c->readOnly) return ReadOnly();
	int32_t n = NStubListCount(c->Host(), Sub(c, baseIndex).c_str());
	if (index < 0 || index > n) return NStubErrorIndex("index", index, n);
	for (int32_t i = 0; i < count; i++) NStubListInsert(c->Host(), Sub(c, baseIndex).c_str(), index + i, NSK_OBJ, &ar[i], 0);
	return N_OK;
}

N_API NResult NArrayCollectionAddRangeN(HNObject h, int32_t baseIndex, HNObject *ar, int32_t count, int32_t *pIndex)
{
	BASE_ARG(h, baseIndex);
	int32_t n = NStubListCount(c->Host(), Sub(c, baseIndex).c_str());
	if (pIndex) *pIndex = n;
	return NArrayCollectionInsertRangeN(h, baseIndex, n, ar, count);
}

N_API NResult NArrayCollectionInsertItemRange(HNObject h, int32_t baseIndex, int32_t index, HNObject hValues)
{
	std::vector<HNObject> v, owned;
	NResult r = ItemsOf(hValues, v, owned);
	if (r >= 0) r = NArrayCollectionInsertRangeN(h, baseIndex, index, v.data(), (int32_t)v.size());
	for (HNObject o : owned) Unref(o);
	return r;
}

N_API NResult NArrayCollectionAddItemRange(HNObject h, int32_t baseIndex, HNObject hValues, int32_t *pIndex)
{
	BASE_ARG(h, baseIndex);
	int32_t n = NStubListCount(c->Host(), Sub(c, baseIndex).c_str());
	if (pIndex) *pIndex = n;
	return NArrayCollectionInsertItemRange(h, baseIndex, n, hValues);
}

N_API NResult NArrayCollectionIndexOfN(HNObject h, int32_t baseIndex, HNObject hValue, int32_t *pResult)
{
	BASE_ARG(h, baseIndex);
	OUT_ARG(pResult);
	std::vector<HNObject> v = Items(c, Sub(c, baseIndex));
	*pResult = -1;
	for (size_t i = 0; i < v.size(); i++)
		if (ObjectEquals(v[i], hValue))
		{
			*pResult = (int32_t)i;
			break;
		}
	return N_OK;
}

N_API NResult NArrayCollectionContainsN(HNObject h, int32_t baseIndex, HNObject hValue, NBool *pResult)
{
	OUT_ARG(pResult);
	int32_t i = -1;
	NResult r = NArrayCollectionIndexOfN(h, baseIndex, hValue, &i);
	*pResult = i >= 0;
	return r;
}

N_API NResult NArrayCollectionRemoveRange(HNObject h, int32_t baseIndex, int32_t index, int32_t count)
{
	BASE_ARG(h, baseIndex);
	if (c->readOnly) return ReadOnly();
	return NStubListRemoveRange(c->Host(), Sub(c, baseIndex).c_str(), index, count);
}

N_API NResult NArrayCollectionRemoveAt(HNObject h, int32_t baseIndex, int32_t index) { return NArrayCollectionRemoveRange(h, baseIndex, index, 1); }

N_API NResult NArrayCollectionRemoveN(HNObject h, int32_t baseIndex, HNObject hValue, int32_t *pIndex)
{
	int32_t i = -1;
	NResult r = NArrayCollectionIndexOfN(h, baseIndex, hValue, &i);
	if (r < 0) return r;
	if (pIndex) *pIndex = i;
	return i < 0 ? N_OK : NArrayCollectionRemoveAt(h, baseIndex, i);
}

N_API NResult NArrayCollectionClear(HNObject h, int32_t baseIndex)
{
	BASE_ARG(h, baseIndex);
	if (c->readOnly) return ReadOnly();
	return NStubListClear(c->Host(), Sub(c, baseIndex).c_str());
}

N_API NResult NArrayCollectionToArrayN(HNObject h, int32_t baseIndex, void **par, int32_t *pCount)
{
	BASE_ARG(h, baseIndex);
	return NStubListGetAll(c->Host(), Sub(c, baseIndex).c_str(), NSK_OBJ, sizeof(void *), par, pCount);
}

N_API NResult NArrayCollectionToItemArray(HNObject h, int32_t baseIndex, HNObject *ph)
{
	BASE_ARG(h, baseIndex);
	OUT_ARG(ph);
	*ph = MakeArray(Items(c, Sub(c, baseIndex)));
	return N_OK;
}

// ---- parts of a type ----

N_API NResult NObjectPartInfoGetPropertyName(HNObject hInfo, HNString *ph)
{
	NResult r = Check(hInfo, "hObjectPartInfo");
	if (r < 0) return r;
	return NStubGet(hInfo, "Name", NSK_HSTR, ph, 0);
}

N_API NResult NObjectPartInfoGetObjectPart(HNObject hInfo, HNObject hObject, HNObject *ph)
{
	NResult r = Check(hInfo, "hObjectPartInfo");
	if (r < 0) return r;
	r = Check(hObject, "hObject");
	if (r < 0) return r;
	const char *name = NStubGetStr(hInfo, "Name");
	HNObject pt = NStubGetObj(hInfo, "PartType");
	const char *typeName = pt ? NStubTypeName(pt) : nullptr;
	if (!typeName)
	{
		TypeObj *it = AsType(hInfo->type);
		typeName = it->name == "NDictionaryInfo" ? "NDictionary" : it->name == "NArrayCollectionInfo" ? "NArrayCollection" : "NCollection";
	}
	return NStubObjectPartGet(hObject, typeName, name ? name : "Items", ph);
}
