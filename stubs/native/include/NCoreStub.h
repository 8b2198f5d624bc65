/*
 * Stand-in for the product's NCore library (libNCore.so), written from the managed callers in
 * Neurotec/src: the internal C API of the stand-in object runtime. The other stand-in
 * libraries and the generated weak exports are written over these functions.
 *
 * Conventions: every HNObject is a ref-counted object that knows its type; types are immortal
 * objects of type NType (ref/unref on them is a no-op). An "owned" handle is +1 (release it with
 * NObjectUnref / NStringFree / NCallbackFree); a "borrowed" one is not. NResult < 0 is a failure
 * and the thread-local last error then has the same code.
 */
#ifndef NCORE_STUB_H
#define NCORE_STUB_H

#include <stddef.h>
#include <stdint.h>

#ifdef __cplusplus
extern "C" {
#endif

typedef int32_t NResult;
typedef int32_t NBool;                 /* a managed bool marshals as a 4-byte BOOL */
typedef uint16_t NWChar;               /* managed char / CharSet.Unicode unit (UTF-16) */
typedef struct NStubObject_ *HNObject; /* objects, types, values, buffers, streams, errors */
typedef struct NStubString_ *HNString;
typedef struct NStubCallback_ *HNCallback;

#define NSTUB_EXPORT __attribute__((visibility("default")))
#define NSTUB_WEAK __attribute__((weak, visibility("default")))

/* Result codes the managed NResult/NError know (all failures are negative). */
enum {
	N_OK = 0, N_E_FAILED = -1, N_E_CORE = -2, N_E_NULL_REFERENCE = -3, N_E_OUT_OF_MEMORY = -4,
	N_E_NOT_IMPLEMENTED = -5, N_E_NOT_SUPPORTED = -6, N_E_INVALID_OPERATION = -7, N_E_OVERFLOW = -8,
	N_E_INDEX_OUT_OF_RANGE = -9, N_E_ARGUMENT = -10, N_E_ARGUMENT_NULL = -11,
	N_E_ARGUMENT_OUT_OF_RANGE = -12, N_E_FORMAT = -13, N_E_IO = -14, N_E_END_OF_STREAM = -15,
	N_E_INVALID_ENUM_ARGUMENT = -16, N_E_ARITHMETIC = -17, N_E_INVALID_CAST = -18,
	N_E_DIRECTORY_NOT_FOUND = -19, N_E_DRIVE_NOT_FOUND = -20, N_E_FILE_NOT_FOUND = -21,
	N_E_FILE_LOAD = -22, N_E_PATH_TOO_LONG = -23, N_E_SECURITY = -24, N_E_ABANDONED_MUTEX = -25,
	N_E_BAD_IMAGE_FORMAT = -26, N_E_DLL_NOT_FOUND = -27, N_E_ENTRY_POINT_NOT_FOUND = -28,
	N_E_FILE_FORMAT = -29, N_E_TIMEOUT = -30, N_E_SOCKET = -31, N_E_KEY_NOT_FOUND = -32,
	N_E_AGGREGATE = -33, N_E_OPERATION_CANCELED = -34, N_E_EXTERNAL = -90, N_E_WIN32 = -91,
	N_E_COM = -92, N_E_CLR = -93, N_E_SYS = -94, N_E_MAC = -95, N_E_CPP = -96,
	N_E_NOT_ACTIVATED = -200
};

/* Value kinds of the property store (the "kind tag" of NStubSet/NStubGet and the list ops). */
typedef enum NStubKind {
	NSK_NONE = 0,
	NSK_I8, NSK_U8, NSK_I16, NSK_U16, NSK_I32, NSK_U32, NSK_I64, NSK_U64,
	NSK_F32, NSK_F64,
	NSK_BOOL,   /* NBool (int32) */
	NSK_STR,    /* set: const char* UTF-8 (NULL = null string); get: const char* borrowed, valid until the property changes */
	NSK_HSTR,   /* set: HNString (copied, borrowed); get: HNString owned (+1, NULL when absent/null) */
	NSK_OBJ,    /* set: HNObject (the store takes its own ref); get: HNObject owned (+1, NULL when absent) */
	NSK_BLOB,   /* a struct of `size` bytes (set copies, get copies min(size, stored) and zero-fills the rest) */
	NSK_PTR,    /* void* / size_t / ssize_t (8 bytes here) */
	NSK_CB      /* set: HNCallback (cloned); get: HNCallback owned (+1) */
} NStubKind;

/* Extra facts on a type (NStubTypeSetInfo flags). */
enum {
	NSTF_OBJECT = 0x1,    /* an NObject class (default for types defined with a base) */
	NSTF_ENUM = 0x2,      /* enum (value size in NStubTypeSetInfo size) */
	NSTF_FLAGS = 0x4,     /* [Flags] enum */
	NSTF_STRUCT = 0x8,    /* value struct of `size` bytes */
	NSTF_STATIC = 0x10,   /* static class holder (NTypes, NIOTypes, ...) */
	NSTF_CALLBACK = 0x20, /* callback (delegate) type */
	NSTF_ABSTRACT = 0x40,
	NSTF_DISPOSABLE = 0x80 /* struct holding handles (name/value pairs) */
};

/* ---- allocator (the one NCore.Alloc/Free use) ---- */
void *NAlloc(size_t size);                     /* malloc-like; NULL on failure */
void *NCAlloc(size_t size);                    /* zeroed */
void *NReAlloc(void *p, size_t size);          /* realloc-like */
void NFree(void *p);                           /* frees NAlloc'd memory and NULL */

/* ---- errors ---- */
NResult NStubError(NResult code, const char *fmt, ...);                    /* set the last error (printf message, NULL = default text) and return code */
NResult NStubErrorParam(NResult code, const char *param, const char *fmt, ...); /* same with the argument name (ArgumentException.ParamName) */
NResult NStubErrorNull(const char *param);                                 /* N_E_ARGUMENT_NULL "<param> is null" */
NResult NStubErrorIndex(const char *param, long index, long count);        /* N_E_ARGUMENT_OUT_OF_RANGE for a bad index */
void NStubErrorClear(void);                                                /* forget the thread's last error */

/* ---- strings ---- */
HNString NStubStringFromUtf8(const char *s, ptrdiff_t len);   /* owned new string (len < 0: strlen); NULL s gives NULL */
HNString NStubStringFromUtf16(const NWChar *s, ptrdiff_t len); /* owned new string from UTF-16 (len < 0: up to NUL) */
const char *NStubStringUtf8(HNString h, size_t *pLength);     /* borrowed UTF-8 (NUL-terminated) of h; NULL for NULL h */

/* ---- types ---- */
HNObject NStubTypeDefine(const char *name, const char *baseName); /* define-or-get the immortal type `name` (base NULL = "NObject"); a later call may refine the base */
HNObject NStubTypeFind(const char *name);                         /* the type named so, or NULL */
void NStubTypeSetInfo(HNObject type, int32_t typeCode, uint32_t flags, size_t size); /* NTypeCode, NSTF_* flags, value size of enum/struct */
const char *NStubTypeName(HNObject type);                         /* borrowed name */
HNObject NStubTypeBase(HNObject type);                            /* borrowed base type (NULL for NObject) */
NBool NStubTypeIs(HNObject type, HNObject baseType);             /* type == baseType or derives from it */
void NStubTypeAddEnumConstant(HNObject enumType, const char *name, int64_t value);   /* reflection: an enum member */
void NStubTypeAddProperty(HNObject type, const char *name, HNObject propertyType, uint32_t attributes); /* reflection: a declared property */
void NStubTypeAddMethod(HNObject type, const char *name, HNObject returnType); /* reflection: a declared method (returnType NULL = none) */
void NStubTypeAddMethodParameter(HNObject type, const char *method, const char *name, HNObject parameterType); /* reflection: the next parameter of a declared method */
void NStubTypeAddEvent(HNObject type, const char *name, HNObject callbackType); /* reflection: a declared event and the callback type of its handlers */
void NStubTypeAddPart(HNObject type, const char *name, HNObject partType, const char *event, NBool objects); /* reflection: a declared part (NCollection...) over the owner's list `name`; event (or NULL) reports its changes (NStubListChanged), objects: it holds objects */
NResult NStubTypeOf(const char *name, const char *baseName, HNObject *phType); /* body of an XTypeOf export: *phType = NStubTypeDefine(...), N_OK */

/* ---- objects ---- */
HNObject NStubObjectCreate(HNObject type);                     /* owned new object of `type` with an empty store */
HNObject NStubObjectCreateByName(const char *typeName);        /* same, type defined on demand with base NObject */
HNObject NStubObjectType(HNObject h);                          /* borrowed type */
NResult NStubCheckObject(HNObject h, HNObject type, const char *param); /* N_OK, or N_E_ARGUMENT_NULL / N_E_INVALID_CAST (type may be NULL) with the last error set */
void NStubObjectSetNative(HNObject h, void *data, void (*freeData)(void *)); /* attach private native state (freed with the object; not saved/cloned) */
void NStubObjectSetNativeEx(HNObject h, void *data, void (*freeData)(void *), void *(*copyData)(const void *)); /* same; a clone of the object gets copyData(data) (NULL = out of memory) */
void *NStubObjectGetNative(HNObject h);                        /* the attached native state, or NULL */
void NStubObjectSetOwner(HNObject h, HNObject owner);          /* weak owner link (NObjectGetOwnerEx) */
NResult NObjectRef(HNObject h);                                /* export: +1 (no-op on types) */
NResult NObjectUnref(HNObject h);                              /* export: -1, frees at 0 (NULL is fine) */

/* ---- named property store (every object) ---- */
/* `data` points to the value (&int32, &double, &HNObject, &HNString, &HNCallback...), except NSK_STR where it is the
   NUL-terminated UTF-8 text itself (NULL = null string) and NSK_BLOB where it is the `size` bytes themselves. */
NResult NStubSet(HNObject h, const char *name, int kind, const void *data, size_t size); /* store the value under name; fires PropertyChanged */
NResult NStubSetTyped(HNObject h, const char *name, HNObject valueType, int kind, const void *data, size_t size); /* same, recording the NType of the value (enum/struct) for NObjectGetPropertyN */
NResult NStubGet(HNObject h, const char *name, int kind, void *out, size_t size);        /* read into *out (NSK_STR: *(const char **)out) converting numbers; absent gives zero/NULL, N_OK */
NBool NStubHas(HNObject h, const char *name);                                            /* the property is stored */
NResult NStubRemove(HNObject h, const char *name);                                       /* drop the property (reset) */
int32_t NStubGetI32(HNObject h, const char *name);                                       /* shorthand, absent = 0 */
int64_t NStubGetI64(HNObject h, const char *name);
double NStubGetF64(HNObject h, const char *name);
const char *NStubGetStr(HNObject h, const char *name);                                   /* borrowed UTF-8, NULL if absent */
HNObject NStubGetObj(HNObject h, const char *name);                                      /* borrowed object, NULL if absent */
const void *NStubGetBlob(HNObject h, const char *name, size_t *pSize);                   /* borrowed bytes of any stored property */

/* ---- named list property (kinds as above; index -1 on insert = append) ---- */
int32_t NStubListCount(HNObject h, const char *name);                                                 /* element count (0 if absent) */
NResult NStubListGet(HNObject h, const char *name, int32_t index, int kind, void *out, size_t size);  /* element like NStubGet; bad index = N_E_ARGUMENT_OUT_OF_RANGE */
NResult NStubListSet(HNObject h, const char *name, int32_t index, int kind, const void *data, size_t size);
NResult NStubListInsert(HNObject h, const char *name, int32_t index, int kind, const void *data, size_t size); /* returns the index inserted at */
NResult NStubListRemoveAt(HNObject h, const char *name, int32_t index);
NResult NStubListRemoveRange(HNObject h, const char *name, int32_t index, int32_t count);
NResult NStubListClear(HNObject h, const char *name);
NResult NStubListGetAll(HNObject h, const char *name, int kind, size_t elementSize, void **pArray, int32_t *pCount); /* NAlloc'd array (objects +1, HSTR owned); returns count */
int32_t NStubListIndexOf(HNObject h, const char *name, int kind, const void *data, size_t size);      /* first equal element or -1 */

/* ---- callbacks and events ---- */
void *NStubCallbackProc(HNCallback cb);                       /* the function pointer */
void *NStubCallbackParam(HNCallback cb);                      /* the user parameter to pass last */
NResult NStubEventAdd(HNObject h, const char *event, HNCallback cb);    /* subscribe (the store clones cb) */
NResult NStubEventRemove(HNObject h, const char *event, HNCallback cb); /* unsubscribe the first equal (pEquals) callback */
int32_t NStubEventGetAll(HNObject h, const char *event, HNCallback *out, int32_t max); /* owned (+1) callbacks, count returned (out NULL = count only); those added to h's type, which serve all its objects, first */
NResult NCallbackFree(HNCallback cb);                         /* export: release (pFree once at the last ref) */
void NStringFree(HNString h);                                 /* export */

/* ---- values (NValue/NArray objects) ---- */
HNObject NStubValueCreate(HNObject valueType, const void *data, size_t size); /* owned NValue of valueType holding a copy (objects/strings/callbacks: data points to the handle) */
HNObject NStubArrayCreate(HNObject elementType, const void *data, int32_t count, size_t elementSize); /* owned NArray */
HNObject NStubBufferCreate(const void *data, size_t size);                    /* owned NBuffer with a copy (data NULL = zeroed) */
void *NStubBufferPtr(HNObject hBuffer, size_t *pSize);                         /* borrowed bytes of an NBuffer */

/* ---- saving (one private byte format for every object) ---- */
NResult NStubObjectSave(HNObject h, void **pData, size_t *pSize);             /* NAlloc'd serialised state (type name + properties + lists) */
NResult NStubObjectCreateFromMemory(HNObject type, const void *data, size_t size, uint32_t flags, size_t *pSizeRead, HNObject *ph); /* load; N_E_FORMAT if not the format or not a `type` */
NResult NStubObjectClone(HNObject h, HNObject *ph);                           /* deep copy of the store */
NResult NStubObjectLoadMany(const void *data, size_t size, HNObject **parh, int32_t *pCount); /* objects saved by NObjectSaveManyToMemoryN: NAlloc'd array of owned handles */

/* ---- streams (NStream objects, for other libraries' readers/writers) ---- */
NResult NStubStreamRead(HNObject hStream, void *buf, size_t size, size_t *pRead);
NResult NStubStreamWrite(HNObject hStream, const void *buf, size_t size);

/* ---- object parts (NCollection/NDictionary/NArrayCollection views over the owner's list `name`;
   a dictionary keeps <name>.Keys and <name>.Values, an array collection <name>[i] and <name>.Count) ---- */
NResult NStubObjectPartGet(HNObject owner, const char *typeName, const char *name, HNObject *ph); /* owned part of owner ("NCollection", "NDictionary", "NArrayCollection") */
NResult NStubListChanged(HNObject owner, const char *name, const char *event, NBool objects, int32_t action, int32_t newIndex, const void *arNew, int32_t newCount,
	int32_t oldIndex, const void *arOld, int32_t oldCount); /* calls the change callbacks of the parts over the list (object items boxed in NValues) and of the owner's event */
NResult NStubArrayCollectionSetBaseCount(HNObject owner, const char *name, int32_t count);       /* number of arrays of an array collection */

/* ---- modules (library info, plugins) ---- */
HNObject NStubModuleDefine(const char *name, const char *title, const char *version); /* define-or-get an immortal NModule (a library / stand-in plugin module) */
HNObject NStubPluginModuleDefine(const char *name, const char *title, const char *version, const char *interfaceType,
	const char *pluginName, uint32_t interfaceVersionRange, int32_t priority); /* same as an NPluginModule; a plugin library returns it from <Name>ModuleOf */
HNObject NStubPluginManagerGet(const char *interfaceType, uint32_t interfaceVersionRange); /* immortal manager per interface; its plugins are the lib<Name>.so beside libNCore.so
   (or in PluginSearchPath) whose <Name>ModuleOf gives a plugin module of that interface; NPluginPlug calls <Name>Plug(HNObject hPlugin) if exported, NPluginUnplug <Name>Unplug */

/* ---- async operations ---- */
typedef NResult (*NStubAsyncWork)(void *ctx, HNObject hOperation, HNObject *phResult);
HNObject NStubAsyncOperationStart(NStubAsyncWork work, void *ctx); /* owned NAsyncOperation running work on a thread; its result (owned, may be NULL) or failure (last error) completes it */
NBool NStubAsyncOperationIsCanceled(HNObject hOperation);          /* NAsyncOperationCancel was called (work may stop and fail with N_E_OPERATION_CANCELED) */

#ifdef __cplusplus
}
#endif

#endif
