// Stand-in for the product's NCore library, written from the managed callers in Neurotec/src:
// the private C++ model shared by the hand-written NCore sources (objects, types, values, store).
#ifndef NCORE_STUB_INTERNAL_H
#define NCORE_STUB_INTERNAL_H

#include "../include/NCoreStub.h"

#include <atomic>
#include <cstring>
#include <map>
#include <mutex>
#include <string>
#include <vector>

#define N_API extern "C" NSTUB_EXPORT

// everything C++ here stays inside libNCore (only the N_API functions are exported)
#pragma GCC visibility push(hidden)

namespace ncore
{
	enum TypeCode
	{
		TC_None, TC_Other, TC_Byte, TC_SByte, TC_UInt16, TC_Int16, TC_UInt32, TC_Int32, TC_UInt64, TC_Int64,
		TC_Single, TC_Double, TC_Boolean, TC_SizeType, TC_SSizeType, TC_Pointer, TC_Result, TC_AChar, TC_WChar,
		TC_String, TC_Object, TC_Value, TC_Array, TC_TimeSpan, TC_DateTime, TC_URational, TC_Rational, TC_Complex,
		TC_Guid, TC_Buffer, TC_Callback, TC_AsyncOperation, TC_ObjectPart, TC_Collection, TC_Dictionary, TC_ArrayCollection
	};

	std::recursive_mutex &Lock();
	typedef std::lock_guard<std::recursive_mutex> Guard;

	struct Prop;
	struct Store
	{
		std::map<std::string, Prop> props;
		std::map<std::string, std::vector<Prop>> lists;
		std::vector<std::string> order; // names in the order first set (properties and lists)
	};
}

struct __attribute__((visibility("hidden"))) NStubCallback_
{
	std::atomic<int> refs;
	void *proc;
	void *param;
	void *pFree, *pGetHashCode, *pEquals;
};

struct __attribute__((visibility("hidden"))) NStubString_
{
	std::string utf8;
	std::u16string utf16;
	bool hasUtf16;
};

struct __attribute__((visibility("hidden"))) NStubObject_
{
	uint32_t magic;
	std::atomic<int> refs;
	bool immortal;
	NStubObject_ *type;
	uint32_t flags;
	NStubObject_ *owner; // weak
	ncore::Store *store;
	std::map<std::string, std::vector<HNCallback>> *events;
	void *native;
	void (*freeNative)(void *);
	void *(*copyNative)(const void *); // gives a clone its own native state (NULL: not cloned)
	NStubObject_(NStubObject_ *t);
	virtual ~NStubObject_();
	virtual NStubObject_ *CloneObject(); // NULL: use the generic store copy
	virtual void SaveExtra(std::string &out);
	virtual bool LoadExtra(const uint8_t *&p, const uint8_t *end);
};

namespace ncore
{
	const uint32_t Magic = 0x4E4F424A;

	struct Prop
	{
		int kind = NSK_NONE;
		HNObject valueType = nullptr; // optional NType of the value (immortal)
		std::string bytes;            // numbers, blobs, UTF-8 strings
		bool isNull = false;          // null string
		HNObject obj = nullptr;       // NSK_OBJ (ref held)
		HNCallback cb = nullptr;      // NSK_CB (ref held)
		Prop() {}
		Prop(const Prop &o);
		Prop &operator=(const Prop &o);
		~Prop();
		void Clear();
	};

	struct TypeObj : NStubObject_
	{
		std::string name;
		TypeObj *base;
		int32_t typeCode;
		uint32_t tflags;
		size_t size;
		HNObject module;
		struct Member { int kind; std::string name; HNObject type; uint32_t attributes; int64_t value; HNObject info; std::vector<std::pair<std::string, HNObject>> params; std::string event; };
		std::vector<Member> members; // kind: 0 property, 1 method, 2 event, 3 enum constant, 4 constant, 5 part; type: of the value, return, callback or part; event: of a part over an object list, its owner's change event
		TypeObj(const std::string &n, TypeObj *b);
	};

	struct ValueObj : NStubObject_
	{
		TypeObj *valueType;
		uint32_t attributes;
		std::string bytes;       // value bytes (structs, numbers, array elements)
		HNObject obj = nullptr;  // object values
		HNString str = nullptr;  // string values
		HNCallback cb = nullptr; // callback values
		HNCallback hFree = nullptr, hGetHashCode = nullptr, hEquals = nullptr; // custom pointer values
		bool isArray = false;
		int32_t count = 0;       // array element count
		std::vector<HNObject> objs; // array of handles (objects)
		std::vector<HNString> strs; // array of strings
		ValueObj(TypeObj *t, TypeObj *vt);
		~ValueObj();
		NStubObject_ *CloneObject() override;
		void SaveExtra(std::string &out) override;
		bool LoadExtra(const uint8_t *&p, const uint8_t *end) override;
	};

	struct BufferObj : NStubObject_
	{
		uint8_t *ptr;
		size_t size;
		bool owns;         // free with NFree
		HNCallback hFree;  // free through a callback
		HNObject parent;   // a buffer inside another buffer
		BufferObj(TypeObj *t);
		~BufferObj();
		NStubObject_ *CloneObject() override;
		void SaveExtra(std::string &out) override;
		bool LoadExtra(const uint8_t *&p, const uint8_t *end) override;
	};

	struct ErrorObj : NStubObject_
	{
		int32_t code;
		std::string message, param, callStack;
		bool hasParam;
		int32_t externalError;
		std::vector<HNObject> inner;
		ErrorObj(TypeObj *t);
		~ErrorObj();
	};

	// types
	TypeObj *Type(const char *name);                        // define-or-get, base NObject
	TypeObj *TypeB(const char *name, const char *baseName); // define-or-get with a base
	TypeObj *TypeFor(int32_t typeCode);                     // primitive type of a code
	TypeObj *AsType(HNObject h);
	bool TypeIs(TypeObj *t, TypeObj *b);
	size_t TypeValueSize(TypeObj *t);

	// objects
	NStubObject_ *Init(NStubObject_ *o);
	bool IsObject(HNObject h);
	NResult Check(HNObject h, const char *param);
	template <class T> T *As(HNObject h) { return dynamic_cast<T *>(h); }
	void FireEvent(HNObject h, const char *event, HNString arg); // NObjectCallback / property-changed shape
	void FirePropertyChanged(HNObject h, const char *name);
	void Unref(HNObject h);

	// strings
	HNString Str(const std::string &s);
	std::string StrOf(HNString h);
	bool StrNull(HNString h);
	std::string Utf16ToUtf8(const uint16_t *s, size_t len);
	std::u16string Utf8ToUtf16(const std::string &s);
	NResult OutStr(const std::string &s, HNString *ph);

	// errors
	NResult Err(NResult code, const std::string &msg, const char *param = nullptr);
	const char *DefaultMessage(NResult code);

	// callbacks
	HNCallback CbRef(HNCallback cb);
	void CbUnref(HNCallback cb);
	bool CbEquals(HNCallback a, HNCallback b);

	// values
	ValueObj *NewValue(TypeObj *vt, const void *data, size_t size, uint32_t attributes);
	HNObject ValueFromProp(const Prop &p);
	NResult PropFromValue(HNObject hValue, Prop &p);
	NResult PropToKind(const Prop &p, int kind, void *out, size_t size);
	NResult PropFromKind(Prop &p, int kind, const void *data, size_t size);
	std::string ValueToString(HNObject hValue, const std::string &format);

	// arrays of handles
	NResult OutObjects(const std::vector<HNObject> &v, void **par, int32_t *pCount); // refs each
	bool ObjectEquals(HNObject a, HNObject b);

	// save format
	void SaveObject(HNObject h, std::string &out);
	NResult LoadObject(const uint8_t *&p, const uint8_t *end, HNObject *ph);
	NResult CloneNative(HNObject src, HNObject clone); // Runtime.cpp: the clone gets a copy of src's native state

	// buffers and streams
	HNObject NewBuffer(const void *data, size_t size);
	NResult StreamRead(HNObject s, void *buf, size_t size, size_t *pRead);
	NResult StreamWrite(HNObject s, const void *buf, size_t size);
}

NStubObject_ *NewOfType(ncore::TypeObj *t); // the object of the C++ class that a type needs
NStubObject_ *NewStreamOfType(ncore::TypeObj *t); // IO.cpp
NStubObject_ *NewPartOfType(ncore::TypeObj *t);   // Collections.cpp
int CompareValues(HNObject a, HNObject b, bool *ok); // Values.cpp

#pragma GCC visibility pop

#endif
