using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the cluster as a whole. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class ClusterAdminApi : IClusterAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            public const string TemplateCounts = "/admin/cluster/template-counts";
            public const string Resplit = "/admin/cluster/resplit";
            public const string Start = "/admin/cluster/start";
        }

        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public ClusterAdminApi(string basePath)
        {
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public ClusterAdminApi(Configuration configuration = null)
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

        public TemplateCounts GetTemplateCounts()
        {
            return GetTemplateCountsWithHttpInfo().Data;
        }

        public ApiResponse<TemplateCounts> GetTemplateCountsWithHttpInfo()
        {
            return ApiCall.Send<TemplateCounts>(this, "GetTemplateCounts", Method.GET, Paths.TemplateCounts);
        }

        public async System.Threading.Tasks.Task<TemplateCounts> GetTemplateCountsAsync()
        {
            return (await GetTemplateCountsAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<TemplateCounts>> GetTemplateCountsAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<TemplateCounts>(this, "GetTemplateCounts", Method.GET, Paths.TemplateCounts);
        }

        public Task ResplitDatabase()
        {
            return ResplitDatabaseWithHttpInfo().Data;
        }

        public ApiResponse<Task> ResplitDatabaseWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "ResplitDatabase", Method.POST, Paths.Resplit);
        }

        public async System.Threading.Tasks.Task<Task> ResplitDatabaseAsync()
        {
            return (await ResplitDatabaseAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> ResplitDatabaseAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "ResplitDatabase", Method.POST, Paths.Resplit);
        }

        public Task StartCluster()
        {
            return StartClusterWithHttpInfo().Data;
        }

        public ApiResponse<Task> StartClusterWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "StartCluster", Method.POST, Paths.Start);
        }

        public async System.Threading.Tasks.Task<Task> StartClusterAsync()
        {
            return (await StartClusterAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StartClusterAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "StartCluster", Method.POST, Paths.Start);
        }
    }
}
