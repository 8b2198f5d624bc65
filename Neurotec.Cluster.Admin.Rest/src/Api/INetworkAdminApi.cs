using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface INetworkAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Gets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>NetworkConfiguration</returns>
        NetworkConfiguration GetNetworkConfiguration();

        /// <summary>
        /// Gets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of NetworkConfiguration</returns>
        ApiResponse<NetworkConfiguration> GetNetworkConfigurationWithHttpInfo();
        /// <summary>
        /// Sets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task SetNetworkConfiguration(NetworkConfiguration body = null);

        /// <summary>
        /// Sets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetNetworkConfigurationWithHttpInfo(NetworkConfiguration body = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Gets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of NetworkConfiguration</returns>
        System.Threading.Tasks.Task<NetworkConfiguration> GetNetworkConfigurationAsync();

        /// <summary>
        /// Gets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (NetworkConfiguration)</returns>
        System.Threading.Tasks.Task<ApiResponse<NetworkConfiguration>> GetNetworkConfigurationAsyncWithHttpInfo();
        /// <summary>
        /// Sets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetNetworkConfigurationAsync(NetworkConfiguration body = null);

        /// <summary>
        /// Sets network configuration of matching node.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetNetworkConfigurationAsyncWithHttpInfo(NetworkConfiguration body = null);
        #endregion Asynchronous Operations
    }
}
