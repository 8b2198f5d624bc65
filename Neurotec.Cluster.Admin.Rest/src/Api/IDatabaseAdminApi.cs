using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IDatabaseAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Clears database.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task ClearDatabase();

        /// <summary>
        /// Clears database.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> ClearDatabaseWithHttpInfo();
        /// <summary>
        /// Prepares database backup to file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="destinationStream"></param>
        /// <returns>string</returns>
        string GetDatabaseBackup(System.IO.Stream destinationStream);

        /// <summary>
        /// Prepares database backup to file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="destinationStream"></param>
        /// <returns>ApiResponse of string</returns>
        ApiResponse<string> GetDatabaseBackupWithHttpInfo(System.IO.Stream destinationStream);
        /// <summary>
        /// Gets database status.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>DatabaseStatus</returns>
        DatabaseStatus GetDatabaseStatus();

        /// <summary>
        /// Gets database status.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of DatabaseStatus</returns>
        ApiResponse<DatabaseStatus> GetDatabaseStatusWithHttpInfo();
        /// <summary>
        /// Prepares CSV stream.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>System.IO.Stream</returns>
        System.IO.Stream GetDbidsCsv();

        /// <summary>
        /// Prepares CSV stream.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of System.IO.Stream</returns>
        ApiResponse<System.IO.Stream> GetDbidsCsvWithHttpInfo();
        /// <summary>
        /// Returns NFRecord that matches the dbid.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="dbid">Template dbid</param>
        /// <returns>FileWrapper</returns>
        FileWrapper GetTemplate(string dbid);

        /// <summary>
        /// Returns NFRecord that matches the dbid.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="dbid">Template dbid</param>
        /// <returns>ApiResponse of FileWrapper</returns>
        ApiResponse<FileWrapper> GetTemplateWithHttpInfo(string dbid);
        /// <summary>
        /// Returns number of templates managed by cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>TemplateCount</returns>
        TemplateCount GetTemplateCount();

        /// <summary>
        /// Returns number of templates managed by cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of TemplateCount</returns>
        ApiResponse<TemplateCount> GetTemplateCountWithHttpInfo();
        /// <summary>
        /// Restores database from backup. If database is not cleared it will add restored database to the current one with next dbids.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task RestoreDatabase(byte[] body);

        /// <summary>
        /// Restores database from backup. If database is not cleared it will add restored database to the current one with next dbids.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> RestoreDatabaseWithHttpInfo(byte[] body);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Clears database.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> ClearDatabaseAsync();

        /// <summary>
        /// Clears database.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> ClearDatabaseAsyncWithHttpInfo();
        /// <summary>
        /// Prepares database backup to file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="destinationStream"></param>
        /// <returns>Task of string</returns>
        System.Threading.Tasks.Task<string> GetDatabaseBackupAsync(System.IO.Stream destinationStream);

        /// <summary>
        /// Prepares database backup to file.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="destinationStream"></param>
        /// <returns>Task of ApiResponse (string)</returns>
        System.Threading.Tasks.Task<ApiResponse<string>> GetDatabaseBackupAsyncWithHttpInfo(System.IO.Stream destinationStream);
        /// <summary>
        /// Gets database status.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of DatabaseStatus</returns>
        System.Threading.Tasks.Task<DatabaseStatus> GetDatabaseStatusAsync();

        /// <summary>
        /// Gets database status.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (DatabaseStatus)</returns>
        System.Threading.Tasks.Task<ApiResponse<DatabaseStatus>> GetDatabaseStatusAsyncWithHttpInfo();
        /// <summary>
        /// Prepares CSV stream.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of System.IO.Stream</returns>
        System.Threading.Tasks.Task<System.IO.Stream> GetDbidsCsvAsync();

        /// <summary>
        /// Prepares CSV stream.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (System.IO.Stream)</returns>
        System.Threading.Tasks.Task<ApiResponse<System.IO.Stream>> GetDbidsCsvAsyncWithHttpInfo();
        /// <summary>
        /// Returns NFRecord that matches the dbid.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="dbid">Template dbid</param>
        /// <returns>Task of FileWrapper</returns>
        System.Threading.Tasks.Task<FileWrapper> GetTemplateAsync(string dbid);

        /// <summary>
        /// Returns NFRecord that matches the dbid.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="dbid">Template dbid</param>
        /// <returns>Task of ApiResponse (FileWrapper)</returns>
        System.Threading.Tasks.Task<ApiResponse<FileWrapper>> GetTemplateAsyncWithHttpInfo(string dbid);
        /// <summary>
        /// Returns number of templates managed by cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of TemplateCount</returns>
        System.Threading.Tasks.Task<TemplateCount> GetTemplateCountAsync();

        /// <summary>
        /// Returns number of templates managed by cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (TemplateCount)</returns>
        System.Threading.Tasks.Task<ApiResponse<TemplateCount>> GetTemplateCountAsyncWithHttpInfo();
        /// <summary>
        /// Restores database from backup. If database is not cleared it will add restored database to the current one with next dbids.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> RestoreDatabaseAsync(System.IO.Stream body);

        /// <summary>
        /// Restores database from backup. If database is not cleared it will add restored database to the current one with next dbids.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> RestoreDatabaseAsyncWithHttpInfo(System.IO.Stream body);
        #endregion Asynchronous Operations
    }
}
