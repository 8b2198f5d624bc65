using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the biographic attribute schema. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class BiographicAttributesAdminApi : IBiographicAttributesAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            public const string BiographicAttributes = "/admin/biographic-attributes";
        }

        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public BiographicAttributesAdminApi(string basePath)
        {
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public BiographicAttributesAdminApi(Configuration configuration = null)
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

        public List<BiographicAttribute> GetBiographicAttributes()
        {
            return GetBiographicAttributesWithHttpInfo().Data;
        }

        public ApiResponse<List<BiographicAttribute>> GetBiographicAttributesWithHttpInfo()
        {
            return ApiCall.Send<List<BiographicAttribute>>(this, "GetBiographicAttributes", Method.GET, Paths.BiographicAttributes);
        }

        public async System.Threading.Tasks.Task<List<BiographicAttribute>> GetBiographicAttributesAsync()
        {
            return (await GetBiographicAttributesAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<BiographicAttribute>>> GetBiographicAttributesAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<List<BiographicAttribute>>(this, "GetBiographicAttributes", Method.GET, Paths.BiographicAttributes);
        }

        public Task SetBiographicAttributes(List<BiographicAttribute> body = null)
        {
            return SetBiographicAttributesWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetBiographicAttributesWithHttpInfo(List<BiographicAttribute> body = null)
        {
            return ApiCall.Send<Task>(this, "SetBiographicAttributes", Method.POST, Paths.BiographicAttributes, body);
        }

        public async System.Threading.Tasks.Task<Task> SetBiographicAttributesAsync(List<BiographicAttribute> body = null)
        {
            return (await SetBiographicAttributesAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetBiographicAttributesAsyncWithHttpInfo(List<BiographicAttribute> body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetBiographicAttributes", Method.POST, Paths.BiographicAttributes, body);
        }
    }
}
