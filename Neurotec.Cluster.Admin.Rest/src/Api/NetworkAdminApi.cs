using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the network settings of the matching node. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class NetworkAdminApi : INetworkAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            public const string Configuration = "/admin/network/configuration";
        }

        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public NetworkAdminApi(string basePath)
        {
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public NetworkAdminApi(Configuration configuration = null)
        {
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
            get
            {
                // Only one exception can come back per response, so a multicast delegate is refused.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                return _exceptionFactory;
            }
            set { _exceptionFactory = value; }
        }

        public NetworkConfiguration GetNetworkConfiguration()
        {
            return GetNetworkConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<NetworkConfiguration> GetNetworkConfigurationWithHttpInfo()
        {
            return ApiCall.Send<NetworkConfiguration>(this, "GetNetworkConfiguration", Method.GET, Paths.Configuration);
        }

        public async System.Threading.Tasks.Task<NetworkConfiguration> GetNetworkConfigurationAsync()
        {
            return (await GetNetworkConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<NetworkConfiguration>> GetNetworkConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<NetworkConfiguration>(this, "GetNetworkConfiguration", Method.GET, Paths.Configuration);
        }

        public Task SetNetworkConfiguration(NetworkConfiguration body = null)
        {
            return SetNetworkConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetNetworkConfigurationWithHttpInfo(NetworkConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetNetworkConfiguration", Method.POST, Paths.Configuration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetNetworkConfigurationAsync(NetworkConfiguration body = null)
        {
            return (await SetNetworkConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetNetworkConfigurationAsyncWithHttpInfo(NetworkConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetNetworkConfiguration", Method.POST, Paths.Configuration, body);
        }
    }
}
