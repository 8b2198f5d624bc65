using System;
using System.Collections.Generic;
using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Calls the admin endpoints of the configuration: backup, restore, reset and prepared configuration. Each operation comes in a blocking and an
    /// asynchronous form, each also WithHttpInfo (status code and headers); ApiCall takes the
    /// request steps they share.
    /// </summary>
    public class ConfigurationAdminApi : IConfigurationAdminApi
    {
        /// <summary>
        /// The endpoints, named as /admin/biographic-attributes is: /admin, the resource the
        /// interface names, then what the operation reads, sets or does. Reads are GET; sets and
        /// actions are POST.
        /// </summary>
        private static class Paths
        {
            /// <summary>
            /// Backup is read with GET and returns a file; Reset and Restore are POST actions.
            /// </summary>
            public const string Backup = "/admin/configuration/backup";
            /// <summary>
            /// Prepared is set with POST, and its status is read with GET at the status sub-path.
            /// </summary>
            public const string PreparedStatus = "/admin/configuration/prepared/status";
            public const string Reset = "/admin/configuration/reset";
            public const string Restore = "/admin/configuration/restore";
            public const string Prepared = "/admin/configuration/prepared";
        }

        /// <summary>
        /// Until a constructor runs, the factory returns null, that is, no exception for any
        /// response.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        public ConfigurationAdminApi(string basePath)
        {
            // Builds a new Configuration from basePath rather than changing Configuration.Default.
            this.Configuration = new Configuration { BasePath = basePath };
            ExceptionFactory = Configuration.DefaultExceptionFactory;
        }

        public ConfigurationAdminApi(Configuration configuration = null)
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
        /// The backup comes back as a FileWrapper, not as the ConfigurationBackup model that
        /// RestoreConfiguration takes.
        /// </summary>
        public FileWrapper BackupConfiguration()
        {
            return BackupConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<FileWrapper> BackupConfigurationWithHttpInfo()
        {
            // The operation name passed to ApiCall equals the public method name without Async or
            // WithHttpInfo; keep the two in step when renaming.
            return ApiCall.Send<FileWrapper>(this, "BackupConfiguration", Method.GET, Paths.Backup);
        }

        public async System.Threading.Tasks.Task<FileWrapper> BackupConfigurationAsync()
        {
            return (await BackupConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<FileWrapper>> BackupConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<FileWrapper>(this, "BackupConfiguration", Method.GET, Paths.Backup);
        }

        public PreparedConfigurationStatus GetPreparedConfigurationStatus()
        {
            return GetPreparedConfigurationStatusWithHttpInfo().Data;
        }

        public ApiResponse<PreparedConfigurationStatus> GetPreparedConfigurationStatusWithHttpInfo()
        {
            return ApiCall.Send<PreparedConfigurationStatus>(this, "GetPreparedConfigurationStatus", Method.GET, Paths.PreparedStatus);
        }

        public async System.Threading.Tasks.Task<PreparedConfigurationStatus> GetPreparedConfigurationStatusAsync()
        {
            return (await GetPreparedConfigurationStatusAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<PreparedConfigurationStatus>> GetPreparedConfigurationStatusAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<PreparedConfigurationStatus>(this, "GetPreparedConfigurationStatus", Method.GET, Paths.PreparedStatus);
        }

        /// <summary>
        /// Returns the model Task, not System.Threading.Tasks.Task; only the blocking form waits
        /// for it.
        /// </summary>
        public Task ResetConfiguration()
        {
            return ResetConfigurationWithHttpInfo().Data;
        }

        public ApiResponse<Task> ResetConfigurationWithHttpInfo()
        {
            // POST with no body and no parameters.
            return ApiCall.Send<Task>(this, "ResetConfiguration", Method.POST, Paths.Reset);
        }

        public async System.Threading.Tasks.Task<Task> ResetConfigurationAsync()
        {
            return (await ResetConfigurationAsyncWithHttpInfo()).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> ResetConfigurationAsyncWithHttpInfo()
        {
            return ApiCall.SendAsync<Task>(this, "ResetConfiguration", Method.POST, Paths.Reset);
        }

        public Task RestoreConfiguration(ConfigurationBackup body = null)
        {
            return RestoreConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> RestoreConfigurationWithHttpInfo(ConfigurationBackup body = null)
        {
            // body defaults to null and is passed to ApiCall as given.
            return ApiCall.Send<Task>(this, "RestoreConfiguration", Method.POST, Paths.Restore, body);
        }

        public async System.Threading.Tasks.Task<Task> RestoreConfigurationAsync(ConfigurationBackup body = null)
        {
            return (await RestoreConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> RestoreConfigurationAsyncWithHttpInfo(ConfigurationBackup body = null)
        {
            return ApiCall.SendAsync<Task>(this, "RestoreConfiguration", Method.POST, Paths.Restore, body);
        }

        public Task SetPreparedConfiguration(PreparedConfiguration body = null)
        {
            return SetPreparedConfigurationWithHttpInfo(body).Data;
        }

        public ApiResponse<Task> SetPreparedConfigurationWithHttpInfo(PreparedConfiguration body = null)
        {
            // POST to the parent of the path that GetPreparedConfigurationStatus reads.
            return ApiCall.Send<Task>(this, "SetPreparedConfiguration", Method.POST, Paths.Prepared, body);
        }

        public async System.Threading.Tasks.Task<Task> SetPreparedConfigurationAsync(PreparedConfiguration body = null)
        {
            return (await SetPreparedConfigurationAsyncWithHttpInfo(body)).Data;
        }

        public System.Threading.Tasks.Task<ApiResponse<Task>> SetPreparedConfigurationAsyncWithHttpInfo(PreparedConfiguration body = null)
        {
            return ApiCall.SendAsync<Task>(this, "SetPreparedConfiguration", Method.POST, Paths.Prepared, body);
        }
    }
}
