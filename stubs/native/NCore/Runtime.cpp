// Stand-in for the product's NCore library, written from the managed callers in Neurotec/src:
// allocator, objects and reference counts, strings, the thread-local last error, callbacks,
// the named property store with its lists and events.
#include "Internal.h"

#include <cstdarg>
#include <cstdio>
#include <cstdlib>

using namespace ncore;

std::recursive_mutex &ncore::Lock()
{
	static std::recursive_mutex m;
	return m;
}

// ---- allocator ----

N_API void *NAlloc(size_t size) { return malloc(size ? size : 1); }
N_API void *NCAlloc(size_t size) { return calloc(1, size ? size : 1); }
N_API void *NReAlloc(void *p, size_t size) { return realloc(p, size ? size : 1); }
N_API void NFree(void *p) { free(p); }

// ---- objects ----

NStubObject_::NStubObject_(NStubObject_ *t)
	: magic(Magic), refs(1), immortal(false), type(t), flags(0), owner(nullptr), store(nullptr), events(nullptr),
	  native(nullptr), freeNative(nullptr), copyNative(nullptr)
{
}

NStubObject_::~NStubObject_()
{
	if (freeNative && native) freeNative(native);
	delete store;
	if (events)
	{
		for (auto &e : *events)
			for (HNCallback cb : e.second) CbUnref(cb);
		delete events;
	}
	magic = 0;
}

NStubObject_ *NStubObject_::CloneObject() { return nullptr; }
void NStubObject_::SaveExtra(std::string &) {}
bool NStubObject_::LoadExtra(const uint8_t *&, const uint8_t *) { return true; }

bool ncore::IsObject(HNObject h) { return h && h->magic == Magic; }

NResult ncore::Check(HNObject h, const char *param)
{
	if (!h) return Err(N_E_ARGUMENT_NULL, std::string(param ? param : "hObject") + " is null", param ? param : "hObject");
	if (h->magic != Magic) return Err(N_E_ARGUMENT, "Invalid object handle", param ? param : "hObject");
	return N_OK;
}

void ncore::Unref(HNObject h)
{
	if (!h || h->immortal || h->magic != Magic) return;
	if (--h->refs == 0) delete h;
}

N_API NResult NObjectRef(HNObject h)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	if (!h->immortal) ++h->refs;
	return N_OK;
}

N_API NResult NObjectUnref(HNObject h)
{
	if (!h) return N_OK;
	if (h->magic != Magic) return Err(N_E_ARGUMENT, "Invalid object handle", "hObject");
	Unref(h);
	return N_OK;
}

N_API NResult NObjectUnrefElements(HNObject *ar, int32_t count)
{
	if (!ar && count > 0) return Err(N_E_ARGUMENT_NULL, "arhObjects is null", "arhObjects");
	for (int32_t i = 0; i < count; i++)
	{
		Unref(ar[i]);
		ar[i] = nullptr;
	}
	return N_OK;
}

N_API NResult NObjectUnrefArray(HNObject *ar, int32_t count)
{
	NResult r = NObjectUnrefElements(ar, count);
	NFree(ar);
	return r;
}

N_API NSTUB_EXPORT HNObject NStubObjectCreate(HNObject type)
{
	TypeObj *t = AsType(type);
	if (!t) t = Type("NObject");
	return NewOfType(t);
}

N_API HNObject NStubObjectCreateByName(const char *typeName) { return NStubObjectCreate(Type(typeName)); }

N_API HNObject NStubObjectType(HNObject h) { return IsObject(h) ? h->type : nullptr; }

N_API NResult NStubCheckObject(HNObject h, HNObject type, const char *param)
{
	NResult r = Check(h, param);
	if (r < 0) return r;
	TypeObj *t = AsType(type);
	if (t && !TypeIs(AsType(h->type), t))
		return Err(N_E_INVALID_CAST, std::string("Object of type ") + AsType(h->type)->name + " is not " + t->name);
	return N_OK;
}

N_API void NStubObjectSetNativeEx(HNObject h, void *data, void (*freeData)(void *), void *(*copyData)(const void *))
{
	if (!IsObject(h)) return;
	if (h->freeNative && h->native && h->native != data) h->freeNative(h->native);
	h->native = data;
	h->freeNative = freeData;
	h->copyNative = copyData;
}

N_API void NStubObjectSetNative(HNObject h, void *data, void (*freeData)(void *)) { NStubObjectSetNativeEx(h, data, freeData, nullptr); }

NResult ncore::CloneNative(HNObject src, HNObject clone)
{
	if (!src->copyNative || !src->native) return N_OK;
	void *data = src->copyNative(src->native);
	if (!data) return Err(N_E_OUT_OF_MEMORY, "The object's native state could not be copied");
	NStubObjectSetNativeEx(clone, data, src->freeNative, src->copyNative);
	return N_OK;
}

N_API void *NStubObjectGetNative(HNObject h) { return IsObject(h) ? h->native : nullptr; }

N_API void NStubObjectSetOwner(HNObject h, HNObject owner)
{
	if (IsObject(h)) h->owner = owner;
}

// ---- strings ----

std::string ncore::Utf16ToUtf8(const uint16_t *s, size_t len)
{
	std::string out;
	out.reserve(len);
	for (size_t i = 0; i < len; i++)
	{
		uint32_t c = s[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < len && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
		{
			c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
			i++;
		}
		if (c < 0x80) out += (char)c;
		else if (c < 0x800) { out += (char)(0xC0 | (c >> 6)); out += (char)(0x80 | (c & 0x3F)); }
		else if (c < 0x10000) { out += (char)(0xE0 | (c >> 12)); out += (char)(0x80 | ((c >> 6) & 0x3F)); out += (char)(0x80 | (c & 0x3F)); }
		else { out += (char)(0xF0 | (c >> 18)); out += (char)(0x80 | ((c >> 12) & 0x3F)); out += (char)(0x80 | ((c >> 6) & 0x3F)); out += (char)(0x80 | (c & 0x3F)); }
	}
	return out;
}

std::u16string ncore::Utf8ToUtf16(const std::string &s)
{
	std::u16string out;
	for (size_t i = 0; i < s.size();)
	{
		uint8_t b = (uint8_t)s[i];
		uint32_t c;
		int n;
		if (b < 0x80) { c = b; n = 1; }
		else if ((b & 0xE0) == 0xC0) { c = b & 0x1F; n = 2; }
		else if ((b & 0xF0) == 0xE0) { c = b & 0x0F; n = 3; }
		else { c = b & 0x07; n = 4; }
		for (int k = 1; k < n && i + k < s.size(); k++) c = (c << 6) | ((uint8_t)s[i + k] & 0x3F);
		i += n;
		if (c >= 0x10000)
		{
			c -= 0x10000;
			out += (char16_t)(0xD800 + (c >> 10));
			out += (char16_t)(0xDC00 + (c & 0x3FF));
		}
		else out += (char16_t)c;
	}
	return out;
}

HNString ncore::Str(const std::string &s)
{
	HNString h = new NStubString_();
	h->utf8 = s;
	h->hasUtf16 = false;
	return h;
}

std::string ncore::StrOf(HNString h) { return h ? h->utf8 : std::string(); }
bool ncore::StrNull(HNString h) { return h == nullptr; }

NResult ncore::OutStr(const std::string &s, HNString *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phValue is null", "phValue");
	*ph = Str(s);
	return N_OK;
}

N_API HNString NStubStringFromUtf8(const char *s, ptrdiff_t len)
{
	if (!s) return nullptr;
	return Str(len < 0 ? std::string(s) : std::string(s, (size_t)len));
}

N_API HNString NStubStringFromUtf16(const NWChar *s, ptrdiff_t len)
{
	if (!s) return nullptr;
	if (len < 0)
		for (len = 0; s[len]; len++) {}
	return Str(Utf16ToUtf8(s, (size_t)len));
}

N_API const char *NStubStringUtf8(HNString h, size_t *pLength)
{
	if (pLength) *pLength = h ? h->utf8.size() : 0;
	return h ? h->utf8.c_str() : nullptr;
}

N_API void NStringFree(HNString h) { delete h; }

N_API void NStringFreeElements(HNString *ar, int32_t count)
{
	if (!ar) return;
	for (int32_t i = 0; i < count; i++)
	{
		delete ar[i];
		ar[i] = nullptr;
	}
}

N_API void NStringFreeArray(HNString *ar, int32_t count)
{
	NStringFreeElements(ar, count);
	NFree(ar);
}

N_API NBool NStringIsEmpty(HNString h) { return !h || h->utf8.empty(); }
N_API NBool NStringIsA(HNString h) { return h != nullptr; }
N_API NBool NStringIsW(HNString) { return 0; }

N_API NResult NStringGetBufferA(HNString h, int32_t *pLength, const char **pBuffer)
{
	if (!pLength || !pBuffer) return Err(N_E_ARGUMENT_NULL, "pLength or pszBuffer is null");
	*pLength = h ? (int32_t)h->utf8.size() : 0;
	*pBuffer = h ? h->utf8.c_str() : nullptr;
	return N_OK;
}

N_API NResult NStringGetBufferW(HNString h, int32_t *pLength, const char16_t **pBuffer)
{
	if (!pLength || !pBuffer) return Err(N_E_ARGUMENT_NULL, "pLength or pszBuffer is null");
	if (!h)
	{
		*pLength = 0;
		*pBuffer = nullptr;
		return N_OK;
	}
	if (!h->hasUtf16)
	{
		h->utf16 = Utf8ToUtf16(h->utf8);
		h->hasUtf16 = true;
	}
	*pLength = (int32_t)h->utf16.size();
	*pBuffer = h->utf16.c_str();
	return N_OK;
}

N_API NResult NStringClone(HNString h, HNString *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phResultString is null", "phResultString");
	*ph = h ? Str(h->utf8) : nullptr;
	return N_OK;
}

N_API NResult NStringCreateWrapperW(const uint16_t *sz, int32_t length, void *, HNString *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phString is null", "phString");
	if (!sz) { *ph = nullptr; return N_OK; }
	*ph = NStubStringFromUtf16(sz, length < 0 ? -1 : length);
	return N_OK;
}

N_API NResult NStringCreateFromStrOrCharsW(const uint16_t *sz, int32_t length, HNString *ph)
{
	return NStringCreateWrapperW(sz, length, nullptr, ph);
}

N_API NResult NStringCreateA(const char *sz, HNString *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phString is null", "phString");
	*ph = NStubStringFromUtf8(sz, -1);
	return N_OK;
}

// NEncoding: Default, Utf8, Ascii, Utf7, Utf16BE, Utf16LE, Utf32BE, Utf32LE
N_API NResult NEncodingGetStringN(int32_t encoding, const uint8_t *data, size_t dataSize, HNString *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phValue is null", "phValue");
	if (!data && dataSize) return Err(N_E_ARGUMENT_NULL, "pData is null", "pData");
	std::string s;
	switch (encoding)
	{
	case 0: case 1: case 2: case 3:
		s.assign((const char *)data, dataSize);
		break;
	case 4: case 5:
	{
		std::vector<uint16_t> w(dataSize / 2);
		for (size_t i = 0; i < w.size(); i++)
			w[i] = encoding == 5 ? (uint16_t)(data[2 * i] | (data[2 * i + 1] << 8)) : (uint16_t)((data[2 * i] << 8) | data[2 * i + 1]);
		s = Utf16ToUtf8(w.data(), w.size());
		break;
	}
	case 6: case 7:
	{
		std::vector<uint16_t> w;
		for (size_t i = 0; i + 3 < dataSize; i += 4)
		{
			uint32_t c = encoding == 7 ? (data[i] | data[i + 1] << 8 | data[i + 2] << 16 | (uint32_t)data[i + 3] << 24)
				: ((uint32_t)data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3]);
			if (c >= 0x10000) { c -= 0x10000; w.push_back((uint16_t)(0xD800 + (c >> 10))); w.push_back((uint16_t)(0xDC00 + (c & 0x3FF))); }
			else w.push_back((uint16_t)c);
		}
		s = Utf16ToUtf8(w.data(), w.size());
		break;
	}
	default:
		return Err(N_E_INVALID_ENUM_ARGUMENT, "Invalid encoding", "encoding");
	}
	*ph = Str(s);
	return N_OK;
}

// ---- errors ----

static thread_local HNObject t_lastError = nullptr;

const char *ncore::DefaultMessage(NResult code)
{
	switch (code)
	{
	case N_OK: return "The operation completed successfully";
	case N_E_FAILED: return "Operation failed";
	case N_E_CORE: return "Core error";
	case N_E_NULL_REFERENCE: return "Object reference not set to an instance of an object";
	case N_E_OUT_OF_MEMORY: return "Insufficient memory to continue the execution of the program";
	case N_E_NOT_IMPLEMENTED: return "The method or operation is not implemented";
	case N_E_NOT_SUPPORTED: return "Specified method is not supported";
	case N_E_INVALID_OPERATION: return "Operation is not valid due to the current state of the object";
	case N_E_OVERFLOW: return "Arithmetic operation resulted in an overflow";
	case N_E_INDEX_OUT_OF_RANGE: return "Index was outside the bounds of the array";
	case N_E_ARGUMENT: return "Value does not fall within the expected range";
	case N_E_ARGUMENT_NULL: return "Value cannot be null";
	case N_E_ARGUMENT_OUT_OF_RANGE: return "Specified argument was out of the range of valid values";
	case N_E_FORMAT: return "Input string was not in a correct format";
	case N_E_IO: return "I/O error occurred";
	case N_E_END_OF_STREAM: return "Unable to read beyond the end of the stream";
	case N_E_INVALID_ENUM_ARGUMENT: return "The value of argument is invalid for Enum type";
	case N_E_ARITHMETIC: return "Overflow or underflow in the arithmetic operation";
	case N_E_INVALID_CAST: return "Specified cast is not valid";
	case N_E_DIRECTORY_NOT_FOUND: return "Could not find a part of the path";
	case N_E_DRIVE_NOT_FOUND: return "Could not find the drive";
	case N_E_FILE_NOT_FOUND: return "Unable to find the specified file";
	case N_E_FILE_LOAD: return "Could not load the file";
	case N_E_PATH_TOO_LONG: return "The specified path, file name, or both are too long";
	case N_E_SECURITY: return "Security error";
	case N_E_ABANDONED_MUTEX: return "The wait completed due to an abandoned mutex";
	case N_E_BAD_IMAGE_FORMAT: return "Format of the executable (.exe) or library (.dll) is invalid";
	case N_E_DLL_NOT_FOUND: return "Dll was not found";
	case N_E_ENTRY_POINT_NOT_FOUND: return "Entry point was not found";
	case N_E_FILE_FORMAT: return "File format is invalid";
	case N_E_TIMEOUT: return "The operation has timed out";
	case N_E_SOCKET: return "Socket error";
	case N_E_KEY_NOT_FOUND: return "The given key was not present in the dictionary";
	case N_E_AGGREGATE: return "One or more errors occurred";
	case N_E_OPERATION_CANCELED: return "The operation was canceled";
	case N_E_EXTERNAL: return "External error";
	case N_E_WIN32: return "Win32 error";
	case N_E_COM: return "COM error";
	case N_E_CLR: return "CLR error";
	case N_E_SYS: return "System error";
	case N_E_MAC: return "Mac error";
	case N_E_CPP: return "C++ error";
	case N_E_NOT_ACTIVATED: return "Functionality is not activated";
	default: return "Unknown error";
	}
}

ErrorObj::ErrorObj(TypeObj *t) : NStubObject_(t), code(0), hasParam(false), externalError(0) {}
ErrorObj::~ErrorObj()
{
	for (HNObject h : inner) Unref(h);
}

static ErrorObj *NewError(NResult code, const std::string &msg, const char *param)
{
	ErrorObj *e = new ErrorObj(Type("NError"));
	e->code = code;
	e->message = msg;
	if (param) { e->param = param; e->hasParam = true; }
	return e;
}

static void SetLast(HNObject e)
{
	HNObject old = t_lastError;
	t_lastError = e;
	Unref(old);
}

NResult ncore::Err(NResult code, const std::string &msg, const char *param)
{
	SetLast(NewError(code, msg.empty() ? DefaultMessage(code) : msg, param));
	return code;
}

static std::string VFormat(const char *fmt, va_list ap)
{
	if (!fmt) return std::string();
	char buf[1024];
	vsnprintf(buf, sizeof(buf), fmt, ap);
	return buf;
}

N_API NResult NStubError(NResult code, const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	std::string m = VFormat(fmt, ap);
	va_end(ap);
	return Err(code, m);
}

N_API NResult NStubErrorParam(NResult code, const char *param, const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	std::string m = VFormat(fmt, ap);
	va_end(ap);
	return Err(code, m, param);
}

N_API NResult NStubErrorNull(const char *param)
{
	return Err(N_E_ARGUMENT_NULL, std::string(param ? param : "value") + " is null", param);
}

N_API NResult NStubErrorIndex(const char *param, long index, long count)
{
	char buf[160];
	snprintf(buf, sizeof(buf), "Index %ld is out of range (count is %ld)", index, count);
	return Err(N_E_ARGUMENT_OUT_OF_RANGE, buf, param ? param : "index");
}

N_API void NStubErrorClear(void) { SetLast(nullptr); }

N_API NResult NErrorGetLastEx(uint32_t, HNObject *ph)
{
	if (!ph) return N_E_ARGUMENT_NULL;
	if (t_lastError) ++t_lastError->refs;
	*ph = t_lastError;
	return N_OK;
}

N_API NResult NErrorSetLastEx(HNObject hError, uint32_t)
{
	if (hError && !As<ErrorObj>(hError)) return Err(N_E_ARGUMENT, "hError is not an error", "hError");
	if (hError) ++hError->refs;
	SetLast(hError);
	return N_OK;
}

N_API NResult NErrorCreateN(NResult code, HNString hMessage, HNString hParam, int32_t externalError, HNString hCallStack,
	HNObject *arhInner, int32_t innerCount, HNObject *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phError is null", "phError");
	ErrorObj *e = NewError(code, hMessage ? StrOf(hMessage) : DefaultMessage(code), hParam ? StrOf(hParam).c_str() : nullptr);
	e->externalError = externalError;
	e->callStack = StrOf(hCallStack);
	for (int32_t i = 0; i < innerCount && arhInner; i++)
		if (arhInner[i])
		{
			++arhInner[i]->refs;
			e->inner.push_back(arhInner[i]);
		}
	*ph = e;
	return N_OK;
}

N_API NResult NErrorSetLastN(NResult code, HNString hMessage, HNString hParam, int32_t externalError, HNString hCallStack, uint32_t)
{
	HNObject e;
	NErrorCreateN(code, hMessage, hParam, externalError, hCallStack, nullptr, 0, &e);
	SetLast(e);
	return code;
}

N_API void NErrorSuppress(NResult result)
{
	ErrorObj *e = As<ErrorObj>(t_lastError);
	if (e && e->code == result) SetLast(nullptr);
}

static ErrorObj *AsError(HNObject h) { return IsObject(h) ? As<ErrorObj>(h) : nullptr; }

#define ERROR_GETTER(fn, T, expr) \
	N_API NResult fn(HNObject h, T *pValue) \
	{ \
		ErrorObj *e = AsError(h); \
		if (!e) return Err(N_E_ARGUMENT, "hError is not an error", "hError"); \
		if (!pValue) return Err(N_E_ARGUMENT_NULL, "pValue is null", "pValue"); \
		expr; \
		return N_OK; \
	}

ERROR_GETTER(NErrorGetCodeEx, int32_t, *pValue = e->code)
ERROR_GETTER(NErrorGetExternalErrorEx, int32_t, *pValue = e->externalError)
ERROR_GETTER(NErrorGetMessageN, HNString, *pValue = Str(e->message))
ERROR_GETTER(NErrorGetParamN, HNString, *pValue = e->hasParam ? Str(e->param) : nullptr)
ERROR_GETTER(NErrorGetCallStackN, HNString, *pValue = Str(e->callStack))
ERROR_GETTER(NErrorGetInnerErrorCount, int32_t, *pValue = (int32_t)e->inner.size())
ERROR_GETTER(NErrorGetInnerErrorEx, HNObject, *pValue = e->inner.empty() ? nullptr : e->inner[0]; if (*pValue) ++(*pValue)->refs)

N_API NResult NErrorGetInnerErrorAt(HNObject h, int32_t index, HNObject *pValue)
{
	ErrorObj *e = AsError(h);
	if (!e) return Err(N_E_ARGUMENT, "hError is not an error", "hError");
	if (index < 0 || index >= (int32_t)e->inner.size()) return NStubErrorIndex("index", index, (long)e->inner.size());
	*pValue = e->inner[index];
	++(*pValue)->refs;
	return N_OK;
}

N_API NResult NErrorGetDefaultMessageN(NResult code, HNString *ph) { return OutStr(DefaultMessage(code), ph); }
N_API NResult NErrorGetSysErrorMessageN(int32_t errnum, HNString *ph) { return OutStr(strerror(errnum), ph); }
N_API NResult NErrorGetMacErrorMessageN(int32_t err, HNString *ph) { return OutStr("Mac error " + std::to_string(err), ph); }

// ---- callbacks ----

typedef NResult (*PointerFreeProc)(void *ptr, void *pParam);
typedef NResult (*PointerHashProc)(void *ptr, int32_t *value, void *pParam);
typedef NResult (*PointerEqualsProc)(void *ptr, void *other, NBool *result, void *pParam);

HNCallback ncore::CbRef(HNCallback cb)
{
	if (cb) ++cb->refs;
	return cb;
}

void ncore::CbUnref(HNCallback cb)
{
	if (!cb) return;
	if (--cb->refs == 0)
	{
		if (cb->pFree && cb->param) ((PointerFreeProc)cb->pFree)(cb->param, nullptr);
		delete cb;
	}
}

bool ncore::CbEquals(HNCallback a, HNCallback b)
{
	if (a == b) return true;
	if (!a || !b || a->proc != b->proc) return false;
	if (a->param == b->param) return true;
	if (a->pEquals && a->param && b->param)
	{
		NBool r = 0;
		if (((PointerEqualsProc)a->pEquals)(a->param, b->param, &r, nullptr) >= 0) return r != 0;
	}
	return false;
}

N_API NResult NCallbackCreateRaw(void *pProc, void *pParam, HNCallback *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phCallback is null", "phCallback");
	HNCallback cb = new NStubCallback_();
	cb->refs = 1;
	cb->proc = pProc;
	cb->param = pParam;
	cb->pFree = cb->pGetHashCode = cb->pEquals = nullptr;
	*ph = cb;
	return N_OK;
}

N_API NResult NCallbackCreateCustomRaw(void *pProc, void *pParam, void *pFree, void *pGetHashCode, void *pEquals, HNCallback *ph)
{
	NResult r = NCallbackCreateRaw(pProc, pParam, ph);
	if (r < 0) return r;
	(*ph)->pFree = pFree;
	(*ph)->pGetHashCode = pGetHashCode;
	(*ph)->pEquals = pEquals;
	return N_OK;
}

N_API NResult NCallbackFree(HNCallback cb)
{
	CbUnref(cb);
	return N_OK;
}

N_API NResult NCallbackClone(HNCallback cb, HNCallback *ph)
{
	if (!ph) return Err(N_E_ARGUMENT_NULL, "phResultCallback is null", "phResultCallback");
	*ph = CbRef(cb);
	return N_OK;
}

N_API void *NCallbackGetProcRaw(HNCallback cb) { return cb ? cb->proc : nullptr; }
N_API void *NCallbackGetParamRaw(HNCallback cb) { return cb ? cb->param : nullptr; }
N_API void *NStubCallbackProc(HNCallback cb) { return cb ? cb->proc : nullptr; }
N_API void *NStubCallbackParam(HNCallback cb) { return cb ? cb->param : nullptr; }

N_API NResult NCallbackEquals(HNCallback a, HNCallback b, NBool *pResult)
{
	if (!pResult) return Err(N_E_ARGUMENT_NULL, "pResult is null", "pResult");
	*pResult = CbEquals(a, b);
	return N_OK;
}

N_API NResult NCallbackGetHashCode(HNCallback cb, int32_t *pValue)
{
	if (!pValue) return Err(N_E_ARGUMENT_NULL, "pValue is null", "pValue");
	*pValue = 0;
	if (cb && cb->pGetHashCode && cb->param) return ((PointerHashProc)cb->pGetHashCode)(cb->param, pValue, nullptr);
	if (cb) *pValue = (int32_t)((uintptr_t)cb->proc ^ (uintptr_t)cb->param);
	return N_OK;
}

// ---- events ----

N_API NResult NStubEventAdd(HNObject h, const char *event, HNCallback cb)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	if (!cb) return Err(N_E_ARGUMENT_NULL, "hCallback is null", "hCallback");
	Guard g(Lock());
	if (!h->events) h->events = new std::map<std::string, std::vector<HNCallback>>();
	(*h->events)[event].push_back(CbRef(cb));
	return N_OK;
}

N_API NResult NStubEventRemove(HNObject h, const char *event, HNCallback cb)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	HNCallback found = nullptr;
	{
		Guard g(Lock());
		if (h->events)
		{
			auto it = h->events->find(event);
			if (it != h->events->end())
				for (size_t i = 0; i < it->second.size(); i++)
					if (CbEquals(it->second[i], cb))
					{
						found = it->second[i];
						it->second.erase(it->second.begin() + i);
						break;
					}
		}
	}
	CbUnref(found);
	return N_OK;
}

// the handlers added to h's type serve every object of that type and come before h's own
N_API int32_t NStubEventGetAll(HNObject h, const char *event, HNCallback *out, int32_t max)
{
	if (!IsObject(h)) return 0;
	Guard g(Lock());
	int32_t n = 0;
	for (HNObject o : {h->type, h})
	{
		if (!o || !o->events) continue;
		auto it = o->events->find(event);
		if (it == o->events->end()) continue;
		for (HNCallback cb : it->second)
			if (!out) n++;
			else if (n < max) out[n++] = CbRef(cb);
	}
	return n;
}

static std::vector<HNCallback> Subscribers(HNObject h, const char *event)
{
	Guard g(Lock());
	std::vector<HNCallback> v(NStubEventGetAll(h, event, nullptr, 0));
	NStubEventGetAll(h, event, v.data(), (int32_t)v.size());
	return v;
}

typedef NResult (*ObjectCallbackProc)(HNObject h, void *pParam);
typedef NResult (*ObjectStringCallbackProc)(HNObject h, HNString s, void *pParam);

void ncore::FireEvent(HNObject h, const char *event, HNString arg)
{
	for (HNCallback cb : Subscribers(h, event))
	{
		if (cb->proc)
		{
			if (arg) ((ObjectStringCallbackProc)cb->proc)(h, arg, cb->param);
			else ((ObjectCallbackProc)cb->proc)(h, cb->param);
		}
		CbUnref(cb);
	}
}

void ncore::FirePropertyChanged(HNObject h, const char *name)
{
	if (!IsObject(h) || (!h->events && !(h->type && h->type->events))) return;
	HNString s = Str(name);
	FireEvent(h, "PropertyChanged", s);
	delete s;
	FireEvent(h, (std::string("ValueChanged:") + name).c_str(), nullptr); // NPropertyDescriptorAddValueChanged's handlers
}

N_API NResult NObjectAddPropertyChanged(HNObject h, HNCallback cb) { return NStubEventAdd(h, "PropertyChanged", cb); }
N_API NResult NObjectRemovePropertyChanged(HNObject h, HNCallback cb) { return NStubEventRemove(h, "PropertyChanged", cb); }
N_API NResult NObjectAddOwnerChanged(HNObject h, HNCallback cb) { return NStubEventAdd(h, "OwnerChanged", cb); }
N_API NResult NObjectRemoveOwnerChanged(HNObject h, HNCallback cb) { return NStubEventRemove(h, "OwnerChanged", cb); }

// ---- property store ----

Prop::Prop(const Prop &o) { *this = o; }

Prop &Prop::operator=(const Prop &o)
{
	if (this == &o) return *this;
	HNObject oldObj = obj;
	HNCallback oldCb = cb;
	kind = o.kind;
	valueType = o.valueType;
	bytes = o.bytes;
	isNull = o.isNull;
	obj = o.obj;
	if (obj && !obj->immortal) ++obj->refs;
	cb = CbRef(o.cb);
	Unref(oldObj);
	CbUnref(oldCb);
	return *this;
}

Prop::~Prop() { Clear(); }

void Prop::Clear()
{
	Unref(obj);
	CbUnref(cb);
	obj = nullptr;
	cb = nullptr;
	kind = NSK_NONE;
	bytes.clear();
	isNull = false;
	valueType = nullptr;
}

static size_t KindSize(int kind)
{
	switch (kind)
	{
	case NSK_I8: case NSK_U8: return 1;
	case NSK_I16: case NSK_U16: return 2;
	case NSK_I32: case NSK_U32: case NSK_F32: case NSK_BOOL: return 4;
	case NSK_I64: case NSK_U64: case NSK_F64: case NSK_PTR: return 8;
	default: return 0;
	}
}

static bool IsNumeric(int kind) { return KindSize(kind) != 0; }

static bool NumOf(const Prop &p, long double &v)
{
	const char *b = p.bytes.data();
	if (p.bytes.size() < KindSize(p.kind)) return false;
	switch (p.kind)
	{
	case NSK_I8: v = *(const int8_t *)b; return true;
	case NSK_U8: v = *(const uint8_t *)b; return true;
	case NSK_I16: { int16_t x; memcpy(&x, b, 2); v = x; return true; }
	case NSK_U16: { uint16_t x; memcpy(&x, b, 2); v = x; return true; }
	case NSK_I32: case NSK_BOOL: { int32_t x; memcpy(&x, b, 4); v = x; return true; }
	case NSK_U32: { uint32_t x; memcpy(&x, b, 4); v = x; return true; }
	case NSK_I64: { int64_t x; memcpy(&x, b, 8); v = x; return true; }
	case NSK_U64: case NSK_PTR: { uint64_t x; memcpy(&x, b, 8); v = x; return true; }
	case NSK_F32: { float x; memcpy(&x, b, 4); v = x; return true; }
	case NSK_F64: { double x; memcpy(&x, b, 8); v = x; return true; }
	default: return false;
	}
}

static void PutNum(int kind, long double v, void *out)
{
	switch (kind)
	{
	case NSK_I8: *(int8_t *)out = (int8_t)(int64_t)v; break;
	case NSK_U8: *(uint8_t *)out = (uint8_t)(uint64_t)(int64_t)v; break;
	case NSK_I16: { int16_t x = (int16_t)(int64_t)v; memcpy(out, &x, 2); break; }
	case NSK_U16: { uint16_t x = (uint16_t)(int64_t)v; memcpy(out, &x, 2); break; }
	case NSK_I32: { int32_t x = (int32_t)(int64_t)v; memcpy(out, &x, 4); break; }
	case NSK_BOOL: { int32_t x = v != 0; memcpy(out, &x, 4); break; }
	case NSK_U32: { uint32_t x = (uint32_t)(int64_t)v; memcpy(out, &x, 4); break; }
	case NSK_I64: { int64_t x = (int64_t)v; memcpy(out, &x, 8); break; }
	case NSK_U64: case NSK_PTR: { uint64_t x = v < 0 ? (uint64_t)(int64_t)v : (uint64_t)v; memcpy(out, &x, 8); break; }
	case NSK_F32: { float x = (float)v; memcpy(out, &x, 4); break; }
	case NSK_F64: { double x = (double)v; memcpy(out, &x, 8); break; }
	}
}

NResult ncore::PropFromKind(Prop &p, int kind, const void *data, size_t size)
{
	Prop n;
	n.kind = kind;
	switch (kind)
	{
	case NSK_NONE: break;
	case NSK_STR:
		if (data) n.bytes = (const char *)data;
		else n.isNull = true;
		break;
	case NSK_HSTR:
	{
		HNString s = data ? *(HNString const *)data : nullptr;
		n.kind = NSK_STR;
		if (s) n.bytes = s->utf8;
		else n.isNull = true;
		break;
	}
	case NSK_OBJ:
		n.obj = data ? *(HNObject const *)data : nullptr;
		if (n.obj)
		{
			if (n.obj->magic != Magic) return Err(N_E_ARGUMENT, "Invalid object handle", "hValue");
			if (!n.obj->immortal) ++n.obj->refs;
		}
		break;
	case NSK_CB:
		n.cb = CbRef(data ? *(HNCallback const *)data : nullptr);
		break;
	case NSK_BLOB:
		if (data) n.bytes.assign((const char *)data, size);
		else n.bytes.assign(size, '\0');
		break;
	default:
		if (!IsNumeric(kind)) return Err(N_E_ARGUMENT, "Unknown value kind", "kind");
		if (data) n.bytes.assign((const char *)data, KindSize(kind));
		else n.bytes.assign(KindSize(kind), '\0');
		break;
	}
	n.valueType = p.valueType;
	p = n;
	return N_OK;
}

NResult ncore::PropToKind(const Prop &p, int kind, void *out, size_t size)
{
	if (!out) return Err(N_E_ARGUMENT_NULL, "pValue is null", "pValue");
	switch (kind)
	{
	case NSK_STR:
		*(const char **)out = p.kind == NSK_STR && !p.isNull ? p.bytes.c_str() : nullptr;
		if (p.kind != NSK_STR && p.kind != NSK_NONE) return Err(N_E_INVALID_CAST, "The value is not a string");
		return N_OK;
	case NSK_HSTR:
		if (p.kind == NSK_STR) *(HNString *)out = p.isNull ? nullptr : Str(p.bytes);
		else if (p.kind == NSK_NONE) *(HNString *)out = nullptr;
		else if (p.kind == NSK_OBJ && p.obj)
		{
			*(HNString *)out = Str(ValueToString(p.obj, ""));
		}
		else
		{
			long double v;
			if (!NumOf(p, v)) return Err(N_E_INVALID_CAST, "The value can not be converted to a string");
			char buf[64];
			if (p.kind == NSK_F32 || p.kind == NSK_F64) snprintf(buf, sizeof(buf), "%.17Lg", v);
			else snprintf(buf, sizeof(buf), "%lld", (long long)v);
			*(HNString *)out = Str(buf);
		}
		return N_OK;
	case NSK_OBJ:
		if (p.kind == NSK_OBJ || p.kind == NSK_NONE)
		{
			*(HNObject *)out = p.obj;
			if (p.obj && !p.obj->immortal) ++p.obj->refs;
			return N_OK;
		}
		*(HNObject *)out = ValueFromProp(p);
		return N_OK;
	case NSK_CB:
		*(HNCallback *)out = p.kind == NSK_CB ? CbRef(p.cb) : nullptr;
		return N_OK;
	case NSK_BLOB:
	{
		size_t n = p.kind == NSK_STR ? 0 : std::min(size, p.bytes.size());
		if (n) memcpy(out, p.bytes.data(), n);
		if (size > n) memset((char *)out + n, 0, size - n);
		return N_OK;
	}
	default:
	{
		if (!IsNumeric(kind)) return Err(N_E_ARGUMENT, "Unknown value kind", "kind");
		long double v = 0;
		if (p.kind == NSK_NONE) v = 0;
		else if (p.kind == NSK_BLOB)
		{
			memset(out, 0, KindSize(kind));
			memcpy(out, p.bytes.data(), std::min(p.bytes.size(), KindSize(kind)));
			return N_OK;
		}
		else if (p.kind == NSK_STR)
		{
			char *end = nullptr;
			v = strtold(p.bytes.c_str(), &end);
			if (p.isNull || end == p.bytes.c_str()) return Err(N_E_FORMAT, "Input string was not in a correct format");
		}
		else if (p.kind == NSK_OBJ)
		{
			if (!p.obj) v = 0;
			else
			{
				Prop q;
				NResult r = PropFromValue(p.obj, q);
				if (r < 0) return r;
				if (q.kind == NSK_OBJ) return Err(N_E_INVALID_CAST, "The value is an object");
				return PropToKind(q, kind, out, size);
			}
		}
		else if (!NumOf(p, v)) return Err(N_E_INVALID_CAST, "Specified cast is not valid");
		PutNum(kind, v, out);
		return N_OK;
	}
	}
}

static Store *GetStore(HNObject h, bool create)
{
	if (!h->store && create) h->store = new Store();
	return h->store;
}

static void NoteName(Store *s, const std::string &name)
{
	for (auto &n : s->order)
		if (n == name) return;
	s->order.push_back(name);
}

N_API NResult NStubSet(HNObject h, const char *name, int kind, const void *data, size_t size)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	if (!name) return Err(N_E_ARGUMENT_NULL, "name is null", "name");
	{
		Guard g(Lock());
		Prop p;
		auto it = h->store ? h->store->props.find(name) : std::map<std::string, Prop>::iterator();
		if (h->store && it != h->store->props.end()) p.valueType = it->second.valueType;
		r = PropFromKind(p, kind, data, size);
		if (r < 0) return r;
		Store *s = GetStore(h, true);
		s->props[name] = p;
		NoteName(s, name);
	}
	FirePropertyChanged(h, name);
	return N_OK;
}

N_API NResult NStubSetTyped(HNObject h, const char *name, HNObject valueType, int kind, const void *data, size_t size)
{
	NResult r = NStubSet(h, name, kind, data, size);
	if (r < 0) return r;
	Guard g(Lock());
	h->store->props[name].valueType = valueType;
	return N_OK;
}

static const Prop *FindProp(HNObject h, const char *name)
{
	if (!IsObject(h) || !h->store || !name) return nullptr;
	auto it = h->store->props.find(name);
	return it == h->store->props.end() ? nullptr : &it->second;
}

N_API NResult NStubGet(HNObject h, const char *name, int kind, void *out, size_t size)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	Guard g(Lock());
	static const Prop none;
	const Prop *p = FindProp(h, name);
	return PropToKind(p ? *p : none, kind, out, size);
}

N_API NBool NStubHas(HNObject h, const char *name)
{
	Guard g(Lock());
	return FindProp(h, name) != nullptr;
}

N_API NResult NStubRemove(HNObject h, const char *name)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	bool removed = false;
	{
		Guard g(Lock());
		if (h->store) removed = h->store->props.erase(name) + h->store->lists.erase(name) > 0;
	}
	if (removed) FirePropertyChanged(h, name);
	return N_OK;
}

N_API int32_t NStubGetI32(HNObject h, const char *name)
{
	int32_t v = 0;
	NStubGet(h, name, NSK_I32, &v, 4);
	return v;
}

N_API int64_t NStubGetI64(HNObject h, const char *name)
{
	int64_t v = 0;
	NStubGet(h, name, NSK_I64, &v, 8);
	return v;
}

N_API double NStubGetF64(HNObject h, const char *name)
{
	double v = 0;
	NStubGet(h, name, NSK_F64, &v, 8);
	return v;
}

N_API const char *NStubGetStr(HNObject h, const char *name)
{
	Guard g(Lock());
	const Prop *p = FindProp(h, name);
	return p && p->kind == NSK_STR && !p->isNull ? p->bytes.c_str() : nullptr;
}

N_API HNObject NStubGetObj(HNObject h, const char *name)
{
	Guard g(Lock());
	const Prop *p = FindProp(h, name);
	return p && p->kind == NSK_OBJ ? p->obj : nullptr;
}

N_API const void *NStubGetBlob(HNObject h, const char *name, size_t *pSize)
{
	Guard g(Lock());
	const Prop *p = FindProp(h, name);
	if (pSize) *pSize = p ? p->bytes.size() : 0;
	return p ? p->bytes.data() : nullptr;
}

// ---- lists ----

static std::vector<Prop> *FindList(HNObject h, const char *name, bool create)
{
	if (!IsObject(h) || !name) return nullptr;
	Store *s = GetStore(h, create);
	if (!s) return nullptr;
	auto it = s->lists.find(name);
	if (it != s->lists.end()) return &it->second;
	if (!create) return nullptr;
	NoteName(s, name);
	return &s->lists[name];
}

N_API int32_t NStubListCount(HNObject h, const char *name)
{
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, false);
	return l ? (int32_t)l->size() : 0;
}

N_API NResult NStubListGet(HNObject h, const char *name, int32_t index, int kind, void *out, size_t size)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, false);
	int32_t n = l ? (int32_t)l->size() : 0;
	if (index < 0 || index >= n) return NStubErrorIndex("index", index, n);
	return PropToKind((*l)[index], kind, out, size);
}

N_API NResult NStubListSet(HNObject h, const char *name, int32_t index, int kind, const void *data, size_t size)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, false);
	int32_t n = l ? (int32_t)l->size() : 0;
	if (index < 0 || index >= n) return NStubErrorIndex("index", index, n);
	Prop p;
	r = PropFromKind(p, kind, data, size);
	if (r < 0) return r;
	(*l)[index] = p;
	return N_OK;
}

N_API NResult NStubListInsert(HNObject h, const char *name, int32_t index, int kind, const void *data, size_t size)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, true);
	int32_t n = (int32_t)l->size();
	if (index == -1) index = n;
	if (index < 0 || index > n) return NStubErrorIndex("index", index, n);
	Prop p;
	r = PropFromKind(p, kind, data, size);
	if (r < 0) return r;
	l->insert(l->begin() + index, p);
	return index;
}

N_API NResult NStubListRemoveRange(HNObject h, const char *name, int32_t index, int32_t count)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, false);
	int32_t n = l ? (int32_t)l->size() : 0;
	if (index < 0 || index >= n) return NStubErrorIndex("index", index, n);
	if (count < 0 || index + count > n) return NStubErrorIndex("count", count, n - index);
	l->erase(l->begin() + index, l->begin() + index + count);
	return N_OK;
}

N_API NResult NStubListRemoveAt(HNObject h, const char *name, int32_t index) { return NStubListRemoveRange(h, name, index, 1); }

N_API NResult NStubListClear(HNObject h, const char *name)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, false);
	if (l) l->clear();
	return N_OK;
}

N_API NResult NStubListGetAll(HNObject h, const char *name, int kind, size_t elementSize, void **pArray, int32_t *pCount)
{
	NResult r = Check(h, "hObject");
	if (r < 0) return r;
	if (!pArray || !pCount) return Err(N_E_ARGUMENT_NULL, "parValues is null", "parValues");
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, false);
	int32_t n = l ? (int32_t)l->size() : 0;
	size_t es = kind == NSK_BLOB ? elementSize : kind == NSK_STR || kind == NSK_HSTR || kind == NSK_OBJ || kind == NSK_CB ? sizeof(void *) : KindSize(kind);
	uint8_t *ar = (uint8_t *)NCAlloc(es * (size_t)n);
	for (int32_t i = 0; i < n; i++)
	{
		r = PropToKind((*l)[i], kind, ar + es * i, es);
		if (r < 0)
		{
			NFree(ar);
			return r;
		}
	}
	*pArray = ar;
	*pCount = n;
	return n;
}

static bool PropEquals(const Prop &a, const Prop &b)
{
	if (a.kind == NSK_OBJ && b.kind == NSK_OBJ) return ObjectEquals(a.obj, b.obj);
	if (a.kind == NSK_CB && b.kind == NSK_CB) return CbEquals(a.cb, b.cb);
	return a.kind == b.kind && a.isNull == b.isNull && a.bytes == b.bytes;
}

N_API int32_t NStubListIndexOf(HNObject h, const char *name, int kind, const void *data, size_t size)
{
	Guard g(Lock());
	std::vector<Prop> *l = FindList(h, name, false);
	if (!l) return -1;
	Prop p;
	if (PropFromKind(p, kind, data, size) < 0) return -1;
	for (size_t i = 0; i < l->size(); i++)
		if (PropEquals((*l)[i], p)) return (int32_t)i;
	return -1;
}

bool ncore::ObjectEquals(HNObject a, HNObject b)
{
	if (a == b) return true;
	if (!IsObject(a) || !IsObject(b) || a->type != b->type) return false;
	std::string sa, sb;
	SaveObject(a, sa);
	SaveObject(b, sb);
	return sa == sb;
}

NResult ncore::OutObjects(const std::vector<HNObject> &v, void **par, int32_t *pCount)
{
	if (!par || !pCount) return Err(N_E_ARGUMENT_NULL, "parhValues is null", "parhValues");
	HNObject *ar = (HNObject *)NCAlloc(sizeof(HNObject) * v.size());
	for (size_t i = 0; i < v.size(); i++)
	{
		ar[i] = v[i];
		if (ar[i] && !ar[i]->immortal) ++ar[i]->refs;
	}
	*par = ar;
	*pCount = (int32_t)v.size();
	return (int32_t)v.size();
}
