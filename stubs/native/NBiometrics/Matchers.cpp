/*
 * Stand-in for the product's libNBiometrics.so (hand-written part): the fingerprint matcher
 * (NFMatcher, the Nfm* exports) and its match details (NfmMatchDetails), the iris and face
 * matchers (NEMatcher, NLMatcher: Nem*, Nlm*) and the multi-record finger, iris and face
 * matchers (NfsMatcher, NesMatcher, NlsMatcher: Nfsm*, Nesm*, Nlsm*, which pair each probe record
 * with its best gallery record and give the mean of those scores), and the multi-modal match
 * details (NMMatchDetails: the saved details of each modality, one after the other; its score is
 * the mean of their per-record scores, as the engine scores a subject). Not the product's algorithms:
 * plain, deterministic comparisons of the two templates. For fingers each minutia of the probe is paired with the
 * nearest unpaired gallery minutia of the same type within a fixed distance and angle, and the
 * score is the share of paired minutiae. Iris and face templates hold no features here, so their
 * records are compared whole (saved state): the score is the share of records found in both.
 * Either way the same template scores 100 and different ones score low. Templates are the saved
 * NFRecord/NFTemplate/NTemplate, NERecord/NETemplate and NLRecord/NLTemplate buffers.
 */
#include "Standards.h"
#include <cstdlib>
#include <algorithm>
#include <cstring>

namespace
{
	// NFMinutia (Neurotec.Biometrics/src/NFMinutia.cs) as stored in an NFRecord's "Minutia" list.
	struct Minutia
	{
		uint16_t x, y;
		int32_t type;
		uint8_t rawAngle, quality, curvature, g;
	};
	static_assert(sizeof(Minutia) == 12, "NFMinutia");

	// NfmMatchDetails.MatchDetailsData (Neurotec.Biometrics/src/NFM.cs).
	struct MatchDetails
	{
		NBool isPalm;
		int32_t score, centerX, centerY;
		uint8_t rotation;
		int32_t translationX, translationY, matedMinutiaCount;
		int32_t *matedMinutiae; // NIndexPair pairs (probe index, gallery index)
	};
	static_assert(sizeof(MatchDetails) == 40, "MatchDetailsData");

	const int MaxDistance = 12, MaxAngle = 16;

	void CollectMinutiae(HNObject o, std::vector<Minutia> &out, int depth)
	{
		if (!o || depth > 4) return;
		int32_t n = NStubListCount(o, "Minutia");
		for (int32_t i = 0; i < n; i++)
		{
			Minutia m;
			if (NStubListGet(o, "Minutia", i, NSK_BLOB, &m, sizeof(m)) >= 0) out.push_back(m);
		}
		int32_t records = NStubListCount(o, "Record");
		for (int32_t i = 0; i < records; i++)
		{
			HNObject r = NULL;
			if (NStubListGet(o, "Record", i, NSK_OBJ, &r, sizeof(r)) >= 0 && r)
			{
				CollectMinutiae(r, out, depth + 1);
				NObjectUnref(r);
			}
		}
		CollectMinutiae(NStubGetObj(o, "Fingers"), out, depth + 1);
		CollectMinutiae(NStubGetObj(o, "Palms"), out, depth + 1);
	}

	NResult LoadMinutiae(HNObject hBuffer, const char *param, std::vector<Minutia> &out)
	{
		if (!hBuffer) return NStubErrorNull(param);
		size_t size;
		const void *data = NStubBufferPtr(hBuffer, &size);
		HNObject o = NULL;
		NResult r = NStubObjectCreateFromMemory(NULL, data, size, 0, NULL, &o);
		if (r < 0) return r;
		CollectMinutiae(o, out, 0);
		NObjectUnref(o);
		return N_OK;
	}

	int AngleDiff(int a, int b)
	{
		int d = abs(a - b) % 256;
		return d > 128 ? 256 - d : d;
	}

	// Pairs probe and gallery minutiae; fills the details when given and returns the score.
	int Match(const std::vector<Minutia> &a, const std::vector<Minutia> &b, MatchDetails *details)
	{
		std::vector<bool> used(b.size(), false);
		std::vector<int32_t> pairs;
		long sumX = 0, sumY = 0;
		for (size_t i = 0; i < a.size(); i++)
		{
			int best = -1, bestDist = 0;
			for (size_t j = 0; j < b.size(); j++)
			{
				int dx = abs(a[i].x - b[j].x), dy = abs(a[i].y - b[j].y);
				if (used[j] || a[i].type != b[j].type || dx > MaxDistance || dy > MaxDistance || AngleDiff(a[i].rawAngle, b[j].rawAngle) > MaxAngle) continue;
				if (best < 0 || dx + dy < bestDist)
				{
					best = (int)j;
					bestDist = dx + dy;
				}
			}
			if (best >= 0)
			{
				used[best] = true;
				pairs.push_back((int32_t)i);
				pairs.push_back(best);
				sumX += a[i].x;
				sumY += a[i].y;
			}
		}
		int matched = (int)pairs.size() / 2;
		int score = a.empty() || b.empty() ? 0 : (int)(200L * matched / (long)(a.size() + b.size()));
		if (details)
		{
			free(details->matedMinutiae);
			details->score = score;
			details->centerX = matched ? (int32_t)(sumX / matched) : 0;
			details->centerY = matched ? (int32_t)(sumY / matched) : 0;
			details->rotation = 0;
			details->translationX = details->translationY = 0;
			details->matedMinutiaCount = matched;
			details->matedMinutiae = (int32_t *)malloc(pairs.size() * sizeof(int32_t) + 1);
			if (!pairs.empty()) memcpy(details->matedMinutiae, pairs.data(), pairs.size() * sizeof(int32_t));
		}
		return score;
	}

	// The matcher's identification state: the probe given to IdentifyStart.
	struct Identification
	{
		std::vector<Minutia> probe;
		bool started;
	};

	void FreeIdentification(void *p) { delete (Identification *)p; }

	MatchDetails *NewDetails(HNObject hMatcher)
	{
		MatchDetails *d = (MatchDetails *)calloc(1, sizeof(MatchDetails));
		if (d) d->isPalm = NStubGetI32(hMatcher, "Palm") != 0;
		return d;
	}

	// Serialized match details: "NFMD", the fixed fields, then the mated index pairs.
	const char Magic[4] = {'N', 'F', 'M', 'D'};

	std::string Serialize(const MatchDetails *d)
	{
		std::string s(Magic, 4);
		int32_t fixed[8] = {d->isPalm, d->score, d->centerX, d->centerY, d->rotation, d->translationX, d->translationY, d->matedMinutiaCount};
		s.append((const char *)fixed, sizeof(fixed));
		if (d->matedMinutiaCount > 0) s.append((const char *)d->matedMinutiae, d->matedMinutiaCount * 2 * sizeof(int32_t));
		return s;
	}

	NResult Deserialize(const uint8_t *data, size_t size, MatchDetails **ppDetails)
	{
		int32_t fixed[8];
		if (size < 4 + sizeof(fixed) || memcmp(data, Magic, 4) != 0) return NStubError(N_E_FORMAT, "The buffer does not hold fingerprint match details");
		memcpy(fixed, data + 4, sizeof(fixed));
		size_t pairsSize = fixed[7] > 0 ? (size_t)fixed[7] * 2 * sizeof(int32_t) : 0;
		if (fixed[7] < -1 || size < 4 + sizeof(fixed) + pairsSize) return NStubError(N_E_FORMAT, "The fingerprint match details are truncated");
		MatchDetails *d = (MatchDetails *)calloc(1, sizeof(MatchDetails));
		if (!d) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		d->isPalm = fixed[0];
		d->score = fixed[1];
		d->centerX = fixed[2];
		d->centerY = fixed[3];
		d->rotation = (uint8_t)fixed[4];
		d->translationX = fixed[5];
		d->translationY = fixed[6];
		d->matedMinutiaCount = fixed[7];
		d->matedMinutiae = (int32_t *)malloc(pairsSize + 1);
		memcpy(d->matedMinutiae, data + 4 + sizeof(fixed), pairsSize);
		*ppDetails = d;
		return N_OK;
	}
}

BIO_API NResult NfmCreateEx(NBool isPalm, HNObject *phMatcher)
{
	if (!phMatcher) return NStubErrorNull("hMatcher");
	HNObject o = NStubObjectCreate(NStubTypeDefine("NFMatcher", NULL));
	if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
	NBool palm = isPalm ? 1 : 0;
	NStubSet(o, "Palm", NSK_BOOL, &palm, sizeof(palm));
	NStubObjectSetNative(o, new Identification(), FreeIdentification);
	*phMatcher = o;
	return N_OK;
}

BIO_API NResult NfmIsPalm(HNObject hMatcher, NBool *pValue)
{
	NResult r = NStubCheckObject(hMatcher, NULL, "hMatcher");
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = NStubGetI32(hMatcher, "Palm") != 0;
	return N_OK;
}

BIO_API NResult NfmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, void **ppMatchDetails, int32_t *pScore)
{
	NResult r = NStubCheckObject(hMatcher, NULL, "hMatcher");
	if (r < 0) return r;
	if (!pScore) return NStubErrorNull("score");
	std::vector<Minutia> a, b;
	if ((r = LoadMinutiae(hTemplate1, "hTemplate1", a)) < 0 || (r = LoadMinutiae(hTemplate2, "hTemplate2", b)) < 0) return r;
	MatchDetails *d = ppMatchDetails ? NewDetails(hMatcher) : NULL;
	*pScore = Match(a, b, d);
	if (ppMatchDetails) *ppMatchDetails = d;
	return N_OK;
}

BIO_API NResult NfmIdentifyStartN(HNObject hMatcher, HNObject hTemplate, void **ppMatchDetails)
{
	NResult r = NStubCheckObject(hMatcher, NULL, "hMatcher");
	if (r < 0) return r;
	Identification *id = (Identification *)NStubObjectGetNative(hMatcher);
	if (!id) return NStubError(N_E_INVALID_OPERATION, "The object is not a fingerprint matcher");
	std::vector<Minutia> probe;
	if ((r = LoadMinutiae(hTemplate, "hTemplate", probe)) < 0) return r;
	id->probe.swap(probe);
	id->started = true;
	if (ppMatchDetails) *ppMatchDetails = NewDetails(hMatcher);
	return N_OK;
}

BIO_API NResult NfmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, void *pMatchDetails, int32_t *pScore)
{
	NResult r = NStubCheckObject(hMatcher, NULL, "hMatcher");
	if (r < 0) return r;
	if (!pScore) return NStubErrorNull("score");
	Identification *id = (Identification *)NStubObjectGetNative(hMatcher);
	if (!id || !id->started) return NStubError(N_E_INVALID_OPERATION, "IdentifyStart was not called");
	std::vector<Minutia> candidate;
	if ((r = LoadMinutiae(hTemplate, "hTemplate", candidate)) < 0) return r;
	*pScore = Match(id->probe, candidate, (MatchDetails *)pMatchDetails);
	return N_OK;
}

BIO_API NResult NfmIdentifyEnd(HNObject hMatcher)
{
	NResult r = NStubCheckObject(hMatcher, NULL, "hMatcher");
	if (r < 0) return r;
	Identification *id = (Identification *)NStubObjectGetNative(hMatcher);
	if (!id || !id->started) return NStubError(N_E_INVALID_OPERATION, "IdentifyStart was not called");
	id->probe.clear();
	id->started = false;
	return N_OK;
}

BIO_API void NfmMatchDetailsFree(void *pMatchDetails)
{
	MatchDetails *d = (MatchDetails *)pMatchDetails;
	if (!d) return;
	free(d->matedMinutiae);
	free(d);
}

BIO_API NResult NfmMatchDetailsSerializeN(void *pMatchDetails, HNObject *phBuffer)
{
	if (!pMatchDetails) return NStubErrorNull("pMatchDetails");
	if (!phBuffer) return NStubErrorNull("hBuffer");
	std::string s = Serialize((const MatchDetails *)pMatchDetails);
	*phBuffer = NStubBufferCreate(s.data(), s.size());
	return *phBuffer ? N_OK : NStubError(N_E_OUT_OF_MEMORY, NULL);
}

BIO_API NResult NfmMatchDetailsSerializeToStream(void *pMatchDetails, HNObject hStream)
{
	if (!pMatchDetails) return NStubErrorNull("pMatchDetails");
	if (!hStream) return NStubErrorNull("hStream");
	std::string s = Serialize((const MatchDetails *)pMatchDetails);
	return NStubStreamWrite(hStream, s.data(), s.size());
}

BIO_API NResult NfmMatchDetailsDeserializeN(HNObject hBuffer, void **ppMatchDetails)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	if (!ppMatchDetails) return NStubErrorNull("pMatchDetails");
	size_t size;
	const uint8_t *data = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	return Deserialize(data, size, (MatchDetails **)ppMatchDetails);
}

BIO_API NResult NfmMatchDetailsDeserializeFromStream(HNObject hStream, void **ppMatchDetails)
{
	if (!hStream) return NStubErrorNull("hStream");
	if (!ppMatchDetails) return NStubErrorNull("pMatchDetails");
	std::string data;
	NResult r = StdReadStream(hStream, data);
	return r < 0 ? r : Deserialize((const uint8_t *)data.data(), data.size(), (MatchDetails **)ppMatchDetails);
}

/* ---- iris and face matchers: records compared whole ---- */
namespace
{
	struct RecordState
	{
		std::vector<std::string> probe;
		bool started;
	};

	void FreeRecordState(void *p) { delete (RecordState *)p; }

	// The saved state of each record of a template (a record alone counts as one).
	NResult LoadRecords(HNObject hBuffer, const char *param, std::vector<std::string> &out)
	{
		if (!hBuffer) return NStubErrorNull(param);
		size_t size;
		const void *data = NStubBufferPtr(hBuffer, &size);
		HNObject o = NULL;
		NResult r = NStubObjectCreateFromMemory(NULL, data, size, 0, NULL, &o);
		if (r < 0) return r;
		int32_t n = NStubListCount(o, "Record");
		for (int32_t i = 0; i < n || (i == 0 && n == 0); i++)
		{
			HNObject rec = o;
			if (n > 0 && (NStubListGet(o, "Record", i, NSK_OBJ, &rec, sizeof(rec)) < 0 || !rec)) continue;
			void *saved;
			size_t savedSize;
			if (NStubObjectSave(rec, &saved, &savedSize) >= 0)
			{
				out.push_back(std::string((const char *)saved, savedSize));
				NFree(saved);
			}
			if (rec != o) NObjectUnref(rec);
		}
		NObjectUnref(o);
		return N_OK;
	}

	int MatchRecords(const std::vector<std::string> &a, const std::vector<std::string> &b)
	{
		std::vector<bool> used(b.size(), false);
		int matched = 0;
		for (auto &x : a)
			for (size_t j = 0; j < b.size(); j++)
				if (!used[j] && b[j] == x)
				{
					used[j] = true;
					matched++;
					break;
				}
		return a.empty() || b.empty() ? 0 : (int)(200L * matched / (long)(a.size() + b.size()));
	}

	NResult CreateMatcher(const char *typeName, HNObject *ph)
	{
		if (!ph) return NStubErrorNull("hMatcher");
		HNObject o = NStubObjectCreate(NStubTypeDefine(typeName, NULL));
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NStubObjectSetNative(o, new RecordState(), FreeRecordState);
		*ph = o;
		return N_OK;
	}

	NResult VerifyRecords(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, int *pScore)
	{
		NResult r = NStubCheckObject(hMatcher, NULL, "hMatcher");
		if (r < 0) return r;
		if (!pScore) return NStubErrorNull("score");
		std::vector<std::string> a, b;
		if ((r = LoadRecords(hTemplate1, "hTemplate1", a)) < 0 || (r = LoadRecords(hTemplate2, "hTemplate2", b)) < 0) return r;
		*pScore = MatchRecords(a, b);
		return N_OK;
	}

	RecordState *StateOf(HNObject hMatcher, NResult *pr)
	{
		*pr = NStubCheckObject(hMatcher, NULL, "hMatcher");
		if (*pr < 0) return NULL;
		RecordState *st = (RecordState *)NStubObjectGetNative(hMatcher);
		if (!st) *pr = NStubError(N_E_INVALID_OPERATION, "The object is not a matcher");
		return st;
	}

	NResult IdentifyStartRecords(HNObject hMatcher, HNObject hTemplate)
	{
		NResult r;
		RecordState *st = StateOf(hMatcher, &r);
		if (!st) return r;
		std::vector<std::string> probe;
		if ((r = LoadRecords(hTemplate, "hTemplate", probe)) < 0) return r;
		st->probe.swap(probe);
		st->started = true;
		return N_OK;
	}

	NResult IdentifyNextRecords(HNObject hMatcher, HNObject hTemplate, int *pScore)
	{
		NResult r;
		RecordState *st = StateOf(hMatcher, &r);
		if (!st) return r;
		if (!pScore) return NStubErrorNull("score");
		if (!st->started) return NStubError(N_E_INVALID_OPERATION, "IdentifyStart was not called");
		std::vector<std::string> candidate;
		if ((r = LoadRecords(hTemplate, "hTemplate", candidate)) < 0) return r;
		*pScore = MatchRecords(st->probe, candidate);
		return N_OK;
	}

	NResult IdentifyEndRecords(HNObject hMatcher)
	{
		NResult r;
		RecordState *st = StateOf(hMatcher, &r);
		if (!st) return r;
		if (!st->started) return NStubError(N_E_INVALID_OPERATION, "IdentifyStart was not called");
		st->probe.clear();
		st->started = false;
		return N_OK;
	}

	// NemMatchDetails.MatchDetailsData (Neurotec.Biometrics/src/NemMatchDetails.cs): the score; saved as "NEMD" + score.
	int32_t *NewNemDetails(int score)
	{
		int32_t *d = (int32_t *)malloc(sizeof(int32_t));
		if (d) *d = score;
		return d;
	}

	NResult NemDeserialize(const uint8_t *data, size_t size, void **pp)
	{
		if (size < 8 || memcmp(data, "NEMD", 4) != 0) return NStubError(N_E_FORMAT, "The buffer does not hold iris match details");
		int32_t score;
		memcpy(&score, data + 4, 4);
		*pp = NewNemDetails(score);
		return *pp ? N_OK : NStubError(N_E_OUT_OF_MEMORY, NULL);
	}
}

BIO_API NResult NemCreate(HNObject *phMatcher) { return CreateMatcher("NEMatcher", phMatcher); }

BIO_API NResult NemVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, void **ppMatchDetails, int32_t *pScore)
{
	NResult r = VerifyRecords(hMatcher, hTemplate1, hTemplate2, pScore);
	if (r >= 0 && ppMatchDetails) *ppMatchDetails = NewNemDetails(*pScore);
	return r;
}

BIO_API NResult NemIdentifyStartN(HNObject hMatcher, HNObject hTemplate, void **ppMatchDetails)
{
	NResult r = IdentifyStartRecords(hMatcher, hTemplate);
	if (r >= 0 && ppMatchDetails) *ppMatchDetails = NewNemDetails(0);
	return r;
}

BIO_API NResult NemIdentifyNextN(HNObject hMatcher, HNObject hTemplate, void *pMatchDetails, int32_t *pScore)
{
	NResult r = IdentifyNextRecords(hMatcher, hTemplate, pScore);
	if (r >= 0 && pMatchDetails) *(int32_t *)pMatchDetails = *pScore;
	return r;
}

BIO_API NResult NemIdentifyEnd(HNObject hMatcher) { return IdentifyEndRecords(hMatcher); }

BIO_API void NemMatchDetailsFree(void *pMatchDetails) { free(pMatchDetails); }

BIO_API NResult NemMatchDetailsSerializeN(void *pMatchDetails, HNObject *phBuffer)
{
	if (!pMatchDetails) return NStubErrorNull("pMatchDetails");
	if (!phBuffer) return NStubErrorNull("hBuffer");
	uint8_t data[8] = {'N', 'E', 'M', 'D'};
	memcpy(data + 4, pMatchDetails, 4);
	*phBuffer = NStubBufferCreate(data, sizeof(data));
	return *phBuffer ? N_OK : NStubError(N_E_OUT_OF_MEMORY, NULL);
}

BIO_API NResult NemMatchDetailsSerializeToStream(void *pMatchDetails, HNObject hStream)
{
	if (!pMatchDetails) return NStubErrorNull("pMatchDetails");
	if (!hStream) return NStubErrorNull("hStream");
	uint8_t data[8] = {'N', 'E', 'M', 'D'};
	memcpy(data + 4, pMatchDetails, 4);
	return NStubStreamWrite(hStream, data, sizeof(data));
}

BIO_API NResult NemMatchDetailsDeserializeN(HNObject hBuffer, void **ppMatchDetails)
{
	if (!hBuffer) return NStubErrorNull("hBuffer");
	if (!ppMatchDetails) return NStubErrorNull("pMatchDetails");
	size_t size;
	const uint8_t *data = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
	return NemDeserialize(data, size, ppMatchDetails);
}

BIO_API NResult NemMatchDetailsDeserializeFromStream(HNObject hStream, void **ppMatchDetails)
{
	if (!hStream) return NStubErrorNull("hStream");
	if (!ppMatchDetails) return NStubErrorNull("pMatchDetails");
	uint8_t data[8];
	size_t got = 0;
	NResult r = NStubStreamRead(hStream, data, sizeof(data), &got);
	if (r < 0) return r;
	return NemDeserialize(data, got, ppMatchDetails);
}

BIO_API NResult NlmCreate(HNObject *phMatcher) { return CreateMatcher("NLMatcher", phMatcher); }

BIO_API NResult NlmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, double *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	int score = 0;
	NResult r = VerifyRecords(hMatcher, hTemplate1, hTemplate2, &score);
	*pScore = score;
	return r;
}

BIO_API NResult NlmIdentifyStartN(HNObject hMatcher, HNObject hTemplate) { return IdentifyStartRecords(hMatcher, hTemplate); }

BIO_API NResult NlmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, double *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	int score = 0;
	NResult r = IdentifyNextRecords(hMatcher, hTemplate, &score);
	*pScore = score;
	return r;
}

BIO_API NResult NlmIdentifyEnd(HNObject hMatcher) { return IdentifyEndRecords(hMatcher); }

/* ---- multi-record matchers (Nfsm, Nesm, Nlsm): each probe record against its best gallery record ---- */
namespace
{
	enum Modality { Finger, Iris, Face, Multi };

	// NMMatchDetails.MatchDetailsData (Neurotec.Biometrics/src/NMMatchDetails.cs): the details of each modality or NULL.
	struct NMDetails { int32_t score; void *fingers, *faces, *irises, *palms; };
	static_assert(sizeof(NMDetails) == 40, "NMMatchDetails");
	void FreeNM(NMDetails *d);
	std::string SaveNM(const NMDetails *d);
	NResult LoadNM(const uint8_t *data, size_t size, void **pp);

	// One record: its minutiae (fingers) or its saved state (irises, faces).
	struct Record
	{
		std::vector<Minutia> minutiae;
		std::string state;
	};

	void AddRecord(HNObject rec, Modality m, std::vector<Record> &out)
	{
		Record r;
		if (m == Finger)
		{
			CollectMinutiae(rec, r.minutiae, 3);
		}
		else
		{
			void *saved;
			size_t size;
			if (NStubObjectSave(rec, &saved, &size) < 0) return;
			r.state.assign((const char *)saved, size);
			NFree(saved);
		}
		out.push_back(r);
	}

	NResult LoadRecordList(HNObject hBuffer, const char *param, Modality m, std::vector<Record> &out)
	{
		if (!hBuffer) return NStubErrorNull(param);
		size_t size;
		const void *data = NStubBufferPtr(hBuffer, &size);
		HNObject o = NULL;
		NResult r = NStubObjectCreateFromMemory(NULL, data, size, 0, NULL, &o);
		if (r < 0) return r;
		HNObject t = NStubGetObj(o, m == Finger ? "Fingers" : m == Iris ? "Irises" : "Faces");
		HNObject holder = t ? t : o;
		int32_t n = NStubListCount(holder, "Record");
		for (int32_t i = 0; i < n; i++)
		{
			HNObject rec = NULL;
			if (NStubListGet(holder, "Record", i, NSK_OBJ, &rec, sizeof(rec)) >= 0 && rec)
			{
				AddRecord(rec, m, out);
				NObjectUnref(rec);
			}
		}
		if (n == 0 && !t) AddRecord(o, m, out);
		NObjectUnref(o);
		return N_OK;
	}

	int RecordScore(const Record &a, const Record &b, Modality m, MatchDetails *nfm)
	{
		if (m == Finger) return Match(a.minutiae, b.minutiae, nfm);
		return a.state == b.state ? 100 : 0;
	}

	// Per probe record: the best score, the gallery index (-1 when nothing matched) and, for fingers, its details.
	struct Pairing
	{
		int score, matchedIndex;
		MatchDetails *nfm;
	};

	int MatchTemplates(const std::vector<Record> &a, const std::vector<Record> &b, Modality m, std::vector<Pairing> *pairs, NBool isPalm)
	{
		long sum = 0;
		for (size_t i = 0; i < a.size(); i++)
		{
			Pairing p = {0, -1, NULL};
			for (size_t j = 0; j < b.size(); j++)
			{
				int score = RecordScore(a[i], b[j], m, NULL);
				if (score > p.score)
				{
					p.score = score;
					p.matchedIndex = (int)j;
				}
			}
			if (pairs && m == Finger)
			{
				p.nfm = (MatchDetails *)calloc(1, sizeof(MatchDetails));
				p.nfm->isPalm = isPalm;
				if (p.matchedIndex >= 0) Match(a[i].minutiae, b[p.matchedIndex].minutiae, p.nfm);
			}
			if (pairs) pairs->push_back(p);
			sum += p.score;
		}
		return a.empty() ? 0 : (int)(sum / (long)a.size());
	}

	// Native layouts (Neurotec.Biometrics/src: NfsmMatchDetails, NfsmFingerMatchDetails in NFS.cs,
	// NesmMatchDetails, NesmIrisMatchDetails, NlsmMatchDetails, NlsmFaceMatchDetails).
	struct NfsmDetails { NBool isPalm; int32_t score, count; void *items; };
	struct NfsmItem { int32_t score, matchedIndex; MatchDetails *nfm; };
	struct NesmDetails { int32_t score, count; void *items; };
	struct NesmItem { int32_t score, matchedIndex; int32_t *nem; };
	struct NlsmDetails { double score; int32_t matchedIndex, count; void *items; };
	struct NlsmItem { double score; int32_t matchedIndex; };
	static_assert(sizeof(NfsmDetails) == 24 && sizeof(NfsmItem) == 16 && sizeof(NesmDetails) == 16 && sizeof(NesmItem) == 16
		&& sizeof(NlsmDetails) == 24 && sizeof(NlsmItem) == 16, "multi-record match details");

	void FreeMulti(Modality m, void *p)
	{
		if (!p) return;
		if (m == Multi) return FreeNM((NMDetails *)p);
		if (m == Finger)
		{
			NfsmDetails *d = (NfsmDetails *)p;
			for (int i = 0; i < d->count; i++) NfmMatchDetailsFree(((NfsmItem *)d->items)[i].nfm);
			free(d->items);
		}
		else if (m == Iris)
		{
			NesmDetails *d = (NesmDetails *)p;
			for (int i = 0; i < d->count; i++) free(((NesmItem *)d->items)[i].nem);
			free(d->items);
		}
		else
		{
			free(((NlsmDetails *)p)->items);
		}
		free(p);
	}

	// Fills (or refills) the details block of the modality from a matching.
	void FillMulti(Modality m, void *p, int score, std::vector<Pairing> &pairs)
	{
		int best = -1, bestScore = 0;
		for (size_t i = 0; i < pairs.size(); i++)
			if (pairs[i].score > bestScore) { bestScore = pairs[i].score; best = pairs[i].matchedIndex; }
		int n = (int)pairs.size();
		if (m == Finger)
		{
			NfsmDetails *d = (NfsmDetails *)p;
			for (int i = 0; i < d->count; i++) NfmMatchDetailsFree(((NfsmItem *)d->items)[i].nfm);
			free(d->items);
			NfsmItem *items = (NfsmItem *)calloc(n + 1, sizeof(NfsmItem));
			for (int i = 0; i < n; i++) items[i] = NfsmItem{pairs[i].score, pairs[i].matchedIndex, pairs[i].nfm};
			d->score = score;
			d->count = n;
			d->items = items;
		}
		else if (m == Iris)
		{
			NesmDetails *d = (NesmDetails *)p;
			for (int i = 0; i < d->count; i++) free(((NesmItem *)d->items)[i].nem);
			free(d->items);
			NesmItem *items = (NesmItem *)calloc(n + 1, sizeof(NesmItem));
			for (int i = 0; i < n; i++) items[i] = NesmItem{pairs[i].score, pairs[i].matchedIndex, NewNemDetails(pairs[i].score)};
			d->score = score;
			d->count = n;
			d->items = items;
		}
		else
		{
			NlsmDetails *d = (NlsmDetails *)p;
			free(d->items);
			NlsmItem *items = (NlsmItem *)calloc(n + 1, sizeof(NlsmItem));
			for (int i = 0; i < n; i++) items[i] = NlsmItem{(double)pairs[i].score, pairs[i].matchedIndex};
			d->score = score;
			d->matchedIndex = best;
			d->count = n;
			d->items = items;
		}
	}

	void *NewMulti(Modality m, NBool isPalm)
	{
		void *p = calloc(1, m == Iris ? sizeof(NesmDetails) : 24);
		if (p && m == Finger) ((NfsmDetails *)p)->isPalm = isPalm;
		return p;
	}

	struct MultiState
	{
		Modality modality;
		std::vector<Record> probe;
		bool started;
	};

	void FreeMultiState(void *p) { delete (MultiState *)p; }

	NResult CreateMulti(const char *typeName, Modality m, NBool isPalm, HNObject *ph)
	{
		if (!ph) return NStubErrorNull("hMatcher");
		HNObject o = NStubObjectCreate(NStubTypeDefine(typeName, NULL));
		if (!o) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NBool palm = isPalm ? 1 : 0;
		NStubSet(o, "Palm", NSK_BOOL, &palm, sizeof(palm));
		NStubObjectSetNative(o, new MultiState{m, {}, false}, FreeMultiState);
		*ph = o;
		return N_OK;
	}

	MultiState *MultiOf(HNObject hMatcher, NResult *pr)
	{
		*pr = NStubCheckObject(hMatcher, NULL, "hMatcher");
		if (*pr < 0) return NULL;
		MultiState *st = (MultiState *)NStubObjectGetNative(hMatcher);
		if (!st) *pr = NStubError(N_E_INVALID_OPERATION, "The object is not a matcher");
		return st;
	}

	NResult VerifyMulti(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, void **ppDetails, int *pScore)
	{
		NResult r;
		MultiState *st = MultiOf(hMatcher, &r);
		if (!st) return r;
		std::vector<Record> a, b;
		if ((r = LoadRecordList(hTemplate1, "hTemplate1", st->modality, a)) < 0 || (r = LoadRecordList(hTemplate2, "hTemplate2", st->modality, b)) < 0) return r;
		NBool palm = NStubGetI32(hMatcher, "Palm") != 0;
		std::vector<Pairing> pairs;
		*pScore = MatchTemplates(a, b, st->modality, ppDetails ? &pairs : NULL, palm);
		if (ppDetails)
		{
			*ppDetails = NewMulti(st->modality, palm);
			FillMulti(st->modality, *ppDetails, *pScore, pairs);
		}
		return N_OK;
	}

	NResult StartMulti(HNObject hMatcher, HNObject hTemplate, void **ppDetails)
	{
		NResult r;
		MultiState *st = MultiOf(hMatcher, &r);
		if (!st) return r;
		std::vector<Record> probe;
		if ((r = LoadRecordList(hTemplate, "hTemplate", st->modality, probe)) < 0) return r;
		st->probe.swap(probe);
		st->started = true;
		if (ppDetails) *ppDetails = NewMulti(st->modality, NStubGetI32(hMatcher, "Palm") != 0);
		return N_OK;
	}

	NResult NextMulti(HNObject hMatcher, HNObject hTemplate, void *pDetails, int *pScore)
	{
		NResult r;
		MultiState *st = MultiOf(hMatcher, &r);
		if (!st) return r;
		if (!st->started) return NStubError(N_E_INVALID_OPERATION, "IdentifyStart was not called");
		std::vector<Record> candidate;
		if ((r = LoadRecordList(hTemplate, "hTemplate", st->modality, candidate)) < 0) return r;
		std::vector<Pairing> pairs;
		*pScore = MatchTemplates(st->probe, candidate, st->modality, pDetails ? &pairs : NULL, NStubGetI32(hMatcher, "Palm") != 0);
		if (pDetails) FillMulti(st->modality, pDetails, *pScore, pairs);
		return N_OK;
	}

	NResult EndMulti(HNObject hMatcher)
	{
		NResult r;
		MultiState *st = MultiOf(hMatcher, &r);
		if (!st) return r;
		if (!st->started) return NStubError(N_E_INVALID_OPERATION, "IdentifyStart was not called");
		st->probe.clear();
		st->started = false;
		return N_OK;
	}

	// Saved multi-record details: a tag, the score, the matched index and each item's score and index.
	std::string SaveMulti(Modality m, const void *p)
	{
		if (m == Multi) return SaveNM((const NMDetails *)p);
		std::string s(m == Finger ? "NFSD" : m == Iris ? "NESD" : "NLSD", 4);
		int32_t head[4] = {0, 0, -1, 0};
		std::vector<int32_t> items;
		if (m == Finger)
		{
			const NfsmDetails *d = (const NfsmDetails *)p;
			head[0] = d->isPalm, head[1] = d->score, head[3] = d->count;
			for (int i = 0; i < d->count; i++) items.push_back(((NfsmItem *)d->items)[i].score), items.push_back(((NfsmItem *)d->items)[i].matchedIndex);
		}
		else if (m == Iris)
		{
			const NesmDetails *d = (const NesmDetails *)p;
			head[1] = d->score, head[3] = d->count;
			for (int i = 0; i < d->count; i++) items.push_back(((NesmItem *)d->items)[i].score), items.push_back(((NesmItem *)d->items)[i].matchedIndex);
		}
		else
		{
			const NlsmDetails *d = (const NlsmDetails *)p;
			head[1] = (int32_t)d->score, head[2] = d->matchedIndex, head[3] = d->count;
			for (int i = 0; i < d->count; i++) items.push_back((int32_t)((NlsmItem *)d->items)[i].score), items.push_back(((NlsmItem *)d->items)[i].matchedIndex);
		}
		s.append((const char *)head, sizeof(head));
		s.append((const char *)items.data(), items.size() * sizeof(int32_t));
		return s;
	}

	NResult LoadMulti(Modality m, const uint8_t *data, size_t size, void **pp)
	{
		if (m == Multi) return LoadNM(data, size, pp);
		int32_t head[4];
		const char *tag = m == Finger ? "NFSD" : m == Iris ? "NESD" : "NLSD";
		if (size < 4 + sizeof(head) || memcmp(data, tag, 4) != 0) return NStubError(N_E_FORMAT, "The buffer does not hold match details of this matcher");
		memcpy(head, data + 4, sizeof(head));
		if (head[3] < 0 || size < 4 + sizeof(head) + (size_t)head[3] * 8) return NStubError(N_E_FORMAT, "The match details are truncated");
		std::vector<Pairing> pairs;
		for (int i = 0; i < head[3]; i++)
		{
			int32_t item[2];
			memcpy(item, data + 4 + sizeof(head) + i * 8, 8);
			Pairing p = {item[0], item[1], NULL};
			if (m == Finger)
			{
				p.nfm = (MatchDetails *)calloc(1, sizeof(MatchDetails));
				p.nfm->isPalm = head[0];
				p.nfm->score = item[0];
				p.nfm->matedMinutiaCount = -1;
			}
			pairs.push_back(p);
		}
		void *d = NewMulti(m, head[0]);
		FillMulti(m, d, head[1], pairs);
		if (m == Face) ((NlsmDetails *)d)->matchedIndex = head[2];
		*pp = d;
		return N_OK;
	}

	NResult SerializeMulti(Modality m, void *p, HNObject *phBuffer)
	{
		if (!p) return NStubErrorNull("pMatchDetails");
		if (!phBuffer) return NStubErrorNull("hBuffer");
		std::string s = SaveMulti(m, p);
		*phBuffer = NStubBufferCreate(s.data(), s.size());
		return *phBuffer ? N_OK : NStubError(N_E_OUT_OF_MEMORY, NULL);
	}

	NResult SerializeMultiToStream(Modality m, void *p, HNObject hStream)
	{
		if (!p) return NStubErrorNull("pMatchDetails");
		if (!hStream) return NStubErrorNull("hStream");
		std::string s = SaveMulti(m, p);
		return NStubStreamWrite(hStream, s.data(), s.size());
	}

	NResult DeserializeMulti(Modality m, HNObject hBuffer, void **pp)
	{
		if (!hBuffer) return NStubErrorNull("hBuffer");
		if (!pp) return NStubErrorNull("pMatchDetails");
		size_t size;
		const uint8_t *data = (const uint8_t *)NStubBufferPtr(hBuffer, &size);
		return LoadMulti(m, data, size, pp);
	}

	NResult DeserializeMultiFromStream(Modality m, HNObject hStream, void **pp)
	{
		if (!hStream) return NStubErrorNull("hStream");
		if (!pp) return NStubErrorNull("pMatchDetails");
		std::string data;
		NResult r = StdReadStream(hStream, data);
		return r < 0 ? r : LoadMulti(m, (const uint8_t *)data.data(), data.size(), pp);
	}
}

namespace
{
	void FreeNM(NMDetails *d)
	{
		if (!d) return;
		FreeMulti(Finger, d->fingers);
		FreeMulti(Face, d->faces);
		FreeMulti(Iris, d->irises);
		FreeMulti(Finger, d->palms);
		free(d);
	}

	std::string SaveNM(const NMDetails *d)
	{
		std::string s;
		if (d->fingers) s += SaveMulti(Finger, d->fingers);
		if (d->faces) s += SaveMulti(Face, d->faces);
		if (d->irises) s += SaveMulti(Iris, d->irises);
		if (d->palms) s += SaveMulti(Finger, d->palms);
		return s;
	}

	// Each part: its tag, then isPalm, score, matched index and item count, then (score, index) per item.
	NResult LoadNM(const uint8_t *data, size_t size, void **pp)
	{
		NMDetails *d = (NMDetails *)calloc(1, sizeof(NMDetails));
		if (!d) return NStubError(N_E_OUT_OF_MEMORY, NULL);
		NResult r = size ? N_OK : NStubError(N_E_FORMAT, "The buffer holds no match details");
		long sum = 0, count = 0;
		for (size_t at = 0; r >= 0 && at < size;)
		{
			const uint8_t *p = data + at;
			size_t left = size - at;
			int32_t head[4] = { 0, 0, 0, 0 };
			if (left >= 4 + sizeof(head)) memcpy(head, p + 4, sizeof(head));
			Modality m = left >= 4 && memcmp(p, "NESD", 4) == 0 ? Iris : left >= 4 && memcmp(p, "NLSD", 4) == 0 ? Face : Finger;
			void **part = m == Iris ? &d->irises : m == Face ? &d->faces : head[0] ? &d->palms : &d->fingers;
			size_t partSize = head[3] >= 0 ? 4 + sizeof(head) + (size_t)head[3] * 8 : 0;
			r = *part ? NStubError(N_E_FORMAT, "The match details hold a modality twice") : LoadMulti(m, p, std::min(partSize, left), part);
			for (int32_t i = 0; r >= 0 && i < head[3]; i++, count++)
			{
				int32_t item;
				memcpy(&item, p + 4 + sizeof(head) + i * 8, sizeof(item));
				sum += item;
			}
			at += partSize;
		}
		if (r < 0)
		{
			FreeNM(d);
			return r;
		}
		d->score = count ? (int32_t)(sum / count) : 0;
		*pp = d;
		return N_OK;
	}
}

#define DETAILS(P, M) \
	BIO_API void P##MatchDetailsFree(void *p) { FreeMulti(M, p); } \
	BIO_API NResult P##MatchDetailsSerializeN(void *p, HNObject *phBuffer) { return SerializeMulti(M, p, phBuffer); } \
	BIO_API NResult P##MatchDetailsSerializeToStream(void *p, HNObject hStream) { return SerializeMultiToStream(M, p, hStream); } \
	BIO_API NResult P##MatchDetailsDeserializeN(HNObject hBuffer, void **pp) { return DeserializeMulti(M, hBuffer, pp); } \
	BIO_API NResult P##MatchDetailsDeserializeFromStream(HNObject hStream, void **pp) { return DeserializeMultiFromStream(M, hStream, pp); }

#define MULTI_DETAILS(P, M) \
	DETAILS(P, M) \
	BIO_API NResult P##IdentifyStartN(HNObject hMatcher, HNObject hTemplate, void **pp) { return StartMulti(hMatcher, hTemplate, pp); } \
	BIO_API NResult P##IdentifyEnd(HNObject hMatcher) { return EndMulti(hMatcher); }

MULTI_DETAILS(Nfsm, Finger)
MULTI_DETAILS(Nesm, Iris)
MULTI_DETAILS(Nlsm, Face)
DETAILS(NM, Multi)

BIO_API NResult NfsmCreateEx(NBool isPalm, HNObject *phMatcher) { return CreateMulti("NfsMatcher", Finger, isPalm, phMatcher); }
BIO_API NResult NfsmIsPalm(HNObject hMatcher, NBool *pValue) { return NfmIsPalm(hMatcher, pValue); }
BIO_API NResult NesmCreate(HNObject *phMatcher) { return CreateMulti("NesMatcher", Iris, 0, phMatcher); }
BIO_API NResult NlsmCreate(HNObject *phMatcher) { return CreateMulti("NlsMatcher", Face, 0, phMatcher); }

BIO_API NResult NfsmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, void **pp, int32_t *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	return VerifyMulti(hMatcher, hTemplate1, hTemplate2, pp, pScore);
}

BIO_API NResult NesmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, void **pp, int32_t *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	return VerifyMulti(hMatcher, hTemplate1, hTemplate2, pp, pScore);
}

BIO_API NResult NlsmVerifyN(HNObject hMatcher, HNObject hTemplate1, HNObject hTemplate2, void **pp, double *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	int score = 0;
	NResult r = VerifyMulti(hMatcher, hTemplate1, hTemplate2, pp, &score);
	*pScore = score;
	return r;
}

BIO_API NResult NfsmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, void *p, int32_t *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	return NextMulti(hMatcher, hTemplate, p, pScore);
}

BIO_API NResult NesmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, void *p, int32_t *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	return NextMulti(hMatcher, hTemplate, p, pScore);
}

BIO_API NResult NlsmIdentifyNextN(HNObject hMatcher, HNObject hTemplate, void *p, double *pScore)
{
	if (!pScore) return NStubErrorNull("score");
	int score = 0;
	NResult r = NextMulti(hMatcher, hTemplate, p, &score);
	*pScore = score;
	return r;
}
