// Stand-in for the product's NCore library, written from the managed callers in Neurotec/src:
// platform facts, arrays (NArray*), property bags, expandable objects, modules, the plugin manager
// whose plugins are the stand-in libraries found beside libNCore.so, async operations, typed
// parameters (NTypeGet/SetParameterEx), and the ComponentModel/Reflection lookups over the
// members that types declare.
#include "Internal.h"

#include <algorithm>
#include <chrono>
#include <cstdio>
#include <condition_variable>
#include <dirent.h>
#include <dlfcn.h>
#include <thread>
#include <unistd.h>

using namespace ncore;

N_API NResult NObjectRef(HNObject h);
N_API NResult NObjectGetPropertyN(HNObject h, HNString hName, HNObject *ph);
N_API NResult NObjectSetPropertyN(HNObject h, HNString hName, HNObject hValue);
N_API NResult NObjectResetPropertyN(HNObject h, HNString hName);
N_API NResult NObjectInvokeN(HNObject h, HNString hName, HNObject *ar, int32_t count, HNObject *ph);
N_API NResult NObjectInvokeWithPropertyBagN(HNObject h, HNString hName, HNObject hp, HNObject *ph);
N_API NResult NObjectInvokeWithStringN(HNObject h, HNString hName, HNString hp, HNObject *ph);
N_API NResult NObjectAddHandlerN(HNObject h, HNString hName, HNObject hCallback);
N_API NResult NObjectRemoveHandlerN(HNObject h, HNString hName, HNObject hCallback);
N_API NResult NValueCreate(HNObject hType, const void *pValue, size_t valueSize, const NBool *, uint32_t attributes, HNObject *ph);
N_API NResult NTypeGetDeclaredProperties(HNObject hType, void **par, int32_t *pCount);
N_API NResult NTypeGetDeclaredMethods(HNObject hType, void **par, int32_t *pCount);
N_API NResult NTypeGetDeclaredEvents(HNObject hType, void **par, int32_t *pCount);
N_API NResult NErrorCreateN(NResult, HNString, HNString, int32_t, HNString, HNObject *, int32_t, HNObject *);
N_API NResult NErrorGetLastEx(uint32_t, HNObject *ph);

#define OUT_ARG(p) \
	if (!p) return Err(N_E_ARGUMENT_NULL, #p " is null", #p)
#define OBJ_ARG(h) \
	{ \
		NResult r_ = Check(h, #h); \
		if (r_ < 0) return r_; \
	}

static NResult OutObj(HNObject o, HNObject *ph)
{
	if (o) NObjectRef(o);
	*ph = o;
	return N_OK;
}

// ---- platform ----

N_API int32_t NOSFamilyGetCurrent(void) { return 0x20; } // NOSFamily.Linux: strings cross as UTF-8 (the A buffers)
N_API NBool NMemoryTypeIsValid(int32_t v) { return (v >= 0 && v <= 5) || v == 15; }
N_API NBool NMemoryTypeIsValidForFree(int32_t v) { return v >= 1 && v <= 3; }

// ---- arrays ----

static int ElementKind(TypeObj *t)
{
	for (TypeObj *b = t; b; b = b->base)
		if (b->typeCode >= 0)
		{
			if (b->typeCode == TC_String) return 1;
			break;
		}
	if (t->tflags & (NSTF_ENUM | NSTF_STRUCT)) return 0;
	if ((t->tflags & NSTF_OBJECT) || t->typeCode == TC_Object || t->typeCode == TC_Value || t->typeCode == TC_Array) return 2;
	return 0;
}

N_API NResult NArrayCreate(HNObject hElementType, const void *arValues, size_t valuesSize, int32_t count, uint32_t attributes, HNObject *ph)
{
	OUT_ARG(ph);
	TypeObj *t = AsType(hElementType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hElementType is null", "hElementType");
	if (count < 0) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "count is negative", "count");
	if (!arValues && count) return Err(N_E_ARGUMENT_NULL, "arValues is null", "arValues");
	ValueObj *a = NewValue(t, nullptr, 0, attributes);
	a->type = Type("NArray");
	a->isArray = true;
	a->count = count;
	int k = ElementKind(t);
	if (k == 1)
		for (int32_t i = 0; i < count; i++)
		{
			HNString s = ((HNString const *)arValues)[i];
			a->strs.push_back(s ? Str(s->utf8) : nullptr);
		}
	else if (k == 2)
		for (int32_t i = 0; i < count; i++)
		{
			HNObject o = ((HNObject const *)arValues)[i];
			NObjectRef(o);
			a->objs.push_back(o);
		}
	else
		a->bytes.assign((const char *)arValues, valuesSize);
	*ph = a;
	return N_OK;
}

static ValueObj *AsArray(HNObject h)
{
	ValueObj *v = IsObject(h) ? As<ValueObj>(h) : nullptr;
	return v && v->isArray ? v : nullptr;
}

#define ARRAY_ARG(h) \
	ValueObj *a = AsArray(h); \
	if (!a) return h ? Err(N_E_ARGUMENT, "hArray is not an array", "hArray") : Err(N_E_ARGUMENT_NULL, "hArray is null", "hArray")

N_API NResult NArrayGetElementType(HNObject h, HNObject *ph)
{
	ARRAY_ARG(h);
	OUT_ARG(ph);
	*ph = a->valueType;
	return N_OK;
}

N_API NResult NArrayGetCount(HNObject h, int32_t *pValue)
{
	ARRAY_ARG(h);
	OUT_ARG(pValue);
	*pValue = a->count;
	return N_OK;
}

N_API NResult NArrayCopyTo(HNObject h, void *arValues, size_t valuesSize)
{
	ARRAY_ARG(h);
	if (!arValues && a->count) return Err(N_E_ARGUMENT_NULL, "arValues is null", "arValues");
	if (!a->strs.empty() || !a->objs.empty() || (a->count && a->bytes.empty()))
	{
		if (valuesSize < sizeof(void *) * (size_t)a->count) return Err(N_E_ARGUMENT, "The destination is too small", "valuesSize");
		for (int32_t i = 0; i < a->count; i++)
		{
			if (!a->strs.empty()) ((HNString *)arValues)[i] = a->strs[i] ? Str(a->strs[i]->utf8) : nullptr;
			else
			{
				HNObject o = i < (int32_t)a->objs.size() ? a->objs[i] : nullptr;
				NObjectRef(o);
				((HNObject *)arValues)[i] = o;
			}
		}
		return N_OK;
	}
	if (valuesSize < a->bytes.size()) return Err(N_E_ARGUMENT, "The destination is too small", "valuesSize");
	memcpy(arValues, a->bytes.data(), a->bytes.size());
	return N_OK;
}

N_API HNObject NStubArrayCreate(HNObject elementType, const void *data, int32_t count, size_t elementSize)
{
	HNObject h = nullptr;
	NArrayCreate(elementType, data, elementSize * (size_t)count, count, 0, &h);
	return h;
}

// ---- property bags and expandable objects ----

N_API NResult NPropertyBagCreate(HNObject *ph)
{
	OUT_ARG(ph);
	*ph = NewOfType(Type("NPropertyBag"));
	return N_OK;
}

static void UnrefNative(void *p) { Unref((HNObject)p); }

N_API NResult NExpandableObjectGetProperties(HNObject h, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	Guard g(Lock());
	HNObject bag = (HNObject)NStubObjectGetNative(h);
	if (!bag)
	{
		bag = NewOfType(Type("NPropertyBag"));
		bag->owner = h;
		NStubObjectSetNative(h, bag, UnrefNative);
	}
	return OutObj(bag, ph);
}

// ---- modules ----

N_API HNObject NStubModuleDefine(const char *name, const char *title, const char *version)
{
	Guard g(Lock());
	static std::map<std::string, HNObject> modules;
	auto it = modules.find(name);
	if (it != modules.end()) return it->second;
	HNObject m = NewOfType(Type("NModule"));
	m->immortal = true;
	int major = 1, minor = 0;
	if (version) sscanf(version, "%d.%d", &major, &minor);
	uint16_t v = (uint16_t)(major << 8 | minor);
	NStubSet(m, "Name", NSK_STR, name, 0);
	NStubSet(m, "Title", NSK_STR, title ? title : name, 0);
	NStubSet(m, "Copyright", NSK_STR, "Stand-in library, no copyright claimed", 0);
	NStubSetTyped(m, "Version", Type("NVersion"), NSK_U16, &v, 2);
	NStubSet(m, "VersionString", NSK_STR, version ? version : "1.0.0.0", 0);
	modules[name] = m;
	return m;
}

N_API NResult NCoreModuleOf(HNObject *ph)
{
	OUT_ARG(ph);
	*ph = NStubModuleDefine("NCore", "NCore stand-in", "1.0.0.0");
	return N_OK;
}

#define MODULE_ARG(h) \
	if (!IsObject(h) || !TypeIs(AsType(h->type), Type("NModule"))) return h ? Err(N_E_ARGUMENT, "hModule is not a module", "hModule") : Err(N_E_ARGUMENT_NULL, "hModule is null", "hModule")

N_API NResult NModuleGetVersion(HNObject h, uint16_t *pValue)
{
	MODULE_ARG(h);
	OUT_ARG(pValue);
	return NStubGet(h, "Version", NSK_U16, pValue, 2);
}

// ---- plugins: a plugin module is a stand-in library exporting <Name>ModuleOf whose module was made
// with NStubPluginModuleDefine for the manager's interface type ----

N_API HNObject NStubPluginModuleDefine(const char *name, const char *title, const char *version, const char *interfaceType,
	const char *pluginName, uint32_t interfaceVersionRange, int32_t priority)
{
	HNObject m = NStubModuleDefine(name, title, version);
	if (AsType(m->type)->name == "NModule")
	{
		m->type = Type("NPluginModule");
		NStubSet(m, "InterfaceType", NSK_STR, interfaceType, 0);
		NStubSet(m, "PluginName", NSK_STR, pluginName ? pluginName : name, 0);
		NStubListInsert(m, "InterfaceVersions", -1, NSK_U32, &interfaceVersionRange, 4);
		NStubSet(m, "Priority", NSK_I32, &priority, 4);
		NStubSet(m, "Activated", NSK_STR, "", 0);
		NStubSet(m, "IncompatiblePlugins", NSK_STR, "", 0);
	}
	return m;
}

#define PMODULE_ARG(h) \
	if (!IsObject(h) || !TypeIs(AsType(h->type), Type("NPluginModule"))) return h ? Err(N_E_ARGUMENT, "hPluginModule is not a plugin module", "hPluginModule") : Err(N_E_ARGUMENT_NULL, "hPluginModule is null", "hPluginModule")

#define PMODULE_STR(fn, name) \
	N_API NResult fn(HNObject h, HNString *ph) \
	{ \
		PMODULE_ARG(h); \
		OUT_ARG(ph); \
		return NStubGet(h, name, NSK_HSTR, ph, 0); \
	}
PMODULE_STR(NPluginModuleGetActivatedN, "Activated")
PMODULE_STR(NPluginModuleGetIncompatiblePluginsN, "IncompatiblePlugins")
PMODULE_STR(NPluginModuleGetInterfaceTypeN, "InterfaceType")
PMODULE_STR(NPluginModuleGetPluginNameN, "PluginName")

N_API NResult NPluginModuleGetInterfaceVersions(HNObject h, void **par, int32_t *pCount)
{
	PMODULE_ARG(h);
	NResult r = NStubListGetAll(h, "InterfaceVersions", NSK_U32, 4, par, pCount);
	return r < 0 ? r : N_OK;
}

static std::string LibraryDir()
{
	Dl_info info;
	if (dladdr((void *)&LibraryDir, &info) && info.dli_fname)
	{
		std::string p = info.dli_fname;
		size_t s = p.find_last_of('/');
		if (s != std::string::npos) return p.substr(0, s);
	}
	return ".";
}

static int64_t NowTicks() // TimeSpan ticks (100 ns) since the epoch
{
	return std::chrono::duration_cast<std::chrono::nanoseconds>(std::chrono::system_clock::now().time_since_epoch()).count() / 100;
}

// NPluginState values
enum { PS_None = 0, PS_LoadError = 1, PS_NotRecognized = 2, PS_InvalidModule = 3, PS_InterfaceTypeMismatch = 4, PS_Unplugged = 64, PS_Disabled = 66, PS_Plugged = 128 };

static HNObject ManagerOf(HNObject hPlugin) { return IsObject(hPlugin) ? hPlugin->owner : nullptr; }

static void LoadPlugin(HNObject mgr, HNObject plugin, const std::string &path, const std::string &name)
{
	int64_t t0 = NowTicks();
	void *lib = dlopen(path.c_str(), RTLD_NOW | RTLD_GLOBAL);
	int32_t state = PS_NotRecognized;
	if (!lib)
	{
		state = PS_LoadError;
		HNObject e;
		HNString m = Str(dlerror());
		NErrorCreateN(N_E_DLL_NOT_FOUND, m, nullptr, 0, nullptr, nullptr, 0, &e);
		delete m;
		NStubSet(plugin, "Error", NSK_OBJ, &e, 0);
		Unref(e);
	}
	else
	{
		typedef NResult (*ModuleOf)(HNObject *);
		ModuleOf f = (ModuleOf)dlsym(lib, (name + "ModuleOf").c_str());
		HNObject m = nullptr;
		if (f && f(&m) >= 0 && m)
		{
			NStubSet(plugin, "Module", NSK_OBJ, &m, 0);
			const char *it = NStubGetStr(m, "InterfaceType");
			if (!TypeIs(AsType(m->type), Type("NPluginModule"))) state = PS_InvalidModule;
			else if (!it || !NStubGetStr(mgr, "InterfaceType") || std::string(it) != NStubGetStr(mgr, "InterfaceType")) state = PS_InterfaceTypeMismatch;
			else
			{
				state = PS_Unplugged;
				uint32_t v = 0;
				NStubListGet(m, "InterfaceVersions", 0, NSK_U32, &v, 4);
				uint16_t selected = (uint16_t)(v & 0xFFFF);
				NStubSetTyped(plugin, "SelectedInterfaceVersion", Type("NVersion"), NSK_U16, &selected, 2);
			}
		}
	}
	int64_t dt = NowTicks() - t0;
	NStubSet(plugin, "LoadTime", NSK_I64, &dt, 8);
	NStubSet(plugin, "State", NSK_I32, &state, 4);
}

static bool IsDisabled(HNObject mgr, const std::string &name)
{
	int32_t n = NStubListCount(mgr, "DisabledPlugins");
	for (int32_t i = 0; i < n; i++)
	{
		const char *s = nullptr;
		NStubListGet(mgr, "DisabledPlugins", i, NSK_STR, &s, 0);
		if (s && name == s) return true;
	}
	return false;
}

typedef NResult (*ChangedProc)(HNObject h, int32_t action, int32_t newIndex, void *arNew, int32_t newCount, int32_t oldIndex, void *arOld,
	int32_t oldCount, void *pParam);

static void FireChanged(HNObject mgr, const char *event, int32_t action, int32_t index, HNObject item, HNString sitem)
{
	HNCallback cbs[32];
	int32_t n = NStubEventGetAll(mgr, event, cbs, 32);
	void *one = item ? (void *)item : (void *)sitem;
	for (int32_t i = 0; i < n; i++)
	{
		if (cbs[i]->proc)
			((ChangedProc)cbs[i]->proc)(mgr, action, action == 0 ? index : -1, action == 0 ? &one : nullptr, action == 0, action == 1 ? index : -1,
				action == 1 ? &one : nullptr, action == 1, cbs[i]->param);
		CbUnref(cbs[i]);
	}
}

// lists the library (Add event) and returns it borrowed; with onlyPlugins a library that is no plugin module
// of the manager's interface is not listed and NULL is returned
static HNObject AddPlugin(HNObject mgr, const std::string &path, bool onlyPlugins)
{
	std::string file = path.substr(path.find_last_of('/') + 1);
	std::string name = file;
	if (name.compare(0, 3, "lib") == 0) name = name.substr(3);
	if (name.size() > 3 && name.compare(name.size() - 3, 3, ".so") == 0) name = name.substr(0, name.size() - 3);
	HNObject p = NewOfType(Type("NPlugin"));
	p->owner = mgr;
	NStubSet(p, "FileName", NSK_STR, file.c_str(), 0);
	NStubSet(p, "Path", NSK_STR, path.c_str(), 0);
	NStubSet(p, "Name", NSK_STR, name.c_str(), 0);
	if (IsDisabled(mgr, name))
	{
		int32_t s = PS_Disabled;
		NStubSet(p, "State", NSK_I32, &s, 4);
	}
	else LoadPlugin(mgr, p, path, name);
	int32_t state = NStubGetI32(p, "State");
	if (onlyPlugins && (state == PS_NotRecognized || state == PS_InvalidModule || state == PS_InterfaceTypeMismatch))
	{
		Unref(p);
		return nullptr;
	}
	int32_t index = NStubListInsert(mgr, "Plugins", -1, NSK_OBJ, &p, 0);
	Unref(p);
	FireChanged(mgr, "PluginsChanged", 0, index, p, nullptr);
	return p;
}

static void Refresh(HNObject mgr)
{
	const char *dir = NStubGetStr(mgr, "PluginSearchPath");
	std::string d = dir && *dir ? dir : LibraryDir();
	std::vector<std::string> files;
	if (DIR *dp = opendir(d.c_str()))
	{
		while (dirent *e = readdir(dp))
		{
			std::string f = e->d_name;
			if (f.size() > 6 && f.compare(0, 3, "lib") == 0 && f.compare(f.size() - 3, 3, ".so") == 0 && f != "libNCore.so") files.push_back(f);
		}
		closedir(dp);
	}
	std::sort(files.begin(), files.end());
	for (auto &f : files)
	{
		bool known = false;
		int32_t n = NStubListCount(mgr, "Plugins");
		for (int32_t i = 0; i < n && !known; i++)
		{
			HNObject p = nullptr;
			NStubListGet(mgr, "Plugins", i, NSK_OBJ, &p, 0);
			const char *fn = NStubGetStr(p, "FileName");
			known = fn && f == fn;
			Unref(p);
		}
		if (!known) AddPlugin(mgr, d + "/" + f, true);
	}
}

N_API HNObject NStubPluginManagerGet(const char *interfaceType, uint32_t interfaceVersionRange)
{
	Guard g(Lock());
	static std::map<std::string, HNObject> managers;
	auto it = managers.find(interfaceType);
	if (it != managers.end()) return it->second;
	HNObject m = NewOfType(Type("NPluginManager"));
	m->immortal = true;
	NStubSet(m, "InterfaceType", NSK_STR, interfaceType, 0);
	NStubListInsert(m, "InterfaceVersions", -1, NSK_U32, &interfaceVersionRange, 4);
	int32_t allows = 1;
	NStubSet(m, "AllowsUnplug", NSK_BOOL, &allows, 4);
	managers[interfaceType] = m;
	Refresh(m);
	return m;
}

#define MGR_ARG(h) \
	if (!IsObject(h) || !TypeIs(AsType(h->type), Type("NPluginManager"))) return h ? Err(N_E_ARGUMENT, "hPluginManager is not a plugin manager", "hPluginManager") : Err(N_E_ARGUMENT_NULL, "hPluginManager is null", "hPluginManager")
#define PLUGIN_ARG(h) \
	if (!IsObject(h) || !TypeIs(AsType(h->type), Type("NPlugin"))) return h ? Err(N_E_ARGUMENT, "hPlugin is not a plugin", "hPlugin") : Err(N_E_ARGUMENT_NULL, "hPlugin is null", "hPlugin")

N_API NResult NPluginManagerGetInterfaceVersions(HNObject h, void **par, int32_t *pCount)
{
	MGR_ARG(h);
	NResult r = NStubListGetAll(h, "InterfaceVersions", NSK_U32, 4, par, pCount);
	return r < 0 ? r : N_OK;
}

N_API NResult NPluginManagerGetPluginSearchPathN(HNObject h, HNString *ph)
{
	MGR_ARG(h);
	OUT_ARG(ph);
	const char *s = NStubGetStr(h, "PluginSearchPath");
	*ph = Str(s && *s ? s : LibraryDir());
	return N_OK;
}

N_API NResult NPluginManagerGetPluginCount(HNObject h, int32_t *pValue)
{
	MGR_ARG(h);
	OUT_ARG(pValue);
	*pValue = NStubListCount(h, "Plugins");
	return N_OK;
}

N_API NResult NPluginManagerGetPlugin(HNObject h, int32_t index, HNObject *ph)
{
	MGR_ARG(h);
	OUT_ARG(ph);
	return NStubListGet(h, "Plugins", index, NSK_OBJ, ph, 0);
}

N_API NResult NPluginManagerGetPlugins(HNObject h, void **par, int32_t *pCount)
{
	MGR_ARG(h);
	NResult r = NStubListGetAll(h, "Plugins", NSK_OBJ, sizeof(void *), par, pCount);
	return r < 0 ? r : N_OK;
}

N_API NResult NPluginManagerAddPluginN(HNObject h, HNString hFileName, HNObject *ph)
{
	MGR_ARG(h);
	OUT_ARG(ph);
	if (!hFileName) return Err(N_E_ARGUMENT_NULL, "fileName is null", "fileName");
	std::string f = StrOf(hFileName);
	if (f.find('/') == std::string::npos)
	{
		const char *dir = NStubGetStr(h, "PluginSearchPath");
		f = (dir && *dir ? dir : LibraryDir()) + "/" + f;
	}
	if (access(f.c_str(), F_OK) != 0) return Err(N_E_FILE_NOT_FOUND, "Plugin file '" + f + "' is not found", f.c_str());
	return OutObj(AddPlugin(h, f, false), ph);
}

N_API NResult NPluginManagerGetDisabledPluginCount(HNObject h, int32_t *pValue)
{
	MGR_ARG(h);
	OUT_ARG(pValue);
	*pValue = NStubListCount(h, "DisabledPlugins");
	return N_OK;
}

N_API NResult NPluginManagerGetDisabledPluginN(HNObject h, int32_t index, HNString *ph)
{
	MGR_ARG(h);
	OUT_ARG(ph);
	return NStubListGet(h, "DisabledPlugins", index, NSK_HSTR, ph, 0);
}

N_API NResult NPluginManagerGetDisabledPluginsN(HNObject h, void **par, int32_t *pCount)
{
	MGR_ARG(h);
	NResult r = NStubListGetAll(h, "DisabledPlugins", NSK_HSTR, sizeof(void *), par, pCount);
	return r < 0 ? r : N_OK;
}

N_API NResult NPluginManagerRefresh(HNObject h)
{
	MGR_ARG(h);
	Refresh(h);
	return N_OK;
}

N_API NResult NPluginPlug(HNObject h);
N_API NResult NPluginUnplug(HNObject h);

static NResult ForEachPlugin(HNObject h, NResult (*f)(HNObject), int32_t onlyState)
{
	int32_t n = NStubListCount(h, "Plugins");
	for (int32_t i = 0; i < n; i++)
	{
		HNObject p = nullptr;
		NStubListGet(h, "Plugins", i, NSK_OBJ, &p, 0);
		if (NStubGetI32(p, "State") == onlyState) f(p);
		Unref(p);
	}
	return N_OK;
}

N_API NResult NPluginManagerPlugAll(HNObject h)
{
	MGR_ARG(h);
	return ForEachPlugin(h, NPluginPlug, PS_Unplugged);
}

N_API NResult NPluginManagerUnplugAll(HNObject h)
{
	MGR_ARG(h);
	return ForEachPlugin(h, NPluginUnplug, PS_Plugged);
}

N_API NResult NPluginManagerAddPluginsCollectionChanged(HNObject h, HNCallback cb) { return NStubEventAdd(h, "PluginsChanged", cb); }
N_API NResult NPluginManagerRemovePluginsCollectionChanged(HNObject h, HNCallback cb) { return NStubEventRemove(h, "PluginsChanged", cb); }
N_API NResult NPluginManagerAddDisabledPluginsCollectionChanged(HNObject h, HNCallback cb) { return NStubEventAdd(h, "DisabledPluginsChanged", cb); }
N_API NResult NPluginManagerRemoveDisabledPluginsCollectionChanged(HNObject h, HNCallback cb) { return NStubEventRemove(h, "DisabledPluginsChanged", cb); }

static NResult SetState(HNObject p, int32_t s) { return NStubSet(p, "State", NSK_I32, &s, 4); }

N_API NResult NPluginPlug(HNObject h)
{
	PLUGIN_ARG(h);
	int32_t s = NStubGetI32(h, "State");
	if (s == PS_Plugged) return N_OK;
	if (s != PS_Unplugged) return Err(N_E_INVALID_OPERATION, std::string("Plugin '") + NStubGetStr(h, "FileName") + "' can not be plugged in its state");
	// a stand-in plugin may export <Name>Plug(HNObject hPlugin) to start its work
	int64_t t0 = NowTicks();
	typedef NResult (*PlugFn)(HNObject);
	std::string sym = std::string(NStubGetStr(h, "Name")) + "Plug";
	PlugFn f = (PlugFn)dlsym(RTLD_DEFAULT, sym.c_str());
	if (f)
	{
		NResult r = f(h);
		if (r < 0)
		{
			SetState(h, 129 /* PluggingError */);
			return r;
		}
	}
	int64_t t = NowTicks() - t0; // how long plugging took
	NStubSet(h, "PlugTime", NSK_I64, &t, 8);
	return SetState(h, PS_Plugged);
}

N_API NResult NPluginUnplug(HNObject h)
{
	PLUGIN_ARG(h);
	if (NStubGetI32(h, "State") != PS_Plugged) return N_OK;
	HNObject mgr = ManagerOf(h);
	int32_t allows = 1;
	if (mgr) NStubGet(mgr, "AllowsUnplug", NSK_BOOL, &allows, 4);
	if (!allows) return Err(N_E_INVALID_OPERATION, "The plugin manager does not allow unplugging");
	typedef NResult (*PlugFn)(HNObject);
	std::string sym = std::string(NStubGetStr(h, "Name")) + "Unplug";
	if (PlugFn f = (PlugFn)dlsym(RTLD_DEFAULT, sym.c_str())) f(h);
	return SetState(h, PS_Unplugged);
}

N_API NResult NPluginEnable(HNObject h)
{
	PLUGIN_ARG(h);
	HNObject mgr = ManagerOf(h);
	std::string name = NStubGetStr(h, "Name");
	if (mgr)
		for (int32_t i = NStubListCount(mgr, "DisabledPlugins") - 1; i >= 0; i--)
		{
			const char *s = nullptr;
			NStubListGet(mgr, "DisabledPlugins", i, NSK_STR, &s, 0);
			if (s && name == s)
			{
				HNString hs = Str(name);
				NStubListRemoveAt(mgr, "DisabledPlugins", i);
				FireChanged(mgr, "DisabledPluginsChanged", 1, i, nullptr, hs);
				delete hs;
			}
		}
	if (NStubGetI32(h, "State") == PS_Disabled) LoadPlugin(mgr, h, NStubGetStr(h, "Path"), name);
	return N_OK;
}

N_API NResult NPluginDisable(HNObject h)
{
	PLUGIN_ARG(h);
	NResult r = NPluginUnplug(h);
	if (r < 0) return r;
	HNObject mgr = ManagerOf(h);
	std::string name = NStubGetStr(h, "Name");
	if (mgr && !IsDisabled(mgr, name))
	{
		int32_t i = NStubListInsert(mgr, "DisabledPlugins", -1, NSK_STR, name.c_str(), 0);
		HNString hs = Str(name);
		FireChanged(mgr, "DisabledPluginsChanged", 0, i, nullptr, hs);
		delete hs;
	}
	return SetState(h, PS_Disabled);
}

N_API NResult NPluginGetSelectedInterfaceVersion(HNObject h, uint16_t *pValue)
{
	PLUGIN_ARG(h);
	OUT_ARG(pValue);
	return NStubGet(h, "SelectedInterfaceVersion", NSK_U16, pValue, 2);
}

// ---- async operations ----

namespace
{
struct AsyncObj : NStubObject_
{
	std::mutex m;
	std::condition_variable cv;
	int32_t status = 1; // Started
	HNObject result = nullptr, error = nullptr;
	bool cancel = false;
	AsyncObj(TypeObj *t) : NStubObject_(t) {}
	~AsyncObj()
	{
		Unref(result);
		Unref(error);
	}
};
}

typedef NStubAsyncWork AsyncWork;

// runs work(ctx) on a thread; its result (an owned object or NULL) or its failure completes the
// operation (NAsyncStatus Completed, Canceled when it fails after NAsyncOperationCancel, Faulted)
N_API HNObject NStubAsyncOperationStart(AsyncWork work, void *ctx)
{
	AsyncObj *a = new AsyncObj(Type("NAsyncOperation"));
	++a->refs; // the worker's reference
	std::thread([a, work, ctx]() {
		HNObject res = nullptr;
		NResult r = work(ctx, a, &res);
		HNObject err = nullptr;
		if (r < 0) NErrorGetLastEx(0, &err);
		{
			std::lock_guard<std::mutex> g(a->m);
			a->result = res;
			if (r < 0)
			{
				a->error = err;
				a->status = a->cancel ? 3 : 4;
			}
			else a->status = 2;
		}
		a->cv.notify_all();
		ncore::FireEvent(a, "Completed", nullptr);
		Unref(a);
	}).detach();
	return a;
}

N_API NBool NStubAsyncOperationIsCanceled(HNObject h)
{
	AsyncObj *a = IsObject(h) ? As<AsyncObj>(h) : nullptr;
	if (!a) return 0;
	std::lock_guard<std::mutex> g(a->m);
	return a->cancel;
}

#define ASYNC_ARG(h) \
	AsyncObj *a = IsObject(h) ? As<AsyncObj>(h) : nullptr; \
	if (!a) return h ? Err(N_E_ARGUMENT, "hAsyncOperation is not an async operation", "hAsyncOperation") : Err(N_E_ARGUMENT_NULL, "hAsyncOperation is null", "hAsyncOperation")

N_API NResult NAsyncOperationGetStatus(HNObject h, int32_t *pValue)
{
	ASYNC_ARG(h);
	OUT_ARG(pValue);
	std::lock_guard<std::mutex> g(a->m);
	*pValue = a->status;
	return N_OK;
}

N_API NResult NAsyncOperationWait(HNObject h)
{
	ASYNC_ARG(h);
	std::unique_lock<std::mutex> g(a->m);
	a->cv.wait(g, [a] { return a->status >= 2; });
	return N_OK;
}

N_API NResult NAsyncOperationCancel(HNObject h)
{
	ASYNC_ARG(h);
	std::lock_guard<std::mutex> g(a->m);
	a->cancel = true;
	return N_OK;
}

N_API NResult NAsyncOperationGetResult(HNObject h, HNObject *ph)
{
	ASYNC_ARG(h);
	OUT_ARG(ph);
	NAsyncOperationWait(h);
	std::lock_guard<std::mutex> g(a->m);
	if (a->status == 3) return Err(N_E_OPERATION_CANCELED, "The operation was canceled");
	if (a->status == 4)
	{
		ErrorObj *e = As<ErrorObj>(a->error);
		return e ? Err(e->code, e->message, e->hasParam ? e->param.c_str() : nullptr) : Err(N_E_FAILED, "The operation failed");
	}
	if (a->result && !As<ValueObj>(a->result))
	{
		// NAsyncOperation.Result reads an NValue: an object result is boxed
		ValueObj *v = NewValue(AsType(a->result->type), nullptr, 0, 0);
		v->obj = a->result;
		NObjectRef(a->result);
		*ph = v;
		return N_OK;
	}
	return OutObj(a->result, ph);
}

N_API NResult NAsyncOperationGetError(HNObject h, HNObject *ph)
{
	ASYNC_ARG(h);
	OUT_ARG(ph);
	std::lock_guard<std::mutex> g(a->m);
	return OutObj(a->error, ph);
}

// ---- typed parameters: id = code << 24 | index << 16 | parameter id; code 0 is the value ----

// NParameters type ids
static int KindOfParamType(int32_t typeId)
{
	switch (typeId)
	{
	case 1: return NSK_U8;
	case 2: return NSK_I8;
	case 3: return NSK_U16;
	case 4: return NSK_I16;
	case 5: return NSK_U32;
	case 6: return NSK_I32;
	case 7: return NSK_U64;
	case 8: return NSK_I64;
	case 10: return NSK_BOOL;
	case 30: return NSK_F32;
	case 31: return NSK_F64;
	case 100: return NSK_HSTR;
	default: return NSK_NONE;
	}
}

static size_t KindBytes(int k)
{
	switch (k)
	{
	case NSK_U8: case NSK_I8: return 1;
	case NSK_U16: case NSK_I16: return 2;
	case NSK_U32: case NSK_I32: case NSK_BOOL: case NSK_F32: return 4;
	default: return 8;
	}
}

static std::string ParamName(uint16_t part, uint16_t id) { return "Parameter" + std::to_string(part) + "." + std::to_string(id); }

static std::string ParamList(uint16_t part) { return "Parameters" + std::to_string(part); }

N_API NResult NTypeSetParameterEx(HNObject hType, HNObject hObject, uint16_t partId, uint32_t parameterId, int32_t typeId, const void *pValue, size_t valueSize)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	int kind = KindOfParamType(typeId);
	if (kind == NSK_NONE) return Err(N_E_NOT_SUPPORTED, "Parameter type " + std::to_string(typeId) + " is not supported");
	uint16_t id = (uint16_t)(parameterId & 0xFFFF);
	if ((parameterId >> 24) != 0) return Err(N_E_INVALID_OPERATION, "Parameter attributes are read-only");
	if (!hObject) return Err(N_E_ARGUMENT_NULL, "hObject is null", "hObject");
	NResult r = Check(hObject, "hObject");
	if (r < 0) return r;
	if (kind != NSK_HSTR && valueSize < KindBytes(kind)) return Err(N_E_ARGUMENT, "The value size does not match the parameter type", "valueSize");
	std::string name = ParamName(partId, id);
	// the type remembers each parameter's type id, so later reads can ask for it
	{
		Guard g(Lock());
		std::string tn = name + ".TypeId";
		if (!NStubHas(t, tn.c_str()))
		{
			NStubSet(t, tn.c_str(), NSK_I32, &typeId, 4);
			NStubListInsert(t, ParamList(partId).c_str(), -1, NSK_U16, &id, 2);
		}
		else if (NStubGetI32(t, tn.c_str()) != typeId)
			return Err(N_E_ARGUMENT, "Parameter " + std::to_string(id) + " has another type", "value");
	}
	// a string parameter arrives as the HNString itself
	return NStubSet(hObject, name.c_str(), kind, kind == NSK_HSTR ? (const void *)&pValue : pValue, valueSize);
}

N_API NResult NTypeGetParameterEx(HNObject hType, HNObject hObject, uint16_t partId, uint32_t parameterId, int32_t typeId, void *pValue, size_t valueSize)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	OUT_ARG(pValue);
	int kind = KindOfParamType(typeId);
	if (kind == NSK_NONE) return Err(N_E_NOT_SUPPORTED, "Parameter type " + std::to_string(typeId) + " is not supported");
	uint32_t code = parameterId >> 24, index = (parameterId >> 16) & 0xFF;
	uint16_t id = (uint16_t)(parameterId & 0xFFFF);
	std::string name = ParamName(partId, id);
	bool known = NStubHas(t, (name + ".TypeId").c_str());
	Prop p;
	switch (code)
	{
	case 0:
	{
		if (!hObject) return Err(N_E_ARGUMENT_NULL, "hObject is null", "hObject");
		if (!known) return Err(N_E_ARGUMENT, "Parameter " + std::to_string(id) + " is not found", "parameterId");
		return NStubGet(hObject, name.c_str(), kind, pValue, valueSize);
	}
	case 1:
	{
		if (!known) return Err(N_E_ARGUMENT, "Parameter " + std::to_string(id) + " is not found", "parameterId");
		int32_t tid = NStubGetI32(t, (name + ".TypeId").c_str());
		p.kind = NSK_I32;
		p.bytes.assign((const char *)&tid, 4);
		break;
	}
	case 2: case 3: case 10: case 12: case 20:
	{
		int32_t f = 0;
		p.kind = NSK_I32;
		p.bytes.assign((const char *)&f, 4);
		break;
	}
	case 4:
		p.kind = NSK_STR;
		p.bytes = name;
		break;
	case 90:
	{
		int32_t n = NStubListCount(t, ParamList(partId).c_str());
		p.kind = NSK_I32;
		p.bytes.assign((const char *)&n, 4);
		break;
	}
	case 91:
	{
		uint16_t pid = 0;
		NResult r = NStubListGet(t, ParamList(partId).c_str(), (int32_t)index, NSK_U16, &pid, 2);
		if (r < 0) return r;
		p.kind = NSK_U16;
		p.bytes.assign((const char *)&pid, 2);
		break;
	}
	default:
		return Err(N_E_ARGUMENT, "Parameter attribute " + std::to_string(code) + " is not available", "parameterId");
	}
	return PropToKind(p, kind, pValue, valueSize);
}

// ---- reflection and ComponentModel over the declared members ----

N_API NResult NMemberInfoGetNameN(HNObject h, HNString *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	return NStubGet(h, "Name", NSK_HSTR, ph, 0);
}

N_API NResult NMethodInfoGetNativeName(HNObject h, HNString *ph) { return NMemberInfoGetNameN(h, ph); }
N_API NResult NDescriptorGetName(HNObject h, HNString *ph) { return NMemberInfoGetNameN(h, ph); }

N_API NResult NDescriptorGetAttributes(HNObject h, uint32_t *pValue)
{
	OBJ_ARG(h);
	OUT_ARG(pValue);
	return NStubGet(h, "Attributes", NSK_U32, pValue, 4);
}

N_API NResult NMemberDescriptorGetComponentType(HNObject h, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	return NStubGet(h, "DeclaringType", NSK_OBJ, ph, 0);
}

#define PARAMS_OF(Prefix) \
	N_API NResult Prefix##GetParameterCount(HNObject h, int32_t *pValue) \
	{ \
		OBJ_ARG(h); \
		OUT_ARG(pValue); \
		*pValue = NStubListCount(h, "Parameters"); \
		return N_OK; \
	} \
	N_API NResult Prefix##GetParameter(HNObject h, int32_t index, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		OUT_ARG(ph); \
		return NStubListGet(h, "Parameters", index, NSK_OBJ, ph, 0); \
	} \
	N_API NResult Prefix##GetParameters(HNObject h, void **par, int32_t *pCount) \
	{ \
		OBJ_ARG(h); \
		NResult r = NStubListGetAll(h, "Parameters", NSK_OBJ, sizeof(void *), par, pCount); \
		return r < 0 ? r : N_OK; \
	} \
	N_API NResult Prefix##GetReturnParameter(HNObject h, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		OUT_ARG(ph); \
		return NStubGet(h, "ReturnParameter", NSK_OBJ, ph, 0); \
	} \
	N_API NResult Prefix##Invoke(HNObject h, HNObject hObject, HNObject *ar, int32_t count, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		HNString n = Str(NStubGetStr(h, "Name") ? NStubGetStr(h, "Name") : ""); \
		NResult r = NObjectInvokeN(hObject, n, ar, count, ph); \
		delete n; \
		return r; \
	} \
	N_API NResult Prefix##InvokeWithPropertyBag(HNObject h, HNObject hObject, HNObject hp, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		HNString n = Str(NStubGetStr(h, "Name") ? NStubGetStr(h, "Name") : ""); \
		NResult r = NObjectInvokeWithPropertyBagN(hObject, n, hp, ph); \
		delete n; \
		return r; \
	} \
	N_API NResult Prefix##InvokeWithStringN(HNObject h, HNObject hObject, HNString hp, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		HNString n = Str(NStubGetStr(h, "Name") ? NStubGetStr(h, "Name") : ""); \
		NResult r = NObjectInvokeWithStringN(hObject, n, hp, ph); \
		delete n; \
		return r; \
	}

PARAMS_OF(NMethodInfo)
PARAMS_OF(NMethodDescriptor)

N_API NResult NEventDescriptorGetEventType(HNObject h, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	return NStubGet(h, "Type", NSK_OBJ, ph, 0);
}

N_API NResult NEventDescriptorAddHandlerN(HNObject h, HNObject hObject, HNObject hCallback)
{
	OBJ_ARG(h);
	HNString n = Str(NStubGetStr(h, "Name") ? NStubGetStr(h, "Name") : "");
	NResult r = NObjectAddHandlerN(hObject, n, hCallback);
	delete n;
	return r;
}

N_API NResult NEventDescriptorRemoveHandlerN(HNObject h, HNObject hObject, HNObject hCallback)
{
	OBJ_ARG(h);
	HNString n = Str(NStubGetStr(h, "Name") ? NStubGetStr(h, "Name") : "");
	NResult r = NObjectRemoveHandlerN(hObject, n, hCallback);
	delete n;
	return r;
}

// property descriptors: one per declared property of the type chain, plus the stored properties of an object
static HNObject Descriptor(const char *typeName, const std::string &name, HNObject propertyType, HNObject componentType, uint32_t attributes)
{
	HNObject d = NewOfType(Type(typeName));
	NStubSet(d, "Name", NSK_STR, name.c_str(), 0);
	if (propertyType) NStubSet(d, "PropertyType", NSK_OBJ, &propertyType, 0);
	if (propertyType) NStubSet(d, "Type", NSK_OBJ, &propertyType, 0);
	NStubSet(d, "DeclaringType", NSK_OBJ, &componentType, 0);
	NStubSet(d, "Attributes", NSK_U32, &attributes, 4);
	return d;
}

static NResult Descriptors(TypeObj *t, HNObject hObject, int kind, void **par, int32_t *pCount)
{
	static const char *typeNames[] = {"NPropertyDescriptor", "NMethodDescriptor", "NEventDescriptor"};
	std::vector<HNObject> v;
	std::vector<std::string> seen;
	{
		Guard g(Lock());
		for (TypeObj *b = t; b; b = b->base)
			for (auto &m : b->members)
				if (m.kind == kind)
				{
					bool dup = false;
					for (auto &s : seen) dup = dup || s == m.name;
					if (dup) continue;
					seen.push_back(m.name);
					v.push_back(Descriptor(typeNames[kind], m.name, m.type, b, m.attributes));
					for (auto &p : m.params) // a method's parameters
					{
						HNObject pd = Descriptor("NParameterDescriptor", p.first, p.second, b, 0);
						NStubListInsert(v.back(), "Parameters", -1, NSK_OBJ, &pd, 0);
						Unref(pd);
					}
				}
		if (kind == 0 && IsObject(hObject) && hObject->store)
			for (auto &n : hObject->store->order)
			{
				auto it = hObject->store->props.find(n);
				if (it == hObject->store->props.end()) continue;
				bool dup = false;
				for (auto &s : seen) dup = dup || s == n;
				if (dup) continue;
				seen.push_back(n);
				HNObject vt = it->second.valueType;
				if (!vt)
				{
					HNObject val = ValueFromProp(it->second);
					ValueObj *vo = val ? As<ValueObj>(val) : nullptr;
					vt = vo ? (HNObject)vo->valueType : nullptr;
					Unref(val);
				}
				v.push_back(Descriptor(typeNames[0], n, vt, t, 0));
			}
	}
	NResult r = OutObjects(v, par, pCount);
	for (HNObject o : v) Unref(o);
	return r < 0 ? r : N_OK;
}

N_API NResult NTypeDescriptorGetPropertiesForType(HNObject hType, void **par, int32_t *pCount)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	return Descriptors(t, nullptr, 0, par, pCount);
}

N_API NResult NTypeDescriptorGetProperties(HNObject h, void **par, int32_t *pCount)
{
	OBJ_ARG(h);
	return Descriptors(AsType(h->type), h, 0, par, pCount);
}

N_API NResult NTypeDescriptorGetMethodsForType(HNObject hType, void **par, int32_t *pCount)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	return Descriptors(t, nullptr, 1, par, pCount);
}

N_API NResult NTypeDescriptorGetMethods(HNObject h, void **par, int32_t *pCount)
{
	OBJ_ARG(h);
	return Descriptors(AsType(h->type), h, 1, par, pCount);
}

N_API NResult NTypeDescriptorGetEventsForType(HNObject hType, void **par, int32_t *pCount)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	return Descriptors(t, nullptr, 2, par, pCount);
}

N_API NResult NTypeDescriptorGetEvents(HNObject h, void **par, int32_t *pCount)
{
	OBJ_ARG(h);
	return Descriptors(AsType(h->type), h, 2, par, pCount);
}

N_API NResult NTypeDescriptorGetDefaultPropertyNameForType(HNObject hType, HNString *ph)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	OUT_ARG(ph);
	*ph = nullptr;
	return N_OK;
}

N_API NResult NTypeDescriptorGetDefaultPropertyName(HNObject h, HNString *ph)
{
	OBJ_ARG(h);
	return NTypeDescriptorGetDefaultPropertyNameForType(h->type, ph);
}

static HNString DescName(HNObject h) { return Str(NStubGetStr(h, "Name") ? NStubGetStr(h, "Name") : ""); }

N_API NResult NPropertyDescriptorGetValueN(HNObject h, HNObject hComponent, HNObject *ph)
{
	OBJ_ARG(h);
	HNString n = DescName(h);
	NResult r = NObjectGetPropertyN(hComponent, n, ph);
	delete n;
	return r;
}

N_API NResult NPropertyDescriptorSetValueN(HNObject h, HNObject hComponent, HNObject hValue)
{
	OBJ_ARG(h);
	if (NStubGetI32(h, "Attributes") & 0x2000000) return Err(N_E_NOT_SUPPORTED, "The property is read-only");
	HNString n = DescName(h);
	NResult r = NObjectSetPropertyN(hComponent, n, hValue);
	delete n;
	return r;
}

N_API NResult NPropertyDescriptorResetValue(HNObject h, HNObject hComponent)
{
	OBJ_ARG(h);
	HNString n = DescName(h);
	NResult r = NObjectResetPropertyN(hComponent, n);
	delete n;
	return r;
}

N_API NResult NPropertyDescriptorCanResetValue(HNObject h, HNObject hComponent, NBool *pValue)
{
	OBJ_ARG(h);
	OUT_ARG(pValue);
	*pValue = NStubHas(hComponent, NStubGetStr(h, "Name"));
	return N_OK;
}

N_API NResult NPropertyDescriptorAddValueChanged(HNObject h, HNObject hComponent, HNCallback cb)
{
	OBJ_ARG(h);
	return NStubEventAdd(hComponent, (std::string("ValueChanged:") + NStubGetStr(h, "Name")).c_str(), cb);
}

N_API NResult NPropertyDescriptorRemoveValueChanged(HNObject h, HNObject hComponent, HNCallback cb)
{
	OBJ_ARG(h);
	return NStubEventRemove(hComponent, (std::string("ValueChanged:") + NStubGetStr(h, "Name")).c_str(), cb);
}

#define DESC_OBJ(fn, name) \
	N_API NResult fn(HNObject h, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		OUT_ARG(ph); \
		return NStubGet(h, name, NSK_OBJ, ph, 0); \
	}
DESC_OBJ(NPropertyDescriptorGetDefaultValue, "DefaultValue")
DESC_OBJ(NPropertyDescriptorGetMinValue, "MinValue")
DESC_OBJ(NPropertyDescriptorGetMaxValue, "MaxValue")
DESC_OBJ(NCustomPropertyDescriptorGetData, "Data")
DESC_OBJ(NCustomMethodDescriptorGetData, "Data")
DESC_OBJ(NCustomEventDescriptorGetData, "Data")
DESC_OBJ(NCustomParameterDescriptorGetData, "Data")

N_API NResult NPropertyDescriptorGetStdValueCount(HNObject h, int32_t *pValue)
{
	OBJ_ARG(h);
	OUT_ARG(pValue);
	*pValue = NStubListCount(h, "StdValueNames");
	return N_OK;
}

namespace { struct NameValuePair_ { HNString hKey; HNObject hValue; }; }

N_API NResult NPropertyDescriptorGetStdValue(HNObject h, int32_t index, NameValuePair_ *p)
{
	OBJ_ARG(h);
	OUT_ARG(p);
	NResult r = NStubListGet(h, "StdValueNames", index, NSK_HSTR, &p->hKey, 0);
	if (r < 0) return r;
	return NStubListGet(h, "StdValues", index, NSK_OBJ, &p->hValue, 0);
}

N_API NResult NPropertyDescriptorGetStdValues(HNObject h, void **par, int32_t *pCount)
{
	OBJ_ARG(h);
	OUT_ARG(par);
	OUT_ARG(pCount);
	int32_t n = NStubListCount(h, "StdValueNames");
	NameValuePair_ *ar = (NameValuePair_ *)NCAlloc(sizeof(NameValuePair_) * (size_t)n);
	for (int32_t i = 0; i < n; i++) NPropertyDescriptorGetStdValue(h, i, &ar[i]);
	*par = ar;
	*pCount = n;
	return N_OK;
}

N_API NResult NCustomParameterDescriptorCreate(HNString hName, HNObject hParameterType, uint32_t attributes, HNString hFormat, HNObject hDefaultValue,
	HNObject hMinValue, HNObject hMaxValue, const NameValuePair_ *arStdValues, int32_t stdValueCount, HNObject hData, HNObject *ph)
{
	OUT_ARG(ph);
	if (!hName) return Err(N_E_ARGUMENT_NULL, "name is null", "name");
	if (!AsType(hParameterType)) return Err(N_E_ARGUMENT_NULL, "parameterType is null", "parameterType");
	HNObject d = NewOfType(Type("NCustomParameterDescriptor"));
	NStubSet(d, "Name", NSK_HSTR, &hName, 0);
	NStubSet(d, "ParameterType", NSK_OBJ, &hParameterType, 0);
	NStubSet(d, "Attributes", NSK_U32, &attributes, 4);
	NStubSet(d, "Format", NSK_HSTR, &hFormat, 0);
	NStubSet(d, "DefaultValue", NSK_OBJ, &hDefaultValue, 0);
	NStubSet(d, "MinValue", NSK_OBJ, &hMinValue, 0);
	NStubSet(d, "MaxValue", NSK_OBJ, &hMaxValue, 0);
	NStubSet(d, "Data", NSK_OBJ, &hData, 0);
	for (int32_t i = 0; arStdValues && i < stdValueCount; i++)
	{
		NStubListInsert(d, "StdValueNames", -1, NSK_HSTR, &arStdValues[i].hKey, 0);
		NStubListInsert(d, "StdValues", -1, NSK_OBJ, &arStdValues[i].hValue, 0);
	}
	*ph = d;
	return N_OK;
}

// members of an object part info (a part type declares them like any type)
#define PART_MEMBERS(Kind, kindName) \
	N_API NResult NObjectPartInfoGetDeclared##Kind##Count(HNObject h, int32_t *pValue) \
	{ \
		OBJ_ARG(h); \
		OUT_ARG(pValue); \
		*pValue = NStubListCount(h, kindName); \
		return N_OK; \
	} \
	N_API NResult NObjectPartInfoGetDeclared##Kind(HNObject h, int32_t index, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		OUT_ARG(ph); \
		return NStubListGet(h, kindName, index, NSK_OBJ, ph, 0); \
	} \
	N_API NResult NObjectPartInfoGetDeclared##Kind##WithNameN(HNObject h, HNString hName, HNObject *ph) \
	{ \
		OBJ_ARG(h); \
		OUT_ARG(ph); \
		*ph = nullptr; \
		std::string n = StrOf(hName); \
		for (int32_t i = 0; i < NStubListCount(h, kindName); i++) \
		{ \
			HNObject o = nullptr; \
			NStubListGet(h, kindName, i, NSK_OBJ, &o, 0); \
			const char *s = NStubGetStr(o, "Name"); \
			if (s && n == s) \
			{ \
				*ph = o; \
				return N_OK; \
			} \
			Unref(o); \
		} \
		return N_OK; \
	}

PART_MEMBERS(Property, "Properties")
PART_MEMBERS(Method, "Methods")
PART_MEMBERS(Event, "Events")
PART_MEMBERS(Constant, "Constants")

#define PART_ALL(Name, kindName) \
	N_API NResult NObjectPartInfoGetDeclared##Name(HNObject h, void **par, int32_t *pCount) \
	{ \
		OBJ_ARG(h); \
		NResult r = NStubListGetAll(h, kindName, NSK_OBJ, sizeof(void *), par, pCount); \
		return r < 0 ? r : N_OK; \
	}
PART_ALL(Properties, "Properties")
PART_ALL(Methods, "Methods")
PART_ALL(Events, "Events")
PART_ALL(Constants, "Constants")

N_API NResult NObjectPartInfoGetDeclaredMethodsWithNameN(HNObject h, HNString hName, void **par, int32_t *pCount)
{
	OBJ_ARG(h);
	OUT_ARG(par);
	OUT_ARG(pCount);
	std::vector<HNObject> v;
	std::string n = StrOf(hName);
	for (int32_t i = 0; i < NStubListCount(h, "Methods"); i++)
	{
		HNObject o = nullptr;
		NStubListGet(h, "Methods", i, NSK_OBJ, &o, 0);
		const char *s = NStubGetStr(o, "Name");
		if (s && n == s) v.push_back(o);
		Unref(o);
	}
	NResult r = OutObjects(v, par, pCount);
	return r < 0 ? r : N_OK;
}
