using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the licensing settings and status. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class LicensingAdminApi : ILicensingAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// One path serves both reading and setting. Only the HTTP method, GET or POST, tells
            /// them apart.
            /// </summary>
            public const string Configuration = "/admin/licensing/configuration";
            public const string Status = "/admin/licensing/status";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null for every response. Both constructors
        /// replace it with the default.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public LicensingAdminApi(string basePath)
        {
            // This instance gets its own Configuration, so changes to Configuration.Default do not
            // reach it.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public LicensingAdminApi(Configuration configuration = null)
        {
            // Passing null, or nothing, shares Configuration.Default with the other API classes.
            this.Configuration = configuration ?? Configuration.Default;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public string GetBasePath()
        {
            // The URL is read from the RestClient of the current Configuration, not kept here.
            return this.Configuration.ApiClient.RestClient.BaseUrl.ToString();
        }

        public Configuration Configuration { get; set; }

        public ExceptionFactory ExceptionFactory
        {
            get
            {
                // Only one exception can come back per response, so a multicast delegate is refused.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        public LicensingConfiguration GetLicensingConfiguration()
        {
            return GetLicensingConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<LicensingConfiguration> GetLicensingConfigurationWithHttpInfo()
        {
            return ApiCall.Send<LicensingConfiguration>(this, "GetLicensingConfiguration", Method.GET, Paths.Configuration);
        }

        public async System.Threading.Tasks.Task<LicensingConfiguration> GetLicensingConfigurationAsync()
        {
            return (await GetLicensingConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<LicensingConfiguration>> GetLicensingConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<LicensingConfiguration>(this, "GetLicensingConfiguration", Method.GET, Paths.Configuration);
        }

        public LicensingStatus GetLicensingStatus()
        {
            return GetLicensingStatusWithHttpInfo().Data;
        }

        public ApiResponse<LicensingStatus> GetLicensingStatusWithHttpInfo()
        {
            return ApiCall.Send<LicensingStatus>(this, "GetLicensingStatus", Method.GET, Paths.Status);
        }

        public async System.Threading.Tasks.Task<LicensingStatus> GetLicensingStatusAsync()
        {
            return (await GetLicensingStatusAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<LicensingStatus>> GetLicensingStatusAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<LicensingStatus>(this, "GetLicensingStatus", Method.GET, Paths.Status);
        }

        /// <summary>
        /// body defaults to null and is handed to ApiCall as it is, with the same path used by the
        /// read.
        /// </summary>
        public Task SetLicensingConfiguration(LicensingConfiguration body = null)
        {
            return SetLicensingConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetLicensingConfigurationWithHttpInfo(LicensingConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetLicensingConfiguration", Method.POST, Paths.Configuration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetLicensingConfigurationAsync(LicensingConfiguration body = null)
        {
            return (await SetLicensingConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetLicensingConfigurationAsyncWithHttpInfo(LicensingConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetLicensingConfiguration", Method.POST, Paths.Configuration, body);
        }
    }
}
