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
    public interface IServerAdminApi : ncc.IApiAccessor
    {
        #region Synchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Stream</returns>
        Stream GetFullServerLog ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Stream</returns>
        ncc.ApiResponse<Stream> GetFullServerLogWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>SecondaryServerConfiguration</returns>
        ncm.SecondaryServerConfiguration GetSecondaryServerConfiguration ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of SecondaryServerConfiguration</returns>
        ncc.ApiResponse<ncm.SecondaryServerConfiguration> GetSecondaryServerConfigurationWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ServerConfiguration</returns>
        ncm.ServerConfiguration GetServerConfiguration ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of ServerConfiguration</returns>
        ncc.ApiResponse<ncm.ServerConfiguration> GetServerConfigurationWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ServerInfo</returns>
        ncm.ServerInfo GetServerInfo ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of ServerInfo</returns>
        ncc.ApiResponse<ncm.ServerInfo> GetServerInfoWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>List&lt;JournalEntry&gt;</returns>
        List<ncm.JournalEntry> GetServerLog (int? lines = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>ApiResponse of List&lt;JournalEntry&gt;</returns>
        ncc.ApiResponse<List<ncm.JournalEntry>> GetServerLogWithHttpInfo (int? lines = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>FileWrapper</returns>
        ncm.FileWrapper GetShortServerLog ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of FileWrapper</returns>
        ncc.ApiResponse<ncm.FileWrapper> GetShortServerLogWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task KillServer ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> KillServerWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        ncm.Task SetSecondaryServerConfiguration (ncm.SecondaryServerConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> SetSecondaryServerConfigurationWithHttpInfo (ncm.SecondaryServerConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task</returns>
        ncm.Task SetServerConfiguration (ncm.ServerConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> SetServerConfigurationWithHttpInfo (ncm.ServerConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task StartServer ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> StartServerWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task</returns>
        ncm.Task StopServer ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>ApiResponse of Task</returns>
        ncc.ApiResponse<ncm.Task> StopServerWithHttpInfo ();
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Stream</returns>
        System.Threading.Tasks.Task<Stream> GetFullServerLogAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Stream)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<Stream>> GetFullServerLogAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of SecondaryServerConfiguration</returns>
        System.Threading.Tasks.Task<ncm.SecondaryServerConfiguration> GetSecondaryServerConfigurationAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (SecondaryServerConfiguration)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.SecondaryServerConfiguration>> GetSecondaryServerConfigurationAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ServerConfiguration</returns>
        System.Threading.Tasks.Task<ncm.ServerConfiguration> GetServerConfigurationAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (ServerConfiguration)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.ServerConfiguration>> GetServerConfigurationAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ServerInfo</returns>
        System.Threading.Tasks.Task<ncm.ServerInfo> GetServerInfoAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (ServerInfo)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.ServerInfo>> GetServerInfoAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>Task of List&lt;JournalEntry&gt;</returns>
        System.Threading.Tasks.Task<List<ncm.JournalEntry>> GetServerLogAsync (int? lines = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="lines"> (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;JournalEntry&gt;)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<List<ncm.JournalEntry>>> GetServerLogAsyncWithHttpInfo (int? lines = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of FileWrapper</returns>
        System.Threading.Tasks.Task<ncm.FileWrapper> GetShortServerLogAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (FileWrapper)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.FileWrapper>> GetShortServerLogAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> KillServerAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> KillServerAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> SetSecondaryServerConfigurationAsync (ncm.SecondaryServerConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> SetSecondaryServerConfigurationAsyncWithHttpInfo (ncm.SecondaryServerConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> SetServerConfigurationAsync (ncm.ServerConfiguration body = null);

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body"> (optional)</param>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> SetServerConfigurationAsyncWithHttpInfo (ncm.ServerConfiguration body = null);
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> StartServerAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> StartServerAsyncWithHttpInfo ();
        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of Task</returns>
        System.Threading.Tasks.Task<ncm.Task> StopServerAsync ();

        /// <exception cref="ncc.ApiException">Thrown when fails to make API call</exception>
        /// <returns>Task of ApiResponse (Task)</returns>
        System.Threading.Tasks.Task<ncc.ApiResponse<ncm.Task>> StopServerAsyncWithHttpInfo ();
        #endregion Asynchronous Operations
    }
}
