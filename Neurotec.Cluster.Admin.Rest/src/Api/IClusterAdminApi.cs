using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IClusterAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Returns template count of cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>TemplateCounts</returns>
        TemplateCounts GetTemplateCounts();

        /// <summary>
        /// Returns template count of cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of TemplateCounts</returns>
        ApiResponse<TemplateCounts> GetTemplateCountsWithHttpInfo();
        /// <summary>
        /// Resplits database between existing nodes.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task ResplitDatabase();

        /// <summary>
        /// Resplits database between existing nodes.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> ResplitDatabaseWithHttpInfo();
        /// <summary>
        /// Starts cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        Task StartCluster();

        /// <summary>
        /// Starts cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> StartClusterWithHttpInfo();
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Returns template count of cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of TemplateCounts</returns>
        System.Threading.Tasks.Task<TemplateCounts> GetTemplateCountsAsync();

        /// <summary>
        /// Returns template count of cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (TemplateCounts)</returns>
        System.Threading.Tasks.Task<ApiResponse<TemplateCounts>> GetTemplateCountsAsyncWithHttpInfo();
        /// <summary>
        /// Resplits database between existing nodes.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> ResplitDatabaseAsync();

        /// <summary>
        /// Resplits database between existing nodes.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> ResplitDatabaseAsyncWithHttpInfo();
        /// <summary>
        /// Starts cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> StartClusterAsync();

        /// <summary>
        /// Starts cluster.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> StartClusterAsyncWithHttpInfo();
        #endregion Asynchronous Operations
    }
}
