using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the host operating system. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class OsAdminApi : IOsAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            public const string Log = "/admin/os/log";
            public const string Reboot = "/admin/os/reboot";
            public const string Shutdown = "/admin/os/shutdown";
        }

        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public OsAdminApi(string basePath)
        {
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public OsAdminApi(Configuration configuration = null)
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

        public System.IO.Stream GetSystemLog()
        {
            return GetSystemLogWithHttpInfo().Data;
        }

        public ApiResponse<System.IO.Stream> GetSystemLogWithHttpInfo()
        {
            return ApiCall.Send<System.IO.Stream>(this, "GetSystemLog", Method.GET, Paths.Log);
        }

        public async System.Threading.Tasks.Task<System.IO.Stream> GetSystemLogAsync()
        {
            return (await GetSystemLogAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<System.IO.Stream>> GetSystemLogAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<System.IO.Stream>(this, "GetSystemLog", Method.GET, Paths.Log);
        }

        public Task Reboot()
        {
            return RebootWithHttpInfo().Data;
        }

        public ApiResponse<Task> RebootWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "Reboot", Method.POST, Paths.Reboot);
        }

        public async System.Threading.Tasks.Task<Task> RebootAsync()
        {
            return (await RebootAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> RebootAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "Reboot", Method.POST, Paths.Reboot);
        }

        public Task Shutdown()
        {
            return ShutdownWithHttpInfo().Data;
        }

        public ApiResponse<Task> ShutdownWithHttpInfo()
        {
            return ApiCall.Send<Task>(this, "Shutdown", Method.POST, Paths.Shutdown);
        }

        public async System.Threading.Tasks.Task<Task> ShutdownAsync()
        {
            return (await ShutdownAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> ShutdownAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "Shutdown", Method.POST, Paths.Shutdown);
        }
    }
}
