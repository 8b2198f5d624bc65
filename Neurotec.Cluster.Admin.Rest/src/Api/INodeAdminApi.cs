using System.Collections.Generic;
using System.IO;
using RestSharp;
using ncs = Neurotec.Cluster.Admin.Rest;
using ncc = Neurotec.Cluster.Admin.Rest.Client;
using ncm = Neurotec.Cluster.Admin.Rest.Model;

namespace Neurotec.Cluster.Admin.Rest.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface INodeAdminApi : ncc.IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Stream</returns>
        Stream GetFullNodeLog ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Stream</returns>
        ncc.ApiResponse<Stream> GetFullNodeLogWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>NodeInfo</returns>
        ncm.NodeInfo GetLocalNodeInfo ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of NodeInfo</returns>
        ncc.ApiResponse<ncm.NodeInfo> GetLocalNodeInfoWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>NodeConfiguration</returns>
        ncm.NodeConfiguration GetNodeConfiguration ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of NodeConfiguration</returns>
        ncc.ApiResponse<ncm.NodeConfiguration> GetNodeConfigurationWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>List&lt;JournalEntry&gt;</returns>
        List<ncm.JournalEntry> GetNodeLog (int? lines = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>ApiResponse of List&lt;JournalEntry&gt;</returns>
        ncc.ApiResponse<List<ncm.JournalEntry>> GetNodeLogWithHttpInfo (int? lines = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>FileWrapper</returns>
        ncm.FileWrapper GetShortNodeLog ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of FileWrapper</returns>
        ncc.ApiResponse<ncm.FileWrapper> GetShortNodeLogWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task KillLocalNode ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> KillLocalNodeWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        ncm.Task SetNodeConfiguration (ncm.NodeConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> SetNodeConfigurationWithHttpInfo (ncm.NodeConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task StartLocalNode ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> StartLocalNodeWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task StopLocalNode ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> StopLocalNodeWithHttpInfo ();
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Stream</returns>
        System.Threading.Tasks.Task<Stream> GetFullNodeLogAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Stream)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<Stream>> GetFullNodeLogAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of NodeInfo</returns>
        System.Threading.Tasks.Task<ncm.NodeInfo> GetLocalNodeInfoAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (NodeInfo)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.NodeInfo>> GetLocalNodeInfoAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of NodeConfiguration</returns>
        System.Threading.Tasks.Task<ncm.NodeConfiguration> GetNodeConfigurationAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (NodeConfiguration)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.NodeConfiguration>> GetNodeConfigurationAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>Task of List&lt;JournalEntry&gt;</returns>
        System.Threading.Tasks.Task<List<ncm.JournalEntry>> GetNodeLogAsync (int? lines = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;JournalEntry&gt;)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<List<ncm.JournalEntry>>> GetNodeLogAsyncWithHttpInfo (int? lines = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of FileWrapper</returns>
        System.Threading.Tasks.Task<ncm.FileWrapper> GetShortNodeLogAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (FileWrapper)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.FileWrapper>> GetShortNodeLogAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> KillLocalNodeAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> KillLocalNodeAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> SetNodeConfigurationAsync (ncm.NodeConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> SetNodeConfigurationAsyncWithHttpInfo (ncm.NodeConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> StartLocalNodeAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> StartLocalNodeAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> StopLocalNodeAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> StopLocalNodeAsyncWithHttpInfo ();
        #endregion Asynchronous Operations
    }
}
