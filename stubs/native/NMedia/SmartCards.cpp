/*
 * Stand-in for the product's NMedia library: the smart-card byte helpers, computed from the
 * ISO/IEC 7816-4 coding of class bytes (CLA), instruction bytes (INS) and SIMPLE-TLV tags.
 */
#include "Media.h"
#include <cstdio>

using namespace nmedia;

namespace {

enum { SM_NONE = 0, SM_PROPRIETARY = 1, SM_HEADER_NOT_PROCESSED = 2, SM_HEADER_AUTHENTICATED = 3 };

/* First interindustry classes 000x xxxx, further ones 01xx xxxx, reserved 001x xxxx, proprietary 1xxx xxxx. */
bool First(uint8_t cls) { return (cls & 0xE0) == 0x00; }
bool Further(uint8_t cls) { return (cls & 0xC0) == 0x40; }

std::string Hex(uint8_t value)
{
	char s[3];
	snprintf(s, sizeof(s), "%02X", value);
	return s;
}

} // namespace

NM_API NBool ApduClassIsValid(uint8_t cls) { return cls != 0xFF; }
NM_API NBool ApduClassIsInterindustry(uint8_t cls) { return (cls & 0x80) == 0; }
NM_API NBool ApduClassIsProprietary(uint8_t cls) { return (cls & 0x80) != 0 && cls != 0xFF; }
NM_API NBool ApduClassIsInterindustryFirst(uint8_t cls) { return First(cls); }
NM_API NBool ApduClassIsInterindustryFurther(uint8_t cls) { return Further(cls); }
NM_API NBool ApduClassIsInterindustryReserved(uint8_t cls) { return (cls & 0xE0) == 0x20; }
NM_API NBool ApduClassIsLastOrTheOnly(uint8_t cls) { return (First(cls) || Further(cls)) && (cls & 0x10) == 0; }

NM_API int32_t ApduClassGetSecureMessaging(uint8_t cls)
{
	if (First(cls)) return (cls >> 2) & 3;
	if (Further(cls)) return (cls & 0x20) ? SM_HEADER_NOT_PROCESSED : SM_NONE;
	return SM_NONE;
}

NM_API int32_t ApduClassGetChannelNumber(uint8_t cls)
{
	if (First(cls)) return cls & 3;
	if (Further(cls)) return 4 + (cls & 0x0F);
	return 0;
}

/* Channels 0-3 give a first interindustry class, 4-19 a further one (which knows no header authentication). */
NM_API NResult ApduClassCreate(NBool isLastOrTheOnly, int32_t secureMessaging, int32_t channelNumber, uint8_t *pCls)
{
	if (!pCls) return NStubErrorNull("cls");
	if (secureMessaging < SM_NONE || secureMessaging > SM_HEADER_AUTHENTICATED)
		return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "secureMessaging", "Invalid secure messaging %d", secureMessaging);
	if (channelNumber < 0 || channelNumber > 19) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "channelNumber", "Channel number %d is not 0 to 19", channelNumber);
	uint8_t chaining = isLastOrTheOnly ? 0 : 0x10;
	if (channelNumber < 4)
	{
		*pCls = (uint8_t)(chaining | secureMessaging << 2 | channelNumber);
		return N_OK;
	}
	if (secureMessaging != SM_NONE && secureMessaging != SM_HEADER_NOT_PROCESSED)
		return NStubErrorParam(N_E_ARGUMENT, "secureMessaging", "Channels 4 to 19 allow no or standard secure messaging only");
	*pCls = (uint8_t)(0x40 | (secureMessaging ? 0x20 : 0) | chaining | (channelNumber - 4));
	return N_OK;
}

NM_API NResult ApduClassToStringN(uint8_t cls, HNString hFormat, HNString *phValue)
{
	(void)hFormat;
	return OutString(Hex(cls), phValue);
}

/* INS values 6X and 9X are not instructions; an odd INS marks a BER-TLV coded data field. */
NM_API NBool ApduInstructionIsValid(uint8_t ins) { return (ins & 0xF0) != 0x60 && (ins & 0xF0) != 0x90; }
NM_API NBool ApduInstructionIsDataBerTlvEncoded(uint8_t ins) { return ApduInstructionIsValid(ins) && (ins & 1); }
NM_API NResult ApduInstructionToStringN(uint8_t ins, HNString hFormat, HNString *phValue)
{
	(void)hFormat;
	return OutString(Hex(ins), phValue);
}

/* SIMPLE-TLV tags are 01 to FE. */
NM_API NBool SimpleTagIsValid(uint8_t tag) { return tag != 0x00 && tag != 0xFF; }
NM_API NResult SimpleTagToStringN(uint8_t tag, HNString hFormat, HNString *phValue)
{
	(void)hFormat;
	return OutString(Hex(tag), phValue);
}
