using Neurotec.Cluster.Admin.Rest.Client;
using Neurotec.Cluster.Admin.Rest.Model;
using RestSharp;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IAdminApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Changes admin password.
        /// </summary>
        /// <remarks>
        /// Changes password of &quot;admin&quot; user.      User must know current password.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">New password (optional)</param>
        /// <returns>Task</returns>
        Task ChangePassword(Password body = null);

        /// <summary>
        /// Changes admin password.
        /// </summary>
        /// <remarks>
        /// Changes password of &quot;admin&quot; user.      User must know current password.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">New password (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> ChangePasswordWithHttpInfo(Password body = null);
        /// <summary>
        /// Gets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>SnmpConfiguration</returns>
        SnmpConfiguration GetSnmpConfiguration();

        /// <summary>
        /// Gets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of SnmpConfiguration</returns>
        ApiResponse<SnmpConfiguration> GetSnmpConfigurationWithHttpInfo();
        /// <summary>
        /// Sets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        Task SetSnmpConfiguration(SnmpConfiguration body = null);

        /// <summary>
        /// Sets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ApiResponse<Task> SetSnmpConfigurationWithHttpInfo(SnmpConfiguration body = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Changes admin password.
        /// </summary>
        /// <remarks>
        /// Changes password of &quot;admin&quot; user.      User must know current password.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">New password (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> ChangePasswordAsync(Password body = null);

        /// <summary>
        /// Changes admin password.
        /// </summary>
        /// <remarks>
        /// Changes password of &quot;admin&quot; user.      User must know current password.
        /// </remarks>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">New password (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> ChangePasswordAsyncWithHttpInfo(Password body = null);
        /// <summary>
        /// Gets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of SnmpConfiguration</returns>
        System.Threading.Tasks.Task<SnmpConfiguration> GetSnmpConfigurationAsync();

        /// <summary>
        /// Gets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (SnmpConfiguration)</returns>
        System.Threading.Tasks.Task<ApiResponse<SnmpConfiguration>> GetSnmpConfigurationAsyncWithHttpInfo();
        /// <summary>
        /// Sets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<Task> SetSnmpConfigurationAsync(SnmpConfiguration body = null);

        /// <summary>
        /// Sets SNMP configuration.
        /// </summary>
        /// <exception cref="Neurotec.Cluster.Admin.Rest.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ApiResponse<Task>> SetSnmpConfigurationAsyncWithHttpInfo(SnmpConfiguration body = null);
        #endregion Asynchronous Operations
    }
}
