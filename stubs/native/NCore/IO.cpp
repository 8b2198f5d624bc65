// Stand-in for the product's NCore library, written from the managed callers in Neurotec/src:
// memory buffers (NBuffer*), streams (memory, file, buffered, custom over the managed callbacks,
// null), whole-file helpers (NFile*) and the IO enum checks.
#include "Internal.h"

#include <cerrno>
#include <cstdio>
#include <fcntl.h>
#include <sys/stat.h>
#include <unistd.h>

using namespace ncore;

NStubObject_ *NewOfType(TypeObj *t);

#define OUT_ARG(p) \
	if (!p) return Err(N_E_ARGUMENT_NULL, #p " is null", #p)

// ---- buffers ----

typedef NResult (*PointerFreeProc)(void *ptr, void *pParam);

BufferObj::BufferObj(TypeObj *t) : NStubObject_(t), ptr(nullptr), size(0), owns(true), hFree(nullptr), parent(nullptr) {}

BufferObj::~BufferObj()
{
	if (hFree)
	{
		if (hFree->proc) ((PointerFreeProc)hFree->proc)(ptr, hFree->param);
		CbUnref(hFree);
	}
	else if (owns) NFree(ptr);
	Unref(parent);
}

NStubObject_ *BufferObj::CloneObject()
{
	BufferObj *b = new BufferObj(AsType(type));
	b->ptr = (uint8_t *)NAlloc(size);
	b->size = size;
	if (size) memcpy(b->ptr, ptr, size);
	if (store) b->store = new Store(*store);
	return b;
}

void BufferObj::SaveExtra(std::string &out) { out.assign((const char *)ptr, size); }

bool BufferObj::LoadExtra(const uint8_t *&p, const uint8_t *end)
{
	size = (size_t)(end - p);
	ptr = (uint8_t *)NAlloc(size);
	if (size) memcpy(ptr, p, size);
	owns = true;
	p = end;
	return true;
}

HNObject ncore::NewBuffer(const void *data, size_t size)
{
	BufferObj *b = new BufferObj(Type("NBuffer"));
	b->ptr = (uint8_t *)NCAlloc(size);
	b->size = size;
	if (data && size) memcpy(b->ptr, data, size);
	return b;
}

N_API HNObject NStubBufferCreate(const void *data, size_t size) { return NewBuffer(data, size); }

static BufferObj *AsBuffer(HNObject h) { return IsObject(h) ? As<BufferObj>(h) : nullptr; }

#define BUFFER_ARG(h, b) \
	BufferObj *b = AsBuffer(h); \
	if (!b) return h ? Err(N_E_ARGUMENT, #h " is not a buffer", #h) : Err(N_E_ARGUMENT_NULL, #h " is null", #h)

N_API void *NStubBufferPtr(HNObject hBuffer, size_t *pSize)
{
	BufferObj *b = AsBuffer(hBuffer);
	if (pSize) *pSize = b ? b->size : 0;
	return b ? b->ptr : nullptr;
}

N_API NResult NBufferCreate(size_t size, HNObject *ph)
{
	OUT_ARG(ph);
	*ph = NewBuffer(nullptr, size);
	return N_OK;
}

N_API NResult NBufferCreateFromPtr(void *ptr, size_t size, NBool ownsPtr, HNObject *ph)
{
	OUT_ARG(ph);
	if (!ptr && size) return Err(N_E_ARGUMENT_NULL, "ptr is null", "ptr");
	BufferObj *b = new BufferObj(Type("NBuffer"));
	b->ptr = (uint8_t *)ptr;
	b->size = size;
	b->owns = ownsPtr != 0;
	*ph = b;
	return N_OK;
}

N_API NResult NBufferCreateFromPtrEx(void *ptr, size_t size, int32_t ptrType, HNObject *ph)
{
	// NMemoryType: None(0) does not own; Default/Aligned/Standard (1..3) are this allocator's
	if (ptrType < 0 || (ptrType > 5 && ptrType != 15)) return Err(N_E_INVALID_ENUM_ARGUMENT, "Invalid memory type", "ptrType");
	if (ptrType >= 4) return Err(N_E_NOT_SUPPORTED, "Windows memory types are not supported here");
	return NBufferCreateFromPtr(ptr, size, ptrType != 0, ph);
}

N_API NResult NBufferCreateFromPtrWithFree(void *ptr, size_t size, HNCallback hFree, HNObject *ph)
{
	NResult r = NBufferCreateFromPtr(ptr, size, 0, ph);
	if (r < 0) return r;
	As<BufferObj>(*ph)->hFree = CbRef(hFree);
	return N_OK;
}

N_API NResult NBufferCreateFromBuffer(HNObject hSrc, size_t offset, size_t size, HNObject *ph)
{
	BUFFER_ARG(hSrc, s);
	OUT_ARG(ph);
	if (offset > s->size || size > s->size - offset) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "offset and size are outside the source buffer", "size");
	BufferObj *b = new BufferObj(Type("NBuffer"));
	b->ptr = s->ptr + offset;
	b->size = size;
	b->owns = false;
	b->parent = hSrc;
	++hSrc->refs;
	*ph = b;
	return N_OK;
}

N_API NResult NBufferGetEmpty(HNObject *ph)
{
	OUT_ARG(ph);
	static HNObject empty = nullptr;
	if (!empty)
	{
		empty = NewBuffer(nullptr, 0);
		empty->immortal = true;
	}
	*ph = empty;
	return N_OK;
}

N_API NResult NBufferGetPtr(HNObject h, void **pValue)
{
	BUFFER_ARG(h, b);
	OUT_ARG(pValue);
	*pValue = b->ptr;
	return N_OK;
}

N_API NResult NBufferGetSize(HNObject h, size_t *pValue)
{
	BUFFER_ARG(h, b);
	OUT_ARG(pValue);
	*pValue = b->size;
	return N_OK;
}

static NResult Range(size_t offset, size_t size, size_t total, const char *param)
{
	if (offset > total || size > total - offset)
		return Err(N_E_ARGUMENT_OUT_OF_RANGE, "Offset " + std::to_string(offset) + " and size " + std::to_string(size) + " exceed the buffer size " + std::to_string(total), param);
	return N_OK;
}

N_API NResult NBufferCopy(HNObject hSrc, size_t srcOffset, HNObject hDst, size_t dstOffset, size_t size)
{
	BUFFER_ARG(hSrc, s);
	BUFFER_ARG(hDst, d);
	NResult r = Range(srcOffset, size, s->size, "srcOffset");
	if (r >= 0) r = Range(dstOffset, size, d->size, "dstOffset");
	if (r < 0) return r;
	if (size) memmove(d->ptr + dstOffset, s->ptr + srcOffset, size);
	return N_OK;
}

N_API NResult NBufferCopyTo(HNObject hSrc, HNObject hDst, size_t dstOffset)
{
	BUFFER_ARG(hSrc, s);
	return NBufferCopy(hSrc, 0, hDst, dstOffset, s->size);
}

N_API NResult NBufferCopyFromPtr(HNObject h, const void *pSrc, size_t srcSize, size_t offset)
{
	BUFFER_ARG(h, b);
	if (!pSrc && srcSize) return Err(N_E_ARGUMENT_NULL, "pSrcBuffer is null", "pSrcBuffer");
	NResult r = Range(offset, srcSize, b->size, "offset");
	if (r < 0) return r;
	if (srcSize) memmove(b->ptr + offset, pSrc, srcSize);
	return N_OK;
}

N_API NResult NBufferCopyToPtrRange(HNObject h, size_t offset, void *pDst, size_t dstSize, size_t size)
{
	BUFFER_ARG(h, b);
	if (!pDst && size) return Err(N_E_ARGUMENT_NULL, "pDstBuffer is null", "pDstBuffer");
	NResult r = Range(offset, size, b->size, "offset");
	if (r < 0) return r;
	if (size > dstSize) return Err(N_E_ARGUMENT, "The destination is too small", "dstBufferSize");
	if (size) memmove(pDst, b->ptr + offset, size);
	return N_OK;
}

N_API NResult NBufferCopyToPtr(HNObject h, void *pDst, size_t dstSize)
{
	BUFFER_ARG(h, b);
	return NBufferCopyToPtrRange(h, 0, pDst, dstSize, b->size);
}

// ---- streams ----

namespace
{
struct StreamObj : NStubObject_
{
	bool canRead = true, canWrite = true, canSeek = true;
	StreamObj(TypeObj *t) : NStubObject_(t) {}
	virtual NResult Read(void *, size_t, size_t *pRead) { *pRead = 0; return N_OK; }
	virtual NResult Write(const void *, size_t) { return N_OK; }
	virtual NResult GetLength(int64_t *v) { *v = 0; return N_OK; }
	virtual NResult SetLength(int64_t) { return N_OK; }
	virtual NResult GetPosition(int64_t *v) { *v = 0; return N_OK; }
	virtual NResult SetPosition(int64_t) { return N_OK; }
	virtual NResult Flush() { return N_OK; }
	virtual NResult ReadByte(int32_t *v)
	{
		uint8_t b;
		size_t n = 0;
		NResult r = Read(&b, 1, &n);
		if (r < 0) return r;
		*v = n ? b : -1;
		return N_OK;
	}
	virtual NResult WriteByte(uint8_t b) { return Write(&b, 1); }
};

static StreamObj *AsStream(HNObject h) { return IsObject(h) ? As<StreamObj>(h) : nullptr; }

#define STREAM_ARG(h, s) \
	StreamObj *s = AsStream(h); \
	if (!s) return h ? Err(N_E_ARGUMENT, #h " is not a stream", #h) : Err(N_E_ARGUMENT_NULL, #h " is null", #h)

static NResult NotReadable() { return Err(N_E_NOT_SUPPORTED, "Stream does not support reading"); }
static NResult NotWritable() { return Err(N_E_NOT_SUPPORTED, "Stream does not support writing"); }
static NResult NotSeekable() { return Err(N_E_NOT_SUPPORTED, "Stream does not support seeking"); }

struct MemoryStreamObj : StreamObj
{
	HNObject buf = nullptr; // BufferObj holding the bytes (capacity = its size)
	size_t length = 0, position = 0;
	bool growable = true, exposable = true;
	MemoryStreamObj(TypeObj *t) : StreamObj(t) { buf = NewBuffer(nullptr, 0); }
	~MemoryStreamObj() { Unref(buf); }
	BufferObj *B() { return As<BufferObj>(buf); }
	NResult Reserve(size_t cap)
	{
		if (cap <= B()->size) return N_OK;
		if (!growable) return Err(N_E_NOT_SUPPORTED, "Memory stream is not expandable");
		size_t n = std::max(cap, B()->size * 2);
		HNObject nb = NewBuffer(B()->ptr, 0);
		BufferObj *b = As<BufferObj>(nb);
		NFree(b->ptr);
		b->ptr = (uint8_t *)NCAlloc(n);
		b->size = n;
		memcpy(b->ptr, B()->ptr, length);
		Unref(buf);
		buf = nb;
		return N_OK;
	}
	NResult Read(void *p, size_t n, size_t *pRead) override
	{
		if (!canRead) return NotReadable();
		size_t k = position < length ? std::min(n, length - position) : 0;
		if (k) memcpy(p, B()->ptr + position, k);
		position += k;
		*pRead = k;
		return N_OK;
	}
	NResult Write(const void *p, size_t n) override
	{
		if (!canWrite) return NotWritable();
		NResult r = Reserve(position + n);
		if (r < 0) return r;
		if (position > length) memset(B()->ptr + length, 0, position - length);
		if (n) memcpy(B()->ptr + position, p, n);
		position += n;
		if (position > length) length = position;
		return N_OK;
	}
	NResult GetLength(int64_t *v) override { *v = (int64_t)length; return N_OK; }
	NResult SetLength(int64_t v) override
	{
		if (!canWrite) return NotWritable();
		if (v < 0) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "Length is negative", "value");
		NResult r = Reserve((size_t)v);
		if (r < 0) return r;
		if ((size_t)v > length) memset(B()->ptr + length, 0, (size_t)v - length);
		length = (size_t)v;
		if (position > length) position = length;
		return N_OK;
	}
	NResult GetPosition(int64_t *v) override { *v = (int64_t)position; return N_OK; }
	NResult SetPosition(int64_t v) override
	{
		if (v < 0) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "Position is negative", "value");
		position = (size_t)v;
		return N_OK;
	}
	void SaveExtra(std::string &out) override { out.assign((const char *)B()->ptr, length); }
	bool LoadExtra(const uint8_t *&p, const uint8_t *end) override
	{
		size_t n = (size_t)(end - p);
		Reserve(n);
		memcpy(B()->ptr, p, n);
		length = n;
		p = end;
		return true;
	}
};

struct FileStreamObj : StreamObj
{
	int fd = -1;
	bool ownsFd = true;
	FileStreamObj(TypeObj *t) : StreamObj(t) {}
	~FileStreamObj()
	{
		if (fd >= 0 && ownsFd) close(fd);
	}
	NResult IoErr(const char *what)
	{
		int e = errno;
		return Err(e == ENOSPC ? N_E_IO : N_E_IO, std::string(what) + ": " + strerror(e));
	}
	NResult Read(void *p, size_t n, size_t *pRead) override
	{
		if (!canRead) return NotReadable();
		size_t total = 0;
		while (total < n)
		{
			ssize_t k = read(fd, (char *)p + total, n - total);
			if (k < 0) { if (errno == EINTR) continue; return IoErr("read failed"); }
			if (k == 0) break;
			total += (size_t)k;
		}
		*pRead = total;
		return N_OK;
	}
	NResult Write(const void *p, size_t n) override
	{
		if (!canWrite) return NotWritable();
		size_t total = 0;
		while (total < n)
		{
			ssize_t k = write(fd, (const char *)p + total, n - total);
			if (k < 0) { if (errno == EINTR) continue; return IoErr("write failed"); }
			total += (size_t)k;
		}
		return N_OK;
	}
	NResult GetLength(int64_t *v) override
	{
		struct stat st;
		if (fstat(fd, &st) != 0) return IoErr("stat failed");
		*v = st.st_size;
		return N_OK;
	}
	NResult SetLength(int64_t v) override
	{
		if (!canWrite) return NotWritable();
		if (ftruncate(fd, v) != 0) return IoErr("truncate failed");
		return N_OK;
	}
	NResult GetPosition(int64_t *v) override
	{
		off_t o = lseek(fd, 0, SEEK_CUR);
		if (o < 0) return IoErr("seek failed");
		*v = o;
		return N_OK;
	}
	NResult SetPosition(int64_t v) override
	{
		if (lseek(fd, v, SEEK_SET) < 0) return IoErr("seek failed");
		return N_OK;
	}
	NResult Flush() override
	{
		fsync(fd);
		return N_OK;
	}
};

// passes every call through to the inner stream (the OS already buffers)
struct BufferedStreamObj : StreamObj
{
	HNObject inner = nullptr;
	BufferedStreamObj(TypeObj *t) : StreamObj(t) {}
	~BufferedStreamObj() { Unref(inner); }
	StreamObj *I() { return As<StreamObj>(inner); }
	NResult Read(void *p, size_t n, size_t *r) override { return I()->Read(p, n, r); }
	NResult Write(const void *p, size_t n) override { return I()->Write(p, n); }
	NResult GetLength(int64_t *v) override { return I()->GetLength(v); }
	NResult SetLength(int64_t v) override { return I()->SetLength(v); }
	NResult GetPosition(int64_t *v) override { return I()->GetPosition(v); }
	NResult SetPosition(int64_t v) override { return I()->SetPosition(v); }
	NResult Flush() override { return I()->Flush(); }
};

// calls back into the managed stream (IO/NCustomStream.cs); each callback takes its param last
struct CustomStreamObj : StreamObj
{
	HNCallback flush = nullptr, getLength = nullptr, setLength = nullptr, getPosition = nullptr, setPosition = nullptr, seek = nullptr,
		readByte = nullptr, read = nullptr, writeByte = nullptr, write = nullptr;
	CustomStreamObj(TypeObj *t) : StreamObj(t) {}
	~CustomStreamObj()
	{
		for (HNCallback cb : {flush, getLength, setLength, getPosition, setPosition, seek, readByte, read, writeByte, write}) CbUnref(cb);
	}
	static NResult Missing() { return Err(N_E_NOT_SUPPORTED, "The custom stream does not support this operation"); }
	NResult Read(void *p, size_t n, size_t *pRead) override
	{
		if (!canRead) return NotReadable();
		if (!read) return Missing();
		return ((NResult(*)(void *, size_t, size_t *, void *))read->proc)(p, n, pRead, read->param);
	}
	NResult Write(const void *p, size_t n) override
	{
		if (!canWrite) return NotWritable();
		if (!write) return Missing();
		return ((NResult(*)(const void *, size_t, void *))write->proc)(p, n, write->param);
	}
	NResult ReadByte(int32_t *v) override
	{
		if (!canRead) return NotReadable();
		if (!readByte) return StreamObj::ReadByte(v);
		return ((NResult(*)(int32_t *, void *))readByte->proc)(v, readByte->param);
	}
	NResult WriteByte(uint8_t b) override
	{
		if (!canWrite) return NotWritable();
		if (!writeByte) return StreamObj::WriteByte(b);
		return ((NResult(*)(uint8_t, void *))writeByte->proc)(b, writeByte->param);
	}
	NResult GetLength(int64_t *v) override
	{
		if (!getLength) return Missing();
		return ((NResult(*)(int64_t *, void *))getLength->proc)(v, getLength->param);
	}
	NResult SetLength(int64_t v) override
	{
		if (!setLength) return Missing();
		return ((NResult(*)(int64_t, void *))setLength->proc)(v, setLength->param);
	}
	NResult GetPosition(int64_t *v) override
	{
		if (!getPosition) return Missing();
		return ((NResult(*)(int64_t *, void *))getPosition->proc)(v, getPosition->param);
	}
	NResult SetPosition(int64_t v) override
	{
		if (!setPosition) return Missing();
		return ((NResult(*)(int64_t, void *))setPosition->proc)(v, setPosition->param);
	}
	NResult Flush() override
	{
		if (!flush) return N_OK;
		return ((NResult(*)(void *))flush->proc)(flush->param);
	}
};

}

NStubObject_ *NewStreamOfType(TypeObj *t)
{
	if (TypeIs(t, Type("NMemoryStream"))) return new MemoryStreamObj(t);
	if (TypeIs(t, Type("NFileStream"))) return new FileStreamObj(t);
	if (TypeIs(t, Type("NBufferedStream"))) return new BufferedStreamObj(t);
	if (TypeIs(t, Type("NCustomStream"))) return new CustomStreamObj(t);
	return new StreamObj(t);
}

NResult ncore::StreamRead(HNObject h, void *buf, size_t size, size_t *pRead)
{
	STREAM_ARG(h, s);
	size_t n = 0;
	NResult r = s->Read(buf, size, &n);
	if (pRead) *pRead = n;
	return r;
}

NResult ncore::StreamWrite(HNObject h, const void *buf, size_t size)
{
	STREAM_ARG(h, s);
	return s->Write(buf, size);
}

N_API NResult NStubStreamRead(HNObject hStream, void *buf, size_t size, size_t *pRead) { return StreamRead(hStream, buf, size, pRead); }
N_API NResult NStubStreamWrite(HNObject hStream, const void *buf, size_t size) { return StreamWrite(hStream, buf, size); }

N_API NResult NStreamGetNull(HNObject *ph)
{
	OUT_ARG(ph);
	static HNObject null = nullptr;
	if (!null)
	{
		null = new StreamObj(Type("NStream"));
		null->immortal = true;
	}
	*ph = null;
	return N_OK;
}

N_API NResult NStreamSynchronized(HNObject h, HNObject *ph)
{
	STREAM_ARG(h, s);
	OUT_ARG(ph);
	++h->refs;
	*ph = h;
	return N_OK;
}

N_API NResult NStreamRead(HNObject h, void *p, size_t n, size_t *pRead)
{
	STREAM_ARG(h, s);
	OUT_ARG(pRead);
	if (!p && n) return Err(N_E_ARGUMENT_NULL, "pBuffer is null", "pBuffer");
	*pRead = 0;
	return s->Read(p, n, pRead);
}

N_API NResult NStreamReadN(HNObject h, HNObject hBuffer, size_t *pRead)
{
	BUFFER_ARG(hBuffer, b);
	return NStreamRead(h, b->ptr, b->size, pRead);
}

N_API NResult NStreamWrite(HNObject h, const void *p, size_t n)
{
	STREAM_ARG(h, s);
	if (!p && n) return Err(N_E_ARGUMENT_NULL, "pBuffer is null", "pBuffer");
	return s->Write(p, n);
}

N_API NResult NStreamWriteN(HNObject h, HNObject hBuffer)
{
	BUFFER_ARG(hBuffer, b);
	return NStreamWrite(h, b->ptr, b->size);
}

N_API NResult NStreamReadByte(HNObject h, int32_t *pValue)
{
	STREAM_ARG(h, s);
	OUT_ARG(pValue);
	return s->ReadByte(pValue);
}

N_API NResult NStreamWriteByte(HNObject h, uint8_t value)
{
	STREAM_ARG(h, s);
	return s->WriteByte(value);
}

#define STREAM_BOOL(fn, field) \
	N_API NResult fn(HNObject h, NBool *pValue) \
	{ \
		STREAM_ARG(h, s); \
		OUT_ARG(pValue); \
		*pValue = s->field; \
		return N_OK; \
	}
STREAM_BOOL(NStreamCanRead, canRead)
STREAM_BOOL(NStreamCanWrite, canWrite)
STREAM_BOOL(NStreamCanSeek, canSeek)

N_API NResult NStreamFlush(HNObject h)
{
	STREAM_ARG(h, s);
	return s->Flush();
}

N_API NResult NStreamGetLength(HNObject h, int64_t *pValue)
{
	STREAM_ARG(h, s);
	OUT_ARG(pValue);
	if (!s->canSeek) return NotSeekable();
	return s->GetLength(pValue);
}

N_API NResult NStreamSetLength(HNObject h, int64_t value)
{
	STREAM_ARG(h, s);
	if (!s->canSeek) return NotSeekable();
	return s->SetLength(value);
}

N_API NResult NStreamGetPosition(HNObject h, int64_t *pValue)
{
	STREAM_ARG(h, s);
	OUT_ARG(pValue);
	if (!s->canSeek) return NotSeekable();
	return s->GetPosition(pValue);
}

N_API NResult NStreamSetPosition(HNObject h, int64_t value)
{
	STREAM_ARG(h, s);
	if (!s->canSeek) return NotSeekable();
	if (value < 0) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "Position is negative", "value");
	return s->SetPosition(value);
}

// SeekOrigin: Begin, Current, End
N_API NResult NStreamSeek(HNObject h, int64_t offset, int32_t origin)
{
	STREAM_ARG(h, s);
	if (!s->canSeek) return NotSeekable();
	if (CustomStreamObj *c = As<CustomStreamObj>(h))
		if (c->seek) return ((NResult(*)(int64_t, int32_t, void *))c->seek->proc)(offset, origin, c->seek->param);
	int64_t base = 0;
	NResult r = N_OK;
	if (origin == 1) r = s->GetPosition(&base);
	else if (origin == 2) r = s->GetLength(&base);
	else if (origin != 0) return Err(N_E_INVALID_ENUM_ARGUMENT, "Invalid seek origin", "origin");
	if (r < 0) return r;
	if (base + offset < 0) return Err(N_E_IO, "An attempt was made to move the position before the beginning of the stream");
	return s->SetPosition(base + offset);
}

N_API NResult NStreamCopyToWithBufferSize(HNObject h, HNObject hDst, size_t bufferSize)
{
	STREAM_ARG(h, s);
	STREAM_ARG(hDst, d);
	if (!bufferSize) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "bufferSize is zero", "bufferSize");
	std::vector<uint8_t> buf(bufferSize);
	for (;;)
	{
		size_t n = 0;
		NResult r = s->Read(buf.data(), buf.size(), &n);
		if (r < 0) return r;
		if (!n) return N_OK;
		r = d->Write(buf.data(), n);
		if (r < 0) return r;
	}
}

N_API NResult NStreamCopyTo(HNObject h, HNObject hDst) { return NStreamCopyToWithBufferSize(h, hDst, 81920); }

// ---- memory streams ----

static MemoryStreamObj *NewMemoryStream() { return new MemoryStreamObj(Type("NMemoryStream")); }

N_API NResult NMemoryStreamCreate(HNObject *ph)
{
	OUT_ARG(ph);
	*ph = NewMemoryStream();
	return N_OK;
}

N_API NResult NMemoryStreamCreateWithCapacity(size_t capacity, HNObject *ph)
{
	OUT_ARG(ph);
	MemoryStreamObj *m = NewMemoryStream();
	m->Reserve(capacity);
	*ph = m;
	return N_OK;
}

// FileAccess: Read 1, Write 2, ReadWrite 3
N_API NResult NMemoryStreamCreateFromBufferN(HNObject hBuffer, int32_t access, NBool exposable, HNObject *ph)
{
	BUFFER_ARG(hBuffer, b);
	OUT_ARG(ph);
	if (access < 1 || access > 3) return Err(N_E_INVALID_ENUM_ARGUMENT, "Invalid file access", "access");
	MemoryStreamObj *m = NewMemoryStream();
	Unref(m->buf);
	m->buf = hBuffer;
	++hBuffer->refs;
	m->length = b->size;
	m->growable = false;
	m->exposable = exposable != 0;
	m->canRead = (access & 1) != 0;
	m->canWrite = (access & 2) != 0;
	*ph = m;
	return N_OK;
}

static MemoryStreamObj *AsMemory(HNObject h) { return IsObject(h) ? As<MemoryStreamObj>(h) : nullptr; }
#define MEMORY_ARG(h) \
	MemoryStreamObj *m = AsMemory(h); \
	if (!m) return h ? Err(N_E_ARGUMENT, "hStream is not a memory stream", "hStream") : Err(N_E_ARGUMENT_NULL, "hStream is null", "hStream")

N_API NResult NMemoryStreamGetBuffer(HNObject h, HNObject *ph)
{
	MEMORY_ARG(h);
	OUT_ARG(ph);
	if (!m->exposable) return Err(N_E_INVALID_OPERATION, "The buffer of this memory stream is not exposable");
	++m->buf->refs;
	*ph = m->buf;
	return N_OK;
}

N_API NResult NMemoryStreamWriteTo(HNObject h, HNObject hDst)
{
	MEMORY_ARG(h);
	return StreamWrite(hDst, m->B()->ptr, m->length);
}

N_API NResult NMemoryStreamGetCapacity(HNObject h, size_t *pValue)
{
	MEMORY_ARG(h);
	OUT_ARG(pValue);
	*pValue = m->B()->size;
	return N_OK;
}

N_API NResult NMemoryStreamSetCapacity(HNObject h, size_t value)
{
	MEMORY_ARG(h);
	if (value < m->length) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "Capacity is less than the current length", "value");
	if (!m->growable) return value == m->B()->size ? N_OK : Err(N_E_NOT_SUPPORTED, "Memory stream is not expandable");
	if (value <= m->B()->size) return N_OK;
	return m->Reserve(value);
}

N_API NResult NMemoryStreamGetPositionPtr(HNObject h, void **pValue)
{
	MEMORY_ARG(h);
	OUT_ARG(pValue);
	*pValue = m->B()->ptr + m->position;
	return N_OK;
}

N_API NResult NMemoryStreamSetPositionPtr(HNObject h, void *value)
{
	MEMORY_ARG(h);
	uint8_t *p = (uint8_t *)value;
	if (p < m->B()->ptr || p > m->B()->ptr + m->B()->size) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "The pointer is outside the stream buffer", "value");
	m->position = (size_t)(p - m->B()->ptr);
	return N_OK;
}

// ---- file streams ----

static NResult FileErr(int e, const std::string &path)
{
	switch (e)
	{
	case ENOENT: return Err(N_E_FILE_NOT_FOUND, "Could not find file '" + path + "'", path.c_str());
	case ENOTDIR: return Err(N_E_DIRECTORY_NOT_FOUND, "Could not find a part of the path '" + path + "'", path.c_str());
	case ENAMETOOLONG: return Err(N_E_PATH_TOO_LONG, "The path is too long: '" + path + "'", path.c_str());
	case EACCES: case EPERM: return Err(N_E_SECURITY, "Access to the path '" + path + "' is denied");
	case EEXIST: return Err(N_E_IO, "The file '" + path + "' already exists");
	default: return Err(N_E_IO, "'" + path + "': " + strerror(e));
	}
}

// FileMode: CreateNew 1, Create 2, Open 3, OpenOrCreate 4, Truncate 5, Append 6; FileAccess: Read 1, Write 2, ReadWrite 3
static NResult OpenFile(HNString hPath, int32_t mode, int32_t access, HNObject *ph)
{
	OUT_ARG(ph);
	if (!hPath) return Err(N_E_ARGUMENT_NULL, "path is null", "path");
	std::string path = StrOf(hPath);
	if (path.empty()) return Err(N_E_ARGUMENT, "Empty path name is not legal", "path");
	if (mode < 1 || mode > 6) return Err(N_E_INVALID_ENUM_ARGUMENT, "Invalid file mode", "mode");
	if (access < 1 || access > 3) return Err(N_E_INVALID_ENUM_ARGUMENT, "Invalid file access", "access");
	int flags = access == 1 ? O_RDONLY : access == 2 ? O_WRONLY : O_RDWR;
	switch (mode)
	{
	case 1: flags |= O_CREAT | O_EXCL; break;
	case 2: flags |= O_CREAT | O_TRUNC; break;
	case 4: flags |= O_CREAT; break;
	case 5: flags |= O_TRUNC; break;
	case 6: flags |= O_CREAT | O_APPEND; break;
	}
	if ((mode == 5 || mode == 6 || mode == 2 || mode == 1) && access == 1)
		return Err(N_E_ARGUMENT, "The file mode requires write access", "access");
	int fd = open(path.c_str(), flags | O_CLOEXEC, 0644);
	if (fd < 0) return FileErr(errno, path);
	FileStreamObj *f = new FileStreamObj(Type("NFileStream"));
	f->fd = fd;
	f->canRead = (access & 1) != 0;
	f->canWrite = (access & 2) != 0;
	NStubSet(f, "Name", NSK_STR, path.c_str(), 0);
	*ph = f;
	return N_OK;
}

N_API NResult NFileStreamCreateN(HNString hPath, int32_t mode, HNObject *ph) { return OpenFile(hPath, mode, mode == 6 ? 2 : 3, ph); }
N_API NResult NFileStreamCreateWithAccessN(HNString hPath, int32_t mode, int32_t access, HNObject *ph) { return OpenFile(hPath, mode, access, ph); }
N_API NResult NFileStreamCreateWithAccessAndShareN(HNString hPath, int32_t mode, int32_t access, int32_t, HNObject *ph) { return OpenFile(hPath, mode, access, ph); }
N_API NResult NFileStreamCreateWithAccessShareAndBufferSizeN(HNString hPath, int32_t mode, int32_t access, int32_t, size_t, HNObject *ph) { return OpenFile(hPath, mode, access, ph); }

N_API NResult NFileStreamCreateFromOSHandle(intptr_t handle, NBool ownsHandle, int32_t access, HNObject *ph)
{
	OUT_ARG(ph);
	if (handle < 0) return Err(N_E_ARGUMENT, "Invalid handle", "handle");
	FileStreamObj *f = new FileStreamObj(Type("NFileStream"));
	f->fd = (int)handle;
	f->ownsFd = ownsHandle != 0;
	f->canRead = (access & 1) != 0;
	f->canWrite = (access & 2) != 0;
	f->canSeek = lseek(f->fd, 0, SEEK_CUR) >= 0;
	*ph = f;
	return N_OK;
}

N_API NResult NFileStreamCreateFromOSHandleWithBufferSize(intptr_t handle, NBool ownsHandle, int32_t access, size_t, HNObject *ph)
{
	return NFileStreamCreateFromOSHandle(handle, ownsHandle, access, ph);
}

N_API NResult NFileStreamGetOSHandle(HNObject h, intptr_t *pHandle)
{
	FileStreamObj *f = IsObject(h) ? As<FileStreamObj>(h) : nullptr;
	if (!f) return Err(N_E_ARGUMENT, "hStream is not a file stream", "hStream");
	OUT_ARG(pHandle);
	*pHandle = f->fd;
	return N_OK;
}

// ---- buffered and custom streams ----

N_API NResult NBufferedStreamCreateWithBufferSize(HNObject hInner, size_t bufferSize, HNObject *ph)
{
	STREAM_ARG(hInner, s);
	OUT_ARG(ph);
	if (!bufferSize) return Err(N_E_ARGUMENT_OUT_OF_RANGE, "bufferSize is zero", "bufferSize");
	BufferedStreamObj *b = new BufferedStreamObj(Type("NBufferedStream"));
	b->inner = hInner;
	++hInner->refs;
	b->canRead = s->canRead;
	b->canWrite = s->canWrite;
	b->canSeek = s->canSeek;
	*ph = b;
	return N_OK;
}

N_API NResult NBufferedStreamCreate(HNObject hInner, HNObject *ph) { return NBufferedStreamCreateWithBufferSize(hInner, 4096, ph); }

N_API NResult NCustomStreamCreateN(NBool canRead, NBool canWrite, NBool canSeek, HNCallback hFlush, HNCallback hGetLength, HNCallback hSetLength,
	HNCallback hGetPosition, HNCallback hSetPosition, HNCallback hSeek, HNCallback hReadByte, HNCallback hRead, HNCallback hWriteByte,
	HNCallback hWrite, HNObject *ph)
{
	OUT_ARG(ph);
	CustomStreamObj *c = new CustomStreamObj(Type("NCustomStream"));
	c->canRead = canRead != 0;
	c->canWrite = canWrite != 0;
	c->canSeek = canSeek != 0;
	c->flush = CbRef(hFlush);
	c->getLength = CbRef(hGetLength);
	c->setLength = CbRef(hSetLength);
	c->getPosition = CbRef(hGetPosition);
	c->setPosition = CbRef(hSetPosition);
	c->seek = CbRef(hSeek);
	c->readByte = CbRef(hReadByte);
	c->read = CbRef(hRead);
	c->writeByte = CbRef(hWriteByte);
	c->write = CbRef(hWrite);
	*ph = c;
	return N_OK;
}

// ---- whole files ----

N_API NResult NFileExistsN(HNString hPath, NBool *pValue)
{
	OUT_ARG(pValue);
	struct stat st;
	*pValue = hPath && stat(StrOf(hPath).c_str(), &st) == 0 && S_ISREG(st.st_mode);
	return N_OK;
}

N_API NResult NDirectoryExistsN(HNString hPath, NBool *pValue)
{
	OUT_ARG(pValue);
	struct stat st;
	*pValue = hPath && stat(StrOf(hPath).c_str(), &st) == 0 && S_ISDIR(st.st_mode);
	return N_OK;
}

// NFileAttributes follow System.IO.FileAttributes: ReadOnly 1, Hidden 2, Directory 0x10, Normal 0x80
N_API NResult NFileGetAttributesN(HNString hPath, int32_t *pValue)
{
	OUT_ARG(pValue);
	if (!hPath) return Err(N_E_ARGUMENT_NULL, "path is null", "path");
	std::string path = StrOf(hPath);
	struct stat st;
	if (stat(path.c_str(), &st) != 0) return FileErr(errno, path);
	int32_t a = 0;
	if (S_ISDIR(st.st_mode)) a |= 0x10;
	if (access(path.c_str(), W_OK) != 0) a |= 1;
	size_t slash = path.find_last_of('/');
	if (path[slash == std::string::npos ? 0 : slash + 1] == '.') a |= 2;
	*pValue = a ? a : 0x80;
	return N_OK;
}

N_API NResult NFileDeleteN(HNString hPath)
{
	if (!hPath) return Err(N_E_ARGUMENT_NULL, "path is null", "path");
	std::string path = StrOf(hPath);
	if (unlink(path.c_str()) != 0 && errno != ENOENT) return FileErr(errno, path);
	return N_OK;
}

N_API NResult NFileReadAllBytesN(HNString hPath, HNObject *ph)
{
	HNObject hs;
	NResult r = OpenFile(hPath, 3, 1, &hs);
	if (r < 0) return r;
	int64_t len = 0;
	As<StreamObj>(hs)->GetLength(&len);
	HNObject b = NewBuffer(nullptr, (size_t)len);
	size_t n = 0;
	r = As<StreamObj>(hs)->Read(As<BufferObj>(b)->ptr, (size_t)len, &n);
	Unref(hs);
	if (r < 0)
	{
		Unref(b);
		return r;
	}
	*ph = b;
	return N_OK;
}

N_API NResult NFileWriteAllBytesN(HNString hPath, HNObject hContent)
{
	BufferObj *b = AsBuffer(hContent);
	if (!b && hContent) return Err(N_E_ARGUMENT, "hContent is not a buffer", "hContent");
	HNObject hs;
	NResult r = OpenFile(hPath, 2, 2, &hs);
	if (r < 0) return r;
	if (b) r = As<StreamObj>(hs)->Write(b->ptr, b->size);
	Unref(hs);
	return r;
}

// ---- IO enum checks ----

N_API int32_t NByteOrderGetSystem(void) { return 0; } // NByteOrder: LittleEndian 0, BigEndian 1
N_API NBool NByteOrderIsValid(int32_t v) { return v == 0 || v == 1; }
N_API NBool NByteOrderIsReverse(int32_t v) { return v != NByteOrderGetSystem(); }
N_API NBool NSeekOriginIsValid(int32_t v) { return v >= 0 && v <= 2; }
N_API NBool NFileModeIsValid(int32_t v) { return v >= 1 && v <= 6; }
N_API NBool NFileAccessIsValid(int32_t v) { return v >= 1 && v <= 3; }
N_API NBool NFileShareIsValid(int32_t v) { return v >= 0 && (v & ~0x17) == 0; }
