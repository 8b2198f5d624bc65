// Stand-in for the product's NCore library, written from the managed callers in Neurotec/src:
// immortal types with names, bases, type codes and reflection members (NType*), the NObject
// exports (type, equality, strings, clone, late-bound properties, invoke, handlers) and the one
// private save format of every object's stored state.
#include "Internal.h"

#include <cstdio>
#include <functional>

using namespace ncore;

// ---- the type registry ----

TypeObj::TypeObj(const std::string &n, TypeObj *b)
	: NStubObject_(nullptr), name(n), base(b), typeCode(-1), tflags(0), size(0), module(nullptr)
{
	immortal = true;
}

struct TDef
{
	const char *name, *base;
	int code;
	uint32_t flags;
	size_t size;
};

static const TDef CoreTypes[] = {
	{"NObject", nullptr, TC_Object, NSTF_OBJECT, 8},
	{"NType", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NModule", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NValue", "NObject", TC_Value, NSTF_OBJECT, 8},
	{"NArray", "NValue", TC_Array, NSTF_OBJECT, 8},
	{"NPropertyBag", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NExpandableObject", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NError", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NBuffer", "NObject", TC_Buffer, NSTF_OBJECT, 8},
	{"NStream", "NObject", TC_Object, NSTF_OBJECT | NSTF_ABSTRACT, 8},
	{"NMemoryStream", "NStream", TC_Object, NSTF_OBJECT, 8},
	{"NFileStream", "NStream", TC_Object, NSTF_OBJECT, 8},
	{"NBufferedStream", "NStream", TC_Object, NSTF_OBJECT, 8},
	{"NCustomStream", "NStream", TC_Object, NSTF_OBJECT, 8},
	{"NAsyncOperation", "NObject", TC_AsyncOperation, NSTF_OBJECT, 8},
	{"NObjectPart", "NObject", TC_ObjectPart, NSTF_OBJECT | NSTF_ABSTRACT, 8},
	{"NCollection", "NObjectPart", TC_Collection, NSTF_OBJECT, 8},
	{"NDictionary", "NObjectPart", TC_Dictionary, NSTF_OBJECT, 8},
	{"NArrayCollection", "NObjectPart", TC_ArrayCollection, NSTF_OBJECT, 8},
	{"NMemberInfo", "NObject", TC_Object, NSTF_OBJECT | NSTF_ABSTRACT, 8},
	{"NPropertyInfo", "NMemberInfo", TC_Object, NSTF_OBJECT, 8},
	{"NMethodInfo", "NMemberInfo", TC_Object, NSTF_OBJECT, 8},
	{"NEventInfo", "NMemberInfo", TC_Object, NSTF_OBJECT, 8},
	{"NConstantInfo", "NMemberInfo", TC_Object, NSTF_OBJECT, 8},
	{"NEnumConstantInfo", "NMemberInfo", TC_Object, NSTF_OBJECT, 8},
	{"NParameterInfo", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NObjectPartInfo", "NMemberInfo", TC_Object, NSTF_OBJECT, 8},
	{"NCollectionInfo", "NObjectPartInfo", TC_Object, NSTF_OBJECT, 8},
	{"NDictionaryInfo", "NObjectPartInfo", TC_Object, NSTF_OBJECT, 8},
	{"NArrayCollectionInfo", "NObjectPartInfo", TC_Object, NSTF_OBJECT, 8},
	{"NDescriptor", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NMemberDescriptor", "NDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NPropertyDescriptor", "NMemberDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NMethodDescriptor", "NMemberDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NEventDescriptor", "NMemberDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NParameterDescriptor", "NDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NCustomPropertyDescriptor", "NPropertyDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NCustomMethodDescriptor", "NMethodDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NCustomEventDescriptor", "NEventDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NCustomParameterDescriptor", "NParameterDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NPluginPropertyDescriptor", "NPropertyDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NPluginMethodDescriptor", "NMethodDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NPluginEventDescriptor", "NEventDescriptor", TC_Object, NSTF_OBJECT, 8},
	{"NTypeDescriptor", "NObject", TC_Object, NSTF_STATIC, 0},
	{"NPluginManager", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NPlugin", "NObject", TC_Object, NSTF_OBJECT, 8},
	{"NPluginModule", "NModule", TC_Object, NSTF_OBJECT, 8},
	{"NUInt8", "NObject", TC_Byte, 0, 1},
	{"NInt8", "NObject", TC_SByte, 0, 1},
	{"NUInt16", "NObject", TC_UInt16, 0, 2},
	{"NInt16", "NObject", TC_Int16, 0, 2},
	{"NUInt32", "NObject", TC_UInt32, 0, 4},
	{"NInt32", "NObject", TC_Int32, 0, 4},
	{"NUInt64", "NObject", TC_UInt64, 0, 8},
	{"NInt64", "NObject", TC_Int64, 0, 8},
	{"NSingle", "NObject", TC_Single, 0, 4},
	{"NDouble", "NObject", TC_Double, 0, 8},
	{"NBoolean", "NObject", TC_Boolean, 0, 4},
	{"NSizeType", "NObject", TC_SizeType, 0, 8},
	{"NSSizeType", "NObject", TC_SSizeType, 0, 8},
	{"NPointer", "NObject", TC_Pointer, 0, 8},
	{"NResult", "NObject", TC_Result, 0, 4},
	{"NAChar", "NObject", TC_AChar, 0, 1},
	{"NWChar", "NObject", TC_WChar, 0, 2},
	{"NString", "NObject", TC_String, 0, 8},
	{"NCallback", "NObject", TC_Callback, NSTF_CALLBACK, 8},
	{"NTimeSpan", "NObject", TC_TimeSpan, 0, 8},
	{"NDateTime", "NObject", TC_DateTime, 0, 8},
	{"NGuid", "NObject", TC_Guid, 0, 16},
	{"NURational", "NObject", TC_URational, 0, 8},
	{"NRational", "NObject", TC_Rational, 0, 8},
	{"NComplex", "NObject", TC_Complex, 0, 16},
	{"NVersion", "NObject", TC_Other, NSTF_STRUCT, 2},
	{"NVersionRange", "NObject", TC_Other, NSTF_STRUCT, 4},
	{"NIndexPair", "NObject", TC_Other, NSTF_STRUCT, 8},
	{"NRange", "NObject", TC_Other, NSTF_STRUCT, 8},
	{"NNameStringPair", "NObject", TC_Other, NSTF_STRUCT | NSTF_DISPOSABLE, 16},
	{"NKeyValuePair", "NObject", TC_Other, NSTF_STRUCT | NSTF_DISPOSABLE, 16},
	{"NNameValuePair", "NObject", TC_Other, NSTF_STRUCT | NSTF_DISPOSABLE, 16},
	{"NTypeCode", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NMemoryType", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NAttributes", "NObject", TC_Int32, NSTF_ENUM | NSTF_FLAGS, 4},
	{"NOSFamily", "NObject", TC_Int32, NSTF_ENUM | NSTF_FLAGS, 4},
	{"NByteOrder", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NSeekOrigin", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NFileMode", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NFileAccess", "NObject", TC_Int32, NSTF_ENUM | NSTF_FLAGS, 4},
	{"NFileShare", "NObject", TC_Int32, NSTF_ENUM | NSTF_FLAGS, 4},
	{"NCollectionChangedAction", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NAsyncStatus", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NPluginState", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NModuleOptions", "NObject", TC_Int32, NSTF_ENUM | NSTF_FLAGS, 4},
	{"NEncoding", "NObject", TC_Int32, NSTF_ENUM, 4},
	{"NTypes", "NObject", TC_Object, NSTF_STATIC, 0},
	{"NIOTypes", "NObject", TC_Object, NSTF_STATIC, 0},
	{"NFile", "NObject", TC_Object, NSTF_STATIC, 0},
	{"NEncodingEx", "NObject", TC_Object, NSTF_STATIC, 0},
	{"NObjectCallback", "NObject", TC_Callback, NSTF_CALLBACK, 8},
	{"NObjectPropertyChangedCallback", "NObject", TC_Callback, NSTF_CALLBACK, 8},
	{"NCollectionCollectionChangedCallback", "NObject", TC_Callback, NSTF_CALLBACK, 8},
	{"NDictionaryCollectionChangedCallback", "NObject", TC_Callback, NSTF_CALLBACK, 8},
	{"NAsyncOperationCompletedCallback", "NObject", TC_Callback, NSTF_CALLBACK, 8},
};

static std::map<std::string, TypeObj *> &Registry()
{
	static std::map<std::string, TypeObj *> r;
	return r;
}

static TypeObj *DefineRaw(const std::string &name, TypeObj *base)
{
	auto &r = Registry();
	auto it = r.find(name);
	if (it != r.end()) return it->second;
	TypeObj *t = new TypeObj(name, base);
	r[name] = t;
	TypeObj *tt = r.count("NType") ? r["NType"] : nullptr;
	t->type = tt ? tt : t;
	return t;
}

static void InitCore()
{
	static bool done = false;
	if (done) return;
	done = true;
	for (const TDef &d : CoreTypes)
	{
		TypeObj *t = DefineRaw(d.name, d.base ? DefineRaw(d.base, nullptr) : nullptr);
		t->base = d.base ? DefineRaw(d.base, nullptr) : nullptr;
		t->typeCode = d.code;
		t->tflags = d.flags;
		t->size = d.size;
	}
	TypeObj *nt = Registry()["NType"];
	for (auto &p : Registry()) p.second->type = nt;
	// constants of the System.IO enums these types stand for (the generator finds the N* enums itself)
	static const struct { const char *type, *name; int64_t value; } constants[] = {
		{"NSeekOrigin", "Begin", 0}, {"NSeekOrigin", "Current", 1}, {"NSeekOrigin", "End", 2},
		{"NFileMode", "CreateNew", 1}, {"NFileMode", "Create", 2}, {"NFileMode", "Open", 3}, {"NFileMode", "OpenOrCreate", 4},
		{"NFileMode", "Truncate", 5}, {"NFileMode", "Append", 6},
		{"NFileAccess", "Read", 1}, {"NFileAccess", "Write", 2}, {"NFileAccess", "ReadWrite", 3},
		{"NFileShare", "None", 0}, {"NFileShare", "Read", 1}, {"NFileShare", "Write", 2}, {"NFileShare", "ReadWrite", 3},
		{"NFileShare", "Delete", 4}, {"NFileShare", "Inheritable", 16},
	};
	for (auto &c : constants)
		Registry()[c.type]->members.push_back(TypeObj::Member{3, c.name, Registry()[c.type], 0, c.value, nullptr, {}});
	// what NObjectInvokeN (InvokeBuiltin) and NObjectAddHandlerN (FirePropertyChanged) answer on every object
	TypeObj *o = Registry()["NObject"], *str = Registry()["NString"];
	NStubTypeAddMethod(o, "Reset", nullptr);
	NStubTypeAddMethod(o, "Clone", o);
	NStubTypeAddMethod(o, "ToString", str);
	NStubTypeAddMethod(o, "GetProperty", Registry()["NValue"]);
	NStubTypeAddMethod(o, "SetProperty", nullptr);
	NStubTypeAddMethod(o, "ResetProperty", nullptr);
	for (const char *m : {"GetProperty", "SetProperty", "ResetProperty"}) NStubTypeAddMethodParameter(o, m, "name", str);
	NStubTypeAddMethodParameter(o, "SetProperty", "value", Registry()["NValue"]);
	NStubTypeAddEvent(o, "PropertyChanged", Registry()["NObjectPropertyChangedCallback"]);
}

TypeObj *ncore::TypeB(const char *name, const char *baseName)
{
	Guard g(Lock());
	InitCore();
	auto &r = Registry();
	auto it = r.find(name);
	TypeObj *base = baseName && *baseName ? TypeB(baseName, nullptr) : nullptr;
	if (it != r.end())
	{
		TypeObj *t = it->second;
		// a type first met as someone's base refines its base when it is defined itself
		if (base && base != t && t->base == r["NObject"] && !TypeIs(base, t)) t->base = base;
		return t;
	}
	TypeObj *t = DefineRaw(name, base ? base : r["NObject"]);
	t->tflags = NSTF_OBJECT;
	return t;
}

TypeObj *ncore::Type(const char *name) { return TypeB(name, nullptr); }

TypeObj *ncore::AsType(HNObject h) { return IsObject(h) ? dynamic_cast<TypeObj *>(h) : nullptr; }

bool ncore::TypeIs(TypeObj *t, TypeObj *b)
{
	for (; t; t = t->base)
		if (t == b) return true;
	return false;
}

static int32_t CodeOf(TypeObj *t)
{
	for (; t; t = t->base)
		if (t->typeCode >= 0) return t->typeCode;
	return TC_Object;
}

TypeObj *ncore::TypeFor(int32_t code)
{
	static const char *names[] = {nullptr, nullptr, "NUInt8", "NInt8", "NUInt16", "NInt16", "NUInt32", "NInt32", "NUInt64", "NInt64",
		"NSingle", "NDouble", "NBoolean", "NSizeType", "NSSizeType", "NPointer", "NResult", "NAChar", "NWChar", "NString",
		"NObject", "NValue", "NArray", "NTimeSpan", "NDateTime", "NURational", "NRational", "NComplex", "NGuid", "NBuffer", "NCallback"};
	if (code < 0 || code >= (int32_t)(sizeof(names) / sizeof(names[0])) || !names[code]) return nullptr;
	return Type(names[code]);
}

size_t ncore::TypeValueSize(TypeObj *t) { return t ? t->size : 0; }

static bool IsPrimitiveCode(int c) { return c >= TC_Byte && c <= TC_WChar; }
static bool IsObjectType(TypeObj *t) { return t && (t->tflags & NSTF_OBJECT) && !(t->tflags & (NSTF_ENUM | NSTF_STRUCT | NSTF_CALLBACK)) && !IsPrimitiveCode(t->typeCode) && t->typeCode != TC_String; }
static bool IsCallbackType(TypeObj *t) { return t && ((t->tflags & NSTF_CALLBACK) || t->typeCode == TC_Callback); }
static bool IsEnumType(TypeObj *t) { return t && (t->tflags & NSTF_ENUM); }

N_API HNObject NStubTypeDefine(const char *name, const char *baseName) { return TypeB(name, baseName ? baseName : "NObject"); }

N_API HNObject NStubTypeFind(const char *name)
{
	Guard g(Lock());
	InitCore();
	auto it = Registry().find(name);
	return it == Registry().end() ? nullptr : it->second;
}

N_API void NStubTypeSetInfo(HNObject type, int32_t typeCode, uint32_t flags, size_t size)
{
	TypeObj *t = AsType(type);
	if (!t) return;
	t->typeCode = typeCode;
	t->tflags = flags;
	t->size = size;
}

N_API const char *NStubTypeName(HNObject type)
{
	TypeObj *t = AsType(type);
	return t ? t->name.c_str() : nullptr;
}

N_API HNObject NStubTypeBase(HNObject type)
{
	TypeObj *t = AsType(type);
	return t ? t->base : nullptr;
}

N_API NBool NStubTypeIs(HNObject type, HNObject baseType) { return TypeIs(AsType(type), AsType(baseType)); }

static void AddMember(HNObject type, int kind, const char *name, HNObject mtype, uint32_t attributes, int64_t value, const char *event = "")
{
	TypeObj *t = AsType(type);
	if (!t || !name) return;
	Guard g(Lock());
	for (auto &m : t->members)
		if (m.kind == kind && m.name == name) return;
	t->members.push_back(TypeObj::Member{kind, name, mtype, attributes, value, nullptr, {}, event});
}

N_API void NStubTypeAddEnumConstant(HNObject enumType, const char *name, int64_t value) { AddMember(enumType, 3, name, enumType, 0, value); }
N_API void NStubTypeAddProperty(HNObject type, const char *name, HNObject propertyType, uint32_t attributes) { AddMember(type, 0, name, propertyType, attributes, 0); }
N_API void NStubTypeAddMethod(HNObject type, const char *name, HNObject returnType) { AddMember(type, 1, name, returnType, 0, 0); }
N_API void NStubTypeAddEvent(HNObject type, const char *name, HNObject callbackType) { AddMember(type, 2, name, callbackType, 0, 0); }
N_API void NStubTypeAddPart(HNObject type, const char *name, HNObject partType, const char *event, NBool objects)
{
	AddMember(type, 5, name, partType, 0, 0, event && objects ? event : "");
}

N_API void NStubTypeAddMethodParameter(HNObject type, const char *method, const char *name, HNObject parameterType)
{
	TypeObj *t = AsType(type);
	if (!t || !method || !name) return;
	Guard g(Lock());
	for (auto &m : t->members)
		if (m.kind == 1 && m.name == method) m.params.emplace_back(name, parameterType);
}

N_API NResult NStubTypeOf(const char *name, const char *baseName, HNObject *phType)
{
	if (!phType) return Err(N_E_ARGUMENT_NULL, "phValue is null", "phValue");
	*phType = TypeB(name, baseName ? baseName : "NObject");
	return N_OK;
}

// the TypeOf exports of the types NCore itself knows
#define TYPEOF(X) \
	N_API NResult X##TypeOf(HNObject *ph) \
	{ \
		if (!ph) return Err(N_E_ARGUMENT_NULL, "phValue is null", "phValue"); \
		*ph = Type(#X); \
		return N_OK; \
	}
TYPEOF(NObject) TYPEOF(NType) TYPEOF(NModule) TYPEOF(NValue) TYPEOF(NArray) TYPEOF(NPropertyBag) TYPEOF(NExpandableObject)
TYPEOF(NError) TYPEOF(NBuffer) TYPEOF(NStream) TYPEOF(NMemoryStream) TYPEOF(NFileStream) TYPEOF(NBufferedStream)
TYPEOF(NCustomStream) TYPEOF(NAsyncOperation) TYPEOF(NObjectPart) TYPEOF(NCollection) TYPEOF(NDictionary) TYPEOF(NArrayCollection)
TYPEOF(NMemberInfo) TYPEOF(NPropertyInfo) TYPEOF(NMethodInfo) TYPEOF(NEventInfo) TYPEOF(NConstantInfo) TYPEOF(NEnumConstantInfo)
TYPEOF(NParameterInfo) TYPEOF(NObjectPartInfo) TYPEOF(NCollectionInfo) TYPEOF(NDictionaryInfo) TYPEOF(NArrayCollectionInfo)
TYPEOF(NDescriptor) TYPEOF(NMemberDescriptor) TYPEOF(NPropertyDescriptor) TYPEOF(NMethodDescriptor) TYPEOF(NEventDescriptor)
TYPEOF(NParameterDescriptor) TYPEOF(NCustomPropertyDescriptor) TYPEOF(NCustomMethodDescriptor) TYPEOF(NCustomEventDescriptor)
TYPEOF(NCustomParameterDescriptor) TYPEOF(NPluginPropertyDescriptor) TYPEOF(NPluginMethodDescriptor) TYPEOF(NPluginEventDescriptor)
TYPEOF(NTypeDescriptor) TYPEOF(NPluginManager) TYPEOF(NPlugin) TYPEOF(NPluginModule)
TYPEOF(NUInt8) TYPEOF(NInt8) TYPEOF(NUInt16) TYPEOF(NInt16) TYPEOF(NUInt32) TYPEOF(NInt32) TYPEOF(NUInt64) TYPEOF(NInt64)
TYPEOF(NSingle) TYPEOF(NDouble) TYPEOF(NBoolean) TYPEOF(NSizeType) TYPEOF(NSSizeType) TYPEOF(NPointer) TYPEOF(NResult)
TYPEOF(NAChar) TYPEOF(NWChar) TYPEOF(NString) TYPEOF(NCallback) TYPEOF(NTimeSpan) TYPEOF(NDateTime) TYPEOF(NGuid)
TYPEOF(NURational) TYPEOF(NRational) TYPEOF(NComplex) TYPEOF(NVersion) TYPEOF(NVersionRange) TYPEOF(NIndexPair) TYPEOF(NRange)
TYPEOF(NNameStringPair) TYPEOF(NKeyValuePair) TYPEOF(NNameValuePair)
// the enums' TypeOf exports come from the generated code, which also declares their constants
TYPEOF(NTypes) TYPEOF(NIOTypes) TYPEOF(NFile) TYPEOF(NEncodingEx) TYPEOF(NObjectCallback) TYPEOF(NObjectPropertyChangedCallback)
TYPEOF(NCollectionCollectionChangedCallback) TYPEOF(NDictionaryCollectionChangedCallback) TYPEOF(NAsyncOperationCompletedCallback)

// ---- object factory ----


NStubObject_ *NewOfType(TypeObj *t)
{
	if (TypeIs(t, Type("NBuffer"))) return new BufferObj(t);
	if (TypeIs(t, Type("NValue"))) return new ValueObj(t, Type("NObject"));
	if (TypeIs(t, Type("NError"))) return new ErrorObj(t);
	if (TypeIs(t, Type("NStream")))
	{
		NStubObject_ *s = NewStreamOfType(t);
		if (s) return s;
	}
	if (TypeIs(t, Type("NObjectPart")))
	{
		NStubObject_ *s = NewPartOfType(t);
		if (s) return s;
	}
	return new NStubObject_(t);
}

// ---- NType exports ----

#define TYPE_ARG(h) \
	TypeObj *t = AsType(h); \
	if (!t) return h ? Err(N_E_ARGUMENT, "hType is not a type", "hType") : Err(N_E_ARGUMENT_NULL, "hType is null", "hType")
#define OUT_ARG(p) \
	if (!p) return Err(N_E_ARGUMENT_NULL, #p " is null", #p)

N_API NResult NTypeGetTypeWithNameN(HNString hName, NBool mustExist, HNObject *ph)
{
	OUT_ARG(ph);
	std::string name = StrOf(hName);
	*ph = NStubTypeFind(name.c_str());
	if (!*ph && mustExist) return Err(N_E_ARGUMENT, "Type '" + name + "' is not found", "name");
	return N_OK;
}

N_API NResult NTypeCreateInstance(HNObject hType, int32_t, HNObject *ph)
{
	TYPE_ARG(hType);
	OUT_ARG(ph);
	if (!IsObjectType(t) || (t->tflags & (NSTF_ABSTRACT | NSTF_STATIC)) || t->name == "NType")
		return Err(N_E_INVALID_OPERATION, "Can not create an instance of type " + t->name);
	// the instance comes back boxed in an NValue (NType.CreateInstance reads it through NValue.ToObject)
	HNObject o = NewOfType(t);
	if (As<ValueObj>(o))
	{
		*ph = o;
		return N_OK;
	}
	ValueObj *v = NewValue(t, nullptr, 0, 0);
	v->obj = o;
	*ph = v;
	return N_OK;
}

N_API NResult NTypeCreateInstanceWithNameN(HNString hName, int32_t attributes, HNObject *ph)
{
	HNObject t;
	NResult r = NTypeGetTypeWithNameN(hName, 1, &t);
	if (r < 0) return r;
	return NTypeCreateInstance(t, attributes, ph);
}

N_API NResult NTypeIsSubclassOf(HNObject hType, HNObject hOther, NBool *pValue)
{
	TYPE_ARG(hType);
	OUT_ARG(pValue);
	*pValue = t != AsType(hOther) && TypeIs(t, AsType(hOther));
	return N_OK;
}

N_API NResult NTypeIsAssignableFrom(HNObject hType, HNObject hOther, NBool *pValue)
{
	TYPE_ARG(hType);
	OUT_ARG(pValue);
	*pValue = TypeIs(AsType(hOther), t);
	return N_OK;
}

N_API NResult NTypeIsInstanceOfType(HNObject hType, HNObject hObject, NBool *pValue)
{
	TYPE_ARG(hType);
	OUT_ARG(pValue);
	*pValue = IsObject(hObject) && TypeIs(AsType(hObject->type), t);
	return N_OK;
}

N_API NResult NObjectReset(HNObject h);
N_API NResult NTypeReset(HNObject hType, HNObject hObject)
{
	TYPE_ARG(hType);
	return NObjectReset(hObject);
}

N_API HNObject NStubModuleDefine(const char *name, const char *title, const char *version);
N_API NResult NTypeGetModule(HNObject hType, HNObject *ph)
{
	TYPE_ARG(hType);
	OUT_ARG(ph);
	*ph = t->module ? t->module : NStubModuleDefine("NCore", "NCore stand-in", "1.0.0.0");
	return N_OK;
}

N_API NResult NTypeGetNameN(HNObject hType, HNString *ph)
{
	TYPE_ARG(hType);
	return OutStr(t->name, ph);
}

N_API NResult NTypeGetBaseType(HNObject hType, HNObject *ph)
{
	TYPE_ARG(hType);
	OUT_ARG(ph);
	*ph = t->base;
	return N_OK;
}

N_API NResult NTypeGetRootType(HNObject hType, HNObject *ph)
{
	TYPE_ARG(hType);
	OUT_ARG(ph);
	while (t->base && t->base->name != "NObject") t = t->base;
	*ph = t;
	return N_OK;
}

N_API NResult NTypeGetTypeCode(HNObject hType, int32_t *pValue)
{
	TYPE_ARG(hType);
	OUT_ARG(pValue);
	*pValue = CodeOf(t);
	return N_OK;
}

N_API NResult NTypeGetRootTypeCode(HNObject hType, int32_t *pValue)
{
	HNObject root;
	NResult r = NTypeGetRootType(hType, &root);
	if (r < 0) return r;
	return NTypeGetTypeCode(root, pValue);
}

N_API NResult NTypeGetValueSize(HNObject hType, size_t *pValue)
{
	TYPE_ARG(hType);
	OUT_ARG(pValue);
	*pValue = t->size;
	return N_OK;
}

#define TYPE_FLAG(fn, expr) \
	N_API NResult fn(HNObject hType, NBool *pValue) \
	{ \
		TYPE_ARG(hType); \
		OUT_ARG(pValue); \
		int c = CodeOf(t); \
		(void)c; \
		*pValue = (expr) ? 1 : 0; \
		return N_OK; \
	}

TYPE_FLAG(NTypeIsBasic, IsPrimitiveCode(c) || c == TC_String)
TYPE_FLAG(NTypeIsPrimitive, IsPrimitiveCode(c) && !IsEnumType(t))
TYPE_FLAG(NTypeIsEnum, IsEnumType(t))
TYPE_FLAG(NTypeIsFlagsEnum, IsEnumType(t) && (t->tflags & NSTF_FLAGS))
TYPE_FLAG(NTypeIsStruct, (t->tflags & NSTF_STRUCT) || (c >= TC_TimeSpan && c <= TC_Guid))
TYPE_FLAG(NTypeIsCallback, IsCallbackType(t))
TYPE_FLAG(NTypeIsHandle, IsObjectType(t) || IsCallbackType(t) || c == TC_String)
TYPE_FLAG(NTypeIsObject, IsObjectType(t))
TYPE_FLAG(NTypeIsDisposable, t->tflags & NSTF_DISPOSABLE)
TYPE_FLAG(NTypeIsPublic, true)
TYPE_FLAG(NTypeIsStatic, t->tflags & NSTF_STATIC)
TYPE_FLAG(NTypeIsSealed, !IsObjectType(t))
TYPE_FLAG(NTypeIsAbstract, t->tflags & NSTF_ABSTRACT)
TYPE_FLAG(NTypeIsDeprecated, false)
TYPE_FLAG(NTypeIsEquatable, true)
TYPE_FLAG(NTypeIsComparable, !IsObjectType(t) || TypeIs(t, Type("NValue")))
TYPE_FLAG(NTypeIsParsable, !IsObjectType(t) && !IsCallbackType(t))
TYPE_FLAG(NTypeIsSignNeutral, c == TC_Byte || c == TC_UInt16 || c == TC_UInt32 || c == TC_UInt64 || c == TC_SizeType)
TYPE_FLAG(NTypeIsCloneable, IsObjectType(t))
TYPE_FLAG(NTypeIsSerializable, IsObjectType(t))
TYPE_FLAG(NTypeIsMemorySerializable, IsObjectType(t))
TYPE_FLAG(NTypeHasOwnerType, false)
TYPE_FLAG(NTypeSupportsParameters, IsObjectType(t))

N_API NResult NTypeGetAttributes(HNObject hType, uint32_t *pValue)
{
	TYPE_ARG(hType);
	OUT_ARG(pValue);
	uint32_t a = 0x4000; // Public
	if (t->tflags & NSTF_ABSTRACT) a |= 0x1000;
	if (t->tflags & NSTF_STATIC) a |= 0x2000;
	if (!IsObjectType(t)) a |= 0x8000;
	*pValue = a;
	return N_OK;
}

N_API NResult NTypeGetUseInsteadType(HNObject hType, HNObject *ph)
{
	TYPE_ARG(hType);
	OUT_ARG(ph);
	*ph = nullptr;
	return N_OK;
}

N_API NResult NTypeGetOwnerType(HNObject hType, HNObject *ph) { return NTypeGetUseInsteadType(hType, ph); }
N_API NResult NTypeGetEnumAlternative(HNObject hType, HNObject *ph) { return NTypeGetUseInsteadType(hType, ph); }

N_API NResult NTypeIdentifierToStringN(HNString hValue, HNString, HNString *ph) { return OutStr(StrOf(hValue), ph); }

// reflection members: each is an immortal info object carrying its facts as stored properties
static std::string MemberTypeName(const TypeObj::Member &m)
{
	static const char *n[] = {"NPropertyInfo", "NMethodInfo", "NEventInfo", "NEnumConstantInfo", "NConstantInfo", "NObjectPartInfo"};
	return m.kind == 5 && m.type ? AsType(m.type)->name + "Info" : n[m.kind]; // NCollectionInfo, NDictionaryInfo...
}

// an immortal NParameterInfo of a method (name empty for the return parameter)
static HNObject ParameterInfo(const std::string &name, HNObject type)
{
	HNObject p = NewOfType(Type("NParameterInfo"));
	p->immortal = true;
	NStubSet(p, "Name", NSK_STR, name.c_str(), 0);
	NStubSet(p, "ParameterType", NSK_OBJ, &type, 0);
	return p;
}

static HNObject MemberInfo(TypeObj *t, TypeObj::Member &m)
{
	if (m.info) return m.info;
	HNObject o = NewOfType(Type(MemberTypeName(m).c_str()));
	o->immortal = true;
	NStubSet(o, "Name", NSK_STR, m.name.c_str(), 0);
	NStubSet(o, "DeclaringType", NSK_OBJ, &t, 0);
	NStubSet(o, "Attributes", NSK_U32, &m.attributes, 0);
	if (m.type)
	{
		NStubSet(o, m.kind == 0 ? "PropertyType" : "Type", NSK_OBJ, &m.type, 0);
		if (m.kind == 0) NStubSet(o, "Type", NSK_OBJ, &m.type, 0);
		if (m.kind == 5) NStubSet(o, "PartType", NSK_OBJ, &m.type, 0);
	}
	if (m.kind == 1)
	{
		for (auto &p : m.params)
		{
			HNObject pi = ParameterInfo(p.first, p.second);
			NStubListInsert(o, "Parameters", -1, NSK_OBJ, &pi, 0);
		}
		HNObject ret = m.type ? ParameterInfo("", m.type) : nullptr;
		if (ret) NStubSet(o, "ReturnParameter", NSK_OBJ, &ret, 0);
	}
	if (m.kind == 3 || m.kind == 4)
	{
		HNObject v = NewValue(m.type && IsEnumType(AsType(m.type)) ? AsType(m.type) : Type("NInt64"), &m.value, IsEnumType(AsType(m.type)) ? 4 : 8, 0);
		NStubSet(o, "Value", NSK_OBJ, &v, 0);
		Unref(v);
	}
	m.info = o;
	return o;
}

static std::vector<HNObject> Members(TypeObj *t, int kind, const std::string *name)
{
	Guard g(Lock());
	std::vector<HNObject> v;
	for (auto &m : t->members)
		if (m.kind == kind && (!name || m.name == *name)) v.push_back(MemberInfo(t, m));
	return v;
}

#define DECLARED(Kind, kindNo) \
	N_API NResult NTypeGetDeclared##Kind##Count(HNObject hType, int32_t *pValue) \
	{ \
		TYPE_ARG(hType); \
		OUT_ARG(pValue); \
		*pValue = (int32_t)Members(t, kindNo, nullptr).size(); \
		return N_OK; \
	} \
	N_API NResult NTypeGetDeclared##Kind(HNObject hType, int32_t index, HNObject *ph) \
	{ \
		TYPE_ARG(hType); \
		OUT_ARG(ph); \
		auto v = Members(t, kindNo, nullptr); \
		if (index < 0 || index >= (int32_t)v.size()) return NStubErrorIndex("index", index, (long)v.size()); \
		*ph = v[index]; \
		return N_OK; \
	} \
	N_API NResult NTypeGetDeclared##Kind##WithNameN(HNObject hType, HNString hName, HNObject *ph) \
	{ \
		TYPE_ARG(hType); \
		OUT_ARG(ph); \
		std::string n = StrOf(hName); \
		auto v = Members(t, kindNo, &n); \
		*ph = v.empty() ? nullptr : v[0]; \
		return N_OK; \
	}

DECLARED(Property, 0)
DECLARED(Method, 1)
DECLARED(Event, 2)
DECLARED(EnumConstant, 3)
DECLARED(Constant, 4)
DECLARED(Part, 5)
DECLARED(Field, 6)
DECLARED(Constructor, 7)

#define DECLARED_ALL(Name, kindNo) \
	N_API NResult NTypeGetDeclared##Name(HNObject hType, void **par, int32_t *pCount) \
	{ \
		TYPE_ARG(hType); \
		return OutObjects(Members(t, kindNo, nullptr), par, pCount); \
	}

DECLARED_ALL(Properties, 0)
DECLARED_ALL(Methods, 1)
DECLARED_ALL(Events, 2)
DECLARED_ALL(EnumConstants, 3)
DECLARED_ALL(Constants, 4)
DECLARED_ALL(Parts, 5)
DECLARED_ALL(Fields, 6)
DECLARED_ALL(Constructors, 7)

N_API NResult NTypeGetDeclaredMethodsWithNameN(HNObject hType, HNString hName, void **par, int32_t *pCount)
{
	TYPE_ARG(hType);
	std::string n = StrOf(hName);
	return OutObjects(Members(t, 1, &n), par, pCount);
}

static bool HasDeclaredProperty(TypeObj *t, const std::string &name, HNObject *pType)
{
	Guard g(Lock());
	for (; t; t = t->base)
		for (auto &m : t->members)
			if (m.kind == 0 && m.name == name)
			{
				if (pType) *pType = m.type;
				return true;
			}
	return false;
}

// ---- NObject exports ----

#define OBJ_ARG(h) \
	{ \
		NResult r_ = Check(h, #h); \
		if (r_ < 0) return r_; \
	}

N_API NResult NObjectGetType(HNObject h, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	*ph = h->type;
	return N_OK;
}

N_API NResult NObjectGetOwnerEx(HNObject h, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	*ph = IsObject(h->owner) ? h->owner : nullptr;
	if (*ph && !(*ph)->immortal) ++(*ph)->refs;
	return N_OK;
}

N_API NResult NObjectGetFlags(HNObject h, uint32_t *pValue)
{
	OBJ_ARG(h);
	OUT_ARG(pValue);
	*pValue = h->flags;
	return N_OK;
}

N_API NResult NObjectSetFlags(HNObject h, uint32_t value)
{
	OBJ_ARG(h);
	h->flags = value;
	return N_OK;
}


N_API NResult NObjectEquals(HNObject h, HNObject other, NBool *pResult)
{
	OUT_ARG(pResult);
	*pResult = ObjectEquals(h, other);
	return N_OK;
}

N_API NResult NObjectCompareTo(HNObject h, HNObject other, int32_t *pResult)
{
	OBJ_ARG(h);
	OUT_ARG(pResult);
	if (!other) { *pResult = 1; return N_OK; }
	bool ok = false;
	int c = CompareValues(h, other, &ok);
	if (!ok)
	{
		std::string a, b;
		SaveObject(h, a);
		SaveObject(other, b);
		c = a.compare(b);
	}
	*pResult = c < 0 ? -1 : c > 0 ? 1 : 0;
	return N_OK;
}

N_API NResult NObjectGetHashCode(HNObject h, int32_t *pValue)
{
	OBJ_ARG(h);
	OUT_ARG(pValue);
	if (h->immortal) { *pValue = (int32_t)((uintptr_t)h >> 4); return N_OK; }
	// equal objects hash alike; a value hashes its content, any other object only its type so that
	// its hash stays put while its properties change
	std::string s;
	if (As<ValueObj>(h)) SaveObject(h, s);
	else s = AsType(h->type)->name;
	*pValue = (int32_t)std::hash<std::string>()(s);
	return N_OK;
}

N_API NResult NObjectToStringN(HNObject h, HNString hFormat, HNString *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	if (TypeObj *t = AsType(h)) return OutStr(t->name, ph);
	if (ErrorObj *e = As<ErrorObj>(h)) return OutStr(e->message, ph);
	if (As<ValueObj>(h)) return OutStr(ValueToString(h, StrOf(hFormat)), ph);
	return OutStr(AsType(h->type)->name, ph);
}

N_API NResult NObjectClone(HNObject h, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	if (h->immortal)
	{
		*ph = h;
		return N_OK;
	}
	NStubObject_ *c = h->CloneObject();
	if (!c)
	{
		std::string s;
		SaveObject(h, s);
		const uint8_t *p = (const uint8_t *)s.data();
		NResult r = LoadObject(p, p + s.size(), &c);
		if (r < 0) return r;
	}
	NResult r = CloneNative(h, c);
	if (r < 0) { Unref(c); return r; }
	*ph = c;
	return N_OK;
}

N_API NResult NStubObjectClone(HNObject h, HNObject *ph) { return NObjectClone(h, ph); }

N_API NResult NObjectReset(HNObject h)
{
	OBJ_ARG(h);
	std::vector<std::string> names;
	{
		Guard g(Lock());
		if (h->store)
		{
			names = h->store->order;
			h->store->props.clear();
			h->store->lists.clear();
			h->store->order.clear();
		}
	}
	for (auto &n : names) FirePropertyChanged(h, n.c_str());
	return N_OK;
}

static NResult PropertyNotFound(HNObject h, const std::string &name)
{
	return Err(N_E_ARGUMENT, "Property '" + name + "' is not found in type " + AsType(h->type)->name, "name");
}

N_API NResult NObjectGetPropertyN(HNObject h, HNString hName, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	if (!hName) return Err(N_E_ARGUMENT_NULL, "name is null", "name");
	std::string name = StrOf(hName);
	Prop p;
	bool found = false;
	{
		Guard g(Lock());
		if (h->store)
		{
			auto it = h->store->props.find(name);
			if (it != h->store->props.end())
			{
				p = it->second;
				found = true;
			}
		}
	}
	if (!found)
	{
		HNObject pt = nullptr;
		if (!HasDeclaredProperty(AsType(h->type), name, &pt))
		{
			// a property bag holds any name: one it does not hold is null
			if (TypeIs(AsType(h->type), Type("NPropertyBag")))
			{
				*ph = nullptr;
				return N_OK;
			}
			return PropertyNotFound(h, name);
		}
		TypeObj *t = AsType(pt);
		if (!t || IsObjectType(t) || CodeOf(t) == TC_String) { *ph = nullptr; return N_OK; }
		std::string zero(t->size ? t->size : 8, '\0');
		*ph = NewValue(t, zero.data(), zero.size(), 0);
		return N_OK;
	}
	if (p.kind == NSK_NONE || (p.kind == NSK_OBJ && !p.obj) || (p.kind == NSK_STR && p.isNull))
	{
		*ph = nullptr;
		return N_OK;
	}
	*ph = ValueFromProp(p);
	return N_OK;
}

N_API NResult NObjectSetPropertyN(HNObject h, HNString hName, HNObject hValue)
{
	OBJ_ARG(h);
	if (!hName) return Err(N_E_ARGUMENT_NULL, "name is null", "name");
	if (hValue && !IsObject(hValue)) return Err(N_E_ARGUMENT, "Invalid value handle", "hValue");
	std::string name = StrOf(hName);
	Prop p;
	NResult r = PropFromValue(hValue, p);
	if (r < 0) return r;
	{
		Guard g(Lock());
		if (!h->store) h->store = new Store();
		h->store->props[name] = p;
		bool known = false;
		for (auto &n : h->store->order) known = known || n == name;
		if (!known) h->store->order.push_back(name);
	}
	FirePropertyChanged(h, name.c_str());
	return N_OK;
}

N_API NResult NObjectResetPropertyN(HNObject h, HNString hName)
{
	OBJ_ARG(h);
	std::string name = StrOf(hName);
	if (!NStubHas(h, name.c_str()) && !HasDeclaredProperty(AsType(h->type), name, nullptr) && !TypeIs(AsType(h->type), Type("NPropertyBag")))
		return PropertyNotFound(h, name);
	return NStubRemove(h, name.c_str());
}

N_API NResult NTypeGetPropertyValueN(HNObject, HNObject hObject, HNString hName, HNObject *ph) { return NObjectGetPropertyN(hObject, hName, ph); }
N_API NResult NTypeSetPropertyValueN(HNObject, HNObject hObject, HNString hName, HNObject hValue) { return NObjectSetPropertyN(hObject, hName, hValue); }
N_API NResult NTypeResetPropertyValueN(HNObject, HNObject hObject, HNString hName) { return NObjectResetPropertyN(hObject, hName); }

N_API NResult NObjectCopyProperties(HNObject hDst, HNObject hSrc)
{
	OBJ_ARG(hDst);
	OBJ_ARG(hSrc);
	std::vector<std::string> names;
	{
		Guard g(Lock());
		if (!hSrc->store || hSrc == hDst) return N_OK;
		if (!hDst->store) hDst->store = new Store();
		for (auto &p : hSrc->store->props)
		{
			hDst->store->props[p.first] = p.second;
			names.push_back(p.first);
		}
		for (auto &l : hSrc->store->lists) hDst->store->lists[l.first] = l.second;
		for (auto &n : hSrc->store->order)
		{
			bool known = false;
			for (auto &m : hDst->store->order) known = known || m == n;
			if (!known) hDst->store->order.push_back(n);
		}
	}
	for (auto &n : names) FirePropertyChanged(hDst, n.c_str());
	return N_OK;
}

N_API NResult NTypeCopyPropertyValues(HNObject, HNObject hDst, HNObject hSrc) { return NObjectCopyProperties(hDst, hSrc); }

// properties of hObject captured into a property bag (its store holds name -> value)
N_API NResult NObjectCaptureProperties(HNObject h, HNObject hProperties)
{
	OBJ_ARG(h);
	OBJ_ARG(hProperties);
	return NObjectCopyProperties(hProperties, h);
}

N_API NResult NTypeCapturePropertyValues(HNObject, HNObject h, HNObject hProperties) { return NObjectCaptureProperties(h, hProperties); }

N_API NResult NValueToString(HNObject hValue, uint32_t attributes, HNString hFormat, HNString *ph);

// late-bound methods every object has
static NResult InvokeBuiltin(HNObject h, const std::string &name, std::vector<HNObject> &args, HNObject *ph)
{
	*ph = nullptr;
	if (name == "Reset" && args.empty()) return NObjectReset(h);
	if (name == "Clone" && args.empty())
	{
		HNObject c;
		NResult r = NObjectClone(h, &c);
		if (r < 0) return r;
		*ph = NewValue(AsType(c->type), nullptr, 0, 0);
		As<ValueObj>(*ph)->obj = c;
		return N_OK;
	}
	if (name == "ToString" && args.size() <= 1)
	{
		HNString s;
		NResult r = NObjectToStringN(h, nullptr, &s);
		if (r < 0) return r;
		*ph = NewValue(Type("NString"), nullptr, 0, 0);
		As<ValueObj>(*ph)->str = s;
		return N_OK;
	}
	if ((name == "GetProperty" && args.size() == 1) || (name == "SetProperty" && args.size() == 2) || (name == "ResetProperty" && args.size() == 1))
	{
		HNString n;
		NResult r = NValueToString(args[0], 0, nullptr, &n);
		if (r < 0) return r;
		if (name == "GetProperty") r = NObjectGetPropertyN(h, n, ph);
		else if (name == "SetProperty") r = NObjectSetPropertyN(h, n, args[1]);
		else r = NObjectResetPropertyN(h, n);
		NStringFree(n);
		return r;
	}
	return Err(N_E_ARGUMENT, "Method '" + name + "' with " + std::to_string(args.size()) + " parameter(s) is not found in type " + AsType(h->type)->name, "name");
}


N_API NResult NObjectInvokeN(HNObject h, HNString hName, HNObject *arhParameters, int32_t count, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	std::vector<HNObject> args(arhParameters, arhParameters + (arhParameters ? count : 0));
	return InvokeBuiltin(h, StrOf(hName), args, ph);
}

N_API NResult NObjectInvokeWithPropertyBagN(HNObject h, HNString hName, HNObject hParameters, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	std::vector<HNObject> args;
	std::vector<HNObject> owned;
	if (IsObject(hParameters) && hParameters->store)
		for (auto &n : hParameters->store->order)
		{
			auto it = hParameters->store->props.find(n);
			if (it == hParameters->store->props.end()) continue;
			HNObject v = ValueFromProp(it->second);
			args.push_back(v);
			owned.push_back(v);
		}
	NResult r = InvokeBuiltin(h, StrOf(hName), args, ph);
	for (HNObject v : owned) Unref(v);
	return r;
}

N_API NResult NObjectInvokeWithStringN(HNObject h, HNString hName, HNString hParameters, HNObject *ph)
{
	OBJ_ARG(h);
	OUT_ARG(ph);
	std::vector<HNObject> args;
	std::vector<HNObject> owned;
	std::string s = StrOf(hParameters);
	size_t pos = 0;
	while (!s.empty() && pos <= s.size())
	{
		size_t e = s.find(';', pos);
		std::string item = s.substr(pos, e == std::string::npos ? std::string::npos : e - pos);
		size_t eq = item.find('=');
		if (eq != std::string::npos) item = item.substr(eq + 1);
		HNObject v = NewValue(Type("NString"), nullptr, 0, 0);
		As<ValueObj>(v)->str = Str(item);
		args.push_back(v);
		owned.push_back(v);
		if (e == std::string::npos) break;
		pos = e + 1;
	}
	NResult r = InvokeBuiltin(h, StrOf(hName), args, ph);
	for (HNObject v : owned) Unref(v);
	return r;
}

N_API NResult NTypeInvokeMethodN(HNObject, HNObject h, HNString hName, HNObject *ar, int32_t count, HNObject *ph) { return NObjectInvokeN(h, hName, ar, count, ph); }
N_API NResult NTypeInvokeMethodWithPropertyBagN(HNObject, HNObject h, HNString hName, HNObject hp, HNObject *ph) { return NObjectInvokeWithPropertyBagN(h, hName, hp, ph); }
N_API NResult NTypeInvokeMethodWithStringN(HNObject, HNObject h, HNString hName, HNString hp, HNObject *ph) { return NObjectInvokeWithStringN(h, hName, hp, ph); }

// an event handler arrives as an NValue holding a callback
static NResult CallbackOfValue(HNObject hValue, HNCallback *pcb)
{
	ValueObj *v = IsObject(hValue) ? As<ValueObj>(hValue) : nullptr;
	if (!v || !v->cb) return Err(N_E_ARGUMENT, "The handler is not a callback value", "hCallback");
	*pcb = v->cb;
	return N_OK;
}

N_API NResult NObjectAddHandlerN(HNObject h, HNString hName, HNObject hCallback)
{
	OBJ_ARG(h);
	HNCallback cb;
	NResult r = CallbackOfValue(hCallback, &cb);
	if (r < 0) return r;
	return NStubEventAdd(h, StrOf(hName).c_str(), cb);
}

N_API NResult NObjectRemoveHandlerN(HNObject h, HNString hName, HNObject hCallback)
{
	OBJ_ARG(h);
	HNCallback cb;
	NResult r = CallbackOfValue(hCallback, &cb);
	if (r < 0) return r;
	return NStubEventRemove(h, StrOf(hName).c_str(), cb);
}

N_API NResult NTypeAddEventHandlerN(HNObject, HNObject h, HNString hName, HNObject hCallback) { return NObjectAddHandlerN(h, hName, hCallback); }
N_API NResult NTypeRemoveEventHandlerN(HNObject, HNObject h, HNString hName, HNObject hCallback) { return NObjectRemoveHandlerN(h, hName, hCallback); }

// ---- the save format ----
// object: "NSO1" u32 size | str typeName | u32 n props (str name, item) | u32 n lists (str name, u32 n, items) | str extra
// item:   u8 kind | str valueTypeName | payload (STR: u8 null + str; OBJ: u8 present + object; CB: none; else str bytes)

static void PutU32(std::string &o, uint32_t v) { o.append((const char *)&v, 4); }
static void PutStr(std::string &o, const std::string &s)
{
	PutU32(o, (uint32_t)s.size());
	o += s;
}

static void SaveItem(const Prop &p, std::string &o)
{
	int kind = p.kind == NSK_CB ? NSK_NONE : p.kind;
	o += (char)kind;
	PutStr(o, p.valueType ? AsType(p.valueType)->name : std::string());
	switch (kind)
	{
	case NSK_NONE: break;
	case NSK_STR:
		o += (char)p.isNull;
		PutStr(o, p.bytes);
		break;
	case NSK_OBJ:
		o += (char)(p.obj != nullptr);
		if (p.obj) SaveObject(p.obj, o);
		break;
	default: PutStr(o, p.bytes); break;
	}
}

void ncore::SaveObject(HNObject h, std::string &o)
{
	Guard g(Lock());
	size_t start = o.size();
	o += "NSO1";
	PutU32(o, 0);
	if (TypeObj *t = AsType(h))
	{
		// a type saves as a reference to itself
		PutStr(o, "NType");
		PutU32(o, 0);
		PutU32(o, 0);
		PutStr(o, t->name);
	}
	else
	{
		PutStr(o, AsType(h->type)->name);
		PutU32(o, h->store ? (uint32_t)h->store->props.size() : 0);
		if (h->store)
			for (auto &p : h->store->props)
			{
				PutStr(o, p.first);
				SaveItem(p.second, o);
			}
		PutU32(o, h->store ? (uint32_t)h->store->lists.size() : 0);
		if (h->store)
			for (auto &l : h->store->lists)
			{
				PutStr(o, l.first);
				PutU32(o, (uint32_t)l.second.size());
				for (auto &p : l.second) SaveItem(p, o);
			}
		std::string extra;
		h->SaveExtra(extra);
		PutStr(o, extra);
	}
	uint32_t size = (uint32_t)(o.size() - start);
	memcpy(&o[start + 4], &size, 4);
}

static bool GetU32(const uint8_t *&p, const uint8_t *end, uint32_t &v)
{
	if (end - p < 4) return false;
	memcpy(&v, p, 4);
	p += 4;
	return true;
}

static bool GetStr(const uint8_t *&p, const uint8_t *end, std::string &s)
{
	uint32_t n;
	if (!GetU32(p, end, n) || (uint32_t)(end - p) < n) return false;
	s.assign((const char *)p, n);
	p += n;
	return true;
}

static NResult Corrupt() { return Err(N_E_FORMAT, "The data is not a saved NCore object or is corrupted"); }

static NResult LoadItem(const uint8_t *&p, const uint8_t *end, Prop &q)
{
	if (p >= end) return Corrupt();
	int kind = *p++;
	std::string vt;
	if (!GetStr(p, end, vt)) return Corrupt();
	q.kind = kind;
	q.valueType = vt.empty() ? nullptr : Type(vt.c_str());
	switch (kind)
	{
	case NSK_NONE: break;
	case NSK_STR:
		if (p >= end) return Corrupt();
		q.isNull = *p++ != 0;
		if (!GetStr(p, end, q.bytes)) return Corrupt();
		break;
	case NSK_OBJ:
		if (p >= end) return Corrupt();
		if (*p++)
		{
			NResult r = LoadObject(p, end, &q.obj);
			if (r < 0) return r;
		}
		break;
	default:
		if (!GetStr(p, end, q.bytes)) return Corrupt();
		break;
	}
	return N_OK;
}

NResult ncore::LoadObject(const uint8_t *&p, const uint8_t *end, HNObject *ph)
{
	const uint8_t *start = p;
	uint32_t size;
	if (end - p < 8 || memcmp(p, "NSO1", 4) != 0) return Corrupt();
	p += 4;
	if (!GetU32(p, end, size) || size < 8 || (size_t)(end - start) < size) return Corrupt();
	end = start + size;
	std::string typeName;
	if (!GetStr(p, end, typeName)) return Corrupt();
	if (typeName == "NType")
	{
		uint32_t a, b;
		std::string name;
		if (!GetU32(p, end, a) || !GetU32(p, end, b) || !GetStr(p, end, name)) return Corrupt();
		*ph = Type(name.c_str());
		p = end;
		return N_OK;
	}
	HNObject o = NewOfType(Type(typeName.c_str()));
	Store *s = new Store();
	o->store = s;
	uint32_t n = 0;
	NResult r = N_OK;
	if (!GetU32(p, end, n)) r = Corrupt();
	for (uint32_t i = 0; r >= 0 && i < n; i++)
	{
		std::string name;
		if (!GetStr(p, end, name)) { r = Corrupt(); break; }
		r = LoadItem(p, end, s->props[name]);
		s->order.push_back(name);
	}
	if (r >= 0 && !GetU32(p, end, n)) r = Corrupt();
	for (uint32_t i = 0; r >= 0 && i < n; i++)
	{
		std::string name;
		uint32_t m;
		if (!GetStr(p, end, name) || !GetU32(p, end, m)) { r = Corrupt(); break; }
		std::vector<Prop> &l = s->lists[name];
		s->order.push_back(name);
		for (uint32_t k = 0; r >= 0 && k < m; k++)
		{
			l.emplace_back();
			r = LoadItem(p, end, l.back());
		}
	}
	std::string extra;
	if (r >= 0 && !GetStr(p, end, extra)) r = Corrupt();
	if (r >= 0)
	{
		const uint8_t *ep = (const uint8_t *)extra.data();
		if (!o->LoadExtra(ep, ep + extra.size())) r = Corrupt();
	}
	if (r < 0)
	{
		Unref(o);
		return r;
	}
	p = end;
	*ph = o;
	return N_OK;
}

N_API NResult NStubObjectSave(HNObject h, void **pData, size_t *pSize)
{
	OBJ_ARG(h);
	OUT_ARG(pData);
	OUT_ARG(pSize);
	std::string s;
	SaveObject(h, s);
	*pData = NAlloc(s.size());
	memcpy(*pData, s.data(), s.size());
	*pSize = s.size();
	return N_OK;
}

N_API NResult NStubObjectCreateFromMemory(HNObject type, const void *data, size_t size, uint32_t, size_t *pSizeRead, HNObject *ph)
{
	OUT_ARG(ph);
	if (!data && size) return Err(N_E_ARGUMENT_NULL, "pBuffer is null", "pBuffer");
	const uint8_t *p = (const uint8_t *)data, *start = p;
	HNObject o;
	NResult r = LoadObject(p, start + size, &o);
	if (r < 0) return r;
	TypeObj *t = AsType(type);
	if (t && !TypeIs(AsType(o->type), t))
	{
		std::string got = AsType(o->type)->name;
		Unref(o);
		return Err(N_E_FORMAT, "The data holds a saved " + got + ", not a " + t->name);
	}
	if (pSizeRead) *pSizeRead = (size_t)(p - start);
	*ph = o;
	return N_OK;
}

N_API NResult NObjectGetSize(HNObject h, uint32_t, size_t *pValue)
{
	OBJ_ARG(h);
	OUT_ARG(pValue);
	std::string s;
	SaveObject(h, s);
	*pValue = s.size();
	return N_OK;
}

N_API NResult NObjectSaveToMemoryN(HNObject h, uint32_t, HNObject *phBuffer)
{
	OBJ_ARG(h);
	OUT_ARG(phBuffer);
	std::string s;
	SaveObject(h, s);
	*phBuffer = NewBuffer(s.data(), s.size());
	return N_OK;
}

N_API NResult NObjectSaveToMemoryDstN(HNObject h, HNObject hBuffer, uint32_t, size_t *pSize)
{
	OBJ_ARG(h);
	BufferObj *b = IsObject(hBuffer) ? As<BufferObj>(hBuffer) : nullptr;
	if (!b) return Err(N_E_ARGUMENT_NULL, "hBuffer is null", "hBuffer");
	std::string s;
	SaveObject(h, s);
	if (s.size() > b->size) return Err(N_E_ARGUMENT, "The buffer is too small (" + std::to_string(s.size()) + " bytes needed)", "hBuffer");
	memcpy(b->ptr, s.data(), s.size());
	if (pSize) *pSize = s.size();
	return N_OK;
}

N_API NResult NObjectSaveToStream(HNObject h, HNObject hStream, uint32_t)
{
	OBJ_ARG(h);
	OBJ_ARG(hStream);
	std::string s;
	SaveObject(h, s);
	return StreamWrite(hStream, s.data(), s.size());
}

static NResult SaveMany(HNObject *ar, int32_t count, std::string &s)
{
	if (!ar && count > 0) return Err(N_E_ARGUMENT_NULL, "arhObjects is null", "arhObjects");
	s += "NSM1";
	PutU32(s, (uint32_t)count);
	for (int32_t i = 0; i < count; i++)
	{
		NResult r = Check(ar[i], "arhObjects");
		if (r < 0) return r;
		SaveObject(ar[i], s);
	}
	return N_OK;
}

N_API NResult NObjectGetSizeMany(HNObject *ar, int32_t count, uint32_t, size_t *pValue)
{
	OUT_ARG(pValue);
	std::string s;
	NResult r = SaveMany(ar, count, s);
	if (r < 0) return r;
	*pValue = s.size();
	return N_OK;
}

N_API NResult NObjectSaveManyToMemoryN(HNObject *ar, int32_t count, uint32_t, HNObject *phBuffer)
{
	OUT_ARG(phBuffer);
	std::string s;
	NResult r = SaveMany(ar, count, s);
	if (r < 0) return r;
	*phBuffer = NewBuffer(s.data(), s.size());
	return N_OK;
}

N_API NResult NObjectSaveManyToMemoryDstN(HNObject *ar, int32_t count, HNObject hBuffer, uint32_t, size_t *pSize)
{
	BufferObj *b = IsObject(hBuffer) ? As<BufferObj>(hBuffer) : nullptr;
	if (!b) return Err(N_E_ARGUMENT_NULL, "hBuffer is null", "hBuffer");
	std::string s;
	NResult r = SaveMany(ar, count, s);
	if (r < 0) return r;
	if (s.size() > b->size) return Err(N_E_ARGUMENT, "The buffer is too small", "hBuffer");
	memcpy(b->ptr, s.data(), s.size());
	if (pSize) *pSize = s.size();
	return N_OK;
}

N_API NResult NObjectSaveManyToStream(HNObject *ar, int32_t count, HNObject hStream, uint32_t)
{
	std::string s;
	NResult r = SaveMany(ar, count, s);
	if (r < 0) return r;
	return StreamWrite(hStream, s.data(), s.size());
}

// loads objects saved by NObjectSaveManyToMemoryN (used by generated XCreateManyFromMemory-like exports)
N_API NResult NStubObjectLoadMany(const void *data, size_t size, HNObject **parh, int32_t *pCount)
{
	const uint8_t *p = (const uint8_t *)data, *end = p + size;
	uint32_t n = 0;
	if (size < 8 || memcmp(p, "NSM1", 4) != 0) return Corrupt();
	p += 4;
	GetU32(p, end, n);
	std::vector<HNObject> v;
	for (uint32_t i = 0; i < n; i++)
	{
		HNObject o;
		NResult r = LoadObject(p, end, &o);
		if (r < 0)
		{
			for (HNObject x : v) Unref(x);
			return r;
		}
		v.push_back(o);
	}
	*parh = (HNObject *)NAlloc(sizeof(HNObject) * (v.size() ? v.size() : 1));
	for (size_t i = 0; i < v.size(); i++) (*parh)[i] = v[i];
	*pCount = (int32_t)v.size();
	return N_OK;
}
