// Stand-in for the product's NCore library, written from the managed callers in Neurotec/src:
// dynamic values (NValue*), their conversions and text forms, name/value pair structs and the
// formatting of the value structs (NVersion, NVersionRange, NRational, NURational, NComplex,
// NIndexPair, NRange).
#include "Internal.h"

#include <cmath>
#include <cstdio>
#include <cstdlib>

using namespace ncore;

NStubObject_ *NewOfType(TypeObj *t);

ValueObj::ValueObj(TypeObj *t, TypeObj *vt) : NStubObject_(t), valueType(vt), attributes(0) {}

typedef NResult (*PointerFreeProc)(void *ptr, void *pParam);

ValueObj::~ValueObj()
{
	if ((attributes & 0x40000000) && bytes.size() >= 16)
	{
		// a name/value pair struct that owns the handles inside its bytes
		HNObject *hs = (HNObject *)&bytes[0];
		HNString *ss = (HNString *)&bytes[0];
		if (valueType->name == "NKeyValuePair") { Unref(hs[0]); Unref(hs[1]); }
		else
		{
			delete ss[0];
			if (valueType->name == "NNameStringPair") delete ss[1];
			else Unref(hs[1]);
		}
	}
	Unref(obj);
	delete str;
	CbUnref(cb);
	for (HNObject o : objs) Unref(o);
	for (HNString s : strs) delete s;
	if (hFree && hFree->proc && bytes.size() >= sizeof(void *))
	{
		void *p;
		memcpy(&p, bytes.data(), sizeof(p));
		((PointerFreeProc)hFree->proc)(p, hFree->param);
	}
	CbUnref(hFree);
	CbUnref(hGetHashCode);
	CbUnref(hEquals);
}

NStubObject_ *ValueObj::CloneObject()
{
	if (hFree) return nullptr;
	ValueObj *v = new ValueObj(AsType(type), valueType);
	v->attributes = attributes;
	v->bytes = bytes;
	if ((attributes & 0x40000000) && bytes.size() >= 16)
	{
		HNObject *hs = (HNObject *)&v->bytes[0];
		HNString *ss = (HNString *)&v->bytes[0];
		if (valueType->name == "NKeyValuePair") { for (int i = 0; i < 2; i++) if (hs[i] && !hs[i]->immortal) ++hs[i]->refs; }
		else
		{
			ss[0] = ss[0] ? Str(ss[0]->utf8) : nullptr;
			if (valueType->name == "NNameStringPair") ss[1] = ss[1] ? Str(ss[1]->utf8) : nullptr;
			else if (hs[1] && !hs[1]->immortal) ++hs[1]->refs;
		}
	}
	v->obj = obj;
	if (obj && !obj->immortal) ++obj->refs;
	v->str = str ? Str(str->utf8) : nullptr;
	v->cb = CbRef(cb);
	v->isArray = isArray;
	v->count = count;
	for (HNObject o : objs)
	{
		if (o && !o->immortal) ++o->refs;
		v->objs.push_back(o);
	}
	for (HNString s : strs) v->strs.push_back(s ? Str(s->utf8) : nullptr);
	if (store) v->store = new Store(*store);
	return v;
}

// value state: type name, attributes, flags, bytes, then the handles it holds (strings, objects)
static void PutU32(std::string &o, uint32_t v) { o.append((const char *)&v, 4); }
static void PutStr(std::string &o, const std::string &s)
{
	PutU32(o, (uint32_t)s.size());
	o += s;
}
static void PutHStr(std::string &o, HNString s)
{
	o += (char)(s != nullptr);
	PutStr(o, s ? s->utf8 : std::string());
}
static void PutObj(std::string &o, HNObject h)
{
	std::string sub;
	if (h) SaveObject(h, sub);
	PutStr(o, sub);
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
static bool GetHStr(const uint8_t *&p, const uint8_t *end, HNString &h)
{
	if (p >= end) return false;
	bool has = *p++ != 0;
	std::string s;
	if (!GetStr(p, end, s)) return false;
	h = has ? Str(s) : nullptr;
	return true;
}
static bool GetObj(const uint8_t *&p, const uint8_t *end, HNObject &h)
{
	std::string sub;
	if (!GetStr(p, end, sub)) return false;
	h = nullptr;
	if (sub.empty()) return true;
	const uint8_t *q = (const uint8_t *)sub.data();
	return LoadObject(q, q + sub.size(), &h) >= 0;
}

void ValueObj::SaveExtra(std::string &o)
{
	PutStr(o, valueType->name);
	bool owning = (attributes & 0x40000000) && bytes.size() >= 16;
	PutU32(o, attributes);
	o += (char)isArray;
	PutU32(o, (uint32_t)count);
	if (owning)
	{
		HNObject *hs = (HNObject *)&bytes[0];
		HNString *ss = (HNString *)&bytes[0];
		if (valueType->name == "NKeyValuePair") { PutObj(o, hs[0]); PutObj(o, hs[1]); }
		else if (valueType->name == "NNameStringPair") { PutHStr(o, ss[0]); PutHStr(o, ss[1]); }
		else { PutHStr(o, ss[0]); PutObj(o, hs[1]); }
	}
	else PutStr(o, bytes);
	PutObj(o, obj);
	PutHStr(o, str);
	PutU32(o, (uint32_t)strs.size());
	for (HNString s : strs) PutHStr(o, s);
	PutU32(o, (uint32_t)objs.size());
	for (HNObject h : objs) PutObj(o, h);
}

bool ValueObj::LoadExtra(const uint8_t *&p, const uint8_t *end)
{
	if (p == end) return true; // a value saved with no state
	std::string tn;
	uint32_t a, n;
	if (!GetStr(p, end, tn) || !GetU32(p, end, a) || p >= end) return false;
	valueType = Type(tn.c_str());
	attributes = a;
	isArray = *p++ != 0;
	if (!GetU32(p, end, n)) return false;
	count = (int32_t)n;
	if ((attributes & 0x40000000))
	{
		bytes.assign(16, '\0');
		HNObject *hs = (HNObject *)&bytes[0];
		HNString *ss = (HNString *)&bytes[0];
		bool ok;
		if (valueType->name == "NKeyValuePair") ok = GetObj(p, end, hs[0]) && GetObj(p, end, hs[1]);
		else if (valueType->name == "NNameStringPair") ok = GetHStr(p, end, ss[0]) && GetHStr(p, end, ss[1]);
		else ok = GetHStr(p, end, ss[0]) && GetObj(p, end, hs[1]);
		if (!ok) return false;
	}
	else if (!GetStr(p, end, bytes)) return false;
	if (!GetObj(p, end, obj) || !GetHStr(p, end, str) || !GetU32(p, end, n)) return false;
	for (uint32_t i = 0; i < n; i++)
	{
		HNString s;
		if (!GetHStr(p, end, s)) return false;
		strs.push_back(s);
	}
	if (!GetU32(p, end, n)) return false;
	for (uint32_t i = 0; i < n; i++)
	{
		HNObject h;
		if (!GetObj(p, end, h)) return false;
		objs.push_back(h);
	}
	return true;
}

static int32_t Code(TypeObj *t)
{
	for (; t; t = t->base)
		if (t->typeCode >= 0) return t->typeCode;
	return TC_Object;
}

static bool IsEnum(TypeObj *t) { return t && (t->tflags & NSTF_ENUM); }
static bool IsObjType(TypeObj *t)
{
	return t && (t->tflags & NSTF_OBJECT) && !(t->tflags & (NSTF_ENUM | NSTF_STRUCT | NSTF_CALLBACK)) && Code(t) != TC_String &&
		!(Code(t) >= TC_Byte && Code(t) <= TC_WChar);
}
static bool IsCbType(TypeObj *t) { return t && ((t->tflags & NSTF_CALLBACK) || Code(t) == TC_Callback); }

static int KindOfCode(int code)
{
	switch (code)
	{
	case TC_Byte: case TC_AChar: return NSK_U8;
	case TC_SByte: return NSK_I8;
	case TC_UInt16: case TC_WChar: return NSK_U16;
	case TC_Int16: return NSK_I16;
	case TC_UInt32: return NSK_U32;
	case TC_Int32: case TC_Result: return NSK_I32;
	case TC_UInt64: case TC_SizeType: return NSK_U64;
	case TC_Int64: case TC_SSizeType: case TC_TimeSpan: case TC_DateTime: return NSK_I64;
	case TC_Single: return NSK_F32;
	case TC_Double: return NSK_F64;
	case TC_Boolean: return NSK_BOOL;
	case TC_Pointer: return NSK_PTR;
	default: return NSK_BLOB;
	}
}

static int KindOfType(TypeObj *t)
{
	if (!t) return NSK_NONE;
	if (IsEnum(t)) return t->size == 8 ? NSK_I64 : NSK_I32;
	if (t->tflags & NSTF_STRUCT) return NSK_BLOB;
	if (IsCbType(t)) return NSK_CB;
	if (Code(t) == TC_String) return NSK_STR;
	if (IsObjType(t)) return NSK_OBJ;
	return KindOfCode(Code(t));
}

static TypeObj *TypeOfKind(int kind)
{
	switch (kind)
	{
	case NSK_I8: return Type("NInt8");
	case NSK_U8: return Type("NUInt8");
	case NSK_I16: return Type("NInt16");
	case NSK_U16: return Type("NUInt16");
	case NSK_I32: return Type("NInt32");
	case NSK_U32: return Type("NUInt32");
	case NSK_I64: return Type("NInt64");
	case NSK_U64: return Type("NUInt64");
	case NSK_F32: return Type("NSingle");
	case NSK_F64: return Type("NDouble");
	case NSK_BOOL: return Type("NBoolean");
	case NSK_PTR: return Type("NPointer");
	case NSK_STR: return Type("NString");
	case NSK_CB: return Type("NCallback");
	default: return Type("NObject");
	}
}

ValueObj *ncore::NewValue(TypeObj *vt, const void *data, size_t size, uint32_t attributes)
{
	ValueObj *v = new ValueObj(Type("NValue"), vt ? vt : Type("NObject"));
	v->attributes = attributes;
	if (size) v->bytes = data ? std::string((const char *)data, size) : std::string(size, '\0');
	return v;
}

static ValueObj *AsValue(HNObject h) { return IsObject(h) ? As<ValueObj>(h) : nullptr; }

HNObject ncore::ValueFromProp(const Prop &p)
{
	switch (p.kind)
	{
	case NSK_NONE: return nullptr;
	case NSK_OBJ:
	{
		if (!p.obj) return nullptr;
		if (AsValue(p.obj))
		{
			if (!p.obj->immortal) ++p.obj->refs;
			return p.obj;
		}
		ValueObj *v = NewValue(AsType(p.valueType) && IsObjType(AsType(p.valueType)) ? AsType(p.valueType) : AsType(p.obj->type), nullptr, 0, 0);
		v->obj = p.obj;
		if (!p.obj->immortal) ++p.obj->refs;
		return v;
	}
	case NSK_STR:
	{
		ValueObj *v = NewValue(Type("NString"), nullptr, 0, 0);
		v->str = p.isNull ? nullptr : Str(p.bytes);
		return v;
	}
	case NSK_CB:
	{
		ValueObj *v = NewValue(AsType(p.valueType) && IsCbType(AsType(p.valueType)) ? AsType(p.valueType) : Type("NCallback"), nullptr, 0, 0);
		v->cb = CbRef(p.cb);
		return v;
	}
	case NSK_BLOB:
	{
		TypeObj *vt = AsType(p.valueType);
		if (vt && !IsObjType(vt) && Code(vt) != TC_String && !IsCbType(vt)) return NewValue(vt, p.bytes.data(), p.bytes.size(), 0);
		ValueObj *v = NewValue(Type("NUInt8"), p.bytes.data(), p.bytes.size(), 0);
		v->type = Type("NArray");
		v->isArray = true;
		v->count = (int32_t)p.bytes.size();
		return v;
	}
	default:
	{
		TypeObj *vt = AsType(p.valueType);
		if (!vt || KindOfType(vt) == NSK_OBJ || KindOfType(vt) == NSK_STR || KindOfType(vt) == NSK_CB) vt = TypeOfKind(p.kind);
		size_t need = vt->size ? vt->size : p.bytes.size();
		if (KindOfType(vt) != p.kind)
		{
			// stored under another number kind: convert to the kind of the recorded type
			std::string b(std::max(need, (size_t)8), '\0');
			PropToKind(p, KindOfType(vt), &b[0], need);
			return NewValue(vt, b.data(), need, 0);
		}
		return NewValue(vt, p.bytes.data(), p.bytes.size(), 0);
	}
	}
}

NResult ncore::PropFromValue(HNObject hValue, Prop &p)
{
	p.Clear();
	if (!hValue)
	{
		p.kind = NSK_OBJ;
		return N_OK;
	}
	if (!IsObject(hValue)) return Err(N_E_ARGUMENT, "Invalid value handle", "hValue");
	ValueObj *v = AsValue(hValue);
	if (!v || v->isArray || v->hFree)
	{
		p.kind = NSK_OBJ;
		p.obj = hValue;
		if (!hValue->immortal) ++hValue->refs;
		return N_OK;
	}
	int kind = KindOfType(v->valueType);
	p.valueType = v->valueType;
	switch (kind)
	{
	case NSK_OBJ:
		p.kind = NSK_OBJ;
		p.obj = v->obj;
		if (p.obj && !p.obj->immortal) ++p.obj->refs;
		break;
	case NSK_STR:
		p.kind = NSK_STR;
		p.isNull = v->str == nullptr;
		if (v->str) p.bytes = v->str->utf8;
		break;
	case NSK_CB:
		p.kind = NSK_CB;
		p.cb = CbRef(v->cb);
		break;
	default:
		p.kind = kind;
		p.bytes = v->bytes;
		break;
	}
	return N_OK;
}

// ---- text forms ----

static std::string FormatInt(long double v, bool isSigned, const std::string &format, int bytes)
{
	char buf[96];
	char f = format.empty() ? 'G' : format[0];
	int prec = format.size() > 1 ? atoi(format.c_str() + 1) : -1;
	if (f == 'X' || f == 'x')
	{
		uint64_t u = isSigned ? (uint64_t)(int64_t)v : (uint64_t)v;
		if (bytes < 8) u &= (1ull << (bytes * 8)) - 1;
		snprintf(buf, sizeof(buf), f == 'X' ? "%0*llX" : "%0*llx", prec < 0 ? 1 : prec, (unsigned long long)u);
	}
	else if (f == 'D' || f == 'd')
	{
		if (isSigned) snprintf(buf, sizeof(buf), "%0*lld", prec < 0 ? 1 : prec, (long long)v);
		else snprintf(buf, sizeof(buf), "%0*llu", prec < 0 ? 1 : prec, (unsigned long long)v);
	}
	else if (f == 'F' || f == 'f' || f == 'N' || f == 'n')
		snprintf(buf, sizeof(buf), "%.*Lf", prec < 0 ? 2 : prec, v);
	else if (isSigned) snprintf(buf, sizeof(buf), "%lld", (long long)v);
	else snprintf(buf, sizeof(buf), "%llu", (unsigned long long)v);
	return buf;
}

static std::string FormatReal(double v, const std::string &format)
{
	char buf[96];
	char f = format.empty() ? 'G' : format[0];
	int prec = format.size() > 1 ? atoi(format.c_str() + 1) : -1;
	if (std::isnan(v)) return "NaN";
	if (std::isinf(v)) return v > 0 ? "Infinity" : "-Infinity";
	if (f == 'F' || f == 'f' || f == 'N' || f == 'n') snprintf(buf, sizeof(buf), "%.*f", prec < 0 ? 2 : prec, v);
	else if (f == 'E' || f == 'e') snprintf(buf, sizeof(buf), f == 'E' ? "%.*E" : "%.*e", prec < 0 ? 6 : prec, v);
	else
	{
		// shortest text that reads back the same (like .NET "R"/"G")
		for (int p = 1; p <= 17; p++)
		{
			snprintf(buf, sizeof(buf), "%.*g", prec > 0 ? prec : p, v);
			if (prec > 0 || strtod(buf, nullptr) == v) break;
		}
	}
	return buf;
}

static std::string EnumName(TypeObj *t, int64_t v)
{
	Guard g(Lock());
	for (auto &m : t->members)
		if (m.kind == 3 && m.value == v) return m.name;
	if (t->tflags & NSTF_FLAGS)
	{
		std::string s;
		int64_t rest = v;
		for (auto &m : t->members)
			if (m.kind == 3 && m.value && (v & m.value) == m.value)
			{
				s += (s.empty() ? "" : ", ") + m.name;
				rest &= ~m.value;
			}
		if (!s.empty() && !rest) return s;
	}
	return std::to_string(v);
}

static std::string VersionText(uint16_t v, const std::string &f)
{
	return FormatInt(v >> 8, false, f, 1) + "." + FormatInt(v & 0xFF, false, f, 1);
}

static std::string StructText(TypeObj *t, const std::string &b, const std::string &f)
{
	const std::string &n = t->name;
	int32_t i[4] = {0, 0, 0, 0};
	memcpy(i, b.data(), std::min(b.size(), sizeof(i)));
	if (n == "NVersion") return VersionText((uint16_t)i[0], f);
	if (n == "NVersionRange") return VersionText((uint16_t)((uint32_t)i[0] >> 16), f) + "-" + VersionText((uint16_t)(i[0] & 0xFFFF), f);
	if (n == "NRational") return FormatInt(i[0], true, f, 4) + "/" + FormatInt(i[1], true, f, 4);
	if (n == "NURational") return FormatInt((uint32_t)i[0], false, f, 4) + "/" + FormatInt((uint32_t)i[1], false, f, 4);
	if (n == "NIndexPair") return "(" + FormatInt(i[0], true, f, 4) + ", " + FormatInt(i[1], true, f, 4) + ")";
	if (n == "NRange") return "[" + FormatInt(i[0], true, f, 4) + ", " + FormatInt(i[1], true, f, 4) + "]";
	if (n == "NComplex")
	{
		double d[2] = {0, 0};
		memcpy(d, b.data(), std::min(b.size(), sizeof(d)));
		return "(" + FormatReal(d[0], f) + ", " + FormatReal(d[1], f) + ")";
	}
	if (n == "NGuid" && b.size() >= 16)
	{
		const uint8_t *g = (const uint8_t *)b.data();
		char buf[40];
		snprintf(buf, sizeof(buf), "%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x", g[3], g[2], g[1], g[0], g[5], g[4], g[7], g[6],
			g[8], g[9], g[10], g[11], g[12], g[13], g[14], g[15]);
		return buf;
	}
	std::string s;
	char hex[4];
	for (unsigned char c : b)
	{
		snprintf(hex, sizeof(hex), "%02X", c);
		s += hex;
	}
	return s;
}

static std::string ScalarText(TypeObj *vt, const std::string &bytes, const std::string &f)
{
	Prop p;
	int kind = KindOfType(vt);
	p.kind = kind;
	p.bytes = bytes;
	long double v = 0;
	if (kind == NSK_BLOB) return StructText(vt, bytes, f);
	if (IsEnum(vt))
	{
		int64_t x = 0;
		PropToKind(p, NSK_I64, &x, 8);
		return EnumName(vt, x);
	}
	switch (Code(vt))
	{
	case TC_Boolean: { int32_t b = 0; PropToKind(p, NSK_I32, &b, 4); return b ? "True" : "False"; }
	case TC_AChar: return bytes.substr(0, 1);
	case TC_WChar: { uint16_t c = 0; memcpy(&c, bytes.data(), std::min<size_t>(2, bytes.size())); return Utf16ToUtf8(&c, 1); }
	case TC_Single: { float x = 0; PropToKind(p, NSK_F32, &x, 4); return FormatReal(x, f); }
	case TC_Double: { double x = 0; PropToKind(p, NSK_F64, &x, 8); return FormatReal(x, f); }
	default: break;
	}
	PropToKind(p, NSK_F64, &v, 8);
	if (kind == NSK_U64 || kind == NSK_PTR)
	{
		uint64_t u = 0;
		PropToKind(p, NSK_U64, &u, 8);
		return FormatInt((long double)u, false, f, 8);
	}
	int64_t x = 0;
	PropToKind(p, NSK_I64, &x, 8);
	bool isSigned = kind == NSK_I8 || kind == NSK_I16 || kind == NSK_I32 || kind == NSK_I64;
	return FormatInt((long double)x, isSigned, f, (int)(vt->size ? vt->size : 8));
}

N_API NResult NObjectToStringN(HNObject h, HNString hFormat, HNString *ph);

std::string ncore::ValueToString(HNObject h, const std::string &f)
{
	ValueObj *v = AsValue(h);
	if (!v)
	{
		HNString s = nullptr;
		if (IsObject(h) && NObjectToStringN(h, nullptr, &s) >= 0)
		{
			std::string r = StrOf(s);
			delete s;
			return r;
		}
		return std::string();
	}
	if (v->isArray)
	{
		std::string s;
		size_t es = v->valueType->size ? v->valueType->size : 1;
		for (int32_t i = 0; i < v->count; i++)
		{
			if (i) s += ", ";
			if (i < (int32_t)v->objs.size()) s += v->objs[i] ? ValueToString(v->objs[i], f) : "";
			else if (i < (int32_t)v->strs.size()) s += StrOf(v->strs[i]);
			else s += ScalarText(v->valueType, v->bytes.substr(es * i, es), f);
		}
		return s;
	}
	int kind = KindOfType(v->valueType);
	if (v->hFree) return "0x" + ScalarText(Type("NPointer"), v->bytes, "X16");
	if (kind == NSK_STR) return StrOf(v->str);
	if (kind == NSK_OBJ) return v->obj ? ValueToString(v->obj, f) : std::string();
	if (kind == NSK_CB) return v->valueType->name;
	return ScalarText(v->valueType, v->bytes, f);
}

int CompareValues(HNObject a, HNObject b, bool *ok)
{
	ValueObj *x = AsValue(a), *y = AsValue(b);
	*ok = false;
	if (!x || !y || x->isArray || y->isArray) return 0;
	Prop p, q;
	PropFromValue(a, p);
	PropFromValue(b, q);
	if (p.kind == NSK_STR && q.kind == NSK_STR)
	{
		*ok = true;
		return p.bytes.compare(q.bytes);
	}
	long double u, w;
	int ku = p.kind, kw = q.kind;
	if (ku == NSK_OBJ || kw == NSK_OBJ || ku == NSK_BLOB || kw == NSK_BLOB || ku == NSK_STR || kw == NSK_STR || ku == NSK_CB || kw == NSK_CB) return 0;
	PropToKind(p, NSK_F64, &u, 8);
	double du = 0, dw = 0;
	PropToKind(p, NSK_F64, &du, 8);
	PropToKind(q, NSK_F64, &dw, 8);
	(void)w;
	*ok = true;
	return du < dw ? -1 : du > dw ? 1 : 0;
}

// ---- NValue exports ----

#define OUT_ARG(p) \
	if (!p) return Err(N_E_ARGUMENT_NULL, #p " is null", #p)
#define VALUE_ARG(h) \
	ValueObj *v = AsValue(h); \
	if (!v) return h ? Err(N_E_ARGUMENT, "hValue is not a value", "hValue") : Err(N_E_ARGUMENT_NULL, "hValue is null", "hValue")

static NResult Out(ValueObj *v, HNObject *ph)
{
	*ph = v;
	return N_OK;
}

#define CREATE_FROM(Name, CT, Kind, TypeName) \
	N_API NResult NValueCreateFrom##Name(CT value, uint32_t attributes, HNObject *ph) \
	{ \
		OUT_ARG(ph); \
		return Out(NewValue(Type(TypeName), &value, sizeof(CT), attributes), ph); \
	}

CREATE_FROM(Byte, uint8_t, NSK_U8, "NUInt8")
CREATE_FROM(SByte, int8_t, NSK_I8, "NInt8")
CREATE_FROM(UInt16, uint16_t, NSK_U16, "NUInt16")
CREATE_FROM(Int16, int16_t, NSK_I16, "NInt16")
CREATE_FROM(UInt32, uint32_t, NSK_U32, "NUInt32")
CREATE_FROM(Int32, int32_t, NSK_I32, "NInt32")
CREATE_FROM(UInt64, uint64_t, NSK_U64, "NUInt64")
CREATE_FROM(Int64, int64_t, NSK_I64, "NInt64")
CREATE_FROM(Single, float, NSK_F32, "NSingle")
CREATE_FROM(Double, double, NSK_F64, "NDouble")
CREATE_FROM(Boolean, int32_t, NSK_BOOL, "NBoolean")
CREATE_FROM(SizeType, uint64_t, NSK_U64, "NSizeType")
CREATE_FROM(SSizeType, int64_t, NSK_I64, "NSSizeType")
CREATE_FROM(Pointer, uint64_t, NSK_PTR, "NPointer")
CREATE_FROM(Result, int32_t, NSK_I32, "NResult")
CREATE_FROM(CharA, uint8_t, NSK_U8, "NAChar")
CREATE_FROM(CharW, uint16_t, NSK_U16, "NWChar")

N_API NResult NValueCreateFromStringN(HNString hValue, uint32_t attributes, HNObject *ph)
{
	OUT_ARG(ph);
	ValueObj *v = NewValue(Type("NString"), nullptr, 0, attributes);
	v->str = hValue ? Str(hValue->utf8) : nullptr;
	return Out(v, ph);
}

N_API NResult NValueCreateFromObject(HNObject hType, HNObject hValue, uint32_t attributes, HNObject *ph)
{
	OUT_ARG(ph);
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	if (hValue && !IsObject(hValue)) return Err(N_E_ARGUMENT, "Invalid object handle", "hValue");
	if (hValue && !TypeIs(AsType(hValue->type), t)) return Err(N_E_INVALID_CAST, "The object is not a " + t->name);
	ValueObj *v = NewValue(t, nullptr, 0, attributes);
	v->obj = hValue;
	if (hValue && !hValue->immortal) ++hValue->refs;
	return Out(v, ph);
}

N_API NResult NValueCreateFromCallback(HNObject hType, HNCallback hValue, uint32_t attributes, HNObject *ph)
{
	OUT_ARG(ph);
	TypeObj *t = AsType(hType);
	ValueObj *v = NewValue(t ? t : Type("NCallback"), nullptr, 0, attributes);
	v->cb = CbRef(hValue);
	return Out(v, ph);
}

N_API NResult NValueCreate(HNObject hType, const void *pValue, size_t valueSize, const NBool *, uint32_t attributes, HNObject *ph)
{
	OUT_ARG(ph);
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	if (!pValue && valueSize) return Err(N_E_ARGUMENT_NULL, "pValue is null", "pValue");
	int kind = KindOfType(t);
	if (kind == NSK_OBJ) return NValueCreateFromObject(hType, pValue ? *(HNObject const *)pValue : nullptr, attributes, ph);
	if (kind == NSK_STR) return NValueCreateFromStringN(pValue ? *(HNString const *)pValue : nullptr, attributes, ph);
	if (kind == NSK_CB) return NValueCreateFromCallback(hType, pValue ? *(HNCallback const *)pValue : nullptr, attributes, ph);
	if (t->size && valueSize != t->size && !IsEnum(t))
		return Err(N_E_ARGUMENT, "Value size " + std::to_string(valueSize) + " does not match the size of " + t->name + " (" + std::to_string(t->size) + ")", "valueSize");
	ValueObj *v = NewValue(t, pValue, valueSize, attributes);
	// name/value pair structs hold handles: the value keeps its own references
	if (t->tflags & NSTF_DISPOSABLE)
	{
		HNObject *hs = (HNObject *)&v->bytes[0];
		if (t->name == "NKeyValuePair")
		{
			for (int i = 0; i < 2; i++)
				if (hs[i] && !hs[i]->immortal) ++hs[i]->refs;
		}
		else
		{
			HNString *ss = (HNString *)&v->bytes[0];
			ss[0] = ss[0] ? Str(ss[0]->utf8) : nullptr;
			if (t->name == "NNameStringPair") ss[1] = ss[1] ? Str(ss[1]->utf8) : nullptr;
			else if (hs[1] && !hs[1]->immortal) ++hs[1]->refs;
		}
		v->attributes |= 0x40000000; // owns the handles inside its bytes
	}
	return Out(v, ph);
}

N_API NResult NValueCreateCustomN(void *value, HNCallback hFree, HNCallback hGetHashCode, HNCallback hEquals, uint32_t attributes, HNObject *ph)
{
	OUT_ARG(ph);
	ValueObj *v = NewValue(Type("NPointer"), &value, sizeof(value), attributes);
	v->hFree = CbRef(hFree);
	v->hGetHashCode = CbRef(hGetHashCode);
	v->hEquals = CbRef(hEquals);
	return Out(v, ph);
}

N_API NResult NValueGetValueType(HNObject hValue, HNObject *ph)
{
	VALUE_ARG(hValue);
	OUT_ARG(ph);
	*ph = v->valueType;
	return N_OK;
}

N_API NResult NValueGetAttributes(HNObject hValue, uint32_t *pValue)
{
	VALUE_ARG(hValue);
	OUT_ARG(pValue);
	*pValue = v->attributes & ~0x40000000u;
	return N_OK;
}

N_API NResult NValueGetFree(HNObject hValue, HNCallback *ph)
{
	VALUE_ARG(hValue);
	OUT_ARG(ph);
	*ph = CbRef(v->hFree);
	return N_OK;
}

N_API NResult NValueGetPtr(HNObject hValue, void **pValue)
{
	VALUE_ARG(hValue);
	OUT_ARG(pValue);
	int kind = KindOfType(v->valueType);
	if (!v->isArray && kind == NSK_OBJ) *pValue = &v->obj;
	else if (!v->isArray && kind == NSK_STR) *pValue = &v->str;
	else if (!v->isArray && kind == NSK_CB) *pValue = &v->cb;
	else if (v->isArray && !v->objs.empty()) *pValue = v->objs.data();
	else if (v->isArray && !v->strs.empty()) *pValue = v->strs.data();
	else *pValue = v->bytes.empty() ? nullptr : &v->bytes[0];
	return N_OK;
}

N_API NResult NValueGetSize(HNObject hValue, size_t *pValue)
{
	VALUE_ARG(hValue);
	OUT_ARG(pValue);
	int kind = KindOfType(v->valueType);
	if (v->isArray && !v->objs.empty()) *pValue = v->objs.size() * sizeof(void *);
	else if (v->isArray && !v->strs.empty()) *pValue = v->strs.size() * sizeof(void *);
	else *pValue = !v->isArray && (kind == NSK_OBJ || kind == NSK_STR || kind == NSK_CB) ? sizeof(void *) : v->bytes.size();
	return N_OK;
}

N_API NResult NValueGetTypeCode(HNObject hValue, int32_t *pValue)
{
	VALUE_ARG(hValue);
	OUT_ARG(pValue);
	*pValue = v->isArray ? TC_Array : Code(v->valueType);
	return N_OK;
}

static NResult ValueTo(HNObject hValue, int kind, void *out, size_t size)
{
	VALUE_ARG(hValue);
	OUT_ARG(out);
	if (v->isArray) return Err(N_E_INVALID_CAST, "An array value can not be converted to a single value");
	Prop p;
	p.kind = KindOfType(v->valueType);
	p.bytes = v->bytes;
	// a custom value (one with a free callback) is stored whole, but converts as the pointer it holds
	NResult r = v->hFree ? N_OK : PropFromValue(hValue, p);
	if (r < 0) return r;
	if (p.kind == NSK_OBJ && !p.obj) return Err(N_E_INVALID_CAST, "The value is null");
	return PropToKind(p, kind, out, size);
}

#define VALUE_TO(Name, CT, Kind) \
	N_API NResult NValueTo##Name(HNObject hValue, uint32_t, HNString, CT *pResult) { return ValueTo(hValue, Kind, pResult, sizeof(CT)); }

VALUE_TO(Byte, uint8_t, NSK_U8)
VALUE_TO(SByte, int8_t, NSK_I8)
VALUE_TO(UInt16, uint16_t, NSK_U16)
VALUE_TO(Int16, int16_t, NSK_I16)
VALUE_TO(UInt32, uint32_t, NSK_U32)
VALUE_TO(Int32, int32_t, NSK_I32)
VALUE_TO(UInt64, uint64_t, NSK_U64)
VALUE_TO(Int64, int64_t, NSK_I64)
VALUE_TO(Single, float, NSK_F32)
VALUE_TO(Double, double, NSK_F64)
VALUE_TO(Boolean, int32_t, NSK_BOOL)
VALUE_TO(SizeType, uint64_t, NSK_U64)
VALUE_TO(SSizeType, int64_t, NSK_I64)
VALUE_TO(Pointer, uint64_t, NSK_PTR)
VALUE_TO(Result, int32_t, NSK_I32)
VALUE_TO(CharA, uint8_t, NSK_U8)

N_API NResult NValueToCharW(HNObject hValue, uint32_t, HNString, uint16_t *pResult)
{
	VALUE_ARG(hValue);
	OUT_ARG(pResult);
	if (Code(v->valueType) == TC_String)
	{
		std::u16string w = Utf8ToUtf16(StrOf(v->str));
		if (w.size() != 1) return Err(N_E_FORMAT, "String must be exactly one character long");
		*pResult = w[0];
		return N_OK;
	}
	return ValueTo(hValue, NSK_U16, pResult, 2);
}

N_API NResult NValueToString(HNObject hValue, uint32_t, HNString hFormat, HNString *ph)
{
	VALUE_ARG(hValue);
	OUT_ARG(ph);
	if (!v->isArray && Code(v->valueType) == TC_String)
	{
		*ph = v->str ? Str(v->str->utf8) : nullptr;
		return N_OK;
	}
	return OutStr(ValueToString(hValue, StrOf(hFormat)), ph);
}

N_API NResult NValueToObject(HNObject hValue, HNObject hType, uint32_t, HNString, HNObject *ph)
{
	VALUE_ARG(hValue);
	OUT_ARG(ph);
	HNObject o = v->isArray || KindOfType(v->valueType) != NSK_OBJ ? hValue : v->obj;
	TypeObj *t = AsType(hType);
	if (o && t && !TypeIs(AsType(o->type), t)) return Err(N_E_INVALID_CAST, "The value is not a " + t->name);
	if (o && !o->immortal) ++o->refs;
	*ph = o;
	return N_OK;
}

// parse text into a value of type t (enums by constant name or number)
static NResult ParseInto(TypeObj *t, const std::string &s, std::string &bytes)
{
	int kind = KindOfType(t);
	size_t size = t->size ? t->size : 8;
	bytes.assign(size, '\0');
	if (IsEnum(t))
	{
		int64_t value = 0;
		bool found = false;
		size_t pos = 0;
		while (pos <= s.size())
		{
			size_t e = s.find(',', pos);
			std::string part = s.substr(pos, e == std::string::npos ? std::string::npos : e - pos);
			part.erase(0, part.find_first_not_of(' '));
			part.erase(part.find_last_not_of(' ') + 1);
			bool one = false;
			{
				Guard g(Lock());
				for (auto &m : t->members)
					if (m.kind == 3 && m.name == part) { value |= m.value; one = true; break; }
			}
			if (!one)
			{
				char *end = nullptr;
				long long x = strtoll(part.c_str(), &end, 0);
				if (part.empty() || *end) return Err(N_E_FORMAT, "'" + part + "' is not a value of " + t->name);
				value |= x;
			}
			found = true;
			if (e == std::string::npos) break;
			pos = e + 1;
		}
		if (!found) return Err(N_E_FORMAT, "Empty text for " + t->name);
		Prop p;
		p.kind = NSK_I64;
		p.bytes.assign((const char *)&value, 8);
		return PropToKind(p, kind, &bytes[0], size);
	}
	if (Code(t) == TC_Boolean)
	{
		std::string l;
		for (char c : s) l += (char)tolower(c);
		int32_t b;
		if (l == "true" || l == "1") b = 1;
		else if (l == "false" || l == "0") b = 0;
		else return Err(N_E_FORMAT, "String was not recognized as a valid Boolean");
		memcpy(&bytes[0], &b, 4);
		return N_OK;
	}
	if (kind == NSK_BLOB)
	{
		const std::string &n = t->name;
		int a = 0, b = 0, c = 0, d = 0;
		if (n == "NVersion" && sscanf(s.c_str(), "%d.%d", &a, &b) == 2) { uint16_t x = (uint16_t)(a << 8 | b); memcpy(&bytes[0], &x, 2); return N_OK; }
		if (n == "NVersionRange" && sscanf(s.c_str(), "%d.%d-%d.%d", &a, &b, &c, &d) == 4) { uint32_t x = (uint32_t)(a << 24 | b << 16 | c << 8 | d); memcpy(&bytes[0], &x, 4); return N_OK; }
		if ((n == "NRational" || n == "NURational") && sscanf(s.c_str(), "%d/%d", &a, &b) == 2) { int32_t x[2] = {a, b}; memcpy(&bytes[0], x, 8); return N_OK; }
		if ((n == "NIndexPair" || n == "NRange") && sscanf(s.c_str(), "%*[([]%d, %d", &a, &b) == 2) { int32_t x[2] = {a, b}; memcpy(&bytes[0], x, 8); return N_OK; }
		return Err(N_E_FORMAT, "'" + s + "' can not be parsed as " + n);
	}
	if (kind == NSK_STR || kind == NSK_OBJ || kind == NSK_CB) return Err(N_E_NOT_SUPPORTED, "Values of type " + t->name + " can not be parsed");
	char *end = nullptr;
	long double x;
	if (kind == NSK_F32 || kind == NSK_F64) x = strtold(s.c_str(), &end);
	else if (kind == NSK_U64 || kind == NSK_PTR) x = (long double)strtoull(s.c_str(), &end, 0);
	else x = (long double)strtoll(s.c_str(), &end, 0);
	if (s.empty() || *end) return Err(N_E_FORMAT, "Input string '" + s + "' was not in a correct format");
	Prop p;
	p.kind = NSK_F64;
	double dx = (double)x;
	if (kind == NSK_I64 || kind == NSK_U64 || kind == NSK_PTR)
	{
		p.kind = kind == NSK_I64 ? NSK_I64 : NSK_U64;
		int64_t ix = kind == NSK_I64 ? (int64_t)x : (int64_t)(uint64_t)x;
		p.bytes.assign((const char *)&ix, 8);
	}
	else p.bytes.assign((const char *)&dx, 8);
	return PropToKind(p, kind, &bytes[0], size);
}

N_API NResult NValueToValue(HNObject hValue, HNObject hType, uint32_t, HNString hFormat, void *pResult, size_t resultSize)
{
	VALUE_ARG(hValue);
	OUT_ARG(pResult);
	TypeObj *t = AsType(hType);
	if (!t) t = v->valueType;
	if (v->isArray) return Err(N_E_INVALID_CAST, "An array value can not be converted to a single value");
	int kind = KindOfType(t);
	if (t == v->valueType || (kind == NSK_BLOB && KindOfType(v->valueType) == NSK_BLOB))
	{
		if (kind == NSK_OBJ || kind == NSK_STR || kind == NSK_CB) return Err(N_E_INVALID_CAST, "Use the handle functions for " + t->name);
		if (t->size && resultSize < t->size) return Err(N_E_ARGUMENT, "The result buffer is too small", "resultSize");
		size_t n = std::min(resultSize, v->bytes.size());
		memcpy(pResult, v->bytes.data(), n);
		if (resultSize > n) memset((char *)pResult + n, 0, resultSize - n);
		// handles inside pair structs are handed out as new references
		if (t->tflags & NSTF_DISPOSABLE)
		{
			HNObject *hs = (HNObject *)pResult;
			HNString *ss = (HNString *)pResult;
			if (t->name == "NKeyValuePair") { for (int i = 0; i < 2; i++) if (hs[i] && !hs[i]->immortal) ++hs[i]->refs; }
			else
			{
				ss[0] = ss[0] ? Str(ss[0]->utf8) : nullptr;
				if (t->name == "NNameStringPair") ss[1] = ss[1] ? Str(ss[1]->utf8) : nullptr;
				else if (hs[1] && !hs[1]->immortal) ++hs[1]->refs;
			}
		}
		return N_OK;
	}
	if (Code(v->valueType) == TC_String)
	{
		std::string b;
		NResult r = ParseInto(t, StrOf(v->str), b);
		if (r < 0) return r;
		memcpy(pResult, b.data(), std::min(resultSize, b.size()));
		return N_OK;
	}
	if (kind == NSK_BLOB || kind == NSK_OBJ || kind == NSK_STR || kind == NSK_CB)
		return Err(N_E_INVALID_CAST, "A " + v->valueType->name + " value can not be converted to " + t->name);
	(void)hFormat;
	return ValueTo(hValue, kind, pResult, resultSize);
}

N_API NResult NValueChangeType(HNObject hSrc, HNObject hType, uint32_t attributes, HNString hFormat, HNObject *ph)
{
	VALUE_ARG(hSrc);
	OUT_ARG(ph);
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	int kind = KindOfType(t);
	if (kind == NSK_STR)
	{
		ValueObj *n = NewValue(t, nullptr, 0, attributes);
		n->str = Str(Code(v->valueType) == TC_String ? StrOf(v->str) : ValueToString(hSrc, StrOf(hFormat)));
		return Out(n, ph);
	}
	if (kind == NSK_OBJ || kind == NSK_CB)
	{
		HNObject o;
		NResult r = NValueToObject(hSrc, hType, 0, nullptr, &o);
		if (r < 0) return r;
		ValueObj *n = NewValue(t, nullptr, 0, attributes);
		n->obj = o;
		return Out(n, ph);
	}
	std::string b(t->size ? t->size : 8, '\0');
	NResult r = NValueToValue(hSrc, hType, attributes, hFormat, &b[0], b.size());
	if (r < 0) return r;
	return Out(NewValue(t, b.data(), b.size(), attributes), ph);
}

// ---- NType value text (type converters) ----

N_API NResult NTypeValueToStringN(HNObject hType, const void *pValue, size_t valueSize, HNString hFormat, HNString *ph)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	OUT_ARG(ph);
	if (!pValue && valueSize) return Err(N_E_ARGUMENT_NULL, "pValue is null", "pValue");
	int kind = KindOfType(t);
	if (kind == NSK_STR) return OutStr(StrOf(pValue ? *(HNString const *)pValue : nullptr), ph);
	if (kind == NSK_OBJ) return OutStr(pValue && *(HNObject const *)pValue ? ValueToString(*(HNObject const *)pValue, StrOf(hFormat)) : "", ph);
	return OutStr(ScalarText(t, std::string((const char *)pValue, valueSize), StrOf(hFormat)), ph);
}

N_API NResult NTypeParseValueN(HNObject hType, HNString hValue, HNString, void *pValue, size_t valueSize)
{
	TypeObj *t = AsType(hType);
	if (!t) return Err(N_E_ARGUMENT_NULL, "hType is null", "hType");
	if (!pValue) return Err(N_E_ARGUMENT_NULL, "pValue is null", "pValue");
	std::string b;
	NResult r = ParseInto(t, StrOf(hValue), b);
	if (r < 0) return r;
	if (t->size && valueSize < t->size) return Err(N_E_ARGUMENT, "The value buffer is too small", "valueSize");
	memcpy(pValue, b.data(), std::min(valueSize, b.size()));
	return N_OK;
}

// ---- value structs ----

N_API NResult NVersionToStringN(uint16_t value, HNString hFormat, HNString *ph) { return OutStr(VersionText(value, StrOf(hFormat)), ph); }
N_API NResult NVersionRangeToStringN(uint32_t value, HNString hFormat, HNString *ph) { return OutStr(StructText(Type("NVersionRange"), std::string((const char *)&value, 4), StrOf(hFormat)), ph); }

#define STRUCT_TO_STRING(Name, Size) \
	N_API NResult Name##ToStringN(const void *value, HNString hFormat, HNString *ph) \
	{ \
		if (!value) return Err(N_E_ARGUMENT_NULL, "pValue is null", "pValue"); \
		return OutStr(StructText(Type(#Name), std::string((const char *)value, Size), StrOf(hFormat)), ph); \
	}

STRUCT_TO_STRING(NRational, 8)
STRUCT_TO_STRING(NURational, 8)
STRUCT_TO_STRING(NComplex, 16)
STRUCT_TO_STRING(NIndexPair, 8)
STRUCT_TO_STRING(NRange, 8)

// a version range packs from (high 16 bits) and to (low 16 bits), both inclusive
N_API NBool NVersionRangeContains(uint32_t value, uint16_t version) { return version >= (value >> 16) && version <= (value & 0xFFFF); }
N_API NBool NVersionRangeContainsRange(uint32_t value, uint32_t other) { return (other >> 16) >= (value >> 16) && (other & 0xFFFF) <= (value & 0xFFFF); }
N_API NBool NVersionRangeIntersectsWith(uint32_t value, uint32_t other) { return (value >> 16) <= (other & 0xFFFF) && (other >> 16) <= (value & 0xFFFF); }
N_API uint32_t NVersionRangeIntersect(uint32_t a, uint32_t b)
{
	if (!NVersionRangeIntersectsWith(a, b)) return 0;
	uint32_t from = std::max(a >> 16, b >> 16), to = std::min(a & 0xFFFF, b & 0xFFFF);
	return from << 16 | to;
}

// ---- name/value pair structs ----

namespace { struct KeyValuePair_ { HNObject hKey, hValue; }; }
namespace { struct NameValuePair_ { HNString hKey; HNObject hValue; }; }
namespace { struct NameStringPair_ { HNString hKey, hValue; }; }

N_API NResult NKeyValuePairCreate(HNObject hKey, HNObject hValue, KeyValuePair_ *p)
{
	OUT_ARG(p);
	p->hKey = hKey;
	p->hValue = hValue;
	if (hKey && !hKey->immortal) ++hKey->refs;
	if (hValue && !hValue->immortal) ++hValue->refs;
	return N_OK;
}

N_API NResult NKeyValuePairDispose(KeyValuePair_ *p)
{
	if (!p) return N_OK;
	Unref(p->hKey);
	Unref(p->hValue);
	p->hKey = p->hValue = nullptr;
	return N_OK;
}

N_API NResult NNameValuePairCreateN(HNString hKey, HNObject hValue, NameValuePair_ *p)
{
	OUT_ARG(p);
	p->hKey = hKey ? Str(hKey->utf8) : nullptr;
	p->hValue = hValue;
	if (hValue && !hValue->immortal) ++hValue->refs;
	return N_OK;
}

N_API NResult NNameValuePairDispose(NameValuePair_ *p)
{
	if (!p) return N_OK;
	delete p->hKey;
	Unref(p->hValue);
	p->hKey = nullptr;
	p->hValue = nullptr;
	return N_OK;
}

N_API NResult NNameStringPairCreateN(HNString hKey, HNString hValue, NameStringPair_ *p)
{
	OUT_ARG(p);
	p->hKey = hKey ? Str(hKey->utf8) : nullptr;
	p->hValue = hValue ? Str(hValue->utf8) : nullptr;
	return N_OK;
}

N_API NResult NNameStringPairDispose(NameStringPair_ *p)
{
	if (!p) return N_OK;
	delete p->hKey;
	delete p->hValue;
	p->hKey = p->hValue = nullptr;
	return N_OK;
}

// ---- helpers for the other stand-ins ----

N_API HNObject NStubValueCreate(HNObject valueType, const void *data, size_t size)
{
	TypeObj *t = AsType(valueType);
	if (!t) return nullptr;
	HNObject h = nullptr;
	if (NValueCreate(valueType, data, size, nullptr, 0, &h) < 0) return nullptr;
	return h;
}
