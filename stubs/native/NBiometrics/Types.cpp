/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the enum helpers of
 * NBiometricTypes (finger/palm/eye positions, impression types, statuses, pattern classes, NFIQ,
 * angles, quality), the biometric attribute names of NBiometricAttributes and the text of the value
 * structs (quality blocks, feature points, BDIF blocks), written from the managed enums and structs
 * in Neurotec.Biometrics/src and their callers. Everything else of the library
 * comes from the generated exports (stubs/native/Generator).
 */
#include "NCoreStub.h"
#include <cmath>
#include <cstdio>
#include <cstring>
#include <string>

#define BIO_API extern "C" NSTUB_EXPORT

namespace
{
	// NFPosition values (Neurotec.Biometrics/src/NFPosition.cs).
	enum
	{
		fpUnknown = 0, fpRightThumb = 1, fpLeftLittle = 10, fpPlainRightThumb = 11, fpPlainLeftThumb = 12,
		fpPlainRightFourFingers = 13, fpPlainLeftFourFingers = 14, fpPlainThumbs = 15,
		fpUnknownPalm = 20, fpRightFullPalm = 21, fpLeftHypothenar = 36,
		fpRightIndexMiddle = 40, fpLeftMiddleRingLittle = 50,
		fpUnknownTwoFingers = -2, fpUnknownThreeFingers = -3, fpUnknownFourFingers = -4, fpUnknownLatentFingers = -5
	};

	bool IsTheFinger(int v) { return v >= fpRightThumb && v <= fpLeftLittle; }
	bool IsThePalm(int v) { return v >= fpRightFullPalm && v <= fpLeftHypothenar; }
	bool IsMultiFinger(int v) { return (v >= fpPlainRightFourFingers && v <= fpPlainThumbs) || (v >= fpRightIndexMiddle && v <= fpLeftMiddleRingLittle); }
	bool IsUnknownFingers(int v) { return v >= fpUnknownLatentFingers && v <= fpUnknownTwoFingers; }
	bool IsFinger(int v) { return IsTheFinger(v) || v == fpPlainRightThumb || v == fpPlainLeftThumb || IsMultiFinger(v) || IsUnknownFingers(v); }
	bool IsPalm(int v) { return v == fpUnknownPalm || IsThePalm(v); }
	bool IsValidPosition(int v) { return v == fpUnknown || IsFinger(v) || IsPalm(v); }

	// The single fingers a position covers (a single finger covers itself; plain thumbs count as thumbs).
	int Parts(int v, int *parts)
	{
		static const int multi[][5] = {
			{13, 2, 3, 4, 5}, {14, 7, 8, 9, 10}, {15, 1, 6, 0, 0},
			{40, 2, 3, 0, 0}, {41, 3, 4, 0, 0}, {42, 4, 5, 0, 0}, {43, 7, 8, 0, 0}, {44, 8, 9, 0, 0}, {45, 9, 10, 0, 0},
			{46, 2, 7, 0, 0}, {47, 2, 3, 4, 0}, {48, 3, 4, 5, 0}, {49, 7, 8, 9, 0}, {50, 8, 9, 10, 0}};
		if (IsTheFinger(v))
		{
			parts[0] = v;
			return 1;
		}
		if (v == fpPlainRightThumb || v == fpPlainLeftThumb)
		{
			parts[0] = v == fpPlainRightThumb ? 1 : 6;
			return 1;
		}
		for (auto &m : multi)
		{
			if (m[0] == v)
			{
				int n = 0;
				for (int i = 1; i < 5 && m[i]; i++) parts[n++] = m[i];
				return n;
			}
		}
		return 0;
	}

	int FingerCount(int v)
	{
		int parts[4];
		if (IsUnknownFingers(v)) return v == fpUnknownLatentFingers ? 0 : -v;
		return Parts(v, parts);
	}

	// Right hand 1 (fingers 1-5, palms 21, 22, 25, 26, 29, 31-33), left 2, both 3, none 0.
	int Hand(int v)
	{
		static const int rightPalms[] = {21, 22, 25, 26, 29, 31, 32, 33}, leftPalms[] = {23, 24, 27, 28, 30, 34, 35, 36};
		for (int p : rightPalms) if (v == p) return 1;
		for (int p : leftPalms) if (v == p) return 2;
		int parts[4], n = Parts(v, parts), hand = 0;
		for (int i = 0; i < n; i++) hand |= parts[i] <= 5 ? 1 : 2;
		return hand;
	}

	// NFImpressionType values (Neurotec.Biometrics/src/NFImpressionType.cs).
	bool IsImpressionValid(int v) { return (v >= 0 && v <= 15) || (v >= 20 && v <= 29) || v == 41 || v == 42; }
	bool IsImpressionPalm(int v) { return v >= 10 && v <= 15; }
	bool IsImpressionGeneric(int v) { return v == 28 || v == 29; }
	bool IsImpressionFinger(int v) { return IsImpressionValid(v) && !IsImpressionPalm(v) && !IsImpressionGeneric(v); }
	bool IsImpressionLatent(int v) { return (v >= 4 && v <= 7) || (v >= 12 && v <= 15); }
	bool IsImpressionRolled(int v) { return v == 1 || v == 3 || v == 21 || v == 23 || v == 25 || v == 27 || v == 41; }
	bool IsImpressionPlain(int v) { return v == 0 || v == 2 || v == 20 || v == 22 || v == 24 || v == 26 || v == 42; }
	bool IsImpressionContactless(int v) { return v == 9 || (v >= 24 && v <= 27) || v == 41 || v == 42; }
	bool IsImpressionLiveScan(int v) { return v == 0 || v == 1 || v == 8 || v == 9 || v == 10 || (v >= 20 && v <= 27) || v == 41 || v == 42; }
	bool IsImpressionNonliveScan(int v) { return v == 2 || v == 3 || v == 11; }
	bool IsImpressionOptical(int v) { return v == 20 || v == 21 || v == 24 || v == 25; }
	bool IsImpressionNonOptical(int v) { return v == 22 || v == 23 || v == 26 || v == 27; }

	bool IsPositionCompatible(int v, int other)
	{
		if (v == other) return true;
		if (v == fpUnknown) return IsFinger(other) || other == fpUnknown;
		if (other == fpUnknown) return IsFinger(v);
		if (v == fpUnknownPalm) return IsThePalm(other);
		if (other == fpUnknownPalm) return IsThePalm(v);
		if (IsUnknownFingers(v) || IsUnknownFingers(other))
		{
			int a = FingerCount(v), b = FingerCount(other);
			return IsFinger(v) && IsFinger(other) && (a == 0 || b == 0 || a == b);
		}
		return false;
	}

	bool IsPositionCompatibleWithImpression(int v, int imp)
	{
		if (!IsValidPosition(v) || !IsImpressionValid(imp)) return false;
		if (IsImpressionGeneric(imp)) return true;
		return IsPalm(v) ? IsImpressionPalm(imp) : !IsImpressionPalm(imp);
	}

	// NEPosition: Unknown 0, Right 1, Left 2, Both 3.
	bool IsEyeValid(int v) { return v >= 0 && v <= 3; }

	// NBiometricStatus: the statuses that end an operation (all but None).
	bool IsStatusValid(int v)
	{
		static const int values[] = {0, 1, 2, 3, 9, 10, 20, 21, 22, 23, 24, 25, 30, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 51, 52, 53, 54,
			60, 61, 62, 63, 64, 65, 66, 70, 71, 72, 80, 81, 82, 83, 84, 91, 92, 93, 94, 100, 101, 501, 502, 601, 602, 610, 611, 612,
			900, 901, 902, 903, 904, 905, 990, 991, 996, 997, 998, 999};
		for (int s : values) if (s == v) return true;
		return false;
	}

	NResult OutString(const std::string &s, HNString *ph)
	{
		if (!ph) return NStubErrorNull("hValue");
		*ph = NStubStringFromUtf8(s.c_str(), (ptrdiff_t)s.size());
		return N_OK;
	}

	// A format such as "F1" or "D" picks the decimals of a number (none given: the default).
	std::string Format(double value, HNString hFormat, int defaultDecimals)
	{
		const char *f = NStubStringUtf8(hFormat, NULL);
		int decimals = defaultDecimals;
		if (f && *f && (f[0] == 'F' || f[0] == 'f' || f[0] == 'N' || f[0] == 'n')) decimals = f[1] ? atoi(f + 1) : 2;
		else if (f && *f && (f[0] == 'D' || f[0] == 'd')) decimals = 0;
		char buf[64];
		snprintf(buf, sizeof(buf), "%.*f", decimals, value);
		return buf;
	}

	// NBiometricAttributeId (Neurotec.Biometrics/src/NBiometricAttributeId.cs).
	struct AttributeName { int id; const char *name; };
	const AttributeName attributeNames[] = {
	{1, "Quality"}, {2, "DetectionConfidence"}, {3, "Liveness"}, {4, "Occlusion"}, {5, "Resolution"},
	{6, "MotionBlur"}, {7, "CompressionArtifacts"}, {8, "Overexposure"}, {9, "Underexposure"},
	{10, "GrayscaleDensity"}, {11, "Sharpness"}, {12, "Contrast"}, {13, "BackgroundUniformity"},
	{14, "Saturation"}, {15, "Noise"}, {16, "WashedOut"}, {17, "Pixelation"}, {18, "Interlace"},
	{19, "LivenessQuality"}, {30, "RollLeft"}, {31, "RollRight"}, {32, "YawLeft"}, {33, "YawRight"},
	{34, "PitchUp"}, {35, "PitchDown"}, {36, "TooNear"}, {37, "TooFar"}, {38, "TooNorth"}, {39, "TooSouth"},
	{40, "TooEast"}, {41, "TooWest"}, {200, "TooWet"}, {201, "TooDry"}, {202, "PressedTooHard"},
	{203, "PressedTooSoft"}, {204, "FingerTip"}, {205, "SlapWrongHand"}, {206, "SlapUnnaturalHandGeometry"},
	{207, "SlapFingerAngleTooDifferent"}, {208, "AnomalyLowArea"}, {209, "AnomalyInterdigit"},
	{210, "AnomalySecondPhalax"}, {211, "AnomalyPalm"}, {212, "AnomalyInvisiblePattern"},
	{213, "AnomalyFootPrint"}, {299, "GhostFinger"}, {380, "Nfiq10"}, {381, "Nfiq20"}, {382, "Nfiq21"},
	{400, "Age"}, {401, "Pose"}, {402, "EyesOpen"}, {403, "DarkGlasses"}, {404, "Glasses"}, {405, "MouthOpen"},
	{406, "Beard"}, {407, "Mustache"}, {408, "HeadCovering"}, {409, "HeavyFrameGlasses"}, {410, "LookingAway"},
	{411, "RedEye"}, {412, "FaceDarkness"}, {413, "SkinTone"}, {414, "SkinReflection"},
	{415, "GlassesReflection"}, {416, "FaceMask"}, {417, "AdditionalFacesDetected"}, {418, "GenderMale"},
	{419, "GenderFemale"}, {420, "Smile"}, {421, "ImageQuality"}, {422, "FaceNotDetected"}, {580, "EyesSize"},
	{581, "NoseSize"}, {582, "MouthSize"}, {583, "HeadMovement"}, {584, "ImageResolution"}, {599, "Morph"},
	{600, "UsableIrisArea"}, {601, "IrisScleraContrast"}, {602, "IrisPupilContrast"},
	{603, "PupilBoundaryCircularity"}, {604, "IrisBoundaryCircularity"}, {605, "GrayscaleUtilisation"},
	{606, "PupilToIrisRatio"}, {607, "IrisPupilConcentricity"}, {608, "MarginAdequacy"},
	{609, "CosmeticLenses"},
	};
}

/* ---- NFPosition ---- */
BIO_API NBool NFPositionIsValid(int32_t v) { return IsValidPosition(v); }
BIO_API NBool NFPositionIsValidTheFinger(int32_t v) { return v == fpUnknown || IsTheFinger(v); }
BIO_API NBool NFPositionIsValidFinger(int32_t v) { return v == fpUnknown || IsFinger(v); }
BIO_API NBool NFPositionIsValidPalm(int32_t v) { return IsPalm(v); }
BIO_API NBool NFPositionIsTheFinger(int32_t v) { return IsTheFinger(v); }
BIO_API NBool NFPositionIsFinger(int32_t v) { return IsFinger(v); }
BIO_API NBool NFPositionIsThePalm(int32_t v) { return IsThePalm(v); }
BIO_API NBool NFPositionIsPalm(int32_t v) { return IsPalm(v); }
BIO_API NBool NFPositionIsSingleFinger(int32_t v) { return IsTheFinger(v) || v == fpPlainRightThumb || v == fpPlainLeftThumb; }
BIO_API NBool NFPositionIsTwoFingers(int32_t v) { return IsFinger(v) && FingerCount(v) == 2; }
BIO_API NBool NFPositionIsThreeFingers(int32_t v) { return IsFinger(v) && FingerCount(v) == 3; }
BIO_API NBool NFPositionIsFourFingers(int32_t v) { return IsFinger(v) && FingerCount(v) == 4; }
BIO_API NBool NFPositionIsKnown(int32_t v) { return IsValidPosition(v) && v != fpUnknown && v != fpUnknownPalm && !IsUnknownFingers(v); }
BIO_API NBool NFPositionIsRight(int32_t v) { return IsValidPosition(v) && Hand(v) == 1; }
BIO_API NBool NFPositionIsLeft(int32_t v) { return IsValidPosition(v) && Hand(v) == 2; }
BIO_API NBool NFPositionIsLeftAndRight(int32_t v) { return IsValidPosition(v) && Hand(v) == 3; }
BIO_API NBool NFPositionIsCompatibleWith(int32_t v, int32_t other) { return IsValidPosition(v) && IsValidPosition(other) && IsPositionCompatible(v, other); }
BIO_API NBool NFPositionIsCompatibleWithImpressionType(int32_t v, int32_t imp) { return IsPositionCompatibleWithImpression(v, imp); }

BIO_API NResult NFPositionIsOneOf(int32_t v, const int32_t *supported, int32_t count, NBool *pResult)
{
	if (!pResult) return NStubErrorNull("result");
	if (count < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "supportedPositionCount", "supportedPositionCount is negative");
	if (count > 0 && !supported) return NStubErrorNull("supportedPositions");
	*pResult = 0;
	for (int32_t i = 0; i < count; i++)
		if (IsPositionCompatible(v, supported[i])) *pResult = 1;
	return N_OK;
}

// The single fingers of v not among the missing ones; returns their count, writes up to length of them.
BIO_API NResult NFPositionGetAvailableParts(int32_t v, const int32_t *missing, int32_t missingCount, int32_t *results, int32_t length)
{
	if (!IsValidPosition(v)) return NStubErrorParam(N_E_ARGUMENT, "value", "%d is not a valid finger position", v);
	if (missingCount < 0 || length < 0) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "A count is negative");
	if (missingCount > 0 && !missing) return NStubErrorNull("arMissingPositions");
	int parts[4], n = Parts(v, parts), count = 0;
	for (int i = 0; i < n; i++)
	{
		bool gone = false;
		for (int32_t j = 0; j < missingCount; j++) gone = gone || missing[j] == parts[i];
		if (gone) continue;
		if (results && count < length) results[count] = parts[i];
		count++;
	}
	return results && count > length ? length : count;
}

/* ---- NFImpressionType ---- */
BIO_API NBool NFImpressionTypeIsValid(int32_t v) { return IsImpressionValid(v); }
BIO_API NBool NFImpressionTypeIsValidFinger(int32_t v) { return IsImpressionFinger(v) || IsImpressionGeneric(v); }
BIO_API NBool NFImpressionTypeIsValidPalm(int32_t v) { return IsImpressionPalm(v) || IsImpressionGeneric(v); }
BIO_API NBool NFImpressionTypeIsGeneric(int32_t v) { return IsImpressionGeneric(v); }
BIO_API NBool NFImpressionTypeIsFinger(int32_t v) { return IsImpressionFinger(v); }
BIO_API NBool NFImpressionTypeIsPalm(int32_t v) { return IsImpressionPalm(v); }
BIO_API int32_t NFImpressionTypeToFinger(int32_t v)
{
	// Palm impressions map to the finger impression of the same capture kind.
	switch (v)
	{
	case 10: return 0;
	case 11: return 2;
	case 12: return 4;
	case 13: return 5;
	case 14: return 6;
	case 15: return 7;
	default: return v;
	}
}
BIO_API NBool NFImpressionTypeIsPlain(int32_t v) { return IsImpressionPlain(v); }
BIO_API NBool NFImpressionTypeIsRolled(int32_t v) { return IsImpressionRolled(v); }
BIO_API NBool NFImpressionTypeIsSwipe(int32_t v) { return v == 8; }
BIO_API NBool NFImpressionTypeIsContactless(int32_t v) { return IsImpressionContactless(v); }
BIO_API NBool NFImpressionTypeIsContact(int32_t v) { return IsImpressionValid(v) && !IsImpressionGeneric(v) && !IsImpressionLatent(v) && !IsImpressionContactless(v); }
BIO_API NBool NFImpressionTypeIsLiveScan(int32_t v) { return IsImpressionLiveScan(v); }
BIO_API NBool NFImpressionTypeIsNonliveScan(int32_t v) { return IsImpressionNonliveScan(v); }
BIO_API NBool NFImpressionTypeIsLatent(int32_t v) { return IsImpressionLatent(v); }
BIO_API NBool NFImpressionTypeIsOptical(int32_t v) { return IsImpressionOptical(v); }
BIO_API NBool NFImpressionTypeIsNonOptical(int32_t v) { return IsImpressionNonOptical(v); }
BIO_API NBool NFImpressionTypeIsCompatibleWith(int32_t v, int32_t other)
{
	if (!IsImpressionValid(v) || !IsImpressionValid(other)) return 0;
	if (v == other || IsImpressionGeneric(v) || IsImpressionGeneric(other)) return 1;
	return IsImpressionPalm(v) == IsImpressionPalm(other) && IsImpressionLatent(v) == IsImpressionLatent(other) && IsImpressionRolled(v) == IsImpressionRolled(other);
}

BIO_API NResult NFImpressionTypeIsOneOf(int32_t v, const int32_t *supported, int32_t count, NBool *pResult)
{
	if (!pResult) return NStubErrorNull("result");
	if (count < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "supportedImressionTypeCount", "supportedImressionTypeCount is negative");
	if (count > 0 && !supported) return NStubErrorNull("supportedImpressionTypes");
	*pResult = 0;
	for (int32_t i = 0; i < count; i++)
		if (NFImpressionTypeIsCompatibleWith(v, supported[i])) *pResult = 1;
	return N_OK;
}

/* ---- NEPosition ---- */
BIO_API NBool NEPositionIsValid(int32_t v) { return IsEyeValid(v); }
BIO_API NBool NEPositionIsValidTheEye(int32_t v) { return v >= 0 && v <= 2; }
BIO_API NBool NEPositionIsTheEye(int32_t v) { return v == 1 || v == 2; }
BIO_API NBool NEPositionIsSingleEye(int32_t v) { return v == 1 || v == 2; }
BIO_API NBool NEPositionIsTwoEyes(int32_t v) { return v == 3; }
BIO_API NBool NEPositionIsKnown(int32_t v) { return v >= 1 && v <= 3; }
BIO_API NBool NEPositionIsRight(int32_t v) { return v == 1; }
BIO_API NBool NEPositionIsLeft(int32_t v) { return v == 2; }
BIO_API NBool NEPositionIsRightAndLeft(int32_t v) { return v == 3; }

BIO_API NResult NEPositionIsOneOf(int32_t v, const int32_t *supported, int32_t count, NBool *pResult)
{
	if (!pResult) return NStubErrorNull("result");
	if (count < 0) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "supportedPositionCount", "supportedPositionCount is negative");
	if (count > 0 && !supported) return NStubErrorNull("supportedPositions");
	*pResult = 0;
	for (int32_t i = 0; i < count; i++)
		if (supported[i] == v || (v == 0 && IsEyeValid(supported[i])) || (supported[i] == 0 && IsEyeValid(v))) *pResult = 1;
	return N_OK;
}

BIO_API NResult NEPositionGetAvailableParts(int32_t v, const int32_t *missing, int32_t missingCount, int32_t *results, int32_t length)
{
	if (!IsEyeValid(v)) return NStubErrorParam(N_E_ARGUMENT, "value", "%d is not a valid eye position", v);
	if (missingCount < 0 || length < 0) return NStubError(N_E_ARGUMENT_OUT_OF_RANGE, "A count is negative");
	if (missingCount > 0 && !missing) return NStubErrorNull("arMissingPositions");
	int count = 0;
	for (int eye = 1; eye <= 2; eye++)
	{
		if (!(v & eye)) continue;
		bool gone = false;
		for (int32_t j = 0; j < missingCount; j++) gone = gone || missing[j] == eye;
		if (gone) continue;
		if (results && count < length) results[count] = eye;
		count++;
	}
	return results && count > length ? length : count;
}

/* ---- NBiometricStatus, NFPatternClass ---- */
BIO_API NBool NBiometricStatusIsValid(int32_t v) { return IsStatusValid(v); }
BIO_API NBool NBiometricStatusIsFinal(int32_t v) { return IsStatusValid(v) && v != 0; }
BIO_API NBool NFPatternClassIsValid(int32_t v) { return (v >= 0 && v <= 12) || v == 15; }
BIO_API NBool NFPatternClassIsValidForPosition(int32_t v, int32_t pos)
{
	// Pattern classes describe single fingers; an amputation or scar may stand for any finger.
	if (!NFPatternClassIsValid(v) || !IsValidPosition(pos)) return 0;
	return v == 0 || IsTheFinger(pos) || pos == fpPlainRightThumb || pos == fpPlainLeftThumb || pos == fpUnknown;
}

/* ---- NFIQ ---- */
BIO_API NBool NfiqQualityIsValid(int32_t v) { return v >= 0 && v <= 5; }

// NFIQ 1.0 (version 1.0) is 1 (best) to 5; NFIQ 2 (version 2.x) is a score 0 to 100 (254/255: not computed).
BIO_API NResult NfiqIsValid(uint16_t version, uint8_t value, NBool *pIsValid)
{
	if (!pIsValid) return NStubErrorNull("isValid");
	int major = version >> 8;
	if (major == 1) *pIsValid = value >= 1 && value <= 5;
	else if (major == 2) *pIsValid = value <= 100 || value == 254 || value == 255;
	else return NStubErrorParam(N_E_ARGUMENT, "version", "NFIQ version %d.%d is not known", major, version & 0xFF);
	return N_OK;
}

BIO_API NResult NBiometricNfiqQualityToNfiq1(int32_t quality, uint8_t *pNfiq1)
{
	if (!pNfiq1) return NStubErrorNull("nfiq1");
	if (quality < 1 || quality > 5) return NStubErrorParam(N_E_ARGUMENT, "nfiqQuality", "%d is not an NFIQ quality", quality);
	*pNfiq1 = (uint8_t)quality;
	return N_OK;
}

BIO_API NResult NBiometricNfiq1ToNfiqQuality(uint8_t nfiq1, int32_t *pQuality)
{
	if (!pQuality) return NStubErrorNull("nfiqQuality");
	if (nfiq1 < 1 || nfiq1 > 5) return NStubErrorParam(N_E_ARGUMENT, "nfiq1", "%d is not an NFIQ 1.0 value", nfiq1);
	*pQuality = nfiq1;
	return N_OK;
}

/* ---- angles: 256 units to a full turn (NFMinutia.RawAngle, NFCore/NFDelta raw angles) ---- */
BIO_API float NBiometricAngleToDegrees(int32_t v) { return (float)(v * 360.0 / 256.0); }
BIO_API int32_t NBiometricAngleFromDegrees(float v) { int r = (int)lround(v * 256.0 / 360.0) % 256; return r < 0 ? r + 256 : r; }
BIO_API double NBiometricAngleToRadians(int32_t v) { return v * M_PI / 128.0; }
BIO_API int32_t NBiometricAngleFromRadians(double v) { int r = (int)lround(v * 128.0 / M_PI) % 256; return r < 0 ? r + 256 : r; }

BIO_API NResult NBiometricAngleToStringN(int32_t v, HNString hFormat, HNString *ph)
{
	if (v < 0) return OutString("Unknown", ph);
	return OutString(Format(NBiometricAngleToDegrees(v), hFormat, 0) + "\xC2\xB0", ph);
}

/* ---- quality: 0 to 100, 254 not computed (failed), 255 unknown ---- */
BIO_API NBool NBiometricQualityIsValid(uint8_t v) { return v <= 100 || v == 254 || v == 255; }

BIO_API NResult NBiometricQualityToStringN(uint8_t v, HNString hFormat, HNString *ph)
{
	if (v == 254) return OutString("Failed", ph);
	if (v == 255) return OutString("Unknown", ph);
	if (v > 100) return NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "Quality %d is not 0 to 100, 254 or 255", v);
	return OutString(Format(v, hFormat, 0), ph);
}

/* ---- NBiometricAttributes: attribute ids and their names ---- */
BIO_API NResult NBiometricAttributesAttributeIdToNameN(int32_t id, HNString *ph)
{
	for (auto &a : attributeNames)
		if (a.id == id) return OutString(a.name, ph);
	return NStubErrorParam(N_E_ARGUMENT, "id", "%d is not a biometric attribute id", id);
}

BIO_API NResult NBiometricAttributesAttributeNameToIdN(HNString hName, int32_t *pId)
{
	if (!pId) return NStubErrorNull("id");
	const char *name = NStubStringUtf8(hName, NULL);
	if (!name) return NStubErrorNull("value");
	for (auto &a : attributeNames)
		if (strcmp(a.name, name) == 0)
		{
			*pId = a.id;
			return N_OK;
		}
	return NStubErrorParam(N_E_ARGUMENT, "value", "'%s' is not a biometric attribute name", name);
}

/* ---- ToString of the value structs: each field as NCore formats a value of its type (the format applies to every number) ---- */

extern "C" NResult NTypeValueToStringN(HNObject hType, const void *pValue, size_t valueSize, HNString hFormat, HNString *phValue);

namespace
{
	// A field of a struct: its name, place and NCore type (enums, which have no native type here, as their numbers).
	struct Field { const char *name; size_t offset, size; const char *type; };

	NResult FieldText(const void *value, const Field &f, HNString hFormat, std::string &out)
	{
		HNString s = NULL;
		NResult r = NTypeValueToStringN(NStubTypeFind(f.type), (const char *)value + f.offset, f.size, hFormat, &s);
		if (r < 0) return r;
		out += NStubStringUtf8(s, NULL);
		NStringFree(s);
		return N_OK;
	}

	// "Name: value, Name: value", then the bytes of an NBuffer handle at dataOffset in hex ("Data: 0A0B").
	NResult StructText(const void *value, const Field *fields, size_t count, HNString hFormat, HNString *ph, ptrdiff_t dataOffset = -1)
	{
		if (!value) return NStubErrorNull("pValue");
		std::string text;
		for (size_t i = 0; i < count; i++)
		{
			text += std::string(i ? ", " : "") + fields[i].name + ": ";
			NResult r = FieldText(value, fields[i], hFormat, text);
			if (r < 0) return r;
		}
		if (dataOffset >= 0)
		{
			size_t size = 0;
			HNObject hData = *(const HNObject *)((const char *)value + dataOffset);
			const uint8_t *p = hData ? (const uint8_t *)NStubBufferPtr(hData, &size) : NULL;
			text += ", Data: ";
			for (size_t i = 0; p && i < size; i++)
			{
				char hex[3];
				snprintf(hex, sizeof(hex), "%02X", p[i]);
				text += hex;
			}
		}
		return OutString(text, ph);
	}

	struct QualityBlock { uint8_t score; uint16_t vendorId, algorithmId; };                  // NBiometricQualityBlock, BdifQualityBlock
	const Field qualityFields[] = {{"QualityScore", offsetof(QualityBlock, score), 1, "NUInt8"},
		{"QualityAlgorithmVendorId", offsetof(QualityBlock, vendorId), 2, "NUInt16"}, {"QualityAlgorithmId", offsetof(QualityBlock, algorithmId), 2, "NUInt16"}};
	struct FeaturePoint { uint16_t code, x, y; uint8_t confidence; };                          // NLFeaturePoint
	const Field featurePointFields[] = {{"Code", offsetof(FeaturePoint, code), 2, "NUInt16"}, {"X", offsetof(FeaturePoint, x), 2, "NUInt16"},
		{"Y", offsetof(FeaturePoint, y), 2, "NUInt16"}, {"Confidence", offsetof(FeaturePoint, confidence), 1, "NUInt8"}};
	const Field certificationFields[] = {{"CertificationAuthorityId", 0, 2, "NUInt16"}, {"CertificationSchemeId", 2, 2, "NUInt16"}}; // BdifCertificationBlock
	const Field annotationFields[] = {{"FingerPosition", 0, 4, "NInt32"}, {"AnnotationCode", 4, 4, "NInt32"}}; // BdifFPAnnotation
	struct ExtendedData { uint16_t organizationId, dataTypeId; HNObject hData; };              // BdifFPExtendedData_, EBdifExtendedDataBlock_
	const Field extendedDataFields[] = {{"OrganizationId", 0, 2, "NUInt16"}, {"DataTypeId", 2, 2, "NUInt16"}};
	struct Neighbor { int32_t index; uint8_t ridgeCount; };                                    // BdifFPMinutiaNeighbor
	const Field neighborFields[] = {{"Index", offsetof(Neighbor, index), 4, "NInt32"}, {"RidgeCount", offsetof(Neighbor, ridgeCount), 1, "NUInt8"}};
	struct FaceFeaturePoint { int32_t type; uint8_t code; uint32_t x, y, z; };                 // BdifFaceFeaturePoint
	const Field faceFeaturePointFields[] = {{"Type", 0, 4, "NInt32"}, {"Code", offsetof(FaceFeaturePoint, code), 1, "NUInt8"},
		{"X", offsetof(FaceFeaturePoint, x), 4, "NUInt32"}, {"Y", offsetof(FaceFeaturePoint, y), 4, "NUInt32"}, {"Z", offsetof(FaceFeaturePoint, z), 4, "NUInt32"}};
	struct CaptureDateTime { uint16_t year; uint8_t month, day, hour, minute, second; uint16_t millisecond; }; // BdifCaptureDateTime
}

#define FIELDS_TO_STRING(Name, fields, ...) \
	BIO_API NResult Name##ToStringN(const void *value, HNString hFormat, HNString *ph) { return StructText(value, fields, sizeof(fields) / sizeof(fields[0]), hFormat, ph, ##__VA_ARGS__); }

FIELDS_TO_STRING(NBiometricQualityBlock, qualityFields)
FIELDS_TO_STRING(BdifQualityBlock, qualityFields)
FIELDS_TO_STRING(NLFeaturePoint, featurePointFields)
FIELDS_TO_STRING(BdifCertificationBlock, certificationFields)
FIELDS_TO_STRING(BdifFPAnnotation, annotationFields)
FIELDS_TO_STRING(BdifFPMinutiaNeighbor, neighborFields)
FIELDS_TO_STRING(BdifFaceFeaturePoint, faceFeaturePointFields)
FIELDS_TO_STRING(BdifFPExtendedData, extendedDataFields, offsetof(ExtendedData, hData))
FIELDS_TO_STRING(EBdifExtendedDataBlock, extendedDataFields, offsetof(ExtendedData, hData))

// "yyyy-MM-dd HH:mm:ss.fff": each part in the given format, without one zero-padded to its width.
BIO_API NResult BdifCaptureDateTimeToStringN(const void *value, HNString hFormat, HNString *ph)
{
	if (!value) return NStubErrorNull("pValue");
	static const Field parts[] = {{"", offsetof(CaptureDateTime, year), 2, "NUInt16"}, {"-", offsetof(CaptureDateTime, month), 1, "NUInt8"},
		{"-", offsetof(CaptureDateTime, day), 1, "NUInt8"}, {" ", offsetof(CaptureDateTime, hour), 1, "NUInt8"},
		{":", offsetof(CaptureDateTime, minute), 1, "NUInt8"}, {":", offsetof(CaptureDateTime, second), 1, "NUInt8"},
		{".", offsetof(CaptureDateTime, millisecond), 2, "NUInt16"}};
	const char *given = NStubStringUtf8(hFormat, NULL);
	std::string text;
	for (const Field &f : parts)
	{
		text += f.name;
		HNString format = given && *given ? NULL : NStubStringFromUtf8(&f == parts ? "D4" : &f == parts + 6 ? "D3" : "D2", -1);
		NResult r = FieldText(value, f, format ? format : hFormat, text);
		NStringFree(format);
		if (r < 0) return r;
	}
	return OutString(text, ph);
}
