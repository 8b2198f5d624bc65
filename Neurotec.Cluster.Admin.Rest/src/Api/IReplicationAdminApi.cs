using RestSharp;
using ncs = Neurotec.Cluster.Admin.Rest;
using ncc = Neurotec.Cluster.Admin.Rest.Client;
using ncm = Neurotec.Cluster.Admin.Rest.Model;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IReplicationAdminApi : ncc.IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ReplicationStatus</returns>
        ncm.ReplicationStatus GetReplicationStatus ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of ReplicationStatus</returns>
        ncc.ApiResponse<ncm.ReplicationStatus> GetReplicationStatusWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        ncm.Task SetReplicationConfiguration (ncm.ReplicationConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> SetReplicationConfigurationWithHttpInfo (ncm.ReplicationConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        ncm.Task SetReplicationSourceConfiguration (ncm.ReplicationSourceConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> SetReplicationSourceConfigurationWithHttpInfo (ncm.ReplicationSourceConfiguration body = null);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ReplicationStatus</returns>
        System.Threading.Tasks.Task<ncm.ReplicationStatus> GetReplicationStatusAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (ReplicationStatus)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.ReplicationStatus>> GetReplicationStatusAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> SetReplicationConfigurationAsync (ncm.ReplicationConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> SetReplicationConfigurationAsyncWithHttpInfo (ncm.ReplicationConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> SetReplicationSourceConfigurationAsync (ncm.ReplicationSourceConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> SetReplicationSourceConfigurationAsyncWithHttpInfo (ncm.ReplicationSourceConfiguration body = null);
        #endregion Asynchronous Operations
    }
}
