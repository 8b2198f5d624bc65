using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the accelerator: its type and autostart. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class AcceleratorAdminApi : IAcceleratorAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// AutoStart and Type are both read with GET and set with POST on the same path.
            /// </summary>
            public const string AutoStart = "/admin/accelerator/autostart";
            public const string Type = "/admin/accelerator/type";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null, that is, no exception for any
        /// response.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public AcceleratorAdminApi(string basePath)
        {
            // Builds a new Configuration from basePath rather than changing Configuration.Default.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public AcceleratorAdminApi(Configuration configuration = null)
        {
            // A null argument falls back to Configuration.Default.
            this.Configuration = configuration ?? Configuration.Default;
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public string GetBasePath()
        {
            // Throws NullReferenceException if Configuration, its ApiClient, the RestClient or
            // BaseUrl is null.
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
            // Accepts null and multicast delegates without a check.
            set { _exceptionFactory = value; }
        }

        public AutoStart GetAcceleratorAutoStart()
        {
            // Blocking form: waits for the response and drops the status code and headers.
            return GetAcceleratorAutoStartWithHttpInfo().Data;
        }

        public ApiResponse<AutoStart> GetAcceleratorAutoStartWithHttpInfo()
        {
            // The operation name passed to ApiCall equals the public method name without Async or
            // WithHttpInfo; keep the two in step when renaming.
            return ApiCall.Send<AutoStart>(this, "GetAcceleratorAutoStart", Method.GET, Paths.AutoStart);
        }

        public async System.Threading.Tasks.Task<AutoStart> GetAcceleratorAutoStartAsync()
        {
            // Awaits the WithHttpInfo task and returns only Data.
            return (await GetAcceleratorAutoStartAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<AutoStart>> GetAcceleratorAutoStartAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<AutoStart>(this, "GetAcceleratorAutoStart", Method.GET, Paths.AutoStart);
        }

        public AcceleratorType GetAcceleratorType()
        {
            return GetAcceleratorTypeWithHttpInfo().Data;
        }

        public ApiResponse<AcceleratorType> GetAcceleratorTypeWithHttpInfo()
        {
            return ApiCall.Send<AcceleratorType>(this, "GetAcceleratorType", Method.GET, Paths.Type);
        }

        public async System.Threading.Tasks.Task<AcceleratorType> GetAcceleratorTypeAsync()
        {
            return (await GetAcceleratorTypeAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<AcceleratorType>> GetAcceleratorTypeAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<AcceleratorType>(this, "GetAcceleratorType", Method.GET, Paths.Type);
        }

        /// <summary>
        /// Task here is not System.Threading.Tasks.Task, which is why the async forms spell that
        /// type out in full.
        /// </summary>
        public Task SetAcceleratorAutoStart(AutoStart body = null)
        {
            return SetAcceleratorAutoStartWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetAcceleratorAutoStartWithHttpInfo(AutoStart body = null)
        {
            // POST to the same path that GetAcceleratorAutoStart reads; body defaults to null.
            return ApiCall.Send<Task>(this, "SetAcceleratorAutoStart", Method.POST, Paths.AutoStart, body);
        }

        public async System.Threading.Tasks.Task<Task> SetAcceleratorAutoStartAsync(AutoStart body = null)
        {
            return (await SetAcceleratorAutoStartAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetAcceleratorAutoStartAsyncWithHttpInfo(AutoStart body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetAcceleratorAutoStart", Method.POST, Paths.AutoStart, body);
        }

        public Task SetAcceleratorType(AcceleratorType body = null)
        {
            return SetAcceleratorTypeWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetAcceleratorTypeWithHttpInfo(AcceleratorType body = null)
        {
            return ApiCall.Send<Task>(this, "SetAcceleratorType", Method.POST, Paths.Type, body);
        }

        public async System.Threading.Tasks.Task<Task> SetAcceleratorTypeAsync(AcceleratorType body = null)
        {
            return (await SetAcceleratorTypeAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetAcceleratorTypeAsyncWithHttpInfo(AcceleratorType body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetAcceleratorType", Method.POST, Paths.Type, body);
        }
    }
}
