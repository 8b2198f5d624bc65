/*
 * Wraps the Grant Bio HTTP API. Each public method builds a relative URL under EndpointUri, sends
 * one request through a rest client created on first use, and, where a result is expected, reads
 * the body into a response model. BioData calls address a record by its id. Capture calls address
 * a capture session and pass an access ticket as a query parameter. The client passes itself to
 * the rest client as its exception builder. The constructors only store the endpoint and key, so
 * nothing is sent before the first call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Grant.Bio.Api;
using Grant.Bio.Api.BioData;
using Grant.Bio.Api.Capture;
using Lacuna.RestClient;

namespace Grant.Bio.Client
{

    public class GrantBioClient : IRestExceptionBuilder
    {
        private HttpRestClient _restClient;
        public Uri EndpointUri { get; private set; }
        protected string ApiKey;
        /// <summary>
        /// Built once, from the EndpointUri and ApiKey values at first use; a later change to the
        /// protected ApiKey does not reach a client that already exists.
        /// </summary>
        protected HttpRestClient RestClient => _restClient ?? (_restClient = new HttpRestClient(EndpointUri, this, ApiKey));
     

        /// <summary>
        /// The rest client calls this through its IRestExceptionBuilder role: the error body is
        /// read as ErrorModel and wrapped with the request's verb and URI.
        /// </summary>
        public async Task<Exception> BuildExceptionAsync(HttpMethod verb, Uri uri, HttpContent content) {
            ErrorModel errorModel = await content.ReadAsAsyncP<ErrorModel>().ConfigureAwait(false);
            return new GrantBioException(verb, uri, errorModel);
        }

        /// <summary>
        /// new Uri(string) throws on a relative or malformed string, so the endpoint must be
        /// absolute.
        /// </summary>
        public GrantBioClient(string endpointUrl, string apiKey = null) : this(new Uri(endpointUrl), apiKey) {}

        public GrantBioClient(Uri endpointUri, string apiKey = null) {
            EndpointUri = endpointUri;
            ApiKey = apiKey;
        }

        public async Task<BioDataResponse> CreateBiometricDataAsync(string alias, Guid billingId)
        {
            var requestModel = new BioDataCreateRequest {
                Alias = alias,
                BillingId = billingId
            };
            const string url = "api/BioData/create";
            // POST with alias and billing id in the JSON body; the reply is read as
            // BioDataResponse.
            HttpResponseMessage httpResponseMessage = await RestClient.PostAsJsonAsync(url, requestModel).ConfigureAwait(false);
            return await httpResponseMessage.Content.ReadAsAsyncP<BioDataResponse>().ConfigureAwait(false);
        }

        public async Task<BioDataResponse> GetBioCaptureLinkAsync(Guid id) {
            return await getAsync<BioDataResponse>($"api/BioData/{id}/link");
        }

        public async Task<ImageLinksResponse> GetImageLinksAsync(Guid id) {
            return await getAsync<ImageLinksResponse>($"api/BioData/{id}/imageLinks");
        }

        public async Task<GetBioDataStatusResponse> GetBioDataStatusAsync(Guid id)
        {
            return await getAsync<GetBioDataStatusResponse>($"api/BioData/{id}/status");
        }

        public async Task ConfirmBioDataAsync(Guid id)
        {
            string url = $"api/BioData/{id}/confirm";
             // The id goes both in the path and as the JSON body, and no reply body is read.
             await RestClient.PutAsJsonAsync<Guid>(url, id);
        }

        public async Task<StartCaptureResponse> StartBioCaptureAsync(Guid bioCaptureId, string accessTicket)
        {
            // The same URL is used by CompleteFingerprintSetCaptureAsync; GET here and POST there
            // select the operation.
            string url = getBioApiLink(bioCaptureId, accessTicket);
            return await getAsync<StartCaptureResponse>(url);
        }

        public async Task CompleteFingerprintSetCaptureAsync(Guid bioCaptureId, string accessTicket, FinishCaptureRequest request)
        {
            string url = getBioApiLink(bioCaptureId, accessTicket);
            await RestClient.PostAsJsonAsync(url, request).ConfigureAwait(false);
        }

        public async Task<AcquireLicenseResponse> AcquireLicenseAsync(Guid bioCaptureId,string accessTicket, List<string> hardwareIds, bool? acquireNewLicense = null)
        {
            // Unlike the other capture calls this one uses PUT on its own acquire-license path.
            string url = appendAccesTicket($"api/capture/{bioCaptureId}/acquire-license", accessTicket);
            var request = new AcquireLicenseRequest
            {
                AcquireNewLicense = acquireNewLicense,
                HardwareIds = hardwareIds
            };
            HttpResponseMessage httpResponseMessage = await RestClient.PutAsJsonAsync(url, request).ConfigureAwait(false);
            AcquireLicenseResponse result = await httpResponseMessage.Content.ReadAsAsyncP<AcquireLicenseResponse>().ConfigureAwait(false);
            return result;
        }

        
        #region Http Helpers
        /// <summary>
        /// Shared GET helper: the reply body is read as T with no status check of its own.
        /// </summary>
        private async Task<T> getAsync<T>(string url)
        {
            HttpResponseMessage httpResponseMessage = await RestClient.GetAsync(url).ConfigureAwait(false);
            return await httpResponseMessage.Content.ReadAsAsyncP<T>().ConfigureAwait(false);
        }

        #endregion

        #region URL      
        /// <summary>
        /// For example, "api/capture/abc" with ticket "t1" gives
        /// "api/capture/abc?access_ticket=t1"; the ticket is appended unchanged.
        /// </summary>
        private string appendAccesTicket(string url, string accessTicket)
        {
            return url + "?access_ticket=" + accessTicket;
        }

        private string getBioApiLink(Guid bioCaptureId, string accessTicket)
        {
            return appendAccesTicket($"api/capture/{bioCaptureId}", accessTicket);
        }
        #endregion
    }


}
