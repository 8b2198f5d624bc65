using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of all nodes of the cluster. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class NodesAdminApi : INodesAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// {id} is filled from the id argument. Kill and Stop use the same placeholder.
            /// </summary>
            public const string Node = "/admin/nodes/{id}";
            /// <summary>
            /// Without an id, this path lists every node as a List of NodeInfo.
            /// </summary>
            public const string Nodes = "/admin/nodes";
            public const string Kill = "/admin/nodes/{id}/kill";
            public const string Stop = "/admin/nodes/{id}/stop";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null for every response. Both constructors
        /// replace it with the default.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public NodesAdminApi(string basePath)
        {
            // This instance gets its own Configuration, separate from Configuration.Default.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public NodesAdminApi(Configuration configuration = null)
        {
            // Passing null, or nothing, shares Configuration.Default with the other API classes.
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

        public NodeInfo GetNodeInfo(int? id)
        {
            return GetNodeInfoWithHttpInfo(id).Data;
        }

        public ApiResponse<NodeInfo> GetNodeInfoWithHttpInfo(int? id)
        {
            // id is a nullable int and goes to ApiCall.PathParam as it is, null included.
            return ApiCall.Send<NodeInfo>(this, "GetNodeInfo", Method.GET, Paths.Node, pathParams: ApiCall.PathParam("id", id));
        }

        public async System.Threading.Tasks.Task<NodeInfo> GetNodeInfoAsync(int? id)
        {
            return (await GetNodeInfoAsyncWithHttpInfo(id)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<NodeInfo>> GetNodeInfoAsyncWithHttpInfo(int? id)
        {
            return ApiCall.SendAsync<NodeInfo>(this, "GetNodeInfo", Method.GET, Paths.Node, pathParams: ApiCall.PathParam("id", id));
        }

        public List<NodeInfo> GetNodesInfo()
        {
            return GetNodesInfoWithHttpInfo().Data;
        }

        public ApiResponse<List<NodeInfo>> GetNodesInfoWithHttpInfo()
        {
            return ApiCall.Send<List<NodeInfo>>(this, "GetNodesInfo", Method.GET, Paths.Nodes);
        }

        public async System.Threading.Tasks.Task<List<NodeInfo>> GetNodesInfoAsync()
        {
            return (await GetNodesInfoAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<NodeInfo>>> GetNodesInfoAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<List<NodeInfo>>(this, "GetNodesInfo", Method.GET, Paths.Nodes);
        }

        public Task KillNode(int? id)
        {
            return KillNodeWithHttpInfo(id).Data;
        }

        public ApiResponse<Task> KillNodeWithHttpInfo(int? id)
        {
            // Kill and stop reach separate endpoints for the same id. This class offers no start.
            return ApiCall.Send<Task>(this, "KillNode", Method.POST, Paths.Kill, pathParams: ApiCall.PathParam("id", id));
        }

        public async System.Threading.Tasks.Task<Task> KillNodeAsync(int? id)
        {
            return (await KillNodeAsyncWithHttpInfo(id)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> KillNodeAsyncWithHttpInfo(int? id)
        {
            return ApiCall.SendAsync<Task>(this, "KillNode", Method.POST, Paths.Kill, pathParams: ApiCall.PathParam("id", id));
        }

        public Task StopNode(int? id)
        {
            return StopNodeWithHttpInfo(id).Data;
        }

        public ApiResponse<Task> StopNodeWithHttpInfo(int? id)
        {
            return ApiCall.Send<Task>(this, "StopNode", Method.POST, Paths.Stop, pathParams: ApiCall.PathParam("id", id));
        }

        public async System.Threading.Tasks.Task<Task> StopNodeAsync(int? id)
        {
            return (await StopNodeAsyncWithHttpInfo(id)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StopNodeAsyncWithHttpInfo(int? id)
        {
            return ApiCall.SendAsync<Task>(this, "StopNode", Method.POST, Paths.Stop, pathParams: ApiCall.PathParam("id", id));
        }
    }
}
