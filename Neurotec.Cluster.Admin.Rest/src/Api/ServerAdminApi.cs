using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the cluster server process. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class ServerAdminApi : IServerAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// FullLog and ShortLog sit under Log but are separate endpoints with their own
            /// response types (Stream and FileWrapper). Log itself returns JournalEntry items.
            /// </summary>
            public const string FullLog = "/admin/server/log/full";
            public const string SecondaryConfiguration = "/admin/server/secondary-configuration";
            /// <summary>
            /// Configuration and SecondaryConfiguration each serve a GET that reads and a POST that
            /// sets at one path.
            /// </summary>
            public const string Configuration = "/admin/server/configuration";
            public const string Info = "/admin/server/info";
            public const string Log = "/admin/server/log";
            public const string ShortLog = "/admin/server/log/short";
            /// <summary>
            /// Kill, Start and Stop are POSTs that send no body and no parameters, only the path.
            /// </summary>
            public const string Kill = "/admin/server/kill";
            public const string Start = "/admin/server/start";
            public const string Stop = "/admin/server/stop";
        }

        /// <summary>
        /// This placeholder is always replaced by Configuration.DefaultExceptionFactory in the
        /// constructors.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public ServerAdminApi(string basePath)
        {
            // Only BasePath is set, and all other settings keep the defaults of a new
            // Configuration.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public ServerAdminApi(Configuration configuration = null)
        {
            // With no argument, Configuration.Default is held by reference, so changes to it made
            // elsewhere reach this client too.
            this.Configuration = configuration ?? Configuration.Default;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public string GetBasePath()
        {
            // This comes from the RestClient's BaseUrl, which is the address in use, not the
            // BasePath string given at construction.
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
            // No check is made on set. A multicast delegate is refused only when ExceptionFactory
            // is next read.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// The Stream is IDisposable and this class keeps no reference to it, so closing it is left
        /// to the caller.
        /// </summary>
        public System.IO.Stream GetFullServerLog()
        {
            return GetFullServerLogWithHttpInfo().Data;
        }

        public ApiResponse<System.IO.Stream> GetFullServerLogWithHttpInfo()
        {
            // The sync and async forms pass the same operation name, so they must be renamed
            // together.
            return ApiCall.Send<System.IO.Stream>(this, "GetFullServerLog", Method.GET, Paths.FullLog);
        }

        public async System.Threading.Tasks.Task<System.IO.Stream> GetFullServerLogAsync()
        {
            return (await GetFullServerLogAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<System.IO.Stream>> GetFullServerLogAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<System.IO.Stream>(this, "GetFullServerLog", Method.GET, Paths.FullLog);
        }

        /// <summary>
        /// The read returns SecondaryServerConfiguration, the same type
        /// SetSecondaryServerConfiguration sends, so a value read can be posted back as it is.
        /// </summary>
        public SecondaryServerConfiguration GetSecondaryServerConfiguration()
        {
            return GetSecondaryServerConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<SecondaryServerConfiguration> GetSecondaryServerConfigurationWithHttpInfo()
        {
            return ApiCall.Send<SecondaryServerConfiguration>(this, "GetSecondaryServerConfiguration", Method.GET, Paths.SecondaryConfiguration);
        }

        public async System.Threading.Tasks.Task<SecondaryServerConfiguration> GetSecondaryServerConfigurationAsync()
        {
            return (await GetSecondaryServerConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<SecondaryServerConfiguration>> GetSecondaryServerConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<SecondaryServerConfiguration>(this, "GetSecondaryServerConfiguration", Method.GET, Paths.SecondaryConfiguration);
        }

        /// <summary>
        /// ServerConfiguration is both the read result and the set body at Paths.Configuration.
        /// </summary>
        public ServerConfiguration GetServerConfiguration()
        {
            return GetServerConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<ServerConfiguration> GetServerConfigurationWithHttpInfo()
        {
            return ApiCall.Send<ServerConfiguration>(this, "GetServerConfiguration", Method.GET, Paths.Configuration);
        }

        public async System.Threading.Tasks.Task<ServerConfiguration> GetServerConfigurationAsync()
        {
            return (await GetServerConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<ServerConfiguration>> GetServerConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<ServerConfiguration>(this, "GetServerConfiguration", Method.GET, Paths.Configuration);
        }

        public ServerInfo GetServerInfo()
        {
            return GetServerInfoWithHttpInfo().Data;
        }

        public ApiResponse<ServerInfo> GetServerInfoWithHttpInfo()
        {
            return ApiCall.Send<ServerInfo>(this, "GetServerInfo", Method.GET, Paths.Info);
        }

        public async System.Threading.Tasks.Task<ServerInfo> GetServerInfoAsync()
        {
            return (await GetServerInfoAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<ServerInfo>> GetServerInfoAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<ServerInfo>(this, "GetServerInfo", Method.GET, Paths.Info);
        }

        /// <summary>
        /// lines is nullable and goes out only through ApiCall.Query, which decides how a null
        /// value is sent.
        /// </summary>
        public List<JournalEntry> GetServerLog(int? lines = null)
        {
            return GetServerLogWithHttpInfo(lines).Data;
        }

        public ApiResponse<List<JournalEntry>> GetServerLogWithHttpInfo(int? lines = null)
        {
            // "lines" is the query name the request carries. Renaming the C# argument does not
            // change it, but changing this string does.
            return ApiCall.Send<List<JournalEntry>>(this, "GetServerLog", Method.GET, Paths.Log, queryParams: ApiCall.Query(this, "lines", lines));
        }

        public async System.Threading.Tasks.Task<List<JournalEntry>> GetServerLogAsync(int? lines = null)
        {
            return (await GetServerLogAsyncWithHttpInfo(lines)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<JournalEntry>>> GetServerLogAsyncWithHttpInfo(int? lines = null)
        {
            return ApiCall.SendAsync<List<JournalEntry>>(this, "GetServerLog", Method.GET, Paths.Log, queryParams: ApiCall.Query(this, "lines", lines));
        }

        /// <summary>
        /// The short log comes back as a FileWrapper, unlike the full log, which comes back as a
        /// raw Stream.
        /// </summary>
        public FileWrapper GetShortServerLog()
        {
            return GetShortServerLogWithHttpInfo().Data;
        }

        public ApiResponse<FileWrapper> GetShortServerLogWithHttpInfo()
        {
            return ApiCall.Send<FileWrapper>(this, "GetShortServerLog", Method.GET, Paths.ShortLog);
        }

        public async System.Threading.Tasks.Task<FileWrapper> GetShortServerLogAsync()
        {
            return (await GetShortServerLogAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<FileWrapper>> GetShortServerLogAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<FileWrapper>(this, "GetShortServerLog", Method.GET, Paths.ShortLog);
        }

        /// <summary>
        /// Kill, Start and Stop return the Task response body. Nothing here waits beyond the HTTP
        /// reply.
        /// </summary>
        public Task KillServer()
        {
            return KillServerWithHttpInfo().Data;
        }

        public ApiResponse<Task> KillServerWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "KillServer", Method.POST, Paths.Kill);
        }

        public async System.Threading.Tasks.Task<Task> KillServerAsync()
        {
            return (await KillServerAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> KillServerAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "KillServer", Method.POST, Paths.Kill);
        }

        /// <summary>
        /// body defaults to null and is passed to ApiCall unchanged, since nothing here checks it.
        /// </summary>
        public Task SetSecondaryServerConfiguration(SecondaryServerConfiguration body = null)
        {
            return SetSecondaryServerConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetSecondaryServerConfigurationWithHttpInfo(SecondaryServerConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetSecondaryServerConfiguration", Method.POST, Paths.SecondaryConfiguration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetSecondaryServerConfigurationAsync(SecondaryServerConfiguration body = null)
        {
            return (await SetSecondaryServerConfigurationAsyncWithHttpInfo(body)).Data;
        }

        /// <summary>
        /// The task from ApiCall.SendAsync is returned without an await, so any exception surfaces
        /// where the caller awaits it.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResponse<Task>> SetSecondaryServerConfigurationAsyncWithHttpInfo(SecondaryServerConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetSecondaryServerConfiguration", Method.POST, Paths.SecondaryConfiguration, body);
        }

        public Task SetServerConfiguration(ServerConfiguration body = null)
        {
            return SetServerConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetServerConfigurationWithHttpInfo(ServerConfiguration body = null)
        {
            return ApiCall.Send<Task>(this, "SetServerConfiguration", Method.POST, Paths.Configuration, body);
        }

        public async System.Threading.Tasks.Task<Task> SetServerConfigurationAsync(ServerConfiguration body = null)
        {
            return (await SetServerConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetServerConfigurationAsyncWithHttpInfo(ServerConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetServerConfiguration", Method.POST, Paths.Configuration, body);
        }

        public Task StartServer()
        {
            return StartServerWithHttpInfo().Data;
        }

        public ApiResponse<Task> StartServerWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "StartServer", Method.POST, Paths.Start);
        }

        public async System.Threading.Tasks.Task<Task> StartServerAsync()
        {
            return (await StartServerAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StartServerAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "StartServer", Method.POST, Paths.Start);
        }

        public Task StopServer()
        {
            return StopServerWithHttpInfo().Data;
        }

        public ApiResponse<Task> StopServerWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "StopServer", Method.POST, Paths.Stop);
        }

        public async System.Threading.Tasks.Task<Task> StopServerAsync()
        {
            return (await StopServerAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> StopServerAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "StopServer", Method.POST, Paths.Stop);
        }
    }
}
