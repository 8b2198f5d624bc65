/*
 * Stand-in for the product's NBiometricClient library (libNBiometricClient.so), written from the
 * managed callers in Neurotec.Biometrics.Client/src: the remote connections. A cluster connection keeps its host,
 * ports, retry count and further addresses (NClusterAddress: host, port, admin port) in its store;
 * the client lists its remote connections in its store list "RemoteConnection". Nothing is sent over
 * a network: the work a client is given runs on the plain engine stand-in whatever it lists. The
 * multimodal ABIS connection and the rest are the generated defaults (arguments kept as properties).
 */
#include "Client.h"

using namespace nbc;

namespace {

/* NClusterAddress_ (Neurotec.Biometrics.Client/src/Neurotec/Biometrics/Client/Interop/NClusterAddress_.cs). */
struct Address
{
	HNString hHost;
	int32_t port, adminPort;
};

HNObject ClusterType() { return NStubTypeDefine("NClusterBiometricConnection", "NRemoteBiometricConnection"); }

NResult CheckConnection(HNObject h) { return NStubCheckObject(h, ClusterType(), "hConnection"); }

NResult NewCluster(const char *host, int32_t port, int32_t adminPort, HNObject *phConnection)
{
	if (!phConnection) return NStubErrorNull("hConnection");
	HNObject h = NStubObjectCreate(ClusterType());
	NStubSet(h, "Host", NSK_STR, host, 0);
	NStubSet(h, "Port", NSK_I32, &port, 4);
	NStubSet(h, "AdminPort", NSK_I32, &adminPort, 4);
	*phConnection = h;
	return N_OK;
}

/* The addresses are three parallel lists of the connection's store. */
NResult PutAddress(HNObject h, int32_t index, const Address *value, bool insert)
{
	NResult r = CheckConnection(h);
	if (r < 0) return r;
	if (!value) return NStubErrorNull("value");
	auto put = insert ? NStubListInsert : NStubListSet;
	const char *host = NStubStringUtf8(value->hHost, nullptr);
	if ((r = put(h, "Address.Host", index, NSK_STR, host, 0)) < 0) return r;
	if (insert) index = r;
	put(h, "Address.Port", index, NSK_I32, &value->port, 4);
	put(h, "Address.AdminPort", index, NSK_I32, &value->adminPort, 4);
	return index;
}

} // namespace

NBC_API NResult NClusterAddressCreateN(HNString hHost, int32_t port, int32_t adminPort, Address *pValue)
{
	if (!pValue) return NStubErrorNull("value");
	pValue->hHost = NStubStringFromUtf8(NStubStringUtf8(hHost, nullptr), -1);
	pValue->port = port;
	pValue->adminPort = adminPort;
	return N_OK;
}

NBC_API NResult NClusterAddressDispose(Address *pValue)
{
	if (!pValue) return NStubErrorNull("hValue");
	NStringFree(pValue->hHost);
	pValue->hHost = nullptr;
	return N_OK;
}

NBC_API NResult NClusterBiometricConnectionCreateWithHostN(HNString hHost, int32_t port, int32_t adminPort, HNObject *phConnection)
{
	return NewCluster(NStubStringUtf8(hHost, nullptr), port, adminPort, phConnection);
}

NBC_API NResult NClusterBiometricConnectionCreateWithAddress(const Address *pAddress, HNObject *phConnection)
{
	if (!pAddress) return NStubErrorNull("address");
	return NewCluster(NStubStringUtf8(pAddress->hHost, nullptr), pAddress->port, pAddress->adminPort, phConnection);
}

NBC_API NResult NClusterBiometricConnectionGetAddressCount(HNObject hConnection, int32_t *pValue)
{
	NResult r = CheckConnection(hConnection);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	*pValue = NStubListCount(hConnection, "Address.Host");
	return N_OK;
}

NBC_API NResult NClusterBiometricConnectionGetAddress(HNObject hConnection, int32_t index, Address *pValue)
{
	NResult r = CheckConnection(hConnection);
	if (r < 0) return r;
	if (!pValue) return NStubErrorNull("value");
	const char *host = nullptr;
	if ((r = NStubListGet(hConnection, "Address.Host", index, NSK_STR, &host, 0)) < 0) return r;
	NStubListGet(hConnection, "Address.Port", index, NSK_I32, &pValue->port, 4);
	NStubListGet(hConnection, "Address.AdminPort", index, NSK_I32, &pValue->adminPort, 4);
	pValue->hHost = NStubStringFromUtf8(host, -1);
	return N_OK;
}

NBC_API NResult NClusterBiometricConnectionGetAddresses(HNObject hConnection, Address **parValues, int32_t *pValueCount)
{
	NResult r = CheckConnection(hConnection);
	if (r < 0) return r;
	if (!parValues || !pValueCount) return NStubErrorNull("arValues");
	int32_t n = NStubListCount(hConnection, "Address.Host");
	Address *values = (Address *)NCAlloc(sizeof(Address) * (n + 1));
	for (int32_t i = 0; i < n; i++) NClusterBiometricConnectionGetAddress(hConnection, i, &values[i]);
	*parValues = values;
	*pValueCount = n;
	return N_OK;
}

NBC_API NResult NClusterBiometricConnectionGetAddressCapacity(HNObject hConnection, int32_t *pValue)
{
	return NClusterBiometricConnectionGetAddressCount(hConnection, pValue);
}

NBC_API NResult NClusterBiometricConnectionSetAddressCapacity(HNObject hConnection, int32_t value)
{
	NResult r = CheckConnection(hConnection);
	if (r < 0) return r;
	return value < NStubListCount(hConnection, "Address.Host") ? NStubErrorParam(N_E_ARGUMENT_OUT_OF_RANGE, "value", "The capacity is less than the count") : N_OK;
}

NBC_API NResult NClusterBiometricConnectionSetAddress(HNObject hConnection, int32_t index, const Address *pValue)
{
	NResult r = PutAddress(hConnection, index, pValue, false);
	return r < 0 ? r : N_OK;
}

NBC_API NResult NClusterBiometricConnectionAddAddress(HNObject hConnection, const Address *pValue, int32_t *pIndex)
{
	if (!pIndex) return NStubErrorNull("index");
	NResult r = PutAddress(hConnection, -1, pValue, true);
	if (r < 0) return r;
	*pIndex = r;
	return N_OK;
}

NBC_API NResult NClusterBiometricConnectionInsertAddress(HNObject hConnection, int32_t index, const Address *pValue)
{
	if (index < 0 || index > NStubListCount(hConnection, "Address.Host")) return NStubErrorIndex("index", index, NStubListCount(hConnection, "Address.Host"));
	NResult r = PutAddress(hConnection, index, pValue, true);
	return r < 0 ? r : N_OK;
}

NBC_API NResult NClusterBiometricConnectionRemoveAddressAt(HNObject hConnection, int32_t index)
{
	NResult r = CheckConnection(hConnection);
	if (r < 0 || (r = NStubListRemoveAt(hConnection, "Address.Host", index)) < 0) return r;
	NStubListRemoveAt(hConnection, "Address.Port", index);
	return NStubListRemoveAt(hConnection, "Address.AdminPort", index);
}

NBC_API NResult NClusterBiometricConnectionClearAddresses(HNObject hConnection)
{
	NResult r = CheckConnection(hConnection);
	if (r < 0) return r;
	NStubListClear(hConnection, "Address.Host");
	NStubListClear(hConnection, "Address.Port");
	return NStubListClear(hConnection, "Address.AdminPort");
}

NBC_API NResult NBiometricClientAddRemoteConnectionToClusterN(HNObject hBiometricClient, HNString hHost, int32_t port, int32_t adminPort, HNObject *phConnection)
{
	NResult r = NStubCheckObject(hBiometricClient, NStubTypeDefine("NBiometricClient", "NBiometricEngine"), "hBiometricClient");
	if (r < 0) return r;
	if (!hHost) return NStubErrorNull("hHost");
	HNObject c = nullptr;
	if ((r = NewCluster(NStubStringUtf8(hHost, nullptr), port, adminPort, &c)) < 0) return r;
	if ((r = NStubListInsert(hBiometricClient, "RemoteConnection", -1, NSK_OBJ, &c, 0)) < 0)
	{
		NObjectUnref(c);
		return r;
	}
	*phConnection = c;
	return N_OK;
}
