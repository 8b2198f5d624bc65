using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the admin account and SNMP. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class AdminApi : IAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// Password has only a POST operation; SnmpConfiguration is read with GET and set with
            /// POST on the same path.
            /// </summary>
            public const string Password = "/admin/password";
            public const string SnmpConfiguration = "/admin/snmp/configuration";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null, that is, no exception for any
        /// response.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public AdminApi(string basePath)
        {
            // Builds a new Configuration from basePath rather than changing Configuration.Default.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public AdminApi(Configuration configuration = null)
        {
            // A null argument falls back to Configuration.Default.
            this.Configuration = configuration ?? Configuration.Default;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public string GetBasePath()
        {
            return this.Configuration.ApiClient.RestClient.BaseUrl.ToString();
        }

        public Configuration Configuration { get; set; }

        public ExceptionFactory ExceptionFactory
        {
            // The check runs on every read, not in the setter, so a multicast delegate that is set
            // only fails at the next read.
            get
            {
                // Only one exception can come back per response, so a multicast delegate is refused.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Returns the model Task, not System.Threading.Tasks.Task; only the blocking form waits
        /// for it.
        /// </summary>
        public Task ChangePassword(Password body = null)
        {
            return ChangePasswordWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> ChangePasswordWithHttpInfo(Password body = null)
        {
            // The operation name passed to ApiCall equals the public method name without Async or
            // WithHttpInfo; keep the two in step when renaming.
            return ApiCall.Send<Task>(this, "ChangePassword", Method.POST, Paths.Password, body);
        }

        public async System.Threading.Tasks.Task<Task> ChangePasswordAsync(Password body = null)
        {
            return (await ChangePasswordAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> ChangePasswordAsyncWithHttpInfo(Password body = null)
        {
            return ApiCall.SendAsync<Task>(this, "ChangePassword", Method.POST, Paths.Password, body);
        }

        public SnmpConfiguration GetSnmpConfiguration()
        {
            return GetSnmpConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<SnmpConfiguration> GetSnmpConfigurationWithHttpInfo()
        {
            return ApiCall.Send<SnmpConfiguration>(this, "GetSnmpConfiguration", Method.GET, Paths.SnmpConfiguration);
        }

        public async System.Threading.Tasks.Task<SnmpConfiguration> GetSnmpConfigurationAsync()
        {
            return (await GetSnmpConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<SnmpConfiguration>> GetSnmpConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<SnmpConfiguration>(this, "GetSnmpConfiguration", Method.GET, Paths.SnmpConfiguration);
        }

        public Task SetSnmpConfiguration(SnmpConfiguration body = null)
        {
            return SetSnmpConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetSnmpConfigurationWithHttpInfo(SnmpConfiguration body = null)
        {
            // POST to the same path that GetSnmpConfiguration reads; body defaults to null.
            return ApiCall.Send<Task>(this, "SetSnmpConfiguration", Method.POST, Paths.SnmpConfiguration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetSnmpConfigurationAsync(SnmpConfiguration body = null)
        {
            return (await SetSnmpConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetSnmpConfigurationAsyncWithHttpInfo(SnmpConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetSnmpConfiguration", Method.POST, Paths.SnmpConfiguration, body);
        }
    }
}
