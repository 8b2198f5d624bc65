using System.Collections.Generic;
using RestSharp;
using ncs = Neurotec.Cluster.Admin.Rest;
using ncc = Neurotec.Cluster.Admin.Rest.Client;
using ncm = Neurotec.Cluster.Admin.Rest.Model;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface INodesAdminApi : ncc.IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>NodeInfo</returns>
        ncm.NodeInfo GetNodeInfo (int? id);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>ApiResponse of NodeInfo</returns>
        ncc.ApiResponse<ncm.NodeInfo> GetNodeInfoWithHttpInfo (int? id);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>List&lt;NodeInfo&gt;</returns>
        List<ncm.NodeInfo> GetNodesInfo ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of List&lt;NodeInfo&gt;</returns>
        ncc.ApiResponse<List<ncm.NodeInfo>> GetNodesInfoWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task</returns>
        ncm.Task KillNode (int? id);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> KillNodeWithHttpInfo (int? id);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task</returns>
        ncm.Task StopNode (int? id);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> StopNodeWithHttpInfo (int? id);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task of NodeInfo</returns>
        System.Threading.Tasks.Task<ncm.NodeInfo> GetNodeInfoAsync (int? id);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task of ApiResponse (NodeInfo)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.NodeInfo>> GetNodeInfoAsyncWithHttpInfo (int? id);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of List&lt;NodeInfo&gt;</returns>
        System.Threading.Tasks.Task<List<ncm.NodeInfo>> GetNodesInfoAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (List&lt;NodeInfo&gt;)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<List<ncm.NodeInfo>>> GetNodesInfoAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> KillNodeAsync (int? id);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> KillNodeAsyncWithHttpInfo (int? id);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> StopNodeAsync (int? id);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id"></param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> StopNodeAsyncWithHttpInfo (int? id);
        #endregion Asynchronous Operations
    }
}
