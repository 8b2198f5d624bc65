/*
 * Stand-in for the product's NMediaProc library: the neural-net runtime configuration (NNetRuntime,
 * NNetExecutionProvider, NNetExecutionProviderList) and the library info, written from the managed callers
 * in Neurotec.Media.Processing/src/Neurotec/Media. Nothing is run: the objects only store and list settings.
 * - A provider holds the properties Backend, Device and PerformanceOptimization; a list holds its providers
 *   in its "Item" list (read by the generated GetItem/GetItemCount/GetItems).
 * - Parse reads providers separated by commas, each "Backend[:Device[:PerformanceOptimization]]" (blanks
 *   around the parts are dropped, the optimization is a name of NNetPerformanceOptimization), e.g.
 *   "CUDA:0:Latency, CPU"; an empty text gives an empty list.
 * - Two providers are the same when Backend and Device match (case ignored): ToFront moves this list's
 *   providers that match the given list to the front in the given list's order, Remove drops them.
 * - The runtime keeps one list per NNet id and version; an NNet without its own list gets the runtime's
 *   ExecutionProviders.
 */
#include "Proc.h"
#include <algorithm>
#include <cstring>
#include <string>
#include <strings.h>
#include <vector>

extern "C" NResult NNetPerformanceOptimizationTypeOf(HNObject *phType);

namespace {

const char *const Optimizations[] = { "Default", "Latency", "Throughput", nullptr, "ServerThroughput" };

HNObject OptimizationType()
{
	HNObject t = nullptr;
	NNetPerformanceOptimizationTypeOf(&t);
	return t;
}

/* The provider and runtime types with their declared properties (an unset one reads as null / Default). */
HNObject ProviderType()
{
	static HNObject t = [] {
		HNObject type = NStubTypeDefine("NNetExecutionProvider", "NObject");
		NStubTypeAddProperty(type, "Backend", NStubTypeFind("NString"), 0);
		NStubTypeAddProperty(type, "Device", NStubTypeFind("NString"), 0);
		NStubTypeAddProperty(type, "PerformanceOptimization", OptimizationType(), 0);
		return type;
	}();
	return t;
}

HNObject ListType() { return NStubTypeDefine("NNetExecutionProviderList", "NObject"); }

HNObject RuntimeType()
{
	static HNObject t = [] {
		HNObject type = NStubTypeDefine("NNetRuntime", "NObject");
		NStubTypeAddProperty(type, "ExecutionProviders", ListType(), 0);
		return type;
	}();
	return t;
}

std::string Trim(const std::string &s)
{
	size_t b = s.find_first_not_of(" \t\r\n"), e = s.find_last_not_of(" \t\r\n");
	return b == std::string::npos ? "" : s.substr(b, e - b + 1);
}

std::vector<std::string> Split(const std::string &s, char sep)
{
	std::vector<std::string> parts;
	size_t start = 0, at;
	while ((at = s.find(sep, start)) != std::string::npos)
	{
		parts.push_back(Trim(s.substr(start, at - start)));
		start = at + 1;
	}
	parts.push_back(Trim(s.substr(start)));
	return parts;
}

bool Same(HNObject a, HNObject b)
{
	for (const char *name : { "Backend", "Device" })
	{
		const char *x = NStubGetStr(a, name), *y = NStubGetStr(b, name);
		if (strcasecmp(x ? x : "", y ? y : "") != 0) return false;
	}
	return true;
}

NResult Items(HNObject h, const char *param, std::vector<HNObject> &items)
{
	NResult r = NStubCheckObject(h, ListType(), param);
	if (r < 0) return r;
	void *ar = nullptr;
	int32_t n = 0;
	if ((r = NStubListGetAll(h, "Item", NSK_OBJ, sizeof(HNObject), &ar, &n)) < 0) return r;
	items.assign((HNObject *)ar, (HNObject *)ar + n);
	NFree(ar);
	return N_OK;
}

/* Replaces the items of h by items and releases them. */
void SetItems(HNObject h, const std::vector<HNObject> &items)
{
	NStubListClear(h, "Item");
	for (HNObject o : items)
	{
		NStubListInsert(h, "Item", -1, NSK_OBJ, &o, sizeof(o));
		NObjectUnref(o);
	}
}

void Release(const std::vector<HNObject> &items)
{
	for (HNObject o : items) NObjectUnref(o);
}

/* Rewrites self with the items that match hOther first (toFront) or without them. */
NResult Reorder(HNObject hSelf, HNObject hOther, bool toFront)
{
	std::vector<HNObject> self, other, front, rest;
	NResult r = Items(hSelf, "hSelf", self);
	if (r < 0) return r;
	if ((r = Items(hOther, "hPrefered", other)) < 0) { Release(self); return r; }
	std::vector<bool> taken(self.size());
	for (HNObject o : other)
		for (size_t i = 0; i < self.size(); i++)
			if (!taken[i] && Same(self[i], o))
			{
				taken[i] = true;
				if (toFront) front.push_back(self[i]);
				else NObjectUnref(self[i]);
			}
	for (size_t i = 0; i < self.size(); i++)
		if (!taken[i]) rest.push_back(self[i]);
	front.insert(front.end(), rest.begin(), rest.end());
	SetItems(hSelf, front);
	Release(other);
	return N_OK;
}

std::string NNetKey(HNString hId, uint16_t version)
{
	return std::string("ExecutionProviders:") + NStubStringUtf8(hId, nullptr) + ":" + std::to_string(version);
}

} // namespace

NMP_API NResult NNetExecutionProviderTypeOf(HNObject *phType)
{
	if (!phType) return NStubErrorNull("hValue");
	*phType = ProviderType();
	return N_OK;
}

NMP_API NResult NNetExecutionProviderCreate(HNObject *ph)
{
	if (!ph) return NStubErrorNull("hSelf");
	*ph = NStubObjectCreate(ProviderType());
	return N_OK;
}

NMP_API NResult NNetExecutionProviderListCreate(HNObject *arhProviders, int32_t count, HNObject *ph)
{
	if (!ph) return NStubErrorNull("hSelf");
	if (count < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "executionProviderCount", "executionProviderCount is negative");
	if (count > 0 && !arhProviders) return NStubErrorNull("arhExecutionProviders");
	for (int32_t i = 0; i < count; i++)
	{
		NResult r = NStubCheckObject(arhProviders[i], ProviderType(), "arhExecutionProviders");
		if (r < 0) return r;
	}
	HNObject h = NStubObjectCreate(ListType());
	for (int32_t i = 0; i < count; i++) NStubListInsert(h, "Item", -1, NSK_OBJ, &arhProviders[i], sizeof(HNObject));
	*ph = h;
	return N_OK;
}

NMP_API NResult NNetExecutionProviderListParse(HNString hValue, HNObject *ph)
{
	if (!ph) return NStubErrorNull("phValue");
	if (!hValue) return NStubErrorNull("hValue");
	std::string text = Trim(NStubStringUtf8(hValue, nullptr));
	std::vector<HNObject> items;
	for (const std::string &item : text.empty() ? std::vector<std::string>() : Split(text, ','))
	{
		std::vector<std::string> parts = Split(item, ':');
		int32_t optimization = -1;
		for (int32_t i = 0; parts.size() == 3 && i < 5; i++)
			if (Optimizations[i] && strcasecmp(parts[2].c_str(), Optimizations[i]) == 0) optimization = i;
		if (parts[0].empty() || parts.size() > 3 || (parts.size() == 3 && optimization < 0))
		{
			Release(items);
			return NStubErrorParam(N_E_FORMAT, "value", "'%s' is not Backend[:Device[:PerformanceOptimization]]", item.c_str());
		}
		HNObject o = NStubObjectCreate(ProviderType());
		NStubSet(o, "Backend", NSK_STR, parts[0].c_str(), 0);
		if (parts.size() > 1) NStubSet(o, "Device", NSK_STR, parts[1].c_str(), 0);
		if (parts.size() > 2) NStubSetTyped(o, "PerformanceOptimization", OptimizationType(), NSK_I32, &optimization, sizeof(optimization));
		items.push_back(o);
	}
	HNObject h = NStubObjectCreate(ListType());
	SetItems(h, items);
	*ph = h;
	return N_OK;
}

NMP_API NResult NNetExecutionProviderListToFront(HNObject hSelf, HNObject hPrefered) { return Reorder(hSelf, hPrefered, true); }
NMP_API NResult NNetExecutionProviderListRemove(HNObject hSelf, HNObject hPrefered) { return Reorder(hSelf, hPrefered, false); }

NMP_API NResult NNetRuntimeTypeOf(HNObject *phType)
{
	if (!phType) return NStubErrorNull("hValue");
	*phType = RuntimeType();
	return N_OK;
}

NMP_API NResult NNetRuntimeCreate(HNObject *ph)
{
	if (!ph) return NStubErrorNull("hRuntime");
	*ph = NStubObjectCreate(RuntimeType());
	return N_OK;
}

NMP_API NResult NNetRuntimeGetExecutionProvidersForNNet(HNObject hRuntime, HNString hId, uint16_t version, HNObject *ph)
{
	NResult r = NStubCheckObject(hRuntime, RuntimeType(), "hRuntime");
	if (r < 0) return r;
	if (!hId) return NStubErrorNull("hId");
	if (!ph) return NStubErrorNull("phValue");
	std::string key = NNetKey(hId, version);
	return NStubGet(hRuntime, NStubHas(hRuntime, key.c_str()) ? key.c_str() : "ExecutionProviders", NSK_OBJ, ph, sizeof(HNObject));
}

NMP_API NResult NNetRuntimeSetExecutionProvidersForNNet(HNObject hRuntime, HNString hId, uint16_t version, HNObject hValue)
{
	NResult r = NStubCheckObject(hRuntime, RuntimeType(), "hRuntime");
	if (r < 0 || (hValue && (r = NStubCheckObject(hValue, ListType(), "hValue")) < 0)) return r;
	if (!hId) return NStubErrorNull("hId");
	std::string key = NNetKey(hId, version);
	return hValue ? NStubSet(hRuntime, key.c_str(), NSK_OBJ, &hValue, sizeof(HNObject)) : NStubRemove(hRuntime, key.c_str());
}

/* NLibraryInfo (CharSet.Auto strings: one byte a char under Mono). */
NMP_API NResult NMediaProcGetInfo(void *pValue)
{
	if (!pValue) return NStubErrorNull("value");
	struct { char title[128], product[128], company[64], copyright[192]; int32_t major, minor, build, revision; char activated[256]; } info = {};
	strcpy(info.title, "NMediaProc stand-in");
	strcpy(info.product, "Media processing");
	strcpy(info.company, "Stand-in");
	strcpy(info.copyright, "Stand-in library, no copyright claimed");
	info.major = 1;
	memcpy(pValue, &info, sizeof(info));
	return N_OK;
}
