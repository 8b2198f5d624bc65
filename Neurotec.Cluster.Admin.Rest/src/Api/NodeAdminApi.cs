using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the local node. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class NodeAdminApi : INodeAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            public const string FullLog = "/admin/node/log/full";
            public const string Info = "/admin/node/info";
            /// <summary>
            /// One path serves both GetNodeConfiguration (GET) and SetNodeConfiguration (POST).
            /// </summary>
            public const string Configuration = "/admin/node/configuration";
            /// <summary>
            /// The three log reads differ in result. Log parses JournalEntry items and can take a
            /// lines query. ShortLog returns a FileWrapper. FullLog returns a raw Stream.
            /// </summary>
            public const string Log = "/admin/node/log";
            public const string ShortLog = "/admin/node/log/short";
            /// <summary>
            /// These act on the node the base path reaches. NodesAdminApi kills and stops other
            /// nodes by id.
            /// </summary>
            public const string Kill = "/admin/node/kill";
            public const string Start = "/admin/node/start";
            public const string Stop = "/admin/node/stop";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null for every response. Both constructors
        /// replace it with the default.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public NodeAdminApi(string basePath)
        {
            // This instance gets its own Configuration, separate from Configuration.Default.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public NodeAdminApi(Configuration configuration = null)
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

        /// <summary>
        /// The log comes back as a Stream, not a parsed model. Reading it is left to the caller.
        /// </summary>
        public System.IO.Stream GetFullNodeLog()
        {
            return GetFullNodeLogWithHttpInfo().Data;
        }

        public ApiResponse<System.IO.Stream> GetFullNodeLogWithHttpInfo()
        {
            return ApiCall.Send<System.IO.Stream>(this, "GetFullNodeLog", Method.GET, Paths.FullLog);
        }

        public async System.Threading.Tasks.Task<System.IO.Stream> GetFullNodeLogAsync()
        {
            return (await GetFullNodeLogAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<System.IO.Stream>> GetFullNodeLogAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<System.IO.Stream>(this, "GetFullNodeLog", Method.GET, Paths.FullLog);
        }

        public NodeInfo GetLocalNodeInfo()
        {
            return GetLocalNodeInfoWithHttpInfo().Data;
        }

        public ApiResponse<NodeInfo> GetLocalNodeInfoWithHttpInfo()
        {
            return ApiCall.Send<NodeInfo>(this, "GetLocalNodeInfo", Method.GET, Paths.Info);
        }

        public async System.Threading.Tasks.Task<NodeInfo> GetLocalNodeInfoAsync()
        {
            return (await GetLocalNodeInfoAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<NodeInfo>> GetLocalNodeInfoAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<NodeInfo>(this, "GetLocalNodeInfo", Method.GET, Paths.Info);
        }

        public NodeConfiguration GetNodeConfiguration()
        {
            return GetNodeConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<NodeConfiguration> GetNodeConfigurationWithHttpInfo()
        {
            return ApiCall.Send<NodeConfiguration>(this, "GetNodeConfiguration", Method.GET, Paths.Configuration);
        }

        public async System.Threading.Tasks.Task<NodeConfiguration> GetNodeConfigurationAsync()
        {
            return (await GetNodeConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<NodeConfiguration>> GetNodeConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<NodeConfiguration>(this, "GetNodeConfiguration", Method.GET, Paths.Configuration);
        }

        public List<JournalEntry> GetNodeLog(int? lines = null)
        {
            return GetNodeLogWithHttpInfo(lines).Data;
        }

        public ApiResponse<List<JournalEntry>> GetNodeLogWithHttpInfo(int? lines = null)
        {
            // lines goes to ApiCall.Query together with this instance. The null default is handed
            // over as it is, and what it turns into is left to ApiCall.Query.
            return ApiCall.Send<List<JournalEntry>>(this, "GetNodeLog", Method.GET, Paths.Log, queryParams: ApiCall.Query(this, "lines", lines));
        }

        public async System.Threading.Tasks.Task<List<JournalEntry>> GetNodeLogAsync(int? lines = null)
        {
            return (await GetNodeLogAsyncWithHttpInfo(lines)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<JournalEntry>>> GetNodeLogAsyncWithHttpInfo(int? lines = null)
        {
            return ApiCall.SendAsync<List<JournalEntry>>(this, "GetNodeLog", Method.GET, Paths.Log, queryParams: ApiCall.Query(this, "lines", lines));
        }

        public FileWrapper GetShortNodeLog()
        {
            return GetShortNodeLogWithHttpInfo().Data;
        }

        public ApiResponse<FileWrapper> GetShortNodeLogWithHttpInfo()
        {
            return ApiCall.Send<FileWrapper>(this, "GetShortNodeLog", Method.GET, Paths.ShortLog);
        }

        public async System.Threading.Tasks.Task<FileWrapper> GetShortNodeLogAsync()
        {
            return (await GetShortNodeLogAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<FileWrapper>> GetShortNodeLogAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<FileWrapper>(this, "GetShortNodeLog", Method.GET, Paths.ShortLog);
        }

        public Task KillLocalNode()
        {
            return KillLocalNodeWithHttpInfo().Data;
        }

        public ApiResponse<Task> KillLocalNodeWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "KillLocalNode", Method.POST, Paths.Kill);
        }

        public async System.Threading.Tasks.Task<Task> KillLocalNodeAsync()
        {
            return (await KillLocalNodeAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> KillLocalNodeAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "KillLocalNode", Method.POST, Paths.Kill);
        }

        /// <summary>
        /// body defaults to null and is handed to ApiCall as it is, on the same path the read uses.
        /// </summary>
        public Task SetNodeConfiguration(NodeConfiguration body = null)
        {
            return SetNodeConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetNodeConfigurationWithHttpInfo(NodeConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetNodeConfiguration", Method.POST, Paths.Configuration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetNodeConfigurationAsync(NodeConfiguration body = null)
        {
            return (await SetNodeConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetNodeConfigurationAsyncWithHttpInfo(NodeConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetNodeConfiguration", Method.POST, Paths.Configuration, body);
        }

        public Task StartLocalNode()
        {
            return StartLocalNodeWithHttpInfo().Data;
        }

        public ApiResponse<Task> StartLocalNodeWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "StartLocalNode", Method.POST, Paths.Start);
        }

        public async System.Threading.Tasks.Task<Task> StartLocalNodeAsync()
        {
            return (await StartLocalNodeAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StartLocalNodeAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "StartLocalNode", Method.POST, Paths.Start);
        }

        public Task StopLocalNode()
        {
            return StopLocalNodeWithHttpInfo().Data;
        }

        public ApiResponse<Task> StopLocalNodeWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "StopLocalNode", Method.POST, Paths.Stop);
        }

        public async System.Threading.Tasks.Task<Task> StopLocalNodeAsync()
        {
            return (await StopLocalNodeAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StopLocalNodeAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "StopLocalNode", Method.POST, Paths.Stop);
        }
    }
}
