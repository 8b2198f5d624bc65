/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the record getters of the
 * multi-record templates (NFTemplate, NLTemplate, NETemplate, NSTemplate). Records are added by
 * the generated Add/Insert/Set exports to the template's "Record" list; GetRecordEx reads that
 * same list (its name carries an "Ex" that the other exports of the collection do not).
 */
#include "NCoreStub.h"

#define BIO_API extern "C" NSTUB_EXPORT

static NResult GetRecord(HNObject hTemplate, int32_t index, HNObject *phValue)
{
	NResult r = NStubCheckObject(hTemplate, NULL, "hTemplate");
	if (r < 0) return r;
	if (!phValue) return NStubErrorNull("value");
	return NStubListGet(hTemplate, "Record", index, NSK_OBJ, phValue, sizeof(HNObject));
}

BIO_API NResult NFTemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }
BIO_API NResult NLTemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }
BIO_API NResult NETemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }
BIO_API NResult NSTemplateGetRecordEx(HNObject hTemplate, int32_t index, HNObject *phValue) { return GetRecord(hTemplate, index, phValue); }
