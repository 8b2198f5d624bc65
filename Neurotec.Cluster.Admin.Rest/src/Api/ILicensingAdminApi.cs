using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface ILicensingAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>LicensingConfiguration</returns>
        LicensingConfiguration GetLicensingConfiguration();

        /// <summary>
        /// Gets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of LicensingConfiguration</returns>
        ApiResponse<LicensingConfiguration> GetLicensingConfigurationWithHttpInfo();
        /// <summary>
        /// Gets status of licensing server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>LicensingStatus</returns>
        LicensingStatus GetLicensingStatus();

        /// <summary>
        /// Gets status of licensing server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of LicensingStatus</returns>
        ApiResponse<LicensingStatus> GetLicensingStatusWithHttpInfo();
        /// <summary>
        /// Sets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task SetLicensingConfiguration(LicensingConfiguration body = null);

        /// <summary>
        /// Sets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetLicensingConfigurationWithHttpInfo(LicensingConfiguration body = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of LicensingConfiguration</returns>
        System.Threading.Tasks.Task<LicensingConfiguration> GetLicensingConfigurationAsync();

        /// <summary>
        /// Gets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (LicensingConfiguration)</returns>
        System.Threading.Tasks.Task<ApiResponse<LicensingConfiguration>> GetLicensingConfigurationAsyncWithHttpInfo();
        /// <summary>
        /// Gets status of licensing server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of LicensingStatus</returns>
        System.Threading.Tasks.Task<LicensingStatus> GetLicensingStatusAsync();

        /// <summary>
        /// Gets status of licensing server.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (LicensingStatus)</returns>
        System.Threading.Tasks.Task<ApiResponse<LicensingStatus>> GetLicensingStatusAsyncWithHttpInfo();
        /// <summary>
        /// Sets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetLicensingConfigurationAsync(LicensingConfiguration body = null);

        /// <summary>
        /// Sets licensing configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetLicensingConfigurationAsyncWithHttpInfo(LicensingConfiguration body = null);
        #endregion Asynchronous Operations
    }
}
