/*
 * Stand-in for the product's NBiometricClient library (libNBiometricClient.so), written from the
 * managed callers in Neurotec.Biometrics.Client/src: the internal declarations its hand-written parts share.
 * The client is an engine object (the plain engine stand-in of libNBiometrics.so does its work),
 * captures through the device stand-in (libNDevices.so), keeps its database in SQLite (Debian's
 * libsqlite3) or ODBC (unixODBC) and stores its remote connections with their settings. Every export
 * not written here is a generated weak default over the NCore store.
 */
#ifndef NBIOMETRICCLIENT_STUB_H
#define NBIOMETRICCLIENT_STUB_H

#include "NCoreStub.h"
#include <sqlite3.h>
#include <string>
#include <vector>

#define NBC_API extern "C" NSTUB_EXPORT

/* Exports of the NCore stand-in that its public header leaves out. */
extern "C" {
NResult NCallbackCreateRaw(void *pProc, void *pParam, HNCallback *ph);
NResult NValueCreateFromInt32(int32_t value, uint32_t attributes, HNObject *ph);
}

namespace nbc {

/* NBiometricStatus values of the managed enum. */
enum { BS_NONE = 0, BS_OK = 1, BS_CANCELED = 2, BS_TIMEOUT = 3, BS_OBJECT_MISSING = 21, BS_SOURCE_NOT_FOUND = 501 };
/* NDeviceType flags of the device stand-in. */
enum { DT_CAMERA = 1 << 0, DT_FSCANNER = 1 << 2, DT_PALM = 1 << 4, DT_IRIS = 1 << 5, DT_SIGNATURE = 1 << 8 };

void *Symbol(const char *lib, const char *name); /* export of lib<lib>.so beside this library, or NULL */
template <typename F> F Fn(const char *lib, const char *name) { return (F)Symbol(lib, name); }
NResult Err(NResult code, const std::string &message);

/* The first device of the kind in the device manager's list (borrowed), or NULL. */
HNObject FindDevice(HNObject hDeviceManager, int32_t kind, int32_t notKind);
NResult NewDeviceManager(HNObject *phDeviceManager);

/* SQLite: opens (creating) the file, runs new SQL with text/blob/int parameters. */
NResult OpenDb(const char *fileName, sqlite3 **ppDb);
NResult DbError(sqlite3 *db, const char *what);
/* ODBC (Odbc.cpp): the client's gallery from and to the connection's database. */
NResult OdbcLoadGallery(HNObject hClient, HNObject hConnection);
NResult OdbcSaveGallery(HNObject hClient, HNObject hConnection);

/* A fingerprint record (NFRecord of the NBiometrics stand-in) computed from an image's pixels, its quality 0-100. */
NResult RecordFromImage(HNObject hImage, HNObject *phRecord, int32_t *pQuality);
NResult ImageToBytes(HNObject hImage, std::string &bytes); /* width, height and 8-bit grayscale pixels */
NResult ImageFromBytes(const std::string &bytes, HNObject *phImage);
NResult SaveObject(HNObject h, std::string &bytes);       /* the NCore format */
NResult LoadObject(const std::string &bytes, HNObject *ph);

} // namespace nbc

#endif
