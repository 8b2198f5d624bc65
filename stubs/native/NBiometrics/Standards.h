/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the helpers that the standards
 * files (StandardsAN.cpp, StandardsBdif.cpp, StandardsCbeff.cpp) share. Records are NCore objects;
 * their values live in the property store under the names the generated Get/Set exports use, and
 * a record saved and loaded back is the NCore save format of the object (one private byte format
 * per record kind, the type name first).
 */
#ifndef NBIOMETRICS_STANDARDS_H
#define NBIOMETRICS_STANDARDS_H

#include "NCoreStub.h"
#include <string>
#include <vector>

#define BIO_API extern "C" NSTUB_EXPORT

typedef NResult (*StdTypeOfProc)(HNObject *phType);

// Item layouts of the managed structs (Neurotec.Biometrics/src).
struct StdNFMinutia { uint16_t x, y; int32_t type; uint8_t rawAngle, quality, curvature, g; };      // NFMinutia
struct StdNFCore { uint16_t x, y; int32_t rawAngle; };                                             // NFCore
struct StdNFDelta { uint16_t x, y; int32_t rawAngle1, rawAngle2, rawAngle3; };                     // NFDelta
struct StdFmrMinutia { uint16_t x, y; int32_t type; uint8_t angle, quality; };                     // FmrMinutia
struct StdFmrCore { uint16_t x, y; int32_t angle; };                                               // FmrCore
struct StdFmrDelta { uint16_t x, y; int32_t angle1, angle2, angle3; };                             // FmrDelta
struct StdANFPMinutia { uint32_t x, y; double theta; int32_t type; };                             // ANFPMinutia (x, y in 0.01 mm, theta in radians)
struct StdANFPoint { uint32_t x, y; };                                                             // ANFCore, ANFDelta
struct StdNeighbor { int32_t index; uint8_t ridgeCount, pad[3]; };                                // NFMinutiaNeighbor, BdifFPMinutiaNeighbor

enum { StdBdifIso = 0, StdBdifAnsi = 1 };

// A new object of the type its TypeOf export gives (owned), or NULL.
HNObject StdNew(StdTypeOfProc typeOf);
// Object handles of the list `name` (each +1: release with StdRelease).
std::vector<HNObject> StdItems(HNObject h, const char *name);
void StdRelease(std::vector<HNObject> &items);
// Appends an object to the list `name` of owner and makes owner its owner.
NResult StdAppend(HNObject owner, const char *name, HNObject item);
template <typename T> std::vector<T> StdStructs(HNObject h, const char *name)
{
	std::vector<T> out(NStubListCount(h, name));
	for (size_t i = 0; i < out.size(); i++) NStubListGet(h, name, (int32_t)i, NSK_BLOB, &out[i], sizeof(T));
	return out;
}
template <typename T> void StdAddStruct(HNObject h, const char *name, const T &v) { NStubListInsert(h, name, -1, NSK_BLOB, &v, sizeof(T)); }
void StdSetVersion(HNObject h, uint16_t version);
uint16_t StdGetVersion(HNObject h);
// Saves h into a new NBuffer (owned).
NResult StdSaveToBuffer(HNObject h, HNObject *phBuffer);
// Loads the saved `typeOf` object in the bytes and gives its children their owners again.
NResult StdLoad(StdTypeOfProc typeOf, const void *data, size_t size, size_t *pRead, HNObject *ph);
void StdFixOwners(HNObject h);

// Keeps the list `list` of every `typeOf` record (item i: the `slots` neighbours of minutia i; the items after the last
// one set may be missing) in step with the record's minutiae collection (Templates.cpp): an item follows its minutia
// when minutiae are inserted or removed, the indexes in it are renumbered, and one naming a removed minutia (or, after
// a reset such as Clear, every one) becomes empty (index -1, ridge count `emptyRidgeCount`).
void StdFollowMinutiae(StdTypeOfProc typeOf, const char *list, int32_t slots, uint8_t emptyRidgeCount);

// A new record of type `number` appended to an ANTemplate (StandardsAN.cpp).
NResult StdANAddRecord(HNObject hTemplate, int number, HNObject *phRecord);
// Images through the NMedia stand-in (StandardsImages.cpp): encoded by an ANImageCompressionAlgorithm, decoded from any format it reads.
NResult StdEncodeImage(HNObject hImage, int32_t compression, HNObject *phBuffer);
NResult StdDecodeImage(HNObject hBuffer, HNObject *phImage);
// An export of libNMedia.so beside this library, or NULL.
void *StdMediaSymbol(const char *name);

// The bytes of a file (N_E_FILE_NOT_FOUND when it cannot be opened) and the rest of a stream (StandardsAN.cpp).
NResult StdReadFile(const char *fileName, std::string &data);
NResult StdReadStream(HNObject hStream, std::string &data);
// An NTemplate whose Fingers NFTemplate holds the finger records (StandardsAN.cpp).
HNObject StdNewNTemplate(const std::vector<HNObject> &nfRecords);

// Finger conversions (StandardsBdif.cpp): NFRecord <-> FmrFingerView / FMCRecord item lists.
void StdNFToFmr(HNObject nf, HNObject target, int standard);
void StdFmrToNF(HNObject source, int standard, HNObject nf);
HNObject StdNewNFRecord(uint16_t width, uint16_t height, uint16_t horzResolution, uint16_t vertResolution);
HNObject StdNewFMRecord(int standard, uint16_t version, const std::vector<HNObject> &nfRecords);
// The NFRecord of one finger view of an FMRecord.
HNObject StdFmrViewToNF(HNObject hFM, HNObject hView);
// The NFRecords of an NTemplate (its Fingers NFTemplate), each +1.
std::vector<HNObject> StdTemplateFingers(HNObject hNTemplate);

extern "C"
{
	NResult ANTemplateTypeOf(HNObject *);
	NResult ANRecordTypeTypeOf(HNObject *);
	NResult ANFieldTypeOf(HNObject *);
	NResult ANSubFieldTypeOf(HNObject *);
	NResult ANType1RecordTypeOf(HNObject *);
	NResult ANType2RecordTypeOf(HNObject *);
	NResult ANType3RecordTypeOf(HNObject *);
	NResult ANType4RecordTypeOf(HNObject *);
	NResult ANType5RecordTypeOf(HNObject *);
	NResult ANType6RecordTypeOf(HNObject *);
	NResult ANType7RecordTypeOf(HNObject *);
	NResult ANType8RecordTypeOf(HNObject *);
	NResult ANType9RecordTypeOf(HNObject *);
	NResult ANType10RecordTypeOf(HNObject *);
	NResult ANType11RecordTypeOf(HNObject *);
	NResult ANType13RecordTypeOf(HNObject *);
	NResult ANType14RecordTypeOf(HNObject *);
	NResult ANType15RecordTypeOf(HNObject *);
	NResult ANType16RecordTypeOf(HNObject *);
	NResult ANType17RecordTypeOf(HNObject *);
	NResult ANType20RecordTypeOf(HNObject *);
	NResult ANType21RecordTypeOf(HNObject *);
	NResult ANType99RecordTypeOf(HNObject *);
	NResult NFRecordTypeOf(HNObject *);
	NResult NFTemplateTypeOf(HNObject *);
	NResult NTemplateTypeOf(HNObject *);
	NResult FMRecordTypeOf(HNObject *);
	NResult FmrFingerViewTypeOf(HNObject *);
	NResult FMCRecordTypeOf(HNObject *);
	NResult FIRecordTypeOf(HNObject *);
	NResult FCRecordTypeOf(HNObject *);
	NResult FcrFaceImageTypeOf(HNObject *);
	NResult FirFingerViewTypeOf(HNObject *);
	NResult IIRecordTypeOf(HNObject *);
	NResult IirIrisImageTypeOf(HNObject *);
	NResult CbeffRecordTypeOf(HNObject *);
}

#endif
