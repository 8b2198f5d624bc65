using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the background tasks that the other calls start. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class AdminTasksApi : IAdminTasksApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// {id} is filled in by ApiCall.PathParam("id", ...); the placeholder name and the
            /// PathParam name must match.
            /// </summary>
            public const string Task = "/admin/tasks/{id}";
            public const string Tasks = "/admin/tasks";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null, that is, no exception for any
        /// response.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public AdminTasksApi(string basePath)
        {
            // Builds a new Configuration from basePath rather than changing Configuration.Default.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public AdminTasksApi(Configuration configuration = null)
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

        public Task GetTask(int? id)
        {
            return GetTaskWithHttpInfo(id).Data;
        }

        public ApiResponse<Task> GetTaskWithHttpInfo(int? id)
        {
            // The id is handed to PathParam as given, including when it is null.
            return ApiCall.Send<Task>(this, "GetTask", Method.GET, Paths.Task, pathParams: ApiCall.PathParam("id", id));
        }

        public async System.Threading.Tasks.Task<Task> GetTaskAsync(int? id)
        {
            return (await GetTaskAsyncWithHttpInfo(id)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> GetTaskAsyncWithHttpInfo(int? id)
        {
            return ApiCall.SendAsync<Task>(this, "GetTask", Method.GET, Paths.Task, pathParams: ApiCall.PathParam("id", id));
        }

        /// <summary>
        /// Every filter and paging argument is optional and defaults to null; the blocking form
        /// returns only the list, without status code or headers.
        /// </summary>
        public List<Task> GetTasks(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null)
        {
            return GetTasksWithHttpInfo(page, size, sort, reverse, status, createdAtUpper, createdAtLower, endedAtUpper, endedAtLower, phrase).Data;
        }

        public ApiResponse<List<Task>> GetTasksWithHttpInfo(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null)
        {
            // Query takes name and value pairs in alternation; each name is the query parameter
            // sent, so a pair out of order sends a value under the wrong name.
            return ApiCall.Send<List<Task>>(this, "GetTasks", Method.GET, Paths.Tasks, queryParams: ApiCall.Query(this, "page", page, "size", size, "sort", sort, "reverse", reverse, "status", status, "createdAtUpper", createdAtUpper, "createdAtLower", createdAtLower, "endedAtUpper", endedAtUpper, "endedAtLower", endedAtLower, "phrase", phrase));
        }

        public async System.Threading.Tasks.Task<List<Task>> GetTasksAsync(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null)
        {
            return (await GetTasksAsyncWithHttpInfo(page, size, sort, reverse, status, createdAtUpper, createdAtLower, endedAtUpper, endedAtLower, phrase)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<List<Task>>> GetTasksAsyncWithHttpInfo(int? page = null, int? size = null, string sort = null, bool? reverse = null, string status = null, DateTime? createdAtUpper = null, DateTime? createdAtLower = null, DateTime? endedAtUpper = null, DateTime? endedAtLower = null, string phrase = null)
        {
            // Keep this parameter list identical to the blocking form's, or the two forms send
            // different queries.
            return ApiCall.SendAsync<List<Task>>(this, "GetTasks", Method.GET, Paths.Tasks, queryParams: ApiCall.Query(this, "page", page, "size", size, "sort", sort, "reverse", reverse, "status", status, "createdAtUpper", createdAtUpper, "createdAtLower", createdAtLower, "endedAtUpper", endedAtUpper, "endedAtLower", endedAtLower, "phrase", phrase));
        }
    }
}
