/*
 * Wraps one admin endpoint path in a client class that lists and replaces biographic attributes
 * over HTTP, with a blocking and an awaitable form of each operation. Each plain call delegates to
 * its WithHttpInfo twin and returns only the deserialized data. Each WithHttpInfo method builds
 * headers from the configuration's default headers and credentials, sends the request through the
 * configuration's ApiClient, and passes the raw response to ExceptionFactory before wrapping
 * status, headers and data in an ApiResponse. Configuration is the one piece of state every call
 * reads, so replacing it redirects all later requests.
 */
namespace Neurotec.Accelerator.Admin.Rest.Api {
    /// <summary>
    /// Implements the admin API interface and the accessor interface that exposes Configuration and
    /// ExceptionFactory.
    /// </summary>
    public class BiographicAttributesAdminApi : IBiographicAttributesAdminApi, Neurotec.Accelerator.Admin.Rest.Client.IApiAccessor {
        /// <summary>
        /// Starts as a delegate that returns null for every response, so no exception is raised.
        /// Both constructors overwrite it before any request can be made.
        /// </summary>
        private Neurotec.Accelerator.Admin.Rest.Client.ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Builds a fresh Configuration holding only the given base path, so default headers and
        /// credentials start out as that new object provides them.
        /// </summary>
        public BiographicAttributesAdminApi(string basePath) {
            this.Configuration = new Neurotec.Accelerator.Admin.Rest.Client.Configuration { BasePath = basePath };
            ExceptionFactory = Neurotec.Accelerator.Admin.Rest.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// A null argument falls back to the static Configuration.Default instead of a new object.
        /// </summary>
        public BiographicAttributesAdminApi(Neurotec.Accelerator.Admin.Rest.Client.Configuration configuration = null) {
            this.Configuration = configuration ?? Neurotec.Accelerator.Admin.Rest.Client.Configuration.Default;
            ExceptionFactory = Neurotec.Accelerator.Admin.Rest.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Reads the URL from the RestClient inside ApiClient, not from a stored string, so it
        /// reflects whichever ApiClient the configuration currently holds.
        /// </summary>
        public string GetBasePath() {
            return this.Configuration.ApiClient.RestClient.BaseUrl.ToString();
        }

        [System.Obsolete("SetBasePath is deprecated, please do 'Configuration.ApiClient = new ApiClient(\"http://new-path\")' instead.")]
        public void SetBasePath(string basePath) {
        }

        /// <summary>
        /// Every request method reads headers, credentials and the ApiClient from this at call
        /// time, so changes made between calls take effect on the next request.
        /// </summary>
        public Neurotec.Accelerator.Admin.Rest.Client.Configuration Configuration { get; set; }

        /// <summary>
        /// Read twice per request, once for the null test and once to invoke it, and the multicast
        /// check runs on each read.
        /// </summary>
        public Neurotec.Accelerator.Admin.Rest.Client.ExceptionFactory ExceptionFactory {
            get {
                // A delegate combined with += would run several factories and return only the last
                // result, so any invocation list longer than one is refused. A null factory passes
                // this check and simply disables error mapping.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1) {
                    throw new System.InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Returns a read-only wrapper around the configuration's dictionary, so callers cannot add
        /// entries through it, yet later changes made through Configuration still show through.
        /// </summary>
        [System.Obsolete("DefaultHeader is deprecated, please use Configuration.DefaultHeader instead.")]
        public System.Collections.Generic.IDictionary<string, string> DefaultHeader() {
            return new System.Collections.ObjectModel.ReadOnlyDictionary<string, string>(this.Configuration.DefaultHeader);
        }

        [System.Obsolete("AddDefaultHeader is deprecated, please use Configuration.AddDefaultHeader instead.")]
        public void AddDefaultHeader(string key, string value) {
            // Writes straight into the configuration, so the header is sent by every later request
            // from any client using the same Configuration object.
            this.Configuration.AddDefaultHeader(key, value);
        }

        /// <summary>
        /// Blocks until the GET completes; status code and response headers are dropped.
        /// </summary>
        public System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute> GetBiographicAttributes() {
            Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>> localVarResponse = GetBiographicAttributesWithHttpInfo();
            return localVarResponse.Data;
        }

        /// <summary>
        /// Sends GET to the fixed path with no path, query, form or file parameters and no body.
        /// </summary>
        public Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>> GetBiographicAttributesWithHttpInfo() {
            var localVarPath = "/admin/biographic-attributes";
            var localVarPathParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarQueryParams = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            // Copying the default headers keeps the Accept and Authorization entries added below
            // out of the shared configuration dictionary.
            var localVarHeaderParams = new System.Collections.Generic.Dictionary<string, string>(this.Configuration.DefaultHeader);
            var localVarFormParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarFileParams = new System.Collections.Generic.Dictionary<string, RestSharp.FileParameter>();
            object localVarPostBody = null;

            string[] localVarHttpContentTypes = new string[] { "application/json" };
            // Only one candidate type is offered, so the ApiClient's choice is made from that
            // single entry.
            string localVarHttpContentType = this.Configuration.ApiClient.SelectHeaderContentType(localVarHttpContentTypes);

            string[] localVarHttpHeaderAccepts = new string[] { "application/json" };
            string localVarHttpHeaderAccept = this.Configuration.ApiClient.SelectHeaderAccept(localVarHttpHeaderAccepts);
            // Uses Add, which throws if the copied default headers already contain an Accept key,
            // unlike the Authorization entry below, which is assigned.
            if (localVarHttpHeaderAccept != null)
                localVarHeaderParams.Add("Accept", localVarHttpHeaderAccept);

            // Basic credentials are sent when either value is non-empty. For Username "u" and
            // Password "p" the header is "Basic " plus Base64Encode("u:p"); with only a password
            // set, the null username concatenates as empty and ":p" is encoded.
            if (!string.IsNullOrEmpty(this.Configuration.Username) || !string.IsNullOrEmpty(this.Configuration.Password)) {
                // Assigning through the indexer replaces any Authorization entry taken from the
                // default headers.
                localVarHeaderParams["Authorization"] = "Basic " + Neurotec.Accelerator.Admin.Rest.Client.ApiClient.Base64Encode(this.Configuration.Username + ":" + this.Configuration.Password);
            }

            // The result is cast to RestSharp's IRestResponse, so an ApiClient returning any other
            // type would fail here with an invalid cast.
            RestSharp.IRestResponse localVarResponse = (RestSharp.IRestResponse)this.Configuration.ApiClient.CallApi(localVarPath,
                RestSharp.Method.GET, localVarQueryParams, localVarPostBody, localVarHeaderParams, localVarFormParams, localVarFileParams,
                localVarPathParams, localVarHttpContentType);

            // The enum value is cast to int, so a 200 response yields 200 in the returned
            // ApiResponse.
            int localVarStatusCode = (int)localVarResponse.StatusCode;

            // The operation name passed to the factory lets one factory build messages for all
            // operations; a null result means the response is accepted.
            if (ExceptionFactory != null) {
                System.Exception exception = ExceptionFactory("GetBiographicAttributes", localVarResponse);
                if (exception != null) throw exception;
            }

            // Header names become dictionary keys through ToDictionary, which throws if the
            // response repeats a header name. The body is deserialized into the expected list
            // type.
            return new Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>>(localVarStatusCode,
                System.Linq.Enumerable.ToDictionary(localVarResponse.Headers, x => x.Name, x => x.Value.ToString()),
                (System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>)this.Configuration.ApiClient.Deserialize(localVarResponse, typeof(System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>)));
        }

        /// <summary>
        /// Awaits the async twin and discards status and headers, mirroring the blocking
        /// GetBiographicAttributes.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>> GetBiographicAttributesAsync() {
            Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>> localVarResponse = await GetBiographicAttributesAsyncWithHttpInfo();
            return localVarResponse.Data;
        }

        /// <summary>
        /// Same request construction as the blocking version; only the send is awaited through
        /// CallApiAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>>> GetBiographicAttributesAsyncWithHttpInfo() {
            var localVarPath = "/admin/biographic-attributes";
            var localVarPathParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarQueryParams = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            var localVarHeaderParams = new System.Collections.Generic.Dictionary<string, string>(this.Configuration.DefaultHeader);
            var localVarFormParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarFileParams = new System.Collections.Generic.Dictionary<string, RestSharp.FileParameter>();
            object localVarPostBody = null;

            string[] localVarHttpContentTypes = new string[] { "application/json" };
            string localVarHttpContentType = this.Configuration.ApiClient.SelectHeaderContentType(localVarHttpContentTypes);

            string[] localVarHttpHeaderAccepts = new string[] { "application/json" };
            string localVarHttpHeaderAccept = this.Configuration.ApiClient.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarHeaderParams.Add("Accept", localVarHttpHeaderAccept);

            if (!string.IsNullOrEmpty(this.Configuration.Username) || !string.IsNullOrEmpty(this.Configuration.Password)) {
                localVarHeaderParams["Authorization"] = "Basic " + Neurotec.Accelerator.Admin.Rest.Client.ApiClient.Base64Encode(this.Configuration.Username + ":" + this.Configuration.Password);
            }

            // The awaited result is cast the same way as in the blocking path, so both paths hand
            // identical response types to the factory and deserializer.
            RestSharp.IRestResponse localVarResponse = (RestSharp.IRestResponse)await this.Configuration.ApiClient.CallApiAsync(localVarPath,
                RestSharp.Method.GET, localVarQueryParams, localVarPostBody, localVarHeaderParams, localVarFormParams, localVarFileParams,
                localVarPathParams, localVarHttpContentType);

            int localVarStatusCode = (int)localVarResponse.StatusCode;

            if (ExceptionFactory != null) {
                // Reports the same operation name as the blocking call, so a factory cannot tell
                // the sync and async paths apart.
                System.Exception exception = ExceptionFactory("GetBiographicAttributes", localVarResponse);
                if (exception != null) throw exception;
            }

            return new Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>>(localVarStatusCode,
                System.Linq.Enumerable.ToDictionary(localVarResponse.Headers, x => x.Name, x => x.Value.ToString()),
                (System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>)this.Configuration.ApiClient.Deserialize(localVarResponse, typeof(System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute>)));
        }

        /// <summary>
        /// Returns the deserialized Task model from the POST response; the argument may be omitted,
        /// which sends a null body.
        /// </summary>
        public Neurotec.Accelerator.Admin.Rest.Model.Task SetBiographicAttributes(System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute> body = null) {
            Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<Neurotec.Accelerator.Admin.Rest.Model.Task> localVarResponse = SetBiographicAttributesWithHttpInfo(body);
            return localVarResponse.Data;
        }

        /// <summary>
        /// POSTs to the same path used for reading, so the HTTP method alone distinguishes reading
        /// from replacing the attributes.
        /// </summary>
        public Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<Neurotec.Accelerator.Admin.Rest.Model.Task> SetBiographicAttributesWithHttpInfo(System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute> body = null) {
            var localVarPath = "/admin/biographic-attributes";
            var localVarPathParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarQueryParams = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            var localVarHeaderParams = new System.Collections.Generic.Dictionary<string, string>(this.Configuration.DefaultHeader);
            var localVarFormParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarFileParams = new System.Collections.Generic.Dictionary<string, RestSharp.FileParameter>();
            object localVarPostBody = null;

            string[] localVarHttpContentTypes = new string[] { "application/json" };
            string localVarHttpContentType = this.Configuration.ApiClient.SelectHeaderContentType(localVarHttpContentTypes);

            string[] localVarHttpHeaderAccepts = new string[] { "application/json" };
            string localVarHttpHeaderAccept = this.Configuration.ApiClient.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarHeaderParams.Add("Accept", localVarHttpHeaderAccept);

            // A non-null list is serialized by the ApiClient before sending.
            if (body != null && body.GetType() != typeof(byte[])) {
                localVarPostBody = this.Configuration.ApiClient.Serialize(body);
            } else {
                // Reached when body is null, so the null is passed on to CallApi unchanged.
                localVarPostBody = body;
            }

            // Credentials are added after the body is prepared; the order does not matter because
            // both go into separate arguments of CallApi.
            if (!string.IsNullOrEmpty(this.Configuration.Username) || !string.IsNullOrEmpty(this.Configuration.Password)) {
                localVarHeaderParams["Authorization"] = "Basic " + Neurotec.Accelerator.Admin.Rest.Client.ApiClient.Base64Encode(this.Configuration.Username + ":" + this.Configuration.Password);
            }

            // Content type chosen above travels with the serialized body as the last argument.
            RestSharp.IRestResponse localVarResponse = (RestSharp.IRestResponse)this.Configuration.ApiClient.CallApi(localVarPath,
                RestSharp.Method.POST, localVarQueryParams, localVarPostBody, localVarHeaderParams, localVarFormParams, localVarFileParams,
                localVarPathParams, localVarHttpContentType);

            int localVarStatusCode = (int)localVarResponse.StatusCode;

            if (ExceptionFactory != null) {
                // An exception from the factory is thrown after the POST has already been sent, so
                // the server may have acted on it.
                System.Exception exception = ExceptionFactory("SetBiographicAttributes", localVarResponse);
                if (exception != null) throw exception;
            }

            // Deserializes the response into the Task model rather than echoing the submitted
            // list.
            return new Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<Neurotec.Accelerator.Admin.Rest.Model.Task>(localVarStatusCode,
                System.Linq.Enumerable.ToDictionary(localVarResponse.Headers, x => x.Name, x => x.Value.ToString()),
                (Neurotec.Accelerator.Admin.Rest.Model.Task)this.Configuration.ApiClient.Deserialize(localVarResponse, typeof(Neurotec.Accelerator.Admin.Rest.Model.Task)));
        }

        /// <summary>
        /// Awaits the async twin and returns only the deserialized data.
        /// </summary>
        public async System.Threading.Tasks.Task<Neurotec.Accelerator.Admin.Rest.Model.Task> SetBiographicAttributesAsync(System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute> body = null) {
            Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<Neurotec.Accelerator.Admin.Rest.Model.Task> localVarResponse = await SetBiographicAttributesAsyncWithHttpInfo(body);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Builds the same POST as SetBiographicAttributesWithHttpInfo, differing only in awaiting
        /// the send.
        /// </summary>
        public async System.Threading.Tasks.Task<Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<Neurotec.Accelerator.Admin.Rest.Model.Task>> SetBiographicAttributesAsyncWithHttpInfo(System.Collections.Generic.List<Neurotec.Accelerator.Admin.Rest.Model.BiographicAttribute> body = null) {
            var localVarPath = "/admin/biographic-attributes";
            var localVarPathParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarQueryParams = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
            var localVarHeaderParams = new System.Collections.Generic.Dictionary<string, string>(this.Configuration.DefaultHeader);
            var localVarFormParams = new System.Collections.Generic.Dictionary<string, string>();
            var localVarFileParams = new System.Collections.Generic.Dictionary<string, RestSharp.FileParameter>();
            object localVarPostBody = null;

            string[] localVarHttpContentTypes = new string[] { "application/json" };
            string localVarHttpContentType = this.Configuration.ApiClient.SelectHeaderContentType(localVarHttpContentTypes);

            string[] localVarHttpHeaderAccepts = new string[] { "application/json" };
            string localVarHttpHeaderAccept = this.Configuration.ApiClient.SelectHeaderAccept(localVarHttpHeaderAccepts);
            if (localVarHttpHeaderAccept != null)
                localVarHeaderParams.Add("Accept", localVarHttpHeaderAccept);

            // Same serialization rule as the blocking version: only a null body skips the
            // ApiClient serializer.
            if (body != null && body.GetType() != typeof(byte[])) {
                localVarPostBody = this.Configuration.ApiClient.Serialize(body);
            } else {
                localVarPostBody = body;
            }

            if (!string.IsNullOrEmpty(this.Configuration.Username) || !string.IsNullOrEmpty(this.Configuration.Password)) {
                localVarHeaderParams["Authorization"] = "Basic " + Neurotec.Accelerator.Admin.Rest.Client.ApiClient.Base64Encode(this.Configuration.Username + ":" + this.Configuration.Password);
            }

            // Awaits CallApiAsync; request arguments are identical to the blocking POST.
            RestSharp.IRestResponse localVarResponse = (RestSharp.IRestResponse)await this.Configuration.ApiClient.CallApiAsync(localVarPath,
                RestSharp.Method.POST, localVarQueryParams, localVarPostBody, localVarHeaderParams, localVarFormParams, localVarFileParams,
                localVarPathParams, localVarHttpContentType);

            int localVarStatusCode = (int)localVarResponse.StatusCode;

            // Runs after the awaited send, so a factory exception surfaces through the returned
            // task rather than at the call site.
            if (ExceptionFactory != null) {
                System.Exception exception = ExceptionFactory("SetBiographicAttributes", localVarResponse);
                if (exception != null) throw exception;
            }

            // Wraps status, headers and the deserialized Task model exactly as the blocking
            // version does.
            return new Neurotec.Accelerator.Admin.Rest.Client.ApiResponse<Neurotec.Accelerator.Admin.Rest.Model.Task>(localVarStatusCode,
                System.Linq.Enumerable.ToDictionary(localVarResponse.Headers, x => x.Name, x => x.Value.ToString()),
                (Neurotec.Accelerator.Admin.Rest.Model.Task)this.Configuration.ApiClient.Deserialize(localVarResponse, typeof(Neurotec.Accelerator.Admin.Rest.Model.Task)));
        }
    }
}
