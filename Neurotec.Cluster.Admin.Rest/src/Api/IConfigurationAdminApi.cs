using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IConfigurationAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Prepares configuration backup to a file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>FileWrapper</returns>
        FileWrapper BackupConfiguration();

        /// <summary>
        /// Prepares configuration backup to a file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of FileWrapper</returns>
        ApiResponse<FileWrapper> BackupConfigurationWithHttpInfo();
        /// <summary>
        /// Gets status of prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>PreparedConfigurationStatus</returns>
        PreparedConfigurationStatus GetPreparedConfigurationStatus();

        /// <summary>
        /// Gets status of prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of PreparedConfigurationStatus</returns>
        ApiResponse<PreparedConfigurationStatus> GetPreparedConfigurationStatusWithHttpInfo();
        /// <summary>
        /// Completely resets configuration to factory defaults.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task ResetConfiguration();

        /// <summary>
        /// Completely resets configuration to factory defaults.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> ResetConfigurationWithHttpInfo();
        /// <summary>
        /// Restores configuration from backup.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task RestoreConfiguration(ConfigurationBackup body = null);

        /// <summary>
        /// Restores configuration from backup.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> RestoreConfigurationWithHttpInfo(ConfigurationBackup body = null);
        /// <summary>
        /// Sets prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task SetPreparedConfiguration(PreparedConfiguration body = null);

        /// <summary>
        /// Sets prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetPreparedConfigurationWithHttpInfo(PreparedConfiguration body = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Prepares configuration backup to a file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of FileWrapper</returns>
        System.Threading.Tasks.Task<FileWrapper> BackupConfigurationAsync();

        /// <summary>
        /// Prepares configuration backup to a file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (FileWrapper)</returns>
        System.Threading.Tasks.Task<ApiResponse<FileWrapper>> BackupConfigurationAsyncWithHttpInfo();
        /// <summary>
        /// Gets status of prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of PreparedConfigurationStatus</returns>
        System.Threading.Tasks.Task<PreparedConfigurationStatus> GetPreparedConfigurationStatusAsync();

        /// <summary>
        /// Gets status of prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (PreparedConfigurationStatus)</returns>
        System.Threading.Tasks.Task<ApiResponse<PreparedConfigurationStatus>> GetPreparedConfigurationStatusAsyncWithHttpInfo();
        /// <summary>
        /// Completely resets configuration to factory defaults.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> ResetConfigurationAsync();

        /// <summary>
        /// Completely resets configuration to factory defaults.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> ResetConfigurationAsyncWithHttpInfo();
        /// <summary>
        /// Restores configuration from backup.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> RestoreConfigurationAsync(ConfigurationBackup body = null);

        /// <summary>
        /// Restores configuration from backup.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> RestoreConfigurationAsyncWithHttpInfo(ConfigurationBackup body = null);
        /// <summary>
        /// Sets prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetPreparedConfigurationAsync(PreparedConfiguration body = null);

        /// <summary>
        /// Sets prepared configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetPreparedConfigurationAsyncWithHttpInfo(PreparedConfiguration body = null);
        #endregion Asynchronous Operations
    }
}
