// Stand-in for the product's NLicensing library (libNLicensing.so), written from its managed callers in
// Neurotec.Licensing/src (NLicManDongleUpdateTicketInfo). No licence can be had here and none is made up: the
// licence manager always refuses. Every detail of a dongle update ticket fails with NotActivated (the
// managed NotActivatedException); only the type exports (generated) answer.
#include "NCoreStub.h"

#define NL_API extern "C" NSTUB_EXPORT

namespace
{
	NResult Refuse(HNObject hUpdateTicket)
	{
		NResult r = NStubCheckObject(hUpdateTicket, NStubTypeFind("NLicManDongleUpdateTicketInfo"), "hUpdateTicket");
		if (r < 0) return r;
		return NStubError(N_E_NOT_ACTIVATED, "Licence is not activated: the licence manager refuses to read dongle update tickets");
	}
}

NL_API NResult NLicManDongleUpdateTicketInfoGetNumber(HNObject hUpdateTicket, HNString *phValue)
{
	if (phValue) *phValue = NULL;
	return Refuse(hUpdateTicket);
}

NL_API NResult NLicManDongleUpdateTicketInfoGetStatus(HNObject hUpdateTicket, int32_t *pValue)
{
	if (pValue) *pValue = 0;
	return Refuse(hUpdateTicket);
}

NL_API NResult NLicManDongleUpdateTicketInfoGetIssueDate(HNObject hUpdateTicket, int64_t *pValue)
{
	if (pValue) *pValue = 0;
	return Refuse(hUpdateTicket);
}

NL_API NResult NLicManDongleUpdateTicketInfoGetDongleDistributorId(HNObject hUpdateTicket, int32_t *pValue)
{
	if (pValue) *pValue = 0;
	return Refuse(hUpdateTicket);
}

NL_API NResult NLicManDongleUpdateTicketInfoGetDongleHardwareId(HNObject hUpdateTicket, uint32_t *pValue)
{
	if (pValue) *pValue = 0;
	return Refuse(hUpdateTicket);
}

NL_API NResult NLicManDongleUpdateTicketInfoGetLicenses(HNObject hUpdateTicket, HNObject **parhProductInfo, int32_t *pCount)
{
	if (parhProductInfo) *parhProductInfo = NULL;
	if (pCount) *pCount = 0;
	return Refuse(hUpdateTicket);
}
