/*
 * Stand-in for the product's NMedia library: NistCom, the NIST comment text of "KEY VALUE"
 * lines, kept as ordered key/value items. Saving writes the items as lines; a first NIST_COM item
 * holds the number of lines, as in NIST's own files.
 */
#include "Media.h"
#include <cstring>
#include <utility>

using namespace nmedia;

namespace {

typedef std::vector<std::pair<std::string, std::string>> Items;

struct NameStringPair { HNString key, value; };

HNObject NistComType() { return NStubTypeDefine("NistCom", "NObject"); }

void FreeItems(void *p) { delete (Items *)p; }

NResult CheckItems(HNObject h, Items **pp)
{
	NResult r = NStubCheckObject(h, NistComType(), "hNistCom");
	if (r < 0) return r;
	*pp = (Items *)NStubObjectGetNative(h);
	return *pp ? N_OK : NStubErrorParam(N_E_ARGUMENT, "hNistCom", "Not a NIST comment");
}

HNObject NewNistCom(Items *items)
{
	HNObject h = NStubObjectCreate(NistComType());
	NStubObjectSetNative(h, items, FreeItems);
	return h;
}

std::string Str(HNString h) { const char *s = Utf8(h); return s ? s : ""; }

NResult Parse(const uint8_t *p, size_t n, size_t *pRead, HNObject *ph)
{
	if (!ph) return NStubErrorNull("phNistCom");
	Items *items = new Items();
	size_t pos = 0;
	while (pos < n && p[pos] != 0)
	{
		size_t end = pos;
		while (end < n && p[end] != '\n' && p[end] != 0) end++;
		std::string line((const char *)p + pos, end - pos);
		if (!line.empty() && line.back() == '\r') line.pop_back();
		if (!line.empty())
		{
			size_t space = line.find(' ');
			items->emplace_back(line.substr(0, space), space == std::string::npos ? std::string() : line.substr(space + 1));
		}
		pos = end < n && p[end] == '\n' ? end + 1 : end;
	}
	if (items->empty() || items->front().first != "NIST_COM")
	{
		delete items;
		return NStubError(N_E_FILE_FORMAT, "Not a NIST comment (it does not start with NIST_COM)");
	}
	if (pRead) *pRead = pos;
	*ph = NewNistCom(items);
	return N_OK;
}

NResult CheckIndex(Items *items, int32_t index, bool insert)
{
	int32_t count = (int32_t)items->size() + (insert ? 1 : 0);
	return index >= 0 && index < count ? N_OK : NStubErrorIndex("index", index, count);
}

} // namespace

NM_API NResult NistComCreate(uint32_t flags, HNObject *phNistCom)
{
	(void)flags;
	if (!phNistCom) return NStubErrorNull("phNistCom");
	*phNistCom = NewNistCom(new Items());
	return N_OK;
}

NM_API NResult NistComCreateFromFileN(HNString hFileName, uint32_t flags, HNObject *phNistCom)
{
	(void)flags;
	std::vector<uint8_t> data;
	NResult r = ReadFile(Utf8(hFileName), data);
	return r < 0 ? r : Parse(data.data(), data.size(), nullptr, phNistCom);
}

NM_API NResult NistComCreateFromMemoryN(HNObject hBuffer, uint32_t flags, size_t *pSize, HNObject *phNistCom)
{
	(void)flags;
	if (!hBuffer) return NStubErrorNull("hBuffer");
	size_t size = 0;
	const uint8_t *p = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	return Parse(p, size, pSize, phNistCom);
}

NM_API NResult NistComCreateFromMemory(const uint8_t *buffer, size_t bufferSize, uint32_t flags, size_t *pSize, HNObject *phNistCom)
{
	(void)flags;
	if (!buffer && bufferSize) return NStubErrorNull("buffer");
	return Parse(buffer, bufferSize, pSize, phNistCom);
}

NM_API NResult NistComCreateFromStream(HNObject hStream, uint32_t flags, HNObject *phNistCom)
{
	(void)flags;
	std::vector<uint8_t> data;
	NResult r = ReadStream(hStream, data);
	return r < 0 ? r : Parse(data.data(), data.size(), nullptr, phNistCom);
}

NM_API NResult NistComSaveToFileN(HNObject h, HNString hFileName, uint32_t flags)
{
	(void)flags;
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0) return r;
	if (!items->empty() && items->front().first == "NIST_COM") items->front().second = std::to_string(items->size());
	std::string text;
	for (auto &item : *items) text += item.first + " " + item.second + "\n";
	return WriteFile(Utf8(hFileName), std::vector<uint8_t>(text.begin(), text.end()));
}

NM_API NResult NistComGetItemCount(HNObject h, int32_t *pValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	*pValue = (int32_t)items->size();
	return N_OK;
}

NM_API NResult NistComGetItem(HNObject h, int32_t index, NameStringPair *pValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0 || (r = CheckIndex(items, index, false)) < 0) return r;
	if (!pValue) return NStubErrorNull("pValue");
	pValue->key = NStubStringFromUtf8((*items)[index].first.c_str(), -1);
	pValue->value = NStubStringFromUtf8((*items)[index].second.c_str(), -1);
	return N_OK;
}

NM_API NResult NistComSetItem(HNObject h, int32_t index, const NameStringPair *pValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0 || (r = CheckIndex(items, index, false)) < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	(*items)[index] = std::make_pair(Str(pValue->key), Str(pValue->value));
	return N_OK;
}

NM_API NResult NistComInsertItem(HNObject h, int32_t index, const NameStringPair *pValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0 || (r = CheckIndex(items, index, true)) < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	items->insert(items->begin() + index, std::make_pair(Str(pValue->key), Str(pValue->value)));
	return N_OK;
}

NM_API NResult NistComAddItem(HNObject h, const NameStringPair *pValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	return r < 0 ? r : NistComInsertItem(h, (int32_t)items->size(), pValue);
}

NM_API NResult NistComRemoveItemAt(HNObject h, int32_t index)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0 || (r = CheckIndex(items, index, false)) < 0) return r;
	items->erase(items->begin() + index);
	return N_OK;
}

NM_API NResult NistComClearItems(HNObject h)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r >= 0) items->clear();
	return r;
}

/* The value of the first item with the key, null when there is none. */
NM_API NResult NistComGetValueN(HNObject h, HNString hKey, HNString *phValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0) return r;
	if (!hKey) return NStubErrorNull("hKey");
	if (!phValue) return NStubErrorNull("phValue");
	*phValue = nullptr;
	for (auto &item : *items)
		if (item.first == Str(hKey)) return OutString(item.second, phValue);
	return N_OK;
}

NM_API NResult NistComSetValueN(HNObject h, HNString hKey, HNString hValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0) return r;
	if (!hKey) return NStubErrorNull("hKey");
	for (auto &item : *items)
		if (item.first == Str(hKey)) { item.second = Str(hValue); return N_OK; }
	items->emplace_back(Str(hKey), Str(hValue));
	return N_OK;
}

NM_API NResult NistComAddValueN(HNObject h, HNString hKey, HNString hValue)
{
	Items *items;
	NResult r = CheckItems(h, &items);
	if (r < 0) return r;
	if (!hKey) return NStubErrorNull("hKey");
	for (auto &item : *items)
		if (item.first == Str(hKey)) return NStubErrorParam(N_E_ARGUMENT, "hKey", "The key %s is already there", item.first.c_str());
	items->emplace_back(Str(hKey), Str(hValue));
	return N_OK;
}
